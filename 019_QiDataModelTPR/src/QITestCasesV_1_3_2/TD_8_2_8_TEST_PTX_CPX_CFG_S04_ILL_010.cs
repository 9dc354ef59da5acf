/*
 * Checks how the BSUT terminates after the tester sends an ADT/1o auxiliary data packet on the OdL
 * coil. ExecuteTestcase prefixes byte 0x17 to the bytes from UpdatePayload and starts test 8 of
 * section 8 with that payload. It then waits for the packet and keeps the capture as one
 * QIvalidationhelper. ValidateTest locates the packet in the expected QIMessage phase and measures
 * termination against the first later IL_MSGS firmware assertion, or else the first later
 * STAT_MET_P1 message. Two numbered sub-results are written to the test case's result object.
 */
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_010 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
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
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Receives the bytes from UpdatePayload on each run; what is sent is a new list that
        /// begins with the lead byte and then copies these bytes.
        /// </summary>
        List<byte> payload = new List<byte>();
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_010()
        {
            // An empty helper list is created here so ValidateTest never sees null.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool RetVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Only a selected case sends packets and captures; the service is stopped afterwards
            // either way.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The byte passed to UpdatePayload is also the first byte of the payload sent,
                // giving 0x17 followed by the helper's bytes.
                payload = ObjComm.objhelper.UpdatePayload(0x17);
                List<byte> PayLoad = new List<byte>() { 0x17 };
                PayLoad.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(8, CoilType.OdL, SectionID.Sect8, false, true, PayLoad);
                ObjComm.Pol_UserInteractions(TestAction.ActionId_1, CoilType.OdL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ActionId_0, CoilType.OdL, true, true);
                // The wait's outcome is not checked, so whatever was captured is stored for
                // validation.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.OdL));
               
            }
            
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return RetVal;
        }
        public bool ValidateTest()
        {
            bool result = false;
            // With no stored capture, the case is UnDefined and asks for a re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
               
                QiDataResultsModel.QITestResult StrTest1 = new QiDataResultsModel.QITestResult("TD_8_2_8 : Verify ADT/1o packet",1);
                QiDataResultsModel.QITestResult StrTest2 = new QiDataResultsModel.QITestResult("TD_8_2_8 : Measure T_terminate", 2);
                // When no matching QIMessage phase exists, control goes to
                // ValidateIllegalPacketsTermination rather than reporting UnDefined.
                QIPhaseControl qiPhase_Cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIMessage, 0, 1, MsgType.QI_BEACON);
                if (qiPhase_Cfg != null)
                {
                    // The first AUX_DATA_1O packet in the phase is used; its start time bounds
                    // both searches below.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhase_Cfg, MsgType.AUX_DATA_1O, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(StrTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        StrTest1.UpdateTestResult(TestResult.CANTELL);
                        StrTest1.UpdateTestDesc("Tester sent ADT/1o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                        qITest.AddTest(StrTest1, true);
                        // Find returns the earliest match in list order, and only assertions
                        // starting strictly after the packet's start count.
                        AssersionMsg fwMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.IL_MSGS && x.dStartTime > Illegal_pkt.dStartTime);
                        if (fwMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(StrTest2, fwMsg, Illegal_pkt,ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback when no IL_MSGS assertion follows the packet: the first
                            // later STAT_MET_P1 message is used for the timing.
                            QIMsg qifwMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.STAT_MET_P1 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qifwMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(StrTest2, qifwMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither marker was found, so sub-result 2 is marked FAIL; it is
                                // still added on the next shared line.
                                StrTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                StrTest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(StrTest2, true);
                    }
                    else
                    {
                        // A missing packet reports only sub-result 1, as UnDefined, and no timing
                        // is attempted.
                        StrTest1.UpdateTestResult(TestResult.UnDefined);
                        StrTest1.UpdateTestDesc("Tester unable to send Auxiliary data transport packet,Verify the setup and rerun", -1);
                        qITest.AddTest(StrTest1, true);
                    }
                }
                else
                {
                    // The helper gets the capture and the length looked up for AUX_DATA_1O, and
                    // sets sub-result 1 itself.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(StrTest1, qIvalidationhelper,EnumHelper.GetMsgLengthfromEnum(MsgType.AUX_DATA_1O));
                    qITest.AddTest(StrTest1, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown; earlier sub-results
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ON, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return Result;
        }
        /// <summary>
        /// Only the ADT/1o packet is awaited, which matches the count 1 passed to StatusMessage.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgObj = new List<StatusMessageElement>();
            StatusMessageElement msg1 = new StatusMessageElement(MsgType.AUX_DATA_1O, false, 1, MsgDecodedEnum.DONOT_CARE);
            msg1.strReceivedExpData = "Tester sent ADT/1o data packet.";
            msg1.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            StatusMsgObj.Add(msg1);
            return new StatusMessage(StatusMsgObj, 1);
        }
    }
}
