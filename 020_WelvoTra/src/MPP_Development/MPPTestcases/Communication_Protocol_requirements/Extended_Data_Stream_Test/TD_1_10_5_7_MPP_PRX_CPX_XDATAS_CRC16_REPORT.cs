/*
 * Captures PTx-to-PRx auth data streamer traffic for a PRx that reports Cloak support and grades
 * it in two sub-results: ATN handling, and the CRC status that the PTx reports in reply to the
 * PRx's start/stop data protocol control packets. ExecuteTestcase stores the capture in the helper
 * list, and ValidateTest validates only the first entry, so the calls must come in that order.
 * ValidateSubtest first moves the start index through the 128kHz and 360kHz assertions and
 * ValidateEDS. ValidateCRCReport then walks each control packet in the window and folds every
 * outcome into one shared sub-result.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_1_10_5_7_MPP_PRX_CPX_XDATAS_CRC16_REPORT : iTestCase
    {
        #region Properties
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion Properties

        #region Variables

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Filled once by the constructor; when false, both ExecuteTestcase and ValidateTest skip
        /// all their work.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        #endregion Variables

        #region Constructor
        public TD_1_10_5_7_MPP_PRX_CPX_XDATAS_CRC16_REPORT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // The capability is read once here, so a change on the tester side after construction
            // is not seen by this instance.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CloakSupport, null);

        }
        #endregion Constructor

        #region Methods
        public bool ExecuteTestcase()
        {
            bool isCompleted = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId);
                // The timeout is the per-case constant times the number of selected cases; for
                // example, 2 selected cases double the wait.
                int testTimeOut = (Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC) * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PTtoPRx_AuthDataStreamer);

                ObjComm.waitforvalidMsgs(10, testTimeOut, ObjComm.iFWmsupdateCount, new StatusMessage());



                // Only the first helper added here is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTSideTest, testCase.TestResultObject.TestCoilType));


                ObjComm.Stop_Service(testCase.TestId);
            }
            return isCompleted;
        }

        public bool ValidateTest()
        {
            bool isValidated = false;

            if (IS_AUTH_SUPPORTED)
            {
                // Without a stored capture the test is marked INCOMPLETE instead of being
                // validated.
                if (_qivalidation.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result that ValidateSubtest's UpdateMainTestRes call left on
                    // TestResultObject.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return isValidated;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isValidated = false;
            QITestResult iTest1 = new QITestResult("Verify PRx responded with DSR/POLL for PTx ATN", 1);
            QITestResult iTest2 = new QITestResult("Verify computed CRC", 2);
            try
            {
                int StInd = 0;
                // StInd is advanced by reference in the calls below, while SpInd, the captured
                // stop index, bounds every window check.
                int SpInd = Convert.ToInt32(QiPktData.tcParams.TestStopInd);

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                var status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest1, _128kHzAssertion, ref StInd, "128kHz");

                if (!status)
                {
                    // A failed assertion returns early, yet the finally block still posts both
                    // sub-results.
                    return isValidated;
                }

                status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest1, _360kHzAssertion, ref StInd, "360kHz");
                if (!status)
                {
                    return isValidated;
                }

                // Must come before the ATN and CRC checks, since it can move StInd, which they use
                // as the window start.
                ObjComm.obj_MPPhelper.ValidateEDS(testobj, QiPktData, ref StInd, SpInd);
                ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, iTest1, StInd, SpInd, Constants_MPP_TPT.PTphasePkts);
                ValidateCRCReport(QiPktData, iTest2, StInd, SpInd);



            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            finally
            {
                // Posts both sub-results whether validation finished, returned early or threw.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { iTest1, iTest2 });
            }

            return isValidated;
        }

        private void ValidateCRCReport(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, int SpInd)
        {
            try
            {
                // Selects PRx control packets sent as authentication requests whose iMsgInd lies
                // in the inclusive StInd to SpInd window.
                var SADTPktes = QiPktData.qIMsgs.FindAll(x => (x.msgType == MsgType.Start_Stop_DATA_Protocol_Control) && x.msgCategory == MsgCategory.AuthenticationRequests && x.iMsgInd >= StInd && x.iMsgInd <= SpInd);
               
                // Fewer than two such packets in the window is reported as INCOMPLETE without
                // examining them.
                if (SADTPktes?.Count >= 2)
                {
                    // Every packet updates the same result; a correct response does not replace an
                    // earlier failed or incomplete result.
                    for (int i = 0; i < SADTPktes.Count; i++)
                    {
                        var Cmdbit = SADTPktes[i].iMsgElements.GetMsgElement(MsgDecodedEnum.Streamer_Command_bit);
                        var SkipFlag=SADTPktes[i].iMsgElements.GetMsgElement(MsgDecodedEnum.AUTH_skip_flag);

                        // A packet missing either the command bit or the skip flag element is
                        // passed over without touching the result.
                        if (Cmdbit != null && SkipFlag!=null)
                        {
                            if (SkipFlag.DecodedVal == 1)
                            {
                                // With the skip flag set, only a command bit value of 3 leads to a
                                // CRC check; other values leave the result unchanged.
                                if (Cmdbit.ParamValue == 3)
                                {
                                    // The response is searched for in all captured messages, not
                                    // only the window, keyed on the CRC16 polynomial and auth
                                    // packet count elements.
                                    var SDSR = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, SADTPktes[i], MsgDecodedEnum.DATA_stream_CRC16_Polynomial, MsgDecodedEnum.Auth_Packet_Count_In_Session);
                                    if (SDSR != null)
                                    {
                                        // A reply that is not a start/stop data protocol status
                                        // sent as an authentication response marks the result
                                        // INCOMPLETE.
                                        if (SDSR.msgType == MsgType.Start_Stop_DATA_Protocol_Status && SDSR.msgCategory == MsgCategory.AuthenticationResponses)
                                        {
                                            var CrcCheck = SDSR.iMsgElements.GetMsgElement(MsgDecodedEnum.DATA_stream_CRC16_Polynomial);
                                            string value = string.Empty;
                                            // A decoded value of 0 is graded proper. A missing CRC
                                            // element fails this comparison and falls to FAIL,
                                            // with an empty element description in the text.
                                            if (CrcCheck?.DecodedVal == 0)
                                            {
                                               
                                                if (itest2.TestResult != TestResult.INCOMPLETE)
                                                    itest2.UpdateTestResult(TestResult.PASS);
                                                value = "proper";
                                            }
                                           else
                                            {
                                               
                                                // FAIL is written unconditionally, and so is each
                                                // INCOMPLETE below, so the final result follows the
                                                // order of packets. For example, a FAIL followed by
                                                // an unanswered packet ends as INCOMPLETE.
                                                itest2.UpdateTestResult(TestResult.FAIL);
                                                value = "not proper";
                                            }
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SDSR, "Computed CRC is " + value + " - " + CrcCheck?.ElementDes + " [" + StaticHelpers.FormatTime(SDSR.dStartTime) + "]");
                                        }
                                        else
                                        {
                                            itest2.UpdateTestResult(TestResult.INCOMPLETE);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SDSR, "[INC] PTx failed to respond with SDSR packet");
                                        }
                                    }
                                    else
                                    {
                                        // No response at all to this control packet is recorded as
                                        // INCOMPLETE at the packet's own time.
                                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SADTPktes[i], "[INC] Response not found for SADC at " + StaticHelpers.FormatTime(SADTPktes[i].dStartTime));
                                    }
                                }
                            }
                            else
                            {
                                // A skip flag other than 1 marks INCOMPLETE for this packet, and
                                // later packets are still examined.
                                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SADTPktes[i], "[INC] PRx failed to use Qi Auth Streamer at " + StaticHelpers.FormatTime(SADTPktes[i].dStartTime));
                            }
                        }
                    }

                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("Less than two SADC/CLOSE packets found");
                }

            }
            catch (Exception ex)
            {
                // An exception is only logged; itest2 keeps whatever result the loop had written
                // before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion Methods
    }
}
