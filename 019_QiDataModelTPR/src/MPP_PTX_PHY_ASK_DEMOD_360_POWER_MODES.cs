/*
 * Checks the rectified voltage and power a receiver reports in the 360 kHz power transfer phase
 * against targets, once power control has settled. GettheXCEIdlePkts finds that phase and the
 * first two XCE_Idle or XCE_NoVRectMax assertions. TR2_3_ValidateVRECTandPRECT takes one of those
 * assertions and derives Vrect and Prect targets, either from the PRU_STAT packet before the phase
 * or, for the second target set, from a fixed Prect and a helper-supplied Vrect. It then averages
 * the PLA_1 packets that follow the assertion and grades each average. Verdicts go to the
 * QITestResult and to the optional measurement list. ObjComm, QiPktData and TestCaseEnum must be
 * set before use.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    namespace TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.CommPhyLayerHelper
    {
        public class MPP_PTX_PHY_ASK_DEMOD_360_POWER_MODES
        {
            public QI_TesterCommCfg ObjComm { get; set; }
            public QIvalidationhelper QiPktData { get; set; }
            /// <summary>
            /// Chooses which PRU_STAT fields supply the targets, which Vrect the helper returns for
            /// the second target set, and which Prect cap ReconsiderPrectValueBasedOnModXCAP
            /// applies.
            /// </summary>
            public ComplianceTestEnum TestCaseEnum { get; set; }
            /// <summary>
            /// Prect target for the second target set. Its main effect is to keep the target off -1
            /// so that averaging runs, because the second-set Prect check compares against the
            /// tolerance argument instead.
            /// </summary>
            private double PrectTarget2_Constant = 1.0;
            /// <summary>
            /// Half-width of the Vrect window, applied on both sides of the target. A 5.0 target
            /// accepts averages from 4.75 to 5.25 inclusive.
            /// </summary>
            private double Vrect1_2Tolerance = 0.25;

            /// <summary>
            /// Fills the ref arguments in place: PT360 from the helper's 360 kHz phase lookup, then
            /// the first and second XCE_Idle or XCE_NoVRectMax assertions in capture order. An
            /// assertion ref keeps whatever the caller passed when there are too few assertions. A
            /// third assertion marks the test Troubleshoot, but the first two are still returned.
            /// If the phase is not found, only PT360 is written.
            /// </summary>
            public void GettheXCEIdlePkts(QITestResult testObj,ref QIPhaseControl PT360 , ref AssersionMsg _2ndXCEIdeal,ref AssersionMsg _1stXCEIdeal)
            {
                PT360 = ObjComm.obj_MPPhelper.verify360PTPhase(testObj, this.QiPktData, false, MsgType.NEGOTIATION_360000kHz);
                if (PT360 != null)
                {
                    List<AssersionMsg> temp = QiPktData.FWassersionMsgs.Where(x => x.msgType == MsgType.XCE_Idle || x.msgType == MsgType.XCE_NoVRectMax).ToList();
                    if (temp.Count > 0)
                        _1stXCEIdeal = temp[0];
                    if (temp.Count > 1)
                        _2ndXCEIdeal = temp[1];//If Power control is stable twice during the test execution
                    if (temp.Count > 2)
                    {
                        testObj.UpdateTestResult(TestResult.Troubleshoot);
                        testObj.UpdateTestDesc("Power control stabilized more than twice,throughout the execution of test", -1);
                    }
                }
            }

            /// <summary>
            /// This Method validates and gets the Prect for phylayer test cases 2 and 3
            /// </summary>
            /// <param name="XCEideal"></param>
            /// <param name="PT360"></param>
            /// <param name="testCase"></param>
            public void TR2_3_ValidateVRECTandPRECT(AssersionMsg XCEideal, ref QIPhaseControl PT360, 
                QITestResult itest, ref double VrectTaget, ref double PrectTarget,
                string Prectstring, string Vrectstring,bool isSecondTargetData, 
                double PrectTolerance, TestCaseDetails testCase)
            {
                // The -1 values mark the window bounds as not yet found. ValidatePLA2packet
                // overwrites them only when PLA_1 packets exist in the window.
                QIMsg FirstMsgInd = null;
                double StartTimeind = -1;//No index is -1. 
                double StopTimeind = -1;

                if (PT360 == null)
                {
                    itest.UpdateTestResult(TestResult.Troubleshoot);
                    itest.UpdateTestDesc("TPR unable to find 360kHz Power transfer phase sequence", -1);
                }
                else if (XCEideal == null)
                {
                    itest.UpdateTestResult(TestResult.Troubleshoot);
                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PT360.qIMsgs.FirstOrDefault(), "Power control was not stabilized");
                }
                else
                {
                    // Targets come back only through the ref arguments. When none can be derived,
                    // they keep the caller's values, and the next step skips grading if either is
                    // still -1.
                    VrectPrectTargetConsiderationfortestCase(this.QiPktData, XCEideal, PT360, itest, ref VrectTaget, ref PrectTarget, isSecondTargetData);
                    ValidatePLA2packet(PT360, itest, XCEideal, ref StartTimeind, ref StopTimeind, ref FirstMsgInd, VrectTaget, 
                        PrectTarget, Prectstring, Vrectstring, isSecondTargetData, PrectTolerance, testCase);
                }

            }

            /// <summary>
            /// PLA2,Plat_LCap2 and Plat_LCap1 --Common method to validate
            /// </summary>
            /// <param name="itest"></param>
            private (double FinalVrect1, double FinalPrect1) ValidatePLA2packet(QIPhaseControl PT360, QITestResult itest, AssersionMsg XCEIdeal, ref double StartTime, ref double StopTime, ref QIMsg FirstMsg, 
               double VrectTagret, double PrectTarget, 
               string Prectstring, string Vrectstring,  bool isPrectVrect2Calculation, double tolerance, TestCaseDetails testCase)
            {
                (double FinalVrect1, double FinalPrect1) FinalTargets = (-1, -1);
                // -1 is the no-target marker. If either target is still -1, grading is skipped,
                // itest is left untouched and (-1, -1) is returned.
                if (!PrectTarget.Equals(-1) && !VrectTagret.Equals(-1))
                {
                    // The window takes packets that start after the assertion starts and stop
                    // before 60 time units after it ends. For an assertion spanning 1000 to 1200,
                    // a PLA_1 from 1210 to 1250 is included, but one stopping at 1260 is not.
                    List<QIMsg> neg360_qIMsgs = PT360.qIMsgs.Where(s => s.dStartTime > XCEIdeal.dStartTime && s.dStopTime < XCEIdeal.dStopTime + 60 && s.msgType == MsgType.PLA_1).ToList();
                    if (neg360_qIMsgs.Any())
                    {
                        StartTime = neg360_qIMsgs.FirstOrDefault().dStartTime;
                        StopTime = neg360_qIMsgs.LastOrDefault().dStopTime;
                        FirstMsg = neg360_qIMsgs.FirstOrDefault();                       
                        // Each average is rounded to two decimals before grading. An average of
                        // 4.746 therefore becomes 4.75 and passes a 5.0 Vrect target.
                        FinalTargets.FinalVrect1 = Math.Round(neg360_qIMsgs.Average(x => x.iMsgElements.GetMsgElement(MsgDecodedEnum.VRECT_2_b).DecodedVal),2);
                        FinalTargets.FinalPrect1 = Math.Round(neg360_qIMsgs.Average(x => x.iMsgElements.GetMsgElement(MsgDecodedEnum.PRECT_2_b).DecodedVal), 2);
                        // Arguments are passed in Vrect, Prect order, matching the parameters of
                        // VerifyTestResults, so each value arrives at the check with the correct meaning.
                        VerifyTestResults(itest, FinalTargets.FinalVrect1, FinalTargets.FinalPrect1, VrectTagret, PrectTarget, StartTime, StopTime, FirstMsg, Prectstring, Vrectstring, isPrectVrect2Calculation, tolerance, testCase);                        
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.Troubleshoot);
                        this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, XCEIdeal, $"TPR unable to find PLA_2 after stable operating point");
                    }
                }
                return FinalTargets;
            }


            private void VerifyTestResults(QITestResult itest, double FinalVrect1, double FinalPrect1, double VrectTarget1, double PrectTarget1, double startTime, double stopTime, QIMsg firstMsg,
                 string PrectString,string VrectString, bool isPrectVrect2Calculation, double tolerance, TestCaseDetails testCase)
            {
                // Prect is graded before Vrect, and both write their verdict into the same itest.
                CalculateFinalPrect(itest, FinalPrect1, PrectTarget1, PrectString, startTime, stopTime, firstMsg, isPrectVrect2Calculation, tolerance, testCase.m_MeasurementObj);

                CalculateFinalVrect(itest, FinalVrect1, VrectTarget1, VrectString, startTime, stopTime, firstMsg, isPrectVrect2Calculation, testCase.m_MeasurementObj);

            }

            /// <summary>
            /// Has two modes. With isPrectVrect2Calculation set, the average must reach the
            /// tolerance value itself as an absolute minimum and PrectTarget is ignored. Otherwise
            /// it must reach PrectTarget minus tolerance; for example, a 10 W target with a 1 W
            /// tolerance passes any average of 9 W or more.
            /// </summary>
            private void CalculateFinalPrect(QITestResult itest2, double FinalPrect, double PrectTarget, string Temp, double startind, double stopind,
                QIMsg firstMsg , bool isPrectVrect2Calculation, double tolerance, List<Measurement> m_MeasurementObj = null)
            {
                string strVerifyStr = string.Empty;
                string PrectVrect2Str = "PRECT2";

                if (isPrectVrect2Calculation)
                {
                    if (FinalPrect >= tolerance)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                    }
                    strVerifyStr = $"Calculated {Temp} = {FinalPrect}W, Limits [\u2265 {tolerance}W]";
                }
                else
                {
                    if (FinalPrect >= PrectTarget - tolerance)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                    }
                    strVerifyStr = $"Calculated {Temp} = {FinalPrect}W, Limits [\u2265 {PrectTarget}W - {tolerance}W]";
                }
                // firstMsg is the first PLA_1 in the window, so it is set whenever this method is
                // reached through ValidatePLA2packet.
                this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, firstMsg.GlobalPktIndex, startind, stopind, strVerifyStr);
               
                MeasurmentType measure = MeasurmentType.actual_PrectPTX;
                // Temp is the caller's display label. Only the exact text PRECT2 switches the
                // recorded measurement type to actual_Prect2.
                if (Temp == PrectVrect2Str)
                    measure = MeasurmentType.actual_Prect2;
                m_MeasurementObj?.Add(MPP_Helper.UpdateMeasurementObj_MPP(measure, startind.ToString(), FinalPrect, Measurement_Unit.Watt, Measurement_Unit_Prefix.None));
            }

            private void CalculateFinalVrect(QITestResult itest2, double FinalVrect, double VrectTarget, string Temp,
                double startind, double stopind, QIMsg firstMsg ,bool isPrectVrect2Calculation, List<Measurement> m_MeasurementObj = null)
            {
                string PrectVrect2Str = "VRECT2";

                // Both ends of the window are inclusive. isPrectVrect2Calculation does not change
                // this check, only the label and measurement type passed in.
                double MinLimit = VrectTarget - Vrect1_2Tolerance;
                double MaxLimit = VrectTarget + Vrect1_2Tolerance;
                if (FinalVrect >= MinLimit && FinalVrect <= MaxLimit)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                }
                this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, firstMsg.GlobalPktIndex, startind, stopind, $"Calculated {Temp} = {FinalVrect}V, Limits [{VrectTarget}V \u00B1 {Vrect1_2Tolerance}V]");


                MeasurmentType measure = MeasurmentType.actual_VrectPTX;
                // Only the exact label VRECT2 records the value as actual_Vrect2.
                if (Temp == PrectVrect2Str)
                    measure = MeasurmentType.actual_Vrect2;
                m_MeasurementObj?.Add(MPP_Helper.UpdateMeasurementObj_MPP(measure, startind.ToString(), FinalVrect, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
            }

            /// <summary>
            /// This method validates and gets the targets for VRECT and PRECT based on the test case
            /// </summary>
            /// <param name="QiPktData"></param>
            /// <param name="_1stXCEIdeal"></param>
            /// <param name="PT360"></param>
            /// <param name="itest1"></param>
            /// <param name="VrectTagret1"></param>
            /// <param name="PrectTarget1"></param>
            /// <returns></returns>
            private bool VrectPrectTargetConsiderationfortestCase(QIvalidationhelper QiPktData, AssersionMsg _1stXCEIdeal, QIPhaseControl PT360, QITestResult itest1, ref double VrectTagret1, ref double PrectTarget1,bool isSecondTargetData=false)
            {
                // Targets are derived only when the chosen assertion is XCE_Idle. An
                // XCE_NoVRectMax assertion is graded Troubleshoot and leaves the targets as passed
                // in. The method returns false on both paths.
                if (_1stXCEIdeal.msgType == MsgType.XCE_Idle)
                    DataConsiderationforVrectandPrectTarget(QiPktData, this.ObjComm, this.TestCaseEnum, PT360, itest1, ref VrectTagret1, ref PrectTarget1,isSecondTargetData);
                else
                {
                    itest1.UpdateTestResult(TestResult.Troubleshoot);
                    this.ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, _1stXCEIdeal, $"Power control was not stabilized");
                }
                return false;
            }

            /// <summary>
            /// This function decides VRECT target and PREC target based on the test case and the config values for VRECT and PREC 
            /// </summary>
            /// <param name="QiPktData">Structure of all QI packets</param>
            /// <param name="ObjComm">Communication setip object</param>
            /// <param name="TestCaseEnum">Test case ID to run</param>
            /// <param name="PT360">Structure which has all the QI packets for a QI phase</param>
            /// <param name="itest1">Test object to update the test results</param>
            /// <param name="VrectTagret">Updated with the user entered value if present</param>
            /// <param name="PrectTarget">Updated with the user entered value if present</param>
            private void DataConsiderationforVrectandPrectTarget(QIvalidationhelper QiPktData, QI_TesterCommCfg ObjComm, ComplianceTestEnum TestCaseEnum, QIPhaseControl PT360, QITestResult itest1, ref double VrectTagret, ref double PrectTarget, bool isSecondTargetData=false)
            {
                // Both branches read the last PRU_STAT packet before the first message of the 360
                // kHz phase. PT360.qIMsgs must be non-empty, or First throws.
                if (PT360 != null)
                {
                    if (isSecondTargetData)
                    {
                        var (vrectDecEnum, prectDecEnum) = ObjComm.obj_MPPhelper.GetVrectAndPrectTargetForPhylayerTestCase(TestCaseEnum, isSecondTargetData);
                        //Get Prect from the PRU static config
                        QIMsg GetExtendedPowerCapPkt = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < PT360.qIMsgs.First().iMsgInd && x.msgType == MsgType.PRU_STAT);
                        // In this branch the PRU_STAT packet only has to exist: Prect comes from
                        // PrectTarget2_Constant and Vrect from the helper for the test case.
                        if (GetExtendedPowerCapPkt != null)
                        {
                            PrectTarget = PrectTarget2_Constant;
                            VrectTagret = ObjComm.obj_MPPhelper.Consideration_VrectTargetforPhyLayerTestCase(TestCaseEnum);
                        }
                        else
                        {
                            // Targets are left at the caller's values, so grading still runs later
                            // if those were not -1.
                            itest1.UpdateTestResult(TestResult.Troubleshoot);
                            itest1.UpdateTestDesc("TPR did not receive Power Modes Extended Capabilities packet", -1);
                        }
                    }
                    else
                    {
                        // The tuple is taken in the same order as the second-target branch,
                        // so the helper's return order decides which field feeds which target.
                        var (vrectDecEnum, prectDecEnum) = ObjComm.obj_MPPhelper.GetVrectAndPrectTargetForPhylayerTestCase(TestCaseEnum, isSecondTargetData);
                        //Get Prect from the PRU static config
                        QIMsg GetExtendedPowerCapPkt = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < PT360.qIMsgs.First().iMsgInd && x.msgType == MsgType.PRU_STAT);
                        if (GetExtendedPowerCapPkt != null)
                        {
                            // Field values are read through the enums the helper returned, and
                            // Prect may then be capped for perpendicular coil positions.
                            PrectTarget = GetExtendedPowerCapPkt.iMsgElements.GetMsgElement(prectDecEnum).DecodedVal;
                            VrectTagret = GetExtendedPowerCapPkt.iMsgElements.GetMsgElement(vrectDecEnum).DecodedVal;
                            ReconsiderPrectValueBasedOnModXCAP(TestCaseEnum, ref PrectTarget);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.Troubleshoot);
                            itest1.UpdateTestDesc("TPR did not receive Power Modes Extended Capabilities packet", -1);
                        }
                    }
                }
            }

            /// <summary>
            /// This method limits the prect target for perpendicular coil positions
            /// </summary>
            /// <param name="TestCaseEnum"></param>
            /// <param name="PrectTarget"></param>
            private void ReconsiderPrectValueBasedOnModXCAP(ComplianceTestEnum TestCaseEnum, ref double PrectTarget)
            {
                // Caps apply only when the test case's position description matches one of the two
                // perpendicular positions; all other positions keep the PRU_STAT value.
                string defaultPositionInfo = CommonHelper.GetPositionInfo_MPP(TestCaseEnum);
                if (defaultPositionInfo.Equals(EnumHelper.GetEnumDescription(CoilPositionField.Perpendicular_CenterTX, true))
                    || defaultPositionInfo.Equals(EnumHelper.GetEnumDescription(CoilPositionField.Perpendicular_Max, true)))
                {
                    switch (TestCaseEnum)
                    {
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_2_M30:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_2_M20:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_2_M15:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_9_M30:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_9_M20:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_9_M15:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_9_M10:
                            // Math.Min only ever lowers the target: a reported 20 becomes 15,
                            // while 12 stays 12.
                            PrectTarget = Math.Min(PrectTarget, 15);
                            break;
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_5_M30:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_5_M20:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_5_M15:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_5_M10:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_10_M30:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_10_M20:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_10_M15:
                        case ComplianceTestEnum.Phylayer_MAX_PWR_360KHz_8_10_M10:
                            // This group is capped at 5, so a reported 8 becomes 5 and 3 stays 3.
                            PrectTarget = Math.Min(PrectTarget, 5);
                            break;
                        // Any other test case at a perpendicular position keeps its uncapped
                        // target.
                        default:
                            break;
                    }
                }
            }
        }
    }
}
