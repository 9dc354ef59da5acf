/*
 * Runs and grades a connected-load test at the maximum test coil. ExecuteTestcase drives the
 * tester through coil selection, slow fixed CE increments and user-interaction steps, waits for
 * captured messages and stores them in a QIvalidationhelper. ValidateTest passes the first stored
 * helper to ValidateSubTest, which builds up to five numbered sub-results: power transfer phase
 * found, advertised potential load power, load switched to a resistance derived from that power,
 * 40 CE packets, and load voltage staying at or below 13.7 V. The later checks run only if the
 * phase was found, and the CE and voltage checks run only if the load switch was seen.
 * AddStatusMsgs supplies the status prompt used while waiting for messages.
 */
using AppFrameWork;
using WelriNo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Connected_Load_Tests
{
    /// <summary>
    /// The inherited qIvalidationhelpers list links execution and validation: ExecuteTestcase fills
    /// it and ValidateTest reads it, so ExecuteTestcase must run first.
    /// </summary>
    class TEST_PTX_PDX_EPP_MAX_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns true, so no setup condition blocks the run.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        public TEST_PTX_PDX_EPP_MAX_001()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Paired with Stop_Service at the end, which runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // When the test is not selected, nothing is captured, so ValidateTest finds no helper
            // and takes its else branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.FWAppObj.FWHost.ShowMessage("If PT has External Power Supply, ensure to apply 2* times of Potential Power or more rated external power.");

                // The same coil value goes to selection, test start, the coil selection event and
                // the validation helper, so changing it here changes all four.
                AppFrameWork.CoilType coil = AppFrameWork.CoilType.eTestBarPocketTPR_MAX;
                // Clears state left by a previous test case before the coil is selected.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil);


                // Slow fixed CE increments are on only for the capture and are switched off after
                // the selected block.
                ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true, true);

                ObjComm.StartTestCase_V_1_3((int)TestCaseNamesEnumTPR.TEST_PTX_PDX_EPP_MAX_001, coil, SectionID.Connected_Load, true);
                ObjComm.Pol_UserInteractions(TestAction.UserActions, CoilType.eTestBarPocketTPR_1A, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Coil_Selection_Event, coil, true, true);

                // Blocks until the captured messages meet the wait criteria or the ten-minute
                // delay passes; AddStatusMsgs supplies the status element used meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.eStandAlone, coil));
            }
            // Sits outside the if, so the increment mode is reset even when the test was skipped.
            ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false, false);
            ObjComm.Stop_Service(testCase.TestId.ToString());
            bRetVal = true;
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // A non-empty list means ExecuteTestcase captured messages for this run.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the result the sub-tests produced so the final outcome goes through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {

                // With no capture and a result not already NA, the test is marked Error; an NA
                // result is left as it is.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bRetVal;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                // Five sub-results numbered 1 to 5; each is added to qITest only when its branch
                // is reached, so an early failure leaves later ones out of the report.
                QiDataResultsModel.QITestResult qITestPTM = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power transfer Phase", 1);
                QiDataResultsModel.QITestResult qITestTargetload = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Step to Target Load Power", 2);
                QiDataResultsModel.QITestResult qITestCE1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CE packets", 3);
                QiDataResultsModel.QITestResult qITestStep6 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor Load Voltage", 4);
                QiDataResultsModel.QITestResult qITestPotlaod = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Potential Load Power from Ptx to Self-Declaration Form", 5);
                double dloadvalue;
                // Target load resistance in ohms: 144 divided by the configured potential power;
                // for a value of 16 this gives 9, shown as "9ohms" in the descriptions below.
                dloadvalue = 144 / LordeLix.QIHelper.PotentialPowerValue;
                QIPhaseControl qIPhase;
                // Looks up the negotiation or power transfer phase using the target load; a null
                // result ends validation with only sub-result 1 reported, as Error.
                qIPhase = ObjComm.objhelper.GetExpectedQIphaseWithLoad(qIvalidationhelper, Phase_Type.eNegotiation_or_Power_Transfer_Phase, 0, 70, dloadvalue);
                if (qIPhase != null)
                {
                    qITestPTM.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPTM);
                    QIMsg qimsgcapab;
                    // Searches all captured messages, not only those in the phase, for the
                    // proprietary packet carrying the potential load power.
                    qimsgcapab = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.GP_TX_Proprietary_1, MsgDecodedEnum.PTXTestModePotentialLoadPower);
                    if (qimsgcapab != null)
                    {
                        var AdvertizedPotentialPower = ObjComm.objhelper.GetQIdecodedElement(qimsgcapab.iMsgElements, MsgDecodedEnum.PTXTestModePotentialLoadPower);
                        // Exact equality between the decoded and the configured value; any
                        // difference is reported as Error, not FAIL.
                        if (AdvertizedPotentialPower.DecodedVal == LordeLix.QIHelper.PotentialPowerValue)
                        {
                            qITestPotlaod.UpdateTestResult(TestResult.PASS);
                            qITestPotlaod.UpdateTestDesc(string.Format("The potential Load power retrieved from PT is [{0}W] equal to the advertised Potential Load Power level [{1}W]", AdvertizedPotentialPower.DecodedVal, LordeLix.QIHelper.PotentialPowerValue));
                        }
                        else
                        {
                            qITestPotlaod.UpdateTestResult(TestResult.Error);
                            qITestPotlaod.UpdateTestDesc(string.Format("The potential Load power retrieved from PT is [{0}W] not equal to the advertised Potential Load Power level [{1}W]", AdvertizedPotentialPower.DecodedVal, LordeLix.QIHelper.PotentialPowerValue));
                        }
                        // The decoded value is recorded as a measurement whether it matched or
                        // not, stamped with the packet's start time.
                        this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.eTxTestModePotentialLoadPower, qimsgcapab.dStartTime.ToString(), AdvertizedPotentialPower.DecodedVal, Measurement_Unit.Binary_Value_W, Measurement_Unit_Prefix.Unit));
                    }
                    else
                    {
                        qITestPotlaod.UpdateTestResult(TestResult.Error);
                        qITestPotlaod.UpdateTestDesc("Tester unable to send SRQ/gp packet.");
                    }

                    // Sub-result 5 is added before sub-result 2, so report order differs from the
                    // numbering.
                    qITest.AddTest(qITestPotlaod);


                    List<AssersionMsg> templist;
                    // Only assertion messages after the phase's first message are searched for the
                    // load switch; First() throws on an empty phase list, and the catch below logs
                    // it.
                    templist = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > qIPhase.qIMsgs.First().dStartTime);
                    AssersionMsg qimsgloadpkt;
                    // Looks for a load message that set dloadvalue successfully; null means the
                    // switch was not seen and sub-results 3 and 4 are never built into the report.
                    qimsgloadpkt = ObjComm.objhelper.GetloadMessage(templist, dloadvalue, EloadMode.eSetandSuccess);

                    if (qimsgloadpkt != null)
                    {
                        qITestTargetload.UpdateTestResult(TestResult.PASS);
                        qITestTargetload.UpdateTestDesc("TPR_MP1B Switched its load to " + dloadvalue.ToString("0.##") + "ohms at " + StaticHelpers.FormatTime(qimsgloadpkt.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestTargetload, qimsgloadpkt.GlobalPktIndex, qimsgloadpkt.dStartTime, qimsgloadpkt.dStopTime);
                        qITest.AddTest(qITestTargetload);

                        /******** CE packers sent from Load1 to 40 packets ****************/
                        List<QIMsg> qimsg40CE = ObjComm.objhelper.GetCEMsgswithExpectedValues(qIPhase.qIMsgs, qIPhase.qIMsgs.First().iMsgInd, new List<int> { -1, 0, 1 }, 40);
                        // The helper was asked for 40 CE packets with values -1, 0 or 1 counted
                        // from the phase start; fewer than 40 is an Error.
                        if (qimsg40CE.Count >= 40)
                        {
                            qITestCE1.UpdateTestResult(TestResult.PASS);
                            qITestCE1.UpdateTestDesc("Tester sent 40 CE packets containing -1,0,1");
                            // The mapped timing spans the first to the last matched CE packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestCE1, qimsg40CE.First().GlobalPktIndex, qimsg40CE.First().dStartTime, qimsg40CE.Last().dStopTime);
                        }
                        else
                        {
                            qITestCE1.UpdateTestResult(TestResult.Error);
                            qITestCE1.UpdateTestDesc("Tester unable to send atleast 40 CE packets containing -1,0,1");
                        }
                        qITest.AddTest(qITestCE1);
                        /*********** Measure the Vr "BSUT exceeded 13.7 V" *******************/
                        double dVBSUT = 0;

                        // The first CE_Complex_Error_3 assertion strictly between the start times
                        // of the phase's first and last messages anchors the voltage check; none
                        // found means Error.
                        AssersionMsg CeInRange = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.CE_Complex_Error_3 && x.dStartTime < qIPhase.qIMsgs.Last().dStartTime && x.dStartTime > qIPhase.qIMsgs.First().dStartTime);
                        if (CeInRange != null)
                        {
                            // 29.4 * 4 is 117.6 in the capture's time units. If the power transfer
                            // phase ends sooner than that after the first CE_Complex_Error_3, the
                            // step is marked as an error, but the loop below can still turn it
                            // into a fail.
                            if (qIPhase.qIMsgs.Last().dStopTime - CeInRange.dStartTime < 29.4 * 4)
                            {
                                qITestStep6.UpdateTestResult(TestResult.Error);
                                qITestStep6.UpdateTestDesc("BSUT detached while regulating voltage in final step");
                            }
                            // Only Set_Power_Control_Limit_3 packets in the phase after the anchor
                            // are checked, in list order.
                            List<QIMsg> templistsetload = qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Set_Power_Control_Limit_3 && x.dStartTime > CeInRange.dStartTime);
                            foreach (QIMsg qi in templistsetload)
                            {
                                // Averages the measured Vr reading 0.1 after each packet's stop
                                // time over a 0.01 window; an average of 13.75, for example,
                                // exceeds the limit and fails the step.
                                dVBSUT = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((RT_Measurement_Categories.eMeasuredVreading), qi.dStopTime + 0.1, 0.01);
                                if (dVBSUT > 13.7)
                                {
                                    qITestStep6.UpdateTestDesc("BSUT exceeded 13.7V measured Vr is " + dVBSUT.ToString("0.0000") + "V at " + StaticHelpers.FormatTime(qi.dStopTime + 0.1));
                                    qITestStep6.UpdateTestResult(TestResult.FAIL);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestStep6, qi.GlobalPktIndex, qi.dStartTime, qi.dStopTime);


                                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.eMeasuredVreading, qi?.dStopTime.ToString(), dVBSUT, Measurement_Unit.Volt, Measurement_Unit_Prefix.Unit));

                                    // Stops at the first reading over 13.7, so only that reading
                                    // is recorded.
                                    break;
                                }
                            }
                            // The error set by the timing check above is kept, so a short final
                            // step does not end as a pass when no reading exceeds 13.7 V.
                            if (qITestStep6.TestResult != TestResult.FAIL && qITestStep6.TestResult != TestResult.Error)
                            {
                                qITestStep6.UpdateTestResult(TestResult.PASS);
                                qITestStep6.UpdateTestDesc("BSUT does not exceeded 13.7V in Step6.");
                                // The recorded value is the last reading taken, or 0 when no
                                // packet followed the anchor; in that case the nullable time is
                                // null and the measurement carries no timestamp.
                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.eMeasuredVreading, (templistsetload?.LastOrDefault()?.dStopTime + 0.1).ToString(), dVBSUT, Measurement_Unit.Volt, Measurement_Unit_Prefix.Unit));

                            }


                        }
                        else
                        {
                            qITestStep6.UpdateTestResult(TestResult.Error);
                            qITestStep6.UpdateTestDesc("TPR unable to send CE's with (0 ~ 3) for attempting Ul");
                        }

                        // Sub-result 4 is added on every path once the load switch was found,
                        // including the Error cases.
                        qITest.AddTest(qITestStep6);
                    }
                    else
                    {
                        // Tester unable to send load packet with target value.
                        qITestTargetload.UpdateTestResult(TestResult.Error);
                        // Marked Error rather than FAIL, and the text asks for a setup check and
                        // re-run.
                        qITestTargetload.UpdateTestDesc("TPR_MP1B unable to switch its load to " + dloadvalue.ToString("0.##") + "ohms.verify setup and re-run.");
                        qITest.AddTest(qITestTargetload);
                    }
                }
                else
                {
                    //unable to identify power transfer phase
                    qITestPTM.UpdateTestResult(TestResult.Error);
                    qITestPTM.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with minimum CE packets and unable to switch to Target load power.");
                    qITest.AddTest(qITestPTM);
                }
            }
            catch (Exception Exp)
            {
                // Exceptions are only logged; sub-results already added stay, later ones are not
                // added, and bRetVal is returned unchanged.
                FWAppObj.FWHost.WriteToDebugLogger((DebugModeType.DynamicLog), this.testCase.TestId + "  --> ValidateTest()" + Exp?.ToString());
            }
            return bRetVal;
        }
        /// <summary>
        /// Builds the single status element passed to waitforvalidMsgs in ExecuteTestcase, keyed on
        /// ID_PRU_Static_Data_3 with the decoded flag; the two strings set below are its texts for
        /// the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> setvtgdecodeVals = new List<StatusMessageElement>();
            StatusMessageElement status = new StatusMessageElement(MsgType.ID_PRU_Static_Data_3, false, 1, MsgDecodedEnum.BasicIDSfdmDesInformationFlag);
            status.strReceivedExpData = "Tester established Communication with BSUT, Monitor Load voltage.";
            status.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            setvtgdecodeVals.Add(status);
            return new StatusMessage(setvtgdecodeVals, 1);
        }

    }
}
