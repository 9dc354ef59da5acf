/*
 * Runs the FOD response test variant that first checks whether the receiver enters cloak mode,
 * then validates PFO losses. ExecuteTestcase captures one validation helper and ValidateTest
 * passes it to ValidateSubTest. After both frequency assertions, CheckforCloakPkt looks for the
 * XID request and a following SRQ packet of the SRQPTN category. If the XID request is missing or
 * that SRQ packet is present, only the cloak result is reported. Otherwise the negotiated load,
 * the first power transfer packet and stabilization are checked, then up to 10 proprietary reports
 * give an average of PinTx minus received power, which must be above 0 mW.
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
    public class MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS : TCExecutionAbstract
    {
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        public MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Sets the static flag on MPP_Helper that other test constructors also set.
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
            ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.POST_Transfer);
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
            // An empty helper list means nothing was captured, so the test is marked incomplete.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
            // retval is never set to true; the outcome lives in the sub-results merged in the
            // finally block.
            bool retval = false;
            bool isSSvalidation = false;
            QITestResult itest3 = new QITestResult("Verify Negotiable Load Power configured in Tx ECAP", 1);
            QITestResult itest4 = new QITestResult("Verify control stabilizes", 2);
            QITestResult PFOAvgTest = new QITestResult("Verify PFO losses is within range", 3);
            QITestResult ClockTest = new QITestResult("Verify PRx enters cloak mode", 4);
            // Chooses what the finally block merges: true reports only the cloak test, false
            // reports the other three.
            bool isCloakResult = false;

            try 
            {
                int stInd = 0;
                int spInd = QiPktData.tcParams.TestStopInd;

                double targetLoadPower = GetTargetLoadPower(testCase.TestCaseEnum);
                int maxPowerIndex = (int)Math.Min(15, QIHelper.maxPower_MPTPT);
                // E.g. an SS 25W enum gives 0.50; with the index capped at 15 the target load is
                // 7.5.
                double targetLoad = targetLoadPower * maxPowerIndex;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool retVal = false;
                retVal = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest3, _128kHzAssertion, ref stInd, "128kHz", true);
                if (!retVal)
                    return retval;
                retVal = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest3, _360kHzAssertion, ref stInd, "360kHz", true);
                if (!retVal)
                    return retval;

                // True means the XID request was found and no SRQ packet followed, so the loss
                // checks run; false means the cloak test has already been decided.
                isSSvalidation = CheckforCloakPkt(QiPktData, ClockTest, stInd, spInd);
                if (isSSvalidation)
                {
                    bool loadVal;
                    ObjComm.obj_MPPhelper.ValNegoLoadInEacpPkt(ref stInd, spInd, QiPktData.allmgs, targetLoad, maxPowerIndex,
                                                                 itest3, out loadVal, ValidateValue: false);
                    if (loadVal)
                    {
                        // The first PT_Pwr packet after stInd marks the power transfer phase and
                        // becomes the new start index.
                        QIMsg phasePkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PT_Pwr, stInd, spInd, false, MsgCategory.Unknown);
                        if (phasePkt != null)
                        {
                            stInd = phasePkt.iMsgInd;
                            itest3.UpdateTestDesc("System enterted power transfer phase");
                            int tempInd = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(stInd, QiPktData.allmgs, itest4, out AssersionMsg XceStableTime, spInd);
                            // -1 means control did not stabilize, and the loss checks are skipped.
                            if (tempInd != -1)
                            {
                                stInd = tempInd;
                                double PFOLossAvg;
                                // isSSvalidation is reused and is true only when 10 packets
                                // carrying received power were counted. PFOAvgTest gets the
                                // recording result first, and VerifyPFORange then sets its final
                                // result.
                                isSSvalidation = RecordPLAAndPFOLoss(stInd, spInd, QiPktData, PFOAvgTest, out PFOLossAvg);
                                if (isSSvalidation)
                                {
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.XCE_STABILITY, XceStableTime.dStartTime, PFOLossAvg, Measurement_Unit.POWER, Measurement_Unit_Prefix.m));
                                    VerifyPFORange(PFOLossAvg, PFOAvgTest);
                                }
                            }
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.ValidationIncomplete);
                            itest3.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                        }
                    }
                }
                else
                {
                    isCloakResult = true;
                }
               
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + Ex);
            }
            finally
            {
                // Any path where isCloakResult stays false, including early returns and caught
                // exceptions, reports itest3, itest4 and PFOAvgTest instead of the cloak test.
                List < QITestResult > list = new List<QITestResult> { ClockTest};
                if(!isCloakResult)
                {
                    list = new List<QITestResult> { itest3, itest4, PFOAvgTest };
                }
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, list);
            }
            return retval;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        /// <summary>
        /// Searches allmgs for an XidReq packet carrying XID25w between the indices, then searches
        /// qIMsgs from that packet's index for an SrqData packet of the SRQPTN category before
        /// SpInd. Returns true only when the XID request exists and no such SRQ packet follows.
        /// </summary>
        private bool CheckforCloakPkt(QIvalidationhelper QiPktData, QITestResult clockPktRec, int StInd, int SpInd)
        {
            bool isSSvalidation = false;
            QIMsg loadNegoPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.XidReq, MsgDecodedEnum.XID25w, 0, out QIMsgElement _, StInd, SpInd, true);
            if (loadNegoPkt != null)
            {
                // StInd is a by-value parameter, so moving it changes only this search, not the
                // caller's index.
                StInd = loadNegoPkt.iMsgInd;
                QIMsg SrqFow = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && (int)x.msgType == (int)MsgType.SrqData && x.msgCategory == MsgCategory.SRQPTN);
                if (SrqFow == null)
                {
                    isSSvalidation = true;
                }
                else
                {
                    clockPktRec.UpdateTestResult(TestResult.PASS);
                    // Finding the SRQ packet passes the cloak test and maps that packet with its
                    // time.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(clockPktRec, SrqFow, string.Format("PRx enters cloak mode at {0}s", SrqFow.dStartTime));
                }
            }
            else
            {
                // A missing XID request fails the cloak test, and the caller reports only that
                // result.
                clockPktRec.UpdateTestResult(TestResult.FAIL);
                clockPktRec.UpdateTestDesc("[FAIL]:Couldn't capture SRQ/en packet");
            }
            return isSSvalidation;
        }
        
        /// <summary>
        /// Uses proprietary report packets strictly between stInd and spInd, stopping at the 10th
        /// one that carries received power. For each counted packet it reads PinTx from the first
        /// assertion before the next packet and averages PinTx minus received power in mW. Returns
        /// true only when 10 packets were counted.
        /// </summary>
        public bool RecordPLAAndPFOLoss(int stInd, int spInd, QIvalidationhelper qiPktData,
                                           QITestResult itest3,out double PFOLossAvg)
        {
            PFOLossAvg = 0;
            double pInAvg = 0;
            double pAveSum = 0;
            double ReceivedSum = 0;
            double ReceivedSumAvg = 0;
            bool retVal = false;
            List<QIMsg> PRPkts = qiPktData.qIMsgs.FindAll(x => x.iMsgInd > stInd && x.iMsgInd < spInd && x.msgType == MsgType.PropReport) ?? new List<QIMsg>();
            int count = 0;
            int pfoCount = 0;
            try
            {
                // Fewer than 10 packets marks the result incomplete, but the loop still runs over
                // whatever was found.
                if (PRPkts.Count < 10)
                {
                    itest3.UpdateTestResult(TestResult.ValidationIncomplete);
                    itest3.UpdateTestDesc(string.Format("[INC]:Couldn't capture 10 PLA packets. Obtained {0} PLA packets", PRPkts.Count));
                }
                else
                {
                    // Only the raw packet count is checked here; whether each packet carries
                    // received power is checked in the loop.
                    itest3.UpdateTestDesc("Received 10 PLA packets");
                }
                    for (int i = 0; i < PRPkts.Count; i++)
                {
                    int stopInd = spInd;
                    QIMsg qim = PRPkts[i];
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qim, "");
                    QIMsgElement rpElm = qim.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.LoadPwrVal);
                    if (rpElm != null)
                    {
                        count++;
                        ReceivedSum += rpElm.DecodedVal;
                        int startInd = qim.iMsgInd;
                        if (i + 1 < PRPkts.Count)
                            stopInd = PRPkts[i + 1].iMsgInd;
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
                                // E.g. PinTx 3.10 W with received 3.00 W adds 0.10 W to the
                                // difference sum.
                                ReceivedSumAvg += pTx - rpElm.DecodedVal;
                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.ValidationIncomplete);
                                itest3.UpdateTestDesc(string.Format("[INC]:Couldn't measure PinTx power at {0}", am.dStartTime));
                            }
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.ValidationIncomplete);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qim
                                , "[INC]:Couldn't capture MPLA Loss assertion for PLA packet at " + StaticHelpers.FormatTime(qim.dStartTime));
                        }
                    }
                    // Stops at the 10th counted packet; with fewer, retVal stays false.
                    if (count == 10)
                    {
                        retVal = true;
                        break;
                    }

                }
                if (count > 0)
                {
                    // E.g. differences summing 0.8 W over 10 PinTx readings give 0.8 / 10 * 1000 =
                    // 80 mW. With no PinTx readings the average is 0, which VerifyPFORange then
                    // fails.
                    PFOLossAvg = pfoCount > 0 ? ReceivedSumAvg / pfoCount * 1000 : 0;
                    pInAvg = ReceivedSum / count;
                    pAveSum = pfoCount > 0 ? pAveSum / pfoCount : 0;
                }
                // Pass only if no ValidationIncomplete was recorded above, including the one for
                // too few packets.
                if (itest3.TestResult != TestResult.ValidationIncomplete)
                    itest3.UpdateTestResult(TestResult.PASS);
                // The averages are written whether or not 10 packets were counted.
                itest3.UpdateTestDesc(string.Format("Measured average PinTx:{0}W",  pAveSum) +
                    string.Format(" \nAvg received power {0}W \nAvg PFO Loss:{1}mW", pInAvg, PFOLossAvg));
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, Ex.ToString());
            }
            return retVal;
        }
        /// <summary>
        /// Overwrites the result set during recording. The comparison is strict, so an average of
        /// exactly 0 mW fails.
        /// </summary>
        private void VerifyPFORange(double pFOLossAvg, QITestResult itest3)
        {
            if (pFOLossAvg > 0)
            {
                itest3.UpdateTestResult(TestResult.PASS);
                itest3.UpdateTestDesc("PFO losses is greater than 0mW");
            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PFO losses is not greater than 0mW");
            }
        }
        /// <summary>
        /// Maps the SS 25, 18, 12.5 and 5 W variants, EXT and BPP alike, to 0.50, 0.33, 0.25 and
        /// 0.15 of the maximum power index. Any other enum returns -1 and notes in the test
        /// description that no target was set.
        /// </summary>
        private double GetTargetLoadPower(ComplianceTestEnum testEnum)
        {
            bool tempVal = false;
            double targetLoadPower = 0;
            switch (testEnum)
            {
                case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS_25W:
                case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_BPP_SS_25W:
                    tempVal = true;
                    targetLoadPower = 0.50;
                    break;
                case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS_18W:
                case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_BPP_SS_18W:
                    tempVal = true;
                    targetLoadPower = 0.33;
                    break;
                case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS_12_5W:
                case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_BPP_SS_12_5W:
                    tempVal = true;
                    targetLoadPower = 0.25;
                    break;
                case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS_05W:
                case ComplianceTestEnum.MPP_PRX_FOD_RESPONSE_VALID_DEVICE_BPP_SS_05W:
                    tempVal = true;
                    targetLoadPower = 0.15;
                    break;
                default:
                    targetLoadPower = -1;
                    break;
            }
            if (!tempVal)
            {
                testCase.TestResultObject.UpdateTestDesc("Target power load value is not updated");
            }
            return targetLoadPower;

        }
    }
}
