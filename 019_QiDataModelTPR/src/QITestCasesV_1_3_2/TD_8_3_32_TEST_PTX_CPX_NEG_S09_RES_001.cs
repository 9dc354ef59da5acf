/*
 * Runs a tester-driven capture and checks that, in the negotiation phase, the power transmitter
 * answers a Configuration message with value 0 by sending a CONFIGURATION_DATA packet. It also
 * records whether a Configuration message with value 49 appears there. ExecuteTestcase runs for
 * any declared power: it starts the service, takes the user through coil insert and removal, waits
 * for the packet described by AddStatusMsgs and stores the captured messages. ValidateTest must
 * follow; it checks the first stored helper and adds one row per step to the test's result object.
 * In EPP5 modes the rows carry the TD_8_3_38 label instead of TD_8_3_32.
 */
using System;
using System.Security.AccessControl;
using System.Windows.Forms;
using AppFrameWork;
using System.Collections.Generic;
using QiDataResultsModel;
using LordeLix;
using QiDataModelTPR.QITestCases;
using PacketModuleLib;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_32_TEST_PTX_CPX_NEG_S09_RES_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_3_32_TEST_PTX_CPX_NEG_S09_RES_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public Boolean ExecuteTestcase()
        {
            // ret is never changed, so false is always returned. The braces below form a plain
            // block with no condition, so the service is always started and stopped.
            Boolean ret = false;
            {
                ObjComm.Start_Service(testCase.TestId, isubsample: 223);

                // When the case is not selected, no helper is added and ValidateTest reports
                // STATUS_INCONCLUSIVE. There is no not-applicable path in this case.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3(32, CoilType.TX2, SectionID.GRQ, false, true, null, false, -1, true, 0, false, false, -1);
                    // The user inserts the coil and waits for setup configuration (passed with
                    // TX1), then removes it and waits for negotiation to start (passed with TX2).
                    // The stored capture is tagged with TX2 and the RECOMMENDED subtest.
                    ObjComm.Pol_UserInteractions(TestAction.ColInsertAndWaitForSetupConfig, CoilType.TX1, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.ColRemoveAndWaitForNegStart, CoilType.TX2, true, true);
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    //Adding validation parameter
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.RECOMMENDED, CoilType.TX2));

                }
                ObjComm.Stop_Service(testCase.TestId);
            }

            return ret;
        }
        public Boolean ValidateTest()
        {
            Boolean ret = false;
            // Only the first captured helper is validated, and the result accumulated in the
            // result object is re-applied after the detailed check. An empty list always gives
            // STATUS_INCONCLUSIVE, since no STATUS_NA is ever set here.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.STATUS_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return ret;
        }
        public Boolean ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean ret = false;
            try
            {

                QiDataResultsModel.QITestResult test_negotiationPhase = new QITestResult("TD_8_3_32 : Verify Negotiation phase", 2);
                QiDataResultsModel.QITestResult test_GRQcap = new QITestResult("TD_8_3_32 : Verify GRQ/cap packet", 3);
                QiDataResultsModel.QITestResult test_GRQnull = new QITestResult("TD_8_3_32 : Verify GRQ/null packet", 4);
                QiDataResultsModel.QITestResult test_ResponseGRQnull = new QITestResult("TD_8_3_32 : Verify Response of GRQ/null packet", 5);

                // For EPP5_MODE and EPP5_MLM_PLM, the four rows are recreated with TD_8_3_38
                // titles and the same numbers 2 to 5. The checks that follow are identical in
                // every mode.
                if (QIHelper.QIAppmode == QIAppMode.EPP5_MODE || QIHelper.QIAppmode == QIAppMode.EPP5_MLM_PLM)
                {
                    test_negotiationPhase = new QITestResult("TD_8_3_38 : Verify Negotiation phase", 2);
                    test_GRQcap = new QITestResult("TD_8_3_38 : Verify GRQ/cap packet", 3);
                    test_GRQnull = new QITestResult("TD_8_3_38 : Verify GRQ/null packet", 4);
                    test_ResponseGRQnull = new QITestResult("TD_8_3_38 : Verify Response of GRQ/null packet", 5);
                }


                // The negotiation phase is located by a Configuration message with value 0. If
                // none is found, only the negotiation row is added, marked inconclusive.
                QIPhaseControl qIPhaseControlNeg = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Configuration, 0);

                if (qIPhaseControlNeg != null)
                {
                    test_negotiationPhase.UpdateTestResult(TestResult.STATUS_PASS);
                    qITest.AddTest(test_negotiationPhase, true);

                    List<QIMsg> lsqiMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControlNeg.qIMsgs, MsgType.Configuration);

                    QIMsg qIMsgGRQcap = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControlNeg.qIMsgs, MsgType.Configuration, MsgDecodedEnum.Type, 49);
                    QIMsg qIMsGRQlNull = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControlNeg.qIMsgs, MsgType.Configuration, MsgDecodedEnum.Type, 0);

                    // A Configuration message with value 49 in the phase does not fail the case:
                    // its row is marked inconclusive and gives the time it was seen. Its absence
                    // passes.
                    if (qIMsgGRQcap != null)
                    {
                        test_GRQcap.UpdateTestResult(TestResult.STATUS_INCONCLUSIVE);
                        test_GRQcap.UpdateTestDesc("GRQ/cap data packet is observed at " + qIMsgGRQcap.dStartTime.FormatTime(Units.MILLI), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test_GRQcap, qIMsgGRQcap.GlobalPktIndex, qIMsgGRQcap.dStartTime, qIMsgGRQcap.dStopTime);
                    }
                    else
                    {
                        test_GRQcap.UpdateTestResult(TestResult.STATUS_PASS);
                        test_GRQcap.UpdateTestDesc("No GRQ_cap data packet is observed.", -1);
                    }
                    qITest.AddTest(test_GRQcap, true);

                    if (qIMsGRQlNull != null)
                    {
                        test_GRQnull.UpdateTestResult(TestResult.STATUS_PASS);
                        test_GRQnull.UpdateTestDesc("GRQ/null data packet is observed at " + qIMsGRQlNull.dStartTime.FormatTime(Units.MILLI), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test_GRQnull, qIMsGRQlNull.GlobalPktIndex, qIMsGRQlNull.dStartTime, qIMsGRQlNull.dStopTime);
                        qITest.AddTest(test_GRQnull, true);

                        // The reply is searched for in the whole captured list, not only the
                        // phase. Only a CONFIGURATION_DATA reply passes; any other type fails and
                        // is named in the description, and no reply is inconclusive. The response
                        // row is added in every case.
                        QIMsg qIMsg_GRQResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsGRQlNull, MsgDecodedEnum.RawHexData);

                        if (qIMsg_GRQResponse != null)
                        {
                            if (qIMsg_GRQResponse.msgType == MsgType.CONFIGURATION_DATA) 
                                test_ResponseGRQnull.UpdateTestResult(TestResult.STATUS_PASS);
                            else
                                test_ResponseGRQnull.UpdateTestResult(TestResult.STATUS_FAIL);

                            test_ResponseGRQnull.UpdateTestDesc("Response for GRQ/null data packet is " + qIMsg_GRQResponse.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_ResponseGRQnull, qIMsg_GRQResponse.GlobalPktIndex, qIMsg_GRQResponse.dStartTime, qIMsg_GRQResponse.dStopTime);

                        }
                        else
                        {
                            test_ResponseGRQnull.UpdateTestResult(TestResult.STATUS_INCONCLUSIVE);
                            test_ResponseGRQnull.UpdateTestDesc("No response is logged for GRQ_null packet, Verify the setup and rerun.");
                        }
                        qITest.AddTest(test_ResponseGRQnull, true);
                    }
                    else
                    {
                        test_GRQnull.UpdateTestResult(TestResult.STATUS_INCONCLUSIVE);
                        test_GRQnull.UpdateTestDesc("Tester failed to send GRQ/null packet, Verify the setup and rerun.", -1);
                        qITest.AddTest(test_GRQnull, true);
                    }

                }
                else
                {
                    test_negotiationPhase.UpdateTestResult(TestResult.STATUS_INCONCLUSIVE);
                    test_negotiationPhase.UpdateTestDesc("Could not find GRQ/null packet", -1);
                    qITest.AddTest(test_negotiationPhase, true);
                }

            }
            catch (Exception ex)
            {
                // Any exception is only logged and swallowed. Rows already added stay in qITest,
                // and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.VERBOSE, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            // Builds the wait list for ExecuteTestcase: a single Configuration packet as element
            // 1, with texts for when it has and has not been seen. The 1 given to StatusMessage
            // equals that one element.
            List<StatusMessageElement> sTMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sTMsgelem = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.RawHexData);
            sTMsgelem.strReceivedExpData = "Tester sent GRQ/CAP data packet.";
            sTMsgelem.strNotreceivedExpData = "Tester yet to send GRQ/CAP data packet, please adjust the coil!";
            sTMsgElements.Add(sTMsgelem);

            return new StatusMessage(sTMsgElements, 1);
        }
    }
}
