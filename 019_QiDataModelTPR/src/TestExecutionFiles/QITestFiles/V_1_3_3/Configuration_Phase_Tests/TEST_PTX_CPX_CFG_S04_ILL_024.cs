/*
 * Runs one configuration-phase case from capture to verdict. ExecuteTestcase starts the service
 * and sends the tester a request made of 0x57 followed by the bytes from UpdatePayload(87). It
 * then prompts the PTx and CPx actions and stores the captured traffic in qIvalidationhelpers.
 * ValidateTest passes the first stored capture to ValidateSubTest. That method looks for the
 * Detached packet in the FWAMusgdet phase and measures T_terminate from the first detach event
 * after it. ExecuteTestcase must run before ValidateTest, because validation reads only what
 * execution stored.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{ 
    class TEST_PTX_CPX_CFG_S04_ILL_024 :TCExecutionAbstract
    {
        /// <summary>
        /// Reassigned in ExecuteTestcase, so each run replaces the previous payload instead of
        /// adding to it.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool retStatus = false;
            // The service is started before the selection check and stopped after it, so it is
            // stopped whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(),null, false, 223);
             if (testCase.TestResultObject.m_IsSelected)
            {               
                payload = ObjComm.objhelper.UpdatePayload(87);
                // The request is 0x57 followed by the payload, so it is always one byte longer
                // than the payload.
                List<byte> initreqdata = new List<byte>() { 0x57 };
                initreqdata.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(8, CoilType.Rx, SectionID.S04, false, true, initreqdata, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_1);
                // The PTx action is prompted before the CPx action, and the wait for messages
                // starts only after both calls return.
                ObjComm.Pol_UserInteractions(TestAction.PTx_Act, CoilType.Rx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.CPx_Act, CoilType.Rx, true, true);
                // Passes the one-entry status list from AddStatusMsgs, which tracks whether the
                // Detached packet has been seen yet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores a snapshot of the gathered messages; ValidateTest reads only element 0 of
                // this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Rx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retStatus;
        }
        public override bool ValidateTest()
        {
            bool IsExecCompleted = false;
            if (qIvalidationhelpers.Count > 0)
            {
                IsExecCompleted = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result already on the object once ValidateSubTest has attached
                // its children.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Could_not_validate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return IsExecCompleted;
        }

        /// <summary>
        /// Builds two child results, index 1 for the packet and index 2 for T_terminate. The timing
        /// child is attached only when the packet is found. Exceptions are logged and not rethrown,
        /// so children attached before a failure remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool eflg = false;
            try
            {

                QITestResult qiTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/5o packet", 1);
                QITestResult qiTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                double cmp_tmp = 0;
                // If the FWAMusgdet phase is absent, the whole check falls to
                // ValidateIllegalPacketsTermination below.
                QIPhaseControl ph = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.FWAMusgdet, 0, 1, MsgType.Unknown);
                if (ph != null)
                {
                    // A null here means the tester's packet was never captured, which is reported
                    // as Could_not_validate rather than FAIL.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ph, MsgType.Detached, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Finding the packet is itself the pass condition for child 1.
                        qiTest.UpdateTestResult(TestResult.PASS);
                        qiTest.UpdateTestDesc("Tester sent ADT/5o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS), -1);
                        qITest.AddTest(qiTest,true);
                        // List.Find returns the first BW_DetachII assertion in list order whose
                        // start is strictly later than the packet's start, so one with an equal
                        // start time is skipped.
                        AssersionMsg msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BW_DetachII && x.dStartTime > Illegal_pkt.dStartTime);
                        if (msg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest1, msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Consulted only when no coil-voltage assertion exists, using the same
                            // strictly-later rule.
                            QIMsg msgS = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.UT_Detach && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msgS != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qiTest1, msgS, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With no detach event of either kind after the packet, the timing
                                // child fails.
                                qiTest1.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qiTest1.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qiTest1, true);

                    }
                    else
                    {
                        qiTest.UpdateTestResult(TestResult.Could_not_validate);
                        qiTest.UpdateTestDesc("Tester unable to send ADT/5o packet,Verify the setup and rerun", -1);
                        qITest.AddTest(qiTest, true);
                    }

                }
                else
                {

                    // This fallback is given the Detached message length, and only child 1 is
                    // attached here.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTest, qIvalidationhelper, (int)EnumHelper.GetMsgLengthfromEnum(MsgType.Detached));
                    qITest.AddTest(qiTest, true);
                }



            }
            catch (Exception e)
            {
                // The exception is written to the debug log under the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + e);
            }
            return eflg;
        }

        /// <summary>
        /// The single tracked entry is MsgType.Detached, with one operator text for when it has
        /// arrived and one for when it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sg = new StatusMessageElement(MsgType.Detached, false, 1, MsgDecodedEnum.Not_Complete);
            sg.strReceivedExpData = "Tester sent ADT/5o data packet.";
            sg.strNotreceivedExpData = "Tester yet to send ADT/5o data packet, please adjust the coil!";
            _statusMsgElements.Add(sg);
            return new StatusMessage(_statusMsgElements, 1);
        }
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}
