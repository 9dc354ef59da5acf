/*
 * Checks how the BSUT terminates after the tester sends an ADT/1e auxiliary data packet on the OdL
 * coil. ExecuteTestcase builds a payload led by byte 0x16, starts test 8 of section 8 with it,
 * waits for that packet, and stores the capture as one QIvalidationhelper. ValidateTest finds the
 * packet in the expected QIMessage phase. It times termination from the first later firmware
 * IL_MSGS assertion, or else from the first later STAT_MET_P1 message. The outcome is recorded as
 * two numbered sub-results on the test case's result object.
 */
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_009 : iTestCase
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
        /// Holds the bytes returned by UpdatePayload; it is replaced on each run, and the list
        /// actually sent is a separate one that starts with the lead byte.
        /// </summary>
        List<byte> payload = new List<byte>();
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_009()
        {
            // The helper list starts empty, not null, so ValidateTest can check Count even when
            // nothing ran.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool RetVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Nothing in this block runs unless the case is selected, but Stop_Service still runs
            // afterwards.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // UpdatePayload receives the same byte that is then placed first, so the payload
                // sent is 0x16 followed by the bytes the helper returned.
                payload = ObjComm.objhelper.UpdatePayload(0x16);
                List<byte> PayLoad = new List<byte>() { 0x16 };
                PayLoad.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(8, CoilType.OdL, SectionID.Sect8, false, true, PayLoad);
                ObjComm.Pol_UserInteractions(TestAction.ActionId_1, CoilType.OdL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ActionId_0, CoilType.OdL, true, true);
                // The capture is stored whatever the wait reports, so validation can still judge a
                // partial capture.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.OdL));
               
            }
            
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return RetVal;
        }
        public bool ValidateTest()
        {
            bool result = false;
            // An empty list means execution stored nothing, and the case is marked UnDefined with
            // a re-run hint.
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
               
                QiDataResultsModel.QITestResult StrTest1 = new QiDataResultsModel.QITestResult("TD_8_2_8 : Verify ADT/1e packet",1);
                QiDataResultsModel.QITestResult StrTest2 = new QiDataResultsModel.QITestResult("TD_8_2_8 : Measure T_terminate", 2);
                // A null phase is not marked UnDefined here; it is handed to
                // ValidateIllegalPacketsTermination in the last branch.
                QIPhaseControl qiPhase_Cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIMessage, 0, 1, MsgType.QI_BEACON);
                if (qiPhase_Cfg != null)
                {
                    // The first AUX_DATA_1E packet in the phase is taken; its start time is the
                    // reference for the termination search below.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhase_Cfg, MsgType.AUX_DATA_1E, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(StrTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        StrTest1.UpdateTestResult(TestResult.CANTELL);
                        StrTest1.UpdateTestDesc("Tester sent ADT/1e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                        qITest.AddTest(StrTest1, true);
                        // List.Find returns the first match in list order, and the strict
                        // greater-than skips an assertion starting at exactly the packet's start
                        // time.
                        AssersionMsg fwMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.IL_MSGS && x.dStartTime > Illegal_pkt.dStartTime);
                        if (fwMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(StrTest2, fwMsg, Illegal_pkt,ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when the firmware gave no IL_MSGS assertion: the first
                            // later STAT_MET_P1 message supplies the timing instead.
                            QIMsg qifwMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.STAT_MET_P1 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qifwMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(StrTest2, qifwMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither marker found, sub-result 2 fails; it is added after
                                // this branch in all three cases.
                                StrTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                StrTest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(StrTest2, true);
                    }
                    else
                    {
                        // If the packet is missing, sub-result 2 is never added, so only
                        // sub-result 1 reports the problem.
                        StrTest1.UpdateTestResult(TestResult.UnDefined);
                        StrTest1.UpdateTestDesc("Tester unable to send Auxiliary data transport packet,Verify the setup and rerun", -1);
                        qITest.AddTest(StrTest1, true);
                    }
                }
                else
                {
                    // The helper receives the whole capture and the length looked up for
                    // AUX_DATA_1E, and fills sub-result 1 itself.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(StrTest1, qIvalidationhelper,EnumHelper.GetMsgLengthfromEnum(MsgType.AUX_DATA_1E));
                    qITest.AddTest(StrTest1, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, leaving any sub-results
                // already added on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ON, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return Result;
        }
        /// <summary>
        /// Lists a single expectation, the ADT/1e packet, so the count given to StatusMessage is 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgObj = new List<StatusMessageElement>();
            StatusMessageElement msg1 = new StatusMessageElement(MsgType.AUX_DATA_1E, false, 1, MsgDecodedEnum.DONOT_CARE);
            msg1.strReceivedExpData = "Tester sent ADT/1e data packet.";
            msg1.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            StatusMsgObj.Add(msg1);
            return new StatusMessage(StatusMsgObj, 1);
        }
    }
}
