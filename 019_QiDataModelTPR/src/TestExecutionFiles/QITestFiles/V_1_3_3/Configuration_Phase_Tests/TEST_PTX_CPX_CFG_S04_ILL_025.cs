/*
 * Runs one configuration-phase case from capture to verdict. ExecuteTestcase sends the tester a
 * request made of 0x66 followed by the bytes from UpdatePayload(102). It then prompts the PTx and
 * CPx actions and records the captured traffic. ValidateSubTest checks that the first capture
 * holds a _3t packet inside the FWAMusgdet phase. It then derives T_terminate from the first
 * detach evidence that follows that packet. Validation depends on the capture that ExecuteTestcase
 * adds to qIvalidationhelpers, so the two must run in that order on the same instance.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{ 
    class TEST_PTX_CPX_CFG_S04_ILL_025 :TCExecutionAbstract
    {
        /// <summary>
        /// Overwritten on every execution, not appended to.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool retStatus = false;
            // Paired with Stop_Service after the selection check, so an unselected case still
            // starts and stops the service.
            ObjComm.Start_Service(testCase.TestId.ToString(),null, false, 223);
             if (testCase.TestResultObject.m_IsSelected)
            {               
                payload = ObjComm.objhelper.UpdatePayload(102);
                // The request is the byte 0x66 followed by the payload, giving the payload's
                // length plus one.
                List<byte> initreqdata = new List<byte>() { 0x66 };
                initreqdata.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(8, CoilType.Rx, SectionID.S04, false, true, initreqdata, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_1);
                // Both actions are prompted in order, PTx then CPx, before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.PTx_Act, CoilType.Rx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.CPx_Act, CoilType.Rx, true, true);
                // AddStatusMsgs supplies the single _3t entry that this wait reports on.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only index 0 of this list is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Rx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retStatus;
        }
        public override bool ValidateTest()
        {
            bool IsExecCompleted = false;
            // With no capture stored, the case is marked Could_not_validate instead of calling
            // ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                IsExecCompleted = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
        /// Child 1 (index 1) reports the packet and child 2 (index 2) reports T_terminate. Child 2
        /// is attached only if the packet is found. A caught exception is logged, and children
        /// attached before it remain on qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool eflg = false;
            try
            {

                QITestResult qiTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6e packet", 1);
                QITestResult qiTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                double cmp_tmp = 0;
                // A missing FWAMusgdet phase sends the check to ValidateIllegalPacketsTermination
                // instead.
                QIPhaseControl ph = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.FWAMusgdet, 0, 1, MsgType.Unknown);
                if (ph != null)
                {
                    // Null means the tester's _3t packet was not captured, which gives
                    // Could_not_validate rather than FAIL.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ph, MsgType._3t, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Child 1 passes as soon as the packet is located.
                        qiTest.UpdateTestResult(TestResult.PASS);
                        qiTest.UpdateTestDesc("Tester sent ADT/6e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS), -1);
                        qITest.AddTest(qiTest, true);
                        // Find gives the first BW_DetachII assertion whose start is strictly after
                        // the packet's start, so an assertion starting at the same instant is
                        // skipped.
                        AssersionMsg msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BW_DetachII && x.dStartTime > Illegal_pkt.dStartTime);
                        if (msg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest1, msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // This is the second source, used only without a BW_DetachII
                            // assertion, under the same strictly-later rule.
                            QIMsg msgS = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.UT_Detach && x.dStartTime > Illegal_pkt.dStartTime);
                            if (msgS != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qiTest1, msgS, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // If neither detach event follows the packet, the timing child is
                                // marked FAIL.
                                qiTest1.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                qiTest1.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                         qITest.AddTest(qiTest1, true);

                    }
                    else
                    {
                        qiTest.UpdateTestResult(TestResult.Could_not_validate);
                        qiTest.UpdateTestDesc("Tester unable to send ADT/6e packet,Verify the setup and rerun", -1);
                        qITest.AddTest(qiTest, true);
                    }

                }
                else
                {

                    // The _3t message length from EnumHelper is passed to the fallback, and only
                    // child 1 is attached here.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTest, qIvalidationhelper, (int)EnumHelper.GetMsgLengthfromEnum(MsgType._3t));
                     qITest.AddTest(qiTest, true);
                }


            }
            catch (Exception e)
            {
                // Logged under the test id and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + e);
            }
            return eflg;
        }

        /// <summary>
        /// Returns one entry for MsgType._3t, with texts for the received and not-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sg = new StatusMessageElement(MsgType._3t, false, 1, MsgDecodedEnum.Not_Complete);
            sg.strReceivedExpData = "Tester sent ADT/6e data packet.";
            sg.strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!";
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
