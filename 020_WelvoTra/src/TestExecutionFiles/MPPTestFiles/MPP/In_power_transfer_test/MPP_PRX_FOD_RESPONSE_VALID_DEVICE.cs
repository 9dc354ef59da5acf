/*
 * Runs a receiver FOD response test at one of four load levels and checks the losses reported
 * during power transfer. ExecuteTestcase starts the tester, waits for messages and stores one
 * validation helper. ValidateTest passes the first helper to ValidateSubTest, which moves a shared
 * start index through the capture in stages: both frequency assertions, the negotiated load in the
 * capability packet, the power transfer phase, control stabilization, then up to 40 proprietary
 * report packets. RecordPLAAndPFOLoss pairs each packet with the next assertion to get a PFO value
 * in mW, and VerifyPFORange grades the values and their average against limits chosen by Prect.
 * Each stage runs only when the one before it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test;
using QiDataResultsModel;
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PRX_FOD_RESPONSE_VALID_DEVICE : TCExecutionAbstract
    {
        /// <summary>
        /// Taken from the captured test parameters in ValidateSubTest; each must pass
        /// CheckForAssertionStatus before any later stage runs.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        public MPP_PRX_FOD_RESPONSE_VALID_DEVICE()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // This is a static flag on MPP_Helper, and the load-regulation test constructor sets
            // it to false, so whichever of these constructors runs last decides its value.
            MPP_Helper.isMultipleCondition = true;
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            CoilType coilType = CoilType._25;
            int waittime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.POST_Transfer);
            ObjComm.waitforvalidMsgs(10, waittime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoValidation, coilType));
            ObjComm.Stop_Service(testCase.TestId);
            // retVal is never changed, so this returns false; results are set during validation.
            return retVal;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool retResult = false;
            // An empty helper list means nothing was captured, so the test is marked incomplete
            // instead of validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest merged into the test result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ValidationIncomplete);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun.");
            }
            return retResult;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // retval is never set to true, so every path returns false; callers read the outcome
            // from the sub-results merged in the finally block.
            bool retval = false;
            QITestResult itest3 = new QITestResult("Verify Negotiable Load Power configured in Tx ECAP", 1);
            QITestResult itest4 = new QITestResult("Verify control stabilizes", 2);
            QITestResult PFOAvgTest = new QITestResult("Verify PFO_Avg losses is within range", 3);
            QITestResult PFOValuesTest = new QITestResult("Verify PFO values is within range", 4);
            try
            {
                int stInd = 0;
                // The search window runs from the start of the capture to the stored stop index;
                // stInd moves forward as each stage finds its packet.
                int spInd = QiPktData.tcParams.TestStopInd;

                double targetLoadPower = GetTargetLoadPower(testCase.TestCaseEnum);
                // The power index is capped at 15. E.g. an 18W enum gives 0.75; with
                // maxPower_MPTPT at 20 the index is 15 and the target is 0.75 * 15 = 11.25, and
                // with 10 it is 7.5. An unmatched enum gives -1 and so a negative target.
                int maxPowerIndex = (int)Math.Min(15, QIHelper.maxPower_MPTPT);
                double targetLoad = targetLoadPower * maxPowerIndex;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool retVal = false;
                // Either check may advance stInd; a failure returns early, and the finally block
                // still merges all four sub-results.
                retVal = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest3, _128kHzAssertion, ref stInd, "128kHz", true);
                if (!retVal)
                    return retval;
                retVal = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest3, _360kHzAssertion, ref stInd, "360kHz", true);
                if (!retVal)
                    return retval;
                // Called with ValidateValue set to false; loadVal alone decides whether the later
                // stages run, and stInd is advanced past the packet found.
                ObjComm.obj_MPPhelper.ValNegoLoadInEacpPkt(ref stInd, spInd, QiPktData.allmgs, targetLoad, maxPowerIndex, itest3, out bool loadVal, ValidateValue: false);
                if (loadVal)
                {
                    (retVal, stInd) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest3, stInd, spInd, false, true);
                    if (retVal)
                    {
                        int tempInd = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(stInd, QiPktData.allmgs, itest4, out AssersionMsg XceStableTime, spInd);
                        // -1 means control did not stabilize; otherwise the returned index starts
                        // the packet search, and XceStableTime gives the timestamp for the
                        // measurements.
                        if (tempInd > -1) 
                        {
                            stInd = tempInd;
                            // PFOAvgTest and PFOValuesTest are passed as the method's itest3 and
                            // itest4, so packet mappings and the INC/PASS go to PFOAvgTest. The
                            // range checks run only after 40 packets were counted and at least one
                            // PFO value exists.
                            if (RecordPLAAndPFOLoss(stInd, spInd, QiPktData, PFOAvgTest, PFOValuesTest, out double prectVal, out double PFOLossAvg, out List<double> PFOLossList) && PFOLossList?.Count>0)
                                VerifyPFORange(prectVal, PFOLossAvg, PFOAvgTest, PFOLossList, PFOValuesTest, XceStableTime);

                        }
                    }
                }
                
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + Ex);
            }
            finally
            {
                // Runs on every path, including the early returns and caught exceptions, so all
                // four sub-results are always merged.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest3, itest4, PFOAvgTest, PFOValuesTest });
            }
            return retval;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        /// <summary>
        /// Sums the NegoLoadCpblty field (reported as Prect) and the received power of up to 40
        /// proprietary report packets, reads PinTx from the first assertion after each packet, and
        /// lists PinTx minus received power per packet in mW. Returns true only when 40 packets
        /// carrying both fields were counted.
        /// </summary>
        public bool RecordPLAAndPFOLoss(int stInd, int spInd, QIvalidationhelper qiPktData,
                                           QITestResult itest3, QITestResult itest4, out double PrectValAvg, out double PFOLossAvg, out List<double> PFOValuesLst)
        {
            PrectValAvg = 0;
            PFOLossAvg = 0;
            double pInAvg = 0;
            double pAveSum = 0;
            double ReceivedSum = 0;
            double ReceivedSumAvg = 0;
            double prectSum = 0;
            double tempRecvdVal = 0;
            bool retVal = false;
            List<QIMsg> PRPkts = null;
            PFOValuesLst = new List<double>();
            try
            {
                int count = 0;
                int pfoCount = 0;
                // If PRPkts comes back empty, First() throws, and the catch logs it and returns
                // false with all averages at zero.
                ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(itest3, qiPktData.qIMsgs,out PRPkts, stInd, spInd, MsgType.PropReport, 40);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, PRPkts.First().GlobalPktIndex, PRPkts.First().dStartTime,
                                                                                     PRPkts.Last().dStartTime,"");
                for (int i = 0; i < PRPkts.Count; i++)
                {
                    // Each packet's assertion window ends at the next packet's index, or at spInd
                    // for the last one; e.g. packets at 100 and 130 search indices 101 to 129.
                    int stopInd = spInd;
                    QIMsg qim = PRPkts[i];
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qim, "");
                    QIMsgElement TxPwrElm = qim.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.NegoLoadCpblty);
                    QIMsgElement rpElm = qim.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.LoadPwrVal);
                    // A packet lacking either field is skipped and not counted.
                    if (TxPwrElm != null && rpElm != null)
                    {
                        count++;
                        prectSum += TxPwrElm.DecodedVal;
                        ReceivedSum += rpElm.DecodedVal;
                        int startInd = qim.iMsgInd;
                        if (i + 1 < PRPkts.Count)
                            stopInd = PRPkts[i + 1].iMsgInd;
                        // Only the first assertion inside the window is used.
                        AssersionMsg am = qiPktData.FWassersionMsgs.Find(x => x.iMsgInd > startInd && x.iMsgInd < stopInd && x.msgType == MsgType.Assertions);
                        if (am != null)
                        {
                            double pTx = -1;
                            (double tempVal, bool isValuePresent) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(am.assertionMsgElements, MsgDecodedEnum.PIn_PCTX);
                            pTx = tempVal;
                            if (isValuePresent)
                            {
                                pAveSum += pTx;
                                pfoCount++;
                                tempRecvdVal = pTx - rpElm.DecodedVal;
                                // Both values are in watts and the difference is stored in mW;
                                // e.g. PinTx 5.20 W minus received 5.05 W stores 150.
                                PFOValuesLst.Add(tempRecvdVal * 1000);
                                ReceivedSumAvg += tempRecvdVal;
                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.ValidationIncomplete);
                                itest3.UpdateTestDesc(string.Format("[INC]:Couldn't measure PinTx power  at {0}", am.dStartTime));
                            }
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.ValidationIncomplete);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qim
                                , "[INC]:Couldn't capture MPLA Loss assertion for PLA packet at " + StaticHelpers.FormatTime(qim.dStartTime));
                        }
                    }
                    // Stops at the 40th counted packet; with fewer, retVal stays false.
                    if (count == 40)
                    {
                        retVal = true;
                        break;
                    }

                }
                if (count > 0)
                {
                    // E.g. 40 counted packets whose Prect sums to 400 W average 10 W, which is not
                    // above 10 and so selects the narrower limits in VerifyPFORange.
                    PrectValAvg = prectSum / count;
                    // The PinTx and PFO sums are divided by the packets that had a PinTx value.
                    PFOLossAvg = pfoCount > 0 ? ReceivedSumAvg / pfoCount * 1000 : 0;
                    pInAvg = ReceivedSum / count;
                    pAveSum = pfoCount > 0 ? pAveSum / pfoCount : 0;
                }
                // Pass only once 40 packets were counted; otherwise the INC set above stays.
                if (retVal)
                    itest3.UpdateTestResult(TestResult.PASS);
                // The averages are written whether or not the 40-packet target was met.
                itest3.UpdateTestDesc(string.Format("Measured average Prect:{0}W", PrectValAvg) +
                    string.Format("\nAverage PinTx:{0}W \nAverage received power {1}W \nAverage PFO Loss:{2}mW", pAveSum, pInAvg, PFOLossAvg));
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(Ex));
            }
            return retVal;
        }

        /// <summary>
        /// Average Prect above 10 W allows ±285 mW per value and ±240 mW on the average, otherwise
        /// ±200 and ±155. Both bounds are inclusive. The three measurements are timed at the
        /// stabilization assertion.
        /// </summary>
        private void VerifyPFORange(double prectVal, double pFOLossAvg, QITestResult PFOAvgTest, List<double> PFOLossList, 
                                        QITestResult PFOValuesTest, AssersionMsg XCEStable)
        {
            try
            {
                double pfoMin, pfoMax, pfoAvgMin, pfoAvgMax;
                if (prectVal > 10)
                {
                    pfoMin = -285;
                    pfoMax = 285;
                    pfoAvgMin = -240;
                    pfoAvgMax = 240;
                }
                else
                {
                    pfoMin = -200;
                    pfoMax = 200;
                    pfoAvgMin = -155;
                    pfoAvgMax = 155;
                }
                
                PFOValuesTest.UpdateTestDesc(string.Format("Expected range: {0}mW <= PFO Value <= {1}mW", pfoMin, pfoMax));
                var numOutOfRange = PFOLossList.Count(pfo => pfo < pfoMin || pfo > pfoMax);
                // One outlier is tolerated; e.g. with 40 values, 1 outside passes and 2 outside
                // fail.
                if (numOutOfRange <= 1)
                {
                    PFOValuesTest.UpdateTestResult(TestResult.PASS);
                    PFOValuesTest.UpdateTestDesc("PFO Values: no more than 1 value is outside the range");
                }
                else
                {
                    PFOValuesTest.UpdateTestResult(TestResult.FAIL);
                    PFOValuesTest.UpdateTestDesc(string.Format("{0} out of {1} PFO Values are outside the range", numOutOfRange, PFOLossList.Count));
                }

                PFOAvgTest.UpdateTestDesc(string.Format("Expected range: {0}mW <= PFO_Avg <= {1}mW", pfoAvgMin, pfoAvgMax));
                if (pFOLossAvg >= pfoAvgMin && pFOLossAvg <= pfoAvgMax)
                {
                    PFOAvgTest.UpdateTestResult(TestResult.PASS);
                    PFOAvgTest.UpdateTestDesc("PFO_Avg is within the range");
                }
                else
                {
                    PFOAvgTest.UpdateTestResult(TestResult.FAIL);
                    PFOAvgTest.UpdateTestDesc("PFO_Avg is not within the range");
                }
                // XCEStable comes from VerifyControlStatbilizes; if it is null, reading dStartTime
                // throws and the catch logs it after both sub-results have already been set.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.XCE_POINT, XCEStable.dStartTime, prectVal, Measurement_Unit.POWER, Measurement_Unit_Prefix.NO_PREFIX));
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.XCE_STABILITY, XCEStable.dStartTime, pFOLossAvg, Measurement_Unit.POWER, Measurement_Unit_Prefix.m));
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.GENERIC, XCEStable.dStartTime, numOutOfRange, Measurement_Unit.NO_UNIT, Measurement_Unit_Prefix.NO_PREFIX));
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(Ex));
            }
        }
        /// <summary>
        /// Maps the 25, 18, 12.5 and 5 W variants, EXT and BPP alike, to fractions of the maximum
        /// power index: 1.00, 0.75, 0.50 and 0.25. Any other enum returns -1 and notes in the test
        /// description that no target was set.
        /// </summary>
        private double GetTargetLoadPower(ComplianceTestEnum testEnum)
        {
            double targetLoadPower = -1;
            try
            {
                bool tempVal = false;
                switch (testEnum)
                {
                    case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_25W:
                    case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_BPP_25W:
                        targetLoadPower = 1.00;
                        tempVal = true;
                        break;
                    case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_18W:
                    case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_BPP_18W:
                        tempVal = true;
                        targetLoadPower = 0.75;
                        break;
                    case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_12_5W:
                    case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_BPP_12_5W:
                        tempVal = true;
                        targetLoadPower = 0.50;
                        break;
                    case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_05W:
                    case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_BPP_05W:
                        tempVal = true;
                        targetLoadPower = 0.25;
                        break;
                    default:
                        targetLoadPower = -1;
                        break;
                }
                if(!tempVal)
                {
                    testCase.TestResultObject.UpdateTestDesc("Target power load value is not updated");
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(Ex));
            }
            return targetLoadPower;
        }
    }
}
