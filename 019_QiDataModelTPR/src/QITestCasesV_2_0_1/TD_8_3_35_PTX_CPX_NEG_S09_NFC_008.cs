/*
 * Runs one transmitter compliance case. It asks the operator whether the PTx supports NFC object
 * protection and the GRQ/XCAP packet, and if so drives the tester through coil placement and
 * captures the exchanged messages. ExecuteTestcase must run first, because it appends the captured
 * message set to qIvalidationhelpers; ValidateTest then reads only the first entry of that list.
 * Validation requires that no General_Request with first element 49 appears and that one with
 * first element 50 does, and that the transmitter answers it with an extended capability packet.
 * It then checks four fields of that packet and records each check as a sub-result. AddStatusMsgs
 * defines the two messages the capture waits for.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// One test case driven through the iTestCase members: ExecuteTestcase, then ValidateTest.
    /// </summary>
    public class TD_8_3_35_PTX_CPX_NEG_S09_NFC_008 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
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

        /// <summary>
        /// Shared tester connection, used both to run the capture and, through objhelper, to decode
        /// and verify packets during validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// The list starts empty so that ValidateTest's Count check is meaningful when execution
        /// captured nothing.
        /// </summary>
        public TD_8_3_35_PTX_CPX_NEG_S09_NFC_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is started before the operator prompt and stopped after both branches, so
        /// every path ends with Stop_Service. Returns bAppError, which is never changed, so the
        /// result is always false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bAppError = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            var DR = FWAppObj.FWHost.ShowMessage(
            "Does PTx supports NFC object protection and GRQ/xcap data packet ?",
            "",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Asterisk,
            MessageBoxDefaultButton.Button1,
            MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

            // Answering No marks the case NA and captures nothing; ValidateTest then leaves that
            // NA in place.
            if (DR == DialogResult.Yes)
            {
                // If the operator answers Yes but the case is not selected, nothing is captured
                // and the result is not touched here; ValidateTest will then record FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    #region Execution
                    // Sets up the run on the mid coil for section U29, then has the PTU removed
                    // before the operator places the coil and reference tags.
                    ObjComm.StartTestCase_V_1_3(1, CoilType.Coil_WPC_Mid_Coil, SectionID.U29, true, true);

                    ObjComm.Pol_UserInteractions(TestAction.RemovePTU, CoilType.Coil_None, true, true);
                    ObjComm.WaitFor(500);

                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-A & NFC-B Reference Tags centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                    // The PTU is placed only after the operator confirms the tags are positioned,
                    // so the capture starts from the placed state.
                    ObjComm.Pol_UserInteractions(TestAction.PlacePTU, CoilType.Coil_WPC_Mid_Coil, false, true);
                    // Blocks until the two status messages from AddStatusMsgs are seen or the
                    // two-minute delay from the timing parameters runs out.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Each run appends one helper; if execution is repeated, validation still uses
                    // only index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, CoilType.Coil_WPC_Mid_Coil));

                    #endregion
                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/xcap packet");
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bAppError;
        }

        /// <summary>
        /// With a capture, the detailed overload fills the case's result object, and its aggregated
        /// TestResult is then written back through UpdateTestResult. With no capture, FAIL is
        /// recorded unless the case was already NA. Always returns false, because the overload
        /// never sets its return value.
        /// </summary>
        public bool ValidateTest()
        {
            bool bAppRes = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bAppRes = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]
                    );
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testObj.TestResultObject.TestResult != TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bAppRes;
        }

        /// <summary>
        /// Builds six sub-results numbered 0 to 5, but adds to qITest only those on the path taken.
        /// Example: a clean run adds them in the order 0, 2, 3, 4, 5, 1, because the response check
        /// (1) is added after the XCAP field checks. Any exception is logged with the test id, and
        /// sub-results already added stay in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bAppRes = false;

            try
            {
                var GRQ_CAP = new QITestResult("TD_8_3_35 : Replace GRQ/CAP with GRQ/XCAP", 0);
                var Tester_GRQ_XCPS = new QITestResult("TD_8_3_35 : Verify Response for GRQ/XCAP", 1);
                var BSUT_XCPS_RESERVEDBITS = new QITestResult("TD_8_3_35 : Verify Reserved bits in XCAP", 2);
                var BSUT_XCPS_TPS = new QITestResult("TD_8_3_35 : Verify TPS in XCAP", 3);
                var BSUT_XCPS_TDE = new QITestResult("TD_8_3_35 : Verify TDE in XCAP", 4);
                var BSUT_XCPS_TDS = new QITestResult("TD_8_3_35 : Verify TDS in XCAP", 5);

                #region Verify GRQ/XCAP
                // List.Find returns the first General_Request whose first element equals 49, or
                // null; only its absence lets the rest of validation run.
                var GRQ_CAP_MSGS = qIvalidationhelper.qIMsgs.Find(Msg => Msg.msgType == MsgType.General_Request && Msg.iMsgElements[0].ParamValue == 49);
                if (null == GRQ_CAP_MSGS)
                {
                    GRQ_CAP.UpdateTestResult(TestResult.PASS);
                    GRQ_CAP.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(GRQ_CAP);

                    // Looks for the tester's request with first element 50, the one that should
                    // draw the extended capability reply.
                    var Tester_GRQ_XCPS_MSG = qIvalidationhelper.qIMsgs.Find(
                    Msg => Msg.msgType == MsgType.General_Request && Msg.iMsgElements[0].ParamValue == 50);

                    if (null != Tester_GRQ_XCPS_MSG)
                    {
                        Tester_GRQ_XCPS.UpdateTestDesc("Tester sent GRQ/XCAP packet at " +
                        StaticHelpers.FormatTime(Tester_GRQ_XCPS_MSG.dStartTime));

                        // Pairs the tester's request with the transmitter's reply from the same
                        // capture; a null result means no reply was found.
                        var BSUT_GRQ_XCPS_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Tester_GRQ_XCPS_MSG, MsgDecodedEnum.Generic_Duration);

                        if (BSUT_GRQ_XCPS_Response != null)
                        {
                            // A reply of any other type fails the response check, and none of the
                            // XCAP field checks are run.
                            if (BSUT_GRQ_XCPS_Response.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                Tester_GRQ_XCPS.UpdateTestResult(TestResult.PASS);
                                Tester_GRQ_XCPS.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " +
                             StaticHelpers.FormatTime(BSUT_GRQ_XCPS_Response.dStartTime));

                                #region Verify XCAP Packet

                                // The first byte of the timing response element is expected to be
                                // 0.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(BSUT_XCPS_RESERVEDBITS, BSUT_GRQ_XCPS_Response, 0,
                                                MsgDecodedEnum.XCAPpacket_TimingResponse, ByteInd.FirstByte);
                                qITest.AddTest(BSUT_XCPS_RESERVEDBITS);

                                // Each VerifyXCAP call passes one expected value and -1 in the
                                // other three positions; here TPS is expected to be 1.
                                ObjComm.objhelper.VerifyXCAP(BSUT_XCPS_TPS, BSUT_GRQ_XCPS_Response, -1, 1, -1, -1);
                                qITest.AddTest(BSUT_XCPS_TPS);

                                var NFC_Obj_Prot_Sup = ObjComm.objhelper.GetQIdecodedElement(BSUT_GRQ_XCPS_Response.iMsgElements, MsgDecodedEnum.XCAPpacket_TDE);

                                // If the decoded TDE element is missing, it is treated as 0.
                                // Example: TDE 1 leads to expected TDE 1 and TDS 2; anything else
                                // leads to expected 0 for both.
                                if ((NFC_Obj_Prot_Sup?.ParamValue ?? 0) == 1)
                                {
                                    ObjComm.objhelper.VerifyXCAP(BSUT_XCPS_TDE, BSUT_GRQ_XCPS_Response, -1, -1, 1, -1);
                                    qITest.AddTest(BSUT_XCPS_TDE);

                                    ObjComm.objhelper.VerifyXCAP(BSUT_XCPS_TDS, BSUT_GRQ_XCPS_Response, -1, -1, -1, 2);
                                    qITest.AddTest(BSUT_XCPS_TDS);
                                }
                                else
                                {
                                    ObjComm.objhelper.VerifyXCAP(BSUT_XCPS_TDE, BSUT_GRQ_XCPS_Response, -1, -1, 0, -1);
                                    qITest.AddTest(BSUT_XCPS_TDE);

                                    ObjComm.objhelper.VerifyXCAP(BSUT_XCPS_TDS, BSUT_GRQ_XCPS_Response, -1, -1, -1, 0);
                                    qITest.AddTest(BSUT_XCPS_TDS);
                                }
                                #endregion
                            }
                            else
                            {
                                Tester_GRQ_XCPS.UpdateTestResult(TestResult.FAIL);
                                Tester_GRQ_XCPS.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " +
                                StaticHelpers.FormatTime(Tester_GRQ_XCPS_MSG.dStartTime));
                            }
                            // Timing is mapped to the reply packet whether or not the reply had
                            // the right type, so a wrong-type failure points at the packet
                            // received.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Tester_GRQ_XCPS, BSUT_GRQ_XCPS_Response.GlobalPktIndex,
                                                  BSUT_GRQ_XCPS_Response.dStartTime, BSUT_GRQ_XCPS_Response.dStopTime);
                            qITest.AddTest(Tester_GRQ_XCPS);
                        }
                        else
                        {
                            Tester_GRQ_XCPS.UpdateTestResult(TestResult.FAIL);
                            Tester_GRQ_XCPS.UpdateTestDesc("No Response received for GRQ/XCAP packet at " +
                            StaticHelpers.FormatTime(Tester_GRQ_XCPS_MSG.dStartTime));
                            // With no reply, timing is mapped to the tester's own request packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Tester_GRQ_XCPS, Tester_GRQ_XCPS_MSG.GlobalPktIndex,
                                                  Tester_GRQ_XCPS_MSG.dStartTime, Tester_GRQ_XCPS_MSG.dStopTime);

                            qITest.AddTest(Tester_GRQ_XCPS);
                        }
                    }
                    else
                    {
                        // Without the tester's request there is no reply to check, so only this
                        // failure is recorded after the GRQ/CAP pass.
                        Tester_GRQ_XCPS.UpdateTestResult(TestResult.FAIL);
                        Tester_GRQ_XCPS.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(Tester_GRQ_XCPS);
                    }

                    #endregion

                }
                else
                {
                    // Finding the 49 request fails the case at its packet's timing and skips every
                    // later check.
                    GRQ_CAP.UpdateTestResult(TestResult.FAIL);
                    GRQ_CAP.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(GRQ_CAP_MSGS.dStartTime));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(GRQ_CAP, GRQ_CAP_MSGS.GlobalPktIndex,
                                                      GRQ_CAP_MSGS.dStartTime, GRQ_CAP_MSGS.dStopTime);
                    qITest.AddTest(GRQ_CAP);
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e); }
            return bAppRes;
        }

        /// <summary>
        /// Two expected messages, a General_Request and an extended capability packet. Their text
        /// appears as received or still-awaited while waitforvalidMsgs runs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMeg = new List<StatusMessageElement>();
            var TesterGRQ_XCAP = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.Generic_Duration);

            TesterGRQ_XCAP.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            TesterGRQ_XCAP.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            lststatusMeg.Add(TesterGRQ_XCAP);

            var BSUTXCPS = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.Generic_Duration);

            BSUTXCPS.strReceivedExpData = "BSUT sent XCAP packet.";
            BSUTXCPS.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            lststatusMeg.Add(BSUTXCPS);
            return new StatusMessage(lststatusMeg, 2);
        }
    }
}
