/*
 * Checks a PTx power mode change. It confirms that the mode reported in the 360 kHz negotiation
 * phase is not LPM, measures how long the PTx takes to complete the mode change after an
 * MSS[PENDING], measures the time from its EPT to the re-ping, and checks which mode it reports
 * after re-pinging. ExecuteTestcase runs MPP 25W test case 9 on the 100 W test coil with the
 * sub-test from the enum and stores the captured messages. ValidateSubTest chains the checks. The
 * stabilisation assertion anchors validate_t_modecomplete, whose returned packet anchors
 * validate_t_ept_modechange, whose returned ping anchors validate_PowerMode_1. The expected final
 * mode and its label both come from the EPP, NPP or HPP test case enum.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_POWER_MODE_TIMING : TCExecutionAbstract
    {
        string powerMode = string.Empty;
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                {
                    CoilType coil = CoilType._100WTestCoil;

                    ObjComm.startTestCase_MPP_25W(9, coil, MPP_TestCase_Phase_25W.PhaseAfterPowerPacket, SubTestID: EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                    // The operator is asked to power on the PTx and place it on the coil before
                    // the wait starts collecting messages.
                    ObjComm._25wCTSPowerOnPTX_Popup();
                    ObjComm._25wCTSPlaceCoilPTX_Popup(coil);
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage());

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, coil));
                }
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bRetVal;
        }
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Not_Evaluated);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // All four sub-results are created up front so each can be marked Not_Evaluated when
            // an earlier step fails.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PowerMode_0 ≠ LPM ", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PowerMode_1 ", 1);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure t_modecomplete ", 1);
            QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure t_ept_modechange ", 1);
            QIMsg EPTR = null;
            try
            {
                // Looks for the negotiation phase that holds an Identification packet; without it
                // all four sub-results get the same Not_Evaluated description and validation
                // stops.
                QIPhaseControl _360Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Identification, 1);
                if (_360Neg == null)
                {
                    string description = "360kHz negotiation phase not found. Verify setup and rerun";
                    ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(new List<QITestResult>() { itest1, itest2, itest3, itest4 }, TestResult.Not_Evaluated, description);
                    // Returning here still runs the finally block, which attaches only itest1 and
                    // itest3 because EPTR is still null.
                    return false;
                }

                // Validate PowerMode_0
                validate_PowerMode_0(_360Neg, itest1, 2); //LPM          
                // validate_PowerMode_0 above passes for any value other than 2, which is what
                // getModeExpectedValue returns for the EPP case labelled LPM. A null stabilisation
                // assertion is not checked here; validate_t_modecomplete reports it as
                // Not_Evaluated and returns null.
                AssersionMsg ideal = verifyPowerStabilises(QiPktData);
                EPTR = validate_t_modecomplete(QiPktData, itest3, ideal);
                // validate_PowerMode_1 depends on the ping returned by validate_t_ept_modechange,
                // so both run only after a confirmation packet followed MSS[PENDING].
                if (EPTR != null)
                {
                    QIMsg reping = validate_t_ept_modechange(QiPktData, itest4, EPTR);
                    validate_PowerMode_1(QiPktData, itest2, getModeExpectedValue(testCase.TestCaseEnum), reping); //NPM
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STDOUT, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);

            }
            finally
            {
                // Which sub-results are attached depends on whether EPTR was found, so a failed
                // earlier step leaves itest2 and itest4 out of the report.
                if (EPTR == null)
                    testobj.AddTest(new List<QITestResult>() { itest1, itest3 });
                else
                    testobj.AddTest(new List<QITestResult>() { itest1, itest2, itest3, itest4 });
            }
            return false;
        }
        private AssersionMsg verifyPowerStabilises(QIvalidationhelper QiPktData)
        {
            AssersionMsg XCEIdeal=null;
            // FindLast takes the latest stabilisation assertion, so when control stabilised more
            // than once the MSR search starts after the last one.
            XCEIdeal = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.VERIFY_PWR_CTRL_STABALISES);
            return XCEIdeal;
        }
        private void validate_PowerMode_1(QIvalidationhelper QiPktData, QITestResult itest1, byte ExpectedModeValue, QIMsg reping)
        {
            if (reping == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Not_Evaluated, "Re-ping sequence not observed. Verify setup and rerun");
            else
            {
                // FindLast takes the latest Identification after the re-ping, so the mode checked
                // is the one from the most recent negotiation in the capture, not the first one
                // after the ping.
                QIMsg sid9 = QiPktData.qIMsgs.FindLast(x => x.iMsgInd > reping.iMsgInd && x.msgType == MsgType.Identification);
                // A missing MODECAP element fails the sub-test instead of leaving it
                // Not_Evaluated, and that result is mapped to the re-ping packet.
                if (sid9 == null || sid9.iMsgElements.GetMsgElement(MsgDecodedEnum.MODECAP_Active_Main_Mode_qi_v2_2_1) == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, "MODECAP packet not found. Verify setup and rerun", reping);
                else
                {
                    var element = sid9.iMsgElements.GetMsgElement(MsgDecodedEnum.MODECAP_Active_Main_Mode_qi_v2_2_1);
                    var value = element.DecodedVal;
                    // ExpectedModeValue comes from getModeExpectedValue; for the NPP case it is 1,
                    // so a decoded 1 passes with the label NPM and any other value fails.
                    if (value == ExpectedModeValue)
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.PASS, "PowerMode_1: MODECAP[Active Main Mode] == " + getPowerModeAsString(testCase.TestCaseEnum), sid9);
                    else
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, "PowerMode_1: MODECAP[Active Main Mode] != " + getPowerModeAsString(testCase.TestCaseEnum), sid9);

                }
            }



        }

        

        /// <summary>
        /// Returns the re-ping that follows EPTR, or null when EPTR is itself the MSS confirmation
        /// or no ping was captured; validate_PowerMode_1 then reports null as Not_Evaluated.
        /// </summary>
        private QIMsg validate_t_ept_modechange(QIvalidationhelper QiPktData, QITestResult itest4, QIMsg EPTR)
        {
            QIMsg rePing = null;
            if (EPTR == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.FAIL, "EPTR packet not found. Verify setup and rerun");

            else
            {

                // When EPTR is the MSS confirmation itself, the sub-test passes with no timing and
                // rePing stays null, which later leaves PowerMode_1 Not_Evaluated.
                if (EPTR.msgType == MsgType.PPPCM_CONFIRMED)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.PASS, "PTx DUT sent MSS packet after t_modecomplete");
                }
                else
                {
                    //Re-ping
                    rePing = QiPktData.qIMsgs.Find(x => x.iMsgInd > EPTR.iMsgInd && x.msgType == MsgType.Ping);
                    QIMsg firsteptpmc = null;
                    // rePing is the earliest Ping after EPTR. Without one, the EPT with reason
                    // code 0x10 is still searched for, but only to choose which Not_Evaluated
                    // message itest4 gets.
                    if (rePing == null)
                    {
                        firsteptpmc = QiPktData.qIMsgs.Find(x => x.iMsgInd > EPTR.iMsgInd && x.msgType == MsgType.END_POWER_TRANSFER_ReconfigurePowerTransmittingPhase
                    && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPT_Reason_Code_v1_4) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPT_Reason_Code_v1_4).DecodedVal == 0x10);
                    }
                    else
                    {
                        // With a ping, the EPT must lie between EPTR and that ping, so an EPT sent
                        // after the re-ping is not used.
                        firsteptpmc = QiPktData.qIMsgs.Find(x => x.iMsgInd > EPTR.iMsgInd && x.msgType == MsgType.END_POWER_TRANSFER_ReconfigurePowerTransmittingPhase
                        && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPT_Reason_Code_v1_4) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPT_Reason_Code_v1_4).DecodedVal == 0x10 && x.iMsgInd < rePing.iMsgInd);
                    }
                    if (firsteptpmc == null)
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Not_Evaluated, "EPT/pmc packet not found. Verify setup and rerun");
                    else
                    {
                        if (rePing == null)
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.Not_Evaluated, "Re-ping not observed after EPT/pmc", firsteptpmc);
                        else
                        {
                            // Both are stop times scaled by 1000. An EPT ending at 2.60 and a ping
                            // ending at 3.50 give 900 ms, which passes the 1200 ms limit; stop
                            // times 1.30 apart give 1300 ms and fail.
                            double PDR10Time = (rePing.dStopTime - firsteptpmc.dStopTime) * 1000;
                            //Limits check
                            TestResult result;
                            if (PDR10Time <= 1200)
                                result = TestResult.PASS;
                            else
                                result = TestResult.FAIL;
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, result, " t_ept_modechange : " + AppFrameWork.StaticHelpers.FormatTime(PDR10Time) + ",Limit[ t_ept_modechange ≤ 1200ms]", firsteptpmc, firsteptpmc.dStopTime, rePing.dStopTime);

                            // The measurement is recorded for pass and fail alike, keyed by the
                            // EPT packet's start time.
                            this.testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.T_EPT_MODECHANGE_MS_PDR_10_4_214, firsteptpmc.dStartTime.ToString(), PDR10Time, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        }
                    }
                }
            }
            return rePing;
        }

        /// <summary>
        /// Measures from the end of the MSS[PENDING] response to the start of the next confirmation
        /// and returns that confirmation as EPTR. It returns null whenever the stabilisation
        /// assertion, the MSR, the pending MSS or the confirmation is missing.
        /// </summary>
        private QIMsg validate_t_modecomplete(QIvalidationhelper QiPktData, QITestResult itest4, AssersionMsg XCEIdeal)
        {
            QIMsg EPTR = null;
            if (XCEIdeal == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Not_Evaluated, "Power control not stabilized. Verify setup and rerun");
                return EPTR;
            }

            // Find takes the first tester REQUEST after the stabilisation assertion.
            QIMsg lastMSR = QiPktData.qIMsgs.Find(x => x.iMsgInd > XCEIdeal.iMsgInd && x.msgType == MsgType.REQUEST && x.IsTesterMsg);
            if (lastMSR == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Not_Evaluated, "MSR packet not found. Verify setup and rerun");
            }
            else
            {
                // The response is looked up through the MSR's requested-message header; it counts
                // as MSS only when it is a PPPCM_CONFIRMED packet carrying a GM_Status element.
                QIMsg response = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, lastMSR, MsgDecodedEnum.Requested_Message_Hdr_v1_3);
                if (response == null || response.msgType != MsgType.PPPCM_CONFIRMED || response.iMsgElements.GetMsgElement(MsgDecodedEnum.GM_Status_v2) == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.FAIL, "MSS packet not found. Verify setup and rerun");
                else
                {
                    var element = response.iMsgElements.GetMsgElement(MsgDecodedEnum.GM_Status_v2);
                    var value = (byte)(element.DecodedVal);
                    if (value != 0x01)//pending and application is still waiting for PPP confirmation
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.Not_Evaluated, "MSS[PENDING] packet not found", response);
                        return EPTR;
                    }


                    // The next PPPCM_CONFIRMED or POWERING_PROPAGATION_CONFIRMED after the pending
                    // MSS ends the interval; which of the two it is decides the path taken in
                    // validate_t_ept_modechange.
                    EPTR = QiPktData.qIMsgs.Find(x => x.iMsgInd > response.iMsgInd && (x.msgType == MsgType.PPPCM_CONFIRMED || x.msgType == MsgType.POWERING_PROPAGATION_CONFIRMED));
                    if (EPTR == null)
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.Not_Evaluated, "MSS or EPTR packet not found after MSS[PENDING] packet", response);
                    else
                    {
                        double actualStart = EPTR.dStartTime - response.dStopTime;
                        // A pending MSS ending at 4.000 and a confirmation starting at 10.500 give
                        // 6500 ms, within the 7000 ms limit; a start at 11.200 would give 7200 ms
                        // and fail.
                        double GMStatustime = (EPTR.dStartTime - response.dStopTime) * 1000;
                        if ((GMStatustime) <= 7000)
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.PASS, " t_modecomplete : " + AppFrameWork.StaticHelpers.FormatTime(GMStatustime) + ", Limit[ t_modecomplete ≤ 7000ms] ", response, response.dStopTime, EPTR.dStartTime);
                        else
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.FAIL, " t_modecomplete : " + AppFrameWork.StaticHelpers.FormatTime(GMStatustime) + ", Limit[ t_modecomplete ≤ 7000ms] ", response, response.dStopTime, EPTR.dStartTime);

                        // Recorded for pass and fail alike, keyed by the response's start time
                        // string.
                        this.testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.T_MODECOMPLETE_MS_PDR_10_2, response.dStartTime.ToString(), GMStatustime, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                    }
                }
            }
            return EPTR;
        }

        /// <summary>
        /// Verify PTx applies 'Guaranteed Power' at power level ≥ 15 W:
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="itest3"></param>
        /// <returns></returns>
        private AssersionMsg validatePrect_0(QIvalidationhelper QiPktData, QITestResult itest3)
        {
            AssersionMsg XCEIdeal = null;
            // The assertion only gates the PRL check; the search below does not depend on the
            // assertion's position.
            XCEIdeal = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.PTX_DUT_LOADS_POWER_GUARANTEE_since_PTX_DUT_SUPPORTS_GUARANTEED_POWER);
            if (XCEIdeal == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Not_Evaluated, "TPR failed to set target load power:15W. Verify setup and rerun");
            }
            else
            {
                // Find takes the first PRL packet anywhere in the capture whose Rectified_Power
                // exceeds 11, not necessarily one after the assertion.
                QIMsg PLA_At_15W = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.PRL && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Rectified_Power_v1_3) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Rectified_Power_v1_3).DecodedVal > 11);
                if (PLA_At_15W == null || PLA_At_15W.iMsgElements.GetMsgElement(MsgDecodedEnum.Rectified_Power_v1_3) == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Not_Evaluated, "PLA_2 packet not found after target load power:15W. Verify setup and rerun");
                else
                {
                    var element2 = PLA_At_15W.iMsgElements.GetMsgElement(MsgDecodedEnum.Rectified_Power_v1_3);
                    var rectifiedPower = element2.DecodedVal;
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(
                        itest3, rectifiedPower > 11 ? TestResult.PASS : TestResult.FAIL,
                        $"Prect0 :{rectifiedPower}W, Limit [Prect0 > 11W]",
                        PLA_At_15W);
                }
            }
            // Returns the assertion whether or not a PRL packet was found.
            return XCEIdeal;
        }

        /// <summary>
        /// Verify that PTx sent ModecapPacket and mode is not LPM
        /// </summary>
        /// <param name="_360Neg"></param>
        /// <param name="itest1"></param>
        /// <param name="notExpectedModeValue"></param>
        private bool validate_PowerMode_0(QIPhaseControl _360Neg, QITestResult itest1, byte notExpectedModeValue)
        {
            // Takes the first Identification packet of the 360 kHz negotiation phase; a missing
            // packet or a missing MODECAP element fails the sub-test.
            QIMsg mcap360Kh = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(_360Neg, MsgType.Identification, 1);
            if (mcap360Kh == null || mcap360Kh.iMsgElements.GetMsgElement(MsgDecodedEnum.MODECAP_Active_Main_Mode_qi_v2_2_1) == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.FAIL, "MODECAP[Active Main Mode]packet not found in 360kHz negotiation phase. Verify setup and rerun");
            else
            {
                var element = mcap360Kh.iMsgElements.GetMsgElement(MsgDecodedEnum.MODECAP_Active_Main_Mode_qi_v2_2_1);
                var value = element.DecodedVal;
                if (value != notExpectedModeValue)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.PASS, "PowerMode_0: MODECAP[Active Main Mode] != LPM", mcap360Kh);
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, "PowerMode_0: MODECAP[Active Main Mode] == LPM", mcap360Kh);
            }

            // The return value is always false, so the outcome is carried only in itest1.
            return false;
        }


		/// <summary>
		/// Returns the MODECAP Active Main Mode value expected after the mode change: 2 for EPP, 1
		/// for NPP, 3 for HPP, and 0 for any other test case enum.
		/// </summary>
		public byte getModeExpectedValue(ComplianceTestEnum testcaseEnum)
		{
			switch (testcaseEnum)
			{
				case ComplianceTestEnum.MPP_PTX_EPP_POW_POWER_MODE_TIMING:
					return 2;
				case ComplianceTestEnum.MPP_PTX_NPP_POW_POWER_MODE_TIMING:
					return 1;
				case ComplianceTestEnum.MPP_PTX_HPP_POW_POWER_MODE_TIMING:
					return 3;
				default:
					return 0;
			}
		}



		/// <summary>
		/// Gives the label used in the PowerMode_1 description, paired case by case with
		/// getModeExpectedValue: EPP with LPM, NPP with NPM and HPP with HPM. Any other enum gives
		/// an empty label.
		/// </summary>
		public string getPowerModeAsString(ComplianceTestEnum testcaseEnum)
		{
			string mode = string.Empty;
			switch (testcaseEnum)
			{
				case ComplianceTestEnum.MPP_PTX_EPP_POW_POWER_MODE_TIMING:
					mode = "LPM";
					break;
				case ComplianceTestEnum.MPP_PTX_NPP_POW_POWER_MODE_TIMING:
					mode = "NPM";
					break;
				case ComplianceTestEnum.MPP_PTX_HPP_POW_POWER_MODE_TIMING:
					mode = "HPM";
					break;
				default:
					mode = "";
					break;
			}
			return mode;
		}
	}
}
