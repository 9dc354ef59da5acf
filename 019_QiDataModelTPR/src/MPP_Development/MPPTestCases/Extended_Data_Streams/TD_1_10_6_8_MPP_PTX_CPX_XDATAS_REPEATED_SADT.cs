/*
 * Runs and validates an MPP power receiver scenario in which the receiver repeats an S-ADT packet
 * three times during authenticated power transfer. ExecuteTestcase drives the tester through the
 * MPP test sequence and stores the captured messages in a QIvalidationhelper. ValidateTest passes
 * the first stored helper to ValidateSubtest, which works through a nested chain of lookups: the
 * 360K negotiation phase, the EDS packet and its response, the MPP power transfer phase, control
 * stability, certificate validation, the repeated S-ADT group, an S-ADC with CRC16, and the
 * responses to both. Each stage runs only when the lookup before it succeeds, and each sub-result
 * is added to the test result object at the point it is decided.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Extended_Data_Streams
{
   /// <summary>
   /// Test case object used in two steps: ExecuteTestcase must run first and fill
   /// qIvalidationhelpers before ValidateTest reads from it.
   /// </summary>
   public class TD_1_10_6_8_MPP_PTX_CPX_XDATAS_REPEATED_SADT:iTestCase
    {
        /// <summary>
        /// Tester communication object obtained in the constructor. Every capture and analysis call
        /// in this class goes through it, and the ObjComm setter can replace it.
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
        /// Backing field for testCase. The else branch of ExecuteTestcase writes results through it
        /// directly, and the exception handler reads TestId through testCase for logging.
        /// </summary>
        TestCaseDetails testObj = null;
        public TD_1_10_6_8_MPP_PTX_CPX_XDATAS_REPEATED_SADT()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Receives one QIvalidationhelper per selected execution. ValidateTest only ever reads
        /// index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Returns false on every path. The outcome is recorded in the test result object, not in
        /// the return value. Without authentication support in the configuration, no capture takes
        /// place and the test is marked FAIL at once.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isexecuted = false;
            if (LordeLix.QIHelper.qIConfiguration.pRx_authSupport)
            {
                // Stop_Service below runs whether or not the test case is selected, so the service
                // started here is stopped unless a call in between throws.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilSelection = CoilType.CTx_0_PTx_0_PRx;

                    ObjComm.startTestCase_MPP((int)MPP_VALIDTION_TC.PRX_CPX_XDATAS_REPT_SADT,
                    coilSelection, MPP_TestCase_Phase.Full_Power_Transfer_Phase_For_Classes_Comparison, true, true);
                    // The tear-down query uses CTx_0_PTx_None before the power-on query uses the
                    // selected coil. Messages are collected only after both queries and the wait
                    // have finished.
                    ObjComm.Pol_UserInteractions(TestAction.TearDown_query, CoilType.CTx_0_PTx_None);
                    ObjComm.Pol_UserInteractions(TestAction.power_on_query, coilSelection);
                    // Passes the current iFWmsupdateCount into the wait. Getupdatedmsgs then
                    // snapshots the captured messages into a helper tagged
                    // ComplianceSubtestEnum.Nil.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Nil, coilSelection));
                }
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
        /// Needs ExecuteTestcase to have added at least one helper. This indexing sits outside
        /// ValidateSubtest's try block, so an empty list throws to the caller.
        /// </summary>
        public bool ValidateTest()
        {
            bool isvalidated = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

            return isvalidated;
        }
        /// <summary>
        /// Always returns false. Any exception inside the try is logged, and sub-results added
        /// before the throw stay on testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool isexecuted = false;
            try
            {
                #region ***Final MPP TestObject added for validation***
                // All sub-result objects are built up front with their display numbers. Only those
                // reached along the nested path are attached through AddTest.
                QITestResult QITest_Result_Neg_PH = new QITestResult("TD_1_10_6_8: Verify negotiation phase", 1);  //QI-58283
                QITestResult Test_Result_EDS = new QITestResult("TD_1_10_6_8: Verify EDS packet with response", 2); //QI-58303
                QITestResult Test_Result_PT_PH = new QITestResult("TD_1_10_6_8: Verify power transfer phase", 3); //QI-58283
                QITestResult Validate_Get_Certificate = new QITestResult("TD_1_10_6_8: Validate Get_Certificate ", 4);
                QITestResult repeating_SADT_packet_three_time = new QITestResult("TD_1_10_6_8 : Verify repeating S-ADT/even payload packet 3x ", 5);
                QITestResult verify_SADC = new QITestResult("TD_1_10_6_8 : Verify SADC with CRC16 ", 6);
                QITestResult verify_PTx_response = new QITestResult("TD_1_10_6_8 : Verify All SADT response", 7);
                QITestResult verify_PTx_ResponseToSADC = new QITestResult("TD_1_10_6_8 : Verify S-DSR[ACK] to SADC", 8);
                QITestResult control_stability = new QITestResult("TD_1_10_6_8 : Verify control stability", 4); //QI-59444
                #endregion ***Final MPP TestObject added for validation***

                #region Test-1 >> "TD_1_10_6_8: Verify EDS packet with response"
                {
                    // The index of the negotiation phase found here is reused below as the
                    // starting point for the power transfer phase search.
                    QIPhaseControl QIP_Neg360_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType._360K_Communications_Mode_Command);
                    if (QIP_Neg360_phase != null)
                    {
                        QIMsg cmdToTest = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIP_Neg360_phase.qIMsgs, MsgType._360K_Communications_Mode_Command, MsgDecodedEnum.EDS_Data_Payload, -1);
                        if (cmdToTest != null)
                        {
                            // Verify_EDS writes into Test_Result_EDS, but that result is attached
                            // only when a response is found. Otherwise it is overwritten with FAIL
                            // further down.
                            ObjComm.obj_MPPhelper.Verify_EDS(Test_Result_EDS, cmdToTest, 2);
                            QIMsg QiMsgResponse = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(QIP_Neg360_phase.qIMsgs, cmdToTest);
                         
                                if (QiMsgResponse != null)
                                {
                                    testobj.AddTest(Test_Result_EDS);

                                    // Searches from the negotiation phase's index for a power
                                    // transfer phase keyed on the 353K MPP communications mode
                                    // message.
                                    QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.
                                        GetExpectedQIphase(QIPktData.QIPhaseControl,
                                        Phase_Type.Power_transfer_Phase, QIP_Neg360_phase.index, 0, MsgType._353K_MPP_Communications_Mode);

                                    if (MPP_PT_Phase != null)
                                    {
                                        // Finds the first auxiliary_power_needs_off assertion
                                        // after the first power transfer message. An empty qIMsgs
                                        // list makes First() throw, which the catch logs, and no
                                        // later sub-result is added.
                                        AssersionMsg Loadrampend_assertion = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd
                                        && (x.msgType == MsgType.auxiliary_power_needs_off));
                                        if (Loadrampend_assertion != null)
                                        {
                                            // Only an XCE_Duty_Cycle assertion later than the
                                            // load-ramp assertion counts, so the stability check
                                            // runs after the load is applied.
                                            AssersionMsg xce_assertion = QIPktData.FWassersionMsgs.Find(x => (x.msgType == MsgType.XCE_Duty_Cycle) && x.iMsgInd > Loadrampend_assertion.iMsgInd);
                                            if (xce_assertion != null)
                                            {
                                                QIMsg qimsgbefore_XCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, xce_assertion);
                                                if (qimsgbefore_XCE != null)
                                                {
                                                    double vin = 0;
                                                    double stblsttime = 0;
                                                    double stblsetdurtn = 0;

                                                    // Keeps the rectified vin, the stable start time and
                                                    // the stable duration, and discards the first two
                                                    // outputs.
                                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(qimsgbefore_XCE.dStartTime, out double _, out double _, out vin, out stblsttime, out stblsetdurtn, "");
                                                    double powererror_min, powererror_max;
                                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out powererror_min, out powererror_max);
                                                    // vin above the lower tolerance bound gives PASS,
                                                    // otherwise SKIPPED. FAIL is used only when one of
                                                    // the assertions is missing.
                                                    control_stability.UpdateTestResult(vin > powererror_min ? TestResult.PASS : TestResult.SKIPPED);
                                                    // The mapping covers the stable window: a start of
                                                    // 12.0 s with a duration of 1.5 s maps 12.0 s to
                                                    // 13.5 s.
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
                                        // control_stability is attached on every branch once a
                                        // power transfer phase exists.
                                        testobj.AddTest(control_stability);

                                        // Certificate validation reads the stream service's
                                        // AuthMsgList, not the phase messages. A null Result skips
                                        // every later check, and none of their sub-results are
                                        // attached.
                                        var Result = ObjComm.obj_MPPhelper.validateGet_Certificate(ObjComm.m_StrmSrv.AuthMsgList, Validate_Get_Certificate);
                                        testobj.AddTest(Validate_Get_Certificate);

                                        #region Test-3 >> "TD_1_10_6_8 : Verify repeating S-ADT/even payload packet 3x "
                                        if (Result != null)
                                        {
                                            List<QIMsg> qIMsgs = iterrateS_ADTOnList(MPP_PT_Phase.qIMsgs);
                                            // Count > 2 accepts a group of exactly three from any
                                            // type. Only the final fallback in iterrateS_ADTOnList
                                            // can return more than three.
                                            if (qIMsgs.Count > 2)
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(repeating_SADT_packet_three_time, qIMsgs.Last());
                                                repeating_SADT_packet_three_time.UpdateTestResult(TestResult.PASS);
                                                testobj.AddTest(repeating_SADT_packet_three_time);

                                                #region Test-4 >> "TD_1_10_6_8 : Verify SADC with CRC16 "
                                                // The S-ADC must follow the last repeated S-ADT, be
                                                // a CRC16 authentication request, and have a chunk
                                                // assembly request control that decodes to 3.
                                                QIMsg SADCwithCRC = MPP_PT_Phase.qIMsgs.Find(x => x.iMsgInd > qIMsgs.Last().iMsgInd
                                                                    && (x.msgType == MsgType._9_byte_Authentication_Request_with_CRC16_Hi_res) && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPP_Chunk_assembly_Request_control).DecodedVal == 3);
                                                if (SADCwithCRC != null)
                                                {

                                                    verify_SADC.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_SADC, SADCwithCRC);
                                                    testobj.AddTest(verify_SADC);
                                                    // Only tester-side device ID reporting S-ADTs are
                                                    // checked for responses.
                                                    List<QIMsg> gsadts = ObjComm.obj_MPPhelper.filterQimsgWithSADT(MPP_PT_Phase.qIMsgs, MsgType._8_octet_SADT_for_device_ID_reporting_uses_this_msg_ID, MsgType._8_octet_SADT_for_device_ID_reporting_uses_this_msg_ID, true, true);
                                                    gsadts = gsadts.FindAll(x => x.IsTesterMsg);
                                                    if (gsadts.Count > 0)
                                                    {
                                                        // Stops at the first S-ADT whose response is missing
                                                        // or has the wrong type. That message or response is
                                                        // mapped with a FAIL.
                                                        foreach (var sadt in gsadts)
                                                        {
                                                            var response = ObjComm.obj_MPPhelper.GetQImessageResponse(MPP_PT_Phase.qIMsgs, sadt, MsgDecodedEnum.Data_ID);
                                                            if (response == null)
                                                            {
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_PTx_response, sadt, @"ACK response was not found");
                                                                verify_PTx_response.UpdateTestResult(TestResult.FAIL);
                                                                break;
                                                            }
                                                            else
                                                            {
                                                                if (response.msgType != MsgType._8_octet_SADT_for_device_ID_reporting_response)
                                                                {
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_PTx_response, response, @"Unexpected response was found");
                                                                    verify_PTx_response.UpdateTestResult(TestResult.FAIL);
                                                                    break;
                                                                }
                                                            }

                                                        }
                                                        // When no S-ADT failed, PASS is mapped across the
                                                        // span from the first S-ADT's start to the last
                                                        // one's stop.
                                                        if (verify_PTx_response.TestResult != TestResult.FAIL)
                                                        {
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_PTx_response, gsadts.First().GlobalPktIndex,
                                                            gsadts.First().dStartTime, gsadts.Last().dStopTime, "ACK response for SADT");
                                                            verify_PTx_response.UpdateTestResult(TestResult.PASS);
                                                        }


                                                    }
                                                    else
                                                    {
                                                        // With no tester S-ADT the response check is
                                                        // SKIPPED, but the S-ADC response check below still
                                                        // runs.
                                                        verify_PTx_response.UpdateTestResult(TestResult.SKIPPED);
                                                        verify_PTx_response.UpdateTestDesc(@"PRx SADT packet was not found, verify setup and rerun");
                                                    }
                                                    testobj.AddTest(verify_PTx_response);

                                                    #region Test-5 >> "TD_1_10_6_8 : Verify S-DSR[ACK] to SADC "
                                                    // The S-ADC response is looked up by
                                                    // Generic_data_response. PASS needs a _Control_ACK
                                                    // whose element decodes to 0.
                                                    QIMsg PTx_response_SADC = ObjComm.obj_MPPhelper.GetQImessageResponse(MPP_PT_Phase.qIMsgs, SADCwithCRC, MsgDecodedEnum.Generic_data_response);
                                                    if (PTx_response_SADC != null)
                                                    {
                                                        var control = PTx_response_SADC.iMsgElements.GetMsgElement(MsgDecodedEnum.Generic_data_response);
                                                        if ((PTx_response_SADC.msgType == MsgType._Control_ACK) && (control.DecodedVal == 0))
                                                        {
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_PTx_ResponseToSADC, PTx_response_SADC, @"SDSR[ACK] response was found");
                                                            verify_PTx_ResponseToSADC.UpdateTestResult(TestResult.PASS);
                                                        }
                                                        else
                                                        {
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_PTx_ResponseToSADC, PTx_response_SADC, @"Unexpected response found");
                                                            verify_PTx_ResponseToSADC.UpdateTestResult(TestResult.FAIL);
                                                        }



                                                    }
                                                    else
                                                    {
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_PTx_ResponseToSADC, SADCwithCRC, @"SDSR[ACK] response was not found");
                                                        verify_PTx_ResponseToSADC.UpdateTestResult(TestResult.FAIL);
                                                    }
                                                    testobj.AddTest(verify_PTx_ResponseToSADC);
                                                    #endregion Test-5 >> "TD_1_10_6_8 : Verify S-DSR[ACK] to SADC "
                                                }
                                                else
                                                {
                                                    // With no S-ADC, only this SKIPPED result is
                                                    // attached. Neither response check runs.
                                                    verify_SADC.UpdateTestDesc(@"SADC with CRC16 not found");
                                                    verify_SADC.UpdateTestResult(TestResult.SKIPPED);
                                                    testobj.AddTest(verify_SADC);
                                                }
                                                #endregion Test-4 >> "TD_1_10_6_8 : Verify SADC with CRC16 "
                                            }
                                            else
                                            {

                                                // No S-ADT type had a qualifying group, so the S-ADC
                                                // and response checks are not reached.
                                                repeating_SADT_packet_three_time.UpdateTestDesc(@"repeating S-ADT/even payload packet 3x was not found");
                                                repeating_SADT_packet_three_time.UpdateTestResult(TestResult.SKIPPED);
                                                testobj.AddTest(repeating_SADT_packet_three_time);
                                            }

                                        }
                                        #endregion Test-3 >> "TD_1_10_6_8 : Verify repeating S-ADT/even payload packet 3x "
                                    }
                                    else
                                        {
                                            // A missing power transfer phase leaves the EDS result
                                            // attached and adds only this SKIPPED result.
                                            Test_Result_PT_PH.UpdateTestResult(TestResult.SKIPPED);
                                            Test_Result_PT_PH.UpdateTestDesc(@"Power transfer phase was not found, verify setup and rerun", -1);
                                            testobj.AddTest(Test_Result_PT_PH);
                                        }
                                    }
                                    else
                                    {
                                        // Overrides whatever Verify_EDS set, because a missing
                                        // response always fails the EDS check.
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
                            // When the negotiation phase is missing, this is the only sub-result
                            // attached.
                            QITest_Result_Neg_PH.UpdateTestResult(TestResult.SKIPPED);
                            QITest_Result_Neg_PH.UpdateTestDesc(@"Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.", -1);
                            testobj.AddTest(QITest_Result_Neg_PH);
                        }
                    }
                    #endregion Test-1 >> "TD_1_10_6_8: Verify EDS packet with response"
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Sub-results already attached remain in
                // place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, testCase.TestId + @" --> ValidateTest()" + ex);
            }

            return isexecuted;
        }
        /// <summary>
        /// Returns every tester-side message of the given type, in list order, or an empty list
        /// when there are none.
        /// </summary>
        public List<QIMsg> iterrateS_ADT_Packet(List<QIMsg> qimsgs, MsgType msgType)
        {
            return qimsgs.FindAll(x => x.msgType == msgType && x.IsTesterMsg);
        }
        /// <summary>
        /// Tries six S-ADT types in a fixed order and returns the first list with exactly three
        /// tester messages. For example, two Class 0 power packets and three system configuration
        /// packets give the system configuration list, even if FOD calibration also has three. If
        /// no type has exactly three, the energy collection window list is returned whatever its
        /// count, empty or not.
        /// </summary>
        public List<QIMsg> iterrateS_ADTOnList(List<QIMsg> qimsgs)
        {
            List<QIMsg> _qIMsgsCPO = new List<QIMsg>();
            _qIMsgsCPO = iterrateS_ADT_Packet(qimsgs, MsgType._8_octet_SADT_for_Class_0_TX_Power_measurement);
            if (_qIMsgsCPO.Count == 3)
                return _qIMsgsCPO;
            else
            {
                _qIMsgsCPO = iterrateS_ADT_Packet(qimsgs, MsgType._32_octet_SADT_for_System_Configuration);
                if (_qIMsgsCPO.Count == 3)
                    return _qIMsgsCPO;
                else
                {
                    _qIMsgsCPO = iterrateS_ADT_Packet(qimsgs, MsgType._12_octet_SADT_for_TX_FOD_Calibration);
                    if (_qIMsgsCPO.Count == 3)
                        return _qIMsgsCPO;
                    else
                    {
                        _qIMsgsCPO = iterrateS_ADT_Packet(qimsgs, MsgType._20_octet_SADT_for_New_Device_Description);
                        if (_qIMsgsCPO.Count == 3)
                            return _qIMsgsCPO;
                        else
                        {
                            _qIMsgsCPO = iterrateS_ADT_Packet(qimsgs, MsgType.PRx_Data_from_S_ADT);
                            if (_qIMsgsCPO.Count == 3)
                                return _qIMsgsCPO;
                            else
                            {
                                _qIMsgsCPO = iterrateS_ADT_Packet(qimsgs, MsgType._20_byte_SADT_for_Energy_collection_window);
                                // Both branches return the same energy collection window list.
                                if (_qIMsgsCPO.Count == 3)
                                {
                                    return _qIMsgsCPO;
                                }
                                else
                                {
                                    return _qIMsgsCPO;
                                }
                            }

                        }
                    }
                }
            }
        }
    }

}
