/*
 * Runs one guaranteed-power session for an MPP power transmitter and grades the captured traffic
 * in three ordered checks. ExecuteTestcase opens the service, drives the tester through pre-power
 * and power handover, waits for messages and stores them in a single validation helper, which
 * ValidateTest hands to ValidateSubTest. The checks share state through ref arguments. The first
 * reads the potential load power from the last MODEXCAP packet of the 360 kHz negotiation phase.
 * The second finds the power transfer phase and a first control error, and the third reuses both
 * to find the final one. Each rectified power read from the PLA_2 packet after those points must
 * reach the potential power minus a 0.1 tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using AppFrameWork.DataBaseInfo;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP : TCExecutionAbstract
    {
        /// <summary>
        /// Power mode preference, set in PreExecutionCheck and compared against the decoded control
        /// mode in the first check, so it must be filled before validation runs.
        /// </summary>
        private string powerMode = string.Empty;
        /// <summary>
        /// Labels used in result text; ValidateMeasuredPrect compares its label with prect2String
        /// to choose the PRECT2 measurement type, so the two strings must stay distinct.
        /// </summary>
        private string prect1String = "PRECT1";
        private string prect2String = "PRECT2";

        public override void PreExecutionCheck()
        {
            powerMode = testCase.TestCaseEnum.GetDBInfoFromEnum(TestCaseAttributes.PowerMode);
        }

        public override Boolean PreValidationCheck() { return true; }

        public override Boolean ExecuteTestcase()
        {
            Boolean retVal = false;
            // The service is opened on every run, while the session itself only runs when the test
            // case is selected; Stop_Service below closes it in both cases.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.WPC_Coil;

                ObjComm.startTestCase_MPP_25W(1, coilType, MPP_TestCase_Phase_25W.Guaranteed_Power_Transfer, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, true, -1);
                // Pre-power uses the default coil, and only the handover step uses the WPC coil
                // chosen above.
                ObjComm.Pol_UserInteractions(TestAction.PrePower, CoilType.Default_Coil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PowerHandover, coilType, true, true, false);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // All updated messages go into one helper with no compliance sub-test;
                // ValidateTest reads only this first helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotApplicable, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return retVal;
        }

        #region Validate Test Case
        public override bool ValidateTest()
        {
            Boolean retVal = false;

            // An empty list means the session did not run or captured nothing, which is reported
            // as INCONCLUSIVE.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result ValidateSubTest left on the result object after the three
                // sub-results were merged into it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            Boolean retVal = false;

            // test#1 = Verify active main mode advertised in the MODECAP data packet matches the power mode preference
            QITestResult tr1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify active main mode advertised in the MODECAP data packet matches the power mode preference", 1);
            // test#2 = Calculate PRECT1
            QITestResult tr2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + prect1String, 2);
            // test#3 = Calculate PRECT2 
            QITestResult tr3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + prect2String, 3);

            // Shared by ref across the three checks: -1 marks a power not yet read and null a
            // packet or phase not yet found, and later checks treat these values as a failed
            // earlier step.
            AssersionMsg XCEIdeal1 = null;//t1 assertion
            AssersionMsg XCEIdeal2 = null;//t2 assertion
            QIMsg ModeXCAPPacket = null;
            double MODEXCAPPotentialPower = -1;
            double PRECT2 = -1;
            double PRECT1 = -1;
            QIPhaseControl PT360 = null;
            QIMsg _1stXCEPLA2 = null;
            QIMsg _2ndXCEPLA2 = null;
            // Allowed shortfall of the measured rectified power below the MODEXCAP potential
            // power, in the same unit as both values.
            double tolerance = 0.1;


            try
            {
                // Order matters: TR1 sets the potential power that both later checks compare
                // against, and TR2 sets PT360 and XCEIdeal1, which TR3 reads.
                TR1ValidateActiveAuxAndMainMode(QiPktData, tr1, ref MODEXCAPPotentialPower, ref ModeXCAPPacket);
                TR2ValidatePrect1(QiPktData, tr2, ref XCEIdeal1, ref PRECT1, ref PT360, ref MODEXCAPPotentialPower, tolerance, ref ModeXCAPPacket, ref _1stXCEPLA2);
                TR3ValidatePrect2(QiPktData, tr3, ref XCEIdeal1, ref XCEIdeal2, ref PRECT2, ref PT360, ref MODEXCAPPotentialPower, tolerance, ref ModeXCAPPacket, ref _2ndXCEPLA2);
            }
            catch (Exception ex)
            {
                // An exception stops the remaining checks, but the finally block still merges all
                // three results, so unfinished ones keep whatever result they had when it was
                // thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserDebug, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { tr1, tr2, tr3 });
            }

            return retVal;
        }

        private void TR1ValidateActiveAuxAndMainMode(QIvalidationhelper QiPktData, QITestResult itest1, ref double MODEXCAPPotentialPower, ref QIMsg ModeXCAPPacket)
        {
            // This negotiation phase is local and not passed on; TR2 looks up the power transfer
            // phase separately.
            QIPhaseControl PT360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.NEG_360_KHZ);
            if (PT360 == null) { itest1.UpdateTestResult(TestResult.INCONCLUSIVE); itest1.UpdateTestDesc("TPR unable to find 360kHz negotiation phase sequence", -1); return; }

            if (VerifyActiveMainMode(powerMode, PT360.qIMsgs, itest1)) return;

            // Reached only when the negotiation phase exists; when no MODEXCAP packet is found the
            // value stays -1 and both PRECT checks end INCONCLUSIVE in ValidateMeasuredPrect.
            MODEXCAPPotentialPower = GetPotentialLoadPowfromMODEXCAPPacket(PT360.qIMsgs, ref ModeXCAPPacket);
        }
        private void TR2ValidatePrect1(QIvalidationhelper QiPktData, QITestResult itest2, ref AssersionMsg _1stXCEIdeal, ref double Prect1, ref QIPhaseControl PT360, ref double MODEXCAPPotentialPower, double tolerance, ref QIMsg ModeXCAPPacket, ref QIMsg Plaafr1stXCE)
        {

            // Assigned through ref so TR3 reuses the same power transfer phase; if it is null
            // here, TR3 also ends INCONCLUSIVE.
            PT360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.MARG_PT);

            string PrectString = prect1String;
            if (PT360 == null) { itest2.UpdateTestResult(TestResult.INCONCLUSIVE); itest2.UpdateTestDesc("TPR unable to find 360kHz Power transfer phase sequence", -1); return; }

            // The first control error after the phase start is the first stabilized point; the
            // PLA_2 packet that follows it supplies PRECT1.
            _1stXCEIdeal = VerifyControlStabilization(QiPktData, PT360);
            if (_1stXCEIdeal == null) { itest2.UpdateTestResult(TestResult.INCONCLUSIVE); itest2.UpdateTestDesc("Power control was not stabilized", -1); return; }

            Prect1 = GetPRectfromPLA2Packet(_1stXCEIdeal, PT360.qIMsgs, ref Plaafr1stXCE);

            if (Prect1 == -1) { itest2.UpdateTestResult(TestResult.INCONCLUSIVE); itest2.UpdateTestDesc("unable to Record the TPR Prect1 from PLA_2 data packet", -1); return; }

            ValidateMeasuredPrect(itest2, Prect1, MODEXCAPPotentialPower, tolerance, Plaafr1stXCE, PrectString);
        }

        private void TR3ValidatePrect2(QIvalidationhelper QiPktData, QITestResult itest3, ref AssersionMsg _1stXCEIdeal, ref AssersionMsg _2ndXCEIdeal, ref double Prect2, ref QIPhaseControl PT360, ref double MODEXCAPPotentialPower, double tolerance, ref QIMsg ModeXCAPPacket, ref QIMsg Plaafr2stXCE)
        {
            string PrectString = prect2String;
            // PT360 comes from TR2 rather than from a fresh lookup.
            if (PT360 == null) { itest3.UpdateTestResult(TestResult.INCONCLUSIVE); itest3.UpdateTestDesc("TPR unable to find 360kHz Power transfer phase sequence", -1); return; }

            // When TR2 found no first control error, the null index makes the comparison false for
            // every assertion, so nothing matches and this check also ends INCONCLUSIVE.
            _2ndXCEIdeal = VerifyFinalControlStabilization(QiPktData, _1stXCEIdeal, PT360);
            // Unlike the other INCONCLUSIVE paths, this one maps its description to the first
            // message of the power transfer phase.
            if (_2ndXCEIdeal == null) { itest3.UpdateTestResult(TestResult.INCONCLUSIVE); ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, PT360.qIMsgs.FirstOrDefault(), "PTx does not reach stable operating point"); return; }

            Prect2 = GetPRectfromPLA2Packet(_2ndXCEIdeal, PT360.qIMsgs, ref Plaafr2stXCE);

            if (Prect2 == -1) { itest3.UpdateTestResult(TestResult.INCONCLUSIVE); itest3.UpdateTestDesc("unable to Record the TPR Prect1 from PLA_2 data packet", -1); return; }

            ValidateMeasuredPrect(itest3, Prect2, MODEXCAPPotentialPower, tolerance, Plaafr2stXCE, PrectString);

        }
        private void ValidateMeasuredPrect(QITestResult itest, double Prect1, double MODEXCAPPotentialPower, double tolerance, QIMsg Plaafr1stXCE, string PrectString)
        {
            // -1 is the value left when no MODEXCAP packet or potential power was read.
            if (MODEXCAPPotentialPower != -1)
            {
                // Example: potential power 15 with tolerance 0.1 gives a limit of 14.9, so 14.95
                // passes, exactly 14.9 passes and 14.85 fails.
                if (Prect1 >= MODEXCAPPotentialPower - tolerance)
                {
                    itest.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                }

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, Plaafr1stXCE, $"The measured {PrectString} is {Prect1} W. Limits [ ≥ {MODEXCAPPotentialPower}W - {tolerance}]");
                // Defaults to PRECT1 and switches only for the exact prect2String label; the
                // measurement is time-stamped with the PLA_2 packet's start time.
                MeasurmentType measurmentType = MeasurmentType.MPP_PRECT1;

                if (PrectString == prect2String)
                    measurmentType = MeasurmentType.MPP_PRECT2;

                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(measurmentType, Plaafr1stXCE.dStartTime.ToString(), Prect1, Measurement_Unit.Watt, Measurement_Unit_Prefix.None));
            }
            else
            {
                itest.UpdateTestDesc("TPR unable to record MODEXCAP[Potential Load Power]", -1);
                itest.UpdateTestResult(TestResult.INCONCLUSIVE);
            }
        }

        private AssersionMsg VerifyControlStabilization(QIvalidationhelper QiPktData, QIPhaseControl PTphase360)
        {
            AssersionMsg _1stXCEIdeal = null;

            // Matches only control error assertions that start strictly after the first message of
            // the power transfer phase.
            _1stXCEIdeal = QiPktData.FWassersionMsgs.FirstOrDefault(x => x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.msgType == MsgType.Next_Cntrl_Err_Pkt);//find the 1st xce

            return _1stXCEIdeal;
        }
        private AssersionMsg VerifyFinalControlStabilization(QIvalidationhelper QiPktData, AssersionMsg _1stXCEIdeal, QIPhaseControl PTphase360)
        {
            AssersionMsg _2ndXCEIdeal = null;
            // FindLast returns the latest match, so when several control errors follow the first,
            // the last one in the list is the final stable point; the first itself is excluded by
            // the strict index comparison.
            _2ndXCEIdeal = QiPktData.FWassersionMsgs.FindLast(x => x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.iMsgInd > _1stXCEIdeal?.iMsgInd && x.msgType == MsgType.Next_Cntrl_Err_Pkt);//get final xce
            return _2ndXCEIdeal;
        }
        private double GetPRectfromPLA2Packet(AssersionMsg XCEIDeal, List<QIMsg> PTphaseMsgs, ref QIMsg PLAAftrXCEIdeal)
        {
            double Prect = -1;
            // Takes the earliest PLA_2 packet in the phase that starts strictly after the control
            // error; if there is none, the result stays -1 and the ref output is null.
            PLAAftrXCEIdeal = PTphaseMsgs.FirstOrDefault(x => x.dStartTime > XCEIDeal.dStartTime && x.msgType == MsgType.Power_Loss_Accounting_2);

            if (PLAAftrXCEIdeal != null)
                Prect = PLAAftrXCEIdeal.iMsgElements.GetMsgElement(MsgDecodedEnum.PowerTransfer_LoadPower).DecodedVal;

            return Prect;
        }
        private double GetPotentialLoadPowfromMODEXCAPPacket(List<QIMsg> Neg360phaseMsgs, ref QIMsg MODEXCAP)
        {
            double MODEXCAPPotentialPower = -1;
            // When several MODEXCAP packets were sent, the last one in the negotiation phase is
            // used; the field read from it depends on the test case's power mode.
            MODEXCAP = Neg360phaseMsgs.FindLast(x => x.msgType == MsgType.Power_Mode_Extended_Capabilities);
            if (MODEXCAP != null)
            {
                MsgDecodedEnum msgDecodedEnum = GetEnumforPotentialPow(testCase.TestCaseEnum);
                MODEXCAPPotentialPower = MODEXCAP.iMsgElements.GetMsgElement(msgDecodedEnum).DecodedVal;
            }

            return MODEXCAPPotentialPower;
        }

        private Boolean VerifyActiveMainMode(string powerMode, List<QIMsg> Neg360phaseMsgs, QITestResult itest1)
        {
            Boolean recvActetion = false;
            string message = "";
            double active_main_mode = -1;

            // Only the first packet of this type in the negotiation phase is checked.
            var actDedectObj = Neg360phaseMsgs.Find(s => s.msgType == MsgType.ActtoCmdtoDetect);
            if (actDedectObj != null)
            {
                active_main_mode = actDedectObj.iMsgElements.GetMsgElement(MsgDecodedEnum.PowerControlMode).DecodedVal;
                // Example: preference "HPM" maps to 3, so a decoded PowerControlMode of 3 passes
                // and any other value fails; an unrecognized preference maps to -1.
                if (active_main_mode == getActiveMainModedecodedVal(powerMode))
                {

                    itest1.UpdateTestResult(TestResult.PASS);
                    message = "matches";

                }
                else
                {

                    itest1.UpdateTestResult(TestResult.FAIL);

                    message = "does not match";
                }

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, actDedectObj, "The active main mode advertised in the MODECAP data packet in the 360 kHz negotiation phase " + message + " the Power Mode preference");
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("TPR unable to receive power mode capabilities packet in 360 kHz negotiation phase", -1);
            }

            return recvActetion;
        }
        private MsgDecodedEnum GetEnumforPotentialPow(ComplianceTestEnum TestCaseEnum)
        {
            // Any test case enum outside the eight listed below falls back to this default field.
            MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.PTPotentialLoad_Power_CPM;

            switch (TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwr_CPM:
                case ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwrVal1_CPM:
                    msgDecodedEnum = MsgDecodedEnum.CPMPotentialLoad_Power;
                    break;
                case ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwr_HPM:
                case ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwrVal1_HPM:
                    msgDecodedEnum = MsgDecodedEnum.HPMPotentialLoad_Power;
                    break;
                case ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwr_LPM:
                case ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwrVal1_LPM:
                    msgDecodedEnum = MsgDecodedEnum.LPMPotentialLoad_Power;
                    break;
                case ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwr_NPM:
                case ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwrVal1_NPM:
                    msgDecodedEnum = MsgDecodedEnum.NPMPotentialLoad_Power;
                    break;
            }

            return msgDecodedEnum;
        }

        private double getActiveMainModedecodedVal(string powermde)
        {

            // Returned unchanged for any string other than the four modes, including an empty
            // preference.
            double powerModeValue = -1;
            switch (powermde)
            {
                case "LPM":
                    powerModeValue = 2;
                    break;
                case "HPM":
                    powerModeValue = 3;
                    break;
                case "NPM":
                    powerModeValue = 1;
                    break;
                case "CPM":
                    powerModeValue = 0;
                    break;
            }
            return powerModeValue;
        }
        private Boolean IsAuxCheckReq(ComplianceTestEnum testCaseEnum)
        {
            // Only the two CPM test cases turn the check off, and every other enum returns true.
            Boolean IsAuxCheckReq = true;
            if (testCaseEnum == ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwr_CPM ||
                testCaseEnum == ComplianceTestEnum.MPP_PTx_PWRDL_GuaranPwrVal1_CPM)
            {
                IsAuxCheckReq = false;
            }

            return IsAuxCheckReq;
        }
        #endregion
    }
}
