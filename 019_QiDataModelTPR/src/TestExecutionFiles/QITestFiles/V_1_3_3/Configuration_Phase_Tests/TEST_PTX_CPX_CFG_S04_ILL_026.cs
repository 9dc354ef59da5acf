/*
 * Runs one configuration-phase case from capture to verdict. ExecuteTestcase sends a request of
 * 0x67 plus the payload from UpdatePayload(102) and prompts the PTx and CPx actions. It then saves
 * the captured traffic for later validation. ValidateSubTest searches the FWAMusgdet phase of that
 * capture for a _3u packet. It then times T_terminate against the first detach event recorded
 * after it, and falls back to ValidateIllegalPacketsTermination when the phase is missing.
 * ExecuteTestcase has to run first, because qIvalidationhelpers is filled only there.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{ 
    class TEST_PTX_CPX_CFG_S04_ILL_026 :TCExecutionAbstract
    {
        /// <summary>
        /// Replaced on each run of ExecuteTestcase.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool retStatus = false;
            // The matching Stop_Service sits outside the selection check, so the service is
            // stopped for unselected cases too.
            ObjComm.Start_Service(testCase.TestId.ToString(),null, false, 223);
             if (testCase.TestResultObject.m_IsSelected)
            {               
                payload = ObjComm.objhelper.UpdatePayload(102);
                // The request is 0x67 followed by the payload, so it is one byte longer than the
                // payload.
                List<byte> initreqdata = new List<byte>() { 0x67 };
                initreqdata.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(8, CoilType.Rx, SectionID.S04, false, true, initreqdata, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_1);
                // The PTx action comes first and the CPx action second, and the wait below follows
                // both.
                ObjComm.Pol_UserInteractions(TestAction.PTx_Act, CoilType.Rx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.CPx_Act, CoilType.Rx, true, true);
                // The wait reports on the single _3u entry from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest consumes only element 0 of this list.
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
                // Writes back the result that is already set, after the sub-results are in place.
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
        /// Produces child 1 for the _3u packet and child 2 for T_terminate; child 2 exists only if
        /// the packet was found. Exceptions are logged, so partial results can remain attached.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool eflg = false;
            try
            {

                QITestResult qiTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6o packet", 1);
                QITestResult qiTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                double cmp_tmp = 0;
                // Without this phase, the fallback further down is used.
                QIPhaseControl ph = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.FWAMusgdet, 0, 1, MsgType.Unknown);
                if (ph != null)
                {
                    // A null packet is treated as a setup problem (Could_not_validate), not as a
                    // failure of the unit.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ph, MsgType._3u, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Locating the packet is enough for child 1 to pass.
                        qiTest.UpdateTestResult(TestResult.PASS);
                        qiTest.UpdateTestDesc("Tester sent ADT/6o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS), -1);
                        qITest.AddTest(qiTest, true);
                        // Takes the first BW_DetachII assertion in list order that starts strictly
                        // after the packet, so equal start times are not matched.
                        AssersionMsg msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BW_DetachII && x.dStartTime > Illegal_pkt.dStartTime);
                        if (msg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest1, msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when no BW_DetachII assertion follows the packet, under
                            // the same strictly-later rule.
                            QIMsg msgS = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.UT_Detach && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msgS != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qiTest1, msgS, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither kind of detach event after the packet gives a FAIL on
                                // the timing child.
                                qiTest1.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qiTest1.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                         qITest.AddTest(qiTest1, true);

                    }
                    else
                    {
                        qiTest.UpdateTestResult(TestResult.Could_not_validate);
                        qiTest.UpdateTestDesc("Tester unable to send ADT/6o packet,Verify the setup and rerun", -1);
                        qITest.AddTest(qiTest, true);
                    }

                }
                else
                {

                    // Receives the _3u message length, and only child 1 is attached in this
                    // branch.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTest, qIvalidationhelper, (int)EnumHelper.GetMsgLengthfromEnum(MsgType._3u));
                     qITest.AddTest(qiTest, true);
                }


            }
            catch (Exception e)
            {
                // Logged under the test id and swallowed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + e);
            }
            return eflg;
        }

        /// <summary>
        /// Builds a one-entry status list for MsgType._3u with its two operator texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sg = new StatusMessageElement(MsgType._3u, false, 1, MsgDecodedEnum.Not_Complete);
            sg.strReceivedExpData = "Tester sent ADT/6o data packet.";
            sg.strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!";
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
