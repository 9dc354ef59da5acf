/*
 * Runs and then judges a test in which a power receiver with authentication support opens an
 * extended data stream with the transmitter under test on an MPP Type 4 coil, starting at a 360kHz
 * negotiation. ExecuteTestcase drives the tester as test case 5 through start, power removal and
 * coil placement, then stores the captured traffic as a QIvalidationhelper that ValidateTest hands
 * to ValidateSubtest. Validation checks the negotiation phase, the stream request and the
 * transmitter's response, the power transfer phase with control stability, and then the
 * Get_Certificate, Certificate, Challenge and Challenge_Auth exchanges. A missing negotiation
 * phase, stream request, response or power phase reports one sub-test and skips the rest.
 * ExecuteTestcase must have run first so the capture list holds an entry.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using System.Linq;
using System.Windows.Forms;
using QiDataModelTPR.MPP_Development.MPPTestCases;


namespace QiDataModelTPR.MPP_Development.MPPTestCases.Extended_Data_Streams
{
    public class TD_1_10_6_5_MPP_PTX_CPX_XDATAS_ILL_DATA_STREAM : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captures added by ExecuteTestcase when the test is selected; ValidateTest reads only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_1_10_6_5_MPP_PTX_CPX_XDATAS_ILL_DATA_STREAM()
        {
            // The tester communication object comes from QI_TesterCommCfg.GetTesterCommCfgObject;
            // the capture list starts empty.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes the test
        /// </summary>
        /// <returns>true /false</returns>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;

            // Receiver authentication support is a precondition; without it the test is marked
            // Aborted and no service is started.
            if(QIHelper.qIConfiguration.pRx_authSupport)
            {
                // Started for this test id before any tester action and stopped below even when
                // the test is not selected.
                ObjComm.Start_Service(testCase.TestId);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // raise the start test case message
                    CoilType IDTag = CoilType.MPP_Type4_NXP;
                    // Test case number 5 with the same coil tag, start phase and user actions as
                    // TD_1_10_6_4.
                    ObjComm.startTestCase_MPP(5, IDTag, MPP_TestCase_Phase.mpp_ChkCloakAtNeg360kHz);

                    // raise a power removal message
                    ObjComm.Pol_UserInteractions(TestAction.PowerRemove);
                    // raise IDTag message
                    ObjComm.Pol_UserInteractions(TestAction.CoilIn, IDTag);
                    // Will wait for pkt count (10) to validate the test.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    // store the captured messages for validation
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(AppFrameWork.ComplianceSubtestEnum), IDTag));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // No capture is added in this branch, only the overall description and result are
                // set.
                testObj.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun");
                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
            }

            return blnRetVal;
        }

        /// <summary>
        /// Validates the test case parameters
        /// </summary>
        /// <returns>true / false</returns>
        public bool ValidateTest()
        {
            bool blnRetVal = false;
            // Indexing [0] throws on an empty capture list, before the try inside ValidateSubtest
            // is reached.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

            return blnRetVal;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool blnRetVal = false;
            try
            {

                // Each sub-test is attached through AddTest only on the branches that reach it, so
                // the report lists just the checks that ran.
                QiDataResultsModel.QITestResult neg_sub_test = new QiDataResultsModel.QITestResult("TD_1_10_6_5 : Verify negotiation phase", 1);// negotiation phase at 360kHz validation
                QiDataResultsModel.QITestResult EDS_sub_test = new QiDataResultsModel.QITestResult("TD_1_10_6_5 : Verify EDS packet with response", 4); //EDS response test
                QiDataResultsModel.QITestResult pwa_sub_test = new QiDataResultsModel.QITestResult("TD_1_10_6_5 : Verify power transfer phase", 2); // power transfer phase checks
                QiDataResultsModel.QITestResult get_cert_sub_tst = new QiDataResultsModel.QITestResult("TD_1_10_6_5 : Validate Get_Certificate ", 6);  //  Get_Certificate validation
                QiDataResultsModel.QITestResult Certificate_sub_test = new QiDataResultsModel.QITestResult("TD_1_10_6_5 : Validate Certificate ", 6);  //  Certificate validation
                QiDataResultsModel.QITestResult chal_sub_test = new QiDataResultsModel.QITestResult("TD_1_10_6_5 : Validate CHALLENGE ", 6);  //  CHALLENGE validation
                QiDataResultsModel.QITestResult chalAuth_sub_test = new QiDataResultsModel.QITestResult("TD_1_10_6_5 : Validate CHALLENGE_AUTH ", 6);  //  CHALLENGE_AUTH validation
                QiDataResultsModel.QITestResult atn_sub_tst = new QiDataResultsModel.QITestResult("TD_1_10_6_5 : Verify control stability", 4);  //  control stabiltiy

                /// step1  verify negotiation tests....
                QIPhaseControl Neg_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.XDS, 0);
                // Without a negotiation phase found by an XDS message, only neg_sub_test is
                // reported.
                if (Neg_Phase != null)
                {
                    QIMsg XCP_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Neg_Phase.qIMsgs, MsgType.XDS, MsgDecodedEnum.XDS_Code, -1);
                    if (XCP_msg != null)
                    {
                        // Verify_EDS writes its verdict first; EDS_sub_test is added as is only
                        // when a response is found, and is otherwise overridden to Aborted.
                        ObjComm.obj_MPPhelper.Verify_EDS(EDS_sub_test, XCP_msg,2);
                        QIMsg EDS_RESPONSE = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(Neg_Phase.qIMsgs, XCP_msg);
                        if (EDS_RESPONSE != null)
                        {
                            testobj.AddTest(EDS_sub_test);

                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Pwr_Phase, Neg_Phase.index, 0, MsgType.XCP, 0);
                            // Given Neg_Phase.index and XCP; if no power phase is found only
                            // pwa_sub_test is reported as FAIL, and it is not added when the phase
                            // exists.
                            if (MPP_PT_Phase != null)
                            {
                                // First() on an empty power phase message list throws and is
                                // logged by the catch below.
                                AssersionMsg loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End);
                                if (loadrampEnd != null)
                                {
                                    // The XCE_IdealState assertion must follow the load ramp end,
                                    // tying the stable point to the applied load.
                                    AssersionMsg IdealAssertion = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.XCE_IdealState && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (IdealAssertion != null)
                                    {
                                        QIMsg Xpe_iPkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, IdealAssertion);
                                        if (Xpe_iPkt != null)
                                        {
                                            double avg_I_rect = 0, avg_V_rect = 0, avg_P_rect = 0, stablepoint_start = 0, stablepoint_duration = 0;
                                            // this will report control stability verification
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(Xpe_iPkt.dStartTime, out avg_I_rect, out avg_V_rect, out avg_P_rect, out stablepoint_start, out stablepoint_duration, "");
                                            // Only the lower bound is compared, with a strict
                                            // greater-than; maxpower and the current and voltage
                                            // averages are not used.
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double minpower, out double maxpower);
                                            atn_sub_tst.UpdateTestResult(avg_P_rect > minpower ? TestResult.PASS : TestResult.FAIL);
                                            // Maps the verdict to the window from the stable start
                                            // to start plus duration, naming the start time in
                                            // seconds.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(atn_sub_tst, Xpe_iPkt.GlobalPktIndex, stablepoint_start, stablepoint_start + stablepoint_duration, (atn_sub_tst.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + stablepoint_start.FormatTime(Units.SECONDS));
                                        }
                                        else
                                        {
                                            atn_sub_tst.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                            atn_sub_tst.UpdateTestResult(TestResult.FAIL);

                                        }
                                    }
                                    else
                                    {
                                        // Missing load assertions give Aborted, whereas a missing
                                        // XCE packet gives FAIL.
                                        atn_sub_tst.UpdateTestResult(TestResult.Aborted);
                                        atn_sub_tst.UpdateTestDesc("Stable operating point was not found after applying target load.");
                                    }
                                }
                                else
                                {
                                    atn_sub_tst.UpdateTestResult(TestResult.Aborted);
                                    atn_sub_tst.UpdateTestDesc("Target load was not applied.");
                                }
                                // Added whichever stability branch ran; the authentication checks
                                // below do not depend on its result.
                                testobj.AddTest(atn_sub_tst);
                                // step06. Get_Certificate validation.  
                               AuthMsg GETCERTIFICATE = ObjComm.obj_MPPhelper.validateGet_Certificate(ObjComm.m_StrmSrv.AuthMsgList, get_cert_sub_tst);
                                // The four authentication checks each search the stream service's
                                // whole AuthMsgList and are added in order even when an earlier
                                // one returned null; their returned messages are not used further.
                                testobj.AddTest(get_cert_sub_tst);
                                AuthMsg Certificate = ObjComm.obj_MPPhelper.validate_Certificate(ObjComm.m_StrmSrv.AuthMsgList, Certificate_sub_test, -1, true);
                                testobj.AddTest(Certificate_sub_test);
                                AuthMsg CHALLENGE = ObjComm.obj_MPPhelper.validate_Challenge(ObjComm.m_StrmSrv.AuthMsgList, chal_sub_test, 0, false);
                                testobj.AddTest(chal_sub_test);
                                AuthMsg CHALLENGE_AUTH = ObjComm.obj_MPPhelper.validate_Auth_Challenge(ObjComm.m_StrmSrv.AuthMsgList, chalAuth_sub_test,-1, true);
                                testobj.AddTest(chalAuth_sub_test);
                            }
                            else
                            {
                                // Power phase missing: the stability and authentication checks are
                                // skipped.
                                pwa_sub_test.UpdateTestResult(TestResult.FAIL);
                                pwa_sub_test.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                testobj.AddTest(pwa_sub_test);

                            }


                        }
                        else
                        {
                            EDS_sub_test.UpdateTestResult(TestResult.Aborted);
                            EDS_sub_test.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                            testobj.AddTest(EDS_sub_test);
                        }
                    }
                    else
                    {
                        EDS_sub_test.UpdateTestResult(TestResult.FAIL);
                        EDS_sub_test.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled");
                        testobj.AddTest(EDS_sub_test);
                    }
                }
                else
                {
                    neg_sub_test.UpdateTestResult(TestResult.FAIL);
                    neg_sub_test.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(neg_sub_test);
                }

            }
            catch (Exception e)
            {
                // Exceptions are only logged with the test id; sub-tests already added stay in the
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWintTrace, testCase.TestId + " --> ValidateTest()" + e);
            }

            return blnRetVal;

        }


    }
}
