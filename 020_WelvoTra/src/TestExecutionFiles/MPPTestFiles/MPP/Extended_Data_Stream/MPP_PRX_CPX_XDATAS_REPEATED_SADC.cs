/*
 * Checks, in captured traffic, how the PRx answers repeated SADC_AUTH requests, and whether SADT
 * packets come in the right order around them. ExecuteTestcase runs the tester phase and stores
 * one capture in qIvalidationhelpers. ValidateTest passes that capture to ValidateSubTest, which
 * runs the 128kHz and 360kHz assertion checks, the EDS check and the ATN check, then
 * ValidateRepeatedSADC. That method sets reqType from the sub-test ID and calls a chain of
 * helpers, which hand the packets they find back through ref parameters. The three itest objects
 * hold the sub-results, and a finally block merges them into the main result.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    public class MPP_PRX_CPX_XDATAS_REPEATED_SADC : TCExecutionAbstract
    {
        /// <summary>
        /// Open and Close take the values 0 and 1, matching the sub-test IDs compared in
        /// ValidateRepeatedSADC; None means neither ID matched, and the SADC checks are skipped.
        /// </summary>
        private enum RequestType { Open = 0, Close = 1, None }

        /// <summary>
        /// Set in ValidateRepeatedSADC and read by every helper after it to pick expected elements,
        /// search windows and message text, so those helpers must not run before it is set.
        /// </summary>
        private RequestType reqType = RequestType.None;
        /// <summary>
        /// Copied from the capture's tcParams in ValidateSubTest; the iMsgInd of the 360kHz one
        /// also gates ValidateRepeatedSADC.
        /// </summary>
        private AssersionMsg _360kHzAssertion = null;
        private AssersionMsg _128kHzAssertion = null;
        /// <summary>
        /// Read from the PRx SDF support flags in the constructor; when false, ExecuteTestcase
        /// captures nothing and ValidateTest leaves the test result untouched.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        
        /// <summary>
        /// Sub-result 1 collects the two assertion checks and the ATN-to-DSR/POLL check.
        /// </summary>
        private QiDataResultsModel.QITestResult itest1 = new QiDataResultsModel.QITestResult("Verify PRx responded with DSR/POLL for PTx ATN", 1);
        /// <summary>
        /// Sub-result 2 passes only in UpdatePassIfReq, once both requests and both responses are
        /// found; each missing packet marks it Error or FAIL instead.
        /// </summary>
        private QiDataResultsModel.QITestResult itest2 = new QiDataResultsModel.QITestResult("Verify PRx response for valid repeated SADC packet", 2);
        /// <summary>
        /// Sub-result 3 is set only by VerifySADTPktsWithSeq, from the SADT packets found between
        /// an SADC/open and an SADC/close.
        /// </summary>
        private QiDataResultsModel.QITestResult itest3 = new QiDataResultsModel.QITestResult("Validate 1st Auth Packet Sequence", 3);
        public MPP_PRX_CPX_XDATAS_REPEATED_SADC()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // This is a static flag on MPP_Helper, so it stays set for every later user of that
            // class once this test is constructed.
            MPP_Helper.isMultipleCondition = true;
            IS_AUTH_SUPPORTED = ((MPP_Helper)ObjComm.obj_MPPhelper).SDF_PRXSupportCLOAK_EDS(SDFSupportType.CLOAK_1);
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool testRes = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId);

                // The wait scales with the number of selected test cases; for example, a per-case
                // constant of 10 seconds with 3 selected cases gives 30.
                var testDuration = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                ObjComm.startTestCase_MPP(Constants_Global.PRx_TX_ID, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_TestCase_Phase_1_3_1_1_8_6_SADC_Auth_and_1_3_1_1_8_7_Repeated_SADC_Auth, true);

                ObjComm.waitforvalidMsgs(Constants_Global.iPRx_TX_ID, testDuration, ObjComm.iFWmsupdateCount);

                // The capture is stored before Stop_Service; ValidateTest reads only the first
                // entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Global, testCase.TestResultObject.TestCoilType));

                ObjComm.Stop_Service(testCase.TestId);
            }
            return testRes;

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool validateRes = false;

            if (IS_AUTH_SUPPORTED)
            {
                // An empty list means no capture was stored, which is reported as Error with a
                // setup hint rather than as FAIL.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);


                    // Re-applies the result that ValidateSubTest left on the result object through
                    // UpdateMainTestRes.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return validateRes;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool validateSubtestRes = false;
            try
            {
                int startInd = 0;
                int stopInd = (int)QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // startInd is passed by ref through both assertion checks and the EDS check, so
                // each later step can start where an earlier one left it; a failed assertion
                // returns early and leaves itest2 and itest3 as initialised.
                bool proceed = ((MPP_Helper)ObjComm.obj_MPPhelper).CheckForAssertionStatus(itest1, _128kHzAssertion, ref startInd, "128kHz");
                if (!proceed) return validateSubtestRes;

                proceed = ((MPP_Helper)ObjComm.obj_MPPhelper).CheckForAssertionStatus(itest1, _360kHzAssertion, ref startInd, "360kHz");
                if (!proceed) return validateSubtestRes;

                ((MPP_Helper)ObjComm.obj_MPPhelper).ValidateEDS(testobj, QiPktData, ref startInd, stopInd);

                // The index returned here is where the SADC search in ValidateRepeatedSADC begins.
                startInd = ((MPP_Helper)ObjComm.obj_MPPhelper).ValiadateATNWithDSRPOLL(QiPktData, itest1, startInd, stopInd, Constants_MPP_TPT.PTphasePkts);

                ValidateRepeatedSADC(QiPktData, startInd, stopInd);
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ee);
            }
            finally
            {
                ((MPP_Helper)ObjComm.obj_MPPhelper).UpdateMainTestRes(testobj, new List<QiDataResultsModel.QITestResult>() { itest1, itest2, itest3 });
            }
            return validateSubtestRes;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        private void ValidateRepeatedSADC(QIvalidationhelper QiPktData, int StInd, int SpInd)
        {
            try
            {
                // The SADC search runs only when the start index lies past the 360kHz assertion
                // message.
                if (StInd > _360kHzAssertion.iMsgInd)
                {
                    // Sub-test 0 selects Open and 1 selects Close; any other ID leaves reqType
                    // unchanged.
                    int subType = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                    if (subType == 0)
                        reqType = RequestType.Open;
                    else if (subType == 1)
                        reqType = RequestType.Close;

                    if (reqType != RequestType.None)
                    {
                        // These start null and are filled through ref by the helper chain; any
                        // that stays null, including after an exception caught deeper down, keeps
                        // itest2 from passing.
                        QIMsg SADCPkt = null, SADC1st = null, SADC2nd = null, SDST1st = null, SDSTResponse2 = null;
                        bool proceed = false;

                        ValidateTestUpdates(QiPktData, StInd, SpInd, ref SADCPkt, ref SADC1st, ref SADC2nd, ref SDST1st, ref SDSTResponse2, ref proceed);

                        UpdatePassIfReq(SADCPkt, SADC1st, SADC2nd, SDST1st, SDSTResponse2, proceed);
                    }
                }
            }
            catch (Exception ee)
            {
                // Each helper in this chain catches and logs its own exceptions, so a failure ends
                // only that step and leaves the later ref results null.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ee);
            }
        }

        private void UpdatePassIfReq(QIMsg SADCPkt, QIMsg SADC1st, QIMsg SADC2nd, QIMsg SDSRResponse1, QIMsg SDSRResponse2, bool Proceed)
        {
            try
            {
                // Proceed is true here only when the second response was found and the SADT
                // sequence check then passed; SDSRResponse1 receives the caller's SDST1st, the
                // first response.
                if (SADCPkt != null && SADC1st != null && SADC2nd != null && SDSRResponse1 != null && SDSRResponse2 != null && Proceed)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    var extraInfo = $"1st SADC/{reqType} found at {StaticHelpers.FormatTime(SADC1st.dStartTime)} and " +
                                   $"SDSR/ACK response found at {StaticHelpers.FormatTime(SDSRResponse1.dStartTime)} \n" +
                                      $"2nd SADC/{reqType} found at {StaticHelpers.FormatTime(SADC2nd.dStartTime)} and " +
                                   $"SDSR/ACK response found at {StaticHelpers.FormatTime(SDSRResponse2.dStartTime)}";

                    ((MPP_Helper)ObjComm.obj_MPPhelper).UpdateTestResultswithMapping(itest2, SADC1st.GlobalPktIndex, SADC1st.dStartTime, SDSRResponse2.dStartTime, extraInfo);

                    // One measurement is recorded for each response, both under the same
                    // measurement type.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.REPEATED_SADC_AUTH_RESPONSE, SDSRResponse1.dStartTime));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.REPEATED_SADC_AUTH_RESPONSE, SDSRResponse2.dStartTime));
                }
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ee);
            }
        }

        private void ValidateTestUpdates(QIvalidationhelper QiPktData, int StInd, int SpInd, ref QIMsg SADCPkt, ref QIMsg SADC1st, ref QIMsg SADC2nd, ref QIMsg SDST1st, ref QIMsg SDSTResponse2, ref bool Proceed)
        {
            try
            {
                // Counts uplink SADC_AUTH packets in the inclusive range StInd..SpInd whose
                // SDST_INFO_COMPLETE_BIT decodes to 1; a packet without that element gives null,
                // which never equals 1, so it is left out.
                var parentMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= StInd && x.iMsgInd <= SpInd && x.msgType == MsgType.SADC_AUTH && x.msgCategory == MsgCategory.Uplink &&
                                                       ((MPP_Helper)ObjComm.obj_MPPhelper).GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SDST_INFO_COMPLETE_BIT)?.DecodedVal == 1);
                // With only two such packets, for example, itest2 becomes Error and no further
                // search runs.
                if (parentMsgs.Count >= 3)// has to be at least 3
                {
                    SADC1st = ValidateStep8(QiPktData, StInd, SpInd, ref SADCPkt, ref SADC2nd, ref SDST1st, ref SDSTResponse2, ref Proceed);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.Error);
                    itest2.UpdateTestDesc("[INC] PTx failed to send required number of SADC Auth packet");
                }
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ee);
            }
        }

        private QIMsg ValidateStep8(QIvalidationhelper QiPktData, int StInd, int SpInd, ref QIMsg SADCPkt, ref QIMsg SADC2nd, ref QIMsg SDST1st, ref QIMsg SDSTResponse2, ref bool Proceed)
        {
            QIMsg SADC1st = null;
            try
            {
                // Close runs match both requests against the close element set, and every other
                // reqType against the open set.
                var expmsgelements = reqType == RequestType.Close ? Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle : Constants_MPP_TPT.SADCAuthOpenExpMsgEle;

                SADC1st = ((MPP_Helper)ObjComm.obj_MPPhelper).GetExpectedQIMessage(QiPktData.allmgs, MsgType.SADC_AUTH, expmsgelements, StInd, SpInd, false, MsgCategory.Uplink);

                if (SADC1st != null)
                {
                    // Starting at SADC1st.iMsgInd + 1 keeps the second match from being the first
                    // packet again; a first request at index 40 starts this search at 41.
                    SADC2nd = ((MPP_Helper)ObjComm.obj_MPPhelper).GetExpectedQIMessage(QiPktData.allmgs, MsgType.SADC_AUTH, expmsgelements, SADC1st.iMsgInd + 1, SpInd, false, MsgCategory.Uplink);

                    if (SADC2nd != null)
                    {
                        VerifySDSRReposeWIthClose(QiPktData, StInd, SpInd, ref SADCPkt, SADC1st, SADC2nd, ref SDST1st, ref SDSTResponse2, ref Proceed);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.Error);
                        itest2.UpdateTestDesc($"[INC] PTx failed to send SADC/{reqType} request");
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.Error);
                    itest2.UpdateTestDesc($"[INC] PTx failed to send SADC/{reqType} request");
                }
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ee);
            }
            return SADC1st;
        }

        private void VerifySDSRReposeWIthClose(QIvalidationhelper QiPktData, int StInd, int SpInd, ref QIMsg SADCPkt, QIMsg SADC1st, QIMsg SADC2nd, ref QIMsg SDST1st, ref QIMsg SDSTResponse2, ref Boolean Proceed)
        {
            try
            {
                // Takes the first complete uplink SADT packet, in qIMsgs order, that lies strictly
                // between StInd and SpInd.
                var firstSADTPkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.Uplink && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) &&
                                                        ((MPP_Helper)ObjComm.obj_MPPhelper).GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SDST_INFO_COMPLETE_BIT)?.DecodedVal == 1);

                if (firstSADTPkt != null)
                {
                    // For Close, an SADT packet must come before the first close request; for
                    // example, SADT at index 50 with SADC1st at 45 gives Error and stops here.
                    if (reqType == RequestType.Close && firstSADTPkt.iMsgInd > SADC1st.iMsgInd)
                    {
                        itest2.UpdateTestResult(TestResult.Error);
                        itest2.UpdateTestDesc($"[INC] PTx failed to send SADT before SADC/{reqType} at {StaticHelpers.FormatTime(SADC1st.dStartTime)}");
                        return;
                    }
                    SDST1st = VerifyDSRResponses(QiPktData, SADC1st, SADC2nd, ref SDSTResponse2, ref Proceed, firstSADTPkt);

                    // Without a first response the SADT sequence check is skipped, so itest3 keeps
                    // its initial state.
                    if (SDST1st != null)
                        VerifySADTWithAppPkts(QiPktData, StInd, SpInd, ref SADCPkt, SADC2nd, SADC1st, ref Proceed);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.Error);
                    itest2.UpdateTestDesc("[INC] PTx failed to send SADT Auth packet");
                }
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ee);
            }
        }

        private void VerifySADTWithAppPkts(QIvalidationhelper QiPktData, int StInd, int SpInd, ref QIMsg SADCPkt, QIMsg SADC2nd, QIMsg SADC1st, ref Boolean Proceed)
        {
            try
            {
                // Proceed arrives true only when VerifyDSRResponses found the second response.
                if (Proceed)
                {
                    // Cleared so that only a passing VerifySADTPktsWithSeq can set it true again.
                    Proceed = false;
                    if (reqType == RequestType.Close)
                    {
                        // For Close, the open request is searched across the whole StInd..SpInd
                        // window, and the SADT packets must lie between it and the first close
                        // request.
                        SADCPkt = ((MPP_Helper)ObjComm.obj_MPPhelper).GetExpectedQIMessage(QiPktData.allmgs, MsgType.SADC_AUTH, Constants_MPP_TPT.SADCAuthOpenExpMsgEle,
                                                                StInd, SpInd, false, MsgCategory.Uplink);
                        Proceed = VerifySADTPktsWithSeq(QiPktData, SADC1st, SADCPkt, Proceed);

                    }
                    else
                    {
                        // For Open, the close request is searched from the second open request
                        // onward, and the SADT packets must lie between the second open and that
                        // close.
                        SADCPkt = ((MPP_Helper)ObjComm.obj_MPPhelper).GetExpectedQIMessage(QiPktData.allmgs, MsgType.SADC_AUTH, Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle,
                                                                    SADC2nd.iMsgInd, SpInd, false, MsgCategory.Uplink);
                        Proceed = VerifySADTPktsWithSeq(QiPktData, SADCPkt, SADC2nd, Proceed);
                    }
                }
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ee);
            }
        }
       
        /// <summary>
        ///  find the resoponses for both requests
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="SADC1st"></param>
        /// <param name="SADC2nd"></param>
        /// <param name="SDSRResponse2"></param>
        /// <param name="Proceed"></param>
        /// <param name="FirstSADTPkt"></param>
        /// <returns></returns>
        private QIMsg VerifyDSRResponses(QIvalidationhelper QiPktData, QIMsg SADC1st, QIMsg SADC2nd, ref QIMsg SDSRResponse2, ref bool Proceed, QIMsg FirstSADTPkt)
        {
            QIMsg SDSRResponse1 = null;
            try
            {
                // The first response is searched among downlink SDSR_ACK packets between the
                // indices of the two requests.
                SDSRResponse1 = ((MPP_Helper)ObjComm.obj_MPPhelper).GetExpectedQIMessage(QiPktData.allmgs, MsgType.SDSR_ACK, Constants_MPP_TPT.SDSRAuthACKExpMsgEle, SADC1st.iMsgInd, SADC2nd.iMsgInd, false, MsgCategory.Downlink);

                if (SDSRResponse1 == null)
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ((MPP_Helper)ObjComm.obj_MPPhelper).UpdateTestResultswithMapping(itest2, SADC1st, $"[FAil] PTx failed to send Reponse for SADC/{reqType} packet at {StaticHelpers.FormatTime(SADC1st.dStartTime)}");
                }

                // A FAIL on the first response skips the second search, so Proceed keeps the value
                // the caller passed and null is returned.
                if (itest2.TestResult != TestResult.FAIL)
                {
                    var startPoint = FirstSADTPkt;
                    // For Open, the window for the second response ends at the first SADT packet.
                    var stopInd = startPoint.iMsgInd;
                    if (reqType == RequestType.Close)
                    {
                        // For Close, the window ends at the next SADC_AUTH packet of any category
                        // after the second request, or at the test stop index if none follows; a
                        // second request at 60 with the next SADC_AUTH at 75 gives the window 60
                        // to 75.
                        startPoint = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.SADC_AUTH && x.iMsgInd > SADC2nd.iMsgInd);
                        if (startPoint != null)
                            stopInd = startPoint.iMsgInd;
                        else
                            stopInd = (int)QiPktData.tcParams.TestStopInd;
                    }
                    SDSRResponse2 = ((MPP_Helper)ObjComm.obj_MPPhelper).GetExpectedQIMessage(QiPktData.allmgs, MsgType.SDSR_ACK, Constants_MPP_TPT.SDSRAuthACKExpMsgEle, SADC2nd.iMsgInd, stopInd, false, MsgCategory.Downlink);
                    if (SDSRResponse2 == null)
                    {
                        Proceed = false;
                        itest2.UpdateTestResult(TestResult.FAIL);
                        ((MPP_Helper)ObjComm.obj_MPPhelper).UpdateTestResultswithMapping(itest2, SADC2nd, $"[FAIL] PTx failed to send Reponse for SADC/{reqType} packet at {StaticHelpers.FormatTime(SADC2nd.dStartTime)}");
                    }
                    else
                        Proceed = true;
                }
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ee);
            }
            // Returns the first response; the second comes back through SDSRResponse2.
            return SDSRResponse1;
        }

        /// <summary>
        /// The SADTStop and SADTStart names are used the other way round by the callers: SADTStart
        /// is the earlier bound and SADTStop the later one. A null SADTStop or SADTStart fails
        /// itest3.
        /// </summary>
        private bool VerifySADTPktsWithSeq(QIvalidationhelper QiPktData, QIMsg SADTStop, QIMsg SADTStart, bool Proceed)
        {
            try
            {
                if (SADTStop != null && SADTStart != null)
                {
                    // Collects complete uplink SADT packets strictly between the two bounds; one
                    // such packet is enough to pass.
                    var result = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > SADTStart.iMsgInd && x.iMsgInd < SADTStop.iMsgInd && x.msgCategory == MsgCategory.Uplink && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) &&
                                                       ((MPP_Helper)ObjComm.obj_MPPhelper).GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SDST_INFO_COMPLETE_BIT)?.DecodedVal == 1);

                    if (result?.Count > 0)
                    {
                        // Proceed is a by-value copy here, so the caller sees the change only
                        // through the return value.
                        Proceed = true;
                        itest3.UpdateTestResult(TestResult.PASS);


                        var extraInfo = $"SADC/open packet: {StaticHelpers.FormatTime(SADTStart.dStartTime)}" +
                        $" \nSADT packet: [{StaticHelpers.FormatTime(result.First().dStartTime)} ~ {StaticHelpers.FormatTime(result.Last().dStartTime)}]" +
                        $" \nSADC/close: {StaticHelpers.FormatTime(SADTStop.dStartTime)}";
                        ((MPP_Helper)ObjComm.obj_MPPhelper).UpdateTestResultswithMapping(itest3, SADTStop.GlobalPktIndex, SADTStart.dStartTime, SADTStop.dStartTime, extraInfo);
                    }
                    else
                    {
                        // With no SADT in the window, itest3 fails and Proceed is returned
                        // unchanged, which is false when called from VerifySADTWithAppPkts.
                        itest3.UpdateTestResult(TestResult.FAIL);
                        ((MPP_Helper)ObjComm.obj_MPPhelper).UpdateTestResultswithMapping(itest3, SADTStart.GlobalPktIndex, SADTStart.dStartTime, SADTStop.dStartTime, $"PTx failed to send SADT packets between [{StaticHelpers.FormatTime(SADTStart.dStartTime)} ~ {StaticHelpers.FormatTime(SADTStop.dStartTime)}]");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    // Reports the time of whichever bound is present.
                    itest3.UpdateTestDesc($"PTx failed to send Reponse for SADC/{reqType} packet at {StaticHelpers.FormatTime((SADTStart ?? SADTStop).dStartTime)}");
                }
            }
            catch (Exception ee)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ee);
            }

            return Proceed;
        }
    }
}
