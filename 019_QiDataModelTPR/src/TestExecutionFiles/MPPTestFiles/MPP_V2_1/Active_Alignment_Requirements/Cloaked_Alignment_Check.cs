/*
 * Runs an active-alignment cloaking check and then grades the recorded traffic against it.
 * ExecuteTestcase guides the operator through the setup dialogs and starts an MPP beacon-coil
 * session while watching the moving coil. It raises power once placement is confirmed, waits for
 * traffic and stores one QIvalidationhelper built from the captured messages. ValidateTest needs
 * that helper, so ExecuteTestcase has to run first. ValidateSubTest then walks the capture in
 * order: negotiation, power transfer, target load, a manual slide, PTx confirmation and a receiver
 * Cloak_Response. Each step is recorded as a sub-result on the test object.
 */
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Active_Alignment_Requirements
{
    public class Cloaked_Alignment_Check : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {

        }
        int loadVal = 0;

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            string positionDetails = QiDataResultsModel.CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);
            DialogResult res = FWAppObj.FWHost.ShowMessage("Please perform Active Referencing at the specified " + positionDetails + " position.\n\n Note: Please note that even though active alignment is previously carried out, it is still necessary to perform active alignment for this test case if Active Alignment feature is enabled in UUT ", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            // Cancel skips the whole run, so no helper is added and ValidateTest reports the
            // "could not capture" error.
            if (res == DialogResult.OK) { 
                FWAppObj.FWHost.ShowMessage("Disable the active alignment function in the PTxDUT", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                loadVal = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.UPTx_InternalLoadSetting);
                QIHelper.startTime = DateTime.Now;
                // Stop_Service at the end of this block pairs with this start and runs even when
                // the test case is not selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // An unselected test case starts and stops the service but captures nothing, which
                // leaves qIvalidationhelpers empty.
                if (this.testCase.TestResultObject.m_IsSelected)
                {
                    CoilType currentCoil = CoilType.BeaconCoil;
                    // The session is started on the beacon coil, but the monitoring request on the
                    // next line targets the moving coil.
                    ObjComm.startTestCase_MPP(4, currentCoil, MPP_TestCase_Phase.Active_Alignment, true, true, null, 0, 0, false,false);
                    ObjComm.Pol_UserInteractions(TestAction.Monitor, CoilType.MovingCoil, true, true, false);
                    FWAppObj.FWHost.ShowMessage("To manually measure t1 - t0 timing, use a stopwatch.This step is optional.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    DialogResult dal = FWAppObj.FWHost.ShowMessage("Place the PTxDUT and the TPR with a 2 mm spacer in between.\u00A0", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    // Power is stepped up only after the operator confirms that the PTxDUT and TPR
                    // are placed with the spacer.
                    if (dal == DialogResult.OK)
                        ObjComm.Pol_UserInteractions(TestAction.IncrementIPower, currentCoil, false, true, true);
                    // Blocks until the wait returns; only after it has returned is the message
                    // snapshot taken for validation on the next line.
                    ObjComm.waitforvalidMsgsMovingCoilalignmentCheck_1(10, 3600, testCase.TestCaseEnum, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ActiveAlignmentSubtest, currentCoil));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }

            return ret;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool retValue = false;

            // Only the first captured helper is graded; any later entries in the list are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return retValue;
        }

        /// <summary>
        /// Checks run in order, and each one needs the message found by the step before as its
        /// lower index bound. When a step fails, its sub-result is marked Error and everything
        /// after it is skipped, so the number of sub-results added depends on how far the capture
        /// got. A missing negotiation or power-transfer phase is written on testobj itself rather
        /// than on a sub-result.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            QIPhaseControl targetLoadPhase = null; 
            // These targets match the tc1 text: a 1090 mA load with a 14 V rectified voltage
            // target; prec is the number format handed to the verifier.
            double targetLoad = 1090; 
            double vRectTarget = 14.0; 
            string prec = "##.##0";
            try
            {
                // tc3 is added only when no Cloak_Response is found, and tc4 only when one is
                // found, so at most one of them appears.
                var tc1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify initial target load currrent and voltage, Vrect_target = 14V and load to 1090mA ", 3);
                var tc2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify manually slide the TPR along the positive x-axis such that the displacement is within the range of 3 mm to 3.5 mm", 4);
                var tc3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Cloak ping after sliding ", 4);
                var tc4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify R1 is 0[Reason : Generic]", 4);

                // The negotiation phase found here is the anchor; the power-transfer search starts
                // after its first message index.
                QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(((QIvalidationhelper)QiPktData).QIPhaseControl,
                   Phase_Type.Communication_Established_Negotiation,
                   0, 0, MsgType.TXValidReceivedPowerMsg, 0);
                if (qIPhase_Neg != null)
                {
                    // The first FOD_Status assertion after negotiation is tried first; the first
                    // Control_Error assertion (next line) is used only if the FOD lookup yields no
                    // phase.
                    var af = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.FOD_Status);
                    var af1 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && x.msgType == MsgType.Control_Error);

                    if (af != null)
                        targetLoadPhase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(((QIvalidationhelper)QiPktData).QIPhaseControl, af, Phase_Type.Power_transfer_Phase, 0);
                    if (targetLoadPhase == null && af1 != null)
                        targetLoadPhase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(((QIvalidationhelper)QiPktData).QIPhaseControl, af1, Phase_Type.Power_transfer_Phase, 0);



                    if (targetLoadPhase != null)
                    {
                        // Returns the message at which load current and voltage settle, or null.
                        // tc1 is added whatever the outcome, and a null return ends validation
                        // with only tc1 recorded.
                        var PowerStabilises = ObjComm.obj_MPPhelper.VerifyTargetLoadCurrrentAndVoltage(QiPktData, tc1, targetLoad, vRectTarget, targetLoadPhase, prec, null, null, null, false);
                        testobj.AddTest(tc1, true);
                        if (PowerStabilises != null)
                        {
                            // A TestAction.Manual assertion after power settles is taken as the
                            // operator's slide of the TPR.
                            var slide = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > PowerStabilises.iMsgInd && x.testAction == TestAction.Manual);
                            if (slide != null)
                            {
                                // The PTx confirmation has to come after the slide; its start time
                                // sets the cloak deadline below.
                                var userPlaced = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > slide.iMsgInd && x.msgType == (MsgType.PTx_Confirmation));
                                if (userPlaced != null)
                                {
                                    tc2.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tc2, slide, "");
                                    testobj.AddTest(tc2, true);

                                    // Only a receiver (non-tester) Cloak_Response after the slide
                                    // counts, and it must start within 5 of the confirmation's
                                    // start. For example, a confirmation at 120.0 accepts a cloak
                                    // starting at 125.0 but not one at 125.1.
                                    var msg = QiPktData.qIMsgs.Find(x => x.iMsgInd > slide.iMsgInd && x.msgType == MsgType.Cloak_Response && !x.IsTesterMsg && x.dStartTime <= (userPlaced.dStartTime + 5));

                                    if (msg != null)
                                    {
                                        var reason = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.CLOAK_R1_CloakReason);
                                        if (reason != null)
                                        {
                                            // The decoded R1 reason field must equal
                                            // CloakReason.Generic; the obtained value is written
                                            // into the mapping text either way.
                                            tc4.UpdateTestResult(reason.ParamValue == (int)CloakReason.Generic ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tc4, msg, string.Format("Expected cloak reason : Generic, obtained {0}", (CloakReason)reason.ParamValue));
                                        }
                                        else
                                        {
                                            tc4.UpdateTestResult(TestResult.FAIL);
                                            tc4.UpdateTestDesc("Cloak packet was not found with generic reason.");
                                        }

                                        testobj.AddTest(tc4, true);
                                    }
                                    else
                                    {
                                        tc3.UpdateTestResult(TestResult.Error);
                                        tc3.UpdateTestDesc("Cloak packet was not found with a timeout of 5 seconds from sliding; please verify setup and rerun.");
                                        testobj.AddTest(tc3, true);
                                    }
                                }
                                else
                                {
                                    tc2.UpdateTestResult(TestResult.Error);
                                    tc2.UpdateTestDesc("User-slided PTx confirmation was not observed; verify setup and rerun.");
                                    testobj.AddTest(tc2, true);
                                }
                            }
                            else
                            {
                                tc2.UpdateTestResult(TestResult.Error);
                                tc2.UpdateTestDesc("Slide the TPR along the positive x-axis was not observed.");
                                testobj.AddTest(tc2, true);
                            }


                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; sub-results added before the throw stay on
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return retValue;
        }
    }
}
