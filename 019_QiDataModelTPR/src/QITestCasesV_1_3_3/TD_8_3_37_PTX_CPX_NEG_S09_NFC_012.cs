/*
 * Runs and grades a test of a transmitter that supports both NFC object protection and the
 * GRQ/XCAP packet. ExecuteTestcase asks the operator to confirm both and powers the transmitter.
 * It then blocks on an OK dialog until the coil and an NFC-A reference tag are placed on the BSUT,
 * removes the transmitter, waits for the packets AddStatusMsgs lists and stores the capture.
 * ValidateTest grades the first capture into up to seven chained subtests on the shared
 * TestResultObject. GRQ checks need at least ten EPT/ptxnfc packets, and the XCAP field checks
 * need an XCAP reply to GRQ/XCAP. ExecuteTestcase must run before ValidateTest, and testCase must
 * be set before either.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_37_PTX_CPX_NEG_S09_NFC_012 : iTestCase
    {
        /// <summary>
        /// Tester connection shared through GetTesterCommCfgObject. It starts and stops the
        /// service, drives operator steps, gathers messages and exposes objhelper for reply
        /// lookups.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the test id and the TestResultObject that both public methods write to. It is null
        /// until assigned and is dereferenced without a check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each capturing run of ExecuteTestcase appends one capture, but ValidateTest grades only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region iTestcase Variables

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

        #endregion

        #region Constructor
        /// <summary>
        /// The list starts empty so that ValidateTest's Count check works before any capture and
        /// leads to FAIL.
        /// </summary>
        public TD_8_3_37_PTX_CPX_NEG_S09_NFC_012()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Always returns false. Stop_Service follows either answer, but it is skipped if an
        /// earlier call throws, because there is no finally block.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString());

            var input = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/XCAP data packet ?", "", MessageBoxButtons.YesNo);

            if (input == System.Windows.Forms.DialogResult.Yes)
            {
                // Answering Yes on an unselected test captures nothing and leaves the result
                // unchanged. ValidateTest then sets FAIL unless the result is already NotSelected.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3((int)TestAction.User_Action, CoilType._FOD,
                                                SectionID.Section_9_3, true, true, null, false);

                    ObjComm.Pol_UserInteractions(TestAction.Power_TX, CoilType.e_Coil, true, true, false);
                    ObjComm.WaitFor(500);
                                        
                    // The run stops on this modal OK dialog until the operator places the coil and
                    // tag. The removal below therefore happens only after the operator confirms.
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-A Reference Tag centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                    
                    // Unlike the power step, removal is issued for the FOD coil type and with
                    // false as its first flag.
                    ObjComm.Pol_UserInteractions(TestAction.Remove_TX, CoilType._FOD, false, true, false);

                    //create user conditions
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs()); //FW-updates
                    // Whatever Getupdatedmsgs holds after the wait is stored, complete or not.
                    // Missing packets only surface later as failed subtests.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType._FOD));
                }
            }
            else
            {
                // NotSelected also stops ValidateTest from replacing the result with FAIL when no
                // capture exists.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/XCAP data packet");
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bRetVal;
        }

        /// <summary>
        /// Grades only the first capture. It returns the overload's value, which is always false,
        /// so the verdict must be read from TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs the object's current result through UpdateTestResult again once the
                // subtests are in place.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else if (!testObj.TestResultObject.TestResult.Equals(TestResult.NotSelected))
            {
                // An empty capture list means nothing was stored, for example Yes on an unselected
                // test. A NotSelected result from a No answer is kept.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return bRetVal;
        }

        /// <summary>
        /// Adds subtests to qITest in a chain and always returns false. Example: with 11 matching
        /// EPT packets, no GRQ/CAP, a GRQ/XCAP and an XCAP reply, the order added is ts1, ts2, ts4,
        /// ts5, ts6, ts7, then ts3. Exceptions are logged with the test id and swallowed, and any
        /// subtests already added are kept.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;

            try
            {
                #region Variable Declaration

                QITestResult ts1 = new QITestResult("TD_8_3_37 : Send sequence of 10 EPT/ptxnfc data packets before SIG data packet", 0);
                QITestResult ts2 = new QITestResult("TD_8_3_37 : Replace GRQ/CAP with GRQ/XCAP", 1);
                QITestResult ts3 = new QITestResult("TD_8_3_37 : Verify Response for GRQ/XCAP", 2);
                QITestResult ts4 = new QITestResult("TD_8_3_37 : Verify Reserved bits in XCAP", 3);
                QITestResult ts5 = new QITestResult("TD_8_3_37 : Verify TPS in XCAP", 4);
                QITestResult ts6 = new QITestResult("TD_8_3_37 : Verify TDE in XCAP", 5);
                QITestResult ts7 = new QITestResult("TD_8_3_37 : Verify TDS in XCAP", 6);

                // EPT/ptxnfc packets are the PTXNFC messages whose first element exists and equals
                // 14. This is the same filter finalEPTPhase uses.
                List<QIMsg> EPTs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_PTXNFC && x.iMsgElements[0] != null && x.iMsgElements[0].ParamValue == 14);

                #endregion

                #region Step 1

                // With zero matches, ts1 is not added here; the Step 2 else branch adds it as
                // FAIL.
                if (EPTs.Count > 0)
                {
                    // Example: 10 matches pass and 9 fail. The pass text uses the start time of
                    // the earliest match in capture order.
                    if (EPTs.Count >= 10)
                    {
                        ts1.UpdateTestResult(TestResult.PASS);
                        ts1.UpdateTestDesc(string.Format("Tester sent {0} EPT/ptxnfc packets before SS packet at ", EPTs.Count) + EPTs.First().dStartTime.FormatTime(Units.MILLI));
                        qITest.AddTest(ts1);
                    }
                    else
                    {
                        ts1.UpdateTestResult(TestResult.FAIL);
                        ts1.UpdateTestDesc("Tester failed to send 10 EPT/ptxnfc packets before SS packet");
                        qITest.AddTest(ts1);
                    }
                }
                #endregion

                #region Step 2
                // If ts1 did not pass, none of ts2 to ts7 is added.
                if (ts1.TestResult == TestResult.PASS)
                {
                    // A GRQ request whose first element is 49 fails ts2, since GRQ/CAP is expected
                    // to be replaced. Only when none exists is the request with 50 looked for.
                    var GRQ_CAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MSG_IDT_Req && x.iMsgElements[0].ParamValue == 49);
                    if (GRQ_CAP == null)
                    {
                        // Find picks the earliest match, so later GRQ/XCAP packets and their
                        // replies are not graded.
                        var GRQ_XCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MSG_IDT_Req && x.iMsgElements[0].ParamValue == 50);

                        if (GRQ_XCAP != null)
                        {
                            ts2.UpdateTestResult(TestResult.PASS);
                            ts2.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                            qITest.AddTest(ts2);

                            ts3.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + GRQ_XCAP.dStartTime.FormatTime(Units.MILLI));

                            // objhelper finds the packet that answers this request within the same
                            // capture. A non-null reply that is not XCAP is graded Error below,
                            // not FAIL.
                            var GRQ_XCAP_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQ_XCAP, MsgDecodedEnum.MSG_ALL);
                            if (GRQ_XCAP_Response != null)
                            {
                                if (GRQ_XCAP_Response.msgType == MsgType.Power_Transmitter_Extended_Capability)
                                {
                                    ts3.UpdateTestResult(TestResult.PASS);
                                    ts3.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + GRQ_XCAP_Response.dStartTime.FormatTime(Units.MILLI));

                                    //Validate the reserved bits are 0 here
                                    ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(ts4, GRQ_XCAP_Response, 0, MsgDecodedEnum.FwValues, ByteInd.Message_ID);
                                    qITest.AddTest(ts4);

                                    // The three VerifyXCAP calls differ only in which of the last
                                    // four arguments is not -1. For ts7 that argument is 1 here,
                                    // where TD_8_3_36 passes 0.
                                    ObjComm.objhelper.VerifyXCAP(ts5, GRQ_XCAP_Response, -1, 1, -1, -1);
                                    qITest.AddTest(ts5);

                                    ObjComm.objhelper.VerifyXCAP(ts6, GRQ_XCAP_Response, -1, -1, 1, -1);
                                    qITest.AddTest(ts6);

                                    ObjComm.objhelper.VerifyXCAP(ts7, GRQ_XCAP_Response, -1, -1, -1, 1);
                                    qITest.AddTest(ts7);
                                }
                                else
                                {
                                    // A non-XCAP reply gets Error, and ts4 to ts7 are never added.
                                    ts3.UpdateTestResult(TestResult.Error);
                                    ts3.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + GRQ_XCAP.dStartTime.FormatTime(Units.MILLI));
                                }

                                #region sendtoips
                                // Links ts3 to the reply packet whether it passed or got Error.
                                // The null-reply branch links it to the request packet instead.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ts3, GRQ_XCAP_Response.GlobalPktIndex, GRQ_XCAP_Response.dStartTime, GRQ_XCAP_Response.dStopTime);
                                #endregion

                                qITest.AddTest(ts3);
                            }
                            else
                            {
                                ts3.UpdateTestResult(TestResult.FAIL);
                                ts3.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + GRQ_XCAP.dStartTime.FormatTime(Units.MILLI));

                                #region sendtoips
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ts3, GRQ_XCAP.GlobalPktIndex, GRQ_XCAP.dStartTime, GRQ_XCAP.dStopTime);
                                #endregion

                                qITest.AddTest(ts3);
                            }

                        }
                        else
                        {
                            // With neither GRQ form present, ts3 is added as FAIL while ts2 is not
                            // added.
                            ts3.UpdateTestResult(TestResult.FAIL);
                            ts3.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                            qITest.AddTest(ts3);
                        }
                    }
                    else
                    {
                        ts2.UpdateTestResult(TestResult.FAIL);
                        // GRQ_CAP is known to be non-null here, so its time and packet index mark
                        // where the unwanted request appeared.
                        ts2.UpdateTestDesc("GRQ/CAP is observed at " + GRQ_CAP.dStartTime.FormatTime(Units.MILLI));

                        #region sendtoips
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ts2, GRQ_CAP.GlobalPktIndex, GRQ_CAP.dStartTime, GRQ_CAP.dStopTime);
                        #endregion

                        qITest.AddTest(ts2);
                    }
                }
                else
                {
                    ts1.UpdateTestDesc("Tester failed to send sequence of 10 EPT/ptxnfc packets");
                    ts1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(ts1);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Logging is the only handling. Subtests added before the exception remain, and no
                // overall FAIL is set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Message, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Lists the three packets waitforvalidMsgs waits for: EPT/ptxnfc, the GRQ request and the
        /// XCAP reply, numbered 1 to 3 with a total of 3. A new object is built on every call.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement strEle = new StatusMessageElement(MsgType.MSG_PTXNFC, false, 1, MsgDecodedEnum.MSG_ALL);
            strEle.strReceivedExpData = "Tester sent EPT/ptxnfc packet.";
            strEle.strNotreceivedExpData = "Tester yet to send EPT/ptxnfc packet!";

            statusMessageElements.Add(strEle);

            StatusMessageElement strEle1 = new StatusMessageElement(MsgType.MSG_IDT_Req, false, 2, MsgDecodedEnum.MSG_ALL);
            strEle1.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            strEle1.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";

            statusMessageElements.Add(strEle1);

            StatusMessageElement strEle2 = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 3, MsgDecodedEnum.MSG_ALL);
            strEle2.strReceivedExpData = "BSUT sent XCAP packet.";
            strEle2.strNotreceivedExpData = "BSUT yet to send XCAP packet!";

            statusMessageElements.Add(strEle2);

            return new StatusMessage(statusMessageElements, 3);
        }

        /// <summary>
        /// Returns the first phase, in list order, with at least 10 PTXNFC packets whose first
        /// element is 14. It returns null if none qualifies or the list is empty, and a null list
        /// throws in the foreach.
        /// </summary>
        public QIPhaseControl finalEPTPhase(List<QIPhaseControl> qIPhaseControls)
        {
            QIPhaseControl eptphase = null;
            foreach (var phase in qIPhaseControls)
            {
                if (phase.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_PTXNFC && x.iMsgElements[0] != null && x.iMsgElements[0].ParamValue == 14).Count >= 10)
                {
                    eptphase = phase;
                    break;
                }
            }
            return eptphase;
        }

        #endregion
    }
}
