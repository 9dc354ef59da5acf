/*
 * Runs and validates an MPP power receiver scenario in which an S-ADC authentication request with
 * a chosen request value is repeated during authenticated power transfer. The request value comes
 * from the test case's subtest id through requestBasedOnSubTestID. ExecuteTestcase captures
 * messages into a QIvalidationhelper, passing that subtest id to the tester. ValidateSubtest walks
 * the same nested chain of negotiation, EDS, power transfer, control stability and certificate
 * checks. It then counts CRC16 authentication requests that carry the chosen value against those
 * that carry any other value, and checks the PTx acknowledgement to the last repeated request.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Extended_Data_Streams
{
   /// <summary>
   /// Test case object used in two steps: ExecuteTestcase fills qIvalidationhelpers, and
   /// ValidateTest reads the first entry.
   /// </summary>
   public class TD_1_10_6_9_MPP_PTX_CPX_XDATAS_REPEATED_SADC:iTestCase
    {
        /// <summary>
        /// Tester communication object obtained in the constructor and shared by every capture and
        /// analysis call in this class.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            set
            {
                testObj = value;
            }
            get
            {
                return testObj;
            }

        }
        /// <summary>
        /// Backing field for testCase. ValidateSubtest reads TestCaseEnum and TestId through it.
        /// </summary>
        TestCaseDetails testObj = null;
        public TD_1_10_6_9_MPP_PTX_CPX_XDATAS_REPEATED_SADC()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Returns false on every path, with results recorded on the test result object. Without
        /// authentication support, nothing is captured and the test is marked FAIL.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isexecuted = false;
            if (LordeLix.QIHelper.qIConfiguration.pRx_authSupport)
            {
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilSelection = CoilType.CTx_0_PTx_0_PRx;

                    // Unlike the plain call form, this passes null and the subtest id derived from
                    // TestCaseEnum, which is the same id that later selects the S-ADC request
                    // value.
                    ObjComm.startTestCase_MPP((int)MPP_VALIDTION_TC.PRX_CPX_XDATAS_REPT_SADC,
                    coilSelection, MPP_TestCase_Phase.Full_Power_Transfer_Phase_For_Classes_Comparison, true, true, null,
                    EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                    // The tear-down query with CTx_0_PTx_None precedes the power-on query with the
                    // selected coil. Capture is collected only after both and the wait.
                    ObjComm.Pol_UserInteractions(TestAction.TearDown_query, CoilType.CTx_0_PTx_None);
                    ObjComm.Pol_UserInteractions(TestAction.power_on_query, coilSelection);
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Nil, coilSelection));
                }
                // Runs whether or not the test case is selected, pairing with Start_Service above.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testObj.TestResultObject.UpdateTestDesc(@"This test case required Authentication support.Please update Authentication and rerun", -1);
                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }

            return isexecuted;
        }
        /// <summary>
        /// Needs a helper from ExecuteTestcase. Indexing an empty list throws outside
        /// ValidateSubtest's try block.
        /// </summary>
        public bool ValidateTest() {
            bool isvalidated = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

            return isvalidated; }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool isexecuted = false;
            // Computed before the try block, so it is shared by the sub-result titles and both
            // filters below. Subtest 0 gives 4, and subtest 1 gives 3.
            int request_SADC=requestBasedOnSubTestID(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
            try
            {
                #region ***Final MPP TestObject added for validation***
                QITestResult QITest_Result_Neg_PH = new QITestResult("TD_1_10_6_9 : Verify negotiation phase", 1);  //QI-58283
                QITestResult Test_Result_EDS = new QITestResult("TD_1_10_6_9 : Verify EDS packet with response", 2); //QI-58303
                QITestResult Test_Result_PT_PH = new QITestResult("TD_1_10_6_9 : Verify power transfer phase", 3); //QI-58283
                QITestResult Validate_Get_Certificate = new QITestResult("TD_1_10_6_9 : Validate Get_Certificate ", 4);
                // Titles embed the request value, so two subtests produce distinct result names.
                QITestResult repeating_SADC_2 = new QITestResult($"TD_1_10_6_9 : Verify S-ADC[request={request_SADC}] 2X ", 5);
                QITestResult verify_PTx_ResponseToSADC = new QITestResult($"TD_1_10_6_9 : Verify PTx SDSR[ACK] to repeated S-ADC[request={request_SADC}] ", 6);
                QITestResult control_stability = new QITestResult("TD_1_10_6_9 : Verify control stability", 4); //QI-59444
                #endregion ***Final MPP TestObject added for validation***

                #region Test-1 >> "TD_1_10_6_9: Verify EDS packet with response"
                {
                    QIPhaseControl QIP_Neg360_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType._360K_Communications_Mode_Command);
                    if (QIP_Neg360_phase != null)
                    {
                        QIMsg cmdToTest = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIP_Neg360_phase.qIMsgs, MsgType._360K_Communications_Mode_Command, MsgDecodedEnum.EDS_Data_Payload, -1);
                        if (cmdToTest != null)
                        {
                            // The EDS result is attached only when a response exists. Otherwise it
                            // is overwritten with FAIL.
                            ObjComm.obj_MPPhelper.Verify_EDS(Test_Result_EDS, cmdToTest, 2);
                            QIMsg QiMsgResponse = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(QIP_Neg360_phase.qIMsgs, cmdToTest);

                            if (QiMsgResponse != null)
                            {
                                testobj.AddTest(Test_Result_EDS);

                                // Searches for the power transfer phase starting at the
                                // negotiation phase index.
                                QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.
                                    GetExpectedQIphase(QIPktData.QIPhaseControl,
                                    Phase_Type.Power_transfer_Phase, QIP_Neg360_phase.index, 0, MsgType._353K_MPP_Communications_Mode);

                                if (MPP_PT_Phase != null)
                                {
                                    // First() throws on an empty phase message list. The catch
                                    // logs it, and no later sub-result is added.
                                    AssersionMsg Loadrampend_assertion = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd
                                    && (x.msgType == MsgType.auxiliary_power_needs_off));
                                    if (Loadrampend_assertion != null)
                                    {
                                        AssersionMsg xce_assertion = QIPktData.FWassersionMsgs.Find(x => (x.msgType == MsgType.XCE_Duty_Cycle) && x.iMsgInd > Loadrampend_assertion.iMsgInd);
                                        if (xce_assertion != null)
                                        {
                                            QIMsg qimsgbefore_XCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, xce_assertion);
                                            if (qimsgbefore_XCE != null)
                                            {
                                                double vin = 0;
                                                double stblsttime = 0;
                                                double stblsetdurtn = 0;

                                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(qimsgbefore_XCE.dStartTime, out double _, out double _, out vin, out stblsttime, out stblsetdurtn, "");
                                                double powererror_min, powererror_max;
                                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out powererror_min, out powererror_max);
                                                // PASS when vin exceeds the lower tolerance bound,
                                                // else SKIPPED. FAIL comes only from missing
                                                // assertions.
                                                control_stability.UpdateTestResult(vin > powererror_min ? TestResult.PASS : TestResult.SKIPPED);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(control_stability, qimsgbefore_XCE.GlobalPktIndex, stblsttime, stblsttime + stblsetdurtn, ((control_stability.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + AppFrameWork.StaticHelpers.FormatTime(stblsttime, AppFrameWork.Units.SECONDS)));

                                            }
                                            else
                                            {
                                                control_stability.UpdateTestDesc(@"XCE packet was not found before Power stabilises");
                                                control_stability.UpdateTestResult(TestResult.SKIPPED);
                                            }
                                        }
                                        else
                                        {
                                            control_stability.UpdateTestResult(TestResult.FAIL);
                                            control_stability.UpdateTestDesc(@"Stable operating point was not found after applying target load.", -1);
                                        }

                                    }
                                    else
                                    {
                                        control_stability.UpdateTestResult(TestResult.FAIL);
                                        control_stability.UpdateTestDesc(@"Target load was not applied.", -1);
                                    }
                                    testobj.AddTest(control_stability);

                                    // A null Result from certificate validation stops the S-ADC
                                    // checks, and none of their sub-results are attached.
                                    var Result = ObjComm.obj_MPPhelper.validateGet_Certificate(ObjComm.m_StrmSrv.AuthMsgList, Validate_Get_Certificate);
                                    testobj.AddTest(Validate_Get_Certificate);
                                     if (Result != null)
                                    {
                                        // Collects every CRC16 authentication request in the phase
                                        // whose chunk assembly request control equals
                                        // request_SADC. At least two are needed.
                                        List<QIMsg> gsadtonly = MPP_PT_Phase.qIMsgs.FindAll(x => (x.msgType == MsgType._9_byte_Authentication_Request_with_CRC16_Hi_res) 
                                         && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPP_Chunk_assembly_Request_control).DecodedVal == request_SADC);
                                        if (gsadtonly.Count > 1)
                                        {
                                            // Counts the remaining CRC16 authentication requests,
                                            // those with any other control value.
                                            List<QIMsg> gsadt = MPP_PT_Phase.qIMsgs.FindAll(x => (x.msgType == MsgType._9_byte_Authentication_Request_with_CRC16_Hi_res)
                                             && !(x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPP_Chunk_assembly_Request_control).DecodedVal == request_SADC));

                                            // Needs at least one other request and fewer of them
                                            // than chosen-value requests. For example, with
                                            // request 4, three requests of 4 and one of 3 pass (0
                                            // < 1 < 3), while two of each are SKIPPED.
                                            if (gsadt.Count > 0 && gsadt.Count < gsadtonly.Count)
                                            {
                                                repeating_SADC_2.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(repeating_SADC_2, gsadtonly.Last());
                                                testobj.AddTest(repeating_SADC_2);
                                                // Only the last repeated request's response is
                                                // checked. PASS needs a _Control_ACK whose
                                                // Generic_data_response element decodes to 0.
                                                var response = ObjComm.obj_MPPhelper.GetQImessageResponse(MPP_PT_Phase.qIMsgs, gsadtonly.Last(), MsgDecodedEnum.Generic_data_response);
                                                if (response != null)
                                                {
                                                    var control = response.iMsgElements.GetMsgElement(MsgDecodedEnum.Generic_data_response);
                                                    if ((response.msgType == MsgType._Control_ACK) && (control.DecodedVal == 0))
                                                    {
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_PTx_ResponseToSADC, response, @"SDSR[ACK] response was found");
                                                        verify_PTx_ResponseToSADC.UpdateTestResult(TestResult.PASS);
                                                    }
                                                    else
                                                    {
                                                        // A wrong response is mapped to the request rather
                                                        // than to the response message.
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_PTx_ResponseToSADC, gsadtonly.Last(), @"Unexpected response found");
                                                        verify_PTx_ResponseToSADC.UpdateTestResult(TestResult.FAIL);
                                                    }



                                                }
                                                else
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_PTx_ResponseToSADC, gsadtonly.Last(), @"SDSR[ACK] response was not found");
                                                    verify_PTx_ResponseToSADC.UpdateTestResult(TestResult.FAIL);
                                                }
                                                testobj.AddTest(verify_PTx_ResponseToSADC);

                                            }
                                            else
                                            {
                                                // Reached when there is no other request, or when
                                                // the others are not fewer than the repeated ones.
                                                // The acknowledgement check is not attached.
                                                repeating_SADC_2.UpdateTestDesc(@"S-ADC[request]  open & close count was not mismatching");
                                                repeating_SADC_2.UpdateTestResult(TestResult.SKIPPED);
                                                testobj.AddTest(repeating_SADC_2);
                                            }

                                        }
                                        else
                                        {
                                            // Fewer than two chosen-value requests. Nothing after
                                            // this point is attached.
                                            repeating_SADC_2.UpdateTestDesc($"S-ADC[request= [{request_SADC}] was not found with expected count");
                                            repeating_SADC_2.UpdateTestResult(TestResult.SKIPPED);
                                            testobj.AddTest(repeating_SADC_2);
                                        }
                                    }


                                }
                        
                                else
                                {
                                    // Without a power transfer phase, only the EDS result and this
                                    // SKIPPED result are attached.
                                    Test_Result_PT_PH.UpdateTestResult(TestResult.SKIPPED);
                                    Test_Result_PT_PH.UpdateTestDesc(@"Power transfer phase was not found, verify setup and rerun", -1);
                                    testobj.AddTest(Test_Result_PT_PH);
                                }
                            }
                            else
                            {
                                Test_Result_EDS.UpdateTestResult(TestResult.FAIL);
                                Test_Result_EDS.UpdateTestDesc(@"PTx failed to response for Extended data stream packet");
                                testobj.AddTest(Test_Result_EDS);
                            }
                        }
                        else
                        {
                            Test_Result_EDS.UpdateTestResult(TestResult.SKIPPED);
                            Test_Result_EDS.UpdateTestDesc(@"PRx failed to send Extended data stream packet with QI Auth enabled");
                            testobj.AddTest(Test_Result_EDS);
                        }
                    }
                    else
                    {
                        // A missing negotiation phase makes this the only attached sub-result.
                        QITest_Result_Neg_PH.UpdateTestResult(TestResult.SKIPPED);
                        QITest_Result_Neg_PH.UpdateTestDesc(@"Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.", -1);
                        testobj.AddTest(QITest_Result_Neg_PH);
                    }
                    #endregion Test-1 >> "TD_1_10_6_9: Verify EDS packet with response"
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Sub-results already attached remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, testCase.TestId + @" --> ValidateTest()" + ex);
            }

            return isexecuted;
         }
        /// <summary>
        /// Maps a subtest id to the S-ADC request control value: 0 gives 4, 1 gives 3, and any
        /// other id gives 0.
        /// </summary>
        public int requestBasedOnSubTestID(int subTest) {
            if(subTest==0)
                return 4;
            else if(subTest==1)
                return 3;
            return 0;
        }
    }
}
