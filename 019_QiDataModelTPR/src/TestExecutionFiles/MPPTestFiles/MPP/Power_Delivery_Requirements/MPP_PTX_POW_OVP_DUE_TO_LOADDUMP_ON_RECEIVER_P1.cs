/*
 * Checks receiver Vrect when the load steps from 584 mA down to 80 mA, with the transmitter placed
 * at the maximum-gain position found by the gain sweep. ExecuteTestcase shows only a message and
 * returns if QIHelper.MaximumGainPosition is still -1. Otherwise it prompts the operator to place
 * the transmitter, captures messages and stores one QIvalidationhelper. ValidateSubTest follows a
 * fixed chain: negotiation phase, power transfer phase, the 584 mA load assertion, a later
 * MPRESP_PING, the first SS_PING after both, and its packet. It then checks Vrect regulation
 * against 12 V, finds the 80 mA assertion and measures peak Vrect near it. A missing link ends the
 * chain and marks the current subtest INCOMPLETE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER_P1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool res = false;
            ComplianceTestEnum testCaseId = testCase.TestCaseEnum;
            // The check below depends on QIHelper.MaximumGainPosition, which the sweep test resets
            // to -1 when its validation starts and sets to the chosen index only when it succeeds.
            ObjComm.obj_MPPhelper.CheckIfDependencyTestCaseExecutedAndUpdateValue(TestDependencyFields.MPP_Max_Gain_Sweep_Procedure_50KHZ);
            if (QIHelper.MaximumGainPosition != -1)
            {
                // The position is shown to the operator before capture starts. The returned
                // DialogResult does not change the flow.
                DialogResult dialogResult = FWAppObj.FWHost.ShowMessage($"Place the power transmitter product on TPR in the maximum gain position Zmax_gain {QIHelper.MaximumGainPosition} mm derived from MPP.PTX.POW.MAX_GAIN_SWEEP test.");
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    CoilType SelectedCoiltype = CoilType.CoilTypeA11;
                    // The subtest ID comes from the test case enum, so the same start call serves
                    // each variant that maps to this class.
                    ObjComm.startTestCase_MPP(7, SelectedCoiltype, MPP_TestCase_Phase.Ping, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, true, -1);
                    ObjComm.Pol_UserInteractions(TestAction.Take_OFF_Reciever, CoilType._Others);
                    ObjComm.Pol_UserInteractions(TestAction.Place_Reciever_on_TPR, SelectedCoiltype);
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Pass, SelectedCoiltype));
                }
                // Stop_Service runs whether or not the test is selected, which keeps it paired
                // with Start_Service.
                ObjComm.Stop_Service(testCase.TestId);

                return res;
            }
            else
            {
                // On this path nothing is added to qIvalidationhelpers and the service is never
                // started.
                FWAppObj.FWHost.ShowMessage("Please run MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE before MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER_P1.");
                return false;
            }
            
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            // An empty list means no capture was stored, so the whole test is INCOMPLETE and no
            // subtests are created.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return res;
        }
    
         
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            try
            {
                var test1Obj = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer phase", 1);
                var test2Obj = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify initial load current switching to 584mA", 2);
                var test3Obj = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control stability", 3);
                var test4Obj = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify load current switching to 80mA", 4);
                var test5Obj = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify and measure Vrect_max after change in load current", 4);

                string timeformat = "##.##0";

                // check negotiation phase 
                QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.ASSERTION_PP_STATE, 0);
                if (qIPhase_Neg != null)
                {
                    // Both searches start after the first message of the negotiation phase, and
                    // Find returns the earliest match in list order.
                    AssersionMsg expectedSS = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && (int)x.msgType == (int)MsgType.ASSERTION_SS_PING);
                    AssersionMsg expectedMRP = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && (int)x.msgType == (int)MsgType.ASSERTION_MPRESP_PING);
                    QIPhaseControl qIPhase_PT = null;

                    // prepare the expected load and voltage regulation
                    double loadCurrentInmA = 584, loadVoltage = 12;
                    // The SS_PING assertion is tried first to locate the power transfer phase. The
                    // MPRESP_PING assertion is used only when that lookup gives nothing.
                    if (expectedSS != null)
                        qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, expectedSS, Phase_Type.Power_transfer_Phase, 0);
                    if (qIPhase_PT == null && expectedMRP != null)
                        qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, expectedMRP, Phase_Type.Power_transfer_Phase, 0);

                        // check PT phase
                    if (qIPhase_PT != null)
                    {
                        // A null result here means the 584 mA step was not found, which ends the
                        // chain at subtest 2.
                        AssersionMsg Irect_assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, loadCurrentInmA);
                        if (Irect_assertion != null)
                        {
                            // This must come after the 584 mA assertion, so a ramp that was logged
                            // before the load step does not count.
                            AssersionMsg Irect_552mA_AF = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.ASSERTION_MPRESP_PING && x.iMsgInd > Irect_assertion.iMsgInd);
                            // check fast ramp is completed or not 
                            if (Irect_552mA_AF != null)
                            {
                                // wait for the first stable packet in PT phase
                                AssersionMsg IrectStable_Assertion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd && x.iMsgInd > Irect_assertion.iMsgInd && (int)x.msgType == (int)MsgType.ASSERTION_SS_PING);
                                // The stable assertion must follow both the start of the power
                                // transfer phase and the 584 mA step.
                                if (IrectStable_Assertion != null) 
                                {
                                    // The packet returned for the stable assertion is the time
                                    // reference for both subtest 2 and subtest 3.
                                    QIMsg FirstStablePkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_PT.qIMsgs, IrectStable_Assertion);
                                    if (FirstStablePkt != null)
                                    {
                                        // test 2 : initial load switching
                                        double vRect = 0, iRect = 0, vout = 0, iout = 0, pRect = 0;
                                        // Only vRect and iRect are used below. iRect is reported
                                        // in subtest 2, and vRect is checked against the limits in
                                        // subtest 3.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(FirstStablePkt.dStartTime, out vRect, out iRect, out vout, out iout, out pRect);
                                        test2Obj.UpdateTestResult(TestResult.PASS);
                                        // The mapped window starts 8 ms before the packet and
                                        // lasts 3 ms. For a packet at 10.000 s, that is 9.992 to
                                        // 9.995 s.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test2Obj, FirstStablePkt.GlobalPktIndex, (FirstStablePkt.dStartTime - 8 / (double)1000), (FirstStablePkt.dStartTime - 8 / (double)1000 + 3 / (double)1000), $"Initial load current is {iRect.ToString(timeformat)}A at {StaticHelpers.FormatTime(FirstStablePkt.dStartTime - 8 / (double)1000)}.");
                                        testobj.AddTest(test2Obj, true);
                                        // test 3 : control stable 
                                        double minlim, maxlim;
                                        ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(loadVoltage, out minlim, out maxlim);
                                        // The condition `true ? ... : false` always takes the
                                        // middle branch, so this is simply whether vRect lies
                                        // within [minlim, maxlim].
                                        bool isVoutvalid = true? vRect<=maxlim && vRect >=minlim: false ;
                                        if (isVoutvalid)
                                        {
                                            test3Obj.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3Obj, FirstStablePkt.GlobalPktIndex, (FirstStablePkt.dStartTime - 8 / (double)1000), (FirstStablePkt.dStartTime - 8 / (double)1000 + 3 / (double)1000), $"Control is stabilized at {StaticHelpers.FormatTime(FirstStablePkt.dStartTime - 8 / (double)1000)}.");
                                            testobj.AddTest(test3Obj, true);
                                            // step 4: 
                                            AssersionMsg Irect_1_assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 80);
                                            if (Irect_1_assertion != null)
                                            {
                                                // test4 has only one assertion as pass and that user notification 
                                                test4Obj.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test4Obj, Irect_1_assertion, $"Target load current switched at {StaticHelpers.FormatTime(Irect_1_assertion.dStartTime)}");
                                                testobj.AddTest(test4Obj, true);
                                                // step 5: measure maximum Vrect around the 80mA load step
                                                var packetsDuring80mAStep = QiPktData.qIMsgs.FindAll(x => x.dStartTime > Irect_1_assertion.dStartTime - 1 && x.IsTesterMsg && x.dStartTime < Irect_1_assertion.dStartTime + 1);
                                                if (packetsDuring80mAStep.Count > 0)
                                                {
                                                    // The helper returns the highest Vrect in the window
                                                    // and the packet it came from. That packet supplies
                                                    // the mapping time and the measurement timestamp
                                                    // below.
                                                    ObjComm.obj_MPPhelper.measureMinAndMaxVoltageLimit(packetsDuring80mAStep, out double VrectMin, out double VrectMax, out QIMsg minVrectPkt, out QIMsg maxVrectPkt);
                                                    // The limit is strict and checked before rounding.
                                                    // Exactly 20.4 V fails, while 20.3996 V passes even
                                                    // though the report shows it as 20.400.
                                                    if (VrectMax < 20.4) test5Obj.UpdateTestResult(TestResult.PASS);
                                                    else test5Obj.UpdateTestResult(TestResult.FAIL);
                                                    VrectMax = Math.Round(VrectMax, 3);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test5Obj, maxVrectPkt.GlobalPktIndex, (maxVrectPkt.dStartTime - 8 / (double)1000), (maxVrectPkt.dStartTime - 8 / (double)1000 + 3 / (double)1000), $"Measured Vrect_Max voltage is: {VrectMax.ToString(timeformat)}V, limit [<20.4V].");

                                                    // The measurement timestamp uses the same start, 8
                                                    // ms before the peak packet, as the mapping on the
                                                    // line above.
                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Maximum_Vrect_Measurement, (maxVrectPkt.dStartTime - 8 / (double)1000).ToString(), VrectMax,Measurement_Unit.Volt, Measurement_Unit_Prefix.NA));
                                                }
                                                else
                                                {
                                                    test5Obj.UpdateTestDesc("unable to measure Vrect max after 80mA load current", -1);
                                                    test5Obj.UpdateTestResult(TestResult.INCOMPLETE);
                                                }

                                                // Subtest 5 is added whether or not a Vrect maximum
                                                // was measured.
                                                testobj.AddTest(test5Obj, true);
                                            }
                                            else
                                            {
                                                // Without the 80 mA step, subtest 5 is never
                                                // created, and subtest 4 is recorded as INCOMPLETE.
                                                test4Obj.UpdateTestResult(TestResult.INCOMPLETE);
                                                test4Obj.UpdateTestDesc("80mA load current configuration was not found. Verify setup and rerun.", -1);
                                                testobj.AddTest(test4Obj, true);
                                            }
                                        }
                                        else
                                        {
                                            test3Obj.UpdateTestResult(TestResult.INCOMPLETE);
                                            // An unregulated Vrect marks subtest 3 INCOMPLETE
                                            // rather than FAIL and stops the chain before subtests
                                            // 4 and 5.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3Obj, FirstStablePkt.GlobalPktIndex, (FirstStablePkt.dStartTime - 8 / (double)1000), (FirstStablePkt.dStartTime - 8 / (double)1000 + 3 / (double)1000), $"Measured voltage {Math.Round(vRect,4)}V not regulated to {loadVoltage}V measured at {StaticHelpers.FormatTime(FirstStablePkt.dStartTime - 8 / (double)1000)}");
                                            testobj.AddTest(test3Obj, true);
                                        }
                                       
                                    }
                                    else
                                    {
                                        // Each earlier break in the chain records subtest 2 as
                                        // INCOMPLETE with its own reason, and no later subtests
                                        // are added.
                                        test2Obj.UpdateTestResult(TestResult.INCOMPLETE);
                                        test2Obj.UpdateTestDesc("Stable operating point was not found. Verify setup and rerun.", -1);
                                        testobj.AddTest(test2Obj, true);
                                    }
                                    
                                }
                                else
                                {
                                    test2Obj.UpdateTestResult(TestResult.INCOMPLETE);
                                    test2Obj.UpdateTestDesc($"Power transfer not stabilized after {loadCurrentInmA}mA load configuration", -1);
                                    testobj.AddTest(test2Obj, true);

                                }

                            }
                            else
                            {
                                test2Obj.UpdateTestDesc($"{loadCurrentInmA}mA load ramp was not completed. Verify setup and rerun.", -1);
                                test2Obj.UpdateTestResult(TestResult.INCOMPLETE);
                                testobj.AddTest(test2Obj, true);
                            }
                        }
                        else
                        {
                            test2Obj.UpdateTestResult(TestResult.INCOMPLETE);
                            test2Obj.UpdateTestDesc("Unable to measure the current. Verify setup and rerun.", -1);
                            testobj.AddTest(test2Obj, true);
                        }
                       
                    }
                    else
                    {
                        test1Obj.UpdateTestResult(TestResult.INCOMPLETE);
                        test1Obj.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun", -1);
                        testobj.AddTest(test1Obj, true);
                    }

                }
                else
                {
                    test1Obj.UpdateTestResult(TestResult.INCOMPLETE);
                    test1Obj.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun", -1);
                    testobj.AddTest(test1Obj, true);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged. Subtests added before it keep their results, and
                // the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return res;
        }
    }
}
