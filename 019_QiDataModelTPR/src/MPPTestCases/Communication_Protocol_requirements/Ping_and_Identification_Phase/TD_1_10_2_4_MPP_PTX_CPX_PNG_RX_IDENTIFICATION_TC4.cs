/*
 * Runs and judges the MPP identification case that starts at 128 kHz. ExecuteTestcase makes the
 * same tester calls as the other identification cases, with test number 4, and stores the capture
 * as one QIvalidationhelper for ValidateTest. ValidateSubtest anchors on the 128 kHz power
 * transfer phase found with a ping; from it, it checks the negotiation phase before it, the time
 * from End Power Transfer to shutdown, and the identification and configuration phase found from
 * that anchor. Subtests are added to the passed result one at a time as each check is decided.
 * Without the 128 kHz phase, only subtest 1 is recorded, as Invalid.
 */
#region Import Directives

using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.StaticHelpers;

#endregion Import Directives

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    public class TD_1_10_2_4_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC4 : QiDataModelTPR.iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest; only its first entry is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region Public Properties

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Communication link  to share events and properties
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// FOD QI validation helper
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion Public Properties

        #region Private Functions

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_1_10_2_4_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC4()
        {
            // Each instance fetches its tester link here; the ObjComm setter can replace it before
            // execution.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes test steps
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retValue = false;

            //// Start stopwatchforiteration
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the case is not selected the helper list stays empty and ValidateTest marks the
            // case Invalid; Stop_Service below still runs.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Get Coil Type
                CoilType coilType = CoilType.TXCOILTESTPAD;

                // Test number 4; otherwise the arguments match TC3.
                ObjComm.startTestCase_MPP(4, coilType, MPP_TestCase_Phase.Idenfication, true, true, null, 0, 0,false,true);
                // Set the Power Off
                ObjComm.Pol_UserInteractions(TestAction.RemovePTL, CoilType.TPR_MP1, true, true, false);
                // Set the Coil On
                ObjComm.Pol_UserInteractions(TestAction.DisplayCoilMessage, coilType, true, true, false);

                // waitforvalidmsgs                
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));


                // Store the QT funtional message validation helper into final testResult list.This will be sent to verification part. 
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest0, coilType));
            }

            //// Stop Stopwatch service for iteration
            ObjComm.Stop_Service(testCase.TestId, null, false);

            // retValue is never changed; the verdict is written to the test result object instead.
            return retValue;
        }

        /// <summary>
        /// Validate the no failrue in msg operating packets
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retValue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated, against the test's own result
                // object.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the current TestResult back into UpdateTestResult once all subtests are
                // attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when no capture was stored, for example because the case was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return retValue;
        }

        /// <summary>
        /// Subtest0 for major version, minor Version and Extended packets
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QIPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retValue = false;
            try
            {
                // Sub test 1 for negotiation phase                 
                QiDataResultsModel.QITestResult _subtest1 = new QiDataResultsModel.QITestResult("TD_1_10_2_4 : Verify 128KHz Phase", 1);
                // Sub test 2 for EPT
                QiDataResultsModel.QITestResult _subtest2 = new QiDataResultsModel.QITestResult("TD_1_10_2_4 : Verify Tterminate", 4);
                // Sub test 3 for tReping
                QiDataResultsModel.QITestResult _subtest3 = new QiDataResultsModel.QITestResult("TD_1_10_2_4 : Verify Treping", 3);
                // Sub test 4 for idt
                QiDataResultsModel.QITestResult _subtest4 = new QiDataResultsModel.QITestResult("TD_1_10_2_4 : Verify Major, Minor versions and Ext field", 1);
                // Sub test 5 for xid
                QiDataResultsModel.QITestResult _subtest5 = new QiDataResultsModel.QITestResult("TD_1_10_2_4 : Verify XID selector, restricted and frequency change request bits", 2);
                // Sub test 6 for cfg
                QiDataResultsModel.QITestResult _subtest6 = new QiDataResultsModel.QITestResult("TD_1_10_2_4 : Verify MPP ACK FSK pattern", 4);

                // Find last Negotiation phase where the power transfer occurred without power loss.
                QIPhaseControl qIPhase_PT128KHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTX128KHz, 0, 0, MsgType.Ping, 0);
                // Every check below is keyed to this phase's index; when it is missing, subtest 1
                // is Invalid and no other subtest is added.
                if (qIPhase_PT128KHz != null)
                {
                    // Picks the last negotiation phase in list order whose index is below the 128
                    // kHz phase's index; with phases listed in ascending index order, that is the
                    // one just before it.
                    QIPhaseControl qIPhase_Negotiaion = QIPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Negotiation_phase && x.index < qIPhase_PT128KHz.index);
                    if (qIPhase_Negotiaion != null)
                    {
                        // Subtest 1 needs two specific requests in that negotiation phase: the
                        // last one selecting 128 kHz, and then the last repeat request matching
                        // the value 12; each missing request gives its own Invalid text.
                        QIMsg setrepsrq = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Negotiaion.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.FREQUENCY_SELECTED_128KHz);
                        if (setrepsrq != null)
                        {
                            QIMsg srq = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Negotiaion.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.REPEAT_REQUEST, 12);
                            if (srq != null)
                                _subtest1.UpdateTestResult(TestResult.Compliant);
                            else
                            {
                                _subtest1.UpdateTestResult(TestResult.Invalid);
                                _subtest1.UpdateTestDesc("128KHz Negotiation phase SRQ/rep packet was not found with expected value, verify setup and rerun", -1);
                            }
                            // The mapping spans from the first message of the negotiation phase to
                            // the stop time of the last message of the 128 kHz phase, and it is
                            // written whether subtest 1 came out Compliant or Invalid.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_subtest1, qIPhase_Negotiaion.qIMsgs.First().GlobalPktIndex, qIPhase_Negotiaion.qIMsgs.First().dStartTime, qIPhase_PT128KHz.qIMsgs.Last().dStopTime, "");
                        }
                        else
                        {
                            _subtest1.UpdateTestResult(TestResult.Invalid);
                            _subtest1.UpdateTestDesc("128KHz Negotiation phase SRQ/freqsel packet was not found, verify setup and rerun", -1);
                        }
                        testobj.AddTest(_subtest1, true);
                        // Both searches start from the 128 kHz phase index: one for an operating
                        // frequency phase holding End Power Transfer, one for a selection phase
                        // holding SD; both must be found for the timing check.
                        QIPhaseControl qIPhase_EPT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.OpFrequencyPhase, qIPhase_PT128KHz.index, 0, MsgType.End_Power_Transfer, 0);
                        QIPhaseControl qIPhase_SD = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Sldectionphase, qIPhase_PT128KHz.index, 0, MsgType.SD, 0);
                        if (qIPhase_SD != null && qIPhase_EPT != null)
                        {
                            // The ping is used only as a presence check; the timing itself is
                            // taken between the EPT and SD messages.
                            QIMsg ping = qIPhase_PT128KHz.qIMsgs.Find(x => x.msgType == MsgType.Ping);
                            QIMsg sd = qIPhase_SD.qIMsgs.Find(x => x.msgType == MsgType.SD);
                            QIMsg ept = qIPhase_EPT.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer);
                            if (ping != null)
                            {
                                double tRePing = ObjComm.obj_MPPhelper.VerifyTimingParams(ept, sd, MPP_TimingParam.tReping);
                                // The limit is 2.4 s ±20%, so 1.92 s to 2.88 s inclusive; for
                                // example 2.10 s is Compliant and 3.00 s is NonCompliant.
                                if (tRePing >= 1.92 && tRePing <= 2.88)
                                    _subtest3.UpdateTestResult(TestResult.Compliant);
                                else
                                    _subtest3.UpdateTestResult(TestResult.NonCompliant);
                                // Mapped at the SD packet, spanning from the EPT stop time to the
                                // SD start time, with the measured value in the text.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_subtest3, sd.GlobalPktIndex, ept.dStopTime, sd.dStartTime, "Treping is " + StaticHelpers.FormatTime(tRePing, Units.SECONDS) + ", Limit[2.4s ±20%]");
                                // Subtest 3 is added only on this path, while subtest 2 is added
                                // only on the two failure paths below, so a passing run reports
                                // subtest 3 and not subtest 2.
                                testobj.AddTest(_subtest3, true);
                            }
                            else
                            {
                                // Reached when no ping is found in the 128 kHz phase; that outcome
                                // is recorded in subtest 2.
                                _subtest2.UpdateTestDesc("128KHz EPT packet was not found, verify setup and rerun", -1);
                                _subtest2.UpdateTestResult(TestResult.Invalid);
                                testobj.AddTest(_subtest2, true);
                            }
                        }
                        else
                        {
                            // Reached when either the SD phase or the EPT phase is missing after
                            // the 128 kHz phase.
                            _subtest2.UpdateTestDesc("Shutdown was not observed, verify setup and rerun", -1);
                            _subtest2.UpdateTestResult(TestResult.Invalid);
                            testobj.AddTest(_subtest2, true);
                        }

                    }
                    else
                    {
                        // With no negotiation phase before the 128 kHz phase, subtest 1 is Invalid
                        // and neither timing subtest is recorded, but the identification checks
                        // below still run.
                        _subtest1.UpdateTestResult(TestResult.Invalid);
                        _subtest1.UpdateTestDesc("128KHz Negotiation phase was not found", -1);
                        testobj.AddTest(_subtest1, true);
                    }
                    // Unlike TC3, this search is given the 128 kHz phase index, and the XID lookup
                    // below asks for the 360 kHz variant; the failure text for a missing phase
                    // also names 360 kHz.
                    QIPhaseControl qIPhase_Identification = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase_PT128KHz.index);
                    if (qIPhase_Identification != null)
                    {
                        // Same ID packet rule as TC3: no matching packet makes subtest 4 Invalid
                        // rather than NonCompliant.
                        QIMsg idt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Identification.qIMsgs, MsgType.IDPACKET, MsgDecodedEnum.IDPRMRYVRSNMNRVRSNEXTKWN);
                        if (idt != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(_subtest4, idt);
                        else
                        {
                            _subtest4.UpdateTestResult(TestResult.Invalid);
                            _subtest4.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.", -1);
                        }
                        testobj.AddTest(_subtest4, true);
                        QIMsg xid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Identification.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_XID_PACKET_360KHz);
                        if (xid != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(_subtest5, xid, 0xFE);
                        else
                        {
                            _subtest5.UpdateTestResult(TestResult.Invalid);
                            _subtest5.UpdateTestDesc("XID packet was not found. Verify setup and rerun.", -1);
                        }
                        testobj.AddTest(_subtest5, true);
                        // Same reply rule as TC3: ACK is Compliant, any other reply NonCompliant,
                        // no reply Invalid.
                        QIMsg cfg = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Identification.qIMsgs, MsgType.Configuration, 0);
                        if (cfg != null)
                        {
                            if (cfg.msgType == MsgType.ACK)
                                _subtest6.UpdateTestResult(TestResult.Compliant);
                            else
                                _subtest6.UpdateTestResult(TestResult.NonCompliant);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_subtest6, cfg, string.Format("BSUT responded with {0} message at {1}.", cfg.msgType, StaticHelpers.FormatTime(cfg.dStartTime)));
                        }
                        else
                        {
                            _subtest6.UpdateTestResult(TestResult.Invalid);
                            _subtest6.UpdateTestDesc("Response message for configuration packet was not found. Verify setup and rerun.", -1);
                        }
                        testobj.AddTest(_subtest6, true);
                    }
                    else
                    {
                        _subtest4.UpdateTestResult(TestResult.Invalid);
                        // Without this phase, subtests 5 and 6 are not added at all.
                        _subtest4.UpdateTestDesc("Identification phase sequence was not found at 360kHz operating frequency. Verify setup and rerun.", -1);
                        testobj.AddTest(_subtest4, true);
                    }
                }
                else
                {
                    _subtest1.UpdateTestResult(TestResult.Invalid);
                    _subtest1.UpdateTestDesc("Power transfer phase sequence was not found at 128kHz operating frequency. Verify setup and rerun.", -1);
                    testobj.AddTest(_subtest1, true);
                }
            }
            catch (Exception err)
            {
                // Only logged; subtests added before the exception stay on testobj and the rest
                // are dropped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, testCase.TestId + " --> ValidateSubtest()" + err);
            }

            return retValue;
        }

        #endregion Private Functions
    }
}
