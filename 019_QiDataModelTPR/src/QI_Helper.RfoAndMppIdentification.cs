/*
 * Supports wireless-power compliance test cases with checks, operator prompts and test-setup
 * choices. It cuts the captured packets down to one control phase and checks Extended
 * Identification fields against expected values, writing pass/fail results and descriptions into
 * the test result objects it is given. It shows the two operator prompts for foreign-object
 * placement, built from database data for the test case and from the currently executing test
 * enum. It also picks an unpopulated slot at random while avoiding the slot chosen last time,
 * which it keeps in shared QIHelper state between calls.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using TelbeTix;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        /// <summary>
        /// Returns the packets from allmgs whose GlobalPktIndex falls inside the first control
        /// phase that qualifies, and writes a failure to testObj when none qualifies. A control
        /// phase qualifies when a firmware assertion with DoThisTest and FW_Starts_Power_Transfer
        /// exists, the phase holds an EXT_UNSIGN_BYT message, and GetMaxConsitiveCEVal returns at
        /// least one packet. That call gets the phase's CTL_ERR messages, the count 10 and the
        /// values -1, 0 and 1. Endload is used only in the failure text.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QITestResult testObj, QIvalidationhelper QiPktData
            , double Endload, double dmonitortime = 120)
        {
            List<iMsg> appropietphasepackets = new List<iMsg>();
            int startindex = 0;
            int endindex = 0;
            // These two flags are reset at every control phase, so after the loop they describe
            // the phase where the loop stopped or, if none qualified, the last control phase
            // examined.
            bool EReqFound = false;
            bool controlerrpoints = false;
            for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
            {
                if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.ControlPhase)
                {
                    AssersionMsg assStartmsg;
                    EReqFound = false;
                    controlerrpoints = false;
                    // This lookup does not depend on the current phase, so its result is the same
                    // on every pass of the loop.
                    assStartmsg = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.DoThisTest && x.testAction == TestAction.FW_Starts_Power_Transfer);
                    if (assStartmsg != null)
                    {
                        QIMsg EReqmsg = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.msgType == MsgType.EXT_UNSIGN_BYT);
                        if (EReqmsg != null)
                        {
                            EReqFound = true;
                            List<QIMsg> LastResponsePkts = null;
                            LastResponsePkts = GetMaxConsitiveCEVal(QiPktData.QIPhaseControl[i].qIMsgs.FindAll(x => x.msgType == MsgType.CTL_ERR), 10, new List<double> { -1, 0, 1 });
                            if (LastResponsePkts.Count > 0)
                            {
                                controlerrpoints = true;
                                // The phase's first and last packet indexes bound the range later
                                // copied out of allmgs, and the break keeps the earliest
                                // qualifying phase.
                                startindex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                                endindex = QiPktData.QIPhaseControl[i].qIMsgs.Last().GlobalPktIndex;
                                break;
                            }
                        }
                    }
                }
            }

            // Both bounds stay 0 unless a phase qualified, so this test also skips the copy when
            // nothing was found.
            if (startindex > 0 && endindex > 0)
            {
                for (int j = 0; j < QiPktData.allmgs.Count; j++)
                {
                    // The range is inclusive at both ends, so with startindex 40 and endindex 55
                    // the packets with indexes 40 through 55 are kept.
                    if (QiPktData.allmgs[j].GlobalPktIndex >= startindex && !(QiPktData.allmgs[j].GlobalPktIndex > endindex))
                    {
                        appropietphasepackets.Add(QiPktData.allmgs[j]);
                    }
                }
            }
            // No description is written on success; the first failure covers a phase without the
            // EXT_UNSIGN_BYT message, and the second covers a phase that had it but lacked the
            // control-error result.
            if (!EReqFound)
            {
                testObj.UpdateTestResult(TestResult.FAIL);
                testObj.UpdateTestDesc(string.Format("BSUT removed power signal before applying {0} ohms load", Endload), -1);
            }
            else if (EReqFound && !controlerrpoints && appropietphasepackets.Count < 1)
            {
                testObj.UpdateTestResult(TestResult.FAIL);
                testObj.UpdateTestDesc(string.Format("Tester unable to send Sequence of Control Error packets with -1, 0, +1 after applying {0}ohms load", Endload), -1);
            }
            return appropietphasepackets;
        }
        /// <summary>
        /// Returns true and marks the test case failed when the response's message type is one of
        /// CommonHelper.ErrorMessages; otherwise it returns false and leaves the result unchanged.
        /// </summary>
        public bool CheckForErrorResponse(QIMsg responseMessage, TestCaseDetails testCase)
        {
            bool aRet = false;
            if (CommonHelper.ErrorMessages.Any((x) => x == responseMessage.msgType))
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestCaseFailed);
                testCase.TestResultObject.UpdateTestDesc("Tester Observed error response for RP1 Packet", -1);
                aRet = true;
            }
            return aRet;
        }
        /// <summary>
        /// Picks the dictionary key closest to the response's start time by absolute difference, or
        /// returns -1 for an empty dictionary. With keys 1.0, 2.5 and 4.0 and a start time of 3.0,
        /// the distances are 2, 0.5 and 1, so 2.5 is returned. OrderBy is stable, so on a tie the
        /// key met first in enumeration wins.
        /// </summary>
        public double GetNearestKeyValfrmResponse(Dictionary<double, List<ushort>> tempdict, iMsg ResponseMsg)
        {
            double aRet = -1;
            if (tempdict.Count > 0)
            {
                double number = ResponseMsg.dStartTime;
                aRet = tempdict.Keys.OrderBy(item => Math.Abs(number - item)).First();
            }

            return aRet;
        }
        /// <summary>
        /// Shows two information prompts in order, asking the operator to place the foreign object
        /// and then to position the TPR. It returns OK once both have been shown. Any exception on
        /// the way is logged and turns into Cancel, so a failure after the first prompt still
        /// leaves that prompt shown.
        /// </summary>
        public DialogResult Show230FOMessages(ComplianceTestEnum TestCaseEnum, TestCaseAttributes RequiredAttribute = TestCaseAttributes.RFO_POSITION_C3_TPR)
        {
            try
            {
                // GetC3RfoModel never returns null, so when the database gives no RFO model the
                // prompts are built from a default-constructed one.
                RfoDataModelC3 rfomodel = GetC3RfoModel(TestCaseEnum, RequiredAttribute);
                CoilType coilType = GetCoilTypefromTestcaseEnum(TestCaseEnum);
                string fO_Name = rfomodel?.FOREIGN_OBJECT;
                string _ptxFOReferredAs = FormatCoilName(coilType.ToString());
                // The radial-offset and cut-out decisions read CommonHelper.PresentExecuTestEnum,
                // not the TestCaseEnum argument, so they follow whichever test is currently
                // executing.
                bool _reqRO = IsReqRadialOffsetofRFO();
                bool _reqCUT = IsReqCutOutRFO();
                string _tprOff = FormatOneDecimal(rfomodel.RADIAL_OFFSET_OF_TPR);
                string _dist = FormatOneDecimal(rfomodel.DISTANCE_BETWEEN_INTERFACE_SURFACES);
                // The "0.0" fallback is never shown, because the RFO offset clause is appended
                // only when _reqRO is true.
                string _rfoOff = _reqRO ? FormatOneDecimal(rfomodel.RADIAL_OFFSET_OF_RFO) : "0.0";
                string sauthmsg = "Please place " + fO_Name + " in between " + _ptxFOReferredAs + " and Base Station and click Ok.";
                FWAppObj.FWHost.ShowMessage(sauthmsg, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                sauthmsg = "Position the TPR with a radial offset of " + _tprOff + "mm relative to the " + fO_Name +
                           " and the Power Transmitter Product simultaneously, such that the distance between interface surfaces is " +
                           _dist + "mm";
                if (_reqRO) sauthmsg += $", with an RFO radial offset of {_rfoOff}mm.";
                sauthmsg += "\n\nNOTE: The distance between interface surfaces is inclusive of the RFO frame thickness(1.5mm)";
                if (_reqCUT)
                {
                    sauthmsg +=
                        $"\nFor {EnumHelper.GetEnumDescription(TestCaseEnum, true)} it is recommended to use the RFO frame with the cut-out at the off-centre position";
                }
                FWAppObj.FWHost.ShowMessage(sauthmsg, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                return DialogResult.OK;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex);
                return DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Reads the test case's COIL_TYPE attribute and falls back to the enum's default value
        /// when the stored object is not a CoilType.
        /// </summary>
        private static CoilType GetCoilTypefromTestcaseEnum(ComplianceTestEnum TestCaseEnum)
        {
            var coilTypeobj = DBHelper.GetDBInfoFromEnum(TestCaseEnum, (TestCaseAttributes.COIL_TYPE));
            CoilType coilType = coilTypeobj is CoilType cc ? cc : default;
            return coilType;
        }

        /// <summary>
        /// Reads the requested attribute for the test case and substitutes a new default model when
        /// the stored object is not an RfoDataModelC3, so callers can read its properties without a
        /// null check.
        /// </summary>
        private static RfoDataModelC3 GetC3RfoModel(ComplianceTestEnum TestCaseEnum, TestCaseAttributes RequiredAttribute)
        {
            var rfoData = DBHelper.GetDBInfoFromEnum(TestCaseEnum, RequiredAttribute);
            RfoDataModelC3 rfomodel = rfoData as RfoDataModelC3 ?? new RfoDataModelC3();
            return rfomodel;
        }

        /// <summary>
        /// Returns "RFO#1" in GreenPTU mode and "RFO#4" in any other mode, and an empty string if
        /// reading the mode throws.
        /// </summary>
        public string GetFONameFor230Popup()
        {
            try
            {
                return LordeLix.QIHelper.QIAppmode == QIAppMode.GreenPTU ? "RFO#1" : "RFO#4";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Holds sixteen hexadecimal strings running consecutively from 0x10 to 0x1F, in the same
        /// text form that slot lists are parsed from with base 16.
        /// </summary>
        static readonly List<string> allADCProps = new List<string>
    {
        "0x10","0x11","0x12","0x13",
        "0x14","0x15","0x16","0x17",
        "0x18","0x19","0x1A","0x1B",
        "0x1C","0x1D","0x1E","0x1F"
    };

        // Replace '_' with '#' for UI text
        internal static string FormatCoilName(string raw) =>
            string.IsNullOrWhiteSpace(raw) ? "" : raw.Replace('_', '#');

        /// <summary>
        /// Formats with one decimal place and a '.' separator whatever the machine's locale, so 3
        /// becomes "3.0" and 12.5 stays "12.5".
        /// </summary>
        internal static string FormatOneDecimal(double v) => v.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Checks each requested decoded field of an Extended Identification message against its
        /// expected value and reports through testobj. The return value is always -1, so callers
        /// learn the outcome only from testobj. A null message writes nothing. A field missing from
        /// the decoded elements counts as a mismatch, and its "Tester set" value prints as empty
        /// text because the null-conditional access yields null.
        /// </summary>
        public int Verify_MPP_ExtendedIdentificationPacket(QITestResult testobj, QIMsg qIMsg
            , int XIDSelector = -1, int Restricted = -1, int R = -1, int Chime = -1, int Reserved_Byte1_b4 = -1, int FamilyCollection = -1,
            int pref_Frequency = -1, int Freq_Mask = -1, int Vrect = -1, int Alpha0_Rx = -1, int Alpha1_Rx = -1, int AlphaKth_Rx = -1, int MsgRsvd = -1)
        {
            int aRet = -1;
            bool fieldFailed = false;
            if (qIMsg != null)
            {
                // Each field is checked only when its expected value is zero or more; -1 means
                // "skip". Every checked field writes its own description, and once any checked
                // field fails the result stays failed even if a later field passes.
                if (XIDSelector >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XID_Selector);
                    if (decElement != null && decElement.ParamValue == XIDSelector)
                    {
                        // On a match the description is written before the pass result, while on a
                        // mismatch the failure result is written first; the other fields follow
                        // the same order.
                        testobj.UpdateTestDesc("Tester initiated XID Selector field in Extended Identification message, Tester set XID Selector field is " + decElement.ParamValue + ", expected : " + XIDSelector,-1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid XID Selector field in Extended Identification message, Tester set XID Selector field is " + decElement?.ParamValue + ", expected : " + XIDSelector, -1);
                        fieldFailed = true;
                    }
                }
                if (Restricted >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Restricted);
                    if (decElement != null && decElement.ParamValue == Restricted)
                    {
                        testobj.UpdateTestDesc("Tester initiated Restricted field in Extended Identification message, Tester set Restricted field is " + decElement.ParamValue + ", expected : " + Restricted, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid Restricted field in Extended Identification message, Tester set Restricted field is " + decElement?.ParamValue + ", expected : " + Restricted, -1);
                        fieldFailed = true;
                    }
                }
                if (Chime >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Chime);
                    if (decElement != null && decElement.ParamValue == Chime)
                    {
                        testobj.UpdateTestDesc("Tester initiated Chime field in Extended Identification message, Tester set Chime field is " + decElement.ParamValue + ", expected : " + Chime, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid Chime field in Extended Identification message, Tester set Chime field is " + decElement?.ParamValue + ", expected : " + Chime, -1);
                        fieldFailed = true;
                    }
                }
                if (Reserved_Byte1_b4 >= 0)
                {
                    // The Reserved_Byte1_b4 expectation is compared with the element decoded as
                    // MsgDecodedEnum.Reserved.
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved);
                    if (decElement != null && decElement.ParamValue == Reserved_Byte1_b4)
                    {
                        testobj.UpdateTestDesc("Tester initiated Reserved field in Extended Identification message, Tester set Reserved field is " + decElement.ParamValue + ", expected : " + Reserved_Byte1_b4, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid Reserved field in Extended Identification message, Tester set Reserved field is " + decElement?.ParamValue + ", expected : " + Reserved_Byte1_b4, -1);
                        fieldFailed = true;
                    }
                }
                if (FamilyCollection >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Family_Collection);
                    if (decElement != null && decElement.ParamValue == FamilyCollection)
                    {
                        testobj.UpdateTestDesc("Tester initiated Family Collection field in Extended Identification message, Tester set Family Collection field is " + decElement.ParamValue + ", expected : " + FamilyCollection, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid Family Collection field in Extended Identification message, Tester set Family Collection field is " + decElement?.ParamValue + ", expected : " + FamilyCollection, -1);
                        fieldFailed = true;
                    }
                }
                if (pref_Frequency >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.PrefFrequency);
                    if (decElement != null && decElement.ParamValue == pref_Frequency)
                    {
                        testobj.UpdateTestDesc("Tester initiated Preferred Frequency field in Extended Identification message, Tester set Preferred Frequency field is " + decElement.ParamValue + ", expected : " + pref_Frequency, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid Preferred Frequency field in Extended Identification message, Tester set Preferred Frequency field is " + decElement?.ParamValue + ", expected : " + pref_Frequency, -1);
                        fieldFailed = true;
                    }
                }
                if (Freq_Mask >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Frequency_Mask);
                    if (decElement != null && decElement.ParamValue == Freq_Mask)
                    {
                        testobj.UpdateTestDesc("Tester initiated Frequency Mask field in Extended Identification message, Tester set Frequency Mask field is " + decElement.ParamValue + ", expected : " + Freq_Mask, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid Frequency Mask  field in Extended Identification message, Tester set Frequency Mask field is " + decElement?.ParamValue + ", expected : " + Freq_Mask, -1);
                        fieldFailed = true;
                    }
                }
                if (Vrect >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.VRECT);
                    if (decElement != null && decElement.ParamValue == Vrect)
                    {
                        testobj.UpdateTestDesc("Tester initiated VRECT field in Extended Identification message, Tester set VRECT field is " + decElement.ParamValue + ", expected : " + Vrect, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid VRECT field in Extended Identification message, Tester set VRECT field is " + decElement?.ParamValue + ", expected : " + Vrect, -1);
                        fieldFailed = true;
                    }
                }
                if (Alpha0_Rx >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Alpha0_Rx);
                    if (decElement != null && decElement.ParamValue == Alpha0_Rx)
                    {
                        testobj.UpdateTestDesc("Tester initiated Alpha0 Rx field in Extended Identification message, Tester set Alpha0 Rx field is " + decElement.ParamValue + ", expected : " + Alpha0_Rx, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid Alpha0 Rx field in Extended Identification message, Tester set Alpha0 Rx field is " + decElement?.ParamValue + ", expected : " + Alpha0_Rx, -1);
                        fieldFailed = true;
                    }
                }
                if (Alpha1_Rx >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Alpha1_Rx);
                    if (decElement != null && decElement.ParamValue == Alpha1_Rx)
                    {
                        testobj.UpdateTestDesc("Tester initiated Alpha1 Rx field in Extended Identification message, Tester set Alpha1 Rx field is " + decElement.ParamValue + ", expected : " + Alpha1_Rx, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid Alpha1 Rx field in Extended Identification message, Tester set Alpha1 Rx field is " + decElement?.ParamValue + ", expected : " + Alpha1_Rx, -1);
                        fieldFailed = true;
                    }
                }
                if (AlphaKth_Rx >= 0)
                {
                    var decElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.AlphaKth_Rx);
                    if (decElement != null && decElement.ParamValue == AlphaKth_Rx)
                    {
                        testobj.UpdateTestDesc("Tester initiated Alpha-Kth Rx field in Extended Identification message, Tester set Alpha-Kth Rx field is " + decElement.ParamValue + ", expected : " + AlphaKth_Rx, -1);
                        testobj.UpdateTestResult(TestResult.TestCasepassed);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.TestCaseFailed);
                        testobj.UpdateTestDesc("Tester initiated invalid Alpha-Kth Rx field in Extended Identification message, Tester set Alpha-Kth Rx field is " + decElement?.ParamValue + ", expected : " + AlphaKth_Rx, -1);
                        fieldFailed = true;
                    }
                }
            }
            // Each passing field writes TestCasepassed, so a pass after an earlier failure would
            // overwrite it; writing TestCaseFailed again here puts the failure back as the final
            // state.
            if (fieldFailed)
            {
                testobj.UpdateTestResult(TestResult.TestCaseFailed);
            }
            return aRet;
        }

        /// <summary>
        /// Picks one entry at random from the given list using the host's seeded generator and
        /// parses it as base 16, so "0x1A" or "1A" both give 26. If anything throws, such as an
        /// empty list or text that is not hexadecimal, the error is logged and the
        /// unpopulatedslotnumber argument comes back unchanged.
        /// </summary>
        public int GetRandomUnpopSlot_Auth_9_6_9(List<string> tempUnpopulatedSlotList, int unpopulatedslotnumber)
        {
            try
            {
                int slotnum = FWAppObj.FWHost.randomWithSeed.Next(0, tempUnpopulatedSlotList.Count());
                unpopulatedslotnumber = Convert.ToInt32(tempUnpopulatedSlotList[slotnum], 16);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return unpopulatedslotnumber;
        }

        /// <summary>
        /// Chooses the unpopulated slot for the next run from the slots configured in QIHelper and
        /// records the choice in QIHelper.UnpopulatedSlotUsed. It returns -1 when no slots are
        /// configured, and in that case it leaves the recorded slot untouched.
        /// </summary>
        public int SelectUnpopulatedSlot()
        {
            int aRet = -1;
            if (QIHelper.unpopulatedSlotnumbers.Count > 0)
            {
                List<string> slotlist = QIHelper.unpopulatedSlotnumbers;

                // A single configured slot is always returned, even if it was the one used last
                // time.
                if (slotlist.Count == 1)
                {
                    aRet = Convert.ToInt32(slotlist[0], 16);
                }
                else
                {
                    List<string> filteredSlotList = slotlist; // working copy

                    // The slot used last time is excluded so that consecutive calls differ. With
                    // "0x10" and "0x12" configured and 16 used before, only "0x12" remains and 18
                    // is returned; the next call excludes 18 and returns 16.
                    if (QIHelper.UnpopulatedSlotUsed != -1)
                    {
                        filteredSlotList = slotlist
                            .Where(x => Convert.ToInt32(x, 16) != QIHelper.UnpopulatedSlotUsed)
                            .ToList();
                    }

                    if (filteredSlotList.Count > 0)
                    {
                        // aRet is still -1 here, so -1 is what comes back if the random pick
                        // fails.
                        aRet = GetRandomUnpopSlot_Auth_9_6_9(filteredSlotList, aRet);
                    }
                    else
                    {
                        // Reaching this branch means every configured slot equalled the last used
                        // one, and aRet stays -1.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                            "Slots filtered from UI:  " + string.Join(", ", filteredSlotList));
                    }
                }

                // The choice is stored even when it is -1, which turns off the exclusion filter on
                // the next call.
                QIHelper.UnpopulatedSlotUsed = aRet;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "Slots configured from UI : " + string.Join(", ", slotlist));

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    $"Slots configured for execution : {aRet}");
            }
            return aRet;
        }

        /// <summary>
        /// Returns true when ptxDesign equals one of the entries in the test device's
        /// _PtxDesignHasNRSBitOne list, and false otherwise.
        /// </summary>
        public bool CheckNRSBitforPtxDesign(string ptxDesign)
        {
            bool aRet = false;
            if (QIHelper.brivatraTestDev_TPR._PtxDesignHasNRSBitOne.Any(x => x.Equals(ptxDesign)))
            {
                aRet = true;
            }
            return aRet;
        }


        /// <summary>
        /// Returns true for the listed RFO C3 tests, which get an RFO radial offset clause in the
        /// positioning prompt, and false for any other test or if reading the current test enum
        /// throws.
        /// </summary>
        public bool IsReqRadialOffsetofRFO()
        {
            bool aRet = false;
            try
            {
                switch (CommonHelper.PresentExecuTestEnum)
                {
                    // Every test listed in IsReqCutOutRFO also appears here, so a test that gets
                    // the cut-out advice also gets the radial offset clause.
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_1_BSUT:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_1_PG4_4_PTX_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_1_PG4_4_PTX_2:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_2_BSUT:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_2_PG4_4_PTX_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_2_PG4_4_PTX_2:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_1_NonResonant:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_1_NonResonant_PG4_4_PTx_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_2_Resonant:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_2_Resonant_PG4_4_PTx_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_3_Resonant:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_3_Resonant_PG4_4_PTx_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_3_Resonant_PG4_4_PTx_2:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_4_Resonant:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_4_Resonant_PG4_4_PTx_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_4_Resonant_PG4_4_PTx_2:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_4_1_BSUT:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_4_1_PG4_4_PTx_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_4_1_PG4_4_PTx_2:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_4_2_BSUT:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_4_2_PG4_4_PTx_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_4_2_PG4_4_PTx_2:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_4_3_Resonant:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_4_3_Resonant_PG4_4_PTx_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_5_1_BSUT:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_5_1_PG4_4_PTx_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_5_1_PG4_4_PTx_2:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_5_2_BSUT:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_5_2_PG4_4_PTx_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_5_2_PG4_4_PTx_2:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_5_3_Resonant:
                        aRet = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return aRet;
        }

        /// <summary>
        /// Returns true only for the five listed RFO C3 tests, for which the positioning prompt
        /// adds the cut-out frame advice, and false otherwise or on an exception.
        /// </summary>
        public bool IsReqCutOutRFO()
        {
            bool aRet = false;
            try
            {
                switch (CommonHelper.PresentExecuTestEnum)
                {
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_2_BSUT:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_2_PG4_4_PTX_1:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_2_PG4_4_PTX_2:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_1_NonResonant:
                    case ComplianceTestEnum.RFO_C3_2_1_2_1_3_1_NonResonant_PG4_4_PTx_1:
                        aRet = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return aRet;
        }

    }
}
