/*
 * Helper logic for compliance tests over captured message traces. It groups messages into phases
 * and maps a test-case enum to several values: a cell number, a modulation type, decoded target
 * fields, Ki values and Vrect targets. It also maps an RFO suffix to a temperature limit and finds
 * messages by their iMsgInd. The index lookups all share one binary search,
 * filterMssgsWithImssgInd, which turns an index and a comparison into an inclusive range of list
 * positions, so every list passed to them must be sorted by iMsgInd in ascending order.
 * ValidateMaxGainPosition drives sortPingPhase and Validate_Vrect to pick the position with the
 * highest averaged rectified voltage and stores it in MaximumGainPosition_25W.
 * CheckIfDependencyTestCaseExecutedAndUpdateValue fills shared QIHelper position values from
 * earlier results, but only while they still hold -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using static LordeLix.QIHelper;
using static ElteNor.QIHelper;

namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {
        //This metod will give list of each phases of a test case based on msgTypes
        public List<List<QIMsg>> segeratePhases(List<QIMsg> mssgs)
        {
            // Messages are grouped so that each group starts at an ifod message. A group goes into
            // the result only when a later ifod closes it and the group is not empty. An
            // Extended_ifod is kept here and also placed at the head of the next group, ahead of
            // that ifod. Example: [A, ifod1, B, Ext, ifod2, C] returns [[A], [ifod1, B, Ext]].
            QIMsg savedMsg = null;
            List<List<QIMsg>> phases = new List<List<QIMsg>>();
            List<QIMsg> tempQiMsgs = new List<QIMsg>();
            foreach (QIMsg mssg in mssgs)
            {
                if (mssg.msgType.Equals(MsgType.ifod))
                {
                    if (tempQiMsgs.Count > 0)
                        phases.Add(tempQiMsgs);
                    // A fresh list is needed here because the old one is now owned by phases;
                    // clearing it instead would empty the stored group.
                    tempQiMsgs = new List<QIMsg>();
                    if (savedMsg != null)
                    {
                        tempQiMsgs.Add(savedMsg);
                        // Resetting the saved message keeps it from being copied into more than
                        // one following group.
                        savedMsg = null;
                    }
                }
                else if (mssg.msgType.Equals(MsgType.Extended_ifod))
                {
                    savedMsg = mssg;
                }
                tempQiMsgs.Add(mssg);
            }
            return phases;
        }

        /// <summary>
        /// Maps a test-case enum to its primary cell number (1 to 4) and its modulation type. The
        /// HPM, NPM and _V2 variants of a cell share a mapping. Example: TPRP3NPM_Active_V2 gives
        /// (3, Impedance_Modulation).
        /// </summary>
        public (int Position, ModulationType modType) GetTestParameters(ComplianceTestEnum testCaseEnum)
        {

            // Stays 0, with a default ModulationType, for every enum not listed in the switch.
            int priType = 0;
            ModulationType modulationMode = new ModulationType();
            switch (testCaseEnum)
            {
                //Primary cell 1 
                case ComplianceTestEnum.TPRP1HPM:
                case ComplianceTestEnum.TPRP1HPM_V2:
                case ComplianceTestEnum.TPRP1NPM:
                case ComplianceTestEnum.TPRP1NPM_V2:
                    priType = 1;
                    modulationMode = ModulationType.Load_Modulation;
                    break;
                // The _Active variants of each cell differ from the plain ones only in using
                // impedance modulation instead of load modulation.
                case ComplianceTestEnum.TPRP1HPM_Active:
                case ComplianceTestEnum.TPRP1HPM_Active_V2:
                case ComplianceTestEnum.TPRP1NPM_Active:
                case ComplianceTestEnum.TPRP1NPM_Active_V2:
                    priType = 1;
                    modulationMode = ModulationType.Impedance_Modulation;
                    break;

                //Primary cell 2
                case ComplianceTestEnum.TPRP2HPM:
                case ComplianceTestEnum.TPRP2HPM_V2:
                case ComplianceTestEnum.TPRP2NPM:
                case ComplianceTestEnum.TPRP2NPM_V2:
                    priType = 2;
                    modulationMode = ModulationType.Load_Modulation;
                    break;
                case ComplianceTestEnum.TPRP2HPM_Active:
                case ComplianceTestEnum.TPRP2NPM_Active:
                case ComplianceTestEnum.TPRP2HPM_Active_V2:
                case ComplianceTestEnum.TPRP2NPM_Active_V2:
                    priType = 2;
                    modulationMode = ModulationType.Impedance_Modulation;
                    break;

                //Primary cell 3
                case ComplianceTestEnum.TPRP3HPM:
                case ComplianceTestEnum.TPRP3HPM_V2:
                case ComplianceTestEnum.TPRP3NPM:
                case ComplianceTestEnum.TPRP3NPM_V2:
                    priType = 3;
                    modulationMode = ModulationType.Load_Modulation;
                    break;
                case ComplianceTestEnum.TPRP3HPM_Active:
                case ComplianceTestEnum.TPRP3NPM_Active:
                case ComplianceTestEnum.TPRP3HPM_Active_V2:
                case ComplianceTestEnum.TPRP3NPM_Active_V2:
                    priType = 3;
                    modulationMode = ModulationType.Impedance_Modulation;
                    break;

                //Primary cell 4
                case ComplianceTestEnum.TPRP4HPM:
                case ComplianceTestEnum.TPRP4HPM_V2:
                case ComplianceTestEnum.TPRP4NPM:
                case ComplianceTestEnum.TPRP4NPM_V2:
                    priType = 4;
                    modulationMode = ModulationType.Load_Modulation;
                    break;
                case ComplianceTestEnum.TPRP4HPM_Active:
                case ComplianceTestEnum.TPRP4NPM_Active:
                case ComplianceTestEnum.TPRP4HPM_Active_V2:
                case ComplianceTestEnum.TPRP4NPM_Active_V2:
                    priType = 4;
                    modulationMode = ModulationType.Impedance_Modulation;
                    break;
                // Unlisted test cases fall through with priType still 0.
                default:
                    break;
            }
            return (priType, modulationMode);
        }
        /// <summary>
        /// Picks the decoded-field enums for the high and low targets from tags inside the
        /// test-case enum name. When isSecondTagrgetDataReq is true, both items stay at the default
        /// enum value.
        /// </summary>
        public (MsgDecodedEnum, MsgDecodedEnum) GetVrectAndPrectTargetForPhylayerTestCase(ComplianceTestEnum testCaseEnum, bool isSecondTagrgetDataReq = false)
        {
            (MsgDecodedEnum, MsgDecodedEnum) Vrect_Prect = (new MsgDecodedEnum(), new MsgDecodedEnum());

            if (!isSecondTagrgetDataReq)
            {
                // The order of checks decides ties: LPM is tested first, then HPM, NPM and CPM,
                // and the first tag found in the name wins. Example: a name containing "HPM" gives
                // CEPT_High_HPM_252 here and CEPT_Low_HPM_539 below. A name with none of the four
                // tags gives the default value.
                Vrect_Prect.Item1 = testCaseEnum.ToString().Contains("LPM") ? MsgDecodedEnum.CEPT_High_LPM_254 :
                testCaseEnum.ToString().Contains("HPM") ? MsgDecodedEnum.CEPT_High_HPM_252 :
                testCaseEnum.ToString().Contains("NPM") ? MsgDecodedEnum.CEPT_High_N_253 :
                testCaseEnum.ToString().Contains("CPM") ? MsgDecodedEnum.CEPT_High_CPM_251 : new MsgDecodedEnum();

                Vrect_Prect.Item2 = testCaseEnum.ToString().Contains("LPM") ? MsgDecodedEnum.CEPT_Low_LPM_537 :
                testCaseEnum.ToString().Contains("HPM") ? MsgDecodedEnum.CEPT_Low_HPM_539 :
                testCaseEnum.ToString().Contains("NPM") ? MsgDecodedEnum.CEPT_Low_NPM_538 :
                testCaseEnum.ToString().Contains("CPM") ? MsgDecodedEnum.CEPT_Low_CPM_536 : new MsgDecodedEnum();
            }

            return Vrect_Prect;
        }
        /// <summary>
        /// Reads Prect from the first vrect_rising_power message after a stable-power assertion. It
        /// returns true only when that value was read; every other path marks itest as Aborted with
        /// a reason mapped to the assertion.
        /// </summary>
        public bool GetPLA_2_Prect_afterXCEIdeal(AssersionMsg XCEIDeal, List<QIMsg> PTphaseMsgs, ref QIMsg PLAAftrXCEIdeal, ref double Prect, QITestResult itest)
        {
            bool isPrectFound = false;
            // Only a Stable_Power assertion is accepted as the point after which power control is
            // settled.
            if (XCEIDeal.msgType == MsgType.Stable_Power)
            {
                // Takes the first match in list order whose start time is strictly later than the
                // assertion. This assignment also sets the ref argument to null when nothing
                // matches.
                PLAAftrXCEIdeal = PTphaseMsgs.FirstOrDefault(x => x.dStartTime > XCEIDeal.dStartTime && x.msgType == MsgType.vrect_rising_power);
                //Found power control DataPktIndex                    
                if (PLAAftrXCEIdeal != null)
                {
                    //Get Prext
                    Prect = PLAAftrXCEIdeal.iMsgElements.GetMsgElement(MsgDecodedEnum.CEPT_Low_at_PLA_2_2019).DecodedVal;
                    // Prect has been written from the CEPT_Low_at_PLA_2_2019 element of the found
                    // message.
                    isPrectFound = true;
                }
                else
                {
                    // No rising-power message follows the assertion, so the test is aborted and
                    // Prect keeps its incoming value.
                    itest.UpdateTestResult(TestResult.Aborted);
                    UpdateTestResultswithMapping(itest, XCEIDeal, "Unable to Record the TPR Prect from PLA_2 data packet");
                }
            }
            else
            {
                // Any other assertion type means power never stabilised; both ref arguments are
                // left as passed in.
                itest.UpdateTestResult(TestResult.Aborted);
                UpdateTestResultswithMapping(itest, XCEIDeal, "Power control was not stabilized");
            }
            return isPrectFound;
        }

        /// <summary>
        /// Returns the configured Ki value for the K and Kappa test cases and 0 for any other enum.
        /// </summary>
        public double GetKiactualValueForTestCase(ComplianceTestEnum testCaseEnum)
        {
            double Ki_actual = default;
            switch (testCaseEnum)
            {
                //K3 and k4 cells
                case ComplianceTestEnum.TPRK3:
                    // TPRK3 and TPRKappa1 both read kiActual_P1, while TPRK4 and TPRKappa2 both
                    // read kiActual_P2, all from the current project configuration.
                    Ki_actual = AppController.projectConfiguration.TesterConfigurationModel.kiActual_P1;
                    break;
                case ComplianceTestEnum.TPRK4:
                    Ki_actual = AppController.projectConfiguration.TesterConfigurationModel.kiActual_P2;

                    break;

                //Kappa1 and kappa 2 cells
                case ComplianceTestEnum.TPRKappa1:
                    Ki_actual = AppController.projectConfiguration.TesterConfigurationModel.kiActual_P1;

                    break;

                case ComplianceTestEnum.TPRKappa2:
                    Ki_actual = AppController.projectConfiguration.TesterConfigurationModel.kiActual_P2;

                    break;
                default:
                    break;
            }

            return Ki_actual;
        }
        /// <summary>
        /// Builds the full RFO name from the given suffix and returns its maximum temperature
        /// limit.
        /// </summary>
        public double GetMaxTemperatureLimitBasedOnRFO(string RfoName)
        {
            // Example: "3B" becomes "RFO#MPP3B", which maps to 155. A null suffix becomes
            // "RFO#MPP" and takes the default branch.
            RfoName = "RFO#MPP" + RfoName;

            double maxTempLimit = default(double);
            switch (RfoName)
            {
                case "RFO#MPP1A":
                    maxTempLimit = 70;
                    break;
                case "RFO#MPP2A":
                    maxTempLimit = 70;
                    break;
                case "RFO#MPP3A":
                    maxTempLimit = 80;
                    break;
                case "RFO#MPP4A":
                    maxTempLimit = 70;
                    break;
                case "RFO#MPP1B":
                    maxTempLimit = 85;
                    break;
                case "RFO#MPP2B":
                    maxTempLimit = 120;
                    break;
                case "RFO#MPP3B":
                    maxTempLimit = 155;
                    break;
                case "RFO#MPP4B":
                    maxTempLimit = 90;
                    break;
                // Any name not listed, including case differences such as "1a", gets the 70 limit.
                default:
                    maxTempLimit = 70;
                    break;
            }
            return maxTempLimit;
        }

        /// <summary>
        /// Wraps the description attribute of a halt-reason enum in a fixed two-line message, for
        /// example "Test execution halted.\nReason: &lt;description&gt;."
        /// </summary>
        public string GetTestHaltReason(TestHalt_Reason enRsn)
        {
            string strHaltRsn = EnumHelper.GetEnumDescription(enRsn);
            return "Test execution halted.\nReason: " + strHaltRsn + ".";
        }

        /// <summary>
        /// Same message format as GetTestHaltReason, but built from an Invalid_Execution value.
        /// </summary>
        public string GetTestHaltReason_InvalidExe(Invalid_Execution enInvalidRsn)
        {
            string strHaltRsn = EnumHelper.GetEnumDescription(enInvalidRsn);
            return "Test execution halted.\nReason: " + strHaltRsn + ".";
        }


        #region QiValidation
        /// <summary>
        /// Binary search over messages sorted by iMsgInd. It returns an inclusive (start, end)
        /// range of positions that satisfy the comparison against imssgIndex, or (-1, -1) when the
        /// index is not present exactly or the range would be empty.
        /// </summary>
        private (int, int) filterMssgsWithImssgInd(IEnumerable<iMsg> mssgs, int imssgIndex, ComparisonType type)
        {
            (int, int) resp = new(-1, -1);
            // An empty or null input, or an index outside the first-to-last iMsgInd span, ends the
            // search early. ElementAt and Count may walk the sequence on each call when it is not
            // a list.
            if (mssgs == null || mssgs.Count() == 0 || imssgIndex < mssgs.ElementAt(0).iMsgInd || imssgIndex > mssgs.ElementAt(mssgs.Count() - 1).iMsgInd)
                return resp;
            // Example with iMsgInd values [10, 12, 15, 20] and imssgIndex 15: mid 1 (12) moves
            // left to 2, then mid 2 matches.
            int L = mssgs.Count(), left = 0, right = L - 1;
            while (left <= right)
            {
                //find Middle
                int mid = (left + right) / 2;
                // When iMsgInd values repeat, the match is whichever equal element the halving
                // reaches first, not necessarily the first or the last one.
                if (mssgs.ElementAt(mid).iMsgInd == imssgIndex)
                {
                    //if exactly 1 mssg required
                    if (type == ComparisonType.Equal)
                    {
                        // Equal yields a one-element range. In the example that is (2, 2).
                        resp = new(mid, mid); return resp;
                    }
                    // first and last flag whether the match sits at either end of the list, where
                    // a strict range would be empty.
                    bool first = mid == 0, last = mid == L - 1;
                    //greater
                    if (type == ComparisonType.Greater)
                    {
                        // Greater gives everything after the match: (3, 3) in the example. A match
                        // at the last position leaves (-1, -1).
                        if (!last)
                            resp = new(mid + 1, L - 1);
                    }
                    else if (type == ComparisonType.Lesser)
                    {
                        // Lesser gives everything before the match: (0, 1) in the example. A match
                        // at position 0 leaves (-1, -1).
                        if (!first)
                            resp = new(0, mid - 1);
                    }
                    else if (type == ComparisonType.GreaterAndEqual)
                    {
                        // GreaterAndEqual includes the match itself, so (2, 3) in the example, and
                        // (mid, mid) when it is the last element.
                        if (!last)
                            resp = new(mid, L - 1);
                        else
                            resp = new(mid, mid);
                    }
                    else
                    {
                        // Any other ComparisonType value is handled as lesser-or-equal, giving (0,
                        // mid), or (mid, mid) at the first position.
                        if (!first)
                            resp = new(0, mid);
                        else
                            resp = new(mid, mid);
                    }
                    return resp;
                }
                else if (mssgs.ElementAt(mid).iMsgInd > imssgIndex)
                    right = mid - 1;
                else
                    left = mid + 1;
            }
            // Reached only when no element has exactly imssgIndex; for instance 13 in the example
            // returns (-1, -1).
            return resp;
        }

        /// <summary>
        /// Returns the first message in the range chosen by filterMssgsWithImssgInd, or the first
        /// one in that range satisfying condition. It returns null when the range is empty or
        /// nothing matches.
        /// </summary>
        public QIMsg getQimsgWithImssgIndex(List<QIMsg> mssgs, int imssgIndex, ComparisonType type, Func<QIMsg, bool> condition = null)
        {
            (int left, int right) = filterMssgsWithImssgInd(mssgs, imssgIndex, type);
            if (left < 0 || right < 0)
                return null;
            // Without a condition, the left end of the range is returned. For Lesser and
            // LesserAndEqual, that is always the message at position 0, not the one nearest the
            // index.
            if (condition == null)
                return mssgs[left];
            //find in mssgs
            for (int i = left; i <= right; i++)
            {
                if (condition(mssgs[i]))
                    return mssgs[i];
            }
            return null;
        }

        /// <summary>
        /// Same search as getQimsgWithImssgIndex, applied to assertion messages, which must
        /// likewise be sorted by iMsgInd.
        /// </summary>
        public AssersionMsg getAssersionWithImssgIndex(List<AssersionMsg> mssgs, int imssgIndex, ComparisonType type, Func<AssersionMsg, bool> condition = null)
        {
            (int left, int right) = filterMssgsWithImssgInd(mssgs, imssgIndex, type);
            if (left < 0 || right < 0)
                return null;
            if (condition == null)
                return mssgs[left];
            for (int i = left; i <= right; i++)
            {
                if (condition(mssgs[i]))
                    return mssgs[i];
            }
            return null;
        }

        /// <summary>
        /// Mirror of getQimsgWithImssgIndex that scans from the right end of the range. For Greater
        /// with no condition, it returns the last message in the list.
        /// </summary>
        public QIMsg getLastQimsgWithImssgIndex(List<QIMsg> mssgs, int imssgIndex, ComparisonType type, Func<QIMsg, bool> condition = null)
        {
            (int left, int right) = filterMssgsWithImssgInd(mssgs, imssgIndex, type);
            if (left < 0 || right < 0)
                return null;
            // The right end of the range is the message closest to the index for Lesser, and the
            // last message overall for Greater.
            if (condition == null)
                return mssgs[right];
            //find in mssgs
            for (int i = right; i >= left; i--)
            {
                if (condition(mssgs[i]))
                    return mssgs[i];
            }
            return null;
        }

        public AssersionMsg getLastAssersionWithImssgIndex(List<AssersionMsg> mssgs, int imssgIndex, ComparisonType type, Func<AssersionMsg, bool> condition = null)
        {
            (int left, int right) = filterMssgsWithImssgInd(mssgs, imssgIndex, type);
            if (left < 0 || right < 0)
                return null;
            if (condition == null)
                return mssgs[right];
            for (int i = right; i >= left; i--)
            {
                if (condition(mssgs[i]))
                    return mssgs[i];
            }
            return null;
        }

        /// <summary>
        /// Returns every message in the chosen range, optionally narrowed by condition. It gives an
        /// empty list, never null, when the range is empty.
        /// </summary>
        public List<QIMsg> getAllQimsgWithImssgIndex(List<QIMsg> mssgs, int imssgIndex, ComparisonType type, Func<QIMsg, bool> condition = null)
        {
            List<QIMsg> ret = new();
            (int left, int right) = filterMssgsWithImssgInd(mssgs, imssgIndex, type);
            if (left < 0 || right < 0)
                return ret;

            // The range ends are inclusive, hence the +1. Example: (2, 3) copies 2 messages.
            int count = right - left + 1;
            // GetRange copies the references into a new list, so filtering below never changes the
            // caller's list.
            ret.AddRange(mssgs.GetRange(left, count));
            //find in mssgs -- if condition not null
            if (condition == null)
                return ret;
            List<QIMsg> retWithCondition = new();
            foreach (QIMsg mssg in ret)
            {
                if (condition(mssg))
                    retWithCondition.Add(mssg);
            }
            return retWithCondition;
        }

        /// <summary>
        /// Overload with the same logic for assertion messages; callers choose it by passing a
        /// List&lt;AssersionMsg&gt;.
        /// </summary>
        public List<AssersionMsg> getAllQimsgWithImssgIndex(List<AssersionMsg> mssgs, int imssgIndex, ComparisonType type, Func<AssersionMsg, bool> condition = null)
        {
            List<AssersionMsg> ret = new();
            (int left, int right) = filterMssgsWithImssgInd(mssgs, imssgIndex, type);
            if (left < 0 || right < 0)
                return ret;

            int count = right - left + 1;
            ret.AddRange(mssgs.GetRange(left, count));
            //find in mssgs -- if condition not null
            if (condition == null)
                return ret;
            List<AssersionMsg> retWithCondition = new();
            foreach (AssersionMsg mssg in ret)
            {
                if (condition(mssg))
                    retWithCondition.Add(mssg);
            }
            return retWithCondition;
        }
        #endregion

        #region MPP_GainPngTest
        /// <summary>
        /// Looks up the primary-cell type stored for the test case and returns its Vrect target in
        /// volts, or -1 when the type is not one of the four known strings.
        /// </summary>
        public double Consideration_VrectTargetforPhyLayerTestCase(ComplianceTestEnum testcaseEnum)
        {
            double Vrect_Target = -1;
            // The database value is converted to a string, so a null result matches no case and
            // falls to the default.
            switch (Convert.ToString(AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testcaseEnum, TestCaseAttributes.PriCellType)))
            {
                case "HPM":
                    Vrect_Target = 18.0;
                    break;
                case "LPM":
                    // The CAP check ignores case through ToUpper. An LPM test whose name contains
                    // "cap" gets 9.6 V instead of 12.5 V.
                    if (testcaseEnum.ToString().ToUpper().Contains("CAP"))
                        Vrect_Target = 9.6;
                    else
                        Vrect_Target = 12.5;
                    break;
                case "NPM":
                    Vrect_Target = 12.5;
                    break;
                case "CPM":
                    Vrect_Target = 12.5;
                    break;
                // Vrect_Target keeps its -1 initial value here.
                default:
                    break;
            }
            return Vrect_Target;
        }
        #endregion
        public void updateAmbdientTempToLog(float amb_temp)
        {
            // Logs at Info level with the degree Celsius sign appended to the value.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, $"Recorded ambient temperature before start of test: {amb_temp}\u2103");
        }

        /// <summary>
        /// Returns, for each ping assertion, the first vrect message after it. These mark the start
        /// of each measured position.
        /// </summary>
        public List<QIMsg> sortPingPhase(List<QIMsg> mssgs, List<AssersionMsg> assersions)
        {
            // An assertion counts as a ping marker if it is a Test_Comm_Mode_0_Major message or
            // carries the vrect_ping action.
            List<AssersionMsg> assertions = assersions.FindAll(x => x.msgType == MsgType.Test_Comm_Mode_0_Major || x.testAction == TestAction.vrect_ping);

            List<QIMsg> vrectMssgs = mssgs.FindAll(x => x.msgType == MsgType.vrect);

            List<QIMsg> phases = new List<QIMsg>();

            // With fewer than three markers the result is empty, which makes
            // ValidateMaxGainPosition abort.
            if (assertions.Count >= 3)
            {
                foreach (AssersionMsg assertion in assertions)
                {

                    // Find returns the first vrect in list order that starts after the assertion.
                    // An assertion with no later vrect simply adds nothing, so the result can be
                    // shorter than the marker list.
                    QIMsg phase = vrectMssgs.Find(x => x.dStartTime > assertion.dStartTime && x.msgType == MsgType.vrect);
                    if (phase != null)
                        phases.Add(phase);
                }

            }
            return phases;
        }

        /// <summary>
        /// Measures the maximum Vrect in each of the first three ping phases and records which
        /// phase is highest. The three sub-results are added under testobj.
        /// </summary>
        public bool ValidateMaxGainPosition(string testID, QITestResult testobj, List<QIMsg> mssgs, List<AssersionMsg> assersions)
        {
            // The shared position is reset first, so it stays -1 if the phases cannot be found or
            // an exception is thrown.
            MaximumGainPosition_25W = -1;
            bool isSucessful = false;
            // The numbers 1 to 3 passed with each sub-result follow the phase order used below.
            QITestResult test = new QITestResult($"{testID} : Validate Vrect_ref_0", 1);
            QITestResult test1 = new QITestResult($"{testID} : Validate Vrect_ref_1", 2);
            QITestResult test2 = new QITestResult($"{testID} : Validate Vrect_ref_2", 3);


            try
            {
                List<QIMsg> vrectphases = sortPingPhase(mssgs, assersions);
                if (vrectphases.Count >= 3)
                {
                    List<double> Maxvalues = new List<double>();

                    // Each window runs from one phase start up to, but not including, the next
                    // phase start, because Validate_Vrect uses an exclusive end index.
                    Maxvalues.Add(Validate_Vrect(mssgs, test, vrectphases[0].iMsgInd, vrectphases[1].iMsgInd));
                    Maxvalues.Add(Validate_Vrect(mssgs, test1, vrectphases[1].iMsgInd, vrectphases[2].iMsgInd));
                    // The third window ends at the last message's iMsgInd. A phase whose
                    // measurement fails contributes -1 to the list.
                    Maxvalues.Add(Validate_Vrect(mssgs, test2, vrectphases[2].iMsgInd, mssgs[mssgs.Count - 1].iMsgInd));

                    testobj.AddTest(new List<QITestResult>() { test, test1, test2 }, true);

                    // Example: [17.2, 18.4, 18.4] gives maxVrect 18.4 and, since the loop breaks
                    // at the first match, maxGainIndex 1.
                    double maxVrect = Maxvalues.Max();
                    int maxGainIndex = 0;
                    for (int i = 0; i < Maxvalues.Count; i++)
                    {
                        if (Maxvalues[i] == maxVrect)
                        {
                            maxGainIndex = i;
                            break;
                        }
                    }
                    MaximumGainPosition_25W = maxGainIndex;
                    testobj.UpdateTestResult(TestResult.PASS);
                    // The phase index is used both as the Vrect_ref suffix and as the millimetre
                    // value in the description.
                    testobj.UpdateTestDesc($"Position at which maximum Vrect_ref achieved is at Vrect_ref_{maxGainIndex} at Zmax_gain {maxGainIndex}mm.");
                }
                else
                {
                    // Fewer than three ping phases means the sweep is incomplete, so the parent
                    // test is aborted and the shared position stays -1.
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc($"Expected number of data packet not found. Verify setup and rerun");
                }


            }
            catch (Exception err)
            {
                // Errors are only logged; MaximumGainPosition_25W stays at whatever value it had
                // reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{err}");
            }
            return isSucessful;
        }

        /// <summary>
        /// Returns the highest Vrect, averaged over a 2 ms window, among the last five valid vrect
        /// messages in [startIndex, endIndex). It returns -1 when the count or the measurements
        /// fall short, and testobj is set to PASS or Aborted accordingly.
        /// </summary>
        public double Validate_Vrect(List<QIMsg> qiData, QITestResult testobj, int startIndex, int endIndex)
        {

            try
            {
                // Format used for the reported voltage in the description.
                string dec = "##.##0";

                double Vrect_refMaxValue = -1;
                QIMsg Vr_refMaxValue_QiMssg = null;

                // Only vrect messages are kept; startIndex is inclusive and endIndex exclusive.
                List<QIMsg> Mssgs = qiData.FindAll(x => x.msgType == MsgType.vrect && x.iMsgInd >= startIndex && x.iMsgInd < endIndex);

                // At least five vrect messages are needed, so that up to five valid samples can be
                // taken.
                if (Mssgs.Count > 4)
                {
                    int j = 0;
                    // The scan runs from the newest message backwards, so the samples come from
                    // the end of the phase.
                    for (int i = Mssgs.Count - 1; i >= 0; i--)
                    {
                        // Considering last 2ms window for TARGET Vreg and PR 
                        double Vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, Mssgs[i].dStartTime - 0.011, 2 * 1E-3);
                        // A -1 result from the data manager means no measurement; it is not
                        // counted toward the five samples.
                        if (Vrect != -1)
                        {
                            // j counts only valid samples. Example: if two of the last seven
                            // messages return -1, the loop reaches the seventh from last before
                            // stopping.
                            j++;
                            // Searching Maximum value from last to Start
                            if (Vrect > Vrect_refMaxValue)
                            {
                                Vrect_refMaxValue = Vrect;
                                Vr_refMaxValue_QiMssg = Mssgs[i];
                            }
                            // Considering only last 5 valid data packet. Break out of loop if 5 valid data packet is found
                            if (j == 5)
                            {
                                break;
                            }
                        }
                    }

                    // Vrect is found 
                    if (Vrect_refMaxValue > 0 && Vr_refMaxValue_QiMssg != null)
                    {
                        // Rounding to three decimals happens before the value is both reported and
                        // returned to the caller.
                        Vrect_refMaxValue = Math.Round(Vrect_refMaxValue, 3);
                        // start and end rebuild the same 2 ms window that produced the maximum, so
                        // the mapped result points at the measured span.
                        double start = Vr_refMaxValue_QiMssg.dStartTime - 0.011;
                        double end = Vr_refMaxValue_QiMssg.dStartTime - 0.011 + 0.002;
                        // The result is linked to the packet's global index and to that time
                        // window.
                        UpdateTestResultswithMapping(testobj, Vr_refMaxValue_QiMssg.GlobalPktIndex, start, end, $"Measured maximum VRECT is {Vrect_refMaxValue.ToString(dec)}V at {StaticHelpers.FormatTime(start, Units.MICRO)}.");
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    // Not Found
                    else
                    {
                        // No sample above zero was found, so the phase is aborted and -1 is
                        // returned.
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Unable to measure Vrect. Verify setup and rerun.");
                    }
                }
                else
                {
                    // Too few vrect messages were found; Vrect_refMaxValue is still -1 at the
                    // return.
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc($"Sufficient data packets are not found. Verify setup and rerun.");
                }
                return Vrect_refMaxValue;
            }
            catch (Exception err)
            {
                // Exceptions are logged and reported as -1, the same value as a failed
                // measurement.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}{err}");
                return -1;
            }
        }

        /// <summary>
        /// Returns the first phase of the requested type whose messages give a non-null result from
        /// GetExpectedLastQIMessage for the expected type, field and value. It returns null
        /// otherwise, or after a logged exception.
        /// </summary>
        public QIPhaseControl getPhaseWithExpectedMssg(List<QIPhaseControl> phases, Phase_Type expectedPhase, MsgType expectedMsgType, MsgDecodedEnum msgDecodeEnum, double expectedValue)
        {
            QIPhaseControl phase = null;
            try
            {
                foreach (QIPhaseControl phaseMsg in phases)
                {
                    if (phaseMsg.PhaseType == expectedPhase)
                    {
                        // Phases of other types are skipped before this check, so order in the
                        // list decides which matching phase wins.
                        QIMsg mssg = GetExpectedLastQIMessage(phaseMsg.qIMsgs, expectedMsgType, msgDecodeEnum, expectedValue);
                        if (mssg != null)
                        {
                            phase = phaseMsg;
                            break;
                        }

                    }

                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} : {err.Message} ");
            }
            return phase;
        }
        /// <summary>
        /// Check last executed test is dependency or not for CurrentTestCase
        /// If the Last test was dependent we will store last TestCase Data's TestDependencyParam 
        /// </summary>
        public bool CheckIfDependencyTestCaseExecutedAndUpdateValue(TestDependencyFields TestDependencyParam)
        {
            // isDependant becomes true if any stored result carries the requested dependency
            // field, whatever the application mode.
            bool isDependant = false;
            try
            {

                // Every stored result is checked, and the loop does not stop at the first hit.
                foreach (ResultsKeeperInfo resultKeeperInfo in CommonHelper.resultsKeeper)
                {

                    // The null-conditional chain skips entries with no details or an empty
                    // dependency dictionary.
                    if (resultKeeperInfo?.updatedTestCaseDetails?.testDependencyFields?.Count > 0)
                    {
                        // Keys are the enum member names produced by ToString, such as "vrectMax".
                        if (resultKeeperInfo.updatedTestCaseDetails.testDependencyFields.TryGetValue(TestDependencyParam.ToString(), out object testDependencyValue))
                        {
                            // Shared positions are copied only in Auto mode; in other modes the
                            // method still reports the dependency.
                            if (FWAppObj.FWHost.AppMode == AppModule.Auto)
                            {
                                switch (TestDependencyParam)
                                {
                                    case TestDependencyFields.vrectMax:
                                        // Each value is copied only while it is still -1, so the
                                        // first stored result found wins and later entries do not
                                        // overwrite it.
                                        if (QIHelper.MaximumGainPosition == -1)
                                            QIHelper.MaximumGainPosition = Convert.ToInt16(testDependencyValue);
                                        break;
                                    case TestDependencyFields.vrectMax07W:
                                        if (QIHelper.MaximumGainPosition_25W == -1)
                                            QIHelper.MaximumGainPosition_25W = Convert.ToInt16(testDependencyValue);
                                        break;
                                    case TestDependencyFields.x_FO_Max:
                                        if (QIHelper.x_FO_max == -1)
                                            QIHelper.x_FO_max = Convert.ToInt16(testDependencyValue);
                                        break;
                                }
                            }
                            isDependant = true;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}: {err}");
                // A failed conversion or lookup returns false, even if a dependency was found
                // earlier in the loop.
                return false;
            }
            return isDependant;
        }
        /// <summary>
        /// Keeps only the authentication messages that start after the last Test_Comm_Mode_0_Major
        /// assertion.
        /// </summary>
        public List<AuthMsg> GetAuthMessageAfterFinalExeCount(QIvalidationhelper qIvalidationhelper, List<AuthMsg> allAuthMessages)
        {
            // FindLast takes the latest marker in list order.
            AssersionMsg lastexec = qIvalidationhelper.FWassersionMsgs.FindLast(x => x.msgType == MsgType.Test_Comm_Mode_0_Major);
            if (!(lastexec is null))
            {

                // The comparison is strict, so a message starting at the same time as the marker
                // is dropped. A null list stays null.
                allAuthMessages = allAuthMessages?.FindAll(x => x.dStartTime > lastexec.dStartTime);

            }
            // With no marker, the input list is returned as it was passed in.
            return allAuthMessages;
        }

    }

}
