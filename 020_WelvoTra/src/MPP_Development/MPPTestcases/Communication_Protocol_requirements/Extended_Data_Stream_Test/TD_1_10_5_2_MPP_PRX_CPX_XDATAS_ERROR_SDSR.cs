/*
 * Checks that the PRx answers extended data stream traffic with S-DSR acknowledgements and
 * DSR/Poll packets. When AUTH_CCEDS support is reported, ExecuteTestcase runs test case 2 in the
 * EDS DTS timing phase, waits and stores one validation helper; ValidateTest passes the first
 * helper to ValidateSubtest. ValidateSubtest walks the capture forward through a chain of private
 * steps: negotiation, power transfer, ATN with DSR/Poll, S-ADC open with S-DSR ACK, first S-ADT
 * with another S-DSR ACK, and a repeated DSR/Poll. Each step searches only after the index where
 * the previous one matched and returns the advanced index. The chain stops at the first missing
 * packet, and the four sub-results are merged into the main result even on early return or
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;


namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
    {
    /// <summary>
    /// Extended data stream S-DSR response test procedure
    /// </summary>
    public class TD_1_10_5_2_MPP_PRX_CPX_XDATAS_ERROR_SDSR : iTestCase
        {
        #region Declaration


        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public bool IS_AUTH_SUPPORTED = false;
        /// <summary>
        /// Copied from the helper's parameters at the start of ValidateSubtest and read only there.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        #endregion

        #region Getter/Setter Properites
        /// <summary>
        /// Current Test Case
        /// </summary>
        public TestCaseDetails testCase
            {
            get { return testObj; }
            set
                {
                testObj = value;
                }
            }

        /// <summary>
        /// Communiation configuration
        /// </summary>
        public QI_TesterCommCfg ObjComm
            {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
            }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public TD_1_10_5_2_MPP_PRX_CPX_XDATAS_ERROR_SDSR()
            {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);  //Getting Communication Configuration Instance.
            _qivalidation = new List<QIvalidationhelper>();
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.AUTH_CCEDS);
            }

        #region Public Methods
        /// <summary>
        /// Executes the current Test Case 
        /// </summary>
        /// <returns>true / false</returns>
        public bool ExecuteTestcase()
            {
            bool result = false;
            if (IS_AUTH_SUPPORTED)
                {
                ObjComm.Start_Service(testCase.TestId, null);
                // The wait scales with the number of selected test cases, the same way as in the
                // other stream tests.
                int waitduration = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.EDS_DTS_TIMING);
                ObjComm.waitforvalidMsgs(10,
                           waitduration, ObjComm.iFWmsupdateCount
                           , new StatusMessage(new List<StatusMessageElement>()));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(testCase.TestId, null);

                }

            return result;
            }

        /// <summary>
        /// Validates the captured messages
        /// </summary>
        /// <returns>true / false</returns>
        public bool ValidateTest()
            {
            bool result = false;
            if (IS_AUTH_SUPPORTED)
                {
                // An empty list means no capture was stored, reported as MarginalFail with a setup
                // hint.
                if (_qivalidation.Count > 0)
                    {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                else
                    {
                    testCase.TestResultObject.UpdateTestResult(TestResult.MarginalFail);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                    }
                }
            return result;
            }

        /// <summary>
        /// Validates Subtest
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns>True / False</returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
            {
            // Overwritten by the out argument of ValidatePacket, so the method returns true only
            // when the engage packet was found and no exception occurred before that.
            bool res = false;

            QITestResult itest1 = new QITestResult("Verify system proceeded to negotiation phase", 1);
            QITestResult itest2 = new QITestResult("Verify PRx sends ATN and PRX responds DSR/POLL", 2);
            QITestResult itest3 = new QITestResult("Verify PRx sends S-DSR:ACK for PTx 1st S-ADT packet", 3);
            QITestResult itest4 = new QITestResult("Verify PRx sends resends DSR/POLL", 4);

            try
                {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                int start = 0;
                int stop = QiPktData.tcParams.TestStopInd;
                bool AssertionOkflag = false;
                // Both assertion checks move start forward through ref. If either is not met, the
                // method returns early and the finally block still merges all four sub-results.
                AssertionOkflag = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref start, "128kHz");

                if (!AssertionOkflag)
                    {
                    return res;
                    }

                AssertionOkflag = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref start, "360kHz");

                if (!AssertionOkflag)
                    {
                    return res;
                    }
                // A packet of the engage type with sequence value 0, searched in all messages of
                // any direction, marks the negotiation phase.
                QIMsg ActiveDevEngageMsgPkt = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.ActiveDevEngageType, MsgDecodedEnum.ActiveDevEngageSeq, 0,
                       itest1, start, stop, out res, "", false, MsgCategory.All);
                if (res)
                    {
                    // Later searches begin at the engage packet, so ValidateEDS and the XCE search
                    // only look past it.
                    start = ActiveDevEngageMsgPkt.iMsgInd;

                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("System enterted negotiation phase", -1);


                    ObjComm.obj_MPPhelper.ValidateEDS(itest1, QiPktData, ref start, stop);

                    //[2] if System is in power transfer phase, ATN should be sent by PTx
                    QIMsg XCE_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Control_Error, start, stop);
                    if (XCE_msg != null)
                        {
                        itest1.UpdateTestDesc("System enterted power transfer phase", -1);
                        start = XCE_msg.iMsgInd;



                        start = ValidateStep6To9_ATNRec(QiPktData, itest2, itest3, itest4, start, stop);

                        }
                    else
                        {

                        // A missing XCE is inconclusive (MarginalFail) rather than FAIL, and
                        // itest2 to itest4 keep their initial state.
                        itest1.UpdateTestResult(TestResult.MarginalFail);
                        itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");

                        }


                    }
                else
                    {

                    itest1.UpdateTestResult(TestResult.MarginalFail);
                    itest1.UpdateTestDesc("[INC]:System failed to enter negitiation phase");


                    }


                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex?.ToString());
                }
            finally
                {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3, itest4 });

                }
            return res;
            }

        /// <summary>
        /// Looks for the PTx ATN (the AppDevAuthStatus packet in the PTx-to-PRx direction) and the
        /// PRx DSR/Poll reply. Only if both are found does it go on to the S-ADC open step. It
        /// returns the index of the last packet matched.
        /// </summary>
        private int ValidateStep6To9_ATNRec(QIvalidationhelper QiPktData, QITestResult itest2, QITestResult itest3, QITestResult itest4, int StInd, int SpInd)
            {
            QIMsg QiMsgPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.AppDevAuthStatus, StInd, SpInd, false, MsgCategory.PTU_to_PRU);
            if (QiMsgPkt != null)
                {
                itest2.UpdateTestResult(TestResult.PASS);

                StInd = QiMsgPkt.iMsgInd;
                // Maps the ATN packet to itest2 with its start time in microseconds.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, QiMsgPkt, "PTx sent ATN at "
                      + StaticHelpers.FormatTime(QiMsgPkt.dStartTime, Units.MICRO));

                // The DSR/Poll must follow the ATN. The ref index moves to the poll, so the S-ADC
                // open search begins after it.
                bool chk = VerifyPRxSendsDSPPoll(QiPktData, itest2, ref StInd, SpInd, "sends");
                if (chk)
                    {

                    StInd = ValStep7To9_PtxOpen(QiPktData, itest3, itest4, StInd, SpInd);
                    }
                }
            else
                {
                itest2.UpdateTestResult(TestResult.MarginalFail);
                itest2.UpdateTestDesc("[INC]:PTx failed to send ATN");


                }
            return StInd;
            }

        /// <summary>
        /// Finds the PTx S-ADC open and the first stream-1 S-ADT. It then requires an S-DSR ACK
        /// between the open and that S-ADT before checking the S-ADT exchange.
        /// </summary>
        private int ValStep7To9_PtxOpen(QIvalidationhelper QiPktData, QITestResult itest3, QITestResult itest4
            , int StInd, int SpInd)
            {

            try
                {
                //Sends Open command
                QIMsg SADCOpenCommadMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Feature, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd, false, MsgCategory.PTU_to_PRU);
                // A missing open command is inconclusive, and itest3 and itest4 are not examined
                // further.
                if (SADCOpenCommadMsg != null)
                    {
                    StInd = SADCOpenCommadMsg.iMsgInd;


                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SADCOpenCommadMsg, $"PTx sends {"S-ADC open [Request=4]"} at {StaticHelpers.FormatTime(SADCOpenCommadMsg.dStartTime, Units.MICRO)}");


                    //PTX send close packet
                    QIMsg SADCCloseCommadMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Feature, Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, StInd, SpInd, false, MsgCategory.PTU_to_PRU);
                    // The close command is optional. When present it narrows the search window end
                    // to its index; otherwise the caller's stop index remains.
                    if (SADCCloseCommadMsg != null)
                        SpInd = SADCCloseCommadMsg.iMsgInd;

                    //ADT  starts at close ADC  else atsSPind 
                    QIMsg SADTResPkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.PTU_to_PRU && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType)
                    && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SADTSTR) != null && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SADTSTR).DecodedVal == 1));


                    // The S-DSR ACK must appear before the first S-ADT, or before the window end
                    // if no S-ADT was found.
                    int sDSREndInd = SpInd;
                    if (SADTResPkt != null)
                        sDSREndInd = SADTResPkt.iMsgInd;
                    bool chk = VerifyPRXSDSRResRec(QiPktData, itest3, ref StInd, SpInd, sDSREndInd);
                    if (chk)
                        {
                        // Receives the same S-ADT packet found above. A null packet makes that
                        // step report the missing S-ADT.
                        StInd = ValStep7To9_ADTPktAndResDSR(SADTResPkt, QiPktData, itest3, itest4, StInd, SpInd);
                        }

                    }
                else
                    {
                    itest3.UpdateTestResult(TestResult.MarginalFail);
                    itest3.UpdateTestDesc("[INC]:PTx failed to send S-ADC open [Request=4]");



                    }
                }
            catch (Exception ex)
                {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValStep7To9()" + ex?.ToString());
                }
            return StInd;
            }

        /// <summary>
        /// Searches for a PRx S-DSR ACK between StInd and StopIndexForADCOpenRes. On success it
        /// moves StInd to the ACK and passes itest3; otherwise it marks itest3 inconclusive.
        /// </summary>
        private bool VerifyPRXSDSRResRec(QIvalidationhelper QiPktData, QITestResult itest3, ref int StInd, int SpInd, int StopIndexForADCOpenRes)
            {


            bool flag = false;
            QIMsg SDSRpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Data_Stream_Response, Constants_MPP_TPT.SDSRAuthACKExpMsgEle, StInd, StopIndexForADCOpenRes, false, MsgCategory.PRU_to_PTU);
            if (SDSRpkt != null)
                {

                flag = true;
                StInd = SDSRpkt.iMsgInd;
                itest3.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SDSRpkt, $"PRx sends S-DSR Ack [Type=0] at {StaticHelpers.FormatTime(SDSRpkt.dStartTime, Units.MICRO)}");

                }
            else
                {
                itest3.UpdateTestResult(TestResult.MarginalFail);
                itest3.UpdateTestDesc("[INC]:PRx failed to send S-DSR ACK [Type=0]");

                }
            return flag;
            }

        /// <summary>
        /// Requires that the first S-ADT is followed by an S-DSR ACK before the next stream-1
        /// S-ADT, and then a DSR/Poll resent within the same window.
        /// </summary>
        private int ValStep7To9_ADTPktAndResDSR(QIMsg FirstSADTPkt, QIvalidationhelper QiPktData, QITestResult itest3, QITestResult itest4, int StInd, int SpInd)
            {


            //Reply packet should be sent for seq1

            if (FirstSADTPkt != null)
                {

                // From here the search starts after the first S-ADT, so the ACK found earlier for
                // the open command is not counted again.
                StInd = FirstSADTPkt.iMsgInd;


                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, FirstSADTPkt, $"PTx sends S-ADT at {StaticHelpers.FormatTime(FirstSADTPkt.dStartTime, Units.MICRO)}");

                // The next stream-1 S-ADT bounds the window, so the ACK and the resent poll must
                // belong to the first S-ADT. If none follows, the window end stays at the close
                // index or the caller's stop index.
                QIMsg SADTResPkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.PTU_to_PRU && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType)
                  && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SADTSTR) != null && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.SADTSTR).DecodedVal == 1));



                if (SADTResPkt != null)
                    SpInd = SADTResPkt.iMsgInd;

                QIMsg SDSRpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Data_Stream_Response
                    , Constants_MPP_TPT.SDSRAuthACKExpMsgEle, StInd, SpInd, false, MsgCategory.PRU_to_PTU);

                if (SDSRpkt != null)
                    {
                    StInd = SDSRpkt.iMsgInd;
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SDSRpkt, $"PRx sends S-DSR Ack [Type=0] at {StaticHelpers.FormatTime(SDSRpkt.dStartTime, Units.MICRO)}");

                    // The poll result is written to itest4 through the parameter named itest3
                    // inside VerifyPRxSendsDSPPoll.
                    VerifyPRxSendsDSPPoll(QiPktData, itest4, ref StInd, SpInd, "resends");
                    }
                else
                    {
                    itest3.UpdateTestResult(TestResult.MarginalFail);
                    itest3.UpdateTestDesc("[INC]:PRx failed to send S-DSR ACK [Type=0]");

                    }
                }
            else
                {
                // A missing S-ADT is inconclusive, and itest4 is not checked.
                itest3.UpdateTestResult(TestResult.MarginalFail);
                itest3.UpdateTestDesc("[INC]:PTx failed to send S-ADT packet");

                }
            return StInd;
            }

        /// <summary>
        /// Shared by the ATN step (itest2, "sends") and the S-ADT step (itest4, "resends"); desc is
        /// inserted into both the pass and fail texts. A missing poll is a FAIL, whereas the other
        /// missing-packet cases here are inconclusive.
        /// </summary>
        private bool VerifyPRxSendsDSPPoll(QIvalidationhelper QiPktData, QITestResult itest3, ref int StInd, int SpInd, string desc = "")
            {
            bool flag = false;
            QIMsg DSPPollMsg;
            QIMsgElement userData;

            // Matches a PRx power-statistics packet whose DSPReqOrRespUserData decodes to 51.
            // userData receives the matched element but is not read here.
            DSPPollMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PowerStatisticsType,
             MsgDecodedEnum.DSPReqOrRespUserData, 51, out userData, StInd, SpInd, false, MsgCategory.PRU_to_PTU);
            if (DSPPollMsg != null)
                {
                flag = true;
                itest3.UpdateTestResult(TestResult.PASS);
                // Moves the caller's index to the poll, so any later step searches after it.
                StInd = DSPPollMsg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, DSPPollMsg, $"PRx {desc} DSR/Poll at {StaticHelpers.FormatTime(DSPPollMsg.dStartTime, Units.MICRO)}");
                }
            else
                {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc($"[FAIL]:PRx failed to {desc} DSR/Poll");
                }
            return flag;
            }




        #endregion
        }
    }
