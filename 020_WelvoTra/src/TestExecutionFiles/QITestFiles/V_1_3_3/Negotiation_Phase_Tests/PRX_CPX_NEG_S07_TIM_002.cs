/*
 * Measures, for each negotiation-phase data packet, the gap from the end of the preceding PltInput
 * message to the packet's start and to its header start, and checks both against fixed limits.
 * ExecuteTestcase captures the messages between Start_Service and Stop_Service into
 * qIvalidationhelpers, and ValidateTest passes the first capture to ValidateSubtest.
 * ValidateSubtest first requires a negotiation phase with data packets and a Configuration packet
 * in the preceding identification and configuration phase. It then fills two sub-results, Tstart
 * and Tsilent, and records each checked measurement on the test case. Missing phases or packets
 * mark the whole test NotSelected instead.
 */
using AppFrameWork;
using WelvoTra;
using WelvoTra.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_TIM_002 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S07_TIM_002() : base()
        {
            // The flag is static, so it stays set after this test object is gone.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// Starts the Testcase
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
            // Only a selected test runs and captures; otherwise ValidateTest finds no capture and
            // reports NotSelected.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Section_4, 3, 1, CoilType.MPP);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_NotDefined, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return flag;
        }

        /// <summary>
        /// Validates the Testcase
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool flag = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the current result to the test's result object after
                    // ValidateSubtest has added its sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            // Both sub-results are created before the try block and are added to testobj only when
            // the Configuration packet is found.
            QITestResult tStart = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify Tstart for the packets", 1);
            QITestResult tSilent = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify Tsilent for the packets", 2);
            try
            {
                QIPhaseControl negphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.DATA, false);
                if (negphase != null)
                {
                    // Packets from the first Specific Request with value 0 onward are left out;
                    // without one, every data packet in the phase is measured.
                    QIMsg SRQ_EN = negphase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.N_SRQ).DecodedVal == 0);
                    List<QIMsg> negMsgs = SRQ_EN != null ? negphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data && x.dStartTime < SRQ_EN.dStartTime) : negphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data);
                    if (negMsgs.Count > 0)
                    {
                        // Looks for the identification and configuration phase that comes before
                        // the negotiation phase, located through the negotiation phase's index.
                        QIPhaseControl cfgphase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, negphase.index);
                        if (cfgphase != null)
                        {
                            // The CFG packet acts only as a precondition; none of its fields are
                            // read.
                            QIMsg CFG = cfgphase.qIMsgs.Find(y => y.msgType == MsgType.Configuration);
                            if (CFG != null)
                            {
                                foreach (QIMsg x in negMsgs)
                                {
                                    // Searches the whole capture, not only the phase, so the last
                                    // PltInput message starting before the packet is used even if
                                    // it belongs to an earlier phase.
                                    List<QIMsg> aux = QiPktData.qIMsgs.FindAll(y => y.msgCategory == MsgCategory.PltInput && y.dStartTime < x.dStartTime);
                                    QIMsg preMsg = aux != null ? aux.LastOrDefault() : null;
                                    if (preMsg != null)
                                    {
                                        // Both gaps are in seconds, measured from the end of the
                                        // preceding message. For example, if that message ends at
                                        // 1.000 s, the packet starts at 1.008 s and its header at
                                        // 1.012 s, then Tsilent is 0.008 s (8 ms) and Tstart is
                                        // 0.012 s (12 ms).
                                        double Tsilent = x.dStartTime - preMsg.dStopTime;
                                        double Tstart = x.dStartheaderTime - preMsg.dStopTime;

                                        // Once Tstart has failed, later packets are neither
                                        // checked nor measured for it, so the report keeps the
                                        // first failure.
                                        if (tStart.TestResult != TestResult.FAIL)
                                        {
                                            // The accepted span is inclusive, 0.0115 s to 0.019 s
                                            // (11.5 ms to 19 ms); the example's 12 ms passes and
                                            // 20 ms would fail.
                                            if (Tstart < 0.0115 || Tstart > 0.019)
                                            {
                                                tStart.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.objhelper.UpdateTestResultswithMapping(tStart, preMsg.GlobalPktIndex, preMsg.dStopTime, x.dStartheaderTime, "Measured Tstart is " + Tstart.FormatTime(Units.MILLI));
                                            }
                                            else
                                            {
                                                tStart.UpdateTestResult(TestResult.PASS);                                               
                                            }
                                            // Stores the gap in milliseconds, seconds times 1000
                                            // with the milli prefix, stamped at the preceding
                                            // message's end.
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PRX_T_START, preMsg.dStopTime, Tstart * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                        }

                                        if (tSilent.TestResult != TestResult.FAIL)
                                        {
                                            // Passes at 6 ms or more; 5 ms fails and the example's
                                            // 8 ms passes. As with Tstart, checks stop once
                                            // Tsilent has failed.
                                            if (Tsilent < 0.006)
                                            {
                                                tSilent.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.objhelper.UpdateTestResultswithMapping(tSilent, preMsg.GlobalPktIndex, preMsg.dStopTime, x.dStartTime, "Measured Tsilent is " + Tsilent.FormatTime(Units.MILLI));
                                            }
                                            else
                                            {
                                                tSilent.UpdateTestResult(TestResult.PASS);                                                
                                            }
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PRX_T_SILENT, preMsg.dStopTime, Tsilent * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));


                                        }
                                    }
                                    else
                                    {
                                        // A data packet with no PltInput message before it marks
                                        // the whole test NotSelected and ends the loop. tStart and
                                        // tSilent are still added below with the results of the
                                        // packets measured before it.
                                        ObjComm.objhelper.UpdateTestResultswithMapping(testobj, x, "TPT failed to transmit response before " + EnumHelper.GetEnumDescription(x.msgType) + " packet");
                                        testobj.UpdateTestResult(TestResult.NotSelected);
                                        break;
                                    }
                                }
                                // A PASS here means every measured packet passed, and the pass is
                                // mapped from the first to the last kept data packet. A sub-result
                                // that never got a result, as when the loop stops at the first
                                // packet, skips this mapping but is still added.
                                if (tStart.TestResult == TestResult.PASS)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(tStart, negMsgs.First().GlobalPktIndex, negMsgs.First().dStartTime, negMsgs.Last().dStopTime, "All measured time intervals Tstart satisfy 11.5 ms ≤ Tstart ≤ 19 ms");
                                }
                                if (tSilent.TestResult == TestResult.PASS)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(tSilent, negMsgs.First().GlobalPktIndex, negMsgs.First().dStartTime, negMsgs.Last().dStopTime, "All measured time intervals Tsilent satisfy Tsilent > 6 ms");
                                }
                                testobj.AddTest(tStart); testobj.AddTest(tSilent);
                            }
                            else
                            {
                                // A missing CFG packet or configuration phase makes the test
                                // NotSelected without adding either timing sub-result.
                                testobj.UpdateTestDesc("TPT failed to log CFG packet");
                                testobj.UpdateTestResult(TestResult.NotSelected);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestDesc("PRx failed to enter configuration phase, verify the setup and rerun");
                            testobj.UpdateTestResult(TestResult.NotSelected);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase");
                        testobj.UpdateTestResult(TestResult.NotSelected);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.NotSelected);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method returns false, keeping the results set
                // before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
           
            return flag;
        }

        #region "Framework Specific"
        /// <summary>
        /// Builds the empty status message that ExecuteTestcase passes to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgs, 1);
        }
        #endregion

        public override void PreExecutionCheck()
        {
            /*If any precondition to start testing*/
        }

        public override bool PreValidationCheck()
        {
            /*If any validation Specific Condition*/
            return true;
        }

        /// <summary>
        /// This capital-T override does nothing and returns true; the timing checks run through
        /// ValidateSubtest, which ValidateTest calls directly.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            /*If any sub-test by the same name */
            return true;
        }

        /// <summary>
        /// If any individual packet validation required
        /// </summary>
        /// <param name="grpMsgs"></param>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            /*Update the validation helper if any specific Individual Packet validation is required*/
        }
    }
}
