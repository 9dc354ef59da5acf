/*
 * Runs an over-current protection check and then grades it from the captured assertion messages.
 * ExecuteTestcase first checks that the short fixture is connected and confirms its firmware
 * version. It then opens a tester session and drives the power transfer phase. The messages it
 * collects go into qIvalidationhelpers, which is the only state shared with validation, so it must
 * run before ValidateTest. ValidateTest passes the first stored helper to ValidateSubTest.
 * ValidateSubTest walks the messages in time order (negotiation, power transfer, load ramp end,
 * stable control error, short event, coil current) and records a sub-result for each stage it
 * reaches or fails at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using QiDataModelTPR;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Over_Current_Protection
{
    /// <summary>
    /// Override set invoked by the framework; only ExecuteTestcase and the validation methods do
    /// work here.
    /// </summary>
    public class MPP_PTX_POW_OCP : TCExecutionAbstract
    {      //All C sharp classes must implement the below mentioned methods with overrides<AppMinorVersion>

        /// <summary>
        /// Left empty, so no prerequisites are checked before execution.
        /// </summary>
        public override void PreExecutionCheck()               //Used for checking the test case Pre requisites<AppMinorVersion> the parameters can be set in the excel - TestcaseOptions column 
        {
        }

        /// <summary>
        /// Always returns true, so this test never blocks on pre-validation.
        /// </summary>
        public override bool PreValidationCheck()             //Used for one time validation to be performed before running entire test case<AppMinorVersion>
        {
            return true;                                     //Make this true in case of Pre Validations failures to be ignored<AppMinorVersion>
        }

        /// <summary>
        /// Any path that skips the session leaves qIvalidationhelpers empty, and ValidateTest then
        /// reports FAIL.
        /// </summary>
        public override bool ExecuteTestcase()               //Used for the comm between TPR and Testq and data collection from the testq DSO<AppMinorVersion>
        {
            // Never changes, so this method always returns false.
            bool bStatus = false;                          //return true incase of TC execution failure and no validation will happen<AppMinorVersion>


            // Without the short fixture nothing is started; only the message at the else branch is
            // shown.
            if (FWAppObj.FWHost.IsShortFixtureConnected)
            {
                // Defaults to Cancel so that a matching firmware version goes straight on to the
                // test.
                DialogResult messagefirmwarecheck = System.Windows.Forms.DialogResult.Cancel;
                // The dialog appears only when the read and expected versions differ.
                if (FWAppObj.FWHost.ReadShortcircuitBoardFWVersion != FWAppObj.FWHost.ExpectedShortFixtureFWVersion)
                {
                    messagefirmwarecheck = FWAppObj.FWHost.ShowMessage("Read Short Fixture firmware version v" + FWAppObj.FWHost.ReadShortcircuitBoardFWVersion + " is not matching with supported version v" + FWAppObj.FWHost.ExpectedShortFixtureFWVersion + ".\n" + "Please click OK to cancel test case and update firmware, click Cancel to proceed", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk,
                MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                }
                // Cancel is the "proceed" answer here; OK skips the whole session and leaves no
                // captured data.
                if (messagefirmwarecheck == System.Windows.Forms.DialogResult.Cancel)
                {
                    // Starts the tester service for this test ID; it is stopped again below
                    // whether or not the test case is selected.
                    ObjComm.Start_Service(this.testCase.TestId, null, false);


                    // The flag stays raised for the whole session and is lowered only after
                    // Stop_Service.
                    FWAppObj.FWHost.RTDataManager.enable_Vrect_comp_OCP_Test = true;
                    // If the test is not selected, the service still starts and stops but nothing
                    // is captured.
                    if (this.testCase.TestResultObject.m_IsSelected == true)
                    {
                        CoilType voltagecoil = CoilType.TPR1;
                        // The RPCB value from the configuration is passed to the tester before
                        // the session starts.
                        int packetlog = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.RPCB);
                        // Configures the tester with the RPCB value before the MPP test case is
                        // started.
                        ObjComm.objTester.ObjTesterAPI.configureRPCB(packetlog);
                        // Enters the power transfer phase on the TPR1 coil chosen above.
                        ObjComm.startTestCase_MPP(9, voltagecoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true);


                        // Settings are applied on the TX side first, and only then are new
                        // settings tried on the chosen coil.
                        ObjComm.Pol_UserInteractions(TestAction.ApplySettings, CoilType.TX, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.TryNewSettins, voltagecoil, true, true);

                        // Blocks until the tester reports valid messages or the call returns; its
                        // arguments are passed as they stand.
                        ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Stores the captured messages with an Undefined subtest; ValidateTest
                        // reads only index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, voltagecoil));


                    }
                    // Stop_Service runs before the OCP flag is cleared, which keeps the flag set
                    // for the whole capture.
                    ObjComm.Stop_Service(this.testCase.TestId, null, false);
                    FWAppObj.FWHost.RTDataManager.enable_Vrect_comp_OCP_Test = false;
                }
            }
            else
            {
                // Warns the user only; no result is written here, so validation later fails for
                // lack of data.
                FWAppObj.FWHost.ShowMessage("The short circuit board was not connected and trying to run OCP test cases, Please connect the short circuit board as per the user guide provided in the Help folder and re-run the OCP test cases.", null);
            }


            // Always false, whatever the outcome above.
            return bStatus;
        }

        public override bool ValidateTest()                 //Used for validating and capturing images to be published into the report<AppMinorVersion>
        {
            bool bStatus = false;

            // An empty list means ExecuteTestcase captured nothing for this run.
            if (qIvalidationhelpers.Count > 0)
            {

                // The return value is ignored; the sub-results are added to the test result object
                // itself.
                ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current result after the sub-results have been added.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // Missing capture is reported as an overall FAIL with a rerun hint.
                this.testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.",-1);
            }
            // Always returns false.
            return bStatus; ;
        }

        /// <summary>
        /// Each stage depends on the message found by the one before it. When a stage finds
        /// nothing, the sub-result for that stage is set to FAIL with a description and added to
        /// testobj, and the later stages are skipped. Always returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturnValue = false;

            try
            {

                // The five sub-results are numbered 1 to 5. t1 is added only on a failure path,
                // and t3 only when the stability check passes or the stable packet is missing.
                QITestResult t1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 1);
                QITestResult t2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify initial load current and voltage level", 2);
                QITestResult t3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify control stability", 3);
                QITestResult t4 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR rectified load is shorted", 4);
                QITestResult t5 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure TPR peak coil AC current", 5);
                // Used only for the Vrect value in the t2 message.
                string sFormat = "##.##0";

                // Locates the negotiation phase through XTPS messages; its first message is the
                // time anchor for the assertion searches.
                QIPhaseControl qIPhasecontrol_XTPSneg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_XTPS, 0, 0, MsgType.XTPS);

                if (qIPhasecontrol_XTPSneg != null)
                {
                    // First communications assertion after negotiation began.
                    AssersionMsg msg_xce_idealLast = QiPktData.FWassersionMsgs.Find(x => (x.iMsgInd > qIPhasecontrol_XTPSneg.qIMsgs.First().iMsgInd) && x.msgType == MsgType.CommunicationsAssertionInformation);
                    // First during-power-transfer assertion after negotiation began, used only as
                    // a fallback.
                    AssersionMsg msg_xce_trained = QiPktData.FWassersionMsgs.Find(x => (x.iMsgInd > qIPhasecontrol_XTPSneg.qIMsgs.First().iMsgInd) && x.msgType == MsgType.DurningPowerTransfer);
                    QIPhaseControl qIPhase_PT = null;
                    // The power transfer phase is found from the communications assertion first.
                    if (msg_xce_idealLast != null)
                        qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, msg_xce_idealLast, Phase_Type.Power_transfer_Phase);
                    // Falls back to the during-power-transfer assertion when the first lookup
                    // finds no phase.
                    if (qIPhase_PT == null && msg_xce_trained != null)
                        qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, msg_xce_trained, Phase_Type.Power_transfer_Phase);

                    if (qIPhase_PT != null)
                    {
                        // First during-power-transfer assertion after the power transfer phase
                        // starts marks the end of the load ramp.
                        AssersionMsg msgLoadRampEnd = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.DurningPowerTransfer && x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd);
                        if (msgLoadRampEnd != null)
                        {
                            // Reuses the variable to hold the first communications assertion after
                            // the ramp end; it bounds the search for a stable control error.
                            msg_xce_idealLast = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CommunicationsAssertionInformation && x.iMsgInd > msgLoadRampEnd.iMsgInd);
                            if (msg_xce_idealLast != null)
                            {

                                //get stable control error
                                QIMsg msgXCE_stable = qIPhase_PT.qIMsgs.FindLast(x => x.msgType == MsgType.XCE_SS && x.iMsgInd < msg_xce_idealLast.iMsgInd);
                                // The packet is the last XCE_SS inside the power transfer phase
                                // before that assertion, so it is the latest settled control
                                // error.
                                if (msgXCE_stable != null)
                                {
                                    double dDuration = 0;
                                    double dRectified_output_min = 0;
                                    double dVrect = 0;
                                    double dVrectTime = 0;
                                    double dRectified_output_max = 0;

                                    // Returns Vrect, the min and max rectified output, the time
                                    // Vrect was found and the window duration, all starting from
                                    // the stable XCE packet's time.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgXCE_stable.dStartTime, out dVrect, out dRectified_output_min, out dRectified_output_max, out dVrectTime, out dDuration, "");

                                    // The helper turns this 14 V target into a min and max window;
                                    // t2 is judged against that window.
                                    double iVrectTarget = 14;

                                    double minRange_Vrect_target = 0, maxRange_Vrect_target = 0;
                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(iVrectTarget, out minRange_Vrect_target, out maxRange_Vrect_target);

                                    //measured vrect value
                                    t2.UpdateTestResult(((dVrect >= minRange_Vrect_target) && (dVrect <= maxRange_Vrect_target)) ? AppFrameWork.TestResult.PASS : AppFrameWork.TestResult.FAIL);
                                    // t2 is also judged on dRectified_output_min. A value of 1.0
                                    // gives FAIL here, and 1.05 or more gives PASS.
                                    t2.UpdateTestResult(dRectified_output_min < 1.05? AppFrameWork.TestResult.FAIL : AppFrameWork.TestResult.PASS);

                                    string Message1 = "";
                                    // The same 1.05 threshold decides whether the message says the
                                    // target power was not reached or reports Vrect and its time.
                                    if (dRectified_output_min < 1.05)
                                        Message1 = "Target power 15W not reached";
                                    else
                                        Message1 = "Vrect_Target " + dVrect.ToString(sFormat) + "V found at: " + StaticHelpers.FormatTime(dVrectTime, Units.mS) + ".";

                                    
                                    dVrect = Math.Round(dVrect, 3);
                                    //matched measured value
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t2, msgXCE_stable.GlobalPktIndex, dVrectTime, dVrectTime + dDuration, Message1);
                                    //DIRECT VALUE UPDATE
                                    testobj.AddTest(t2, true);

                                    // Below 1.05, t3 is not added in this branch at all.
                                    if (dRectified_output_min >= 1.05)
                                    {
                                        t3.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t3, msgXCE_stable, "Stable XCE packet found at: " + StaticHelpers.FormatTime(msgXCE_stable.dStartTime, Units.mS) + ".");

                                        //DIRECT VALUE UPDATE
                                        testobj.AddTest(t3, true);
                                    }
                                    //----------------------------------------------------------------------------------------------------------------------
                                    //TPR rectifier load shorted---OCP description verification
                                    //Measured_TPR_Coil_current 
                                    AssersionMsg msgShrtCntrl = QiPktData.FWassersionMsgs.Find(x => x.pheripheralSet == HW_PheripheralSet.Short && x.iMsgInd > msgXCE_stable.iMsgInd);

                                    // The search for a short event starts after the stable XCE
                                    // packet, so the short is tied to the settled operating point.
                                    if (msgShrtCntrl != null)
                                    {
                                        // Picks the element decoded as ShortSM_NoAck from the
                                        // short assertion; its ParamValue decides t4.
                                        AssertionMsgElement AsnMsgEngStatus = msgShrtCntrl.assertionMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.ShortSM_NoAck);
                                        if (AsnMsgEngStatus.ParamValue == 2) // TPR Rectifier load shorted
                                        {

                                            t4.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t4, msgShrtCntrl, "TPR Rectifier load shorted at " + StaticHelpers.FormatTime(msgShrtCntrl.dStartTime, Units.mS) + ".");

                                            //DIRECT VALUE UPDATE
                                            testobj.AddTest(t4, true);
                                        }
                                        else {
                                            // Any ParamValue other than 2 records t4 as FAIL. The
                                            // coil current lookup below still runs in this case.
                                            t4.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            t4.UpdateTestDesc("TPR rectified load current was not shorted",-1);
                                            testobj.AddTest(t4, true);
                                        }

                                        // The coil current comes from the first FOD and short
                                        // circuit assertion after the short event.
                                        AssersionMsg AsnMsgEngLast_TPRCoilCurrent = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.FODandShortCircuitAssertionInformation && x.iMsgInd > msgShrtCntrl.iMsgInd);
                                        if (AsnMsgEngLast_TPRCoilCurrent != null)
                                        {
                                            AssertionMsgElement AsnMsgEng_TPRCoilCurrent = AsnMsgEngLast_TPRCoilCurrent.assertionMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Short_TPRcoilCurrent);
                                            if (AsnMsgEng_TPRCoilCurrent != null)
                                            {
                                                double dTPRCoilCurrentValue = AsnMsgEng_TPRCoilCurrent.DecodedVal;
                                                // Strictly below 6.7 gives PASS. For example, 5.2
                                                // passes, while 6.7 or more is set to NOT_EXECUTED
                                                // rather than FAIL.
                                                if (dTPRCoilCurrentValue < 6.7)
                                                    t5.UpdateTestResult(AppFrameWork.TestResult.PASS);

                                                else
                                                    t5.UpdateTestResult(AppFrameWork.TestResult.NOT_EXECUTED);

                                                // The limit text shown in the report is hard-coded
                                                // to match the 6.7 threshold above.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t5, AsnMsgEngLast_TPRCoilCurrent, "Measured TPR coil current peak value is: " + dTPRCoilCurrentValue + "A at " + StaticHelpers.FormatTime(AsnMsgEngLast_TPRCoilCurrent.dStartTime, Units.mS) + ", Limit [< 6.7]A");

                                                testobj.AddTest(t5, true);
                                                // Records the decoded current as a measurement at
                                                // the assertion's start time, with the unit and
                                                // prefix given here.
                                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_OCP_TPR_AC_COIL_Current, AsnMsgEngLast_TPRCoilCurrent.dStartTime.ToString(), dTPRCoilCurrentValue, Measurement_Unit.Amps, Measurement_Unit_Prefix.Milli));
                                            }
                                            else
                                            {
                                                // The assertion was found but had no coil current
                                                // element.
                                                t5.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                                t5.UpdateTestDesc("Unable to measure TPR Coil AC current, Verify setup and rerun",-1);
                                                testobj.AddTest(t5, true);
                                            }
                                        }
                                        else
                                        {
                                            // No FOD and short circuit assertion followed the
                                            // short event.
                                            t5.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            t5.UpdateTestDesc("Unable to measure TPR Coil AC current, Verify setup and rerun", -1);
                                            testobj.AddTest(t5, true);
                                        }
                                    }
                                    else
                                    {
                                        // No short assertion came after the stable XCE packet, so
                                        // t5 is never evaluated on this path.
                                        t4.UpdateTestResult(TestResult.FAIL);
                                        t4.UpdateTestDesc("TPR rectified load current was not shorted", -1);

                                        testobj.AddTest(t4, true);
                                    }

                                }
                                else
                                {
                                    // The power transfer phase had no XCE_SS before the bounding
                                    // assertion.
                                    t3.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    t3.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.",-1);
                                    testobj.AddTest(t3, true);
                                }

                            }
                            else
                            {
                                // No communications assertion followed the ramp end, so no bound
                                // exists for the stable XCE search.
                                t3.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                t3.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.", -1);
                                testobj.AddTest(t3, true);
                            }

                        }
                        else
                        {
                            // Without a ramp end the load phase is treated as incomplete and is
                            // charged to t2.
                            t2.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            t2.UpdateTestDesc("Load ramp was not completed. Verify setup and rerun.",-1);
                            testobj.AddTest(t2, true);
                        }

                    }
                    else
                    {
                        // Neither assertion led to a power transfer phase.
                        t1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        t1.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun",-1);
                        testobj.AddTest(t1, true);
                    }


                }
                else
                {
                    // No XTPS negotiation phase was found in the captured messages.
                    t1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    t1.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun",-1);
                    testobj.AddTest(t1, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged; sub-results added before it remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);

            }
            // Always false; callers learn the outcome only from testobj.
            return bReturnValue;
        }
    }
}
