/*
 * Runs a repeated-SADC check on an MPP receiver that declares EDS support. ExecuteTestcase
 * captures the sniffed message log into one validation helper, and ValidateTest hands that helper
 * to ValidateSubtest. Validation first needs the 128kHz and 360kHz assertions to pass. It then
 * checks EDS and the ATN-with-DSR/POLL exchange, whose returned index becomes the start of the
 * SADC search. The sub-test ID picks Open or Close, and a chain of private methods returns found
 * packets through ref parameters: two SADC requests, an SDSR/ACK after each, and SADT packets
 * between the matching SADC/Open and SADC/Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    /// <summary>
    /// SADT Support = YES
    /// SADC/Open SADC/Close
    /// </summary>
    public class TD_1_10_5_10_MPP_PRX_CPX_XDATAS_REPEATED_SADC : iTestCase
    {
        #region ClassLevelData

        ////Getter Setter for Test base class
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Below Getter Setter are compulsory
        /// Tester Configuration data sharing
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }

            get { return m_ObjComm; }
        }

        /// <summary>
        /// class level valiables can be placed here or just above the declaration.
        /// </summary>
        ///
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one helper per run; ValidateTest reads only the first
        /// entry and treats an empty list as an incomplete capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Set in ValidateRepeatedSADC from the sub-test ID and read by every later step to pick
        /// Open or Close packet templates and search windows; as a field, a sub-test ID other than
        /// 0 or 1 leaves whatever value it already held, None for a fresh instance.
        /// </summary>
        private RequestType reqType = RequestType.None;
        /// <summary>
        /// Both assertions are copied from the capture parameters in ValidateSubtest; the 360kHz
        /// one also gates ValidateRepeatedSADC by its message index, so ValidateSubtest must set
        /// them before the SADC checks run.
        /// </summary>
        private AssersionMsg _360kHzAssertion = null;
        private AssersionMsg _128kHzAssertion = null;
        private enum RequestType
        {
            Open,
            Close,
            None
        }

        /// <summary>
        /// itest1 covers the assertion and ATN checks, itest2 the repeated SADC with its two
        /// SDSR/ACK responses, and itest3 the SADT sequence between an Open and a Close; the second
        /// argument numbers them 1 to 3.
        /// </summary>
        private QITestResult itest1 = new QITestResult("Verify PRx responded with DSR/POLL for PTx ATN", 1);
        private QITestResult itest2 = new QITestResult("Verify PRx response for valid repeated SADC packet",2);
        private QITestResult itest3 = new QITestResult("Validate 1st Auth Packet Sequence",3);

        #endregion ClassLevelData

        #region Constructor

        /// <summary>
        /// Initialize the objects you require in constructor
        /// </summary>
        public TD_1_10_5_10_MPP_PRX_CPX_XDATAS_REPEATED_SADC()
        {
            // dont delete below 3 lines
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // This is a static on MPP_Helper, so the value is shared with every other reader of
            // that flag, not kept per instance.
            MPP_Helper.isMultipleCondition = true;
            // Runs after the field initializer of IS_AUTH_SUPPORTED, so this result is the one
            // that counts; when it is false, neither ExecuteTestcase nor ValidateTest does any
            // work.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.Support, null);
        }

        #endregion Constructor

        public bool IS_AUTH_SUPPORTED = false;
        #region Execute Testcase Function

        public bool ExecuteTestcase()
        {
            var retVal = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId);
                // The timeout grows with the number of selected test cases; for example, 3
                // selected cases wait three times the per-case constant.
                var timeoutsec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                ObjComm.startTestCase_MPP((Int16)MPP_BLESensTestMode.MPP_PRx_SNIFFER_MODE, MPP_Helper.subTestId,
                    MPP_TestCase_Phase_TPT.RUN_UI0_PTX_PRX_HANDOVER_AND_4SecKeepAlive_TEST_CASE, true);


                // Waits for valid messages up to the timeout; whatever Getupdatedmsgs returns
                // afterwards is stored as the single SubBlock1 capture without any completeness
                // check.
                ObjComm.waitforvalidMsgs((Int16)MPP_BLESensTestMode.MPP_PRx_SNIFFER_MODE, timeoutsec,
                    ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubBlock1,
                    testCase.TestResultObject.TestCoilType));

                ObjComm.Stop_Service(testCase.TestId);
            }
            return retVal;
        }

        #endregion Execute Testcase Function

        #region Validate Testcase Function

        public bool ValidateTest()
        {
            var retVal = false;
            if (IS_AUTH_SUPPORTED)
            {
                if (_qivalidation.Count > 0)
                {
                    // Only the first capture is validated, and the next line re-applies the result
                    // that ValidateSubtest left on the result object.
                    ValidateSubtest(testCase.TestResultObject, _qivalidation[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
           
            return retVal;
        }

        #endregion Validate Testcase Function

        #region Custom internal Methods

        // -------------------Validate Execute Testcase and populate results in respective columns ---STARTS---------
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var retVal = false;
            try
            {
                // A running message counter that the helper checks below share through ref
                // parameters and return values.
                int icmnt = 0;
                // The stop index is the upper bound of every search window in the SADC checks.
                var stopInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool isAssertionPassed = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref icmnt, "128kHz");
                // An early return still reaches the finally block, so itest1 to itest3 are
                // reported even when the SADC checks never run.
                if (!isAssertionPassed)
                    return retVal;
                
                isAssertionPassed = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref icmnt, "360kHz");
               
                if(!isAssertionPassed)
                    return retVal;


                /*
                  4.4.1.1 Pre-conditions
                 PTx and PRx devices successfully completed power transfer, and 
                 PTx > PT_MAX EDS Support in PUC is "YES”; or 
                 PRx > PR_MAX EDS Support in CAC is "YES”
                 */
                ObjComm.obj_MPPhelper.ValidateEDS(testobj, QiPktData, ref icmnt, stopInd);

                //5.3 Auth Packets Validation
                icmnt = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest1, icmnt, stopInd, Constants_MPP_TPT.PTphasePkts);

                ValidateRepeatedSADC(QiPktData, icmnt, stopInd);



            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                // Runs on every path, including early returns and caught exceptions, so all three
                // sub-results reach the main result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj,new List<QITestResult>(){itest1, itest2, itest3});
            }

            return retVal;
        }

        private void ValidateRepeatedSADC(QIvalidationhelper QiPktData, int StInd, int SpInd)
        {
            try
            {
                // The search runs only when the start index lies past the 360kHz assertion
                // message; otherwise itest2 and itest3 keep their initial state.
                if (StInd > _360kHzAssertion.iMsgInd)
                {

                    // Sub-test 0 checks a repeated SADC/Open and sub-test 1 a repeated SADC/Close.
                    var subId = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                    if (subId == 0)
                        reqType = RequestType.Open;
                    else if (subId == 1)
                        reqType = RequestType.Close;

                    if (reqType != RequestType.None)
                    {
                        // These locals start null and are filled through ref by the chain below;
                        // any one that stays null keeps UpdatePassIfReq from passing itest2.
                        QIMsg SADCPkt = null;
                        QIMsg SADC1st = null;
                        QIMsg SADC2nd = null;
                        QIMsg SDSRResponse1 = null;
                        QIMsg SDSRResponse2 = null;
                        var Proceed = false;

                        ValidateTestUpdates(QiPktData, StInd, SpInd, ref SADCPkt, ref SADC1st, ref SADC2nd, ref SDSRResponse1, ref SDSRResponse2, ref Proceed);
                        
                        UpdatePassIfReq(SADCPkt, SADC1st, SADC2nd, SDSRResponse1, SDSRResponse2, Proceed);                        
                    }
                    
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private void UpdatePassIfReq(QIMsg SADCPkt, QIMsg SADC1st, QIMsg SADC2nd, QIMsg SDSRResponse1, QIMsg SDSRResponse2, bool Proceed)
        {
            try
            {
                // SADCPkt is the opposite-kind SADC found in VerifySADTWithAppPkts, and Proceed
                // holds the SADT-sequence outcome, so a pass needs every earlier step to have
                // succeeded.
                if (SADCPkt != null && SADC1st != null && SADC2nd != null && SDSRResponse1 != null && SDSRResponse2 != null
                    && Proceed)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    var ReQResult = $"1st SADC/{reqType} found at {StaticHelpers.FormatTime(SADC1st.dStartTime)} and " +
                        "SDSR/ACK response found at " + StaticHelpers.FormatTime(SDSRResponse1.dStartTime) + " \n" +
                        $"2nd SADC/{reqType} found at {StaticHelpers.FormatTime(SADC2nd.dStartTime)} and " +
                        "SDSR/ACK response found at " + StaticHelpers.FormatTime(SDSRResponse2.dStartTime);

                    // The mapped span runs from the first SADC to the second SDSR/ACK, which
                    // covers the whole repeated exchange.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SADC1st.GlobalPktIndex, SADC1st.dStartTime,
                        SDSRResponse2.dStartTime, ReQResult);

                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private void ValidateTestUpdates(QIvalidationhelper QiPktData, int StInd, int SpInd, ref QIMsg SADCPkt, ref QIMsg SADC1st, ref QIMsg SADC2nd, ref QIMsg SDSRResponse1, ref QIMsg SDSRResponse2, ref bool Proceed)
        {
            try
            {
                // Counts SDF requests with the SADC flag decoded as 1, inclusive of both bounds; a
                // message without that decoded element yields null and is left out.
                var SADTRequests = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= StInd && x.iMsgInd <= SpInd
                                       && x.msgType == MsgType.SDF && x.msgCategory == MsgCategory.Request &&
                                       (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Loop_Metadata_SADC_Close_Open_Flag)?.DecodedVal == 1));

                // With fewer than three flagged requests, itest2 is marked incomplete and no
                // packet search is attempted.
                if (SADTRequests.Count >= 3)
                {
                    SADC1st = ValidateStep8(QiPktData, StInd, SpInd, ref SADCPkt, ref SADC2nd, ref SDSRResponse1, ref SDSRResponse2,
                        ref Proceed);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("[INC] PTx failed to send required number of SADC Auth packet");
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Find the First SADC/Close
        /// check for SDSR Response
        /// check for Next SADC/Close
        /// check for SDSR Response
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <returns></returns>
        private QIMsg ValidateStep8(QIvalidationhelper QiPktData, int StInd, int SpInd,
            ref QIMsg SADCPkt, ref QIMsg SADC2nd, ref QIMsg SDSRResponse1, ref QIMsg SDSRResponse2, ref bool Proceed)
        {
            QIMsg SADC1st = null;
            try
            {
                // reqType can only be Open or Close here, because ValidateRepeatedSADC skips None.
                var qiMsgElements = reqType == RequestType.Close
                    ? Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle
                    : Constants_MPP_TPT.SADCAuthOpenExpMsgEle;

                SADC1st = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SDF,
                    qiMsgElements, StInd, SpInd, false, MsgCategory.Request);

                // The second search starts one past the first match so it cannot return the same
                // packet; for example, SADC1st at index 100 starts the next search at 101.
                if (SADC1st != null)
                {
                    //repeated SADC
                    SADC2nd = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SDF,
                            qiMsgElements, SADC1st.iMsgInd + 1, SpInd, false, MsgCategory.Request);

                    if (SADC2nd != null)
                    {
                        VerifySDSRReposeWIthClose(QiPktData, StInd, SpInd, ref SADCPkt, SADC1st, SADC2nd,
                            ref SDSRResponse1, ref SDSRResponse2, ref Proceed);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        itest2.UpdateTestDesc($"[INC] PTx failed to send SADC/{reqType} request");
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc($"[INC] PTx failed to send SADC/{reqType} request");
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }

            return SADC1st;
        }

        private void VerifySDSRReposeWIthClose(QIvalidationhelper QiPktData, int StInd, int SpInd, ref QIMsg SADCPkt, QIMsg SADC1st, QIMsg SADC2nd,
            ref QIMsg SDSRResponse1, ref QIMsg SDSRResponse2, ref bool Proceed)
        {
            try
            {
                // Finds the first SADT request strictly inside StInd and SpInd whose
                // COMMANDRECALL_READY field decodes to 1; it serves as the ordering check for
                // Close and as the stop bound for the second response in the Open case.
                var FirstSADTPkt = QiPktData.qIMsgs.Find(x => x.iMsgInd>StInd
                && x.iMsgInd < SpInd &&  x.msgCategory == MsgCategory.Request && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SADT_Bits_4_to_sevenCOMMANDRECALL_READY)?.DecodedVal == 1);

                if (FirstSADTPkt != null)
                {
                    // For Close, an SADT has to come before the first SADC/Close; for example, an
                    // SADT at index 120 with SADC1st at 100 ends the check as incomplete.
                    if (reqType == RequestType.Close && FirstSADTPkt.iMsgInd > SADC1st.iMsgInd)
                    {
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        itest2.UpdateTestDesc($"[INC] PTx failed to send SADT before SADC/{reqType} at " + StaticHelpers.FormatTime(SADC1st.dStartTime));
                        return;
                    }

                    // A null first response means VerifyDSRResponses has already failed itest2, so
                    // the SADT sequence is checked only when that response was found.
                    SDSRResponse1 = VerifyDSRResponses(QiPktData, SADC1st, SADC2nd, ref SDSRResponse2, ref Proceed, FirstSADTPkt);

                    if (SDSRResponse1 != null)
                        VerifySADTWithAppPkts(QiPktData, StInd, SpInd, ref SADCPkt, SADC2nd, SADC1st, ref Proceed);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("[INC] PTx failed to send SADT Auth packet");
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private void VerifySADTWithAppPkts(QIvalidationhelper QiPktData, int StInd, int SpInd, ref QIMsg SADCPkt, QIMsg SADC2nd, QIMsg SADC1st, ref bool Proceed)
        {
            try
            {
                if (Proceed)
                {
                    // Proceed is cleared so that only VerifySADTPktsWithSeq can set it back to
                    // true; the value passed into it is therefore false.
                    Proceed = false; //Now verify SADC/Close STA pkt 
                    
                    if (reqType == RequestType.Close)
                    {
                        // For Close, the SADT window lies between the first SADC/Open found from
                        // StInd and the first SADC/Close; if that Open comes after the Close, no
                        // packet matches and itest3 fails.
                        SADCPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SDF,
                                    Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd, false, MsgCategory.Request);
                        //Between first close and second open                       
                        Proceed = VerifySADTPktsWithSeq(QiPktData, SADC1st, SADCPkt, Proceed);
                    }
                    else
                    {
                        // For Open, the window lies between the second SADC/Open and the first
                        // SADC/Close found from that packet's index onward.
                        SADCPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SDF,
                                     Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, SADC2nd.iMsgInd, SpInd, false, MsgCategory.Request);
                        //Between second close and first open
                        Proceed = VerifySADTPktsWithSeq(QiPktData, SADCPkt, SADC2nd, Proceed);
                    }
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private QIMsg VerifyDSRResponses(QIvalidationhelper QiPktData, QIMsg SADC1st, QIMsg SADC2nd, ref QIMsg SDSRResponse2, ref bool Proceed, QIMsg FirstSADTPkt)
        {
            QIMsg SDSRResponse1 = null;
            QIMsg eSDSRResponse2;
            int eSDSRResponse2StopInd;

            try
            {
                // The first ACK has to lie between the two SADC packets; for example, SADC1st at
                // 100 and SADC2nd at 110 bound this search to those indices.
                SDSRResponse1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.DSRAuth,
                          Constants_MPP_TPT.SDSRAuthACKExpMsgEle, SADC1st.iMsgInd, SADC2nd.iMsgInd, false, MsgCategory.Response);

                if (SDSRResponse1 == null)
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SADC1st, $"[FAIl] PTx failed to send Reponse for SADC/{reqType} packet at " + StaticHelpers.FormatTime(SADC1st.dStartTime));
                }

                // When the first response has already failed, the second search is skipped and
                // Proceed keeps the value passed in.
                if (itest2.TestResult != TestResult.FAIL)
                {
                    // For Open, the second ACK has to come before the first SADT packet; for
                    // example, SADC2nd at 110 and an SADT at 130 bound the search to 110 through
                    // 130.
                    eSDSRResponse2 = FirstSADTPkt;
                    eSDSRResponse2StopInd = eSDSRResponse2.iMsgInd;
                    // For Close, the bound is instead the next SDF message in qIMsgs after
                    // SADC2nd, or the test stop index when none follows.
                    if (reqType == RequestType.Close)
                    {
                        eSDSRResponse2 = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.SDF && x.iMsgInd > SADC2nd.iMsgInd);

                        if (eSDSRResponse2 != null)
                            eSDSRResponse2StopInd = eSDSRResponse2.iMsgInd;
                        else eSDSRResponse2StopInd = QiPktData.tcParams.TestStopInd;
                    }

                    // A found second ACK sets Proceed, which VerifySADTWithAppPkts needs before it
                    // checks the SADT sequence.
                    SDSRResponse2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.DSRAuth,
                         Constants_MPP_TPT.SDSRAuthACKExpMsgEle, SADC2nd.iMsgInd, eSDSRResponse2StopInd, false, MsgCategory.Response);

                    if (SDSRResponse2 == null)
                    {
                        Proceed = false;
                        itest2.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SADC2nd, $"[FAIL] PTx failed to send Reponse for SADC/{reqType} packet at " + StaticHelpers.FormatTime(SADC2nd.dStartTime));
                    }
                    else Proceed = true;
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return SDSRResponse1;
        }

        /// <summary>
        /// The parameter names are reversed relative to their roles. SADTStart is the lower index
        /// bound and SADTStop the upper one, and both bounds are exclusive. A null SADTStop or
        /// SADTStart fails itest3 without any search.
        /// </summary>
        private bool VerifySADTPktsWithSeq(QIvalidationhelper QiPktData, QIMsg SADTStop, QIMsg SADTStart, bool Proceed)
        {
            List<QIMsg> SADTPkts;
            try
            {
                if (SADTStop != null && SADTStart != null)
                {
                    // Only requests of an SADT message type whose COMMANDRECALL_READY decodes to 1
                    // count; the null-conditional drops messages that lack that element.
                    SADTPkts = QiPktData.qIMsgs.FindAll(x =>
                  x.iMsgInd > SADTStart.iMsgInd && x.iMsgInd < SADTStop.iMsgInd
                  && x.msgCategory == MsgCategory.Request && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType)
                  && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SADT_Bits_4_to_sevenCOMMANDRECALL_READY)?.DecodedVal == 1);

                    // Proceed is set true only on this branch; the fail branches return the
                    // caller's value unchanged.
                    if (SADTPkts?.Count > 0)
                    {
                        Proceed = true;

                        itest3.UpdateTestResult(TestResult.PASS);
                        // The report shows the span from the first to the last matching SADT
                        // packet, in the list order that FindAll returns.
                        var rEq = $"SADC/open packet: {StaticHelpers.FormatTime(SADTStart.dStartTime)}" +
                                   $" \nSADT packet: [{StaticHelpers.FormatTime(SADTPkts.First().dStartTime)} ~ {StaticHelpers.FormatTime(SADTPkts.Last().dStartTime)}]" +
                                   $" \nSADC/close: {StaticHelpers.FormatTime(SADTStop.dStartTime)}";

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SADTStop.GlobalPktIndex, SADTStart.dStartTime,
                            SADTStop.dStartTime, rEq);
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SADTStart.GlobalPktIndex, SADTStart.dStartTime,
                           SADTStop.dStartTime, "PTx failed to send SADT packets between [" + StaticHelpers.FormatTime(SADTStart.dStartTime) + " ~ " + StaticHelpers.FormatTime(SADTStop.dStartTime) + "]");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    // Each caller passes, as one of the two arguments, a SADC already checked
                    // non-null, so the ?? operator finds a timestamp here.
                    itest3.UpdateTestDesc($"PTx failed to send Reponse for SADC/{reqType} packet at " + StaticHelpers.FormatTime((SADTStart ?? SADTStop).dStartTime));
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }

            return Proceed;
        }        

        ////-------------------Validate Execute Testcase and populate results in respective columns ---ENDS---------
        #endregion Custom internal Methods
    }
}
