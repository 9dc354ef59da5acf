/*
 * Runs an extended-data-stream compliance check, but only when the receiver's SDF reports auth
 * support; otherwise both entry points skip all work. ExecuteTestcase starts the service, waits
 * for an XID message, stores the captured messages in one validation helper and stops the service.
 * ValidateTest passes that helper to ValidateSubtest, which walks the captured messages forward
 * through a chain: frequency assertions, XID exit, EDS, XCE, ATN, DSR/Poll, S-ADC open and its
 * ACK, a run of three S-ADT packets, then S-ADC close and its ACK. Each step narrows the search
 * with a start index that moves past the last match, bounded by a stop index. Three sub-results
 * collect the outcome and are merged into the main result at the end.
 */
using AppFrameWork;
using DorvoNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_1_10_5_9_MPP_PRX_CPX_XDATAS_REPEATED_SADT : iTestCase
    {
        /// <summary>
        /// Communication object shared by every step; obtained from a factory call in the
        /// constructor and exposed through ObjComm.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which uses only the first entry.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set once in the constructor; when false, ExecuteTestcase and ValidateTest leave the test
        /// result untouched.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;

        /// <summary>
        /// Frequency assertions copied from the helper's test parameters at the start of
        /// ValidateSubtest.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;

        #region Constructor
        public TD_1_10_5_9_MPP_PRX_CPX_XDATAS_REPEATED_SADT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

            // Uses the ObjComm property, so m_ObjComm must already be assigned on the line above.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.AuthSupport, null);
        }
        #endregion

        #region iTestCase Implementation
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public bool ExecuteTestcase()
        {
            bool testStatus = false;
            if (IS_AUTH_SUPPORTED)
            {
                // The timeout scales with the number of selected test cases, e.g. three selected
                // cases wait three times the per-case constant.
                int _maxTimeToWaitInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.Start_Service(testCase.TestId);
                ObjComm.startTestCase_MPP((int)UIDisplayMessageEnum.MPP_TEST_START, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.STATIC_PHASE, true);
                // Blocks until an XID message is seen or the timeout passes; the captured messages
                // are read right after, before the service stops.
                ObjComm.waitforvalidMsgs((int)MPPMessageAckEnum.MSG_XID, _maxTimeToWaitInSec, ObjComm.iFWmsupdateCount);

                // The helper bundles the captured messages with the subtest id and the coil type,
                // and is the only input to the validation stage.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 
                    (int)ComplianceSubtestEnum.Type_10_5_9_MPP_PRX_CPX_XDATAS_REPEATED_SADT_Subtest1, testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(testCase.TestId);
            }
            return testStatus;
        }

        public bool ValidateTest()
        {
            bool testStatus = false;
            if (IS_AUTH_SUPPORTED)
            {
                // An empty list means ExecuteTestcase never captured anything, so the result is
                // marked inconclusive instead of validating.
                if (_qivalidation.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // ValidateSubtest merges the three sub-results into TestResultObject; its
                    // merged result is then re-applied to the main test.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);/// Update the result from subtest to main test                    
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INC);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return testStatus;
        }
        #endregion

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // Each sub-result collects the pass or fail state and the descriptions of one group of
            // checks; all three are merged in the finally block.
            QITestResult test1 = new QITestResult("Verify system proceeded to negotiation phase", 1);
            QITestResult test2 = new QITestResult("Verify PTx sends ATN and PRx responds DSR/POLL", 2);
            QITestResult test3 = new QITestResult("Verify PRx responds S-DSR[ACK] to PTx S-ADC with CRC16", 2);
            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // StInd is the search start and moves forward after each matched message, so every
                // later search only looks after the previous match; SpInd stays fixed at the
                // helper's stop index.
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                     
                // Special handling to check 128/360 freq in case of auth
                bool status = false;
                // Both assertions run in order and may advance StInd by reference; a failure
                // returns early, yet the finally block still merges the sub-results.
                status = this.ObjComm.obj_MPPhelper.CheckForAssertionStatus(test1, _128kHzAssertion, ref StInd,"128kHz",true);
                if (!status) { return retVal; }// no need to go further down if test failure occurs
                status = this.ObjComm.obj_MPPhelper.CheckForAssertionStatus(test1, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!status) { return retVal; }

                /// Validate if PRTx entered the negotiation phase then validate the negotiation phase exit with CLOAK, EDS1,EDS2
                QIMsg _XIDir = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.SendXIDir, MsgDecodedEnum.MsgDescription,
                    (int)ContextType.EXIT, test1, StInd, SpInd, out status, "",false, MsgCategory.Command);
                // status comes from the out parameter of ValidatePacket and is true only when the
                // XID exit message was found in the window.
                if (status)
                {
                    StInd = _XIDir.iMsgInd;
                    test1.UpdateTestResult(TestResult.PASS);
                    test1.UpdateTestDesc("System entered negotiation phase");

                    // ValidateEDS records into test1 and advances StInd past the EDS exchange
                    // before the XCE search starts.
                    ObjComm.obj_MPPhelper.ValidateEDS(test1, QiPktData, ref StInd, SpInd);

                    /// Validate if system entered power transfer phase
                    QIMsg XCE = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PowerTransferControl,
                                                    StInd, SpInd, false, MsgCategory.Command);
                    // A null XCE means no power transfer control packet lies between StInd and
                    // SpInd.
                    if (XCE != null)
                    {
                        test2.UpdateTestDesc("System entered power transfer phase");
                        StInd = XCE.iMsgInd;
                        // The ATN chain returns the advanced start index; it fills test2 and,
                        // further down, test3.
                        StInd = ValidateStep6_ATNRec(QiPktData, test2, test3, StInd, SpInd);                        
                    }
                    else
                    {
                        test2.UpdateTestResult(TestResult.FAIL_INC);
                        test2.UpdateTestDesc("[INC]:System failed to enter power transfer phase. Couldn't capture XCE packet");
                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.FAIL_INC);
                    test1.UpdateTestDesc("[INC]:System failed to enter negitiation phase");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so a failing step leaves its sub-results as
                // they were when it stopped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RELEASE, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            finally
            {
                // Runs on every exit path, including the early returns after the assertion checks.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { test1, test2, test3 });
            }
            return retVal;
        }

        private int ValidateStep6_ATNRec(QIvalidationhelper QiPktData, QITestResult itest2, QITestResult itest3,
                                                                  int StInd, int SpInd)
        {
            /// Check if PTx sent ATN
            QIMsg _Atnctrl = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.AttentionControl,
                                                    StInd, SpInd, false, MsgCategory.Data);
            // The ATN is searched in the data category starting from the XCE index.
            if (_Atnctrl != null)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                StInd = _Atnctrl.iMsgInd;

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, _Atnctrl,
                    "PTx sent ATN at " + StaticHelpers.FormatTime(_Atnctrl.dStartTime, Units.MILLI));

                /// Check if PRx responds DSR/Poll
                QIMsg SDSRcoil = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Data_Stream_Response,
                                                    MsgDecodedEnum.RepetitionCount, 51d, out QIMsgElement refELe, StInd, SpInd, false, MsgCategory.Response);
                // The DSR/Poll response is matched on its RepetitionCount element against the
                // value passed in the search, and must follow the ATN.
                if (SDSRcoil != null)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    StInd = SDSRcoil.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SDSRcoil,
                        "PRx sends DSR/Poll at " + StaticHelpers.FormatTime(SDSRcoil.dStartTime, Units.MILLI));

                    /// Start validating PTx Open signal and PRx reply
                    StInd = ValStep7To9_PtxOpen(QiPktData, itest3, StInd, SpInd);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL_INC);
                    itest2.UpdateTestDesc("[INC]:PRx failed to send DSR/Poll");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL_INC);
                itest2.UpdateTestDesc("[INC]:PTx failed to send ATN");
            }
            return StInd;
        }
        private int ValStep7To9_PtxOpen(QIvalidationhelper QiPktData, QITestResult itest3, int StInd, int SpInd)
        {
            QIMsg entry_SADCAuthOpen, SADCClose, SDSRackCorrectCRC;
            int SDACCloseInd;
            QIMsg SADTAck;
            int LastStIndexForADCOpenRes;
            try
            {
                /// Step7: PTx sends S-ADC open command
                entry_SADCAuthOpen = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SendADCdata,
                                                Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd, false, MsgCategory.Data);
                // The open command is matched on its expected elements and must follow the
                // DSR/Poll index.
                if (entry_SADCAuthOpen != null)
                {
                    StInd = entry_SADCAuthOpen.iMsgInd;
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, entry_SADCAuthOpen,
                        "PTx sends S-ADC open [Request=4] at " + StaticHelpers.FormatTime(entry_SADCAuthOpen.dStartTime, Units.MILLI));

                    /// Get S-ADC close with CRC16 corresponding to above S-ADC open command
                    SDACCloseInd = SpInd;
                    // The close search starts from the open command; if no close is found,
                    // SDACCloseInd keeps SpInd, so the S-ADT window runs to the end of the range.
                    SADCClose = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SendADCdata,
                                                    Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, StInd, SpInd, false, MsgCategory.Data);
                    if (SADCClose != null) SDACCloseInd = SADCClose.iMsgInd;

                    /// Find the first S-ADT packet on the stream before the S-ADC close
                    SADTAck = QiPktData.qIMsgs.Find(x => (x.iMsgInd > StInd && x.iMsgInd < SDACCloseInd && x.msgCategory == MsgCategory.Data &&
                                                    Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) &&
                                                    ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements,MsgDecodedEnum.StreamEnable)?.DecodedVal == 1));
                    // The ACK to the open must come before the first S-ADT; without an S-ADT the
                    // window runs to SpInd.
                    LastStIndexForADCOpenRes = SpInd;
                    if (SADTAck != null) LastStIndexForADCOpenRes = SADTAck.iMsgInd;

                    /// Check if PRx replies with ACK for S-ADC open command
                    SDSRackCorrectCRC = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SendDataBlockReady,
                                        Constants_MPP_TPT.SDSRAuthACKExpMsgEle, StInd, LastStIndexForADCOpenRes, false, MsgCategory.Response);
                    // On success StInd moves to the ACK, so the S-ADT search below starts after
                    // it.
                    if (SDSRackCorrectCRC != null)
                    {
                        StInd = SDSRackCorrectCRC.iMsgInd;
                        itest3.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SDSRackCorrectCRC,
                            "PRx sends S-DSR Ack [Type=0] at " + StaticHelpers.FormatTime(SDSRackCorrectCRC.dStartTime, Units.MILLI));

                        ///Step 8 to 9 Verification
                        StInd = ValStep7To9_ADTEvenPkt(SADCClose, QiPktData, itest3, StInd, SpInd, SDACCloseInd);
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL_INC);
                        itest3.UpdateTestDesc("[INC]:PRx failed to send S-DSR ACK [Type=0]");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL_INC);
                    itest3.UpdateTestDesc("[INC]:PTx failed to send S-ADC open [Request=4]");
                }

            }
            catch (Exception ex)
            {
                // Logged and swallowed; the current StInd is returned to the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RELEASE, testCase.TestId + " --> ValStep7To9()" + ex);
            }
            return StInd;
        }
        private int ValStep7To9_ADTEvenPkt(QIMsg SADCClose, QIvalidationhelper QiPktData, QITestResult itest3,
                                                                int StInd, int SpInd, int StopIndexForADCOpenRes)
        {
            /// Check if PTx sends S-ADT/even packet on the same stream
            List<QIMsg> SADTPkt = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > StInd && x.iMsgInd < StopIndexForADCOpenRes && x.msgCategory == MsgCategory.Data
                                        && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.StreamEnable)?.DecodedVal == 1
                                        && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType)));

            /// Special case: Problem with logs no packets exchanged at all for this sub case
            if (SADTPkt != null && SADTPkt.Count > 0)
            {
                // SADTPkt holds the stream-enabled S-ADT packets strictly between the ACK and the
                // close index, in list order.
                bool result = CheckIfSADTEven3xPktRec(SADTPkt);
                // StInd moves only to the first S-ADT packet; the close-ACK step resets it to the
                // close index when a close exists.
                StInd = SADTPkt[0].iMsgInd;
                if (result)
                {
                    /// Step 8- 9:PRx replies with ACK for S-ADT/even and ADC close command and 
                    /// Verify if PTx sends S-ADC close with CRC16.
                    StInd = ValStep8To9_PRxResAck(SADCClose, QiPktData, itest3, StInd, SpInd);
                }
                else
                {
                    // Packets exist, but no three equal even types appear in a row, with odd types
                    // breaking the run.
                    itest3.UpdateTestResult(TestResult.FAIL_INC);
                    itest3.UpdateTestDesc("[INC]:PTx failed to send 3x S-ADT/even packet on the same stream");
                }
            }
            else
            {
                // No stream-enabled S-ADT packet lies between the ACK and the close.
                itest3.UpdateTestResult(TestResult.FAIL_INC);
                itest3.UpdateTestDesc("[INC]:PTx failed to send S-ADT packet");
            }
            return StInd;
        }
        /// <summary>
        /// Returns true once three consecutive packets share one type and none is an odd type.
        /// Trace [E,E,E]: i=0 gives match 2, i=1 gives match 3, true. Trace [E,O,E,E]: i=0 differs,
        /// reset; i=1 is odd, reset; i=2 gives match 2; the loop ends, false. Lists shorter than
        /// two packets return false.
        /// </summary>
        private static bool CheckIfSADTEven3xPktRec(List<QIMsg> LstSADTPkt)
        {
            bool retVal = false;
            MsgType currType = 0;
            // match counts the current packet, so one equal neighbour brings it to 2.
            int match = 1;
            // Stops one short of the end, because each pass compares packet i with packet i+1.
            for (int i = 0; i < LstSADTPkt.Count - 1; i++)
            {
                /// the odd pkts are random, not at all part of this test & so skipping them
                currType = LstSADTPkt[i].msgType;
                // An odd packet resets the run, so odd packets between even ones break the count.
                if (Constants_MPP_TPT.SADTOddMessagesList.Contains(currType))
                {
                    match = 1;
                    continue;
                }

                if (currType == LstSADTPkt[i + 1].msgType)
                {
                    match++;
                    if (match >= 3)
                    {
                        retVal = true;
                        break;
                    }
                }
                else
                {
                    if (match >= 3)
                    {
                        retVal = true;
                        break;
                    }
                    else
                    {
                        match = 1;
                    }
                }
            }
            return retVal;
        }

        private int ValStep8To9_PRxResAck(QIMsg SADCClose, QIvalidationhelper QiPktData, QITestResult itest3,
                                                                int StInd, int SpInd)
        {
            try
            {
                // SADCClose is the close found in ValStep7To9_PtxOpen, matched on its expected
                // elements.
                if (SADCClose != null)
                {
                    // The ACK search starts at the close, so an ACK sent before the close is not
                    // counted.
                    StInd = SADCClose.iMsgInd;
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SADCClose,
                        "PTx sends S-ADC close with CRC16 [Request=3] at " + StaticHelpers.FormatTime(SADCClose.dStartTime, Units.MILLI));

                    /// Check if PRx replies with ACK for S-ADC close command with CRC16
                    QIMsg SDSRack = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SendDataBlockReady,
                                        Constants_MPP_TPT.SDSRAuthACKExpMsgEle, StInd, SpInd, false, MsgCategory.Response);
                    if (SDSRack != null)
                    {
                        itest3.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SDSRack,
                            "PRx sends S-DSR ACK [Type=0] to acknowledge SADC[Request=3] CRC16 is correct at " +
                                StaticHelpers.FormatTime(SDSRack.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        // A missing ACK after the close is recorded as a functional failure, while
                        // a missing earlier packet is marked inconclusive.
                        itest3.UpdateTestResult(TestResult.FAIL_FUNC);
                        itest3.UpdateTestDesc("[FAIL]:PRx failed to send S-DSR ACK [Type=0]");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL_INC);
                    itest3.UpdateTestDesc("[INC]:PTx failed to S-ADC close with CRC16 [Request=3]");
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the caller receives the index reached before the
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RELEASE, testCase.TestId + " --> ValStep8To9()" + ex);
            }
            return StInd;
        }
    }
}
