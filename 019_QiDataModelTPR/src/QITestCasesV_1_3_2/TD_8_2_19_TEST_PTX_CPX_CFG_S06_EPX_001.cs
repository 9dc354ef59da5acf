/*
 * Runs a Qi configuration-phase check on the BudL coil. ExecuteTestcase starts the tester service,
 * drives the tester through test 19 of section 8, waits for the Configuration packet and its ACK
 * listed by AddStatusMsgs, and stores the captured messages as one QIvalidationhelper.
 * ValidateTest later reads that first helper and finds the Configuration packet inside the
 * expected phase. It then checks that the reply is an ACK and measures the gap from the end of the
 * packet to the start of the reply. Each check becomes a numbered sub-result on the test case's
 * result object, and an empty capture leaves the whole case UnDefined.
 */
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Callers must run ExecuteTestcase before ValidateTest, because validation only reads what
    /// execution appended to qIvalidationhelpers.
    /// </summary>
    class TD_8_2_19_TEST_PTX_CPX_CFG_S06_EPX_001 : iTestCase
    {
        /// <summary>
        /// Tester connection set in the constructor; the tester calls, the message helper objhelper
        /// and the measurement list m_MeasurementObj are all reached through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase, because both entry points dereference it and
        /// its TestResultObject without a null check.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Captured message sets, one appended per selected run; validation only ever reads index
        /// 0, so later runs on the same instance are ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_2_19_TEST_PTX_CPX_CFG_S06_EPX_001()
        {
            // The helper list starts empty rather than null, so ValidateTest can read Count safely
            // even if nothing was executed.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool RetVal = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes the service but captures nothing.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts tester test 19 of section 8 with the BudL coil; the two user-interaction
                // prompts then run in this order before the capture wait.
                ObjComm.StartTestCase_V_1_3(19, CoilType.BudL, SectionID.Sect8);
                ObjComm.Pol_UserInteractions(TestAction.ActionId_1, CoilType.OdL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ActionId_0, CoilType.BudL, true, true);
                // The return of the wait is not checked, so the messages read on the next line are
                // stored whatever the wait reports, including a partial capture.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.BudL));
               
            }
            
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return RetVal;
        }
        public bool ValidateTest()
        {
            bool result = false;
            // An empty list means no capture was stored, for example because the case was not
            // selected, so the case is marked UnDefined with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the sub-results have been added, the result object's current TestResult is
                // passed back into UpdateTestResult as the overall result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UnDefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return result;
        }
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Result = false;
            try
            {
                // The three sub-results are numbered 1 to 3 and are added only on the paths that
                // reach them, so an early failure leaves the later ones unreported.
                QiDataResultsModel.QITestResult StrTest1 = new QiDataResultsModel.QITestResult("TD_8_2_19 : Verify Configuration packet", 1);
                QiDataResultsModel.QITestResult StrTest2 = new QiDataResultsModel.QITestResult("TD_8_2_19 : Verify Response", 2);
                QiDataResultsModel.QITestResult StrTest3 = new QiDataResultsModel.QITestResult("TD_8_2_19 : Measure T_Response", 3);
                // A null phase means the expected phase was not found in the capture; this is
                // reported as UnDefined on sub-result 1 and ends validation.
                QIPhaseControl qiPhase_Cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_Idle, 0, 3, MsgType.QI_BEACON);
                if (qiPhase_Cfg != null)
                {
                    // The first Configuration packet in that phase is used, and its stop time
                    // anchors the response timing.
                    QIMsg cfgpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhase_Cfg, MsgType.Configuration, 1);
                    if (cfgpkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(StrTest1, cfgpkt.GlobalPktIndex, cfgpkt.dStartTime, cfgpkt.dStopTime);
                        StrTest1.UpdateTestResult(TestResult.CANTELL);
                        qITest.AddTest(StrTest1, true);
                        // The reply is searched for among all captured messages, not only those
                        // inside the phase.
                        QIMsg recvMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, cfgpkt,MsgDecodedEnum.DONOT_CARE);
                        if (recvMsg != null)
                        {
                            if (recvMsg.msgType == MsgType.ACK)
                            {
                                StrTest2.UpdateTestResult(TestResult.CANTELL);
                                StrTest2.UpdateTestDesc("Response received for CFG packet is " +
                                    recvMsg.msgType.ToString(), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(StrTest2, recvMsg.GlobalPktIndex, recvMsg.dStartTime, recvMsg.dStopTime);
                                qITest.AddTest(StrTest2, true);
                                // T_response is the ACK start minus the Configuration stop; the
                                // measurement is stored before the limit check, so it is recorded
                                // whether the check passes or fails.
                                double T_response = recvMsg.dStartTime - cfgpkt.dStopTime;
                                ModuleHelperTPR.Map_TestResult_Index_Timing(StrTest3, recvMsg.GlobalPktIndex, recvMsg.dStartTime, cfgpkt.dStopTime);
                                 m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_Response", recvMsg.dStartTime.ToString(), T_response.ToString(), Measurement_Unit.Time, "None"));
                                // Both bounds are inclusive. If the packet ends at 1.200 and the
                                // ACK starts at 1.205, T_response is 0.005 and the result is
                                // CANTELL. An ACK starting at 1.212 gives 0.012 and FAIL.
                                if (T_response >= 0.003 && T_response <= 0.010)
                                {
                                    StrTest3.UpdateTestResult(TestResult.CANTELL);
                                    StrTest3.UpdateTestDesc("Measured T_Response is " + StaticHelpers.FormatTime(T_response, Units.MILLI), -1);
                                    qITest.AddTest(StrTest3, true);
                                }
                                else
                                {
                                    StrTest3.UpdateTestResult(TestResult.FAIL);
                                    StrTest3.UpdateTestDesc("Measured T_Response is " + StaticHelpers.FormatTime(T_response, Units.MILLI), -1);
                                    qITest.AddTest(StrTest3, true);
                                }
                            }
                            else
                            {
                                // Any reply type other than ACK fails sub-result 2, and no timing
                                // sub-result is added.
                                StrTest2.UpdateTestResult(TestResult.FAIL);
                                StrTest2.UpdateTestDesc("Response received for CFG packet is " +
                                    recvMsg.msgType.ToString(), -1);
                                qITest.AddTest(StrTest2, true);
                            }
                        }
                        else
                        {
                            // No reply at all is marked UnDefined rather than FAIL.
                            StrTest2.UpdateTestResult(TestResult.UnDefined);
                            StrTest2.UpdateTestDesc("BSUT Failed to respond with ACK message", -1);
                            qITest.AddTest(StrTest2, true);
                        }
                    }
                    else
                    {
                        StrTest1.UpdateTestDesc("Tester unable to send Configuration packet", -1);
                        StrTest1.UpdateTestResult(TestResult.UnDefined);
                        qITest.AddTest(StrTest1, true);
                    }
                }
                else
                {
                    StrTest1.UpdateTestDesc("BSUT unable to enter into configuration Phase with response of CFG, Verify the setup and rerun", -1);
                    StrTest1.UpdateTestResult(TestResult.UnDefined);
                    qITest.AddTest(StrTest1, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; sub-results added before
                // the throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ON, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return Result;
        }
        /// <summary>
        /// Builds the expectations that waitforvalidMsgs checks: a Configuration packet, then an
        /// ACK, each with a message for when it is seen and one for when it is still missing. The
        /// count 2 given to StatusMessage matches the two elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgObj = new List<StatusMessageElement>();
            StatusMessageElement msg1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.DONOT_CARE);
            msg1.strReceivedExpData = "Tester sent Configuration packet.";
            msg1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            StatusMsgObj.Add(msg1);
            StatusMessageElement msg2 = new StatusMessageElement(MsgType.ACK, false, 2, MsgDecodedEnum.DONOT_CARE);
            msg2.strReceivedExpData = "BSUT sent ACK response for CFG packet.";
            msg2.strNotreceivedExpData = "Tester yet to send ACK response for CFG data packet, please adjust the coil!";
            StatusMsgObj.Add(msg2);
            return new StatusMessage(StatusMsgObj, 2);
        }
    }
}
