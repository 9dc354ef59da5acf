/*
 * Runs and judges the counterpart check for a BSUT without authentication support: the tester
 * still sends the ADC/auth alert packet, and the BSUT's reply is judged. ExecuteTestcase goes
 * ahead only when the operator answers No for an EPP5 profile. It then configures the tester with
 * the alert bytes, prompts coil removal and placement, waits for traffic and stores the capture as
 * a QIvalidationhelper. ValidateTest reads the first stored helper and adds numbered sub-results:
 * phase found, first alert sent, and for four packet groups the inserted sequence and the reply,
 * where SRQ_UEVENT or Goodbye pass. The helper list carries state from execution to validation, so
 * testCase must be set and ExecuteTestcase run first.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using AppFrameWork;
    using LordeLix;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Captured messages are kept on the instance, so ExecuteTestcase and ValidateTest must be
    /// called on the same object.
    /// </summary>
    internal class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003 : iTestCase
    {
        /// <summary>
        /// Shared tester connection from GetTesterCommCfgObject(false). Service start and stop,
        /// waits and all message lookups go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Holds the test id and result object. Both entry methods dereference it directly, so it
        /// must be set first.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Written only by ExecuteTestcase. An empty list tells ValidateTest that no capture was
        /// made.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// The helper list is created empty here so that ValidateTest's Count check works even
        /// without a capture.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket both the capture path and the skip path. The
        /// returned flag is left false, and results are reported through testCase.TestResultObject.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts as DialogResult.None, which stays in place for any profile other than
                // EPP5 and EPP55.
                DialogResult _resbutton = new DialogResult();
                // EPP5 asks the operator about authentication support. EPP55 is treated as
                // answering Yes.
                if (QIHelper._dutProfile == DutProfile.EPP5_Solutions_and_Accessories)
                    _resbutton = FWAppObj.FWHost.ShowMessage("Does BSUT supports Authentication?", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.YesNo,
                       MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                else if (QIHelper._dutProfile == DutProfile.EPP55_Direct_Connect_Foreign_Object_Detection)
                    _resbutton = DialogResult.Yes;

                // Only a No answer runs the capture. EPP55 (set to Yes) and any other profile
                // (still None) both record FAIL below.
                if (_resbutton == DialogResult.No)
                {
                    List<byte> decodebytes = new List<byte>();
                    // Gets the alert packet bytes for the enum entry and appends two further bytes
                    // before they are passed to the tester.
                    decodebytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ADC_Authentication_ALERT_packet_001, -1);
                    decodebytes.Add(16);
                    decodebytes.Add(32);

                    CoilType selectedcoiltype = CoilType.PTx_Planar_D2_1;
                    // Configures and starts the tester for the planar coil with these bytes. The
                    // coil prompts that follow rely on the tester being started.
                    ObjComm.StartTestCase_V_1_3(3, selectedcoiltype, SectionID.PRUTDataLogSec,
                        true, true, decodebytes, false, -1, true, 0, false, false, -1);
                    // Removal of the PRx_1 coil is prompted before placement of the configured
                    // coil.
                    ObjComm.Pol_UserInteractions(TestAction.CoilRemoval, CoilType.PRx_1, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, selectedcoiltype, true, true, false);
                    // Passes the two-minute timing parameter and the status entries from
                    // AddStatusMsgs, which cover Control_Error and the alert.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Stores the capture with Test_Prerequisites and the coil type. Only element 0
                    // is read during validation.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Test_Prerequisites, selectedcoiltype));
                }
                else
                {
                    // Nothing is added to the helper list here, so ValidateTest goes to its
                    // empty-list branch.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is not supported for EPP5 with Authentication support.");
                }
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetValue;
        }

        /// <summary>
        /// Validation of Test
        /// </summary>
        public bool ValidateTest()
        {
            // Delegates to the overload when a capture exists; otherwise it marks FAIL unless the
            // result is already PASS.
            bool bRetValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Uses the first helper only; each capture adds a single helper.
                bRetValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result that the overload left after adding sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Also reached after a declined run in ExecuteTestcase, which adds no helper, so
                // the capture description is applied on that path as well.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            return bRetValue;
        }

        /// <summary>
        /// Validation of Test
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Adds up to four kinds of numbered sub-results. A later stage runs only when the
            // earlier one succeeded, and the returned flag stays false.
            bool bRetValue = false;

            try
            {
                QITestResult _resPowtrans = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", ConstantsProvider.INT_ONE);
                QITestResult _resadcallertoalertdata = new QITestResult("TD_8_4_3 : Verify ADC/auth Packet", ConstantsProvider.INT_TWO);
                // Replaced per group inside the loop before any add, so these first instances for
                // sub-results 3 and 4 never reach qITest.
                QITestResult _resadcalert = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", ConstantsProvider.INT_THREE);
                QITestResult _resadcalertresp = new QITestResult("TD_8_4_3 : Verify Response of ADC/auth Packet", ConstantsProvider.INT_FOUR);

                // Checks that a PTx configuration phase contains the ADC/auth alert with
                // notification value 2. The phase object itself is re-fetched below.
                QIPhaseControl _phasectrl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Configuration_Phase, MsgType.ADC_Authentication_ALERT,
                        ConstantsProvider.INT_TWO, MsgDecodedEnum.ADC_AUTHENTICATION_NOTIFICATION_DATA_001, false);
                if (_phasectrl != null)
                {
                    // Swaps in the phase from GetMaxPhaseMsgs for the same phase and message type.
                    // Its qIMsgs feed every lookup that follows.
                    _phasectrl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.PTx_Configuration_Phase, MsgType.ADC_Authentication_ALERT);
                    _resPowtrans.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_resPowtrans, true);

                    // The first alert in the phase. If none is found, sub-result 2 fails and the
                    // group loop is skipped.
                    QIMsg _objlongpress_uevent_data = ObjComm.objhelper.GetExpectedPacketfromPhase(_phasectrl, MsgType.ADC_Authentication_ALERT, ConstantsProvider.INT_ONE);
                    if (_objlongpress_uevent_data != null)
                    {
                        _resadcallertoalertdata.UpdateTestResult(TestResult.PASS);
                        _resadcallertoalertdata.UpdateTestDesc("Tester sent ADC/auth packet at " + StaticHelpers.FormatTime(_objlongpress_uevent_data.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_resadcallertoalertdata, _objlongpress_uevent_data.GlobalPktIndex, _objlongpress_uevent_data.dStartTime, _objlongpress_uevent_data.dStopTime);
                        qITest.AddTest(_resadcallertoalertdata, true);

                        // Each group is expected as _191_12, Control_Error, ADC/auth alert, in
                        // that order.
                        List<MsgType> _msgtypelist = new List<MsgType>() { MsgType._191_12, MsgType.Control_Error, MsgType.ADC_Authentication_ALERT };
                        List<MsgType> unOrderedElements;

                        // Four groups, two sub-results each. For example, i = 2 produces titles
                        // built from nthDescription(3).
                        for (int i = 0; i < NumberConstants.FOUR; i++)
                        {
                            // Passes i to select the group, with unOrderedElements filled for the
                            // order test below.
                            List<QIMsg> sequencelist = ObjComm.objhelper.GetQImsgSequencefromList(_phasectrl.qIMsgs, _msgtypelist, out unOrderedElements, i, true);
                            _resadcalert = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(i + ConstantsProvider.INT_ONE) + " Inserted Packet sequence", ConstantsProvider.INT_THREE);
                            _resadcalertresp = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(i + ConstantsProvider.INT_ONE) + " ADC/auth Packet", ConstantsProvider.INT_FOUR);

                            // A missing list or a count other than three fails both of this
                            // group's sub-results.
                            if (sequencelist?.Count == _msgtypelist.Count)
                            {
                                // The first message should decode the insertion element to 0. A
                                // different value or a missing element fails the sequence
                                // sub-result, but the later checks in this group still run.
                                if (sequencelist[ConstantsProvider.INT_ZERO].msgType == MsgType._191_12)
                                {
                                    // A missing decode fails this sub-result, and the remaining
                                    // groups are still checked.
                                    QIMsgElement decode = ObjComm.objhelper.GetQIdecodedElement(sequencelist[ConstantsProvider.INT_ZERO].iMsgElements, MsgDecodedEnum.LONGPRESS_UEVENT_INSERTION_61_1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_resadcalert, sequencelist[ConstantsProvider.INT_ZERO].GlobalPktIndex, sequencelist[ConstantsProvider.INT_ZERO].dStartTime, sequencelist[ConstantsProvider.INT_ZERO].dStopTime);

                                    if (decode != null && decode.ParamValue == ConstantsProvider.INT_ZERO)
                                    {
                                        _resadcalert.UpdateTestResult(TestResult.PASS);
                                        _resadcalert.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(sequencelist.First().dStartTime));
                                    }
                                    else
                                    {
                                        _resadcalert.UpdateTestResult(TestResult.FAIL);
                                        _resadcalert.UpdateTestDesc("Tester sent RP/" + decode?.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(sequencelist.First().dStartTime));
                                    }
                                }
                                // The third message should be an alert with notification data 2,
                                // matching the value used in the phase lookup.
                                if (sequencelist[ConstantsProvider.INT_TWO].msgType == MsgType.ADC_Authentication_ALERT)
                                {
                                    QIMsgElement decode = ObjComm.objhelper.GetQIdecodedElement(sequencelist[ConstantsProvider.INT_TWO].iMsgElements, MsgDecodedEnum.ADC_AUTHENTICATION_NOTIFICATION_DATA_001);
                                    // Maps timing for the third message onto the sequence
                                    // sub-result. The pass branch below maps it again for the
                                    // first message.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_resadcalert, sequencelist[ConstantsProvider.INT_TWO].GlobalPktIndex, sequencelist[ConstantsProvider.INT_TWO].dStartTime, sequencelist[ConstantsProvider.INT_TWO].dStopTime);
                                    if (decode != null && decode.ParamValue == ConstantsProvider.INT_TWO)
                                    {
                                        _resadcalert.UpdateTestResult(TestResult.PASS);
                                        _resadcalert.UpdateTestDesc("Tester sent ADC/auth in the sequence, at " + StaticHelpers.FormatTime(sequencelist[ConstantsProvider.INT_TWO].dStartTime));
                                    }
                                    else
                                    {
                                        _resadcalert.UpdateTestResult(TestResult.FAIL);
                                        _resadcalert.UpdateTestDesc("Tester unable to send ADC/auth in the sequence, at " + StaticHelpers.FormatTime(sequencelist[ConstantsProvider.INT_TWO].dStartTime));

                                    }
                                }

                                // Zero or one out-of-order message leads to the pass branch, and
                                // two or more fail. For example, one stray message still reaches
                                // PASS here.
                                if (unOrderedElements.Count > ConstantsProvider.INT_ONE)
                                {
                                    _resadcalert.UpdateTestResult(TestResult.FAIL);
                                    _resadcalert.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/auth");
                                }
                                else
                                {
                                    _resadcalert.UpdateTestResult(TestResult.PASS);
                                    _resadcalert.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC/auth at " + StaticHelpers.FormatTime(sequencelist.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_resadcalert, sequencelist.First().GlobalPktIndex, sequencelist.First().dStartTime, sequencelist.First().dStopTime);
                                }

                                // Found by type, not position. With no alert in the group, the
                                // response sub-result is added without a result set here.
                                QIMsg alertdata = sequencelist.Find(x => x.msgType == MsgType.ADC_Authentication_ALERT);
                                if (alertdata != null)
                                {
                                    // Looks across the whole phase for the BSUT's answer to this
                                    // alert.
                                    QIMsg getresp = ObjComm.objhelper.GetQImessageResponse(_phasectrl.qIMsgs, alertdata, MsgDecodedEnum.NONE);
                                    if (getresp != null)
                                    {
                                        // SRQ_UEVENT or Goodbye passes, and any other reply gives
                                        // PassedWithObservation. The reply type appears in the
                                        // description either way.
                                        if (getresp.msgType == MsgType.SRQ_UEVENT || getresp.msgType == MsgType.Goodbye)
                                            _resadcalertresp.UpdateTestResult(TestResult.PASS);
                                        else
                                            _resadcalertresp.UpdateTestResult(TestResult.PassedWithObservation);

                                        _resadcalertresp.UpdateTestDesc("BSUT generated " + getresp.msgType + " response for ADC/auth packet at " + StaticHelpers.FormatTime(getresp.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(_resadcalertresp, getresp.GlobalPktIndex, getresp.dStartTime, getresp.dStopTime);
                                    }
                                    else
                                    {
                                        _resadcalertresp.UpdateTestResult(TestResult.FAIL);
                                        _resadcalertresp.UpdateTestDesc("No Response is observed for ADC/auth packet at " + StaticHelpers.FormatTime(alertdata.dStartTime));
                                    }
                                }
                            }
                            else
                            {
                                // Both sub-results fail for this group, and the description names
                                // the group by ordinal.
                                _resadcalert.UpdateTestResult(TestResult.FAIL);
                                _resadcalert.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/auth for " + StaticHelpers.nthDescription(i + ConstantsProvider.INT_ONE) + " time.");
                                _resadcalertresp.UpdateTestResult(TestResult.FAIL);
                            }

                            // Added on every pass, so eight sub-results are added whenever the
                            // loop is reached.
                            qITest.AddTest(_resadcalert, true);
                            qITest.AddTest(_resadcalertresp, true);
                        }
                    }
                    else
                    {
                        _resadcallertoalertdata.UpdateTestResult(TestResult.FAIL);
                        _resadcallertoalertdata.UpdateTestDesc("Tester unable to send ADC/auth data packet.");
                        qITest.AddTest(_resadcallertoalertdata, true);
                    }
                }
                else
                {
                    _resPowtrans.UpdateTestResult(TestResult.FAIL);
                    _resPowtrans.UpdateTestDesc("Tester unable to send ADC/auth data packet.");
                    // Without the phase, sub-result 1 is the only one added.
                    qITest.AddTest(_resPowtrans, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and qITest keeps whatever result and sub-results
                // it had when the throw happened.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Development, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bRetValue;
        }

        /// <summary>
        /// StatusMsg populate
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Two entries are passed to waitforvalidMsgs: Control_Error, with texts about the link
            // to the BSUT, then the alert with notification data 2, with texts about the alert
            // being sent. A new StatusMessage is returned on every call.
            StatusMessageElement _hpmsg = new StatusMessageElement(MsgType.Control_Error, false, ConstantsProvider.INT_ONE, MsgDecodedEnum.NONE);
            _hpmsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            _hpmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            StatusMessageElement _longpressmsg = new StatusMessageElement(MsgType.ADC_Authentication_ALERT, false, ConstantsProvider.INT_TWO, MsgDecodedEnum.ADC_AUTHENTICATION_NOTIFICATION_DATA_001, ConstantsProvider.INT_TWO);
            _longpressmsg.strReceivedExpData = "Tester sent ADC/auth data packet.";
            _longpressmsg.strNotreceivedExpData = "Tester yet to send ADC/auth, please adjust the coil!";

            List<StatusMessageElement> _listmsg = new List<StatusMessageElement>() { _hpmsg, _longpressmsg };
            return new StatusMessage(_listmsg, ConstantsProvider.INT_TWO);
        }
    }
}
