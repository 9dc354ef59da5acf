/*
 * Runs a Qi MPP power-delivery compliance case at the 0,2 position and checks a gain coefficient
 * by using it to predict one Prect measurement from another. ExecuteTestcase drives the tester and
 * stores the captured messages in qIvalidationhelpers, and ValidateTest passes the first capture
 * to ValidateSubTest. ValidateSubTest makes two passes through BringUpfortestResult. Each pass
 * finds a PT_360 phase, an EPT packet after it, the gain average from a firmware assertion after
 * that EPT, and Prect from the last PLA_2 packet before it. The second pass searches from the
 * first pass's phase index, and the value -1 marks anything that was not measured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Delivery_Requirements
{
    /// <summary>
    /// Test case whose coefficient is chosen per case enum (NPM, HPM or CPM variants); the
    /// reference constants come from the DB sub-test attribute.
    /// </summary>
    public class MPP_PTX_POW_G_C0 : TCExecutionAbstract
    {
        /// <summary>
        /// No pre-execution work is done, and PreValidationCheck always returns true, so nothing
        /// blocks execution or validation.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retStatus = false;
            // Start_Service and Stop_Service bracket the run whether or not the case is selected;
            // an unselected case adds no capture, so ValidateTest falls through to ManuallyVerify.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The coil type comes from the DB TestType attribute and is used when starting and
                // waiting, while the charge-status poll below uses coil A11.
                CoilType currentcoilType = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.TestType);
                FWAppObj.FWHost.ShowMessage("Make sure the TPR and PTxDUT is positioned at 0,2 position");

                // Starts the 25 W MPP sequence in the ReadMeasurementParameters phase with the
                // sub-test ID taken from the case enum. Validation later searches this capture for
                // PT_360 phases and gain assertions.
                ObjComm.startTestCase_MPP_25W((int)CommandType.Test_Run, currentcoilType, MPP_TestCase_Phase_25W.ReadMeasurementParameters, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.ChargeStatus, CoilType.A11, true, true);
                ObjComm.Pol_UserInteractions(TestAction.WaitUntilNonNegNotify, currentcoilType, true, true);
                // Collection is bounded by the 1 h 30 min timing parameter. It starts from the
                // current firmware message count and uses an empty status message.
                ObjComm.waitforvalidMsgs_PowerDelivery(10, ObjComm.QITimingParameters._1_Hour_30_Minutes_Delay, currentcoilType, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // This snapshot becomes the only entry that ValidateTest reads, at index 0, so one
                // run yields one validated capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, currentcoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retStatus;
        }
        public override bool ValidateTest()
        {
            bool retStatus = false;

            // Only the first capture is validated. ValidateSubTest fills the result object through
            // UpdateMainTestRes, and the result the object then holds is written back through
            // UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list means nothing was captured, for example when the case was
                // not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.ManuallyVerify);
                testCase.TestResultObject.UpdateTestDesc(("Could not capture complete messages. Verify setup and rerun."));
            }
            return retStatus;
        }

        /// <summary>
        /// Shared state: GetRefValueBasedonTestCaseEnum writes these three fields through out
        /// parameters, and CalculateG_C0 reads them. The call at the start of ValidateSubTest must
        /// therefore come before the comparison step.
        /// </summary>
        double CalculationRefValue = -1;
        double MinVoltage = -1;
        double MaxVoltage = -1;
        /// <summary>
        /// Builds five sub-results. itest1 and itest2 hold the gain and Prect from the first pass,
        /// itest3 and itest4 hold them from the second pass, and itest5 is the error check.
        /// Whatever happens, all five are reported in the finally block.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retStatus = false;
            {
                #region TestResults

                string Prect1_G = "G1";
                string Pret2_G = "G2";

                string Prect1_P = "Prect1";
                string Prect2_P = "Prect2";

                // Selects which element of the PRU_ALERT packet is read as the power-mode
                // coefficient. Unmapped enums fall back to Cause_of_Power_Change_G_C0.
                MsgDecodedEnum G_C0_Coeffeient = GetG_C0EnumFromTestCaseEnum(testCase.TestCaseEnum);

                // The returned RefValue is kept locally, while the second reference value and the
                // clamp bounds go into the fields.
                double RefValue = GetRefValueBasedonTestCaseEnum(testCase.TestCaseEnum, QiPktData, out CalculationRefValue, out MinVoltage, out MaxVoltage);
                // The -1 values are the "not measured" marks that later checks compare against.
                // Prect1, Prect2, G1 and G2 are reassigned only by a pass whose PT_360 search
                // succeeds.
                double Prect1 = -1, Prect2 = 1;
                double G1 = -1, G2 = -1;
                double GpowerModeC0 = -1;

                // The error limit is in percent and is compared with a strict less-than, so an
                // error of exactly 4.000% fails.
                double Tolerance = 4.0;
                double Tolerance2 = 0.01;

                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + Prect1_G + " ", 1);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Calculate " + Prect1_P, 1);

                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + Pret2_G, 2);
                QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + Prect2_P, 2);
                QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Error = | ( 100 * ( ( Prect1_cal - Prect_1 ) / Prect_1 ) |", 3);

                //Variable Inits
                QIMsg GMPkt = null;
                QIPhaseControl _1stPt360WithXCE = null;

                #endregion
                try
                {
                    // Only EPT packets whose primary-cause element decodes to 11 are kept. Both
                    // passes choose the EPT that ends their window from this list.
                    List<QIMsg> decodedpkts = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType._WPC_EPT && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Primary_Cause_of_EPT).DecodedVal == 11);
                    // The first pass stores its PT_360 phase in _1stPt360WithXCE, and the second
                    // pass needs that phase to find its own.
                    bool IsG1P1valid = TR1_2CalculateG1Prect1(testobj, decodedpkts, QiPktData, G_C0_Coeffeient, ref Prect1, ref G1, ref GpowerModeC0, itest1, itest2, ref GMPkt, Prect1_G, Prect1_P, ref _1stPt360WithXCE);
                    // The second pass shares GMPkt and GpowerModeC0 with the first. When its
                    // PT_360 is found, GMPkt is replaced by its PRU_ALERT lookup, even if that
                    // lookup returns null.
                    bool IsG2P2valid = TR1_2CalculateG1Prect1(testobj, decodedpkts, QiPktData, G_C0_Coeffeient, ref Prect2, ref G2, ref GpowerModeC0, itest3, itest4, ref GMPkt, Pret2_G, Prect2_P, ref _1stPt360WithXCE, true);
                    // The coefficient and error are computed only if both passes returned true;
                    // otherwise itest5 becomes ManuallyVerify.
                    TR3VerifyGC0_GNPMC0(QiPktData, itest5, G_C0_Coeffeient, RefValue, ref Prect1, ref Prect2, ref G1, ref G2, ref GpowerModeC0, ref GMPkt, Tolerance, IsG1P1valid, IsG2P2valid);
                }
                catch (Exception e)
                {
                    // Any exception, such as a PT_360 phase with no messages, is only logged.
                    // Sub-results keep whatever state they had reached.
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._DetailString, MethodBase.GetCurrentMethod().Name + e?.ToString());
                }
                finally
                {
                    // The finally block makes sure all five sub-results reach the main result,
                    // even after an exception.
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3, itest4, itest5 });
                }
            }

            return retStatus;

        }

        /// <summary>
        /// Thin wrapper; is2nddata defaults to false, which makes this the first pass that records
        /// the PT_360 phase.
        /// </summary>
        private bool TR1_2CalculateG1Prect1(QITestResult testobj, List<QIMsg> EPT_rst, QIvalidationhelper QiPktData, MsgDecodedEnum G_C0_Coeffeient, ref double Prect1, ref double G1, ref double G_PowerMode_C0, QITestResult itest, QITestResult itestB, ref QIMsg GMPkt, string GainString, string PrectString, ref QIPhaseControl Pt360WithXCE, Boolean is2nddata = false)
        {
            bool ret = false;

            ret = BringUpfortestResult(QiPktData, EPT_rst, G_C0_Coeffeient, ref Prect1, ref G1, ref G_PowerMode_C0, itest, itestB, GainString, PrectString, ref GMPkt, is2nddata, ref Pt360WithXCE);
            return ret;
        }

        /// <summary>
        /// If either pass failed, the error check is not attempted and itest3, which here is
        /// itest5, is marked ManuallyVerify.
        /// </summary>
        private void TR3VerifyGC0_GNPMC0(QIvalidationhelper QiPktData, QITestResult itest3, MsgDecodedEnum G_C0_Coeffeient, double RefValue, ref double Prect1, ref double Prect2, ref double G1, ref double G2, ref double G_PowerMode_C0, ref QIMsg GMPkt, double tolerance, Boolean IsG1P1valid, Boolean IsG2P2valid)
        {
            if (IsG1P1valid && IsG2P2valid)
            {
                double CalPrect = -1;
                double GC0 = CalculateG_C0(RefValue, ref Prect1, ref G1, ref Prect2, ref G2, ref CalPrect);
                ValidateTestresult(GC0, CalPrect, Prect1, itest3, tolerance, GMPkt, G_C0_Coeffeient);
            }
            else
            {
                itest3.UpdateTestResult(TestResult.ManuallyVerify);
                itest3.UpdateTestDesc("Unable to measure G4_C0, verify setup and rerun");
            }
        }

        /// <summary>
        /// Derives the coefficient from the second pass and predicts the first pass's Prect from
        /// it. For NPM (Ref 166.67, ref2 148.33) with Prect2=10 and G2=1.0, the average is
        /// 158.33/166.67≈0.94996, so G_C0=0.9500. With G1=1.0, 166.67*0.95-148.33≈10.0065, which
        /// lies inside [5, max].
        /// </summary>
        private double CalculateG_C0(double RefValue, ref double Prect1, ref double G1, ref double Prect2, ref double G2, ref double PrectCal)
        {
            double G_C0_Test = -1;
            if ((Prect1 != -1) && (Prect2 != -1) && (G1 != -1) && (G2 != -1))
            {
                double val;

                //added fof GC0,NPM -- Issue#A168_v01
                double AverageG2 = (Prect2 + CalculationRefValue) / RefValue;
                //added fof GC0,NPM -- Issue#A168_v01

                val = Math.Round((AverageG2) / G2, 4);
                G_C0_Test = val;
                // The prediction is clamped to [MinVoltage, MaxVoltage]. When no sub-test matched,
                // both bounds are -1, so the result is pinned to -1.
                PrectCal = Math.Min(MaxVoltage, Math.Max(MinVoltage, (RefValue * G1) * G_C0_Test - CalculationRefValue));
            }

            return G_C0_Test;
        }

        /// <summary>
        /// Cuts a window out of allmgs using status markers. The first pass runs from
        /// ExecutionStart to the first Increase message, and the second from the last Increase
        /// message to the first Test_Stop. It returns null when a marker is missing or the markers
        /// are out of order.
        /// </summary>
        private QIvalidationhelper FilterPacketsForValidation(QIvalidationhelper QiPktData, Boolean is2nddata)
        {
            QIvalidationhelper retPacketForValidation = null;

            int startIndex = -1;
            int i = QiPktData.allmgs.Count;
            iMsg _1stIncreaseby05mm = QiPktData.allmgs.FirstOrDefault(x => x.msgCategory == MsgCategory._StatusMessage && x.MsgDesc == TestAction.Increase.ToString());
            iMsg FinalIncreaseby05mm = QiPktData.allmgs.LastOrDefault(x => x.msgCategory == MsgCategory._StatusMessage && x.MsgDesc == TestAction.Increase.ToString());
            iMsg ExecutionStart = QiPktData.allmgs.FirstOrDefault(x => x.msgCategory == MsgCategory._StatusMessage && x.msgType == MsgType._WPC_ExecutionStart);
            iMsg testStop = QiPktData.allmgs.FirstOrDefault(x => x.msgCategory == MsgCategory._StatusMessage && x.MsgDesc == TestStatus.Test_Stop.ToString());

            if (!is2nddata)
            {
                if (ExecutionStart != null && _1stIncreaseby05mm != null)
                {
                    startIndex = QiPktData.allmgs.FindIndex(x => x.Equals(ExecutionStart));

                    int LastIndex = QiPktData.allmgs.FindIndex(x => x.Equals(_1stIncreaseby05mm));

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._DetailString, string.Format("startIndex : {0}, StopIndex = {1}", startIndex, LastIndex));

                    if (startIndex >= 0 && LastIndex >= 0 && LastIndex > startIndex)
                    {
                        // GetRange excludes the end marker. For example, a start of 3 and an end
                        // of 10 give 7 messages, indices 3 to 9.
                        retPacketForValidation = new QIvalidationhelper(QiPktData.allmgs.GetRange(startIndex, LastIndex - startIndex));
                    }
                }
            }
            else
            {
                if (FinalIncreaseby05mm != null && testStop != null)
                {
                    startIndex = QiPktData.allmgs.FindIndex(x => x.Equals(FinalIncreaseby05mm));
                    int LastIndex = QiPktData.allmgs.FindIndex(x => x.Equals(testStop));
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._DetailString, string.Format("startIndex : {0}, StopIndex = {1}", startIndex, LastIndex));
                    // Because the first Test_Stop is used, a Test_Stop that comes before the last
                    // Increase leaves the result null.
                    if (startIndex >= 0 && LastIndex >= 0 && LastIndex > startIndex)
                    {
                        retPacketForValidation = new QIvalidationhelper(QiPktData.allmgs.GetRange(startIndex, LastIndex - startIndex));
                    }
                }
            }
            return retPacketForValidation;
        }

        /// <summary>
        /// For one pass, finds the PT_360 phase, the EPT that bounds it, and the PRU_ALERT
        /// coefficient. It then delegates the gain and Prect reads to GetDataForValidation and
        /// returns whether both were found.
        /// </summary>
        private bool BringUpfortestResult(QIvalidationhelper ReqSequence, List<QIMsg> EPT_rst_List, MsgDecodedEnum G_C0_Coeffeient, ref double Prect, ref double G, ref double G_PowerMode_C0, QITestResult itest, QITestResult itestB, string GainString, string PrectString, ref QIMsg GMPkt, Boolean is2nddata, ref QIPhaseControl _1stPt360WithXcE)
        {
            bool ret = false;
            AssersionMsg GAssersionMsg = null;
            QIMsg PLA2AfterXCEIdeal = null;
            QIMsg EPTrst = null;
            QIPhaseControl PT360 = null;
            if (!is2nddata)
            {
                // The first pass searches from index 0 and records the phase found, even when it
                // is null.
                PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(ReqSequence.QIPhaseControl, Phase_Type.PT_360, 0, 0, MsgType.CPF);
                _1stPt360WithXcE = PT360;
            }
            else if (is2nddata && _1stPt360WithXcE != null)
            {
                // The second pass searches from the first pass's phase index. If the first pass
                // found no phase, PT360 stays null and the failure branch runs.
                PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(ReqSequence.QIPhaseControl, Phase_Type.PT_360, _1stPt360WithXcE.index, 0, MsgType.CPF);
            }

            if (PT360 != null)
            {
                // The second pass needs at least two qualifying EPTs and takes the last one after
                // the phase start. The first pass takes the first one after it.
                if (is2nddata && EPT_rst_List.Count > 1)
                {
                    // If the phase has no messages, FirstOrDefault yields null and dereferencing
                    // it throws, which ValidateSubTest's catch logs.
                    EPTrst = EPT_rst_List.FindLast(x => x.dStartTime > PT360.qIMsgs.FirstOrDefault().dStartTime);
                }
                else if (!is2nddata && EPT_rst_List.Count > 0)
                {
                    EPTrst = EPT_rst_List.Find(x => x.dStartTime > PT360.qIMsgs.FirstOrDefault().dStartTime);
                }

                if (EPTrst != null)
                {
                    // This lookup is repeated, and its result overwritten, inside
                    // GetPRectfromPLA2Packet over the same message list.
                    PLA2AfterXCEIdeal = ReqSequence.qIMsgs.FindLast(x => x.msgType == MsgType.Power_Loss_Accounting_2 && x.dStartTime < EPTrst.dStartTime);
                }

                // The PRU_ALERT packet inside the phase supplies the coefficient. GMPkt is later
                // required to be non-null before the error check runs.
                GMPkt = PT360.qIMsgs.Find(x => x.msgType == MsgType.PRU_ALERT);
                if (GMPkt != null)
                    G_PowerMode_C0 = GMPkt.iMsgElements.GetMsgElement(G_C0_Coeffeient).DecodedVal;

                ret = GetDataForValidation(ReqSequence, itest, itestB, ref Prect, ref G, ref PLA2AfterXCEIdeal, GainString, PrectString, is2nddata, EPTrst);
            }
            else
            {
                // Without a phase, both the gain result and the Prect result of this pass become
                // ManuallyVerify.
                itest.UpdateTestResult(TestResult.ManuallyVerify);
                itest.UpdateTestDesc("TPR unable to find Power transfer phase sequence with Gain Measurement Parameters");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itestB, TestResult.ManuallyVerify, string.Format("TPR unable to measure {0} ", PrectString));
            }

            return ret;
        }

        /// <summary>
        /// Reads the gain from the first FW_GainMeasurement_v2_2_1 assertion after the EPT and
        /// Prect from the last PLA_2 before it. It returns true only if both were found.
        /// </summary>
        private Boolean GetDataForValidation(QIvalidationhelper ConsiderableSeq, QITestResult itest, QITestResult itestB, ref double Prect, ref double G, ref QIMsg PLA2AfterXCEIdeal, string GainString, string PrectString, Boolean is2nddata, QIMsg EPTrst)
        {
            bool G_avergeValid = false;
            bool PrectValid = false;
            AssersionMsg GAssersionMsg = null;
            if (EPTrst != null)
                GAssersionMsg = ConsiderableSeq.FWassersionMsgs.Find(s => s.msgType == MsgType.FW_GainMeasurement_v2_2_1 && s.dStartTime > EPTrst.dStartTime);

            if (GAssersionMsg != null)
                G = GAssersionMsg.assertionMsgElements.GetMsgElement(MsgDecodedEnum.GComputed_Average).DecodedVal;


            // G keeps the caller's -1 when no EPT or no assertion was found, so -1 is what signals
            // a missing gain here.
            if (G == -1)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.ManuallyVerify, "TPR unable to find Gain Measurement data");
            else
            {
                itest.UpdateTestResult(TestResult.PASS);
                itest.UpdateTestDescWithoutDecimalRounding(string.Format("Measured Gain {0} is {1}", GainString, G));
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, GAssersionMsg);
                G_avergeValid = true;
            }

            // Prect comes from the PLA_2 packet just before the EPT; PLA2AfterXCEIdeal is updated
            // by reference so the mapping below points at that packet.
            Prect = GetPRectfromPLA2Packet(ConsiderableSeq.qIMsgs, ref PLA2AfterXCEIdeal, EPTrst);

            if (Prect == -1)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestB, TestResult.ManuallyVerify, "Unable to Record the TPR Prect from PLA_2 data packet");
            else
            {
                itestB.UpdateTestResult(TestResult.PASS);
                itestB.UpdateTestDescWithoutDecimalRounding(string.Format("Measured {0} is {1}W", PrectString, Prect));
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestB, PLA2AfterXCEIdeal);
                PrectValid = true;
            }
            return G_avergeValid && PrectValid;

        }

        /// <summary>
        /// Maps the three 0,2 case enums to their coefficient elements; every other enum keeps the
        /// default.
        /// </summary>
        private MsgDecodedEnum GetG_C0EnumFromTestCaseEnum(ComplianceTestEnum testcaseEnum)
        {
            MsgDecodedEnum ret = MsgDecodedEnum.Cause_of_Power_Change_G_C0;
            switch (testcaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_POW_G_C0_GNPMC0_0_2:
                    {
                        return ret = MsgDecodedEnum.G_NPMC0;
                    }
                case ComplianceTestEnum.MPP_PTX_POW_G_C0_HPMC0_0_2:
                    {
                        return ret = MsgDecodedEnum.G_HPMC0;
                    }
                case ComplianceTestEnum.MPP_PTX_POW_G_C0_GCPMC0_0_2:
                    {
                        return ret = MsgDecodedEnum.G_CPMC0;
                    }
            }
            return ret;
        }

        /// <summary>
        /// Fills the reference constants and clamp bounds by the DB sub-test string. Any other
        /// string leaves all four values at -1.
        /// </summary>
        private double GetRefValueBasedonTestCaseEnum(ComplianceTestEnum testcaseEnum, QIvalidationhelper QiPktData, out double ref2Val, out double min, out double max)
        {
            double ret2 = -1;

            ref2Val = -1;
            min = -1;
            max = -1;

            QIMsg QIMesg_160 = null;
            if (QiPktData.qIMsgs != null)
                QIMesg_160 = QiPktData.qIMsgs.FirstOrDefault(x => x.msgType == MsgType.PCH_160);

            string subTest = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testcaseEnum, TestCaseAttributes.SubTest);
            switch (subTest)
            {
                case "NPM":
                    ret2 = 166.67;
                    ref2Val = 148.33;
                    min = 5;
                    // For NPM, the upper bound is the negotiated maximum output power from the
                    // first PCH_160 packet, or 20 when none was captured.
                    max = QIMesg_160 != null ? QIMesg_160.iMsgElements.GetMsgElement(MsgDecodedEnum.Negotiated_Maximum_Output_Power).DecodedVal : 20;
                    break;
                case "CPM":
                    ref2Val = 148.33;
                    ret2 = 166.67;
                    min = 5;
                    max = 25;
                    break;
                case "HPM":
                    ret2 = 146.18;
                    ref2Val = 123.3;
                    min = 20;
                    max = 25;
                    break;
            }
            return ret2;
        }

        /// <summary>
        /// Returns the first XCE-to-ideal assertion of either type, or null if there is none.
        /// </summary>
        private AssersionMsg GetXCEIdealMsg(QIvalidationhelper QiPktData)
        {
            AssersionMsg PLA2AfterXCEIdeal = null;
            PLA2AfterXCEIdeal = QiPktData.FWassersionMsgs.FirstOrDefault(x => x.msgType == MsgType.FW_XCE_To_Ideal_v2_2 || x.msgType == MsgType.FW_XCE_To_Ideal_v2_3);
            return PLA2AfterXCEIdeal;

        }

        /// <summary>
        /// Returns -1 when there is no EPT or no PLA_2 packet before it. Otherwise it returns the
        /// Prect_1_Q element of the last such packet and passes that packet back by reference.
        /// </summary>
        private double GetPRectfromPLA2Packet(List<QIMsg> PTphaseMsgs, ref QIMsg PLAAftrXCEIdeal, QIMsg EPTrst)
        {
            double retPrect = -1;
            if (EPTrst == null)
            {
                return retPrect;
            }
            else
            {
                PLAAftrXCEIdeal = PTphaseMsgs.LastOrDefault(x => x.msgType == MsgType.Power_Loss_Accounting_2 && x.dStartTime < EPTrst.dStartTime);
                if (PLAAftrXCEIdeal != null)
                    retPrect = PLAAftrXCEIdeal.iMsgElements.GetMsgElement(MsgDecodedEnum.Prect_1_Q).DecodedVal;
                return retPrect;
            }

        }

        /// <summary>
        /// The check needs a computed coefficient and a PRU_ALERT packet. It then records PASS or
        /// FAIL, a description, and a measurement holding the rounded error in percent,
        /// time-stamped with the PRU_ALERT packet.
        /// </summary>
        private void ValidateTestresult(double GC0_test, double Prect_Cal, double Prect1, QITestResult itest3, double tolerance, QIMsg GMPkt, MsgDecodedEnum G_C0_Coeffeient)
        {
            if (GC0_test != -1 && GMPkt != null)
            {
                //Round off value

                Prect_Cal = Math.Round(Prect_Cal, 4);
                Prect1 = Math.Round(Prect1, 4);
                GC0_test = Math.Round(GC0_test, 4);

                // Relative error of the prediction against the measured first-pass Prect, for
                // example 0.065% for 10.0065 against 10. A Prect1 of 0 gives infinity or NaN, and
                // neither is below the tolerance, so the check fails.
                double EstimatedError = Math.Abs(Prect_Cal - Prect1) / Prect1 * 100;

                double EstimatedErrorRounded = Math.Round(EstimatedError, 3);
                // The values are rounded to 4 decimals and the error to 3 decimals before the
                // strict comparison against the tolerance.
                if (EstimatedErrorRounded < tolerance)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                }
                itest3.UpdateTestDescWithoutDecimalRounding(("G4_C0 = " + string.Format("{0} \n ", GC0_test) +
                                                             "Prect1_Cal = " + string.Format("{0} \n", Prect_Cal) +
                                                             "Error = " + string.Format("{0}% \n", EstimatedErrorRounded) +
                                                             "Limit [Error " + string.Format("<{0}%] ", tolerance)));

                //Added for Measurements
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.PoleCurrent, GMPkt.dStartTime.ToString(),
                EstimatedErrorRounded, Measurement_Unit.Percent, Measurement_Unit_Prefix.None));
            }

            else
            {
                itest3.UpdateTestResult(TestResult.ManuallyVerify);
                itest3.UpdateTestDesc("Unable to measure G4_C0, verify setup and rerun");
            }
        }

        /// <summary>
        /// Passes when the two Prect readings differ by less than 5 W; it needs both to be
        /// measured, that is, not -1.
        /// </summary>
        private void ValidatePrect1_2(double prect1, double prect2, QITestResult itest4)
        {
            if (prect1 != -1 && prect2 != -1)
            {
                double DifPrect = Math.Abs((prect2 - prect1));
                if ((DifPrect) < 5.0)
                {
                    itest4.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.FAIL);
                }
                itest4.UpdateTestDescWithoutDecimalRounding(string.Format("|Prect_2 - Prect_1| is {0}W, Limit[<5 W]", DifPrect));
            }
            else
            {
                itest4.UpdateTestResult(TestResult.ManuallyVerify);
                itest4.UpdateTestDesc("could not measure Prect1 and Prect2, verify setup and rerun");
            }
        }

        /// <summary>
        /// Checks that every PLA_2 packet in the list got an ACK_495B or ACK_497 response. The
        /// first other response marks FAIL and ends the loop.
        /// </summary>
        private void verifyPLA2Response(List<QIMsg> ReqQimsgs, QITestResult itest5)
        {
            if (ReqQimsgs.Count > 0)
            {
                List<QIMsg> QIMsg_PLA_Before_XCE_Packets = ReqQimsgs.Where(x => x.msgType == MsgType.Power_Loss_Accounting_2).ToList();
                if (QIMsg_PLA_Before_XCE_Packets.Count > 0)
                {
                    bool IsPass = false;
                    foreach (QIMsg item in QIMsg_PLA_Before_XCE_Packets)
                    {
                        // Packets with no response found are skipped. If every response is null,
                        // IsPass stays false and itest5 is left untouched.
                        QIMsg PCH_ResponseMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(ReqQimsgs, item, MsgDecodedEnum.Cause_of_Power_Change_G_C0);
                        if (PCH_ResponseMsg != null)
                        {
                            if (PCH_ResponseMsg.msgType == MsgType.ACK_495B || PCH_ResponseMsg.msgType == MsgType.ACK_497)
                            {
                                itest5.UpdateTestResult(TestResult.PASS);
                                IsPass = true;
                            }
                            else
                            {
                                itest5.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, PCH_ResponseMsg, string.Format("Captured response for PLA_2 message is {0}, Expected response is ACK", PCH_ResponseMsg.msgType));
                                IsPass = false;
                                break;
                            }
                        }
                    }
                    // On success, the mapping covers the span from the first to the last PLA_2
                    // packet.
                    if (IsPass)
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, QIMsg_PLA_Before_XCE_Packets.First().GlobalPktIndex, QIMsg_PLA_Before_XCE_Packets.First().dStartTime, QIMsg_PLA_Before_XCE_Packets.Last().dStartTime, "Captured ACK response for all PLA_2 packets");

                }
                else
                {
                    itest5.UpdateTestResult(TestResult.ManuallyVerify);
                    itest5.UpdateTestDesc("No PLA_2 data packets were captured");
                }
            }
            else
            {
                itest5.UpdateTestResult(TestResult.ManuallyVerify);
                itest5.UpdateTestDesc("No PLA_2 data packets were captured");
            }
        }
        /// <summary>
        /// Always reports ManuallyVerify; the sequence argument is not read.
        /// </summary>
        private void ValidateVrectgm(QIvalidationhelper ReqSeq, QITestResult itest6)
        {
            itest6.UpdateTestResult(TestResult.ManuallyVerify);
            itest6.UpdateTestDesc("Vrect_gm_average data not captured");
        }
    }
}
