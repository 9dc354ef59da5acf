/*
 * Runs and grades a test of a transmitter's NFC object protection from the packets the tester
 * captures. ExecuteTestcase asks the operator whether the transmitter supports NFC object
 * protection, then powers and removes the transmitter, waits for the packets that AddStatusMsgs
 * lists, and stores the capture as a QIvalidationhelper. ValidateTest reads the first stored
 * capture and adds up to seven subtest results to the shared TestResultObject. The subtests form a
 * chain: the GRQ checks run only when at least ten EPT/ptxnfc packets were seen, and the XCAP
 * field checks run only when the reply to GRQ/XCAP is an XCAP packet. ExecuteTestcase has to run
 * before ValidateTest, and testCase must be set before either one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_36_PTX_CPX_NEG_S09_NFC_011 : iTestCase
	{
        /// <summary>
        /// Tester connection taken from QI_TesterCommCfg.GetTesterCommCfgObject. It is used to
        /// start and stop the service, drive user interactions, collect messages and reach
        /// objhelper for packet lookups.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the test id and the TestResultObject that both public methods write to. It stays
        /// null until testCase is assigned, and both methods dereference it without a check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One entry is added for each capturing run of ExecuteTestcase. ValidateTest only reads
        /// element 0, so a capture appended by a second run on the same object is never validated.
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
        /// The list is created empty so ValidateTest can read Count before any capture exists and
        /// take its FAIL branch.
        /// </summary>
        public TD_8_3_36_PTX_CPX_NEG_S09_NFC_011()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Always returns false; the outcome is held in the stored capture and in TestResultObject.
        /// Stop_Service runs after either answer, but it is skipped if an earlier call throws,
        /// because there is no finally block.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // The service is keyed by the test id string, and Stop_Service below uses the same
            // key.
            ObjComm.Start_Service(testCase.TestId.ToString());

            var input = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection ?", "", MessageBoxButtons.YesNo);
            
            if (input == System.Windows.Forms.DialogResult.Yes)
            {
                // If the answer is Yes but m_IsSelected is false, nothing is captured and the
                // result is left as it was. ValidateTest then reports FAIL unless the result is
                // already NotSelected.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3((int)TestAction.User_Action, CoilType._FOD,
                                                SectionID.Section_9_3, true, true, null, false);
                    
                    ObjComm.Pol_UserInteractions(TestAction.Power_TX, CoilType.e_Coil,true,true,false);
                    // Pause between powering the transmitter and removing it, so the two
                    // interactions are not sent back to back.
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.Remove_TX, CoilType.e_Coil, true, true, false);

                    //create user conditions
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs()); //FW-updates
                    // Stores whatever Getupdatedmsgs returns after the wait, even if not all
                    // expected packets arrived. Missing packets show up later as failed subtests,
                    // not here.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType._FOD));
                }
            }
            else
            {
                // Setting NotSelected here also keeps ValidateTest from overwriting the result
                // with FAIL when no capture exists.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection");
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bRetVal;
        }

        /// <summary>
        /// Validates only the first capture. It returns the overload's value, which is always
        /// false, so callers must read TestResultObject for the verdict.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current result back through UpdateTestResult once the
                // overload has added all its subtests.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else if (!testObj.TestResultObject.TestResult.Equals(TestResult.NotSelected))
            {
                // Reached when no capture was stored, for example when Yes was answered but the
                // test was not selected. A NotSelected result from a No answer is left unchanged.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return bRetVal;
        }

        /// <summary>
        /// Appends subtest results to qITest in a fixed chain and always returns false. Example:
        /// with 12 matching EPT packets, no GRQ/CAP, one GRQ/XCAP and an XCAP reply, all seven
        /// subtests are added in the order ts1, ts2, ts4, ts5, ts6, ts7, ts3. Any exception is
        /// logged with the test id and swallowed, and the subtests added before it stay in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;

            try
            {
                #region Variable Declaration

                QITestResult ts1 = new QITestResult("TD_8_3_36 : Send sequence of 10 EPT/ptxnfc data packets before SIG data packet", 0);
                QITestResult ts2 = new QITestResult("TD_8_3_36 : Replace GRQ/CAP with GRQ/XCAP", 1);
                QITestResult ts3 = new QITestResult("TD_8_3_36 : Verify Response for GRQ/XCAP", 2);
                QITestResult ts4 = new QITestResult("TD_8_3_36 : Verify Reserved bits in XCAP", 3);
                QITestResult ts5 = new QITestResult("TD_8_3_36 : Verify TPS in XCAP", 4);
                QITestResult ts6 = new QITestResult("TD_8_3_36 : Verify TDE in XCAP", 5);
                QITestResult ts7 = new QITestResult("TD_8_3_36 : Verify TDS in XCAP", 6);

                // Counts the PTXNFC packets in the capture whose first element is 14, as
                // finalEPTPhase does.
                List<QIMsg> EPTs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_PTXNFC && x.iMsgElements[0] != null && x.iMsgElements[0].ParamValue == 14);

                #endregion

                #region Step 1

                // When no EPT packet matches, ts1 is not added here; the else branch of Step 2
                // adds it with FAIL.
                if (EPTs.Count > 0)
                {
                    // Example: 10 or 12 matches pass and 9 fail. The pass text uses the start time
                    // of the first match in capture order, because FindAll keeps list order.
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
                // Only a passing ts1 starts the GRQ checks; otherwise none of ts2 to ts7 is added.
                if (ts1.TestResult == TestResult.PASS)
                {
                    // Any GRQ request whose first element is 49 fails ts2, because the test
                    // expects GRQ/CAP to be replaced. The request with 50 is looked for only when
                    // no such packet exists.
                    var GRQ_CAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MSG_IDT_Req && x.iMsgElements[0].ParamValue == 49);
                    if (GRQ_CAP == null)
                    {
                       // Find returns the first match in capture order, so only the earliest
                       // GRQ/XCAP and its reply are graded.
                       var GRQ_XCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MSG_IDT_Req && x.iMsgElements[0].ParamValue == 50);

                       if (GRQ_XCAP != null)
                       {
                           ts2.UpdateTestResult(TestResult.PASS);
                           ts2.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                           qITest.AddTest(ts2);

                           ts3.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + GRQ_XCAP.dStartTime.FormatTime(Units.MILLI));

                           // objhelper pairs the request with its reply in the same capture. A
                           // non-null reply of another type is graded Error below, not FAIL.
                           var GRQ_XCAP_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQ_XCAP, MsgDecodedEnum.MSG_ALL);
                           if(GRQ_XCAP_Response!=null)
                           {
                               if (GRQ_XCAP_Response.msgType == MsgType.Power_Transmitter_Extended_Capability)
                               {
                                   ts3.UpdateTestResult(TestResult.PASS);
                                   ts3.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + GRQ_XCAP_Response.dStartTime.FormatTime(Units.MILLI));

                                   //Validate the reserved bits are 0 here
                                   ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(ts4, GRQ_XCAP_Response, 0, MsgDecodedEnum.FwValues,ByteInd.Message_ID);
                                   qITest.AddTest(ts4);

                                   // The ts5, ts6 and ts7 calls differ only in which of the last
                                   // four arguments is not -1. For ts7 that argument is 0 here,
                                   // while TD_8_3_37 passes 1.
                                   ObjComm.objhelper.VerifyXCAP(ts5, GRQ_XCAP_Response, -1, 1, -1, -1);
                                   qITest.AddTest(ts5);

                                   ObjComm.objhelper.VerifyXCAP(ts6, GRQ_XCAP_Response, -1, -1, 1, -1);
                                   qITest.AddTest(ts6);

                                   ObjComm.objhelper.VerifyXCAP(ts7, GRQ_XCAP_Response, -1, -1, -1, 0);
                                   qITest.AddTest(ts7);
                               }
                               else
                               {
                                   // A reply that is not XCAP gets Error, and ts4 to ts7 are never
                                   // added.
                                   ts3.UpdateTestResult(TestResult.Error);
                                   ts3.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + GRQ_XCAP.dStartTime.FormatTime(Units.MILLI));
                               }

                               #region sendtoips
                               // Ties ts3 to the reply packet's index and times, whether ts3
                               // passed or got Error. When no reply exists, the branch below ties
                               // ts3 to the request instead.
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
                           // Neither GRQ form was found, so ts3 is added with FAIL and ts2 is
                           // never added.
                           ts3.UpdateTestResult(TestResult.FAIL);
                           ts3.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                           qITest.AddTest(ts3);
                       }
                    }
                    else
                    {
                        ts2.UpdateTestResult(TestResult.FAIL);
                        // GRQ_CAP is non-null in this branch, so its time and packet index can
                        // mark where the unwanted request was seen.
                        ts2.UpdateTestDesc("GRQ/CAP is observed at "+GRQ_CAP.dStartTime.FormatTime(Units.MILLI));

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
                // Only logs the exception. qITest keeps the subtests added before it, and no
                // overall FAIL is set here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Message, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Builds the list of packets that waitforvalidMsgs waits for: EPT/ptxnfc, the GRQ request
        /// and the XCAP reply, numbered 1 to 3 with a total of 3. Each call returns a new object.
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
        /// Returns the first phase, in list order, that holds at least 10 PTXNFC packets whose
        /// first element is 14. It returns null when no phase qualifies or the list is empty, and a
        /// null list throws in the foreach.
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
