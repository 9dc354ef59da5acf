/*
 * Runs CPx subtest 4 in the cloak phase and checks how a PRx reacts when the PTx starts cloak.
 * ExecuteTestcase captures the messages without checking SDF cloak support. ValidateSubtest then
 * checks, in order: both ping assertions, power transfer, and ATN with DSR/POLL. It then looks for
 * a PTx FSK cloak with reason 4 and a PRx ASK cloak answer, whose reason must be 6 and which must
 * start within 500 ms of the FSK cloak ending. A local START_INDEX is advanced by each helper, so
 * each check searches after the last match, and all five results are published together in the
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test
{
    public class TD_1_10_4_4_MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Overwritten from tcParams on every ValidateSubtest call.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_1_10_4_4_MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT( )
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            int totalTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType ReferenceCoilType = CoilType.PrimaryCoil;
            // Subtest 4 is started here, and captured messages are collected only after this call.
            ObjComm.startTestCase_MPP((int)MPP_CPx.Subtest_4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Cloak_Phase);
            ObjComm.waitforvalidMsgs(10, totalTime, ObjComm.iFWmsupdateCount);
            // ValidateTest reads only the first helper.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRX, ReferenceCoilType));
            ObjComm.Stop_Service(testCase.TestId);
           
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }          
            
            return status;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            // The second constructor argument sets the order in which results are numbered; the
            // finally block passes them in that same order.
            QiDataResultsModel.QITestResult itest3 = new QiDataResultsModel.QITestResult("Verify power transfer phase", 1);
            QiDataResultsModel.QITestResult itest1 = new QiDataResultsModel.QITestResult("Verify ATN and DSR/POLL", 2);
            QiDataResultsModel.QITestResult itest4 = new QiDataResultsModel.QITestResult("Verify FSK CLOAK", 3);
            QiDataResultsModel.QITestResult itest2 = new QiDataResultsModel.QITestResult("Verify ASK CLOAK", 4);
            QiDataResultsModel.QITestResult itest5 = new QiDataResultsModel.QITestResult("Verify Tptxcloak", 5);

            try
            {
                int START_INDEX = 0;
                int STOP_INDEX = QiPktData.tcParams.TestStopInd;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                //Verify Assertion/Detection status for 128Khz and 360Khz
                bool AssertionStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest3, _128kHzAssertion, ref START_INDEX, "128kHz");
                // An early return still runs the finally block, so all five results are published,
                // with any unchecked ones left as constructed.
                if (!AssertionStatus) return status;

                AssertionStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest3, _360kHzAssertion, ref START_INDEX, "360kHz");
                if (!AssertionStatus) return status;

                //To detect PRx entering Power Phase
                (bool OperatingStatus, int index) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest3, START_INDEX, STOP_INDEX);

                AssertionStatus = OperatingStatus;
                START_INDEX = index;

                if (AssertionStatus)
                {
                    START_INDEX = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest1, START_INDEX, STOP_INDEX,Constants_MPP_TPT.PTphasePkts);

                    // A -1 from the ATN check is treated as the end of validation; the cloak
                    // results keep their initial state.
                    if (START_INDEX != -1)
                    {
                        QIMsgElement QIMsgElemTx;

                        // Takes the first PTx-sent CloakReasonMppSpecifc packet in the window
                        // whose CLOAK_1_REASON decodes to 4.
                        QIMsg Tx_cloak_start_message = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.CloakReasonMppSpecifc,
                        MsgDecodedEnum.CLOAK_1_REASON, 4, out QIMsgElemTx, START_INDEX, STOP_INDEX,false,MsgCategory.FromPTx);

                        if (Tx_cloak_start_message != null)
                        {

                            itest4.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, Tx_cloak_start_message, "PTx sent FSK Cloak at " + Tx_cloak_start_message.dStartTime.FormatTime(Units.SECONDS));

                            // Asks for a PRx CloakReasonMppSpecifc reply to the FSK cloak within
                            // the 0.6 limit; type and category are checked again below before the
                            // reply is used.
                            QIMsg Prx_Response = ObjComm.obj_MPPhelper.VerifyResponseWithTimeoutLimit(QiPktData, Tx_cloak_start_message, 0.6, MsgCategory.FromPRx, MsgType.CloakReasonMppSpecifc);

                            if (Prx_Response != null && Prx_Response.msgType == MsgType.CloakReasonMppSpecifc && Prx_Response.msgCategory == MsgCategory.FromPRx)
                            {
                                VerifyReasonTptxcloak(itest2, itest5, Tx_cloak_start_message, Prx_Response);
                            }
                            else
                            {
                                // Retry loop: i only numbers the attempt for the ordinal in each
                                // description. Each pass asks VerifyPTxInitiatesCloakPhase for the
                                // next PTx-started cloak from the cursor, and on success checks
                                // that cloak instead of the first one.
                                int i = 1;
                                while (i < STOP_INDEX)
                                {
                                    itest2.UpdateTestDesc("[FAIL] PRx failed to send Cloak: PTx initiated for " + i.GetOrdinal() + " FSK Cloak at " + Tx_cloak_start_message.dStartTime.FormatTime(Units.SECONDS), -1);
                                    int startMsgIndex = START_INDEX;
                                    (AssertionStatus, index) = ObjComm.obj_MPPhelper.VerifyPTxInitiatesCloakPhase(QiPktData: QiPktData, itest1: itest2, StInd: START_INDEX, SpInd: STOP_INDEX);
                                    START_INDEX = index;
                                    if (AssertionStatus)
                                    {
                                        QIMsgElement QIMsgEle;
                                        Tx_cloak_start_message = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.CloakReasonMppSpecifc,
                                             MsgDecodedEnum.CLOAK_1_REASON, 4, out QIMsgEle, Tx_cloak_start_message.iMsgInd + 1, START_INDEX, false, MsgCategory.FromPTx);
                                        // The PTx cloak is found again between the previous one
                                        // plus 1 and the new cursor, and the message at the cursor
                                        // is taken as the PRx ASK cloak.
                                        VerifyReasonTptxcloak(itest2, itest5, Tx_cloak_start_message, (QIMsg)QiPktData.allmgs[START_INDEX]);
                                        break;
                                    }
                                    else if (itest2.TestResult == TestResult.INCONCLUSIVE || startMsgIndex == START_INDEX)
                                    {
                                        itest2.UpdateTestResult(TestResult.FAIL);
                                        itest2.UpdateTestDesc("[FAIL] PRx failed to send Cloak: PTx initiated", -1);
                                        break;
                                    }
                                    i++;
                                }
                            }


                        }
                        else
                        {
                            itest4.UpdateTestResult(TestResult.FAIL);
                            itest4.UpdateTestDesc("PTx failed to send Cloak: Coex Mitigation ", -1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QiDataResultsModel.QITestResult> { itest3, itest1, itest4, itest2, itest5 });
            }
            return status;
        }

        private void VerifyReasonTptxcloak(QiDataResultsModel.QITestResult AskReasonTest, QiDataResultsModel.QITestResult TptxCloaktest, QIMsg FSKCloak, QIMsg ASKCloak)
        {
            try
            {
                //To check the reason for cloak in ASK payload message
                QIMsgElement QIntElement = ObjComm.obj_MPPhelper.GetQIdecodedElement(ASKCloak.iMsgElements, MsgDecodedEnum.CLOAK_1_REASON);
                // PASS only when the reason element exists and decodes to 6; a missing element
                // counts as FAIL.
                if (QIntElement != null && QIntElement.DecodedVal == 6)
                    AskReasonTest.UpdateTestResult(TestResult.PASS);
                else
                {
                    AskReasonTest.UpdateTestResult(TestResult.FAIL);                    
                    AskReasonTest.UpdateTestDesc("PRx failed to send Cloak: PTx initiated", -1);
                }
                // The mapping is recorded whether the reason check passed or failed, and the
                // timing check runs in both cases.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AskReasonTest, ASKCloak, $"PRx responded with ASK Cloak at " + ASKCloak.dStartTime.FormatTime(Units.SECONDS));
                VerifyTptxcloak(TptxCloaktest, FSKCloak, ASKCloak);

            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex); }
        }

        private void VerifyTptxcloak(QiDataResultsModel.QITestResult itest5, QIMsg FSKCloak, QIMsg ASKCloak)
        {
            try
            {
                // Measured in milliseconds from the end of the FSK cloak to the start of the ASK
                // cloak. For example, 2.100 s to 2.450 s gives 350 ms and passes, a 520 ms gap
                // fails, and exactly 500 ms passes.
                double Tptxcloak = (ASKCloak.dStartTime - FSKCloak.dStopTime) * 1000;
                if (Tptxcloak <= 500)
                    itest5.UpdateTestResult(TestResult.PASS);
                else
                    itest5.UpdateTestResult(TestResult.FAIL);

                // Maps the result to the FSK packet's global index and to both boundary times used
                // in the measurement.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, FSKCloak.GlobalPktIndex, FSKCloak.dStopTime, ASKCloak.dStartTime, "Expected Limit: [<= 500ms] \n Measured Tptxcloak is " + Tptxcloak.FormatTime(Units.MILLI));
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex); }

        }
    }
}
