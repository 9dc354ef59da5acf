/*
 * Captures PTx-to-PRx auth data streamer traffic for a PRx that reports Cloak support, then grades
 * the recording in three sub-results. ExecuteTestcase starts the tester service, waits for
 * messages and stores them as a QIvalidationhelper. ValidateTest reads only the first stored
 * helper, so it must run after ExecuteTestcase. ValidateSubtest narrows the message window with
 * the 128kHz and 360kHz assertions and ValidateEDS. It then checks ATN handling, checks that no QI
 * EPP packet types appear, and checks that every qualifying PRx auth packet in the window got a
 * PTx response.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_1_10_5_6_MPP_PRX_CPX_XDATAS_ILL_DATA_STREAM : iTestCase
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
        /// Set once in the constructor; when false, ExecuteTestcase captures nothing and
        /// ValidateTest leaves the test result as it was.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;

        #endregion Variables

        #region Constructor
        public TD_1_10_5_6_MPP_PRX_CPX_XDATAS_ILL_DATA_STREAM()
        {
            // m_ObjComm has to be assigned before the capability query below, which reads it
            // through the ObjComm property.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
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
                // The wait scales with the number of selected test cases; for example, with 3
                // selected cases the timeout is three times the per-case constant.
                int testTimeOut = (Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC) * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(6, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PTtoPRx_AuthDataStreamer);

                ObjComm.waitforvalidMsgs(10, testTimeOut, ObjComm.iFWmsupdateCount, new StatusMessage());

                // Wraps the messages gathered so far as a PT-side helper tagged with the coil
                // type; only index 0 of this list is validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTSideTest, testCase.TestResultObject.TestCoilType));

                // Pairs with Start_Service above and, like it, runs only inside the supported
                // branch.
                ObjComm.Stop_Service(testCase.TestId);
            }
            return isCompleted;
        }

        public bool ValidateTest()
        {
            bool isValidated = false;

            if (IS_AUTH_SUPPORTED)
            {
                // An empty list means ExecuteTestcase never stored a capture, which is reported as
                // INCOMPLETE instead of indexing into an empty list.
                if (_qivalidation.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // ValidateSubtest writes its sub-results into TestResultObject through
                    // UpdateMainTestRes, and this line re-applies the combined result through
                    // UpdateTestResult.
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
            QITestResult iTest2 = new QITestResult("Validate PTx responds to all Auth Packets", 2);
            QITestResult iTest3 = new QITestResult("Validate QI EPP are supported or not", 3);
            try
            {
                // StInd starts at the first message and is passed by reference to the assertion
                // checks and ValidateEDS, which can move it. SpInd comes from the captured test
                // stop index and stays fixed.
                int StInd = 0;
                int SpInd = Convert.ToInt32(QiPktData.tcParams.TestStopInd);

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                // Both assertion checks record into iTest1. A failed 128kHz or 360kHz assertion
                // ends validation early, but the finally block still posts all three sub-results.
                var status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest1, _128kHzAssertion, ref StInd, "128kHz");

                if (!status)
                {
                    return isValidated;
                }

                status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest1, _360kHzAssertion, ref StInd, "360kHz");
                if (!status)
                {
                    return isValidated;
                }

                // Runs before the window-based checks because it can move StInd. ValidateQIEPPPkts
                // on the next line scans every captured message, not just the window.
                ObjComm.obj_MPPhelper.ValidateEDS(testobj, QiPktData, ref StInd, SpInd);
                ValidateQIEPPPkts(QiPktData.allmgs, iTest3);


                ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, iTest1, StInd, SpInd, Constants_MPP_TPT.PTphasePkts);
                List<QIMsg> AuthenticationPktsPRx = new List<QIMsg>();
                // AuthenticationPktsPRx is filled as a side effect, while the returned list is the
                // whole index window that is later searched for responses.
                List<QIMsg> qiList = GetAuthPktsPRx(QiPktData, StInd, SpInd, AuthenticationPktsPRx, iTest2);
                ValidateResponseForAuthPkts(iTest2, AuthenticationPktsPRx, qiList);



            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            finally
            {
                // Runs on success, early return and exception alike, so the sub-results always
                // reach testobj in the order 1, 2, 3.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { iTest1, iTest2, iTest3 });
            }

            return isValidated;
        }
        private void ValidateResponseForAuthPkts(QITestResult itest2, List<QIMsg> AuthenticationPktsPRx, List<QIMsg> qiList)
        {
            try
            {
                if (AuthenticationPktsPRx.Count > 0)
                {
                    foreach (var item in AuthenticationPktsPRx)
                    {
                        // Searches the window for this packet's response, matched on the
                        // Auth_Packet_Count_In_Session element.
                        var pki = ObjComm.obj_MPPhelper.GetQImessageResponse(qiList, item, MsgDecodedEnum.Auth_Packet_Count_In_Session, MsgDecodedEnum.Auth_Packet_Count_In_Session, -1, MsgType.Unknown);
                        if (pki == null)
                        {
                            itest2.UpdateTestResult(TestResult.INCOMPLETE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, item, "[INC] PTx failed to respond for PRx Auth Packet(" + StaticHelpers.FormatTime(item.dStartTime) + ")");

                            // The first unanswered packet ends the scan. With three packets where
                            // the second has no response, INCOMPLETE is mapped to the second
                            // packet's time and the third is never checked.
                            break;
                        }
                    }

                    // PASS is written only if no missing response marked the result INCOMPLETE
                    // above; the mapping spans the first to the last auth packet.
                    if (itest2.TestResult != TestResult.INCOMPLETE)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, AuthenticationPktsPRx.First().GlobalPktIndex, AuthenticationPktsPRx.First().dStartTime, AuthenticationPktsPRx.Last().dStartTime, "PTx responded for all the PRx Auth packets \n Last Auth packet found at " + StaticHelpers.FormatTime(AuthenticationPktsPRx.Last().dStartTime));
                    }
                }
                else
                {
                    // A window with no qualifying PRx auth packets counts as INCOMPLETE, not FAIL.
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("[INC]: PRx failed to send Auth packets");
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }

        }
        private List<QIMsg> GetAuthPktsPRx(QIvalidationhelper QiPktData, int StInd, int SpInd, List<QIMsg> AuthenticationPktsPRx, QITestResult itest)
        {
            // Window bounds are inclusive: with StInd 5 and SpInd 8, messages with iMsgInd 5, 6, 7
            // and 8 are kept.
            List<QIMsg> _qiList = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= StInd && x.iMsgInd <= SpInd);
            QIMsgElement qIMsgElement;
            try
            {
                foreach (var item in _qiList)
                {

                    if (item.msgCategory == MsgCategory.AuthenticationRequests)
                    {
                        // A packet qualifies only when it is an authentication request of an SADT
                        // type or a start/stop data protocol control or status message, and its
                        // AUTH_skip_flag element decodes to 1. A packet lacking that element fails
                        // the null-conditional comparison and is skipped.
                        if ((Constants_MPP_TPT.SADTMessagesList.Contains(item.msgType)) || (item.msgType == MsgType.Start_Stop_DATA_Protocol_Control) || (item.msgType == MsgType.Start_Stop_DATA_Protocol_Status))
                        {
                            qIMsgElement = (item.iMsgElements.GetMsgElement(MsgDecodedEnum.AUTH_skip_flag));
                            if (qIMsgElement?.DecodedVal == 1)
                            {
                                AuthenticationPktsPRx.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            // If an exception interrupts the loop, the window is still returned and the output
            // list keeps the packets added so far.
            var qiList = _qiList;
            return qiList;
        }


        private bool ValidateQIEPPPkts(List<iMsg> allmsgs, QITestResult itest)
        {
            bool bSuccess = false;


            try
            {
                List<iMsg> eppPktslst = new List<iMsg>();


                foreach (var item in allmsgs)
                {
                    // Any message of these ADT/ADC types anywhere in the capture, not just in the
                    // window, makes the sub-result FAIL.
                    if (item.msgType == MsgType.ADT_A6 || item.msgType == MsgType.ADT_A7 || item.msgType == MsgType.ADT_16 || item.msgType == MsgType.ADT_17 || item.msgType == MsgType.ADT_FC || item.msgType == MsgType.ADT_FD || item.msgType == MsgType.ADT_26 || item.msgType == MsgType.ADT_27 || item.msgType == MsgType.ADT_36 || item.msgType == MsgType.ADT_37 || item.msgType == MsgType.ADT_46 || item.msgType == MsgType.ADT_47 || item.msgType == MsgType.ADT_56 || item.msgType == MsgType.ADT_57 || item.msgType == MsgType.ADT_66 || item.msgType == MsgType.ADT_67 || item.msgType == MsgType.ADT_76 || item.msgType == MsgType.ADT_77 || item.msgType == MsgType.ADC_25)
                    {
                        eppPktslst.Add(item);
                    }
                }
                if (eppPktslst.Count > 0)
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    // The mapping spans from the first EPP packet's start time to the last one's
                    // stop time.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, eppPktslst.First().iMsgInd, eppPktslst.First().dStartTime, eppPktslst.Last().dStopTime, "[FAIL] QI EPP Packets are found at " + StaticHelpers.FormatTime(eppPktslst.First().dStartTime));
                }

                else
                {
                    // With no such packets the sub-result is PASS and the method returns true.
                    itest.UpdateTestResult(TestResult.PASS);
                    itest.UpdateTestDesc("QI EPP are not Supported");
                    bSuccess = true;
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bSuccess;


        }
        #endregion Methods

    }

}
