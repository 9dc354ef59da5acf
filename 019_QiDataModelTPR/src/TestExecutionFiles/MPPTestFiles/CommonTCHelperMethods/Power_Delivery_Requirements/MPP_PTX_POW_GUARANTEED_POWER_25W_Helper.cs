/*
 * Checks a recorded power transfer test run against captured Qi packets and tester assertion
 * messages, and collects the sub-results that ValidateSubTest hands to UpdateMainTestRes.
 * ValidateSubTest first picks the second to fourth XCE ideal assertions. It then optionally checks
 * the MODEXCAP packet, checks the CAL_CAP response inside the 360 kHz power transfer phase, and
 * compares Prect after each chosen XCE ideal with a per-step limit. The four properties must be
 * set before any method runs, because every check reads packets through QiPktData and reports
 * through ObjComm.obj_MPPhelper. The gain and inverter voltage helpers follow the same pattern:
 * find a request, find its response, and compare a decoded value with a limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms.DataVisualization.Charting;
using LordeLix;
using Point = System.Drawing.Point;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_25W_Helper
    {
        #region Common
        /// <summary>
        /// Supplies obj_MPPhelper, through which every packet lookup and result mapping in this
        /// class goes.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        /// <summary>
        /// Supplies the test ID used in each sub-result name, the enum for the position check, and
        /// the measurement list that validatePrect appends to.
        /// </summary>
        public TestCaseDetails _testCase { get; set; }
        /// <summary>
        /// Overall result; GetXCEidealforValidation may mark it ineffective, and the finally block
        /// in ValidateSubTest folds the sub-results into it.
        /// </summary>
        public QITestResult _testobj { get; set; }

        #endregion
        /// <summary>
        /// Runs the sub-checks in a fixed order. When is231check is true, the MODEXCAP result is
        /// listed first, followed by the CAL_CAP result and the three Prect results. A result is
        /// added only after its check returns, so if a check throws, that result and every later
        /// one are left out, while results already collected are still reported.
        /// </summary>
        public bool ValidateSubTest(bool is231check = false)
        {
            bool tempRes = false;
            string prect1 = "PRECT1", prect2 = "PRECT2", prect3 = "PRECT3";
            QITestResult TestResult_TR0 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_CAP data packet", 1);
            QITestResult itest1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + prect1, 2);
            QITestResult itest2 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + prect2, 3);
            QITestResult itest3 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + prect3, 4);
            QITestResult TestResult_TR1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify MODEXCAP data packet", 5);
            List<QITestResult> QiTestResList = new List<QITestResult>();

            QIPhaseControl PT360 = null;

            AssersionMsg XCEIdeal = null, XCEIdeal2 = null, XCEIdeal3 = null;
            // Prect floor in watts for the first two Prect steps; limit30W is the floor used for
            // the third step.
            double limit25W = 24.5;
            double limit30W = 20.6;
            QIMsg PLAAftrXCEIdeal1 = null, PLAAftrXCEIdeal2 = null;

            double Prect1_Val = -1, Prect2_Val = -1, Prect3_Val = -1;
            double VinLimit = 1;//Validate Vin expercted 1 V
            double ExpectedVin = 20;
            double ExpectedGain = 0.95;

            // Fills XCEIdeal, XCEIdeal2 and XCEIdeal3 from the second, third and fourth XCE ideal
            // assertions; any that do not exist stay null, which makes their Prect step
            // ineffective.
            GetXCEidealforValidation(_testobj, QiPktData, ref XCEIdeal, ref XCEIdeal2, ref XCEIdeal3);

            bool ifpsls_reqd = IfGainCheckReq(_testCase.TestCaseEnum);


            try
            {


                if (is231check)
                {
                    ValidateModeXCap(QiPktData, TestResult_TR1);
                    QiTestResList.Add(TestResult_TR1);
                }
                // PT360 is passed by ref so the phase found here reaches the caller, though each
                // Prect step looks it up again.
                TR0verifyCAL_CAPpacket(QiPktData, TestResult_TR0, ref PT360);
                QiTestResList.Add(TestResult_TR0);


                // Each step reads Prect from the PLA message after its own XCE ideal; the third
                // step uses limit30W, so a measured 21 W passes there but would fail the first two
                // steps.
                TR1ValidatePrect(QiPktData, itest1, ref PT360, ref XCEIdeal, ref Prect1_Val, limit25W, ExpectedGain, _testobj, ExpectedVin, prect1);
                QiTestResList.Add(itest1);
                TR1ValidatePrect(QiPktData, itest2, ref PT360, ref XCEIdeal2, ref Prect2_Val, limit25W, ExpectedGain, _testobj, ExpectedVin, prect2);
                QiTestResList.Add(itest2);
                TR1ValidatePrect(QiPktData, itest3, ref PT360, ref XCEIdeal3, ref Prect3_Val, limit30W, ExpectedGain, _testobj, ExpectedVin, prect3);
                QiTestResList.Add(itest3);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Runs even after an exception, so the results gathered so far still reach the
                // main test result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(_testobj, QiTestResList);
            }
            return tempRes;

        }


        /// <summary>
        /// optional for 2.3.1, validated prior to M2.3
        /// </summary>
        /// <param name="qiPktData"></param>
        /// <param name="testResult"></param>
        /// <returns></returns>
        public bool ValidateModeXCap(QIvalidationhelper qiPktData, QITestResult testResult)
        {
            bool result = false;
            try
            {
                // Find the last QIMessage with specific attributes
                var modeCap = qiPktData.qIMsgs.LastOrDefault(x => x.msgType == MsgType.Power_Mode_Extended_Capabilities && x.msgCategory == MsgCategory.Foreign_Object);

                // Without the MODEXCAP packet there is no start time to anchor the QUIETL search,
                // so the check stops as ineffective.
                if (modeCap == null)
                {
                    testResult.UpdateTestResult(TestResult.Testcase_Ineffective);
                    testResult.UpdateTestDesc("TPR could not capture " + EnumHelper.GetPacketShortForm(MsgType.Power_Mode_Extended_Capabilities) + " packet");
                    return false;
                }

                // Only a QUIETL packet that starts after the MODEXCAP packet counts, and the last
                // such packet is used.
                QIMsg NPMquiestObjmodeXCAP = qiPktData.qIMsgs.LastOrDefault(x => x.msgType == MsgType.QUIETL && x.msgCategory == MsgCategory.Foreign_Object && x.dStartTime > modeCap.dStartTime);

                if (NPMquiestObjmodeXCAP == null)
                {
                    testResult.UpdateTestResult(TestResult.Testcase_Ineffective);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, modeCap, "TPR could not capture " + EnumHelper.GetPacketShortForm(MsgType.QUIETL) + " packet");
                    return false;
                }

                // The active power mode comes from the MODEXCAP packet, while the potential load
                // power is read from the QUIETL packet found above.
                var activePowerMode = ObjComm.obj_MPPhelper.GetQIdecodedElement(modeCap.iMsgElements, MsgDecodedEnum.QI_Protocol_ActPwrMode);
                double activeMode = activePowerMode.DecodedVal;


                var decodedElement = ObjComm.obj_MPPhelper.GetQIdecodedElement(NPMquiestObjmodeXCAP.iMsgElements, MsgDecodedEnum.C_POW_SOURCE_ST);
                double DecodedVal = decodedElement.DecodedVal;

                string modeName = GetPowerModeName(activeMode);
                // Only mode 3, which GetPowerModeName labels HPM, is judged; for example, mode 3
                // with 14 W fails and mode 3 with 15 W passes.
                if (activeMode == 3)
                {
                    bool isValid = DecodedVal >= 15;
                    testResult.UpdateTestResult(isValid ? TestResult.Tester_Validation_Pass : TestResult.Tester_Validation_Fail);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, NPMquiestObjmodeXCAP,
                        string.Format("Recorded power mode is {0}, NPM potential load power is {1} W", modeName, DecodedVal));
                    testResult.UpdateTestDesc("Expected: MODEXCAP[NPM Potential Load Power] ≥ 15 W");
                    result=isValid;
                }
                else
                {
                    // For any other mode, the test name is replaced with an informational note and
                    // the result is Normal, so the check returns true without comparing the power.
                    testResult.TestName = string.Format("Note : Recorded power mode is {0}, NPM potential load power is {1} W", modeName, DecodedVal);
                    testResult.UpdateTestResult(TestResult.Tester_Validation_Normal);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult,NPMquiestObjmodeXCAP, "");
                    result= true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
                result= false;
            }
            return result;
        }

        /// <summary>
        /// The mode is truncated to int before matching, so 1.9 maps to NPM; any value outside 0 to
        /// 3 gives Unknown.
        /// </summary>
        private string GetPowerModeName(double activeMode)
        {
            switch ((int)activeMode)
            {
                case 0: return "CPM";
                case 1: return "NPM";
                case 2: return "LPM";
                case 3: return "HPM";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Finds the 360 kHz power transfer phase, takes the Prect value from the PLA message after
        /// the given XCE ideal, and judges it with validatePrect; prect and PT360 are written back
        /// to the caller.
        /// </summary>
        private void TR1ValidatePrect(QIvalidationhelper QiPktData, QITestResult itest, ref QIPhaseControl PT360, ref AssersionMsg XCEIdeal, ref double prect,
            double tolerance, double ExpectedGain, QITestResult testobj, double ExpectedVin, string PrectString)
        {
            QIMsg prectQImsg = null;

            // Looked up afresh on every call, overwriting whatever PT360 the caller passed in.
            PT360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (PT360 == null)
            {
                itest.UpdateTestResult(TestResult.Testcase_Ineffective);
                itest.UpdateTestDesc("TPR unable to find 360kHz Power transfer phase sequence");
                //Test 2 Ineffective
                return;
            }
            else if (XCEIdeal == null)
            {
                itest.UpdateTestResult(TestResult.Testcase_Ineffective);
                // The ineffective result is mapped to the first message of the phase.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PT360.qIMsgs.FirstOrDefault(), "Power control was not stabilized");
                return;
            }
            //Validate Prect
            if (!ObjComm.obj_MPPhelper.GetPLA_2_Prect_afterXCEIdeal(XCEIdeal, PT360.qIMsgs, ref prectQImsg, ref prect, itest))
                return;
            validatePrect(prect, tolerance, itest, prectQImsg, PrectString);

        }
        /// <summary>
        /// Checks that the last matching get request inside the 360 kHz power transfer phase was
        /// answered with a CAL_CAP packet whose CAL_M0 is 1.
        /// </summary>
        private void TR0verifyCAL_CAPpacket(QIvalidationhelper QiPktData, QITestResult itest0, ref QIPhaseControl PT360)
        {
            QIMsg LastGetReqCalcapMsg;
            QIMsg calcapMsg = null;

            PT360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (PT360 == null)
            {
                itest0.UpdateTestResult(TestResult.Testcase_Ineffective);
                itest0.UpdateTestDesc("TPR unable to find 360kHz Power transfer phase sequence");
                //Test 0 Ineffective
                return;
            }

            // Only requests inside the phase are searched, matched on the action-command value 16,
            // and the last match is used.
            LastGetReqCalcapMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PT360.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.CC_Action_Commands, 16, -1);
            if (LastGetReqCalcapMsg == null)
            {
                itest0.UpdateTestResult(TestResult.Testcase_Ineffective);
                itest0.UpdateTestDesc("TPR could not capture Get Request PTx Calibration Capabilities packet");
                return;
            }


            // The response is searched in the full message list, not just the phase, keyed on the
            // request and C_CAL_Version.
            calcapMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, LastGetReqCalcapMsg, MsgDecodedEnum.C_CAL_Version);
            if (calcapMsg == null)
            {
                itest0.UpdateTestResult(TestResult.Testcase_Ineffective);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest0, LastGetReqCalcapMsg, "TPR could not capture Calibration Capabilities packet");
            }
            else
            {
                // The packet type is checked inside, so a response of another type is reported as
                // ineffective there.
                ValidateCAL_CAPdataPacket(calcapMsg, itest0);
            }
            return;
        }

        /// <summary>
        /// Returns true only when the coil position text for the test case equals the psls enum
        /// description.
        /// </summary>
        private bool IfGainCheckReq(ComplianceTestEnum testCaseEnum)
        {
            bool ifpsls_reqd = false;
            string poscheck = CommonHelper.GetPositionInfo_MPP(testCaseEnum);
            if (poscheck.Equals(EnumHelper.GetEnumDescription(CoilPositionField.psls, true)))
            {
                ifpsls_reqd = true;
            }
            return ifpsls_reqd;
        }
        /// <summary>
        /// Uses the first PLA_1 assertion message and passes when its decoded G is at least
        /// ExpectedGain; with 0.95, a G of exactly 0.95 passes. With no PLA_1 message, the result
        /// is ineffective and false is returned.
        /// </summary>
        private bool CalculateGain(QIvalidationhelper QiPktData, double ExpectedGain, QITestResult itest)
        {
            bool psls_condition = false;
            //Gain calculated after calibration is executed only
            AssersionMsg GainAssetrionMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PLA_1);
            if (GainAssetrionMsg != null)
            {
                var CalcGain = GainAssetrionMsg.assertionMsgElements.GetMsgElement(MsgDecodedEnum.G).DecodedVal;
                if (CalcGain >= ExpectedGain)
                {
                    itest.UpdateTestResult(TestResult.Tester_Validation_Pass);
                    psls_condition = true;
                }
                else
                    itest.UpdateTestResult(TestResult.Tester_Validation_Fail);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, GainAssetrionMsg, $"The measured gain G is {CalcGain}, Limit [>= {ExpectedGain}]");
            }
            else
            {
                itest.UpdateTestResult(TestResult.Testcase_Ineffective);
                itest.UpdateTestDesc("Tester unable to calculate gain");
            }
            return psls_condition;
        }
        /// <summary>
        /// Compares inclusively: with a tolerance of 24.5, 24.5 W passes and 24.4 W fails.
        /// </summary>
        private void validatePrect(double prect, double tolerance, QITestResult itest1, QIMsg PLAAftrXCEIdeal, string PrectString)
        {
            string prect2 = "PRECT2", prect3 = "PRECT3";
            if (prect >= tolerance)
            {
                itest1.UpdateTestResult(TestResult.Tester_Validation_Pass);
            }
            else
            {
                itest1.UpdateTestResult(TestResult.Tester_Validation_Fail);
            }
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PLAAftrXCEIdeal, $"The measured {PrectString} is {prect} W. Limits [{PrectString} ≥ {tolerance}W]");
            // Picks the measurement key from the label: PRECT2 and PRECT3 get their own keys, and
            // any other label falls back to PLoadP1.
            var MeasurementKey = MeasurmentType.PLoadP1;
            if (PrectString == prect2) MeasurementKey = MeasurmentType.PLoadP2;
            else if (PrectString == prect3) MeasurementKey = MeasurmentType.PLoadP3;

            // Records the value against the PLA message start time, so PLAAftrXCEIdeal must not be
            // null at this point.
            _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurementKey, PLAAftrXCEIdeal.dStartTime.ToString(), prect, Measurement_Unit.Watt));
        }
        /// <summary>
        /// Has three outcomes: a CAL_CAP packet with CAL_M0 equal to 1 passes, one with another
        /// value fails, and a missing CAL_M0 or a packet of another type is ineffective.
        /// </summary>
        private void ValidateCAL_CAPdataPacket(QIMsg CalCAPPacket, QITestResult itest0)
        {
            if (CalCAPPacket.msgType == MsgType.CAL_Cap)
            {
                // The null-conditional leaves CAL_M0Val null when the element is absent, which
                // leads to the ineffective branch.
                var CAL_M0Val = CalCAPPacket.iMsgElements.GetMsgElement(MsgDecodedEnum.C_CAL_M0)?.DecodedVal;
                if (CAL_M0Val.HasValue)
                {
                    if (CAL_M0Val == 1)
                        itest0.UpdateTestResult(TestResult.Tester_Validation_Pass);
                    else
                        itest0.UpdateTestResult(TestResult.Tester_Validation_Fail);

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest0, CalCAPPacket, string.Format("PTx sent CAL_CAP data packet with CAL_M0 set to {0}, Expected 1", CAL_M0Val));
                }
                else
                {
                    itest0.UpdateTestResult(TestResult.Testcase_Ineffective);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest0, CalCAPPacket, "Calibration Mode data not found");
                }
            }
            else
            {
                itest0.UpdateTestResult(TestResult.Testcase_Ineffective);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest0, CalCAPPacket, "PTx sent " + EnumHelper.GetPacketShortForm(CalCAPPacket.msgType)
                  + " data packet for Get Request PTx Calibration Capabilities, Expected : CAL_CAP");
            }
        }
        /// <summary>
        /// Finds the last inverter voltage get request and its observed response, then compares the
        /// measured value with ExpectedVin; false covers both a failed comparison and a missing
        /// request or response.
        /// </summary>
        private bool ValidateVinv(QIvalidationhelper QiPktData, double ExpectedVin, ref QITestResult VinTestResult)
        {
            bool ifVinValidation = false;
            QIMsg GetReqInvMsg = null;
            QIMsg InvResponse = null;

            //Validate the Inv packet
            GetReqInvMsg = ValidateGetReqInvVolt(QiPktData);
            if (GetReqInvMsg == null)
            {
                VinTestResult.UpdateTestResult(TestResult.Testcase_Ineffective);
                VinTestResult.UpdateTestDesc("TPR unable to capture the Inv voltage get request message");

            }
            else
            {
                double MeasuredVin;
                InvResponse = ValidateInvVoltQimsg(QiPktData, GetReqInvMsg, out MeasuredVin);
                if (InvResponse == null)
                {
                    VinTestResult.UpdateTestResult(TestResult.Testcase_Ineffective);
                    VinTestResult.UpdateTestDesc("TPR unable to capture the Inv voltage response message");

                }
                else
                {
                    ifVinValidation = ValidateVin(ExpectedVin, MeasuredVin, VinTestResult, InvResponse);
                }
            }
            return ifVinValidation;
        }
        /// <summary>
        /// Validates GetReqInvVolt packet
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        private QIMsg ValidateGetReqInvVolt(QIvalidationhelper QiPktData)
        {
            // Searches all captured messages rather than a single phase, matched on the
            // action-command value 2, and takes the last match.
            var GetReqInvMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QiPktData.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.CC_Action_Commands, 2, -1);
            return GetReqInvMsg;
        }
        /// <summary>
        /// Validates ObservableInvVolt Reponse qimsg packet
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="GetReqInvMsg"></param>
        /// <param name="MeasuredVin"></param>
        /// <returns></returns>
        private QIMsg ValidateInvVoltQimsg(QIvalidationhelper QiPktData, QIMsg GetReqInvMsg, out double MeasuredVin)
        {
            // Stays -1 whenever no matching response is returned, so callers must check the
            // returned message before using this value.
            MeasuredVin = -1;
            QIMsg InvVoltResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, GetReqInvMsg, MsgDecodedEnum.CC_Action_Commands);

            // A response of any other type is treated the same as no response.
            if (InvVoltResponse != null && InvVoltResponse.msgType == MsgType.ObservedInvVolt_Foregin_Object)
            {
                MeasuredVin = InvVoltResponse.iMsgElements.GetMsgElement(MsgDecodedEnum.C_Measured_Battery_Voltage).DecodedVal;
                return InvVoltResponse;
            }
            return null;
        }
        /// <summary>
        /// Validates measuredVin is greater than expectedVin
        /// </summary>
        /// <param name="ExpectedVin"></param>
        /// <param name="MeasuredVin"></param>
        /// <param name="itest2"></param>
        /// <param name="InvResponse"></param>
        private bool ValidateVin(double ExpectedVin, double MeasuredVin, QITestResult itest2, QIMsg InvResponse)
        {
            bool ifVinValidation = false;
            // Strictly greater: with ExpectedVin at 20, a measured 20 V fails and 20.1 V passes.
            if (MeasuredVin > ExpectedVin)
            {
                itest2.UpdateTestResult(TestResult.Tester_Validation_Pass);
                ifVinValidation = true;
            }
            else
            {
                itest2.UpdateTestResult(TestResult.Tester_Validation_Fail);
            }
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, InvResponse, $"The measured Vinv is {MeasuredVin} V. Expected Vin is {ExpectedVin} V.");
            return ifVinValidation;
        }

        /// <summary>
        /// To Validate the XCE ideal required for validating Prect, gets the 2nd, 3rd and 4th XCE ideal assertion messages
        /// and marks the test ineffective when power control stabilized more often than expected
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="Qipktdata"></param>
        /// <param name="XCEIdeal2"></param>
        /// <param name="XCEIdeal3"></param>
        /// <param name="XCEIdeal4"></param>
        private void GetXCEidealforValidation(QITestResult testobj, QIvalidationhelper Qipktdata, ref AssersionMsg XCEIdeal2
            , ref AssersionMsg XCEIdeal3, ref AssersionMsg XCEIdeal4)
        {
            // Both QUIETL and QUIETM XCE ideal assertions are kept, in their list order.
            var XceIdealMsgs = Qipktdata.FWassersionMsgs?.Where(x => x.msgType == MsgType.QUIETL_PLA_XCE_IDEAL || x.msgType == MsgType.QUIETM_PLA_XCE_IDEAL).ToList();

            List<AssersionMsg> afterPhaseStable = XceIdealMsgs;

            // Index 0 is skipped; with three messages only the first two refs are set, and the
            // third keeps the value passed in, which is null when called from ValidateSubTest.
            if (afterPhaseStable.Count > 1)
                XCEIdeal2 = afterPhaseStable[1];
            if (afterPhaseStable.Count > 2)
                XCEIdeal3 = afterPhaseStable[2];
            if (afterPhaseStable.Count > 3)
                XCEIdeal4 = afterPhaseStable[3];

            // Five or more messages mark the whole test ineffective, but the refs are still filled
            // from indexes 1 to 3.
            if (afterPhaseStable.Count > 4)
            {
                testobj.UpdateTestResult(TestResult.Testcase_Ineffective);
                testobj.UpdateTestDesc("Power control stabilized more than expected occurance,throughout the execution of test");
            }
        }
    }
}
