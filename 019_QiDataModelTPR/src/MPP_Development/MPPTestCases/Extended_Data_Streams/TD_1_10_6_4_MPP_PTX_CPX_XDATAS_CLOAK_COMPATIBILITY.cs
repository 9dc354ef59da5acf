/*
 * Runs and then judges a test in which a power receiver with authentication support talks to the
 * transmitter under test over an MPP Type 4 coil, starting at a 360kHz negotiation with a cloak
 * check. ExecuteTestcase drives the tester through start, power removal and coil placement, then
 * stores the captured traffic as a QIvalidationhelper. ValidateTest later hands the first stored
 * helper to ValidateSubtest, which walks the capture in order: negotiation, extended data stream
 * request and response, power transfer with control stability, Get_Certificate, its
 * acknowledgement, SADC, cloak phases and the renewed certificate exchange. Each check adds a
 * sub-test to the test result, and a missing negotiation, stream, power phase or Get_Certificate
 * item skips every check nested after it. ExecuteTestcase must run before ValidateTest, because
 * validation reads the list that ExecuteTestcase fills.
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
    public class TD_1_10_6_4_MPP_PTX_CPX_XDATAS_CLOAK_COMPATIBILITY : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, one added per ExecuteTestcase run with the test selected;
        /// ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_1_10_6_4_MPP_PTX_CPX_XDATAS_CLOAK_COMPATIBILITY()
        {
            // The constructor takes its tester communication object from
            // QI_TesterCommCfg.GetTesterCommCfgObject and starts with an empty capture list.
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

            // Receiver authentication support is a precondition; without it the whole test is
            // marked Aborted and no tester service is started.
            if(QIHelper.qIConfiguration.pRx_authSupport)
            {
                // The service is started for this test id before any tester action and is stopped
                // below even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // raise the start test case message
                    CoilType IDTag = CoilType.MPP_Type4_NXP;
                    // Test case number 4 with the Type 4 coil tag and the cloak-check phase at
                    // 360kHz negotiation; the same IDTag is reused for the coil insertion and for
                    // the stored capture.
                    ObjComm.startTestCase_MPP(4, IDTag, MPP_TestCase_Phase.mpp_ChkCloakAtNeg360kHz);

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
                // No capture is added to qIvalidationhelpers in this branch, only the overall
                // description and result are set.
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
            // Indexing [0] needs at least one capture from ExecuteTestcase; with an empty list
            // this throws here, before the try inside ValidateSubtest is reached.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

            return blnRetVal;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool blnRetVal = false;
            try
            {
              
                // All sub-test results are created up front, but each one is attached to testobj
                // through AddTest only on the branches that reach it, so the report lists just the
                // checks that ran.
                QiDataResultsModel.QITestResult neg_sub_test = new QiDataResultsModel.QITestResult("TD_1_10_6_4 : Verify negotiation phase", 1);// negotiation phase at 360kHz validation
                QiDataResultsModel.QITestResult EDS_sub_test = new QiDataResultsModel.QITestResult("TD_1_10_6_4 : Verify EDS packet with response", 2); //EDS response test
                QiDataResultsModel.QITestResult pwa_sub_test = new QiDataResultsModel.QITestResult("TD_1_10_6_4 : Verify power transfer phase", 3); // power transfer phase checks
                QiDataResultsModel.QITestResult get_cert_sub_tst = new QiDataResultsModel.QITestResult("TD_1_10_6_4 : Validate Get_Certificate ", 4);  //  Get_Certificate validation
                QiDataResultsModel.QITestResult atn_sub_tst = new QiDataResultsModel.QITestResult("TD_1_10_6_4 : Verify control stability", 5);  //  control stabiltiy
                QiDataResultsModel.QITestResult cert_sub_tst = new QiDataResultsModel.QITestResult("TD_1_10_6_4 : Verify ATN and its DRS/poll response", 6); // ATN/DRs validation
                QiDataResultsModel.QITestResult chal_sub_tst = new QiDataResultsModel.QITestResult("TD_1_10_6_4 : Verify SADC/OPEN after SDR/ACK ", 7); //   SADC/OPEN after SDR/ACK 
                QiDataResultsModel.QITestResult cloak_sub_tst = new QiDataResultsModel.QITestResult("TD_1_10_6_4 : Verify Cloak Phase ", 8);  //  Cloak Phase
                QiDataResultsModel.QITestResult restrem_sub_tst = new QiDataResultsModel.QITestResult("TD_1_10_6_4 : Verify PTx restart strem open, payload transfer and close sequence ", 8); //  PTx restart stream after interrupt with payload packet

                /// step1  verify negotiation tests....
                QIPhaseControl Neg_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.XDS, 0);
                // The negotiation phase is looked up from index 0 by an XDS message; if it is
                // missing only neg_sub_test is reported and nothing else is checked.
                if (Neg_Phase != null)
                {
                    QIMsg XCP_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Neg_Phase.qIMsgs, MsgType.XDS, MsgDecodedEnum.XDS_Code, -1);
                    // A missing extended data stream request from the receiver fails EDS_sub_test,
                    // not neg_sub_test, and ends validation.
                    if (XCP_msg != null)
                    {
                        // step2. check pp requested msg is available in neg phase
                        ObjComm.obj_MPPhelper.Verify_EDS(EDS_sub_test, XCP_msg, 2);
                        
                        // Verify_EDS has already written its verdict into EDS_sub_test; the
                        // sub-test is added only once a transmitter response to this request is
                        // found in the same phase, otherwise the else branch overrides it to
                        // Aborted.
                        QIMsg EDS_RESPONSE = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(Neg_Phase.qIMsgs, XCP_msg);
                        if (EDS_RESPONSE !=null)
                        {
                            testobj.AddTest(EDS_sub_test);

                            //step04. when subset is successful, validate 
                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Pwr_Phase, Neg_Phase.index, 0, MsgType.XCP, 0);
                            // The power phase lookup is given Neg_Phase.index and XCP where the
                            // negotiation lookup used 0 and XDS. If no power phase is found,
                            // pwa_sub_test is reported as FAIL and no stability or authentication
                            // check runs; pwa_sub_test is not added when the phase exists.
                            if (MPP_PT_Phase != null)
                            {
                                // The load ramp end must come after the first message of the power
                                // phase; First() on an empty message list throws and is logged by
                                // the catch below.
                                AssersionMsg loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End);
                                if (loadrampEnd != null)
                                {
                                    // The XCE_IdealState assertion is searched only after the load
                                    // ramp end, so the stable point belongs to the applied target
                                    // load.
                                    AssersionMsg IdealAssertion = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.XCE_IdealState && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (IdealAssertion != null)
                                    {
                                        // The XCE packet preceding that assertion gives the start
                                        // time from which the rectified values are averaged.
                                        QIMsg Xpe_iPkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, IdealAssertion);
                                        if (Xpe_iPkt != null)
                                        {
                                            double avg_I_rect = 0, avg_V_rect = 0, avg_P_rect = 0, stablepoint_start = 0, stablepoint_duration = 0;
                                            // this will report control stability verification
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(Xpe_iPkt.dStartTime, out avg_I_rect, out avg_V_rect, out avg_P_rect, out stablepoint_start, out stablepoint_duration, "");
                                            // Only the lower bound from
                                            // GetMin_Max_PowerTolerance(5, 5) is used, with a
                                            // strict greater-than; maxpower and the current and
                                            // voltage averages play no part in the verdict.
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double minpower, out double maxpower);
                                            atn_sub_tst.UpdateTestResult(avg_P_rect > minpower ? TestResult.PASS : TestResult.FAIL);
                                            // The result is mapped to the stable window, for
                                            // example a start of 2.0 and a duration of 0.5 covers
                                            // 2.0 to 2.5, and the description names the start time
                                            // in seconds.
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
                                        // Missing load assertions make the stability check
                                        // Aborted, whereas a missing XCE packet makes it FAIL.
                                        atn_sub_tst.UpdateTestResult(TestResult.Aborted);
                                        atn_sub_tst.UpdateTestDesc("Stable operating point was not found after applying target load.");
                                    }
                                }
                                else
                                {
                                    atn_sub_tst.UpdateTestResult(TestResult.Aborted);
                                    atn_sub_tst.UpdateTestDesc("Target load was not applied.");
                                }
                                // atn_sub_tst is added whichever stability branch ran, and the
                                // authentication checks below run regardless of its result.
                                testobj.AddTest(atn_sub_tst);


                                // step06. Get_Certificate validation.  
                                AuthMsg GETCERTIFICATE = ObjComm.obj_MPPhelper.validateGet_Certificate(ObjComm.m_StrmSrv.AuthMsgList, get_cert_sub_tst);
                                // get_cert_sub_tst is added even when validateGet_Certificate
                                // returns null; a null return skips the remaining checks, since
                                // they all search after the last message of that exchange.
                                testobj.AddTest(get_cert_sub_tst);

                                if (GETCERTIFICATE != null)
                                {
                                    

                                    // Certificate ack/nak
                                    List<QIMsg> ack_nack = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > GETCERTIFICATE.QiMsgs.Last().iMsgInd && x.msgType == MsgType.CEPP && x.IsTesterMsg && x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE_ACK_NAK).DecodedVal == (double)CE_ACK_NAK.CE_ACK);
            
                                    // Passes when any tester CEPP packet carrying CE_ACK follows
                                    // the Get_Certificate exchange; the first such packet is used
                                    // for the mapping.
                                    if (ack_nack.Count > 0)
                                    {
                                        cert_sub_tst.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(cert_sub_tst, ack_nack[0], "");
                                    }
                                    else
                                    {
                                        // With no acknowledgement, the description chosen depends
                                        // on whether a non-tester ABORT follows the exchange.
                                        QIMsg tmpAbort = QIPktData.qIMsgs.Find(x => x.iMsgInd > GETCERTIFICATE.QiMsgs.Last().iMsgInd && x.msgType == MsgType.ABORT && !x.IsTesterMsg);
                                        if(tmpAbort==null)
                                            cert_sub_tst.UpdateTestDesc("ATN response from PTx was not found, verify setup and rerun");
                                        else
                                            cert_sub_tst.UpdateTestDesc("DSR/poll packet of TPR not found, verify setup and rerun");
                                        cert_sub_tst.UpdateTestResult(TestResult.FAIL);
                                    }
                                    testobj.AddTest(cert_sub_tst);

                                    // step 07 repport a SADC/open packet after ATN/poll
                                    QIMsg sadcwith = null;
                                    // The first EPP packet with code SADC after the
                                    // Get_Certificate exchange; it is then checked for a following
                                    // tester SDR.
                                    QIMsg SADC_OPEN = QIPktData.qIMsgs.Find(x => x.iMsgInd > GETCERTIFICATE.QiMsgs.Last().iMsgInd && x.msgType == MsgType.EPP && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPP_Code).DecodedVal == (double)EPPCode.SADC);
                                    if (SADC_OPEN != null)
                                    {
                                         // Only a tester SDR after the SADC packet counts, and its
                                         // CE_ACK_NAK element must decode to exactly 0.
                                         sadcwith = QIPktData.qIMsgs.Find(x => x.iMsgInd > SADC_OPEN.iMsgInd && x.IsTesterMsg && x.msgType == MsgType.SDR && x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE_ACK_NAK).DecodedVal == 0);
                                        if (sadcwith != null)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(chal_sub_tst, SADC_OPEN, "");
                                            chal_sub_tst.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            chal_sub_tst.UpdateTestDesc("SDR/ACK packet was found, verify setup and rerun");
                                            chal_sub_tst.UpdateTestResult(TestResult.FAIL);

                                        }
                                    }
                                    else 
                                    {
                                        chal_sub_tst.UpdateTestDesc("SADC/open packet was found, verify setup and rerun");
                                        chal_sub_tst.UpdateTestResult(TestResult.FAIL);

                                    }


                                    // chal_sub_tst is added on every branch, and the cloak check
                                    // below runs whether or not SADC was found.
                                    testobj.AddTest(chal_sub_tst);


                                    QIPhaseControl validCloakPhase = null;
                                    // Cloak phases are the Chk_Cloak phases whose first message
                                    // comes after the Get_Certificate exchange; a phase with no
                                    // messages makes First() throw.
                                    List<QIPhaseControl> cloakPhase = QIPktData.QIPhaseControl.FindAll(x => x.qIMsgs.First().iMsgInd > GETCERTIFICATE.QiMsgs.Last().iMsgInd && x.PhaseType == Phase_Type.Chk_Cloak);

                                    // Requires at least two cloak phases after the certificate
                                    // exchange.
                                    if (cloakPhase.Count >= 2)
                                    {
                                        QIMsg reportMsg = null;
                                        // The first cloak phase holding a tester Report packet
                                        // becomes validCloakPhase and ends the loop either way:
                                        // PASS if that phase also has a Get_Request whose
                                        // GET_Request element decodes to 0, FAIL otherwise.
                                        foreach (QIPhaseControl phase in cloakPhase)
                                        {
                                            reportMsg = phase.qIMsgs.Find(x => x.msgType == MsgType.Report && x.IsTesterMsg);
                                            if (reportMsg != null)
                                            {
                                                validCloakPhase = phase;
                                                QIMsg getXidMsg = phase.qIMsgs.Find(x => x.msgType == MsgType.Get_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GET_Request).DecodedVal == 0);
                                                if (getXidMsg != null)
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(cloak_sub_tst, phase.qIMsgs.First().GlobalPktIndex, phase.qIMsgs.First().dStartTime, phase.qIMsgs.Last().dStopTime, "");
                                                    cloak_sub_tst.UpdateTestResult(TestResult.PASS);
                                                    break;
                                                }
                                                cloak_sub_tst.UpdateTestDesc(" GET[PTx XID] packet was not found, verify setup & rerun");
                                                cloak_sub_tst.UpdateTestResult(TestResult.FAIL);
                                                break;
                                            }
                                        }

                                        // reportMsg is reassigned on each pass, so it is null here
                                        // only when no cloak phase held a tester Report.
                                        if (reportMsg == null)
                                        {
                                            cloak_sub_tst.UpdateTestDesc(" Report packet was not found, verify setup & rerun");
                                            cloak_sub_tst.UpdateTestResult(TestResult.FAIL);
                                        }
                                        testobj.AddTest(cloak_sub_tst);
                                    }
                                    else
                                    {
                                        cloak_sub_tst.UpdateTestDesc(" 2 cloak phase sequence was not found, verify setup and rerun");
                                        cloak_sub_tst.UpdateTestResult(TestResult.FAIL);
                                        testobj.AddTest(cloak_sub_tst);

                                    }

                                    // The restart check needs both the SADC packet and a cloak
                                    // phase with a Report; otherwise restrem_sub_tst is never
                                    // added.
                                    if (SADC_OPEN != null && validCloakPhase != null)
                                    {
                                        // Keeps the AuthMsg entries holding at least one message
                                        // after the last message of the last cloak phase in the
                                        // list, which need not be validCloakPhase.
                                        List<AuthMsg> AUTHMSGS_AFTERGET_CERT = ObjComm.m_StrmSrv.AuthMsgList.FindAll(x => x.QiMsgs.Find(y => y.iMsgInd > cloakPhase.Last().qIMsgs.Last().iMsgInd) != null);
                                        AuthMsg certificate = ObjComm.obj_MPPhelper.validate_Certificate(AUTHMSGS_AFTERGET_CERT, restrem_sub_tst, -1, true);
                                        if (certificate != null)
                                        {
                                            restrem_sub_tst.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(restrem_sub_tst, certificate.QiMsgs.First().GlobalPktIndex, certificate.QiMsgs.First().dStartTime, certificate.QiMsgs.Last().dStopTime,"Certificate chain was re-initiated after cloak interrupt");
                                        }
                                        else
                                        {
                                            // A missing renewed certificate marks this sub-test
                                            // Aborted, mapped to the last message of
                                            // validCloakPhase.
                                            restrem_sub_tst.UpdateTestResult(TestResult.Aborted);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(restrem_sub_tst, validCloakPhase.qIMsgs.Last(), "Certificate chain was not re-initiated after cloak interrupt");
                                        }

                                        testobj.AddTest(restrem_sub_tst);

                                    }

                                }

                            }
                            else
                            {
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
                // Any exception from the lookups is only logged with the test id; sub-tests added
                // before it stay in the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FWintTrace, testCase.TestId + " --> ValidateTest()" + e);
            }

            return blnRetVal;

        }


    }
}
