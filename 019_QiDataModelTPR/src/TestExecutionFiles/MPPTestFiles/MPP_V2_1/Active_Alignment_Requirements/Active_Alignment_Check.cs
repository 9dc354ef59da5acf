/*
 * Runs an operator-guided active alignment test on an MPP transmitter and then judges the captured
 * messages. ExecuteTestcase prompts the operator and starts the tester. It sets the load and
 * places the receiver, then waits for traffic and stores one message snapshot in
 * qIvalidationhelpers. ValidateTest hands that first snapshot to ValidateSubTest, which finds the
 * power transfer phase after negotiation. It checks load, power and inverter readings once before
 * and once after a manual slide of the TPR. It passes only when the two inverter figures, G(1) and
 * G(2), agree within 10 percent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Active_Alignment_Requirements
{
    public class Active_Alignment_Check : TCExecutionAbstract
    {
        /// <summary>
        /// Load value read from the configuration file during ExecuteTestcase; it is sent to the
        /// tester only when it differs from 500.
        /// </summary>
        int loadVal = 0;
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;

        }

        public override bool ExecuteTestcase()
        {            
            bool bRetval = false;
            string sposition = CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);
            // Cancel skips the whole run, so no service is started and no snapshot is stored by
            // this method.
            DialogResult ConfirmChargingStatus = FWAppObj.FWHost.ShowMessage("Please perform Active Referencing at the specified " + sposition + " position.\n\n Note: Please note that even though active alignment is previously carried out, it is still necessary to perform active alignment for this test case if Active Alignment feature is enabled in UUT ", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            if (ConfirmChargingStatus == DialogResult.OK)
            {
                FWAppObj.FWHost.ShowMessage("Disable the active alignment function in the PTxDUT", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                loadVal =(int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.USERTPRCURRENTLOAD);
                // Start_Service and the matching Stop_Service at the end both sit inside the OK
                // branch, so they are always called as a pair.
                ObjComm.Start_Service(testCase.TestId);

                if (testCase.TestResultObject.m_IsSelected)
                {

                    CoilType coilType = CoilType.PRIMARY;
                    List<byte> sig3Bytes = new List<byte> { 0x28, 0x00, 0x02, 0x28, 0x00, 0x02 };
                    // The load and timer are configured only after startTestCase_MPP, and the
                    // signal bytes are passed through unchanged.
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.TRACKING, true, true, sig3Bytes, 0, 0, false, true);
                    if (loadVal != 500)
                    { ObjComm.objTester.ObjTesterAPI.ConfigureLoadValue(loadVal); }
                    ObjComm.objTester.ObjTesterAPI.ConfigureTimerValue_debug(60);
                    ObjComm.Pol_UserInteractions(TestAction.ChargingStart, CoilType.TX_ALL, true, true);

                    // Only test case 3042 asks for a 2 mm spacer, and its placement call takes an
                    // extra argument; every other case places the receiver directly.
                    if (testCase.m_TestCaseEnum == TestCaseEnum.MPP_TestCase_3042)
                    {
                        DialogResult SpacerStatus = FWAppObj.FWHost.ShowMessage("Place the PTxDUT and the TPR with a 2 mm spacer in between. ", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                        // The spacer dialog offers only an OK button, so placement follows
                        // whenever the dialog returns OK.
                        if (SpacerStatus == DialogResult.OK)
                            ObjComm.Pol_UserInteractions(TestAction.Placement, coilType, false, true, true);
                    }

                    else ObjComm.Pol_UserInteractions(TestAction.Placement, coilType, true, true);
                    // Blocks until the moving-coil alignment messages arrive or the wait ends; the
                    // 10 and 3600 arguments are passed as they stand.
                    ObjComm.waitforvalidMsgsMovingCoilalignmentCheck_1(10, 3600, testCase.TestCaseEnum, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // ValidateTest reads only index 0 of this list, so this snapshot is the one
                    // that gets judged.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_SubTest_1, coilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            return bRetval;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // With no snapshot, for example after Cancel on the first prompt, the result becomes
            // Invalid with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the object so that it is
                // committed through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.",-1);
            }
            return bRetVal;
        }
        /// <summary>
        /// Each check is built as a child result and added to testobj only once its step is
        /// reached, so an early stop leaves later checks unreported. Each stage feeds the next one.
        /// The first stabilisation point bounds the slide search and the second load check. The two
        /// inverter averages feed the final comparison.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetval = false;
            double VrectTgt1 = 0;
            double Colvl1 = 0;
            double IDcin1 = 0;
            double VDcin1 = 0;
            double PTX_IN1 = 0;
            string PL1 = "P_L (1)";
            double VrectTgt2 = 0;
            double Colvl2 = 0;
            double IDcin2 = 0;
            double VDcin2 = 0;
            double PTX_IN2 = 0;
            string PL2 = "P_L (2)";
            double VRECTAverage1 = 0;
            double VRECTAverage2 = 0;
            string DecisionPoint = "##.##0";
            QIPhaseControl MPP_PT_QiPhase = null;
            // minLoad and expCurrent are passed to both load checks and also printed in the check
            // titles.
            double minLoad1 =1090, expCurrent1 =14;
            double minLoad2 = 1090, expCurrent2 = 14;
            try
            {
                QITestResult VillEstimateRPPTXDUT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify initial target load currrent and voltage, Vrect_target = 14V and load to "+ minLoad1 + "mA ",(int)ValidationTestResult.DCPowerVerify);
                QITestResult ReportInvVBeforeActive1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Read Inverter voltage by sending GET[PTx inverter voltage]");
                QITestResult ManuallySlideTPR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify manually slide the TPR along the positive x-axis such that the displacement is within the range of 3 mm to 3.5 mm",(int)ValidationTestResult.Event);
                QITestResult VillEstimateRPPTXDUT1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify final target load current and voltage, Vrect_target = 14V and load to " + minLoad2 + "mA ",(int)ValidationTestResult.DCPowerVerify);
                QITestResult ReportInvVBeforeActive2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Read Inverter voltage after sliding by sending GET[PTx inverter voltage]");                
                QITestResult VerifyPower1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PL-1, " + "Limit[>= 14.9W ]",(int)ValidationTestResult.DCPowerVerify);
                QITestResult VerifyPower2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PL-2, " + "Limit[>= 14.9W ]",(int)ValidationTestResult.DCPowerVerify);
                QITestResult VerifyComparisonOfVinv = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify G(1) and G(2)" + ", " + "Limit[ 0.9*G(1) ≦ G(2) ≦ 1.1*G(1) ] ",(int)ValidationTestResult.DCPowerVerify);
                // The negotiation phase anchors all later searches by message index.
                QIPhaseControl Negotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MPP_ADVT);
                if (Negotiation != null)
                {
                    // First() throws on an empty message list, and control then lands in the catch
                    // block.
                    AssersionMsg EPR_Renegotation = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Negotiation.qIMsgs.First().iMsgInd && x.msgType == MsgType.EPR_RENEGOTIATE_REQUEST);
                    AssersionMsg Negotiation_End = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Negotiation.qIMsgs.First().iMsgInd && x.msgType == MsgType.MPP_NEGO_END);
                    // A renegotiation request is preferred; the negotiation end message is used
                    // only when no power transfer phase was found from the renegotiation.
                    if (EPR_Renegotation != null)
                        MPP_PT_QiPhase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, EPR_Renegotation, Phase_Type.MPP_Power_transfer_phase, 0);                        
                    if (MPP_PT_QiPhase == null && Negotiation_End !=null)                    
                    MPP_PT_QiPhase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, Negotiation_End, Phase_Type.MPP_Power_transfer_phase, 0);

                    if (MPP_PT_QiPhase != null)
                    {
                        // The first load check fills the out values; IDcin1 later feeds the PL-1
                        // check. A null result means no stable point was found, and the remaining
                        // checks are skipped.
                        AssersionMsg Stabilisesafter1 = ObjComm.obj_MPPhelper.VerifyTargetLoadCurrrentAndVoltageWith_out_Parameter(QiPktData, VillEstimateRPPTXDUT, minLoad1, expCurrent1, MPP_PT_QiPhase, DecisionPoint,out VrectTgt1, out Colvl1, out IDcin1, out VDcin1, out PTX_IN1 ,null,null,PL1,false);

                        testobj.AddTest(VillEstimateRPPTXDUT,true);
                        
                        if (Stabilisesafter1 != null)
                        {
                            // The reading is compared with 14.9 inclusive. For example, 14.9
                            // passes and 14.89 fails.
                            VerifyPower1.UpdateTestResult(IDcin1 >= 14.9 ? TestResult.PASS : TestResult.FAIL);
                            VerifyPower1.UpdateTestDesc(PL1+" ="+ IDcin1.ToString(DecisionPoint)+"W ");
                            testobj.AddTest(VerifyPower1,true);

                            // Only assertions after the first stable point are searched, so the
                            // slide must happen after stage one.
                            var actives = new List<AssersionMsg>(QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > Stabilisesafter1.iMsgInd));
                            if (actives?.Count > 0)
                            {
                                // The last ManualSlide action after the start of the power
                                // transfer phase is taken as the slide event.
                                var active = actives.FindLast(x => x.iMsgInd > MPP_PT_QiPhase.qIMsgs?.First().iMsgInd && x.testAction == TestAction.ManualSlide);
                                if (active != null)
                                {
                                    // The slide check passes only if a TPR placement action also
                                    // appears after the start of the phase; otherwise it is marked
                                    // Invalid.
                                    var TPR_placed = actives.FindLast(x => x.iMsgInd > MPP_PT_QiPhase.qIMsgs?.First().iMsgInd && x.testAction == TestAction.Placement_TPR);
                                    if (TPR_placed == null)
                                    {
                                        ManuallySlideTPR.UpdateTestResult(TestResult.Invalid);
                                        ManuallySlideTPR.UpdateTestDesc("Active_alignment was not observed.");
                                    }
                                    else ManuallySlideTPR.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ManuallySlideTPR, active, "");                                    
                                    // The slide event is passed in, so the first inverter reading
                                    // comes from before the slide; VRECTAverage1 becomes G(1).
                                    QIMsg Faultmessage= ObjComm.obj_MPPhelper.validateInverterPacket(QiPktData, ReportInvVBeforeActive1, MPP_PT_QiPhase, Stabilisesafter1, DecisionPoint,out VRECTAverage1,active,"VRECT-1 ","VINV1 ","G(1) ");
                                    testobj.AddTest(ReportInvVBeforeActive1,true);
                                    testobj.AddTest(ManuallySlideTPR, true);  
                                    // A power transfer phase after cloaking or renegotiation is
                                    // used when one exists; otherwise stage two falls back to the
                                    // first phase.
                                    QIPhaseControl MPP_PT_QiPhase2 = ObjComm.obj_MPPhelper.mpp_PtPhaseAfterCloakOrRenego(MPP_PT_QiPhase, QiPktData.QIPhaseControl);
                                    // The true flag and Stabilisesafter1 are passed so that the
                                    // second load check starts searching from the first stable
                                    // point.
                                    AssersionMsg Stabilisesafter2 =  ObjComm.obj_MPPhelper.VerifyTargetLoadCurrrentAndVoltageWith_out_Parameter(QiPktData, VillEstimateRPPTXDUT1, minLoad2, expCurrent2, MPP_PT_QiPhase2 ?? MPP_PT_QiPhase , DecisionPoint, out VrectTgt2, out Colvl2, out IDcin2, out VDcin2, out PTX_IN2,null,null,PL2,true,Stabilisesafter1);
                                    testobj.AddTest(VillEstimateRPPTXDUT1, true);
                                    if (Stabilisesafter2 != null)
                                    {
                                        VerifyPower2.UpdateTestResult(IDcin2 >= 14.9 ? TestResult.PASS : TestResult.FAIL);
                                        VerifyPower2.UpdateTestDesc(PL2 + " =" + IDcin2.ToString(DecisionPoint) + "W ");
                                        testobj.AddTest(VerifyPower2, true);
                                        // Here no slide event is passed, so the reading is taken
                                        // around the second stable point and becomes G(2).
                                        QIMsg Faultmessage2 = ObjComm.obj_MPPhelper.validateInverterPacket(QiPktData, ReportInvVBeforeActive2, MPP_PT_QiPhase2 ?? MPP_PT_QiPhase, Stabilisesafter2, DecisionPoint, out VRECTAverage2,null , "VRECT-2 ", "VINV2 ", "G(2) ");
                                        testobj.AddTest(ReportInvVBeforeActive2, true);

                                        // A zero average from either stage skips the comparison,
                                        // and no G check is added.
                                        if (VRECTAverage1 > 0 && VRECTAverage2 > 0)
                                        {
                                            // G(2) must lie within 10 percent of G(1), bounds
                                            // included. For example, G(1) = 10 gives 9 to 11, so
                                            // 10.5 passes and 11.2 fails.
                                            VerifyComparisonOfVinv.UpdateTestResult((VRECTAverage2 >= (VRECTAverage1 * 0.9) && VRECTAverage2 <= (VRECTAverage1 * 1.1)) ? TestResult.PASS : TestResult.FAIL);
                                            VerifyComparisonOfVinv.UpdateTestDesc(" 0.9*G(1)= " + (VRECTAverage1 * 0.9) +" ,1.1*G(1)= "+ (VRECTAverage1 * 1.1));
                                            VerifyComparisonOfVinv.UpdateTestDesc(((VRECTAverage1 * 0.9)) + " ≦" + (" " + VRECTAverage2.ToString(DecisionPoint)) + "≦ " + (" " + (VRECTAverage1 * 1.1)));
                                            testobj.AddTest(VerifyComparisonOfVinv, true);
                                        }
                                        
                                    }
                                }
                                else
                                {
                                    ManuallySlideTPR.UpdateTestResult(TestResult.Invalid);
                                    ManuallySlideTPR.UpdateTestDesc("TPR not manually slided on PTx. Verify setup and rerun.");
                                    testobj.AddTest(ManuallySlideTPR,true);
                                }
                                
                            }
                        }
                    }
                    else
                    {
                        // The parent result is marked Invalid directly, because no child checks
                        // had been added at this point.
                        testobj.UpdateTestResult(TestResult.Invalid);
                        testobj.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Invalid);
                    testobj.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                }
            
            }
            catch (Exception ex)
            {
                // The exception is only logged, and its details are not shown in the test
                // description.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
                // A PASS from the steps before the exception must not stand.
                if (testobj.TestResult != TestResult.FAIL)
                    testobj.TestResult = TestResult.Invalid;
                testobj.UpdateTestDesc("Validation could not be completed. Verify setup and rerun");
            }
            return bRetval;
        }

    }
}
