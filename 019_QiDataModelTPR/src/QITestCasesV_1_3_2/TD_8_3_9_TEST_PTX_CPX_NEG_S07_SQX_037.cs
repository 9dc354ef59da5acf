/*
 * Runs and grades one negotiation-phase test in which the tester sends a proprietary packet whose
 * payload begins with 0x68, and a NAK for incorrect CRC is the passing reply. ExecuteTestcase
 * starts the service and sends the payload on the MPP_HPP coil. It then prompts the user, waits
 * for the status list from AddStatusMsgs and stores the capture as one QIvalidationhelper.
 * ValidateTest must run afterwards on the same instance. It reads that helper, finds the packet
 * that follows a CFG_EP message, and records one subresult for the packet and one for its reply
 * under the test case's result object.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
#endregion

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// ExecuteTestcase and ValidateTest share state only through the comm object and the
    /// qIvalidationhelpers list, so both must be called on the same instance and in that order.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_037 : iTestCase
    {
        #region Declarations

        /// <summary>
        /// Comes from GetTesterCommCfgObject(false) in the constructor. Every service, stimulus and
        /// capture call, and every message lookup during validation, goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before ExecuteTestcase. Its TestId names the service start and stop, its
        /// m_IsSelected flag gates the run, and its TestResultObject receives all results.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty. Each selected run of ExecuteTestcase appends one helper, and ValidateTest
        /// reads only the helper at index zero.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion


        #region Constructor
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_037()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
          }
        #endregion

        #region Methods

        public bool ExecuteTestcase()
        {
            bool blnreturn = false;

            // Start_Service is called before the selection check and Stop_Service after it, so the
            // service starts and stops even for an unselected test. In that case nothing is
            // captured and ValidateTest reports INCONCLUSIVE.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload starts with the byte 0x68, and UpdatePayload, called with that same
                // byte, supplies the rest.
                List<byte> Newpayload = new List<byte>() { 0x68 };
                Newpayload.AddRange(ObjComm.objhelper.UpdatePayload(0x68));
                ObjComm.StartTestCase_V_1_3(9, CoilType.MPP_HPP, SectionID.Negotiation_Phase, false, true, Newpayload, false, -1, true, 0, false, false, -1);
                // The user is prompted in this order: adjust the coil, then remove the MPP_HPP
                // coil. Both prompts come before the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.Adjust, CoilType.NA, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.MPP_HPP, true, true, false);
                // The wait is driven by the single status element from AddStatusMsgs and bounded
                // by FWConstants.Ten and the one-minute delay parameter. Whatever Getupdatedmsgs
                // then returns is wrapped as a TPS helper for the MPP_HPP coil.
                ObjComm.waitforvalidMsgs(FWConstants.Ten, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.TPS, CoilType.MPP_HPP));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return blnreturn;
        }

        public bool ValidateTest()
        {
            bool blnstatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated. Its subresults go into
                // testCase.TestResultObject, whose current TestResult is then passed back through
                // UpdateTestResult.
                blnstatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[FWConstants.zeroIndex]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means ExecuteTestcase did not run or the test was not selected, so
                // the outcome is INCONCLUSIVE with a setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return blnstatus;
        }

        /// <summary>
        /// Builds a Level One check for the packet and a Level Two check for its reply. Example:
        /// suppose the capture holds 0x68 packets A and B, and only B's preceding message is
        /// CFG_EP. Then B becomes Filteredmsg, and a NAK_Incorrect_CRC reply to B gives PASS while
        /// an ACK gives FAIL. Exceptions are logged with the test id and not rethrown, so
        /// subresults already added stay in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnreturn = false;
            try
            {
                QITestResult tcQimesssagecheck_0 = new QITestResult("TD_8_3_9 : Verify Proprietary/6 packet", FWConstants.LevelOne);
                QITestResult tcvalidatedresponse_0 = new QITestResult("TD_8_3_9 : Verify the Response of Proprietary/6 packet", FWConstants.LevelTwo);

                QIMsg Filteredmsg = null;
                // Candidates are scanned in capture order. The scan stops at the first one whose
                // message from GetPrevQImessage, looked up from the candidate's iMsgInd, is
                // CFG_EP, and a null lookup skips the candidate.
                var Matched = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Prop_0x68);
                foreach (var mtd in Matched)
                {
                    var Prev1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_EP, MsgCategory.TypeI, FWConstants.zeroIndex, mtd.iMsgInd);

                    if ((Prev1 != null) && (Prev1.msgType == MsgType.CFG_EP))
                    {
                        Filteredmsg = mtd; break;
                    }
                }
                if (Filteredmsg != null)
                {
                    tcQimesssagecheck_0.UpdateTestResult(TestResult.PASS);
                    // The description carries the packet's start time, formatted in milliseconds.
                    tcQimesssagecheck_0.UpdateTestDesc("Tester sent Proprietary/6 data packet at " + StaticHelpers.FormatTime(Filteredmsg.dStartTime, Units.MILLI), -1);

                    var Prev1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_EP, MsgCategory.TypeI, FWConstants.zeroIndex, Filteredmsg.iMsgInd);
                    if (Prev1.msgType == MsgType.CFG_EP)
                        tcQimesssagecheck_0.UpdateTestDesc("Proprietary/6 data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        tcQimesssagecheck_0.UpdateTestDesc("Proprietary/6 data packet is not sent next immediate to CFG/ep packet", -1);
                    // Ties the subresult to the packet's global index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tcQimesssagecheck_0, Filteredmsg.GlobalPktIndex, Filteredmsg.dStartTime, Filteredmsg.dStopTime);
                    // The packet check is added before the reply is looked up, so it comes first
                    // under qITest.
                    qITest.AddTest(tcQimesssagecheck_0, true);

                    if (Filteredmsg != null)
                    {
                        // The reply is found in the captured list relative to Filteredmsg, using
                        // the Prop_Format_Decoded decoding.
                        var queriedMsgresp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Filteredmsg, MsgDecodedEnum.Prop_Format_Decoded);
                        if (queriedMsgresp != null)
                        {
                            // Mapping: NAK_Incorrect_CRC is PASS; NAK_Invalid_Msg_Content,
                            // NAK_Invalid_Msg_Type or ACK is FAIL; any other reply type is
                            // INCONCLUSIVE. The reply type is then written into the description.
                            if (queriedMsgresp.msgType == MsgType.NAK_Incorrect_CRC)
                                tcvalidatedresponse_0.UpdateTestResult(TestResult.PASS);
                            else if ((queriedMsgresp.msgType == MsgType.NAK_Invalid_Msg_Content) || (queriedMsgresp.msgType == MsgType.NAK_Invalid_Msg_Type) || (queriedMsgresp.msgType == MsgType.ACK))
                                tcvalidatedresponse_0.UpdateTestResult(TestResult.FAIL);
                            else
                                tcvalidatedresponse_0.UpdateTestResult(TestResult.INCONCLUSIVE);
                            tcvalidatedresponse_0.UpdateTestDesc("Response for Proprietary/6 packet is " + queriedMsgresp.msgType, -1);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(tcvalidatedresponse_0, queriedMsgresp.GlobalPktIndex, queriedMsgresp.dStartTime, queriedMsgresp.dStopTime);
                        }
                        else
                        {
                            // With no reply, the response check is INCONCLUSIVE with a rerun hint
                            // but is still added below.
                            tcvalidatedresponse_0.UpdateTestResult(TestResult.INCONCLUSIVE);
                            tcvalidatedresponse_0.UpdateTestDesc("No response was generated for Proprietary/6 packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        tcvalidatedresponse_0.UpdateTestDesc("Tester unable to send Proprietary/6 packet ,Verify the setup and rerun", -1);
                        tcvalidatedresponse_0.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                    qITest.AddTest(tcvalidatedresponse_0, true);
                }
                else
                {
                    // With no qualifying packet, only the packet check is recorded, as
                    // INCONCLUSIVE, and no response check is added.
                    tcQimesssagecheck_0.UpdateTestDesc("Tester unable to send Proprietary/6 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    tcQimesssagecheck_0.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(tcQimesssagecheck_0, true);
                }
            }

            catch (Exception ex)
            {
                // The error goes to the debug logger, and the method returns its default value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnreturn;
        }

        #endregion

        /// <summary>
        /// Builds a Level One status list with one element, for the Prop_0x68 packet decoded as
        /// Prop_Format_Decoded. The element holds the texts for the received and not-yet-received
        /// cases, and the second text asks for a coil adjustment.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgCheck = new List<StatusMessageElement>();

            StatusMessageElement Prop68 = new StatusMessageElement(MsgType.Prop_0x68, false, FWConstants.LevelOne, MsgDecodedEnum.Prop_Format_Decoded, null);
            Prop68.strReceivedExpData = "Tester sent Proprietary 0x68 data packet.";
            Prop68.strNotreceivedExpData = "Tester yet to send Proprietary 0x68 data packet, please adjust the coil!";
            msgCheck.Add(Prop68);

            return new StatusMessage(msgCheck, FWConstants.LevelOne);
        }
    }
}
