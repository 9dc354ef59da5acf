/*
 * Drives and grades an end-power test: the tester sends an EPT packet with the bf code, and the
 * BSUT is then checked for detaching and for holding off its next ping for at least 600 s.
 * ExecuteTestcase runs the capture through ObjComm and stores the captured messages in
 * qIvalidationhelpers. That list is the only state ValidateTest reads, so ValidateTest must follow
 * ExecuteTestcase; an empty list makes the whole test Invalid. Up to three sub-results are added:
 * the EPT/bf packet, a detach message at most 60 s before the CFG packet, and T_nextping against
 * the 600 s limit.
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
    internal class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_005 : iTestCase
    {
        /// <summary>
        /// Shared tester link from GetTesterCommCfgObject(false); all service control, decoding and
        /// message lookups use it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets. Each selected run appends one, but only index 0 is ever graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        // Constructor
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Must be set before either main method runs, since both dereference TestId and
        /// TestResultObject.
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
        /// Assigning this replaces the constructor's instance for all later calls.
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
            // Start and stop run even for an unselected test; only the capture between them
            // depends on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null,false, 223);
            // Skipping the capture leaves the list empty, which ValidateTest reports as Invalid.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // initialize the variables   
                List<byte> decodedparams = new List<byte>();

                // Gets the byte parameters for the EPT/bf case, which are then passed to
                // StartTestCase_V_1_3.
                decodedparams = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.V_1_3_2_ENUM_EPT_BF); // eptpkt_bf //518
                
                ObjComm.StartTestCase_V_1_3(44, AppFrameWork.CoilType.Small, AppFrameWork.SectionID.Section_4_5_14_1_1, false, true, decodedparams,false,-1, true, 630);

                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Power_On_P20_Reset, AppFrameWork.CoilType.Small);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Align_RX_with_TX_Center, AppFrameWork.CoilType.Small);
                // Waits on the single CHR expectation from AddStatusMsgs, passing the current
                // iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, 660, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Snapshots the captured messages for the small coil with no compliance subtest;
                // ValidateTest grades this snapshot.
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
                // Only the first captured set is graded, into the test's own result object.
                bFunctionStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the parent's current TestResult back through UpdateTestResult after the
                // sub-results are in.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when nothing was captured, either because ExecuteTestcase never ran or
                // because the test was unselected.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bFunctionStatus;
        }

        /*function validate the TC based on test purpose */
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bFunctionStatus = false;

            // The indices 1 to 3 set the order: packet check, then T_nextping, then shutdown time.
            QITestResult verifyEPTpkt = new QITestResult("TD_8_4_44 : Verify EPT/bf packet", 1);
            QITestResult measure_NextPing = new QITestResult("TD_8_4_44 : Measure T_nextping", 2);
            QITestResult measure_detachTime = new QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
            // Tuning and ReferenceTransmitter modes relabel the sub-results as TD_8_4_45 without
            // changing any check.
            if (LordeLix.QIHelper.QIAppmode == QIAppMode.Tuning || LordeLix.QIHelper.QIAppmode == QIAppMode.ReferenceTransmitter)
            {
                verifyEPTpkt = new QITestResult("TD_8_4_45 : Verify EPT/bf packet", 1);
                measure_NextPing = new QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                measure_detachTime = new QITestResult("TD_8_4_45 : Measure Shutdown time", 3);
            }
            try
            {
                double NextPingPeriod = 0.0;
                // Finds the ItemizedEndPower phase with a CHR message; if it is missing, only an
                // Invalid packet sub-result is added.
                QIPhaseControl powerphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ItemizedEndPower, 0, 0, MsgType.CHR);
                if (powerphase != null)
                {
                    // The last CHR message in the phase is taken as the end power packet. An empty
                    // match makes Last throw, which the catch below logs.
                    var endPowMsg = (powerphase.qIMsgs.FindAll(x => x.msgType == MsgType.CHR)).Last();
                    if (endPowMsg != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyEPTpkt, endPowMsg.GlobalPktIndex, endPowMsg.dStartTime, endPowMsg.dStartTime);
                        // The decoded EPT element must hold eptpkt.bf for the packet check to
                        // pass.
                        var ePTPofPkt = ObjComm.objhelper.GetQIdecodedElement(endPowMsg.iMsgElements, MsgDecodedEnum.EPT);
                        if (ePTPofPkt.ParamValue == (int)eptpkt.bf)
                        {
                            verifyEPTpkt.UpdateTestResult(TestResult.PASS);
                            verifyEPTpkt.UpdateTestDesc("Tester sent EPT/bf data packet at " + StaticHelpers.FormatTime(endPowMsg.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            // A wrong code is reported as an Invalid, tester-side result, not as a
                            // BSUT FAIL.
                            verifyEPTpkt.UpdateTestResult(TestResult.Invalid);
                            verifyEPTpkt.UpdateTestDesc("Tester unable to send EPT/bf data packet");
                        }
                        qITest.AddTest(verifyEPTpkt);
                        // Looks for a PowerSavingClassification phase with a QUERY message, using
                        // the end power phase's index as the reference point.
                        QIPhaseControl _phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerSavingClassification, powerphase.index, 0, MsgType.QUERY);
                        if (_phase != null)
                        {
                            // A missing CFG packet means no detach message is searched for, and
                            // the detach check is not passed.
                            var cfg_pkt_found = _phase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Configuration);
                                                                                                            // as the ept Timer have expired to 0 at last, so entered into power class phase to negotiate
                                                                                                            // TX checks the configuration request packet with as045,as050 or as055, as it doesn't find, devoie doesn't shut down as well.
                            var prev_detach_msg = cfg_pkt_found == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.DET, MsgCategory.Defaults, 0, cfg_pkt_found.iMsgInd);

                            // With no detach message found the delay is null, and the check below
                            // reports the detach as not seen.
                            var cfg_detach_delay = cfg_pkt_found?.dStartTime - prev_detach_msg?.dStartTime;

                            // The delay is the CFG start minus the detach start. For example, CFG
                            // at 130.0 s and detach at 80.0 s give 50.0 s, which passes. The 60 s
                            // bound is inclusive, and a null delay is Invalid.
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
                            // Timing is linked to the detach message only when one exists, using
                            // its start time for both times.
                            if (prev_detach_msg != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(measure_detachTime, prev_detach_msg.GlobalPktIndex, prev_detach_msg.dStartTime, prev_detach_msg.dStartTime);
                            qITest.AddTest(measure_detachTime);
                        }
                        else
                        {
                            // With no classification phase, the shutdown check fails, and the
                            // T_nextping check below fails too.
                            measure_detachTime.UpdateTestResult(TestResult.FAIL);
                            measure_detachTime.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(measure_detachTime);
                        }

                        // The ping search runs only with a classification phase. It starts at the
                        // stop time of that phase's first message, on CH1, with the helper
                        // arguments 0.07 and 4.0.
                        QIMsg NextPing = _phase != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, _phase.qIMsgs.First().dStopTime, MeasurementChannels.CH1, 0.07, 4.0) : null;
                        if (NextPing != null)
                        {
                            // Measured from the end of the EPT packet to the ping start. For
                            // example, a stop at 12.0 s and a ping at 640.0 s give 628.0 s, which
                            // passes the 600 s limit.
                            NextPingPeriod = NextPing.dStartTime - endPowMsg.dStopTime;
                            if (NextPingPeriod >= 600) { measure_NextPing.UpdateTestResult(TestResult.PASS); }
                            else { measure_NextPing.UpdateTestResult(TestResult.FAIL); }
                            measure_NextPing.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(NextPingPeriod, Units.SECONDS) + ", Limit : >=600s");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(measure_NextPing, NextPing.GlobalPktIndex, NextPing.dStartTime, NextPing.dStartTime);
                        }
                        else
                        {
                            if (_phase != null)
                            {
                                double Tnextping = -1;
                                // With no valid ping, the end point falls back to the final
                                // RTDataStore_Rect timestamp divided by 1.0E08.
                                double lastmsgtime = (double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last()).TimeStamp / 1.0E08;
                                var VoltageAssersion = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.ACTUAL_VOLT_ACCEPTED);

                                if (VoltageAssersion != null)
                                {
                                    // This reduces to the assertion start minus the EPT stop. For
                                    // example, 620.0 s minus 10.0 s gives 610.0 s, which passes.
                                    Tnextping = lastmsgtime - (lastmsgtime - VoltageAssersion.dStartTime) - endPowMsg.dStopTime;
                                }
                                else
                                {
                                    // Without an ACTUAL_VOLT_ACCEPTED assertion, all capture time
                                    // after the EPT packet counts as T_nextping.
                                    Tnextping = lastmsgtime - endPowMsg.dStopTime;
                                }
                                if (Tnextping >= 600.0)
                                {
                                    measure_NextPing.UpdateTestResult(TestResult.PASS);
                                    measure_NextPing.UpdateTestDesc("T_nextping is > 600sec");
                                }
                                else
                                {
                                    // A fallback value under 600 s is Invalid rather than FAIL,
                                    // and no timing link is attached on this path.
                                    measure_NextPing.UpdateTestResult(TestResult.Invalid);
                                    measure_NextPing.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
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
                    // No end power phase: only the packet sub-result is added, as Invalid, and the
                    // detach and ping checks are skipped.
                    verifyEPTpkt.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    verifyEPTpkt.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(verifyEPTpkt);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id; any sub-results already added remain,
                // and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + e);
            }
            return bFunctionStatus;
        }

        #region Status_Message
        /// <summary>
        /// Builds the capture expectation: one CHR element for ChargeCtrlErrorPktCode, with the
        /// messages for when the packet is seen or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            StatusMessageElement statusMsg1 = new StatusMessageElement(MsgType.CHR, false, 1, MsgDecodedEnum.ChargeCtrlErrorPktCode);
            statusMsg1.strReceivedExpData = "Tester sent EPT/bf data packet.";
            statusMsg1.strNotreceivedExpData = "Tester yet to send EPT/bf data packet, please adjust the coil!";
            statusMsgs.Add(statusMsg1);
            return new StatusMessage(statusMsgs, 1);
        }
        #endregion
    }
}
