/*
 * Runs the same two-stage check as MPP_PTX_PHY_ASK_FCLK_HIGH, but expects ASK clock-rate code 4,
 * reported as 1.92 kHz. ExecuteTestcase must run first and store the captured packets in
 * qIvalidationhelpers. ValidateTest then passes the first stored set to ValidateSubTest, which
 * finds the power transfer phase, the load-ramp end, the clock-rate message and the stable XCE
 * packet in that order. Each finding is added as a numbered QITestResult, and the Vrect and Prect
 * measurements also go to the case's measurement list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataModelTPR.TestExecutionFiles;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Communication_Physical_layer_requirements
{
    /// <summary>
    ///  Automation class for test case MPP_PTX_PHY_ASK_FCLK_LOW.
    /// </summary>
    /// MPP_PTX_PHY_ASK_FCLK_LOW test case reference 
    /// <list type="bullet">
    /// <item>
    /// <description><b>specVersion:</b> V2_1</description>
    /// </item>
    /// <item>
    /// <description><b>PRU:</b> MPP_PTX_PHY_ASK_FCLK_LOW</description>
    /// </item>
    /// </list>
    public class MPP_PTX_PHY_ASK_FCLK_LOW : TCExecutionAbstract
    {
        /// <inheritdoc/>
        public override void PreExecutionCheck()
        {
        }

        /// <inheritdoc/>
        public override bool PreValidationCheck()
        {
            // Validation is never held back at this stage, because no precondition is checked.
            return true;
        }

        ///<summary>
        ///Implements the test execution steps specific to the test case.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Every path returns false here. Results live in the stored packets and result
            // objects, not in this flag.
            bool retVal = false;
            // The service is started and later stopped even for an unselected case. In that case
            // no packet set is stored.
            ObjComm.Start_Service(testCase.TestId, null);

		    // An unselected case leaves qIvalidationhelpers empty, so ValidateTest adds nothing.
		    if (testCase.TestResultObject.m_IsSelected)
            {
                // One coil value is shared by the start call, the placement prompt and the stored
                // helper.
                CoilType ResCoilToUse = CoilType.WPC_MPP;
                //Start with MPP reference Power transfer negotiation   
                ObjComm.startTestCase_MPP(3, ResCoilToUse, MPP_TestCase_Phase.MPPVerification_MPP6MW15, true, true, null, 0, 0, false, true);
                //Configure PRU plugin to select the MPP 2.1 PRU --6MW PRU,Configure DUT to provide 15W.
                ObjComm.Pol_UserInteractions(TestAction.Function, CoilType.DUTreportedMPP, true, true);
                //Place DUT on PTU and wait for complete occurance of Power transfer negotiation with PTU at 15W-Completion(approx 2 minutes).
                ObjComm.Pol_UserInteractions(TestAction.UserInput, ResCoilToUse);
                // The packets are read only after this wait returns, so the helper holds whatever
                // had been captured by then.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                //Get exchanged WPC packets from Tester between PRU and DUT.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_V2_1_COMM_P3_Sub, ResCoilToUse));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <inheritdoc/>
        public override bool ValidateTest()
        {
            bool retVal = false;
            // Only index 0 is validated. With an empty list, as after an unselected run, no
            // sub-results appear.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This runs after ValidateSubTest, so the value fed back through UpdateTestResult
                // already reflects the added sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            return retVal;
        }

        /// <inheritdoc/>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Findings are reported through testobj, and false is returned on every path.
            bool retVal = false;
            // If anything below throws, the catch logs it. Sub-results added before the throw
            // remain, and none after it are added.
            try
            {
                //Initialise expected FCLK and create QiDtaResult models to display DUT validation details in UI.
                string Expected_FCLK = "1.92 kHz";
                // The numbers 1 to 6 order the steps. Step 1 appears only when the power transfer
                // phase is missing, and then alone. Steps 2 to 4 appear on every other branch
                // unless an exception intervenes. Steps 5 and 6 need the stable XCE packet.
                QITestResult QiRes_EstCommPTx = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Establish communication with PTx", 1);
                QITestResult QiRes_PowerLevel = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify power level 15W", 2);
                QITestResult QiRes_CLKRate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ASK modulation clock rate Fclk of " + Expected_FCLK, 3);
                QITestResult QiRes_PTxStable = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer reaches stable operating point", 4);
                QITestResult QiRes_VrectStat = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vrect", 5);
                QITestResult QiRes_Prect = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prect", 6);
                //Need power transfer phase for additional verification, as per test cases for MPP2.1 for 6MW PRU
                QIPhaseControl Q_presPwrState = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                if (Q_presPwrState != null)
                {
                    //Retrieve hard load deassertion message occured after 1s of 36oKHz power transfer occured.
                    AssersionMsg laodRampEnd = null;
                    // Only Irect.iMsgInd is used, as the lower bound for the stop-timing search.
                    var Irect = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000, EloadMode.hardload);
                    if (Irect != null)
                    {
                        // Find takes the first MsgStopTiming with an iMsgInd strictly above the
                        // anchor. Example: with an anchor of 12 and stop messages at 12 and 20, it
                        // returns the one at 20.
                        laodRampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MsgStopTiming && x.iMsgInd > Irect.iMsgInd);
                        if (Irect != null && laodRampEnd != null)
                        {
                            //Update load validation UI with observation
                            QiRes_PowerLevel.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QiRes_PowerLevel, laodRampEnd.GlobalPktIndex, laodRampEnd.dStartTime, laodRampEnd.dStopTime, "Load current changed 1071mA at " + StaticHelpers.FormatTime(laodRampEnd.dStartTime));
                            testobj.AddTest(QiRes_PowerLevel);
                        }
                        else
                        {
                            // A missing stop message is INCONCLUSIVE with the same text as a
                            // missing load message.
                            QiRes_PowerLevel.UpdateTestResult(TestResult.INCONCLUSIVE);
                            QiRes_PowerLevel.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                            testobj.AddTest(QiRes_PowerLevel);
                        }
                    }
                    else
                    {
                        QiRes_PowerLevel.UpdateTestResult(TestResult.INCONCLUSIVE);
                        QiRes_PowerLevel.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(QiRes_PowerLevel);
                    }
                    //Retrieve assertion messages during power transfer to validate FCLK negotiation and power transfer reached stable operating point
                    List<AssersionMsg> l_FWassersionMsgs = QIPktData.allmgs.FindAll(x => x.msgCategory == MsgCategory.Assersion_packets).Cast<AssersionMsg>().ToList();
                    // An empty filtered list gives the same INCONCLUSIVE text as a missing
                    // clock-rate message.
                    if (l_FWassersionMsgs.Count > 0)
                    {
                        //Validate for KHz negotiation
                        AssersionMsg Fclk = l_FWassersionMsgs.Find(x => x.msgType == MsgType.ctrl_clkRateRef);
                        if (Fclk != null)
                        {
                            // Only code 4 passes. A code of 5, or any other value, gives
                            // INCONCLUSIVE with the "configuration was not found" text.
                            if (Fclk.MPP_FCLR == 4)
                            {
                                // Update the MPPCaseCtrlObj and display info in UI 
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QiRes_CLKRate, Fclk, "Configured Fclk to " + Expected_FCLK);
                                QiRes_CLKRate.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                QiRes_CLKRate.UpdateTestDesc("Fclk " + Expected_FCLK + " configuration was not found");
                                QiRes_CLKRate.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                        }
                        else
                        {
                            QiRes_CLKRate.UpdateTestDesc("Tester unable to measure Fclk");
                            QiRes_CLKRate.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                    }
                    else
                    {
                        QiRes_CLKRate.UpdateTestDesc("Tester unable to measure Fclk");
                        QiRes_CLKRate.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                    // Step 3 is added exactly once, whichever clock-rate branch ran.
                    testobj.AddTest(QiRes_CLKRate);
                    if (Q_presPwrState != null)
                    {
                        // Validate for stable operating point reach by ensuring XCEin() was seen and XCEpackets after XCEin() are detected 
                        if (laodRampEnd != null)
                        {
                            // The idle message must come after the load-ramp end by iMsgInd. Not
                            // finding one is FAIL, while a missing ramp end is INCONCLUSIVE.
                            AssersionMsg xcevIdealMsg = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.xcevIdeal && x.iMsgInd > laodRampEnd.iMsgInd);
                            if (xcevIdealMsg != null)
                            {
                                // The XCE packet is looked up within the power transfer phase's
                                // own qIMsgs. Its index and start time feed steps 4 to 6.
                                QIMsg IrectXCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(Q_presPwrState.qIMsgs, xcevIdealMsg);
                                if (IrectXCE != null)
                                {
                                    // Update Result using Measured Rectifier Values 
                                    QiRes_PTxStable.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QiRes_PTxStable, IrectXCE.GlobalPktIndex, IrectXCE.dStartTime, IrectXCE.dStopTime, "Power level stable operating point found at " + StaticHelpers.FormatTime(IrectXCE.dStartTime));
                                    testobj.AddTest(QiRes_PTxStable);
                                    //Retrieve rectified values at input voltage controleed state
                                    double Vrect = 0, IrectValue = 0, Rimp = 0, dStTime = 0, dDuration = 0;
                                    // The out arguments replace the zero starting values. The
                                    // Vrect and Prect entries are mapped to the window from
                                    // dStTime to dStTime + dDuration.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(IrectXCE.dStartTime, out Vrect, out IrectValue, out Rimp, out dStTime, out dDuration);
                                    //Validate measured Vrect as per limit
                                    QiRes_VrectStat.UpdateTestResult(Vrect >= 13.7 ? TestResult.PASS : TestResult.FAIL);
                                    // Update to UI
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QiRes_VrectStat, IrectXCE.GlobalPktIndex, dStTime, dStTime + dDuration, "Measured Vrect is " + Vrect.ToString("##.###") + "V, Limit[>=13.7V]");
                                    testobj.AddTest(QiRes_VrectStat);
                                    // The Vrect measurement is recorded on both PASS and FAIL,
                                    // keyed by dStTime as text.
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect, dStTime.ToString(), Vrect, Measurement_Unit.Volt, Measurement_Unit_Prefix.Base));
                                    //Validate for measured Pmax when DUT is in XCE[mode] power transfer
                                    QiRes_Prect.UpdateTestResult(Rimp >= 14.6 ? TestResult.PASS : TestResult.FAIL);
                                    // Update to UI
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QiRes_Prect, IrectXCE.GlobalPktIndex, dStTime, dStTime + dDuration, "Measured Prect is" + StaticHelpers.FormatPower(Rimp) + ", Limit[>=14.6W]");
                                    testobj.AddTest(QiRes_Prect);
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Prect, dStTime.ToString(), Rimp, Measurement_Unit.Watt, Measurement_Unit_Prefix.Base));
                                }
                                else
                                {
                                    // Without the XCE packet, step 4 is FAIL and no rectifier
                                    // values are read.
                                    QiRes_PTxStable.UpdateTestResult(TestResult.FAIL);
                                    QiRes_PTxStable.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                    testobj.AddTest(QiRes_PTxStable);
                                }
                            }
                            else
                            {
                                QiRes_PTxStable.UpdateTestResult(TestResult.FAIL);
                                QiRes_PTxStable.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                testobj.AddTest(QiRes_PTxStable);
                            }
                        }
                        else
                        {
                            // With no ramp end to anchor the idle search, step 4 is INCONCLUSIVE
                            // and steps 5 and 6 never appear.
                            QiRes_PTxStable.UpdateTestResult(TestResult.INCONCLUSIVE);
                            QiRes_PTxStable.UpdateTestDesc("Load ramp was not complete, Verify setup and rerun");
                            testobj.AddTest(QiRes_PTxStable);
                        }

                    }
                    else
                    {
                        QiRes_PTxStable.UpdateTestResult(TestResult.INCONCLUSIVE);
                        QiRes_PTxStable.UpdateTestDesc("360kHz PTPhase packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(QiRes_PTxStable);
                    }
                }
                else
                {
                    QiRes_EstCommPTx.UpdateTestResult(TestResult.INCONCLUSIVE);
                    QiRes_EstCommPTx.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(QiRes_EstCommPTx);
                }
            }
            catch (System.Exception ex)
            {
                // The exception text goes to the debug log only. The step that threw gets no
                // result entry.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return retVal;
        }
    }
}
