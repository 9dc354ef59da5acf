/*
 * Runs a section 9 bicoil test gated by an operator yes/no prompt, then grades the captured
 * traffic. ExecuteTestcase brackets the run with Start_Service and Stop_Service. On "Yes" for a
 * selected case it drives the tester, waits for the messages listed by AddStatusMsgs, and stores
 * one QIvalidationhelper with the captured messages. ValidateTest then checks that helper's
 * messages and adds up to six sub-results to the case's result object. On "No" the case is set to
 * NA, and ValidateTest leaves that result unchanged.
 */
using System.Collections.Generic;
using AppFrameWork;


using System;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_32_PTX_CPX_NEG_S09_NFC_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;


        private TestCaseDetails testObj = null;

        /// <summary>
        /// Filled only by ExecuteTestcase; ValidateTest reads only its first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }

        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {
                m_ObjComm = value;

            }

        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_32_PTX_CPX_NEG_S09_NFC_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            // Starting empty lets ValidateTest see Count 0 when no capture happened, for example
            // after a "No" answer or an unselected case.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool iReturn = false;

            // Opens the service under the test id; the matching Stop_Service below is reached on
            // both branches of the prompt.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // The operator's answer alone decides whether the device is exercised or the case is
            // marked NA.
            DialogResult dialogres = FWAppObj.FWHost.ShowMessage("Does PTx does not support NFC object protection and supports GRQ/xcap packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

            if (dialogres == DialogResult.Yes)
            {
                // An unselected case captures nothing and keeps its result, so ValidateTest later
                // marks it INCOMPLETE.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the tester for SEC9 with a bicoil; the remaining arguments are passed
                    // through as literals.
                    ObjComm.StartTestCase_V_1_3(1, CoilType.Bicoil, SectionID.SEC9, true, true, null, false, -1, true, 0, false, false, -1);

                    // Starts the task on the Tx coil, pauses 500, then stops it on the bicoil, in
                    // that order, before messages are awaited.
                    ObjComm.Pol_UserInteractions(TestAction.STARTTASK, CoilType.Tx);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.STOPTASK, CoilType.Bicoil);

                    // Waits for the expected messages from AddStatusMsgs, using the two-minute
                    // delay parameter as the time bound.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Snapshots the captured messages into the single helper that ValidateTest
                    // grades as NoCompCase_NIC on the bicoil.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoCompCase_NIC, CoilType.Bicoil));
                }
            }
            else
            {
                // Setting NA here is what the parameterless ValidateTest checks so it does not
                // overwrite the result with INCOMPLETE.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);

                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's don't supports NFC object protection and supports GRQ/xcap packet", -1);


            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return iReturn;

        }

        public bool ValidateTest()
        {
            bool iReturn = false;

            // With a capture, only the first helper is graded; its sub-tests are added to the
            // case's result object.
            if (qIvalidationhelpers.Count > 0)
            {
                iReturn = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the case's current TestResult after the sub-tests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // No capture and not NA means the run did not finish, so INCOMPLETE is recorded
                // with a rerun hint.
                if (testObj.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);

                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }

            return iReturn;
        }

        /// <summary>
        /// Builds six sub-results numbered 0 to 5 and adds only those the message path reaches.
        /// Example: if a 0x31 message is found, only sub-result 0 is added, as INCOMPLETE. If the
        /// tester's 0x32 message has an XCAP catalog response, all six are added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool iReturn = false;

            try
            {
                QITestResult oriTest_GRQ = new QITestResult("TD_8_3_32 : Replace GRQ/CAP with GRQ/XCAP", 0);
                QITestResult oChkRes_res = new QITestResult("TD_8_3_32 : Verify Response for GRQ/XCAP", 1);
                QITestResult oChkRes_byte0 = new QITestResult("TD_8_3_32 : Verify Reserved bits in XCAP", 2);
                QITestResult oChkRes_TPS = new QITestResult("TD_8_3_32 : Verify TPS in XCAP", 3);
                QITestResult oChkRes_TDE = new QITestResult("TD_8_3_32 : Verify TDE in XCAP", 4);
                QITestResult oChkRes_TDS = new QITestResult("TD_8_3_32 : Verify TDS in XCAP", 5);

                // List.Find returns the first match or null; here a null result counts as success.
                QIMsg bsutQImsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ProprietaryMsg_ReverseDir && x.iMsgElements[0].ParamValue == 0x31);

                if (bsutQImsg == null)
                {
                    oriTest_GRQ.UpdateTestResult(TestResult.PASS);
                    oriTest_GRQ.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP", -1);
                    qITest.AddTest(oriTest_GRQ, true);

                    // Looks for the tester's outgoing message; its time anchors every later
                    // description.
                    QIMsg testerQIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ProprietaryMsg_ReverseDir && x.iMsgElements[0].ParamValue == 0x32);

                    if (testerQIMsg != null)
                    {
                        oChkRes_res.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(testerQIMsg.dStartTime), -1);

                        // Asks the helper for the device's reply to that tester message, expecting
                        // an XCAP catalog; a null return means no reply.
                        QIMsg bsutXCAP = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, testerQIMsg, MsgDecodedEnum.SysInfo_XcAP_Catalog);

                        if (bsutXCAP != null)
                        {
                            // Only a reply of the XCAP catalog type has its reserved byte and
                            // fields checked; any other type fails without those checks.
                            if (bsutXCAP.msgType == MsgType.SysInfo_XcAP_Catalog)
                            {
                                oChkRes_res.UpdateTestResult(TestResult.PASS);

                                oChkRes_res.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(bsutXCAP.dStartTime), -1);


                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(oChkRes_byte0, bsutXCAP, 0, MsgDecodedEnum.Reserved, ByteInd.B0);
                                qITest.AddTest(oChkRes_byte0, true);

                                // The three VerifyXCAP calls each pass 0 in a different one of the
                                // last three positions and -1 in the others, for TPS, TDE and TDS
                                // in that order.
                                ObjComm.objhelper.VerifyXCAP(oChkRes_TPS, bsutXCAP, -1, 0, -1, -1);
                                qITest.AddTest(oChkRes_TPS, true);

                                ObjComm.objhelper.VerifyXCAP(oChkRes_TDE, bsutXCAP, -1, -1, 0, -1);
                                qITest.AddTest(oChkRes_TDE, true);

                                ObjComm.objhelper.VerifyXCAP(oChkRes_TDS, bsutXCAP, -1, -1, -1, 0);
                                qITest.AddTest(oChkRes_TDS, true);

                            }
                            else
                            {
                                oChkRes_res.UpdateTestResult(TestResult.FAIL);

                                oChkRes_res.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(testerQIMsg.dStartTime), -1);


                            }

                            // Runs for both the PASS and FAIL outcomes, tying the response
                            // sub-result to the reply packet's index and times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(oChkRes_res, bsutXCAP.GlobalPktIndex, bsutXCAP.dStartTime, bsutXCAP.dStopTime);


                            qITest.AddTest(oChkRes_res, true);
                        }
                        else
                        {
                            // With no reply, timing is tied to the tester's own packet instead.
                            oChkRes_res.UpdateTestResult(TestResult.INCOMPLETE);
                            oChkRes_res.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(testerQIMsg.dStartTime), -1);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(oChkRes_res, testerQIMsg.GlobalPktIndex, testerQIMsg.dStartTime, testerQIMsg.dStopTime);


                            qITest.AddTest(oChkRes_res, true);
                        }

                    }
                    else
                    {
                        // Without the tester's message there is nothing to answer, so the result
                        // is INCOMPLETE rather than FAIL.
                        oChkRes_res.UpdateTestResult(TestResult.INCOMPLETE);
                        oChkRes_res.UpdateTestDesc("Tester failed to send GRQ/XCAP packet", -1);
                        qITest.AddTest(oChkRes_res, true);
                    }

                }
                else
                {

                    // A 0x31 message stops all further checks; only sub-result 0 is reported.
                    oriTest_GRQ.UpdateTestResult(TestResult.INCOMPLETE);
                    oriTest_GRQ.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(bsutQImsg.dStartTime), -1);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(oriTest_GRQ, bsutQImsg.GlobalPktIndex, bsutQImsg.dStartTime, bsutQImsg.dStopTime);
                    qITest.AddTest(oriTest_GRQ, true);

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and not rethrown. Sub-results added
                // before the exception stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);

            }

            return iReturn;
        }

        /// <summary>
        /// Status msgs while test is in progress
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Lists two expected messages in order: the tester's reverse-direction proprietary
            // packet as item 1 and the device's XCAP catalog as item 2. Each has text for the
            // received and not-yet-received states.
            List<StatusMessageElement> lstExpMsg = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.ProprietaryMsg_ReverseDir, false, 1, MsgDecodedEnum.SysInfo_XcAP_Catalog);
            statusMessageElement1.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            lstExpMsg.Add(statusMessageElement1);

            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.SysInfo_XcAP_Catalog, false, 2, MsgDecodedEnum.SysInfo_XcAP_Catalog);
            statusMessageElement2.strReceivedExpData = "BSUT sent XCAP packet.";
            statusMessageElement2.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            lstExpMsg.Add(statusMessageElement2);

            // Passes 2 along with the list of two elements.
            return new StatusMessage(lstExpMsg, 2);
        }


    }

}
