/*
 * Holds test-run state in static fields and offers lookup and check helpers for decoded
 * wireless-power packets. The lookup methods scan message and element lists for the first (or,
 * when asked, the last) entry that matches a type, category, index window or decoded field. The
 * Verify methods use those lookups to compare decoded fields with expected values. They write
 * PASS, FAIL or Undefined plus a description onto a QITestResult. The UpdateTestResultswithMapping
 * overloads tie a result to a packet's global index and timing, and GetBSUT_PTC_index finds where
 * a Ping-to-PowerTransmission phase run begins.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// These fields are static, so every MPP_Helper instance and every caller in the process
        /// shares them until Reset reassigns them.
        /// </summary>
        public static bool isCurveMethodYthApplicable=false;
        public static bool isMultipleCondition = false;
        public static int subTestId=1;
        public static int noOfTestCaseSel=1;
        public static int RepeatCnt = 1;
        public static bool validateSeqFlow=false;
        public static bool isMainCheckReq=false;
        /// <summary>
        /// Stays null until Reset first runs, so code that reads it before then gets null.
        /// </summary>
        public static  ExpPhaseValidationParam expPhaseValParam;
        public static bool updatePhaseType=false;
        public static bool enableFWAssertion = false;
        public static string GrpExecBreakDesc = "";
        public static bool validateSSCheckVal = false;
        /// <summary>
        /// Null until Reset creates a fresh QITestResult.
        /// </summary>
        public static QITestResult AddTionalQITestResult;
        public static List<AskEyeSummaryModel> askEyeSummaryModels = new List<AskEyeSummaryModel>();
        /// <summary>
        /// Restores per-test defaults and gives the reference-type fields new objects, so nothing
        /// from the previous test case carries over. RepeatCnt is not touched here and keeps its
        /// value across calls.
        /// </summary>
        public static void Reset()
        {
            subTestId = 1;
            noOfTestCaseSel = 1;
            isCurveMethodYthApplicable = false;
            isMultipleCondition = false;
            enableFWAssertion = false;
            expPhaseValParam = new ExpPhaseValidationParam();
            updatePhaseType = false;
            // After Reset, validateSeqFlow, isMainCheckReq and validateSSCheckVal are true, while
            // their field initializers are false. Their value before the first Reset therefore
            // differs from their value after it.
            validateSeqFlow = true;
            isMainCheckReq = true;
            validateSSCheckVal = true;
            GrpExecBreakDesc = "";
            AddTionalQITestResult = new QITestResult();
            askEyeSummaryModels = new List<AskEyeSummaryModel>();
        }

        /// <summary>
        /// Returns the first element whose msgDecoded equals the requested kind, or null if none
        /// matches. If the list is null, reading Count throws; the catch logs the exception and the
        /// method still returns null, so callers only ever need a null check.
        /// </summary>
        public QIMsgElement GetQIdecodedElement(List<QIMsgElement> qIMsgElements, MsgDecodedEnum msgDecodedEnum)
        {
            QIMsgElement selElemInput = null;
            try
            {
                for (int i = 0; i < qIMsgElements.Count; i++)
                {
                    if (qIMsgElements[i].msgDecoded == msgDecodedEnum)
                    {
                        selElemInput = qIMsgElements[i];
                        break;
                    }
                }
            }
            catch (Exception ext)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetQIdecodedElement()" + ext);
            }
            return selElemInput;
        }
        /// <summary>
        /// Does the same first-match search as GetQIdecodedElement, but over assertion elements. A
        /// null list is likewise logged and gives null.
        /// </summary>
        public AssertionMsgElement GetAssertionDecodedElement(List<AssertionMsgElement> qIMsgElements, MsgDecodedEnum msgDecodedEnum)
        {
            AssertionMsgElement selElemInput = null;
            try
            {
                for (int i = 0; i < qIMsgElements.Count; i++)
                {
                    if (qIMsgElements[i].msgDecoded == msgDecodedEnum)
                    {
                        selElemInput = qIMsgElements[i];
                        break;
                    }
                }
            }
            catch (Exception ext)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetQIdecodedElement()" + ext);
            }
            return selElemInput;
        }
        /// <summary>
        /// Picks an element by position as well as kind, which tells apart several elements of the
        /// same kind in one message. If expectedQIMsgEle is null, the exception is caught and
        /// logged and the result is null.
        /// </summary>
        public QIMsgElement GetQIdecodedElement(List<QIMsgElement> qIMsgElements, QIMsgElement expectedQIMsgEle)
        {
            QIMsgElement selElemInput = null;
            try
            {
                for (int i = 0; i < qIMsgElements.Count; i++)
                {
                    // All three keys must agree. For example, an expected Reserved element at
                    // ByteIndex 1, bitOrderIndex 4 does not match a Reserved element at ByteIndex
                    // 1, bitOrderIndex 5.
                    if (qIMsgElements[i].msgDecoded == expectedQIMsgEle.msgDecoded &&
                        qIMsgElements[i].ByteIndex == expectedQIMsgEle.ByteIndex
                        && qIMsgElements[i].bitOrderIndex == expectedQIMsgEle.bitOrderIndex)
                    {
                        selElemInput = qIMsgElements[i];
                        break;
                    }
                }
            }
            catch (Exception ext)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetQIdecodedElement()" + ext);
            }
            return selElemInput;
        }
        /// <summary>
        /// Each expected value defaults to -1, and any negative value skips that field. Every field
        /// that is checked writes its own PASS or FAIL to testobj. If qIMsg is null, nothing is
        /// checked and testobj is left unchanged.
        /// </summary>
        public int Verify_MPP_ExtendedIdentificationPacket(QITestResult testobj, QIMsg qIMsg, int XIDSelector = -1, int Restricted = -1, int R = -1, int Chime = -1, int Reserved_Byte1_b4 = -1, int FamilyCollection = -1,
            int pref_Frequency = -1, int Freq_Mask = -1, int Vrect = -1, int Alpha0_Rx = -1, int Alpha1_Rx = -1, int AlphaKth_Rx = -1, int MsgRsvd = -1)
        {
            int status_ind = -1;
            if (qIMsg != null)
            {
                // Zero is a real expected value here, because only negative arguments skip the
                // check; XIDSelector = 0 still compares the decoded field with 0.
                if (XIDSelector >= 0)
                {
                    var XID_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Status_XIDSelector);

                    // A missing element counts as FAIL, the same as a wrong value, so an absent
                    // field cannot pass.
                    if (XID_ele != null && XID_ele.ParamValue == XIDSelector)
                    {
                        testobj.UpdateTestDesc("PTx set XID Selector field as " + XID_ele.ParamValue.ToString() + ", expected : " + XIDSelector.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set XID Selector field as " + XIDSelector.ToString());
                    }
                }
                if (Restricted >= 0)
                {
                    var Restricted_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Status_Restricted);

                    if (Restricted_ele != null && Restricted_ele.ParamValue == Restricted)
                    {
                        testobj.UpdateTestDesc("PTx set Restricted field as " + Restricted_ele.ParamValue.ToString() + ", expected : " + Restricted.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Restricted field as " + Restricted.ToString());
                    }
                }

                
                if (Chime >= 0)
                {
                    var Chime_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Status_Chime);

                    if (Chime_ele != null && Chime_ele.ParamValue == Chime)
                    {
                        testobj.UpdateTestDesc("PTx set Chime field as " + Chime_ele.ParamValue.ToString() + ", expected : " + Chime.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Chime field as " + Chime.ToString());
                    }
                }



                if (Reserved_Byte1_b4 >= 0)
                {
                    // The lookup returns the first Reserved element in the message. If the packet
                    // decodes several reserved fields, only that first one is compared.
                    var Reserved_Byte1_b4_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved);

                    if (Reserved_Byte1_b4_ele != null && Reserved_Byte1_b4_ele.ParamValue == Reserved_Byte1_b4)
                    {
                        testobj.UpdateTestDesc("PTx set Reserved field as " + Reserved_Byte1_b4_ele.ParamValue.ToString() + ", expected : " + Reserved_Byte1_b4.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Reserved field as " + Reserved_Byte1_b4.ToString());
                    }
                }


                if (FamilyCollection >= 0)
                {
                    var FamilyCollection_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Status_FamilyCollection);

                    if (FamilyCollection_ele != null && FamilyCollection_ele.ParamValue == FamilyCollection)
                    {
                        testobj.UpdateTestDesc("PTx set Family Collection field as " + FamilyCollection_ele.ParamValue.ToString() + ", expected : " + FamilyCollection.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Family Collection field as " + FamilyCollection.ToString());
                    }
                }


                if (pref_Frequency >= 0)
                {
                    var Pref_Frequency_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Status_MPP_PreferredFrequency);

                    if (Pref_Frequency_ele != null && Pref_Frequency_ele.ParamValue == pref_Frequency)
                    {
                        testobj.UpdateTestDesc("PTx set Preferred Frequency field as " + Pref_Frequency_ele.ParamValue.ToString() + ", expected : " + pref_Frequency.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Preferred Frequency field as " + pref_Frequency.ToString());
                    }
                }

                if (Freq_Mask >= 0)
                {
                    var Freq_Mask_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Status_MPP_FrequencyShiftMask);

                    if (Freq_Mask_ele != null && Freq_Mask_ele.ParamValue == Freq_Mask)
                    {
                        testobj.UpdateTestDesc("PTx set Frequency Mask field as " + Freq_Mask_ele.ParamValue.ToString() + ", expected : " + Freq_Mask.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Frequency Mask field as " + Freq_Mask.ToString());
                    }
                }

                if (Vrect >= 0)
                {
                    var Vrect_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Specific_RectifiedVoltageRange);

                    // VRECT is compared through DecodedVal, unlike the other fields here, which
                    // use the raw ParamValue. The expected value must therefore be in decoded
                    // units.
                    if (Vrect_ele != null && Vrect_ele.DecodedVal == Vrect)
                    {
                        testobj.UpdateTestDesc("PTx set VRECT field as " + Vrect_ele.DecodedVal.ToString() + ", expected : " + Vrect.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set VRECT field as " + Vrect.ToString());
                    }
                }

                if (Alpha0_Rx >= 0)
                {
                    var Alpha0_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Status_MPP_Alpha0_Rx);

                    if (Alpha0_ele != null && Alpha0_ele.ParamValue == Alpha0_Rx)
                    {
                        testobj.UpdateTestDesc("PTx set Alpha0 Rx field as " + Alpha0_ele.ParamValue.ToString() + ", expected : " + Alpha0_Rx.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Alpha0 Rx field as " + Alpha0_Rx.ToString());
                    }
                }

                if (Alpha1_Rx >= 0)
                {
                    var Alpha1_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Status_MPP_Alpha1_Rx);

                    if (Alpha1_ele != null && Alpha1_ele.ParamValue == Alpha1_Rx)
                    {
                        testobj.UpdateTestDesc("PTx set Alpha1 Rx field as " + Alpha1_ele.ParamValue.ToString() + ", expected : " + Alpha1_Rx.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Alpha1 Rx field as " + Alpha1_Rx.ToString());
                    }
                }

                if (AlphaKth_Rx >= 0)
                {
                    var AlphaKth_ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XIP_Status_MPP_AlphaKth_Rx);

                    if (AlphaKth_ele != null && AlphaKth_ele.ParamValue == AlphaKth_Rx)
                    {
                        testobj.UpdateTestDesc("PTx set Alpha-Kth Rx field as " + AlphaKth_ele.ParamValue.ToString() + ", expected : " + AlphaKth_Rx.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Alpha-Kth Rx field as " + AlphaKth_Rx.ToString());
                    }
                }
            }
            return status_ind;
        }

        /// <summary>
        /// Looks for the first Identification message whose iMsgInd lies strictly between
        /// start_index and stop_index. Then it checks each field whose expected value is not
        /// negative, in the same way as the extended-identification check.
        /// </summary>
        public bool Verify_MPP_IdentificationPacket(QITestResult testobj, QIvalidationhelper QiPktData, int start_index, int stop_index, int majorVer = -1, int minorVer = -1, int PRMC = -1, int Ext = -1, int RandomIdentifier = -1, int Reserved = -1)
        {
            bool status_ind = false;
            // Both bounds are exclusive. With start_index 10 and stop_index 20, only messages with
            // indices 11 to 19 are considered.
            var ind = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd < stop_index && x.msgType == MsgType.Identification);

            if(ind!=null)
            {
                if (majorVer >= 0)
                {
                    var major_Version_ele = GetQIdecodedElement(ind.iMsgElements, MsgDecodedEnum.MajorRevisionNumber);
                    if (major_Version_ele != null && major_Version_ele.ParamValue == majorVer)
                    {
                        testobj.UpdateTestDesc("PTx set Major Version field as " + major_Version_ele.ParamValue.ToString() + ", expected : " + majorVer.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set major version as " + majorVer.ToString());
                    }
                }
                if (minorVer >= 0)
                {
                    var minor_Version_ele = GetQIdecodedElement(ind.iMsgElements, MsgDecodedEnum.MinorRevisionNumber);
                    if (minor_Version_ele != null && minor_Version_ele.ParamValue == minorVer)
                    {
                        testobj.UpdateTestDesc("PTx set Minor Version field as " + minor_Version_ele.ParamValue.ToString() + ", expected : " + minorVer.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Minor version as " + minorVer.ToString());
                    }
                }
                if (PRMC >= 0)
                {
                    var PRMC_ele = GetQIdecodedElement(ind.iMsgElements, MsgDecodedEnum.PRMC);
                    if (PRMC_ele != null && PRMC_ele.ParamValue == PRMC)
                    {
                        testobj.UpdateTestDesc("PTx set PRMC field as " + PRMC_ele.ParamValue.ToString() + ", expected : " + PRMC.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set PRMC field as " + PRMC.ToString());
                    }
                }

                if (Ext >= 0)
                {
                    var Ext_ele = GetQIdecodedElement(ind.iMsgElements, MsgDecodedEnum.Ext);

                    if (Ext_ele != null && Ext_ele.ParamValue == Ext)
                    {
                        testobj.UpdateTestDesc("PTx set Ext field as " + Ext_ele.ParamValue.ToString() + ", expected : " + Ext.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Ext field as" + Ext.ToString());
                    }
                }

                if (RandomIdentifier >= 0)
                {
                    var RandomIdentifier_ele = GetQIdecodedElement(ind.iMsgElements, MsgDecodedEnum.Random_Identifier);

                    if (RandomIdentifier_ele != null && RandomIdentifier_ele.ParamValue == RandomIdentifier)
                    {
                        testobj.UpdateTestDesc("PTx set Random Identifier field as" + RandomIdentifier_ele.ParamValue.ToString() + ", expected : " + RandomIdentifier.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Random Identifier field as" + RandomIdentifier.ToString());
                    }
                }

                if (Reserved >= 0)
                {
                   var Reserved_ele = GetQIdecodedElement(ind.iMsgElements, MsgDecodedEnum.Reserved);

                    if (Reserved_ele != null && Reserved_ele.ParamValue == Reserved)
                    {
                        testobj.UpdateTestDesc("PTx set Reserved field as" + Reserved_ele.ParamValue.ToString() + ", expected : " + Reserved.ToString());
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PTx failed to set Reserved field as " + Reserved.ToString());
                    }
                }
                // The return value reads testobj's overall TestResult after all the updates above,
                // not a local tally. It reflects whatever state testobj holds at this point.
                if (testobj.TestResult == TestResult.PASS)
                    status_ind = true;
            }
            else
            {
                // With no packet to inspect, the result is marked Undefined rather than FAIL, and
                // false is returned.
                testobj.UpdateTestResult(TestResult.Undefined);
                testobj.UpdateTestDesc("Identification packet was not found");
            }

            return status_ind;
        }

        public int GetBSUT_PTC_index(List<QIPhaseControl> qIphases, double drectifedVoltage = 0.0, bool isEPP = false)
        {
            int detectedInd = -1;
            // Expected phase order. matchingCount indexes into this list, so it must stay below
            // its count of four whenever the comparison below runs.
            List<Phase_Type> phaseVerifyFormat = new List<Phase_Type>() { Phase_Type.Ping_Phase, Phase_Type.Modulation, Phase_Type.ApplicationLayerForwardCommunication, Phase_Type.PowerTransmission };
            int matchingCount = 0;
            // Walks the phases looking for an unbroken run of Ping, Modulation,
            // ApplicationLayerForwardCommunication and PowerTransmission, and returns the index of
            // the Ping that starts the run, or -1. A Ping out of sequence starts a new run at once;
            // any other phase out of sequence resets both the count and the index.
            for (int i = 0; i < qIphases?.Count; i++)
            {
                if (qIphases[i].PhaseType == Phase_Type.Ping_Phase)
                    detectedInd = i;
                // If this PowerTransmission phase has no messages, the inner loop never runs and
                // matchingCount stays at four, so the search stops at the check below and accepts
                // the run. If the list ends partway through a run, detectedInd still holds that
                // run's Ping index.
                if (qIphases[i].PhaseType == phaseVerifyFormat[matchingCount])
                {
                    matchingCount++;
                    if (qIphases[i].PhaseType == Phase_Type.PowerTransmission)
                    {
                        // matchingCount is cleared for every message. A PowerTransmission phase
                        // therefore completes the run only if one of its Configuration messages
                        // passes the voltage test; otherwise scanning carries on from the next
                        // phase.
                        for (int k = 0; k < qIphases[i].qIMsgs.Count; k++)
                        {
                            matchingCount = 0;
                            if (qIphases[i].qIMsgs[k].msgType == MsgType.Configuration)
                            {
                                QIMsgElement ele = GetQIdecodedElement(qIphases[i].qIMsgs[k].iMsgElements, MsgDecodedEnum.RectifiedVoltageCommandValue);
                                if (ele != null)
                                {
                                    // Only a command value that converts to -1, 0 or 1 goes on to
                                    // the voltage measurement; any other value leaves this message
                                    // rejected.
                                    int val = StaticHelpers.ConvertTwosComplementByteToInteger((byte)ele.ParamValue);
                                    if (val == 1 || val == 0 || val == -1)
                                    {
                                        // The measured average must fall within plus or minus 0.1
                                        // of drectifedVoltage. With drectifedVoltage 5.0, values
                                        // from 4.9 to 5.1 are accepted; with the default 0.0, the
                                        // window is -0.1 to 0.1.
                                        double V_val = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIphases[i].qIMsgs[k].dStopTime + 0.02, 0.001, "");
                                        if (V_val >= drectifedVoltage - 0.1 && V_val <= drectifedVoltage + 0.1)
                                        {
                                            matchingCount = phaseVerifyFormat.Count;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (matchingCount == phaseVerifyFormat.Count)
                        break;
                }
                else if (qIphases[i].PhaseType == Phase_Type.Ping_Phase)
                {
                    matchingCount = 1;
                }
                else
                {
                    matchingCount = 0;
                    detectedInd = -1;
                }
            }
            return detectedInd;
        }

        /// <summary>
        /// Pairs ContractedMinimumPower messages in list order and keeps the second message of each
        /// pair. If such messages sit at indices 0, 2, 5 and 7, the result holds the messages at 2
        /// and 7. With fewer than two, the list is empty.
        /// </summary>
        public List<QIMsg> Get2ndPing_DetectedMsgs(List<QIMsg> msgList)
        {
            List<QIMsg> sortedPings = new List<QIMsg>();
            for (int k = 0; k < msgList.Count; k++)
            {
                if (msgList[k].msgType == MsgType.ContractedMinimumPower)
                {
                    for (int l = k + 1; l < msgList.Count; l++)
                    {
                        if (msgList[l].msgType == MsgType.ContractedMinimumPower)
                        {
                            sortedPings.Add(msgList[l]);
                            // Jumping k to the paired message, and then letting the outer loop
                            // step past it, stops that message from also starting a new pair.
                            k = l;
                            break;
                        }
                    }
                }
            }
            return sortedPings;
        }

        /// <summary>
        /// Adds the description only when it is not empty. The index and timing mapping needs a
        /// message, so a null msg records just the text.
        /// </summary>
        public void UpdateTestResultswithMapping(QITestResult testRes, QIMsg msg, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc);
            if (msg != null)
            {
                ModuleHelperTPT.Map_TestResult_Index_Timing(testRes, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
            }
        }

        /// <summary>
        /// Does the same as the QIMsg overload, for assertion messages.
        /// </summary>
        public void UpdateTestResultswithMapping(QITestResult testRes, AssersionMsg msg, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc);
            if (msg != null)
            {
                ModuleHelperTPT.Map_TestResult_Index_Timing(testRes, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
            }
        }

        /// <summary>
        /// Here the index and times are given directly, so the mapping always runs, even when there
        /// is no description.
        /// </summary>
        public void UpdateTestResultswithMapping(QITestResult testRes, int index, double dstartTime, double dstopTime, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc);

            ModuleHelperTPT.Map_TestResult_Index_Timing(testRes, index, dstartTime, dstopTime);

        }

        /// <summary>
        /// An ExpectedValue of -1 returns the first message of the requested type and ignores
        /// msgDecodedEnum. Any other value also requires that message's decoded element to have
        /// exactly that DecodedVal. Returns null when nothing matches.
        /// </summary>
        public QIMsg GetExpectedQIMessage(List<QIMsg> qIMsgs, MsgType msgType, MsgDecodedEnum msgDecodedEnum, double ExpectedValue = -1)
        {
            QIMsg selMsg = null;
            foreach (QIMsg msg in qIMsgs)
            {
                if (msg.msgType == msgType)
                {
                    if (ExpectedValue == -1)
                    {
                        selMsg = msg;
                        break;
                    }
                    else
                    {
                        var reEle = GetQIdecodedElement(msg.iMsgElements, msgDecodedEnum);
                        // This is an exact double comparison, so an expected value such as 5.0
                        // matches only a DecodedVal that is exactly 5.0.
                        if (reEle != null && reEle.DecodedVal == ExpectedValue)
                        {
                            selMsg = msg;
                            break;
                        }
                    }
                }
            }
            return selMsg;
        }
        /// <summary>
        /// Checks every non-tester PTx packet in the current test window for a Reserved element
        /// with a non-zero value. One failure line is recorded per offending packet. The sub-result
        /// is added to testObj only when at least one packet fails, so a clean window adds nothing.
        /// </summary>
        public void Verify_ASK_reservedValue(QITestResult testObj, QIvalidationhelper qiPkData, bool isRepeatTCCheck = false)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Entered " + MethodBase.GetCurrentMethod().Name);
                // A new sub-result collects the failures separately, before it is attached to
                // testObj.
                QITestResult testRes = new QITestResult("2.2.5 Verify power receiver reserved bits not set to 1", 0);
                List<QIMsg> qIMsgs = qiPkData.qIMsgs;
                int StInd = 0;
                if (qiPkData.tcParams.TestStartAssertion != null)
                    StInd = qiPkData.tcParams.TestStartAssertion.iMsgInd;
                // By default the window runs to the end of the capture; the two mode branches
                // below narrow it when a bound is known.
                int SpInd = qiPkData.allmgs.Count;
                // For a normal run, the window ends at the next test start or test stop marker.
                if (!isRepeatTCCheck)
                {
                    if (qiPkData.tcParams.NextTestStartOrTestStop != null)
                        SpInd = qiPkData.tcParams.NextTestStartOrTestStop.iMsgInd;
                }
                // For a repeated test case, the recorded TestStopInd bounds the window instead,
                // when it is set.
                if (isRepeatTCCheck)
                {
                    if (qiPkData.tcParams.TestStopInd != -1)
                        SpInd = qiPkData.tcParams.TestStopInd;
                }
                // Both ends are inclusive, unlike the strict bounds in
                // Verify_MPP_IdentificationPacket.
                var foundPkts = qIMsgs.FindAll(x => x.iMsgInd >= StInd && x.iMsgInd <= SpInd
                                            && x.IsTesterMsg == false && x.msgCategory == MsgCategory.PTxMsg);
                if (foundPkts.Count > 0)
                {
                    bool isAnyBadPkt = false;
                    for (int i = 0; i < foundPkts.Count; i++)
                    {
                        QIMsg msg = foundPkts[i];
                        var msgeles = msg.iMsgElements.FindAll(x => x.msgDecoded == MsgDecodedEnum.Reserved);
                        for (int j = 0; j < msgeles.Count; j++)
                        {
                            QIMsgElement ele = msgeles[j];
                            if (ele.ParamValue > 0)
                            {
                                isAnyBadPkt = true;
                                testRes.UpdateTestResult(TestResult.FAIL);
                                UpdateTestResultswithMapping(testRes, msg, msg.msgType.GetPacketShortForm() + ": Reserve bit was set to 1 at " + msg.dStartTime.FormatTime(Units.MILLI));
                                // This break leaves only the element loop. Checking goes on with
                                // the next packet, so every bad packet gets its own entry.
                                break;
                            }
                        }
                    }
                    if (isAnyBadPkt)
                        testObj.AddTest(testRes, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// StInd -1 means the start of the list. SpInd -1, or any value past the end, means the
        /// last item. With isLast false, the first match in the scan direction is returned; with
        /// isLast true, scanning continues and the final match wins. So a backward scan with isLast
        /// returns the earliest match in the range. Any exception is logged and gives the match
        /// found so far, or null.
        /// </summary>
        public AssersionMsg GetExpectedAssertionMsg(List<iMsg> msgLsit, MsgType msgType, int StInd = -1, int SpInd = -1, bool isLast = false, bool traverse_forward = true)
        {
            AssersionMsg selMsg = null;
            try
            {
                if (StInd == -1)
                    StInd = 0;

                if (SpInd == -1 || !(SpInd < msgLsit.Count))
                    SpInd = msgLsit.Count - 1;
                if (traverse_forward)
                {
                    // Going forward with isLast false gives the earliest assertion of the
                    // requested type in [StInd, SpInd].
                    for (int i = StInd; i <= SpInd; i++)
                    {
                        if (msgLsit[i].msgCategory == MsgCategory.Assertion && msgLsit[i].msgType == msgType)
                        {
                            selMsg = (AssersionMsg)msgLsit[i];
                            if (!isLast)
                                break;
                        }
                    }
                }
                else
                {
                    // Going backward with isLast false gives the latest assertion in the range.
                    for (int i = SpInd; i >= StInd; i--)
                    {
                        if (msgLsit[i].msgCategory == MsgCategory.Assertion && msgLsit[i].msgType == msgType)
                        {
                            selMsg = (AssersionMsg)msgLsit[i];
                            if (!isLast)
                                break;
                        }
                    }
                }
            }
            catch (Exception ext)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetQIdecodedElement()" + ext);
            }
            return selMsg;
        }

        /// <summary>
        /// Scans forward like GetExpectedAssertionMsg, but also requires the assertion's operating
        /// frequency to equal op. The same defaulting rules apply to StInd and SpInd, and isLast
        /// works the same way.
        /// </summary>
        public AssersionMsg GetOpFreqAssertionMsg(List<iMsg> msgLsit, MsgType msgType, OperatingFrequency op, int StInd = -1, int SpInd = -1, bool isLast = false)
        {
            AssersionMsg selMsg = null;
            try
            {
                if (StInd == -1)
                    StInd = 0;

                if (SpInd == -1 || !(SpInd < msgLsit.Count))
                    SpInd = msgLsit.Count - 1;
                for (int i = StInd; i <= SpInd; i++)
                {
                    if (msgLsit[i].msgCategory == MsgCategory.Assertion && msgLsit[i].msgType == msgType && msgLsit[i].operatingFreq == op)
                    {
                        selMsg = (AssersionMsg)msgLsit[i];
                        if (!isLast)
                            break;
                    }
                }
            }
            catch (Exception ext)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetQIdecodedElement()" + ext);
            }
            return selMsg;
        }

        /// <summary>
        /// Finds the first assertion of the requested type in the range. If that assertion began
        /// while the nearest earlier PRU or PTx packet was still running, the packet is returned
        /// instead, so a start marker that overlaps a packet moves back to that packet. Returns
        /// null when no assertion is found.
        /// </summary>
        public iMsg HandleAssertionStartIndex(List<iMsg> msgLsit, MsgType AssersionmsgType, int StInd, int SpInd, bool isLast = false)
        {
            iMsg selMsg = null;
            try
            {
                AssersionMsg expectedAsserion = GetExpectedAssertionMsg(msgLsit, AssersionmsgType, StInd, SpInd);
                if (expectedAsserion != null)
                {
                    // This searches the whole list, not just [StInd, SpInd], for the last PRU or
                    // PTx message with a lower iMsgInd than the assertion.
                    var beforQIMsg = msgLsit.FindLast(x => x.iMsgInd < expectedAsserion.iMsgInd && (x.msgCategory == MsgCategory.PRUMsg || x.msgCategory == MsgCategory.PTxMsg));
                    if (beforQIMsg != null)
                    {
                        // Example: an assertion starting at 1.500 s after a packet that ended at
                        // 1.480 s is returned itself; if the packet ended at 1.520 s, the packet
                        // is returned.
                        if (expectedAsserion.dStartTime > beforQIMsg.dStopTime)
                        {
                            selMsg = expectedAsserion;
                        }
                        else
                        {
                            selMsg = beforQIMsg;
                        }
                    }
                    else
                    {
                        selMsg = expectedAsserion;
                    }
                }
            }
            catch (Exception ext)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetQIdecodedElement()" + ext);
            }
            return selMsg;
        }
        /// <summary>
        /// Finds a message by type within [StInd, SpInd], with the same defaulting rules as
        /// GetExpectedAssertionMsg. Passing MsgCategory.None accepts any category; any other value
        /// also requires that category.
        /// </summary>
        public QIMsg GetExpectedQIMessage(List<iMsg> qIMsgs, MsgType msgType, int StInd = -1, int SpInd = -1, bool isLast = false, MsgCategory msgCategory = MsgCategory.None)
        {
            QIMsg selMsg = null;
            try
            {
                if (StInd == -1)
                    StInd = 0;
                if (SpInd == -1 || !(SpInd < qIMsgs.Count))
                    SpInd = qIMsgs.Count - 1;
                for (int i = StInd; i <= SpInd; i++)
                {
                    MsgCategory mCategory = msgCategory;
                    // When no category is given, each item is compared with its own category,
                    // which always matches, so only the type decides.
                    if (msgCategory == MsgCategory.None)
                        mCategory = qIMsgs[i].msgCategory;
                    if (qIMsgs[i].msgCategory == mCategory && qIMsgs[i].msgType == msgType)
                    {
                        // The match is cast to QIMsg. If the matching item is of another type, the
                        // cast throws; the catch logs it and the method returns the last match
                        // made before that item, or null.
                        selMsg = (QIMsg)qIMsgs[i];
                        if (!isLast)
                            break;
                    }
                }
            }
            catch (Exception ext)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetQIdecodedElement()" + ext);
            }
            return selMsg;
        }

    }
}
