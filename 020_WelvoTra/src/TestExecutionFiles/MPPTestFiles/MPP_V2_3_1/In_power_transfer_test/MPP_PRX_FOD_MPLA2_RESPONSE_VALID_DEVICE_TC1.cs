/*
 * Runs one test pass that logs packets through the power transfer phase and then grades
 * foreign-object power loss from the captured packets. ExecuteTestcase starts the service, waits
 * for messages and stores them as one validation helper. ValidateTest passes that helper to
 * ValidateSubTest. ValidateSubTest requires a valid ping phase, a power transfer phase, a
 * control-stable assertion and no stamped MSR packet after it. It then requires the configured
 * count of PLA 2 packets after that point and splits them by Prect above or at most 10. For each
 * group, CalculatePFOValues derives per-packet PFO from FOD statistics assertions and
 * VerifyPFORange grades it; the low-Prect average is also stored as a dependency field for later
 * test cases.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.In_power_transfer_test
{
    /// <summary>
    /// FOD calibration for MPLA2 responses
    /// </summary>
    internal class MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_TC1: TCExecutionAbstract
    {
        /// <summary>
        /// Number of PLA 2 packets to collect
        /// </summary>
        readonly int requiredPLA2Count = 0;
        /// <summary>
        /// Sets up communication and helper state and fixes the readonly requiredPLA2Count at 40,
        /// which ValidateSubTest passes on as the PLA 2 packet count to verify.
        /// </summary>
        public MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_TC1()
        {


            
                ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // MPP_Helper is accessed through its type name, so this flag is shared static state,
            // and constructing this test case sets it for every other user of that helper.
            MPP_Helper.isMultipleCondition = true;
            /** DONOT Change this without Approval 
              * 40 MPLA2 packets are required for AFA M Training
              */
            requiredPLA2Count = 40;
        }
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Starts the test aand executes the test case
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool executionStatus = false;
            
                // Stop_Service below runs only if nothing between here and there throws.
                ObjComm.Start_Service(testCase.TestId);
            
            //Wait for power transfer
            //20 Minutes is the max time given by FW, and its increased as per enabled calibration loops

            int powerTransferTimeOut = ObjComm.QITimingParameters._20_MinutesDelay * MPP_Helper.noOfTestCaseSel;


          
                // Starts packet logging; the timeout computed above scales the 20-minute delay by
                // MPP_Helper.noOfTestCaseSel, e.g. with three selected cases the wait may last up
                // to three times that delay.
                ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.LogPacketsPhase);
          
            // Every message gathered here goes into a single validation helper, which is the only
            // input ValidateTest reads.
            ObjComm.waitforvalidMsgs(10, powerTransferTimeOut, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            //Gets all the captured msgs
            //Note: since we are waiting only for 10 sec, the control phase might not stabilize        
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

          
                ObjComm.Stop_Service(testCase.TestId);
          

            // The outcome of the run is recorded on the test result objects during validation, not
            // in this return value.
            return executionStatus;
        }

        /// <summary>
        /// No pre-validation is needed for this test case.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Validates All packets necessary for this test case.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool validationStatus = false;

            // Only the first helper is validated, and ExecuteTestcase adds one helper per run.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Writes back the result that UpdateMainTestRes left on the same object inside
                // ValidateSubTest's finally block.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone_UserTerminated);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun.", -1);
            }
            return validationStatus;
        }
        /// <summary>
        /// Validates the passed subtest name
        /// *NOTE* This method can be used if it is necessary to validate a test multiple times or out of validation order.
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool validationStatus = false;

            // The five subtests are numbered 1 to 5; only the ones added to subtestList reach the
            // main result.
            QITestResult PFOAvgTest = new QITestResult("Verify average_PFO_1 (Prect > 10 W) is within range", 1);
            QITestResult PFOValuesTest = new QITestResult("Verify PFO Values (Prect > 10 W) is within range", 2);

            QITestResult PFOAvgTest2 = new QITestResult("Verify average_PFO_2 (Prect <= 10 W) is within range", 3);
            QITestResult PFOValuesTest2 = new QITestResult("Verify PFO Values (Prect <= 10 W) is within range", 4);


            QITestResult PLA2PktTest = new QITestResult("Verify PLA_2 data packets recorded", 5);

            // Every exit path, including early returns and exceptions, ends in the finally block,
            // which publishes whatever this list holds at that moment.
            List<QITestResult> subtestList = new List<QITestResult>();
            try
            {
                // If the ping phase fails, PLA2PktTest carries that failure and is the only
                // subtest reported.
                validationStatus = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(new List<QITestResult> { PLA2PktTest }, QiPktData, OperatingFrequency.Operating_Frequency);
                if (!validationStatus)
                {

                    subtestList.Add(PLA2PktTest);
                    return validationStatus;
                }

                //Gets the ControlPhase packets
                QIPhaseControl prxPhase = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.Power_transfer_Phase, OperatingFrequency.Operating_Frequency);

                if (prxPhase == null)
                {
                    PLA2PktTest.UpdateTestResult(TestResult.NotDone_UserTerminated);
                    PLA2PktTest.UpdateTestDesc("TPT failed to log power transfer phase",- 1);
                    subtestList.Add(PLA2PktTest);
                    return validationStatus;
                }

                // This assertion marks the point where control stabilized, and its message index
                // is the lower bound for both the MSR search and the PLA 2 packet count below.
                AssersionMsg xceStable = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(prxPhase.assertMsgs, MsgType.xInternalControlInformation, -1, -1);

                //If control doesn't stabilize, stop verifying further and return
                if (xceStable == null)
                {

                    // A new object replaces the PLA 2 subtest but keeps ID 5, so only one result
                    // with that ID is ever reported.
                    PLA2PktTest = new QITestResult("Verify control stabilizes", 5);
                    PLA2PktTest.UpdateTestResult(TestResult.NotDone_UserTerminated);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(PLA2PktTest, prxPhase, "Control did not stabilize");
                    subtestList.Add(PLA2PktTest);


                }
                else
                {
                    // Finding a stamped MSR packet after stabilization sends control to the
                    // failure branch below; only its absence lets the PFO checks run.
                    var mSRMessage = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(prxPhase.qIMsgs, MsgType.ReceiverStatus, MsgDecodedEnum.Mp57_StampedMSR, 
                        MsgCategory.AFAMTraining, -1, xceStable.iMsgInd);

                    if (mSRMessage == null)
                    {
                        List<QIMsg> pla2List;

                        // On success pla2List holds the PLA 2 packets counted after the stable
                        // point; on failure PLA2PktTest carries the reason and is reported alone.
                        bool pktCountStatus = ObjComm.obj_MPPhelper_2_2.VerifyPktCntWithMsgType(PLA2PktTest, prxPhase.qIMsgs, out pla2List, MsgType.Power_Loss_Accounting_2,
                            xceStable.iMsgInd,-1, requiredPLA2Count);
                        if (pktCountStatus)
                        {

                            // A packet without a Prect element lands in neither group. For
                            // example, Prect 10.5 goes to this group and Prect 10.0 goes to the
                            // next one.
                            var pla2PrectGreaterThan10 = pla2List.Where(x =>
                            {
                                var prectElement = x.iMsgElements.Find(prect => prect.msgDecoded == MsgDecodedEnum.Mp58_Prect);

                                if (prectElement == null)
                                    return false;

                                return prectElement.DecodedVal > 10;
                            }).ToList();

                            var pla2PrectLessThan10 = pla2List.Where(x =>
                            {
                                var prectElement = x.iMsgElements.Find(prect => prect.msgDecoded == MsgDecodedEnum.Mp58_Prect);

                                if (prectElement == null)
                                    return false;

                                return prectElement.DecodedVal <= 10;
                            }).ToList();

                            // Each group is graded only if it has packets and CalculatePFOValues
                            // produced at least one value, so a group can go unreported without
                            // failing the test.
                            if (pla2PrectGreaterThan10.Count > 0)
                            {
                                var (average_PFO_1, PFO_1_Values) = CalculatePFOValues(PFOAvgTest, pla2PrectGreaterThan10, prxPhase);

                                if (PFO_1_Values.Count > 0)
                                {
                                    // Both subtests are mapped to the span from the group's first
                                    // packet start to its last packet stop; the non-empty check
                                    // above keeps FirstOrDefault from returning null.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PFOAvgTest, pla2PrectGreaterThan10.FirstOrDefault().GlobalPktIndex, pla2PrectGreaterThan10.FirstOrDefault().dStartTime,
                                            pla2PrectGreaterThan10.LastOrDefault().dStopTime, "");

                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PFOValuesTest, pla2PrectGreaterThan10.FirstOrDefault().GlobalPktIndex, pla2PrectGreaterThan10.FirstOrDefault().dStartTime,
                                              pla2PrectGreaterThan10.LastOrDefault().dStopTime, "");


                                    // Passing true selects the wider limits of plus or minus 285
                                    // mW.
                                    VerifyPFORange(average_PFO_1, PFO_1_Values, PFOAvgTest, PFOValuesTest, xceStable, true);
                                    subtestList.Add(PFOAvgTest);
                                    subtestList.Add(PFOValuesTest);
                                }

                            }

                            if (pla2PrectLessThan10.Count > 0)
                            {
                                // Despite the _1 names, these variables hold the average and
                                // values for the Prect at most 10 group.
                                var (average_PFO_1, PFO_1_Values) = CalculatePFOValues(PFOAvgTest2, pla2PrectLessThan10, prxPhase);

                                if (PFO_1_Values.Count > 0)
                                {
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PFOAvgTest2, pla2PrectLessThan10.FirstOrDefault().GlobalPktIndex, pla2PrectLessThan10.FirstOrDefault().dStartTime,
                                            pla2PrectLessThan10.LastOrDefault().dStopTime, "");

                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PFOValuesTest2, pla2PrectLessThan10.FirstOrDefault().GlobalPktIndex, pla2PrectLessThan10.FirstOrDefault().dStartTime,
                                              pla2PrectLessThan10.LastOrDefault().dStopTime, "");


                                    VerifyPFORange(average_PFO_1, PFO_1_Values, PFOAvgTest2, PFOValuesTest2, xceStable, false);

                                    // Only the low-Prect average is stored, and the indexer
                                    // overwrites any earlier value under this key.
                                    testCase.testDependencyFields[EnumHelper.GetEnumDescription(TestCaseDependencyFieldName.PFO_For_Food_Vol_Calibration)] = average_PFO_1;

                                    subtestList.Add(PFOAvgTest2);
                                    subtestList.Add(PFOValuesTest2);

                                }
                            }


                        }
                        else
                        {
                            subtestList.Add(PLA2PktTest);
                        }
                    }
                    else
                    {
                        PLA2PktTest = new QITestResult("Verify control stabilize after MSR packet", 5);
                        PLA2PktTest.UpdateTestResult(TestResult.NotDone_UserTerminated);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA2PktTest, mSRMessage,
                            "TPT failed to control stabilize after MSR packet received");
                        subtestList.Add(PLA2PktTest);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the method returns whatever
                // validationStatus held when it was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, subtestList);
            }
            return validationStatus;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// Returns the average PFO and the per-packet PFO list, both in mW. For each PLA 2 packet
        /// it subtracts the packet's measured signal strength from the FOD power estimate in the
        /// first FOD_Statistics assertion between that packet and the next PLA 2 packet.
        /// </summary>
        private (double, List<double>) CalculatePFOValues(QITestResult PFOAvgTest, List<QIMsg> pla2List, QIPhaseControl ptPhase)
        {
            double average_PFO = 0;
            double PFO_Sum = 0;
            List<double> PFO_Values = new List<double>();

            try
            {
                foreach (var pla2Packet in pla2List)
                {

                    var msrElement = pla2Packet.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Mp13_MeasuredSignalStrength);

                    // A packet without a measured-signal-strength element is skipped and adds
                    // nothing to the list or the average.
                    if (msrElement == null)
                        continue;

                    // With no later PLA 2 packet, the window ends at the phase's last message
                    // index, and the strict comparison below excludes an assertion at exactly that
                    // index.
                    var pla2NextMSGInd = ptPhase.qIMsgs.FirstOrDefault(x => x.iMsgInd > pla2Packet.iMsgInd && x.msgType == MsgType.Power_Loss_Accounting_2)?.iMsgInd ?? ptPhase.qIMsgs.Last().iMsgInd;

                    var pre_Mpla_1_Loss = ptPhase.assertMsgs.FirstOrDefault(x => x.iMsgInd > pla2Packet.iMsgInd && x.iMsgInd < pla2NextMSGInd && x.msgType == MsgType.FOD_Statistics);

                    if (pre_Mpla_1_Loss != null)
                    {
                        var (preMpla1Loss, isAvailable) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(pre_Mpla_1_Loss.assertionMsgElements, MsgDecodedEnum.PrMeanSquareFODPowerEstimate);

                        // When the estimate element is missing, the packet is skipped without
                        // marking any test result.
                        if (isAvailable)
                        {
                            // For example, an estimate of 0.35 and a measured value of 0.2 give
                            // 0.15, stored as 150 mW; the running sum keeps the unscaled 0.15.
                            var currentPFO = (preMpla1Loss - msrElement.DecodedVal);
                            PFO_Values.Add(currentPFO * 1000);// PFO in mW
                            PFO_Sum += currentPFO;
                        }

                    }
                    else
                    {
                        PFOAvgTest.UpdateTestResult(TestResult.NotDone_UserTerminated);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PFOAvgTest, pla2Packet, "Couldn't capture MPLA Loss assertion for " + EnumHelper.GetPacketShortForm(MsgType.Power_Loss_Accounting_2) + " packet at " + pla2Packet.dStartTime.FormatValue(Measurement_Unit.TimeInSecs));
                    }

                }



                // With no usable packets the average stays 0, and callers skip grading by checking
                // the list count.
                if (PFO_Values.Count > 0)
                {
                    // The sum is scaled once here; for example, values 0.15 and 0.05 sum to 0.2,
                    // giving a mean of 0.1 and 100 mW.
                    average_PFO = ((PFO_Sum / PFO_Values.Count) * 1000); // PFO in mW
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            // If an exception occurs, the values gathered up to that point are returned.
            return (average_PFO, PFO_Values);
        }
        /// <summary>
        /// Verifies the average PFO is within range
        /// And no more than one of all PFO values is outside range
        /// </summary>
        /// <param name="pFOLossAvg"></param>
        /// <param name="PFOLossList"></param>
        private void VerifyPFORange(double pFOLossAvg, List<double> PFOLossList, QITestResult PFOAvgTest, QITestResult PFOValuesTest, AssersionMsg xceStable, bool isPrectGreaterThan10)
        {
            // Per-packet values are graded against the full limits with one outlier allowed, while
            // the average is graded against limits narrowed by 45 mW on each side.
            try
            {

                double PFOMin, PFOMax, PFO_Raw_Min, PFO_Raw_Max;
                string PFOTestDescription;
                if (isPrectGreaterThan10)
                {
                    // With 285, the average must fall within -240 to 240 mW.
                    PFOMin = -285;
                    PFOMax = 285;

                    PFO_Raw_Min = PFOMin + 45; //For all PFO loss values measured in TPT Loss accounting 45mW is added to accomodate the 30% tolenrance for OCP message updates by DUT.
                    PFO_Raw_Max = PFOMax - 45; //For all PFO loss values measured in TPT Loss accounting 45mW is subtracted to accomodate the 30% tolenrance for OCP message updates by DUT.
                    PFOTestDescription = "average_PFO_1";

                }
                else
                {
                    // With 200, the average must fall within -155 to 155 mW.
                    PFOMin = -200;
                    PFOMax = 200;

                    PFO_Raw_Min = PFOMin + 45; //For all PFO loss values measured in TPT Loss accounting 45mW is added to accomodate the 30% tolenrance for OCP message updates by DUT.
                    PFO_Raw_Max = PFOMax - 45; //For all PFO loss values measured in TPT Loss accounting 45mW is subtracted to accomodate the 30% tolenrance for OCP message updates by DUT.
                    PFOTestDescription = "average_PFO_2";
                }

                //PFO exact value check
                PFOValuesTest.UpdateTestDesc($"Expected range: {PFOMin} mW <= PFO Value <= {PFOMax} mW", -1);

                // Both bounds are inclusive; for example, values 300, -290 and 10 against plus or
                // minus 285 give two invalid values, and the check fails.
                var numOfInvalidPFOValues = PFOLossList.Count(pfo => pfo < PFOMin || pfo > PFOMax);

                if (numOfInvalidPFOValues <= 1)
                {
                    PFOValuesTest.UpdateTestResult(TestResult.PASS);
                    PFOValuesTest.UpdateTestDesc("PFO Values: no more than 1 value is outside the range", -1);
                }
                else
                {
                    PFOValuesTest.UpdateTestResult(TestResult.FAIL);
                    PFOValuesTest.UpdateTestDesc($"{numOfInvalidPFOValues} out of {PFOLossList.Count} PFO Values are outside the range", -1);
                }


                //PFO Mean value check
                PFOAvgTest.UpdateTestDesc($"Expected range: {PFO_Raw_Min} mW <= {PFOTestDescription} <= {PFO_Raw_Max} mW", -1);

                // The average check is inclusive at both ends, so an average of exactly 240 passes
                // in the Prect above 10 case.
                if (pFOLossAvg >= PFO_Raw_Min
                    && pFOLossAvg <= PFO_Raw_Max)
                {
                    PFOAvgTest.UpdateTestResult(TestResult.PASS);
                    PFOAvgTest.UpdateTestDesc($"{PFOTestDescription} is within the range." + $"\nMeasured {PFOTestDescription}: {pFOLossAvg} mW", -1);
                }
                else
                {
                    PFOAvgTest.UpdateTestResult(TestResult.FAIL);
                    PFOAvgTest.UpdateTestDesc($"{PFOTestDescription} is not within the range." + $"\nMeasured {PFOTestDescription}: {pFOLossAvg} mW", -1);
                }

                // Records the count of out-of-range values, timestamped at the start of the
                // control-stable assertion.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.No_of_PFO_Within_Min_and_Max, xceStable.dStartTime
                    , numOfInvalidPFOValues, Measurement_Unit.Unitless, Measurement_Unit_Prefix.None));
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex)); }
        }
    }
}
