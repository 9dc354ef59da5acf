/*
 * Runs an MPP power-delivery test and judges its captured message log. ExecuteTestcase starts the
 * service and, when the test is selected, runs a central-coil MPP test mode, turns on the tester,
 * negotiates, and stores the captured messages as one validation helper before stopping the
 * service. ValidateTest hands the first stored helper to ValidateSubTest. ValidateSubTest finds
 * the negotiation and power-transfer phases and a stable XCE packet, then reads two
 * inverter-voltage Get replies, one before and one after a 400mA load. From these it computes
 * ratios G1 and G2 against limits from getGRangeAndVINVLimit and checks how far the two inverter
 * voltages differ. ExecuteTestcase must therefore run before ValidateTest, because the helper list
 * it fills is the only input validation reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using static AppFrameWork.StaticHelpers;
using LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_PR_MAX : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            /*
             * 1. start the service with PTX in MPP operation
             * 2. Verify Negotiation and Power transfer phase
             * 3. Read the Get [PTx Inverter Voltage] packet - GLb= 2
             * 4. Analyze the results 
             * 5. Stop the service
             */
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // The service is started and stopped whether or not the test is selected; only capture
            // and helper creation depend on the flag.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Central_MPPTestMode;
                List<byte> controlerr = new List<byte>();
                // Six bytes are passed as the control-error list to startTestCase_MPP; their
                // values are used as given.
                controlerr.Add(0x28);
                controlerr.Add(0x00);
                controlerr.Add(0x02);
                controlerr.Add(0x28);
                controlerr.Add(0x00);
                controlerr.Add(0x02);
                ObjComm.startTestCase_MPP(8, coilType, MPP_TestCase_Phase.None, false, true, controlerr, 0, 0, false, true);
                // The tester is turned on before negotiation is requested on the central coil, so
                // negotiation has a powered link to work with.
                ObjComm.Pol_UserInteractions(TestAction.TurnOn, CoilType.DVT1_PRTX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.MPPPTxNegotiation, coilType, true, true, false);
                // Blocks until valid messages arrive or the wait gives up. The messages read next
                // are whatever had been gathered by then.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // One helper is stored per run with no compliance sub-test; ValidateTest reads
                // only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return result;
        }




        public override bool ValidateTest()
        {
            bool result = false;
            // An empty helper list means ExecuteTestcase captured nothing, for example because the
            // test was not selected, so the result is NOT_COMPLETE instead of a pass or fail.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back into UpdateTestResult after
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            try
            {
                // All sub-results are built up front, but each is added to testobj only when its
                // step is reached. A run that stops early therefore reports only the steps up to
                // the first missing item.
                QITestResult PowerTransferSubResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 1);
                QITestResult InitialLoadVRECT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify initial load current and voltage level", 2);
                QITestResult ControlStabilitySubResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control stability", 3);
                QITestResult VRECT1SubResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify VRECT-1", 3);
                QITestResult G1SubResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate G1", 3);
                QITestResult xcevSubResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configure TPR send XCEV=0", 3);
                QITestResult loadSubResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Load ramp to 400mA", 3);
                QITestResult VRECT2SubResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify VRECT-2", 3);
                QITestResult G2SubResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate G2", 3);
                QITestResult VminSubResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate |VINV2 - VINV1|", 3);
                // Custom numeric format with three required decimal digits, so 12.5 prints as
                // 12.500; it is used for voltages and G ratios in the descriptions.
                string energy_format = "##.##0";
                // Compared against the load assertion's EloadValue, which must also be in
                // resistive mA mode.
                int TargetLoad = 400;//400mA

                //Localize the result from the expected point of negotiation based on the control error clear message and also the first ASK 
                var qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Extended_Power_Receiver_Capabilities, 0);
                // Every later search is anchored after the first message of this negotiation
                // phase, so a missing phase ends the checks with NOT_COMPLETE.
                if (qIPhase_Neg != null)
                {
                    // Two assertion types are tried after negotiation. The one with code 4098 is
                    // preferred, and 4095 is used only when no power-transfer phase was found with
                    // the first.
                    var CCT = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && (int)x.msgType == 4098);
                    var CCT_B = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd && (int)x.msgType == 4095);
                    QIPhaseControl PowerTransferphase = null;
                    if (CCT != null)
                        PowerTransferphase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, CCT, Phase_Type.Power_transfer_Phase, 0);
                    if (PowerTransferphase == null && CCT_B != null)
                        PowerTransferphase = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, CCT_B, Phase_Type.Power_transfer_Phase, 0);
                    if (PowerTransferphase != null)
                    {
                        // CCT is searched again, now only after the power-transfer phase starts,
                        // replacing the earlier match; the stable XCE packet is looked for before
                        // this assertion.
                        CCT = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4098 && (x.iMsgInd > PowerTransferphase.qIMsgs.First().iMsgInd));
                        if (CCT != null)
                        {
                            QIMsg msgXCE_stable = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(PowerTransferphase.qIMsgs, CCT);
                            if (msgXCE_stable != null)
                            {
                                double[] vtOutMinMax = new double[2];
                                double stablevtout = 0, stablerectvolttime = 0;
                                // vtOutMinMax[0] receives the minimum rectified voltage during the
                                // stable XCE window; only that minimum is checked against the
                                // limits below.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgXCE_stable.dStartTime, out vtOutMinMax[0], out vtOutMinMax[1], out stablevtout, out stablerectvolttime, out double max15STime, "");
                                double sloperange = 15;
                                double[] limit = new double[2];
                                // The limits depend on the slope range passed in; both bounds are
                                // inclusive in the check that follows.
                                ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(sloperange, out limit[0], out limit[1]);
                                // An out-of-range minimum gives NOT_COMPLETE, not FAIL. The check
                                // uses the unrounded value, and rounding on the next line only
                                // affects the text.
                                InitialLoadVRECT.UpdateTestResult((vtOutMinMax[0] >= limit[0] && vtOutMinMax[0] <= limit[1]) ? TestResult.PASS : TestResult.NOT_COMPLETE);
                                vtOutMinMax[0] = Math.Round(vtOutMinMax[0], 3);
                                // Maps the sub-result to the window from the stable-voltage time
                                // to that time plus max15STime.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(InitialLoadVRECT, msgXCE_stable.GlobalPktIndex, stablerectvolttime, stablerectvolttime + max15STime, "Vrect target " + vtOutMinMax[0].ToString(energy_format) + "V found at: " + StaticHelpers.FormatTime(stablerectvolttime, Units.MILLI) + ".");
                                testobj.AddTest(InitialLoadVRECT, true);

                                // Control stability passes as soon as a stable XCE packet exists;
                                // no further value is checked for it.
                                ControlStabilitySubResult.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ControlStabilitySubResult, msgXCE_stable, "Stable XCE packet found at: " + StaticHelpers.FormatTime(msgXCE_stable.dStartTime, Units.MILLI) + ".");
                                testobj.AddTest(ControlStabilitySubResult, true);

                                // Limits are chosen by sub-test id: index 0–1 bound G1, 2–3 bound
                                // G2, and 4 is shown in the voltage-delta text.
                                double[] grangeandvinvlimit = getGRangeAndVINVLimit(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                                double firstvinv = 0;
                                // The message type combines PTx_Get in the upper 16 bits with
                                // V_Rectifier in the lower bits, and GLb must equal 2. The null
                                // test keeps the second GetMsgElement call from reading a missing
                                // element. The search starts after the stable XCE packet.
                                var getRequest_Inverter = PowerTransferphase.qIMsgs.Find(x => x.iMsgInd > msgXCE_stable.iMsgInd && (int)x.msgType == (((int)PTx_Get << 16) | (int)V_Rectifier) && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GLb) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GLb).DecodedVal == 2);
                                if (getRequest_Inverter != null)
                                {
                                    var getRequest_InverterReply = ObjComm.obj_MPPhelper.GetQImessageResponse(PowerTransferphase.qIMsgs, getRequest_Inverter, MsgDecodedEnum.qValue);
                                    // Only a reply whose type is Data shifted left 16 combined
                                    // with Get_Response counts; any other reply is handled like a
                                    // missing one.
                                    if (getRequest_InverterReply != null && (int)getRequest_InverterReply.msgType == (((int)Data << 16) | (int)Get_Response))
                                    {
                                        double vratio = 0;

                                        // Measures the gap between the request's end and the
                                        // reply's start. The voltage is then sampled in that gap
                                        // and mapped to the window reply start minus
                                        // beforethreshtime, lasting betweentwosk.
                                        ObjComm.obj_MPPhelper.measureTimeBetweenPacketsDuration(getRequest_Inverter.dStopTime, getRequest_InverterReply.dStartTime, out double beforethreshtime, out double betweentwosk);
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValueBetweenASkAndFSK(getRequest_InverterReply.dStartTime, out double vrectValue, out double freq, out vratio, beforethreshtime, betweentwosk, "");
                                        // A non-positive value means no voltage was measured, so
                                        // VRECT-1 is NOT_COMPLETE, but G1 is still computed from
                                        // it below.
                                        if (vrectValue > 0)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VRECT1SubResult, getRequest_InverterReply.GlobalPktIndex, getRequest_InverterReply.dStartTime - beforethreshtime, getRequest_InverterReply.dStartTime - beforethreshtime + betweentwosk, "VRECT-1 is  " + vrectValue.ToString(energy_format) + "V found at: " + StaticHelpers.FormatTime(getRequest_InverterReply.dStartTime - beforethreshtime, Units.MILLI) + ".");
                                            VRECT1SubResult.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            VRECT1SubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                            VRECT1SubResult.UpdateTestDesc("Unable to measure VRECT1");
                                        }
                                        testobj.AddTest(VRECT1SubResult, true);

                                        // VINV1 is the reply's decoded qValue. It is kept in
                                        // firstvinv so the later delta check can tell whether it
                                        // was ever read.
                                        firstvinv = getRequest_InverterReply.iMsgElements.GetMsgElement(MsgDecodedEnum.qValue).DecodedVal;
                                        // Example: VRECT 12.0V and VINV1 10.0V give G1 = 1.2. That
                                        // passes sub-test 0 (0.910–1.742) and sub-test 3
                                        // (0.847–1.716).
                                        double firstGRatio = vrectValue / firstvinv;

                                        G1SubResult.UpdateTestResult((firstGRatio >= grangeandvinvlimit[0] && firstGRatio <= grangeandvinvlimit[1]) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(G1SubResult, getRequest_InverterReply, string.Format("Response for Get[PTx Inverter Voltage] packet. Measure VINV1 is {0}V. Calculated G1 is {1}, Limit [{2} - {3}]", firstvinv, firstGRatio.ToString(energy_format), grangeandvinvlimit[0], grangeandvinvlimit[1]));
                                        // G1 is also stored as a unitless measurement keyed by the
                                        // reply's start time.
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.TxInverter_G1, getRequest_InverterReply.dStartTime.ToString(), firstGRatio, Measurement_Unit.Unitless, Measurement_Unit_Prefix.None));
                                        testobj.AddTest(G1SubResult, true);

                                    }
                                    else
                                    {
                                        G1SubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(G1SubResult, getRequest_Inverter, "Expected response for Get[PTx Inverter Voltage] packet was not found");
                                        testobj.AddTest(G1SubResult, true);
                                    }
                                    // Looks for an xcev_0 packet after the first Get request whose
                                    // sender byte is non-zero; only when one is found is the XCEV
                                    // sub-result added, marked NOT_COMPLETE.
                                    var xcev0 = PowerTransferphase.qIMsgs.Find(x => x.iMsgInd > getRequest_Inverter.iMsgInd && (int)x.msgType == (int)xcev_0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.MsgSender_Guid_First_Byte).DecodedVal != 0);
                                    if (xcev0 != null)
                                    {
                                        xcevSubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(xcevSubResult, xcev0, " Extended control packet value not set to 0");
                                        testobj.AddTest(xcevSubResult, true);
                                    }

                                    // The 400mA load assertion is searched after the stable XCE
                                    // packet, so this runs even when the G1 reply was missing.
                                    var loadconfigAssertion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgXCE_stable.iMsgInd && x.eloadMode == EloadMode.Resistive_mA && x.EloadValue == TargetLoad);
                                    if (loadconfigAssertion != null)
                                    {
                                        loadSubResult.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(loadSubResult, loadconfigAssertion, "Load configured to 400mA");
                                        testobj.AddTest(loadSubResult, true);

                                        // The second Get request must come after the load
                                        // assertion, so VINV2 and VRECT-2 reflect the 400mA load.
                                        var getRequest_Sw_Inverter_2 = PowerTransferphase.qIMsgs.Find(x => x.iMsgInd > loadconfigAssertion.iMsgInd && (int)x.msgType == (((int)PTx_Get << 16) | (int)V_Rectifier) && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GLb) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GLb).DecodedVal == 2);
                                        if (getRequest_Sw_Inverter_2 != null)
                                        {
                                            var getRequest_Sw_Inverter_2_Reply = ObjComm.obj_MPPhelper.GetQImessageResponse(PowerTransferphase.qIMsgs, getRequest_Sw_Inverter_2, MsgDecodedEnum.qValue);
                                            if (getRequest_Sw_Inverter_2_Reply != null && (int)getRequest_Sw_Inverter_2_Reply.msgType == (((int)Data << 16) | (int)Get_Response))
                                            {
                                                double stablevrect = 0, getRequest_Sw_Inverter_2_value = 0;
                                                // Same request-to-reply timing as for VRECT-1, here
                                                // placing the VRECT-2 sample window.
                                                ObjComm.obj_MPPhelper.measureTimeBetweenPacketsDuration(getRequest_Sw_Inverter_2.dStopTime, getRequest_Sw_Inverter_2_Reply.dStartTime, out double threshouldtime, out double threshouldtimediff);
                                                ObjComm.obj_MPPhelper.GetStableRectifiedValueBetweenASkAndFSK(getRequest_Sw_Inverter_2_Reply.dStartTime, out double vrectValue_2, out double freq_2, out stablevrect, threshouldtime, threshouldtimediff, "");
                                                // G2 and the voltage delta are evaluated only when
                                                // VRECT-2 was measured; otherwise only VRECT-2 is
                                                // reported, as NOT_COMPLETE.
                                                if (vrectValue_2 > 0)
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(VRECT2SubResult, getRequest_Sw_Inverter_2_Reply.GlobalPktIndex, getRequest_Sw_Inverter_2_Reply.dStartTime - threshouldtime, getRequest_Sw_Inverter_2_Reply.dStartTime - threshouldtime + threshouldtimediff, "VRECT-2 is  " + vrectValue_2.ToString(energy_format) + "V found at: " + StaticHelpers.FormatTime(getRequest_Sw_Inverter_2_Reply.dStartTime - threshouldtime, Units.MILLI) + ".");
                                                    VRECT2SubResult.UpdateTestResult(TestResult.PASS);
                                                    testobj.AddTest(VRECT2SubResult, true);

                                                    getRequest_Sw_Inverter_2_value = getRequest_Sw_Inverter_2_Reply.iMsgElements.GetMsgElement(MsgDecodedEnum.qValue).DecodedVal;
                                                    // Example: VRECT-2 11.0V and VINV2 10.1V give G2 ≈
                                                    // 1.089. That passes sub-test 1 (0.7–1.482) but
                                                    // fails sub-test 3 (0.49–1.144).
                                                    double secondGRatio = vrectValue_2 / getRequest_Sw_Inverter_2_value;
                                                    G2SubResult.UpdateTestResult((secondGRatio >= grangeandvinvlimit[2] && secondGRatio <= grangeandvinvlimit[3]) ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(G2SubResult, getRequest_Sw_Inverter_2_Reply, string.Format("Response for Get[PTx Inverter Voltage] packet. Measure VINV2 is {0}V. Calculated G2 is {1}, Limit [{2} - {3}]", getRequest_Sw_Inverter_2_value, secondGRatio.ToString(energy_format), grangeandvinvlimit[2], grangeandvinvlimit[3]));
                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.TxInverter_G2, getRequest_Sw_Inverter_2_Reply.dStartTime.ToString(), secondGRatio, Measurement_Unit.Unitless, Measurement_Unit_Prefix.None));
                                                    testobj.AddTest(G2SubResult, true);

                                                    // firstvinv stays 0 when the first reply was missing
                                                    // or carried 0, which routes the delta check to
                                                    // NOT_COMPLETE.
                                                    if (firstvinv > 0 && getRequest_Sw_Inverter_2_value > 0)
                                                    {
                                                        // Pass requires VINV2 − VINV1 within −0.2V to +0.2V
                                                        // inclusive. Example: VINV1 10.00V and VINV2 10.15V
                                                        // give 0.15V, a PASS, and the measurement below
                                                        // records 150 with the milli prefix.
                                                        VminSubResult.UpdateTestResult((getRequest_Sw_Inverter_2_value - firstvinv >= -0.2 && getRequest_Sw_Inverter_2_value - firstvinv <= 0.2) ? TestResult.PASS : TestResult.FAIL);
                                                        VminSubResult.UpdateTestDesc(string.Format("calculated Vinverter delta |VINV2-VINV1| is {0}V, Limit[<= {1}mV]", Math.Abs(getRequest_Sw_Inverter_2_value - firstvinv), grangeandvinvlimit[4]));
                                                      testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.PTxInverter_Delta_VINV, getRequest_Sw_Inverter_2_Reply.dStartTime.ToString(), Math.Abs((getRequest_Sw_Inverter_2_value - firstvinv) * 1000), Measurement_Unit.Unitless, Measurement_Unit_Prefix.Milli));
                                                    }
                                                    else
                                                    {
                                                        VminSubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                                        // Names which of the two inverter voltages was
                                                        // missing, or both.
                                                        string error = (firstvinv <= 0 && getRequest_Sw_Inverter_2_value <= 0) ? "Unable to calculate for both VINV1 and VINV2" : ((firstvinv <= 0) ? "Unable to calculate for VINV1" : "Unable to calculate for VINV2");
                                                        VminSubResult.UpdateTestDesc(error);
                                                    }
                                                    testobj.AddTest(VminSubResult, true);
                                                }
                                                else
                                                {
                                                    VRECT2SubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                                    VRECT2SubResult.UpdateTestDesc("Unable to measure VRECT2");
                                                    testobj.AddTest(VRECT2SubResult, true);
                                                }
                                            }
                                            else
                                            {
                                                // The second Get request was found but its reply was
                                                // missing or of the wrong type, so G2 is
                                                // NOT_COMPLETE and the delta check is skipped.
                                                G2SubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(G2SubResult, getRequest_Sw_Inverter_2, "Expected response for Get[PTx Inverter Voltage] packet was not found");
                                                testobj.AddTest(G2SubResult, true);
                                            }
                                        }
                                        else
                                        {
                                            // No Get request followed the load assertion, so
                                            // neither VRECT-2 nor the delta is reported.
                                            G2SubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                            G2SubResult.UpdateTestDesc(string.Format("Get[PTx Inverter Voltage] packet was not found, verify setup and rerun"));
                                            testobj.AddTest(G2SubResult, true);
                                        }
                                    }
                                    else
                                    {
                                        // Without the load assertion none of the
                                        // second-measurement checks run.
                                        loadSubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                        loadSubResult.UpdateTestDesc("Load ramp to 400mA configuration failed");
                                        testobj.AddTest(loadSubResult, true);
                                    }
                                }
                                else
                                {
                                    // No inverter-voltage request followed the stable XCE packet.
                                    // G1 is reported NOT_COMPLETE and the XCEV and load checks are
                                    // skipped, since they sit inside the found-request branch.
                                    G1SubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                    G1SubResult.UpdateTestDesc("Get[PTx Inverter Voltage] packet was not found, verify setup and rerun");
                                    testobj.AddTest(G1SubResult, true);
                                }
                            }
                            else
                            {
                                ControlStabilitySubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                                ControlStabilitySubResult.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.");
                                testobj.AddTest(ControlStabilitySubResult, true);
                            }
                        }
                        else
                        {
                            // Uses the same message as a missing XCE packet, because no stable XCE
                            // packet can be looked for without the post-phase assertion.
                            ControlStabilitySubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                            ControlStabilitySubResult.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.");
                            testobj.AddTest(ControlStabilitySubResult, true);
                        }
                    }
                    else
                    {
                        // Negotiation was found but neither assertion led to a power-transfer
                        // phase.
                        PowerTransferSubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                        PowerTransferSubResult.UpdateTestDesc("Power transfer phase sequence was not found. Verify setup and rerun");
                        testobj.AddTest(PowerTransferSubResult, true);
                    }
                }
                else
                {
                    PowerTransferSubResult.UpdateTestResult(TestResult.NOT_COMPLETE);
                    PowerTransferSubResult.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                    testobj.AddTest(PowerTransferSubResult, true);
                }

            }
            catch (Exception e)
            {
                // Any exception is logged with the test id. Sub-results added before it stay in
                // testobj and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// Returns five limits for sub-test ids 0 to 3: G1 min, G1 max, G2 min, G2 max and the
        /// delta limit shown in mV. Any other id returns five zeros, so G1 and G2 pass only when
        /// exactly zero.
        /// </summary>
        private double[] getGRangeAndVINVLimit(int subTestID)
        {
            double[] grangeandvinvlimit = new double[5];
            if (subTestID == 0)
                grangeandvinvlimit = new double[] { 0.910, 1.742, 0.749, 1.508, 200 };
            else if (subTestID == 1)
                grangeandvinvlimit = new double[] { 0.945, 1.781, 0.7, 1.482, 200 };
            else if (subTestID == 2)
                grangeandvinvlimit = new double[] { 0.938, 1.755, 0.546, 1.287, 200 };
            else if (subTestID == 3)
                grangeandvinvlimit = new double[] { 0.847, 1.716, 0.49, 1.144, 200 };
            return grangeandvinvlimit;
        }
    }
}
