/*
 * Drives and grades an end-power test: the tester sends an EPT packet with the oc code, and the
 * BSUT is then checked for detaching and for delaying its next ping. ExecuteTestcase runs the
 * capture through ObjComm and stores the captured messages in qIvalidationhelpers. That list is
 * the only state ValidateTest reads, so ValidateTest must run after ExecuteTestcase; with nothing
 * captured it marks the whole test Invalid. Grading adds up to three sub-results: the EPT/oc
 * packet itself, a detach message at most 60 s before the CFG packet, and a T_nextping of at least
 * 1 s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /*  Testcase Section : Encapsulated power(EPP) Transmission
      Introduction  : validate power transmitter operates reliably in the EPPs after receiving End power Packet */
    internal class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_004 : iTestCase
    {
        /// <summary>
        /// Shared tester link, taken from GetTesterCommCfgObject(false) in the constructor; every
        /// start, stop, decode and message lookup below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets. ExecuteTestcase appends one per selected run, but ValidateTest
        /// grades only index 0, so a second run in the same instance is never graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        // Constructor
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, since both read TestId and
        /// TestResultObject from it without a null check.
        /// </summary>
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

        /// <summary>
        /// Setting this replaces the instance obtained in the constructor for every later call.
        /// </summary>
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

        public bool ExecuteTestcase()
        {
            bool bFunctionStatus = false;
            // The service is started here and stopped at the end whether or not the test is
            // selected; only the capture in between depends on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null,false, 223);
            // When the test is not selected nothing is appended, so a later ValidateTest finds an
            // empty list and reports Invalid.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // initialize the variables   
                List<byte> decodedparams = new List<byte>();

                // Gets the byte parameters for the EPT/oc case; they are handed on to
                // StartTestCase_V_1_3 below.
                decodedparams = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.V_1_3_2_ENUM_EPT_OC); // eptpkt_oc //517
                
                ObjComm.StartTestCase_V_1_3(44, AppFrameWork.CoilType.Small, AppFrameWork.SectionID.Section_4_5_14_1_1, false, true, decodedparams,false,-1, true, 5);

                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Power_On_P20_Reset, AppFrameWork.CoilType.Small);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Align_RX_with_TX_Center, AppFrameWork.CoilType.Small);
                // Waits on the expectation built by AddStatusMsgs, a single CHR element, passing
                // the current iFWmsupdateCount along.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Snapshots the messages gathered so far with no compliance subtest and the small
                // coil; this helper is what ValidateTest grades.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Small));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(),null,false);
            return bFunctionStatus;
        }

        //function validates the test according to test purpose
        public bool ValidateTest()
        {
            bool bFunctionStatus = false;
            //validate as whether testcase passed or failed 
            if (qIvalidationhelpers.Count > 0)
            {
                // Grades the first captured set into the test's own result object.
                bFunctionStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the parent's current TestResult back through UpdateTestResult once the
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase was never run or the test was not selected.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bFunctionStatus;
        }

        /*function validate the TC based on test purpose */
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bFunctionStatus = false;

            // The indices 1 to 3 fix the reporting order: packet check, then T_nextping, then
            // shutdown time.
            QITestResult verifyEPTpkt = new QITestResult("TD_8_4_44 : Verify EPT/oc packet", 1);
            QITestResult measure_NextPing = new QITestResult("TD_8_4_44 : Measure T_nextping", 2);
            QITestResult measure_detachTime = new QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
            // In Tuning or ReferenceTransmitter mode only the labels change to TD_8_4_45; the
            // checks and limits stay the same.
            if (LordeLix.QIHelper.QIAppmode == QIAppMode.Tuning || LordeLix.QIHelper.QIAppmode == QIAppMode.ReferenceTransmitter)
            {
                verifyEPTpkt = new QITestResult("TD_8_4_45 : Verify EPT/oc packet", 1);
                measure_NextPing = new QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                measure_detachTime = new QITestResult("TD_8_4_45 : Measure Shutdown time", 3);          
            }
            try
            {
                double NextPingPeriod = 0.0;
                // Finds the ItemizedEndPower phase that carries a CHR message; without it only an
                // Invalid packet sub-result is recorded.
                QIPhaseControl powerphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ItemizedEndPower, 0, 0, MsgType.CHR);
                if (powerphase != null)
                {
                    // Takes the last CHR message of that phase as the end power packet. If the
                    // phase holds none, Last throws, and the catch below logs it without adding a
                    // sub-result.
                    var endPowMsg = (powerphase.qIMsgs.FindAll(x => x.msgType == MsgType.CHR)).Last();
                    if (endPowMsg != null)
                    {
                        // Reads the decoded EPT element of that packet; its value must equal
                        // eptpkt.oc.
                        var ePTPofPkt = ObjComm.objhelper.GetQIdecodedElement(endPowMsg.iMsgElements, MsgDecodedEnum.EPT);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyEPTpkt, endPowMsg.GlobalPktIndex, endPowMsg.dStartTime, endPowMsg.dStartTime);
                        if (ePTPofPkt.ParamValue == (int)eptpkt.oc)
                        {
                            verifyEPTpkt.UpdateTestResult(TestResult.PASS);
                            verifyEPTpkt.UpdateTestDesc("Tester sent EPT/oc data packet at " + StaticHelpers.FormatTime(endPowMsg.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            // A wrong code is reported as Invalid, a tester-side problem, rather
                            // than as a BSUT FAIL.
                            verifyEPTpkt.UpdateTestResult(TestResult.Invalid);
                            verifyEPTpkt.UpdateTestDesc("Tester unable to send EPT/oc data packet");
                        }
                        qITest.AddTest(verifyEPTpkt);
                        // Looks for a PowerSavingClassification phase with a QUERY message,
                        // passing the end power phase's index as the reference point.
                        QIPhaseControl _phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerSavingClassification, powerphase.index, 0, MsgType.QUERY);
                        if (_phase != null)
                        {
                            // Find returns null when the phase has no CFG packet; no detach
                            // message is then searched for and the detach check is not passed.
                            var cfg_pkt_found = _phase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Configuration);
                                                                                                            // as the ept Timer have expired to 0 at last, so entered into power class phase to negotiate
                                                                                                            // TX checks the configuration request packet with as045,as050 or as055, as it doesn't find, devoie doesn't shut down as well.
                            var prev_detach_msg = cfg_pkt_found == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.DET, MsgCategory.Defaults, 0, cfg_pkt_found.iMsgInd);
                            // The detach timing link is recorded only when a detach message was
                            // found.
                            if (prev_detach_msg != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(measure_detachTime, prev_detach_msg.GlobalPktIndex, cfg_pkt_found.dStartTime, prev_detach_msg.dStartTime);
                            // If no detach message was found the delay is null, and the check
                            // below reports the detach as not seen.
                            var cfg_detach_delay = cfg_pkt_found?.dStartTime - prev_detach_msg?.dStartTime;
                            // The bound is inclusive: 60.0 s passes and 60.1 s is Invalid. A null
                            // delay is also Invalid.
                            if (cfg_detach_delay == null || cfg_detach_delay > 60)
                            {
                                measure_detachTime.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                measure_detachTime.UpdateTestResult(TestResult.Invalid);
                            }
                            else
                            {
                                measure_detachTime.UpdateTestResult(TestResult.PASS);
                                measure_detachTime.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            qITest.AddTest(measure_detachTime);
                        }
                        else
                        {
                            // With no classification phase, the shutdown check is a BSUT FAIL, and
                            // the T_nextping check below also ends in FAIL.
                            measure_detachTime.UpdateTestResult(TestResult.FAIL);
                            measure_detachTime.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(measure_detachTime);
                        }

                        // The next ping is searched for only when the classification phase exists.
                        // The search starts at the stop time of that phase's first message, on
                        // CH1, with the helper arguments 0.07 and 4.0.
                        QIMsg NextPing = _phase != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, _phase.qIMsgs.First().dStopTime, MeasurementChannels.CH1, 0.07, 4.0) : null;
                        if (NextPing != null)
                        {
                            // Measured from the end of the EPT packet to the start of the ping.
                            // For example, a stop at 12.3 s and a ping at 13.8 s give 1.5 s, which
                            // passes the 1 s limit.
                            NextPingPeriod = NextPing.dStartTime - endPowMsg.dStopTime;
                            if (NextPingPeriod >= 1) { measure_NextPing.UpdateTestResult(TestResult.PASS); }
                            else { measure_NextPing.UpdateTestResult(TestResult.FAIL); }
                            measure_NextPing.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(NextPingPeriod, Units.SECONDS) + ", Limit : >=1s");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(measure_NextPing, NextPing.GlobalPktIndex, NextPing.dStartTime, NextPing.dStartTime);
                        }
                        else
                        {
                            if (_phase != null)
                            {
                                double Tnextping = -1;
                                // With no valid ping found, the end point falls back to the final
                                // RTDataStore_Rect timestamp divided by 1.0E08.
                                double lastmsgtime = (double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last()).TimeStamp / 1.0E08;
                                var VoltageAssersion = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.ACTUAL_VOLT_ACCEPTED);

                                if (VoltageAssersion != null)
                                {
                                    // This reduces to the assertion start minus the EPT stop. For
                                    // example, an assertion at 5.0 s and an EPT stop at 3.5 s give
                                    // 1.5 s, which passes.
                                    Tnextping = lastmsgtime - (lastmsgtime - VoltageAssersion.dStartTime) - endPowMsg.dStopTime;
                                }
                                else
                                {
                                    // Without an ACTUAL_VOLT_ACCEPTED assertion, the whole rest of
                                    // the capture after the EPT packet counts as T_nextping.
                                    Tnextping = lastmsgtime - endPowMsg.dStopTime;
                                }
                                if (Tnextping >= 1.0)
                                {
                                    measure_NextPing.UpdateTestResult(TestResult.PASS);
                                    measure_NextPing.UpdateTestDesc("T_nextping is > 1sec");
                                }
                                else
                                {
                                    // A short fallback measurement is reported as Invalid, not
                                    // FAIL.
                                    measure_NextPing.UpdateTestResult(TestResult.Invalid);
                                    measure_NextPing.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                                // Ties this sub-result to the EPT packet's times, because there is
                                // no ping message to point at.
                                ModuleHelperTPR.Map_TestResult_Timing(measure_NextPing, endPowMsg.dStopTime, endPowMsg.dStartTime);
                            }
                            else
                            {
                                measure_NextPing.UpdateTestResult(TestResult.FAIL);
                                measure_NextPing.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }

                        // Added on every path that reaches here, after the packet and shutdown
                        // sub-results.
                        qITest.AddTest(measure_NextPing);
                    }
                    else
                    {
                        verifyEPTpkt.UpdateTestResult(TestResult.Invalid);
                        verifyEPTpkt.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(verifyEPTpkt);
                    }

                }
                else
                {
                    // No end power phase at all: only the packet sub-result is recorded, as
                    // Invalid, and the detach and ping checks are skipped.
                    verifyEPTpkt.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    verifyEPTpkt.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(verifyEPTpkt);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with the test id; sub-results already added stay in
                // qITest, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + e);
            }
            return bFunctionStatus;
        }

        #region Status_Message
        /// <summary>
        /// Builds the expectation waited on during capture: one CHR element for
        /// ChargeCtrlErrorPktCode, with the texts for when the packet is or is not received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            StatusMessageElement statusMsg1 = new StatusMessageElement(MsgType.CHR, false, 1, MsgDecodedEnum.ChargeCtrlErrorPktCode);
            statusMsg1.strReceivedExpData = "Tester sent EPT/oc data packet.";
            statusMsg1.strNotreceivedExpData = "Tester yet to send EPT/oc data packet, please adjust the coil!";
            statusMsgs.Add(statusMsg1);
            return new StatusMessage(statusMsgs, 1);
        }
        #endregion
    }
}
