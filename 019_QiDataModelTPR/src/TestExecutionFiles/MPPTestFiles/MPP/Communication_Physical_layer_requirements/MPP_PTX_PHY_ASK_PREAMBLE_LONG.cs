/*
 * Runs an MPP session the same way as the Fclk test, placing the top transmitter, swapping in the
 * coil and collecting the capture. It then grades the ASK preamble length of packets in the
 * identification/configuration, negotiation and power-transfer phases for the two sets titled
 * 128kHz and 360kHz, plus a load step, a stable operating point and rectified voltage and power.
 * ExecuteTestcase fills qIvalidationhelpers, which ValidateTest reads afterwards, grading only the
 * first entry. Each preamble step is delegated to Verify_ASKPreambleLength with the same expected
 * length. The phase lookups are nested: finding the 128kHz power-transfer phase that contains a
 * REQ gates every 360kHz step and the electrical checks. Vrect and Prect are also pushed into the
 * test case's measurement list.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    /// <summary>
    /// Inherits the service calls, ObjComm, testCase and qIvalidationhelpers from
    /// TCExecutionAbstract; the class declares no fields of its own.
    /// </summary>
    public class MPP_PTX_PHY_ASK_PREAMBLE_LONG : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Always returns true, so this override never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the capture for this test ID. Stop still runs for
        /// an unselected case, when nothing is captured and qIvalidationhelpers stays unchanged.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testexecutionstatus = false;

            ObjComm.Start_Service(testCase.TestId);



            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType coilTyipeUnderTest = CoilType.Taoglas_1Coil;

                // Same call as in the Fclk test except for the first argument, which is 4 here.
                ObjComm.startTestCase_MPP(4, coilTyipeUnderTest, MPP_TestCase_Phase.PowerTransfer_In_Progress, true, true, null, 1, 0, false, true);

                // Placement runs before the swap; placement passes NoCoil, while the swap names
                // the coil under test.
                ObjComm.Pol_UserInteractions(TestAction.PolAction_PlaceTopTXOn, CoilType.NoCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PolAction_CoilswapToTopTXbtmRX, coilTyipeUnderTest, true, true, false);

                // Waits for valid messages counted from ObjComm.iFWmsupdateCount; Getupdatedmsgs
                // on the next line supplies the capture that validation reads.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestFail, coilTyipeUnderTest));

            }


            ObjComm.Stop_Service(testCase.TestId);
            return testexecutionstatus;
        }

        /// <summary>
        /// Grades only the first captured helper; when nothing was captured, the result object is
        /// left untouched.
        /// </summary>
        public override bool ValidateTest()
        {
            bool testexecutionstatus = false;


            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own TestResult back into UpdateTestResult after all
                // sub-steps were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }


            return testexecutionstatus;
        }

        /// <summary>
        /// Verdicts go into testobj; validationStatus is never changed, so the method returns false
        /// whatever the outcome.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool validationStatus = false;
            try
            {
                // Eleven sub-results are built. Titles carry numbers 1 to 9, and the Vrect and
                // Prect results take 5 and 6 as well. Variable names don't follow the titles
                // (TestResultPwrTxType is the 128kHz ID preamble step and TestResultHostAckTime
                // the 360kHz PT step), so match steps by title.
                QITestResult TestResultPowerTransferPhase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish communication with PTx", 1);
                QITestResult TestResult15WSetup = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power level 15W", 2);
                QITestResult TestResultPwrTxType = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ASK packet preamble length in 128kHz  ID Phases", 3);
                QITestResult TestResultConfigCollation = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ASK packet preamble length in 128kHz  NEG Phases", 4);
                QITestResult TestResultcursentCollation = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ASK packet preamble length in 128kHz  PT Phases", 5);

                QITestResult TestResultPollingFrequency = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ASK packet preamble length in 360kHz ID Phases", 6);
                QITestResult TestResultConRContrl = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ASK packet preamble length in 360kHz NEG Phases", 7);
                QITestResult TestResultHostAckTime = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ASK packet preamble length in 360kHz PT Phases", 8);
                QITestResult TestResultCollationLoadModulation = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer reaches stable operating point", 9);
                QITestResult TestResultVRECTStable = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Vrect", 5);
                QITestResult TestResultPRECTStable = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Prect", 6);

                // If no power-transfer phase is found, only step 1 is recorded, as INCOMPLETE, and
                // every other step is absent from the report.
                var PtPhase_QiPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, iIndex: 0);

                if (PtPhase_QiPhase != null)
                {
                    // Looks up the load message for the value 15000 in resistive mode, which must
                    // be followed by a later Rx_IloadasInstructed. Step 2 is added once after both
                    // branches. A missing follow-up and a missing load message give INCOMPLETE
                    // with different descriptions.
                    var loadramp = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000, EloadMode.ResistiveMode);
                    if (loadramp != null)
                    {
                        var Irect_after_laodRampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadramp.iMsgInd && x.msgType == MsgType.Rx_IloadasInstructed);
                        if (Irect_after_laodRampEnd != null)
                        {
                            TestResult15WSetup.UpdateTestResult(TestResult.PASS);
                            // This mapping overload takes the message itself rather than its index
                            // and times.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult15WSetup, Irect_after_laodRampEnd, "Load current changed 1071mA at " + StaticHelpers.FormatTime(Irect_after_laodRampEnd.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            TestResult15WSetup.UpdateTestResult(TestResult.INCOMPLETE);
                            TestResult15WSetup.UpdateTestDesc($"Load ramp not complete to 1071mA");
                        }

                    }
                    else
                    {
                        TestResult15WSetup.UpdateTestResult(TestResult.INCOMPLETE);
                        TestResult15WSetup.UpdateTestDesc($"Load current change 1071mA not found, verify setup and rerun");
                    }

                    testobj.AddTest(TestResult15WSetup);


                    // Three lookups at index 0. The ID/config and negotiation phases use no
                    // expected message (default MsgType), and the power-transfer phase must
                    // contain a REQ. That last lookup differs from PtPhase_QiPhase, which has no
                    // message filter.
                    QIPhaseControl ConFigPktDetails128k = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, iIndex: 0, ExpectedmsginPhase: default(AppFrameWork.MsgType));
                    QIPhaseControl CollPktDetails128k = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, iIndex: 0, ExpectedmsginPhase: default(AppFrameWork.MsgType));
                    QIPhaseControl CpReqPktDetails128k = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, iIndex: 0, ExpectedmsginPhase: AppFrameWork.MsgType.REQ);


                    // A missing ID or negotiation phase gives INCOMPLETE for its own step only;
                    // neither gates any other step.
                    if (ConFigPktDetails128k != null)
                    {
                        // 26 is the expected preamble length; the helper records the verdict.
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(ConFigPktDetails128k.qIMsgs, TestResultPwrTxType, 26);
                        testobj.AddTest(TestResultPwrTxType);
                    }
                    else
                    {
                        TestResultPwrTxType.UpdateTestResult(TestResult.INCOMPLETE);
                        TestResultPwrTxType.UpdateTestDesc($"ID&Config packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(TestResultPwrTxType);
                    }


                    if (CollPktDetails128k != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(CollPktDetails128k.qIMsgs, TestResultConfigCollation, 26);
                        testobj.AddTest(TestResultConfigCollation);

                    }
                    else
                    {
                        TestResultConfigCollation.UpdateTestResult(TestResult.INCOMPLETE);
                        TestResultConfigCollation.UpdateTestDesc($"128kHz Negotiation packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(TestResultConfigCollation);
                    }


                    // The REQ power-transfer phase gates the rest. When it is missing, step 5 is
                    // INCOMPLETE, and steps 6 to 9, Vrect and Prect are not recorded at all.
                    if (CpReqPktDetails128k != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(CpReqPktDetails128k.qIMsgs, TestResultcursentCollation, 26);
                        testobj.AddTest(TestResultcursentCollation);

                        // The 360kHz ID and negotiation lookups pass the REQ phase's index as
                        // iIndex. The 360kHz power-transfer lookup uses 0 with no message filter,
                        // the same arguments that produced PtPhase_QiPhase.
                        QIPhaseControl ConFigPktDetails360k = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, iIndex: CpReqPktDetails128k.index, ExpectedmsginPhase: default(AppFrameWork.MsgType));
                        QIPhaseControl CollPktDetails360k = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, iIndex: CpReqPktDetails128k.index, ExpectedmsginPhase: default(AppFrameWork.MsgType));
                        QIPhaseControl CpReqPktDetails360k = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, iIndex: 0);

                        if (ConFigPktDetails360k != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(ConFigPktDetails360k.qIMsgs, TestResultPollingFrequency, 26);
                            testobj.AddTest(TestResultPollingFrequency);

                        }
                        else
                        {
                            TestResultPollingFrequency.UpdateTestResult(TestResult.INCOMPLETE);
                            TestResultPollingFrequency.UpdateTestDesc($"ID&Config packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(TestResultPollingFrequency);
                        }


                        if (CollPktDetails360k != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(CollPktDetails360k.qIMsgs, TestResultConRContrl, 26);
                            testobj.AddTest(TestResultConRContrl);

                        }
                        else
                        {
                            TestResultConRContrl.UpdateTestResult(TestResult.INCOMPLETE);
                            TestResultConRContrl.UpdateTestDesc($"360kHz Neg phase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(TestResultConRContrl);
                        }


                        // A missing 360kHz power-transfer phase gives step 8 INCOMPLETE and skips
                        // the electrical block entirely.
                        if (CpReqPktDetails360k != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(CpReqPktDetails360k.qIMsgs, TestResultHostAckTime, 26);
                            testobj.AddTest(TestResultHostAckTime);

                            #region Configured Load vs RecVtge / Recieved Power
                            // Takes the first Rx_IloadasInstructed anywhere in the capture, not
                            // the one after the 15000 load message checked earlier; the step 2
                            // outcome does not feed this block.
                            var loadRamp = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Rx_IloadasInstructed);
                            // When no Rx_IloadasInstructed exists, the stable point is INCOMPLETE.
                            // A missing XCEV_SentReceived or XCE packet below gives FAIL instead.
                            if (loadRamp != null)
                            {
                                var xcev = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRamp.iMsgInd && x.msgType == MsgType.XCEV_SentReceived);
                                if (xcev != null)
                                {
                                    // Searches the packets of PtPhase_QiPhase, the unfiltered
                                    // power-transfer phase found first, not CpReqPktDetails360k.
                                    var qiPkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(PtPhase_QiPhase.qIMsgs, xcev);
                                    if (qiPkt != null)
                                    {
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResultCollationLoadModulation, qiPkt,"Power level stable operating point found at " + StaticHelpers.FormatTime(qiPkt.dStartTime, Units.MILLI));
                                        TestResultCollationLoadModulation.UpdateTestResult(TestResult.PASS);
                                        testobj.AddTest(TestResultCollationLoadModulation);

                                        double maxVrect = 0, minVrect = 0, msgPTX = 0, NDLS = 0, NDLR = 0;
                                        // Fills five values from the XCE packet's start time.
                                        // maxVrect and msgPTX are graded, while NDLS and NDLS +
                                        // NDLR become the start and stop passed to the mapping;
                                        // minVrect and NDLR are not graded.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(qiPkt.dStartTime, out maxVrect, out minVrect, out msgPTX, out NDLS, out NDLR);

                                        // Only the maximum is compared, against an inclusive
                                        // limit: 13.7 V passes and 13.69 V fails.
                                        TestResultVRECTStable.UpdateTestResult((maxVrect >= 13.7) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResultVRECTStable, qiPkt.GlobalPktIndex, NDLS, NDLS + NDLR, "Measured Vrect is " + maxVrect.ToString("##.###") + "V, Limit [VRECT ≥ 13.7V]");
                                        testobj.AddTest(TestResultVRECTStable);

                                        // Records maxVrect as an MPP_QiV_Ripple measurement in
                                        // volts, labelled with NDLS as text. It is added whether
                                        // or not the limit passed.
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_QiV_Ripple,
                                                                                                          (NDLS).ToString(),
                                                                                                          Convert.ToDouble(maxVrect),
                                                                                                          Measurement_Unit.Volt,
                                                                                                          Measurement_Unit_Prefix.None));



                                        // Inclusive limit on power: 14.6 W passes and 14.59 W
                                        // fails. It maps to the same NDLS span as Vrect.
                                        TestResultPRECTStable.UpdateTestResult((msgPTX >= 14.6) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResultPRECTStable, qiPkt.GlobalPktIndex, NDLS, NDLS + NDLR, "Measured Prect is " + StaticHelpers.FormatPower(msgPTX,Units.None) + ", Limit [Prect ≥ 14.6W]");
                                        testobj.AddTest(TestResultPRECTStable);


                                        // Records msgPTX as an MPP_QiP_Ripple measurement in watts
                                        // with the same NDLS label, regardless of the verdict
                                        // above.
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_QiP_Ripple,
                                                                    (NDLS).ToString(),
                                                                     Convert.ToDouble(msgPTX),
                                                                     Measurement_Unit.Watt,
                                                                     Measurement_Unit_Prefix.None));
                                    }
                                    else
                                    {
                                        TestResultCollationLoadModulation.UpdateTestResult(TestResult.FAIL);
                                        TestResultCollationLoadModulation.UpdateTestDesc($"Power level stable operating point was not found, Verify setup and rerun");
                                        testobj.AddTest(TestResultCollationLoadModulation);
                                    }
                                }
                                else
                                {
                                    TestResultCollationLoadModulation.UpdateTestResult(TestResult.FAIL);
                                    TestResultCollationLoadModulation.UpdateTestDesc($"Power level stable operating point was not found, Verify setup and rerun");
                                    testobj.AddTest(TestResultCollationLoadModulation);
                                }
                            }
                            else
                            {
                                TestResultCollationLoadModulation.UpdateTestResult(TestResult.INCOMPLETE);
                                TestResultCollationLoadModulation.UpdateTestDesc($"1071mA configuration was failed, Verify setup and rerun");
                                testobj.AddTest(TestResultCollationLoadModulation);
                            }
                            #endregion
                        }
                        else
                        {
                            TestResultHostAckTime.UpdateTestResult(TestResult.INCOMPLETE);
                            TestResultHostAckTime.UpdateTestDesc($"360kHz PTPhase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(TestResultHostAckTime);
                        }
                    }
                    else
                    {
                        TestResultcursentCollation.UpdateTestResult(TestResult.INCOMPLETE);
                        TestResultcursentCollation.UpdateTestDesc($"128kHz PTphase packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(TestResultcursentCollation);
                    }
                }
                else
                {
                    TestResultPowerTransferPhase.UpdateTestResult(TestResult.INCOMPLETE);
                    TestResultPowerTransferPhase.UpdateTestDesc($"Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(TestResultPowerTransferPhase);
                }


            }
            catch (Exception ex)
            {
                // Any exception ends validation and is only logged. Sub-results added before it
                // stay in testobj, and the remaining steps are missing from the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleMode, $"{testCase.TestId} --> ValidateSubtest(){ex}");

            }
            return (validationStatus);
        }
    }
}
