/*
 * Runs an interactive test case. It asks the operator whether the transmitter supports NFC object
 * protection and GRQ/XCAP, drives the tester through one capture on Coil1, and grades the captured
 * packets. ExecuteTestcase stores one QIvalidationhelper holding the captured messages.
 * ValidateTest hands the first stored helper to the two-argument overload, which adds subtest
 * results to the test's QITestResult. AddStatusMsgs tells the capture wait which three packets to
 * look for. testCase and ObjComm must be set, and ExecuteTestcase must run before ValidateTest;
 * otherwise the list is empty and the result becomes NORESPONSE unless it is already
 * NOTAPPLICABLE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_37_PTX_CPX_NEG_S09_NFC_012 : iTestCase
    {
        /// <summary>
        /// Tester communication object taken from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor; every tester command in this class goes through it via ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;

        /// <summary>
        /// Captures produced by ExecuteTestcase. ValidateTest reads only element 0; an empty list
        /// means nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_37_PTX_CPX_NEG_S09_NFC_012()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetStatus = false;
            // Start_Service is paired with Stop_Service at the end of the method, and both run
            // whether the operator answers Yes or No.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            DialogResult res =
              FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/XCAP data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
            if (res == DialogResult.Yes)
            {
                // When the test is not selected, nothing is captured and no result is written
                // here, so ValidateTest later finds an empty list.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The start call and the polling call at the next step both name Coil1, the
                    // same coil recorded with the capture below.
                    ObjComm.StartTestCase_V_1_3(2, CoilType.Coil1,SectionID.SECTIONq, true);
                    ObjComm.Pol_UserInteractions(TestAction.Enquire, CoilType.Coil0, true, true);
                    ObjComm.WaitFor(500);
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-A Reference Tag centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    ObjComm.Pol_UserInteractions(TestAction.Pol, CoilType.Coil1, false, true);
                    // Waits for the capture, passing 10, the one-minute delay setting, the current
                    // update count and the three expected packets from AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                    // Takes the messages gathered during the wait and wraps them with
                    // ComplianceSubtestEnum.NONE and Coil1 as the single entry that ValidateTest
                    // grades.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Coil1));
                }
            }
            else
            {
                // NOTAPPLICABLE is set here so that ValidateTest, which checks for this value,
                // does not overwrite it with NORESPONSE when the list is empty.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOTAPPLICABLE);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/XCAP data packet");
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bRetStatus;
        }

        public bool ValidateTest()
        {
            bool bRetStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded; ExecuteTestcase adds at most one per run.
                bRetStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Keeps a NOTAPPLICABLE verdict from the operator's No answer; any other state
                // with no capture becomes NORESPONSE.
                if (testObj.TestResultObject.TestResult != TestResult.NOTAPPLICABLE)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NORESPONSE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bRetStatus;
        }

        /// <summary>
        /// Grades a capture through a chain of gates: enough qualifying EPTs, then no GRQ with
        /// first element 49, then a GRQ with first element 50, then a response to it, then an XCAP
        /// response whose fields are checked. The first gate that fails adds one subtest and stops
        /// the chain. An exception is logged and swallowed, so subtests added before it remain on
        /// qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            try
            {
                // All seven subtests are created up front; only those the chain reaches are added
                // to qITest.
                QITestResult qIMsgTransmittedtest = new QITestResult("TD_8_3_37 : Send sequence of 10 EPT/ptxnfc data packets before SIG data packet", SubTestId.SStest1);
                QITestResult qIGrqCapTest = new QITestResult("TD_8_3_37 : Replace GRQ/CAP with GRQ/XCAP", SubTestId.SStest2);
                QITestResult qGRQXCAPTest = new QITestResult("TD_8_3_37 : Verify Response for GRQ/XCAP", SubTestId.SStest3);
                QITestResult qSRXCAPTest = new QITestResult("TD_8_3_37 : Verify Reserved bits in XCAP", SubTestId.SStest4);
                QITestResult qTPSTest = new QITestResult("TD_8_3_37 : Verify TPS in XCAP", SubTestId.SStest5);
                QITestResult qTDETest = new QITestResult("TD_8_3_37 : Verify TDE in XCAP", SubTestId.SStest6);
                QITestResult qTDSTest = new QITestResult("TD_8_3_37 : Verify TDS in XCAP", SubTestId.SStest7);

                // Only EPTs in the capture whose first element is 14 are counted.
                List<QIMsg> qIMsgslis = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer && x.iMsgElements[0] != null && x.iMsgElements[0].ParamValue == 14);
                if (qIMsgslis.Count > 0)
                {
                    // For example, 12 qualifying EPTs give PASS with the count 12 and the time of
                    // the first one, while 7 give NORESPONSE.
                    if (qIMsgslis.Count >= 10)
                    {
                        qIMsgTransmittedtest.UpdateTestResult(TestResult.PASS);
                        qIMsgTransmittedtest.UpdateTestDesc(string.Format("Tester sent {0} EPT/ptxnfc packets before SS packet at ", qIMsgslis.Count)
                            + StaticHelpers.FormatTime(qIMsgslis.First().dStartTime, Units.MILLI));
                        qITest.AddTest(qIMsgTransmittedtest);
                    }
                    else
                    {
                        qIMsgTransmittedtest.UpdateTestResult(TestResult.NORESPONSE);
                        qIMsgTransmittedtest.UpdateTestDesc("Tester failed to send 10 EPT/ptxnfc packets before SS packet");
                        qITest.AddTest(qIMsgTransmittedtest);
                    }
                }
                // Only a PASS from the EPT count unlocks the GRQ checks; any other state falls to
                // the final else branch.
                if (qIMsgTransmittedtest.TestResult == TestResult.PASS)
                {
                    // Find returns the first matching message or null. A match with first element
                    // 49 sends control to the failure branch further down.
                    QIMsg qIRxMsgGrqtest = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 49);

                    if (qIRxMsgGrqtest == null)
                    {
                        QIMsg qIRxcapGrqtest = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 50);
                        if (qIRxcapGrqtest != null)
                        {
                            qIGrqCapTest.UpdateTestResult(TestResult.PASS);
                            qIGrqCapTest.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                            qITest.AddTest(qIGrqCapTest);
                            qGRQXCAPTest.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(qIRxcapGrqtest.dStartTime, Units.MILLI));
                            // Looks up the message answering this GRQ, decoded as XCAP_CAP. A null
                            // return means no response was found.
                            QIMsg qIMsg1 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIRxcapGrqtest, MsgDecodedEnum.DECODED_XCAP_CAP);
                            if (qIMsg1 != null)
                            {

                                if (qIMsg1.msgType == MsgType.Power_Transmitter_Extended_Capability)
                                {
                                    qGRQXCAPTest.UpdateTestResult(TestResult.PASS);
                                    qGRQXCAPTest.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.MILLI));
                                    // Checks byte 0 of element 0 of the response for the
                                    // reserved-bits subtest.
                                    ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qSRXCAPTest, qIMsg1, 0, MsgDecodedEnum.DECODED_CAP, ByteInd.byt0);
                                    qITest.AddTest(qSRXCAPTest);
                                    // The three VerifyXCAP calls differ only in which trailing
                                    // argument holds 1, with -1 in the positions before it, one
                                    // call for each of TPS, TDE and TDS.
                                    ObjComm.objhelper.VerifyXCAP(qTPSTest, qIMsg1, -1, 1);
                                    qITest.AddTest(qTPSTest);
                                    ObjComm.objhelper.VerifyXCAP(qTDETest, qIMsg1, -1, -1, 1);
                                    qITest.AddTest(qTDETest);
                                    ObjComm.objhelper.VerifyXCAP(qTDSTest, qIMsg1, -1, -1, -1, 1);
                                    qITest.AddTest(qTDSTest);
                                }
                                else
                                {
                                    qGRQXCAPTest.UpdateTestResult(TestResult.FAIL);
                                    qGRQXCAPTest.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(qIRxcapGrqtest.dStartTime, Units.MILLI));
                                }
                                // Packet index and timing are tied to the response packet for both
                                // PASS and FAIL.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qGRQXCAPTest, qIMsg1.GlobalPktIndex, qIMsg1.dStartTime, qIMsg1.dStopTime);
                                qITest.AddTest(qGRQXCAPTest);
                            }
                            else
                            {
                                qGRQXCAPTest.UpdateTestResult(TestResult.NORESPONSE);
                                qGRQXCAPTest.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(qIRxcapGrqtest.dStartTime, Units.MILLI));
                                // With no response, index and timing are taken from the GRQ
                                // request instead.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qGRQXCAPTest, qIRxcapGrqtest.GlobalPktIndex, qIRxcapGrqtest.dStartTime, qIRxcapGrqtest.dStopTime);
                                qITest.AddTest(qGRQXCAPTest);
                            }
                        }
                        else
                        {
                            // Reached when no GRQ with first element 50 exists in the capture.
                            qGRQXCAPTest.UpdateTestResult(TestResult.NORESPONSE);
                            qGRQXCAPTest.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                            qITest.AddTest(qGRQXCAPTest);
                        }

                    }
                    else
                    {
                        qIGrqCapTest.UpdateTestResult(TestResult.NORESPONSE);
                        // Index and timing point at the GRQ with first element 49 that triggered
                        // this failure.
                        qIGrqCapTest.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(qIRxMsgGrqtest.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIGrqCapTest, qIRxMsgGrqtest.GlobalPktIndex, qIRxMsgGrqtest.dStartTime, qIRxMsgGrqtest.dStopTime);
                        qITest.AddTest(qIGrqCapTest);
                    }
                }
                else
                {
                    // Reached whenever the EPT subtest is not PASS, including when no qualifying
                    // EPT was captured.
                    qIMsgTransmittedtest.UpdateTestDesc("Tester failed to send sequence of 10 EPT/ptxnfc packets");
                    qIMsgTransmittedtest.UpdateTestResult(TestResult.NORESPONSE);
                    qITest.AddTest(qIMsgTransmittedtest);
                }

            }
            catch (Exception ex)
            {
                // Only the test id and the exception text are logged; the overall result is not
                // changed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                    testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Lists the packets the capture wait watches for, numbered 1 to 3 in the order EPT, GRQ,
        /// XCAP, each with a text for received and not yet received. The StatusMessage is built
        /// with the count 3, matching the three elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgelements = new List<StatusMessageElement>();
            StatusMessageElement msgele1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1);
            msgele1.strReceivedExpData = "Tester sent EPT/ptxnfc packet.";
            msgele1.strNotreceivedExpData = "Tester yet to send EPT/ptxnfc packet!";
            msgelements.Add(msgele1);
            StatusMessageElement msgele2 = new StatusMessageElement(MsgType.General_Request, false, 2);
            msgele2.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            msgele2.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            msgelements.Add(msgele2);
            StatusMessageElement msgele3 = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 3);
            msgele3.strReceivedExpData = "BSUT sent XCAP packet.";
            msgele3.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            msgelements.Add(msgele3);
            return new StatusMessage(msgelements, 3);
        }

        /// <summary>
        /// Returns the first phase whose messages contain at least 10 EPTs matching the same filter
        /// used in ValidateTest, or null when no phase qualifies or the list is empty.
        /// </summary>
        public QIPhaseControl finalEPTPhase(List<QIPhaseControl> qIPhaseControls)
        {
            QIPhaseControl qIPhaseControl = null;
            foreach (var item in qIPhaseControls)
            {
                if (item.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer && x.iMsgElements[0] != null && x.iMsgElements[0].ParamValue == 14).Count >= 10)
                {
                    qIPhaseControl = item;
                    break;
                }
            }
            return qIPhaseControl;
        }
    }
}
