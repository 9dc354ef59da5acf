/*
 * Checks decoded Qi packet fields against expected values and takes averaged rectified
 * measurements for a test-result model. Each Verify method looks up decoded elements in a message,
 * compares them with caller-supplied expectations, writes PASS or FAIL plus a description into a
 * QITestResult, and then ties that result to the packet's index and timing through
 * ModuleHelperTPR.Map_TestResult_Index_Timing. The measurement methods ask
 * FWAppObj.FWHost.RTDataManager for averages over time windows placed relative to message times,
 * reading source 2 as Vrect and source 3 as Irect and multiplying them for Prect. Expected values
 * default to -1, which means the field is skipped. The small Update helpers are the shared route
 * the checks use to record outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;


namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {


        #region Constructor
        /// <summary>
        /// Sets nothing up, so a fresh instance can be used directly for any of the helpers below.
        /// </summary>
        public MPP_Helper()
        {
        }
        #endregion
        #region VerificationMethods
        /// <summary>
        /// Linear scan that returns the first element whose msgDecoded equals the requested kind,
        /// or null when none matches or the list is empty. Later elements of the same kind are
        /// never reached, which is why the reserved bytes below are looked up with Find and a byte
        /// index instead.
        /// </summary>
        public QIMsgElement GetQIdecodedElement(List<QIMsgElement> qIMsgElements, MsgDecodedEnum msgDecodedEnum)
        {
            QIMsgElement qIMsgElement = null;

            for (int i = 0; i < qIMsgElements.Count; i++)
            {
                if (qIMsgElements[i].msgDecoded == msgDecodedEnum)
                {
                    qIMsgElement = qIMsgElements[i];
                    break;
                }
            }

            return qIMsgElement;
        }

        /// <summary>
        /// Verification of the Extended Identification Packet (EIDP).
        /// Assumption: The respective tags have been already displayed prior to the function.
        /// </summary>
        /// <param name="qIMsg">The inputted EIDP.</param>
        /// <returns>Returns -1 (invalid XID selector).</returns>
        public int Verify_MPP_ExtendedIdentificationPacket(QITestResult testobj, QIMsg qIMsg, int XIDSelector = -1, int Restricted = -1, int Chime = -1, int MsgRsvd_B1 = -1
            , int FamilyCollection = -1, int Freq_Mask = -1, int Vrect = -1, int Alpha0_Rx = -1, int Alpha1_Rx = -1, int AlphaKth_Rx = -1, int MsgRsvd_B2 = -1, int MsgRsvd_B7 = -1)
        {
            // Each expected-value argument left at its -1 default, or any other negative value,
            // skips that field, so a caller checks only the fields it names. Each checked field
            // adds its own PASS or FAIL and description to testobj, in the order written here. A
            // missing element counts as FAIL just like a mismatch. Nothing at all is recorded when
            // qIMsg is null.
            int xidSelector = -1;//Invalid XIDSelector

            if (qIMsg != null)
            {
                // For XID Selector field
                if (XIDSelector >= 0)
                {
                    // Compared on ParamValue. On a match the description shows the found value
                    // beside the expected one; the FAIL text gives only the expected value.
                    QIMsgElement qiMsgElementXID = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.XID);

                    if (qiMsgElementXID != null && qiMsgElementXID.ParamValue == XIDSelector)
                    {
                        testobj.UpdateTestDesc("XID Selector field value: " + qiMsgElementXID.ParamValue + ", expected : " + XIDSelector, -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected XID Selector field value: " + (XIDSelector) + " is not found", -1);
                    }
                }

                // For Restricted field
                if (Restricted >= 0)
                {
                    QIMsgElement qiMsgElementRestricted = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Restricted);

                    if (qiMsgElementRestricted != null && qiMsgElementRestricted.ParamValue == Restricted)
                    {
                        testobj.UpdateTestDesc("Restricted field value: " + qiMsgElementRestricted.ParamValue + ", expected : " + (Restricted), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected Restricted field value: " + (Restricted) + " is not found", -1);
                    }
                }


                // For Chime field
                if (Chime >= 0)
                {
                    QIMsgElement qiMsgElementChime = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.MPP_Chime);

                    if (qiMsgElementChime != null && qiMsgElementChime.ParamValue == Chime)
                    {
                        testobj.UpdateTestDesc("Chime field value: " + qiMsgElementChime.ParamValue + ", expected : " + (Chime), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected Chime field value: " + (Chime) + " is not found", -1);
                    }
                }

                // For MsgRsvd_B1 field
                if (MsgRsvd_B1 >= 0)
                {
                    // Several elements share IEDPReserved_Byte, one per byte position, so the
                    // lookup also matches ByteIndex; GetQIdecodedElement would stop at the first
                    // reserved byte whatever its position.
                    QIMsgElement qiMsgElementRsvd = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.IEDPReserved_Byte && x.ByteIndex == ByteInd.B1);

                    if (qiMsgElementRsvd != null && qiMsgElementRsvd.ParamValue == MsgRsvd_B1)
                    {
                        testobj.UpdateTestDesc("Mfg Rsvd field value in byte1: " + qiMsgElementRsvd.ParamValue + ", expected : " + (MsgRsvd_B1), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Mfg Rsvd Reserved field value in byte1 " + (MsgRsvd_B1) + " is not found", -1);
                    }
                }

                // For Family Collection field
                if (FamilyCollection >= 0)
                {
                    QIMsgElement qiMsgElementFamilyCollection = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.IEDP_FamilyCollection);

                    if (qiMsgElementFamilyCollection != null && qiMsgElementFamilyCollection.ParamValue == FamilyCollection)
                    {
                        testobj.UpdateTestDesc("Family Collection field value: " + qiMsgElementFamilyCollection.ParamValue + ", expected : " + (FamilyCollection), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected Family Collection field value " + (FamilyCollection) + " is not found", -1);
                    }
                }

                // For Freq_Mask field
                if (Freq_Mask >= 0)
                {
                    QIMsgElement qiMsgElementFreqMask = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.MPP_Freq_Mask);

                    if (qiMsgElementFreqMask != null && qiMsgElementFreqMask.ParamValue == Freq_Mask)
                    {
                        testobj.UpdateTestDesc("Frequency Mask field value: " + qiMsgElementFreqMask.ParamValue + ", expected : " + (Freq_Mask), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected Frequency Mask value " + (Freq_Mask) + " is not found", -1);
                    }
                }

                //// For VRECT field
                if (Vrect >= 0)
                {
                    // VRECT is matched on DecodedVal while the other fields here use ParamValue,
                    // so the expected value must be given in decoded form and must be exactly
                    // equal.
                    QIMsgElement qiMsgElementVrect = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Rectified_Voltage);

                    if (qiMsgElementVrect != null && qiMsgElementVrect.DecodedVal == Vrect)
                    {
                        testobj.UpdateTestDesc("VRECT field value: " + qiMsgElementVrect.DecodedVal + ", expected : " + (Vrect), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected VRECT field value " + (Vrect) + " is not found", -1);
                    }
                }

                //// For Alpha0_Rx field
                if (Alpha0_Rx >= 0)
                {
                    QIMsgElement qiMsgElementAlpha0_Rx = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.IEDP_Alpha0_Rx);

                    if (qiMsgElementAlpha0_Rx != null && qiMsgElementAlpha0_Rx.ParamValue == Alpha0_Rx)
                    {
                        testobj.UpdateTestDesc("Alpha0 Rx field value: " + qiMsgElementAlpha0_Rx.ParamValue + ", expected : " + (Alpha0_Rx), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected Alpha0 Rx field value" + (Alpha0_Rx) + " is not found", -1);
                    }
                }

                //// For Alpha1_Rx field
                if (Alpha1_Rx >= 0)
                {
                    QIMsgElement qiMsgElementAlpha1_Rx = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.IEDP_Alpha1_Rx);

                    if (qiMsgElementAlpha1_Rx != null && qiMsgElementAlpha1_Rx.ParamValue == Alpha1_Rx)
                    {
                        testobj.UpdateTestDesc("Alpha1 Rx field value: " + qiMsgElementAlpha1_Rx.ParamValue + ", expected : " + (Alpha1_Rx), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected Alpha1 Rx field value" + (Alpha1_Rx) + " is not found", -1);
                    }
                }

                //// For Alpha-Kth Rx field
                if (AlphaKth_Rx >= 0)
                {
                    QIMsgElement qiMsgElementAlphaKth_Rx = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.IEDP_AlphaKth_Rx);

                    if (qiMsgElementAlphaKth_Rx != null && qiMsgElementAlphaKth_Rx.ParamValue == AlphaKth_Rx)
                    {
                        testobj.UpdateTestDesc("Alpha-Kth Rx field value: " + qiMsgElementAlphaKth_Rx.ParamValue + ", expected : " + (AlphaKth_Rx), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected Alpha-Kth Rx field value " + (AlphaKth_Rx) + " is not found", -1);
                    }
                }


                // For MsgRsvd_B2 field
                if (MsgRsvd_B2 >= 0)
                {
                    // Same byte-indexed lookup as for byte 1, here for byte 2.
                    QIMsgElement qiMsgElementRsvd = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.IEDPReserved_Byte && x.ByteIndex == ByteInd.B2);

                    if (qiMsgElementRsvd != null && qiMsgElementRsvd.ParamValue == MsgRsvd_B2)
                    {
                        testobj.UpdateTestDesc("Mfg Rsvd field value in byte2: " + qiMsgElementRsvd.ParamValue + ", expected : " + (MsgRsvd_B2), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Mfg Rsvd field value in byte2: " + (MsgRsvd_B2) + " is not found", -1);
                    }
                }


                // For MsgRsvd_B7 field
                if (MsgRsvd_B7 >= 0)
                {
                    // Same byte-indexed lookup, here for byte 7.
                    QIMsgElement qiMsgElementRsvd = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.IEDPReserved_Byte && x.ByteIndex == ByteInd.B7);

                    if (qiMsgElementRsvd != null && qiMsgElementRsvd.ParamValue == MsgRsvd_B7)
                    {
                        testobj.UpdateTestDesc("Mfg Rsvd field value in byte7: " + qiMsgElementRsvd.ParamValue + ", expected : " + (MsgRsvd_B7), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Mfg Rsvd field value in byte7: " + (MsgRsvd_B7) + " is not found", -1);
                    }
                }





                // Called with an empty description, so no extra text is written; only the packet's
                // global index and start and stop times are attached to testobj after all field
                // checks.
                UpdateTestResultswithMapping(testobj, qIMsg, "");
            }

            return xidSelector;
        }

        /// <summary>
        /// Description: Identification Packet
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="qIMsg"></param>
        /// <param name="majorVer"></param>
        /// <param name="minorVer"></param>
        /// <param name="PRMC"></param>
        /// <param name="Ext"></param>
        /// <param name="RandomIdentifier"></param>
        /// <param name="Reserved"></param>
        /// <returns></returns>
        public int Verify_MPP_IdentificationPacket(QITestResult testobj, QIMsg qIMsg, int majorVer = -1, int minorVer = -1, int PRMC = -1, int Ext = -1, int RandomIdentifier = -1, int Reserved = -1)
        {
            // Same pattern as the extended packet check: a negative expectation skips a field, a
            // missing element is a FAIL, and a null qIMsg records nothing. Fields are looked up
            // with GetQIdecodedElement, so if a message holds two elements of one kind only the
            // first is compared. Example: majorVer = 2 with a decoded MajorVer ParamValue of 2
            // gives PASS, and with the other arguments left at -1 that is the only outcome added.
            int xidSelector = -1;//Invalid XIDSelector

            if (qIMsg != null)
            {
                //For MajorVersion
                if (majorVer >= 0)
                {
                    QIMsgElement qiMsgElementMajorVer = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.MajorVer);

                    if (qiMsgElementMajorVer != null && qiMsgElementMajorVer.ParamValue == majorVer)
                    {
                        testobj.UpdateTestDesc("Major Version field value: " + qiMsgElementMajorVer.ParamValue + ", expected : " + (majorVer), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Major Version field value: " + (majorVer) + " is not found", -1);
                    }
                }

                //For MinorVersion
                if (minorVer >= 0)
                {
                    QIMsgElement qiMsgElementMinorVer = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.MinorVer);

                    if (qiMsgElementMinorVer != null && qiMsgElementMinorVer.ParamValue == minorVer)
                    {
                        testobj.UpdateTestDesc("Minor Version field value: " + qiMsgElementMinorVer.ParamValue + ", expected : " + (minorVer), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Minor Version field value: " + (minorVer) + " is not found", -1);
                    }
                }

                //For PRMC
                if (PRMC >= 0)
                {
                    QIMsgElement qiMsgElementPRMC = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.PRMC);

                    if (qiMsgElementPRMC != null && qiMsgElementPRMC.ParamValue == PRMC)
                    {
                        testobj.UpdateTestDesc("PRMC field value: " + qiMsgElementPRMC.ParamValue + ", expected : " + (PRMC), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("PRMC field value: " + (PRMC) + " is not found", -1);
                    }
                }


                //For Ext
                if (Ext >= 0)
                {
                    QIMsgElement qiMsgElementExt = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Ext);

                    if (qiMsgElementExt != null && qiMsgElementExt.ParamValue == Ext)
                    {
                        testobj.UpdateTestDesc("Ext field value: " + qiMsgElementExt.ParamValue + ", expected : " + (Ext), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Ext field in Identification message, Expected Ext field value" + (Ext) + " is not found", -1);
                    }
                }

                //For RandomIdentifier
                if (RandomIdentifier >= 0)
                {
                    QIMsgElement qiMsgElementRandomIdentifier = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Random_Identifier);

                    if (qiMsgElementRandomIdentifier != null && qiMsgElementRandomIdentifier.ParamValue == RandomIdentifier)
                    {
                        testobj.UpdateTestDesc("Random Identifier field value: " + qiMsgElementRandomIdentifier.ParamValue + ", expected : " + (RandomIdentifier), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Random Identifier field in Identification message, Expected Random Identifier field value " + (RandomIdentifier) + " is not found", -1);
                    }
                }

                //For Reserved
                if (Reserved >= 0)
                {
                    QIMsgElement qiMsgElementReserved = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved);

                    if (qiMsgElementReserved != null && qiMsgElementReserved.ParamValue == Reserved)
                    {
                        testobj.UpdateTestDesc("Reserved field value: " + qiMsgElementReserved.ParamValue + ", expected : " + (Reserved), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Expected Reserved field value " + (Reserved) + " is not found", -1);
                    }
                }

                // Ties the recorded outcomes to the packet's timing without adding description
                // text.
                UpdateTestResultswithMapping(testobj, qIMsg, "");
            }
            return xidSelector;

        }

        /// <summary>
        /// Verify Stream bit mask of data stram for TPX and PTx
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="qIMsg"></param>
        /// <param name="streamBitMask"></param>
        public void Verify_EDS(QITestResult testobj, QIMsg qIMsg, int streamBitMask = -1)
        {
            //For streamBitMask
            QIMsgElement qiMsgElementstreamBitMask = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.StreamBitMask);

            // Unlike the other checks, only exactly -1 skips here, and a missing StreamBitMask
            // element records nothing rather than FAIL. qIMsg is dereferenced before this test, so
            // it must not be null.
            if (streamBitMask != -1 && qiMsgElementstreamBitMask != null)
            {
                if (qiMsgElementstreamBitMask.ParamValue == streamBitMask)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                // The description reports the found value and the element's ElementDes whether the
                // comparison passed or failed, and is written together with the timing mapping.
                UpdateTestResultswithMapping(testobj, qIMsg, "Stream Number was set to " + qiMsgElementstreamBitMask.ParamValue + ": " + qiMsgElementstreamBitMask.ElementDes);

            }
        }

        /// <summary>
        /// Identify the index of the Binary Power Signalling Phase whose rectified volatge exceeds the VCORE threshold
        /// </summary>
        /// <param name="qIphases">List of QiPhases</param>
        /// <param name="drectifedVoltage">rectifedVoltage</param>
        /// <returns></returns>
        public int GetBSUT_PTC_index(List<QIPhaseControl> qIphases, double drectifedVoltage = 0.0, bool isEPP = false)
        {
            // Walks the phases looking for the run Initial_Digital_Ping,
            // Identification_And_Configuration_Phase, BSUT_FirstCEP, PLAP_RPP in that order, and
            // returns the list index of the Initial_Digital_Ping opening the first run whose
            // PLAP_RPP completes it. k is the position reached in the expected run and index the
            // candidate start. Example: [Ping, IdConfig, FirstCEP, PLAP_RPP] with a qualifying
            // packet returns 0; [Other, Ping, IdConfig, FirstCEP, PLAP_RPP] returns 1. If the loop
            // ends without completing a run, the candidate still held is returned: [Ping,
            // IdConfig] gives 0, [Ping, Other] gives -1. A null or empty list gives -1.
            int index = -1;
            List<Phase_Type> phasetype = new List<Phase_Type>();
            phasetype.Add(Phase_Type.Initial_Digital_Ping);
            phasetype.Add(Phase_Type.Identification_And_Configuration_Phase);
            phasetype.Add(Phase_Type.BSUT_FirstCEP);
            phasetype.Add(Phase_Type.PLAP_RPP);


            int k = 0;
            for (int i = 0; i < qIphases?.Count; i++)
            {
                // Every Initial_Digital_Ping becomes the new candidate, whether it starts a run or
                // interrupts one.
                if (qIphases[i].PhaseType == (Phase_Type.Initial_Digital_Ping))
                    index = i;

                if (qIphases[i].PhaseType == phasetype[k])
                {
                    k++;

                    // Reaching PLAP_RPP means the first three phases matched and k is now 4; if
                    // this phase has no messages k stays 4 and the run completes without any
                    // voltage check.
                    if (qIphases[i].PhaseType == Phase_Type.PLAP_RPP)
                    {
                        for (int j = 0; j < qIphases[i].qIMsgs.Count; j++)
                        {
                            // k is reset on every message, so unless a packet below qualifies the
                            // run is dropped after this phase and matching starts over, while
                            // index keeps the last Ping until another phase clears or replaces it.
                            k = 0;

                            if (qIphases[i].qIMsgs[j].msgType == MsgType.Control_Error)
                            {
                                QIMsgElement qiMsgElement = GetQIdecodedElement(qIphases[i].qIMsgs[j].iMsgElements, MsgDecodedEnum.PowerControlError);
                                if (qiMsgElement != null)
                                {
                                    // The byte is converted by
                                    // StaticHelpers.ConvertTwosComplementByteToInteger; only
                                    // results of -1, 0 or 1 go on to the voltage check.
                                    int pce = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qiMsgElement.ParamValue);

                                    if (pce == 1 || pce == 0 || pce == -1)
                                    {

                                        // Averages source 2 over 1 ms starting 20 ms after the
                                        // packet's stop time. Example: dStopTime 1.250 gives a
                                        // window from 1.270 to 1.271 s.
                                        double avgVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIphases[i].qIMsgs[j].dStopTime + 0.020, 0.001, "");

                                        // Tolerance is ±0.1 around drectifedVoltage: with 12.0
                                        // requested, averages from 11.9 to 12.1 qualify. Setting k
                                        // to phasetype.Count ends the message loop and, through
                                        // the check below, the phase loop.
                                        if (avgVrect >= drectifedVoltage - 0.1 && avgVrect <= drectifedVoltage + 0.1)
                                        {
                                            k = phasetype.Count;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }


                    // k equals phasetype.Count only after PLAP_RPP, either through a qualifying
                    // packet or an empty phase; without this break the next phase would read
                    // phasetype[4], past the end of the four-entry list.
                    if (k == phasetype.Count)
                        break;
                }
                else if (qIphases[i].PhaseType == Phase_Type.Initial_Digital_Ping)
                {
                    // An Initial Digital Ping out of order starts a new run at once.
                    k = 1;
                }
                else
                {
                    // Any other phase out of order drops the partial run and its candidate index.
                    k = 0;
                    index = -1;
                }
            }

            return index;
        }

        /// <summary>
        /// Get the 2 possibile usecase 2 pkt where ping frequency is detected
        /// </summary>
        /// <param name="msgList"></param>
        /// <returns></returns>
        public List<QIMsg> Get2ndPing_DetectedMsgs(List<QIMsg> msgList)
        {
            // Collects the second packet of each non-overlapping pair of MPP_LowPow_SRMC_MP
            // messages; other message types between the two are passed over. Setting i to j makes
            // the outer loop resume after the packet just taken, so it cannot open the next pair.
            // Example: types [X, S, Y, S, S, S] give the messages at positions 3 and 5. An
            // unpaired trailing S adds nothing, and an empty list returns an empty list.
            List<QIMsg> usecase2pkt = new List<QIMsg>();
            for (int i = 0; i < msgList.Count; i++)
            {
                if (msgList[i].msgType == MsgType.MPP_LowPow_SRMC_MP)
                {
                    for (int j = i + 1; j < msgList.Count; j++)
                    {
                        if (msgList[j].msgType == MsgType.MPP_LowPow_SRMC_MP)
                        {
                            usecase2pkt.Add(msgList[j]);
                            i = j;
                            break;
                        }
                    }
                }
            }
            return usecase2pkt;
        }

        /// <summary>
        /// Maps a small set of expected voltages, matched by exact equality, to fixed lower and
        /// upper limits; any other value gives min = max = expectedValue. Example: 14 gives 13.835
        /// to 14.164, while 13.99 gives 13.99 to 13.99.
        /// </summary>
        public void getMinAndMaxVoltageLimit(double expectedValue, out double min, out double max)
        {
            {
                min = expectedValue; max = expectedValue;
                if (expectedValue == 12) { min = 11.859; max = 12.14; }
                else if (expectedValue == 14) { min = 13.835; max = 14.164; }
                else if (expectedValue == 14.25) { min = 14.083; max = 14.416; }
                else if (expectedValue == 14.75) { min = 14.577; max = 14.922; }
                else if (expectedValue == 15) { min = 14.824; max = 15.175; }
                else if (expectedValue == 15.25) { min = 15.071; max = 15.428; }
            }
        }

        /// <summary>
        /// Chooses a window offset and length from the gap between two timestamps in seconds: a gap
        /// of 3 ms or more gives startTime 0.003 and duration 0.002, a shorter one 0.002 and 0.001.
        /// startTime here is a fixed offset, not an absolute time. Example: packets at 1.000 and
        /// 1.004 s differ by 4 ms, so 0.003 and 0.002 come back. A negative gap takes the shorter
        /// branch.
        /// </summary>
        public void measureTimeBetweenPacketsDuration(double firstPacket, double secondPacket, out double startTime, out double duration)
        {
            double timeDifference = secondPacket - firstPacket;

            if ((timeDifference * 1000) >= 3)
            { 
                duration = 0.002;
                startTime = 0.003; 
            }
            else
            {
                duration = 0.001;
                startTime = 0.002; 
            }
        }


        /// <summary>
        /// Averages source 2 over 3 ms beginning 8 ms before each message's start, then returns the
        /// lowest and highest averages with a message that produced each. mssgs must not be empty,
        /// since Min and Max throw on an empty sequence, and must not hold the same message twice,
        /// since Dictionary.Add throws on a duplicate key. When two messages share an extreme
        /// value, the first one enumerated from the dictionary is returned.
        /// </summary>
        public void measureMinAndMaxVoltageLimit(List<QIMsg> mssgs, out double minVolatge, out double maxVoltage, out QIMsg msgForMin, out QIMsg msgForMax)
        {
            double Maxvalue = 0;
            Dictionary<QIMsg, double> temp = new Dictionary<QIMsg, double>();

            foreach (QIMsg data in mssgs)
            {
                double vRect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, data.dStartTime - 0.008, 0.003, "");
                temp.Add(data, vRect);

            }
            minVolatge = temp.Values.Min();
            double Minvalue = minVolatge;
            // Minvalue copies the out value because a lambda cannot capture an out parameter.
            msgForMin = temp.Where(x => x.Value == Minvalue).FirstOrDefault().Key;

            maxVoltage = temp.Values.Max();
            Maxvalue = maxVoltage;
            // Maxvalue serves the same purpose for the maximum.
            msgForMax = temp.Where(x => x.Value == Maxvalue).FirstOrDefault().Key;
        }

        /// <summary>
        /// To measure the Avg of RectifiedVoltage,Rectified Current,Rectified POwer during XCE message
        /// </summary>
        /// <param name="dstarttime"></param>
        /// <param name="Vrect"></param>
        /// <param name="Irect"></param>
        /// <param name="Prect"></param>
        /// /// <param name="startTime"></param>
        /// <param name="MeasuringDuration"></param>
        /// <param name="desc"></param>
        public void GetStableRectifiedValues_during_XCE(double dstarttime, out double Vrect, out double Irect, out double Prect, out double startTime, out double MeasuringDuration, string desc = "")
        {
            // Fixed window from 8 ms before dstarttime, 3 ms long, also handed back through
            // startTime and MeasuringDuration. Example: dstarttime 2.500 averages 2.492 to 2.495
            // s. Prect is the product of the two averages, not an average of instantaneous power.
            Vrect = 0.0;
            Irect = 0.0;
            Prect = 0.0;
            startTime = dstarttime - 0.008;
            MeasuringDuration = 0.003;
            Vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, startTime, MeasuringDuration, desc);

            Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, startTime, MeasuringDuration, desc);

            Prect = (Vrect * Irect);
            
        }
        /// <summary>
        /// startTime is an offset back from dstarttime, not an absolute time: the window opens at
        /// dstarttime - startTime and lasts MeasuringDuration. Example: dstarttime 2.500 with
        /// startTime 0.003 and duration 0.002 averages 2.497 to 2.499 s. The adjusted start stays
        /// local and is not returned.
        /// </summary>
        public void GetStableRectifiedValueBetweenASkAndFSK(double dstarttime, out double Vrect, out double Irect, out double Prect, double startTime, double MeasuringDuration, string desc = "")
        {
            Vrect = 0.0;
            Irect = 0.0;
            Prect = 0.0;
            startTime = dstarttime - startTime;
            Vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, startTime, MeasuringDuration, desc);

            Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, startTime, MeasuringDuration, desc);

            Prect = (Vrect * Irect);
        }
        /// <summary>
        /// To measure the Avg of RectifiedVoltage,Rectified Current,Rectified POwer during XCE message
        /// </summary>
        /// <param name="dstarttime"></param>
        /// <param name="Vrect"></param>
        /// <param name="Irect"></param>
        /// <param name="Prect"></param>
        public void GetStableRectifiedValues_during_XCE(double dstarttime, out double Vrect, out double Irect, out double Prect, out double startTime, out double MeasuringDuration, out double minPrect, out double maxPrect)
        {
            // Same window, 8 ms back and 3 ms long, as the other overload, but uses the
            // GetAverageValue form that also yields each source's minimum and maximum. minPrect
            // multiplies the two minima and maxPrect the two maxima.
            Vrect = 0.0;
            Irect = 0.0;
            Prect = 0.0;
            minPrect = 0.0;
            maxPrect = 0.0;
            startTime= dstarttime - 0.008;
            MeasuringDuration = 0.003;
            double minVrect, maxVrect;
            Vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, startTime, MeasuringDuration,out minVrect,out maxVrect);
            double minIrect, maxIrect;
            Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, startTime, MeasuringDuration, out minIrect, out maxIrect);
            Prect = (Vrect * Irect);
            minPrect = (minVrect * minIrect);
            maxPrect = (maxVrect * maxIrect);
        }

        /// <summary>
        /// To measure the Avg of RectifiedVoltage,Rectified Current,Rectified POwer during PLAP-RPP
        /// </summary>
        /// <param name="dstarttime"></param>
        /// <param name="Prect"></param>
        public void GetStableRectifiedValues_of_PLAP(double dstarttime, out double Vrect, out double Irect, out double Prect, out double startTime, out double MeasuringDuration)
        {
            // Window from 48 ms before dstarttime, 10 ms long; example: dstarttime 3.000 averages
            // 2.952 to 2.962 s. The returned startTime and MeasuringDuration repeat the literals
            // passed to GetAverageValue, so change both together.
            Vrect = 0.0;
            Irect = 0.0;
            Prect = 0.0;
            startTime= dstarttime - 0.048;
            MeasuringDuration = 0.010;
            Vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, dstarttime - 0.048, 0.010, "");

            Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, dstarttime - 0.048, 0.010, "");

            Prect = (Vrect * Irect);
        }


        /// <summary>
        /// Window opens at dtime + addOnTime, so a negative addOnTime places it before dtime;
        /// example: dtime 1.0, addOnTime -0.008 and MeasuringDuration 0.003 average 0.992 to 0.995
        /// s.
        /// </summary>
        public void GetStableRectifiedValuesForPacket(double dtime, double addOnTime, double MeasuringDuration, out double Vrect, out double Irect, out double Prect)
        {
            Vrect = 0.0;

            Irect = 0.0;

            Prect = 0.0;

            Vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, dtime + addOnTime, MeasuringDuration, "");

            Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, dtime + addOnTime, MeasuringDuration, "");

            Prect = (Vrect * Irect);
        }



        /// <summary>
        /// Adds msgDesc only when it is not empty, then maps testRes to msg's GlobalPktIndex and
        /// start and stop times; a null msg leaves the result without mapping. The three Verify
        /// methods above record their mapping through this overload.
        /// </summary>
        public void UpdateTestResultswithMapping(QITestResult testRes, QIMsg msg, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc, -1);

            if (msg != null)
                ModuleHelperTPR.Map_TestResult_Index_Timing(testRes, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
        }

        /// <summary>
        /// Gives each test in the list the same result and description without timing; an empty
        /// list changes nothing.
        /// </summary>
        public void UpdateSameTestResultsDescWithOutMapping(List<QITestResult> tests, TestResult result, string description)
        {
            foreach (var test in tests)
            {
                test.UpdateTestResult(result);
                test.UpdateTestDesc(description, -1);
            }
        }

        /// <summary>
        /// Finds the first QI_GETMSG whose GetSetParameter decodes to 0x4, passes it to
        /// GetQImessageResponse with MSG_READ_EXT_CAP_RESPONSE, and treats a null result as no
        /// reply. No request or no reply records FAIL; a reply without a CAL element records
        /// NotTested. CAL = 0 and CAL = 1 both record PASS with different text, and the returned
        /// flag is true only when CAL decodes to 0. The Potential Load Power check runs only when
        /// requested and a CAL element exists, adding PASS or NotTested.
        /// </summary>
        public bool VerifyEcapcalibnotSupport(List<QIMsg> mssgs, QITestResult itest3, bool verifyPotentialLoadPower = false, int Powerval = 0)
        {
            bool isECAPCALsupported = false;
            QIMsg getmsg = mssgs.Find(x => x.msgType == MsgType.QI_GETMSG && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GetSetParameter) != null && x.msgType == MsgType.QI_GETMSG && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GetSetParameter).DecodedVal == 0x4);
            if (getmsg == null)
            {
                UpdateTestResultDescWithOutMapping(itest3, TestResult.FAIL, "Get Request: [PTx Extended Capabilities] not found");
                return isECAPCALsupported;
            }
            QIMsg respmsg = GetQImessageResponse(mssgs, getmsg, MsgDecodedEnum.MSG_READ_EXT_CAP_RESPONSE);
            if (respmsg == null)
                UpdateTestResultDescWithOutMapping(itest3, TestResult.FAIL, "PTx does not respond to Get Request: [PTx Extended Capabilities]");
            else
            {

                var ecapcalibsupport = respmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_CAL);
                var ecapPotentialpower = respmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_potentialpower);
                if (ecapcalibsupport == null)
                    UpdateTestResultDescWithMapping(itest3, TestResult.NotTested, "PTx does not respond to Get Request: [PTx Extended Capabilities]", respmsg);

                else
                {
                    if (ecapcalibsupport.DecodedVal == 0)
                    {
                        UpdateTestResultDescWithMapping(itest3, TestResult.PASS, "ECAP[CAL = 0 (Calibration not supported)]", respmsg);
                        isECAPCALsupported = true;
                    }
                    else
                        UpdateTestResultDescWithMapping(itest3, TestResult.PASS, $" ECAP[CAL = 1 (Calibration supported)]", respmsg);
                    if (verifyPotentialLoadPower)
                    {
                        // Exact equality between DecodedVal and Powerval; a missing element counts
                        // as not equal.
                        if (ecapPotentialpower != null && ecapPotentialpower.DecodedVal == Powerval)
                            UpdateTestResultDescWithMapping(itest3, TestResult.PASS, string.Format("ECAP: Potential Load Power equal to {0}W", Powerval), respmsg);
                        else
                            UpdateTestResultDescWithMapping(itest3, TestResult.NotTested, string.Format("ECAP: Potential Load Power not equal to {0}W", Powerval), respmsg);

                    }
                }
            }
            return isECAPCALsupported;
        }

        public AssersionMsg verifyOffsetApplied(List<QIMsg> mssgs, List<AssersionMsg> assersions, QITestResult itest)
        {
            AssersionMsg offsetaAsersion = null;
            // mssgs must hold at least one message; its first message's start time is the lower
            // bound. Returns the first assertion of type QI_SETGETPRIVMSG_RES starting strictly
            // after it, or null with FAIL recorded; a found assertion records nothing on itest.
            double startTime = mssgs.FirstOrDefault().dStartTime;
            offsetaAsersion = assersions.Find(x => x.dStartTime > startTime && x.msgType == MsgType.QI_SETGETPRIVMSG_RES);
            if (offsetaAsersion == null)
                UpdateTestResultDescWithOutMapping(itest, TestResult.FAIL, "Offset not applied");
            return offsetaAsersion;
        }

        /// <summary>
        /// Same as the QIMsg overload but for an AssersionMsg, so assertions are tied to their
        /// packet index and timing.
        /// </summary>
        public void UpdateTestResultswithMapping(QITestResult testRes, AssersionMsg msg, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc, -1);

            if (msg != null)
                ModuleHelperTPR.Map_TestResult_Index_Timing(testRes, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
        }

        /// <summary>
        /// Orders the two times so the mapped start is never after the end: 5.2 and 5.1 are mapped
        /// as 5.1 to 5.2. The mapping happens even when no description is given.
        /// </summary>
        public void UpdateTestResultswithMapping(QITestResult testRes, int index, double dstartTime, double dstopTime, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc, -1);

            double _startime = dstartTime < dstopTime ? dstartTime : dstopTime;
            double _endtime = dstopTime > dstartTime ? dstopTime : dstartTime;
            ModuleHelperTPR.Map_TestResult_Index_Timing(testRes, index, _startime, _endtime);
        }


        /// <summary>
        /// Updates the test result and description, with index and timing mapping when a message is given
        /// </summary>
        /// <param name="test"></param>
        /// <param name="description"></param>
        public void UpdateTestResultDescWithMapping(QITestResult test, TestResult result, string description, iMsg msgMapping = null, double startTime = -1, double stopTime = -1)
        {
            // The result is written first. Without a message only the description is written, even
            // an empty one; with a message the description goes through the index overload, which
            // skips empty text. A -1 in either startTime or stopTime falls back to the message's
            // own times, so both must be given to override: startTime 2.0 with stopTime -1 still
            // maps the message's times.
            test.UpdateTestResult(result);
            if (msgMapping == null)
                test.UpdateTestDesc(description, -1);
            else
            {
                if (startTime == -1 || stopTime == -1)
                    UpdateTestResultswithMapping(test, msgMapping.GlobalPktIndex, msgMapping.dStartTime, msgMapping.dStopTime, description);
                else
                    UpdateTestResultswithMapping(test, msgMapping.GlobalPktIndex, startTime, stopTime, description);
            }
        }

        /// <summary>
        /// Builds a phrase for descriptions with both times formatted to four decimals unless
        /// printValueCountAfterDecimal is zero or more. Example: 1.23456 and 2 with a count of 2
        /// give " measured between 1.23s and 2.00s". Formatting uses the current culture's decimal
        /// separator.
        /// </summary>
        public string updateMeasurementDescriptionStartAndEndTime(double startTimeInDouble, double StopTimeInDouble, double printValueCountAfterDecimal = -1)
        {
            string preciseVal4 = "0.0000";
            if (printValueCountAfterDecimal >= 0)
            {
                // Builds a custom format such as "0.000" for a count of 3; the cast to int drops
                // any fraction, so 2.7 gives two decimals.
                preciseVal4 = "0." + new string('0', (int)printValueCountAfterDecimal);
            }
            string msg = $" measured between {startTimeInDouble.ToString(preciseVal4)}s and {StopTimeInDouble.ToString(preciseVal4)}s";
            return msg;
        }

        /// <summary>
        /// Updates the TestReulstDescription but without index and timing mapping
        /// </summary>
        /// <param name="test"></param>
        /// <param name="description"></param>
        public void UpdateTestResultDescWithOutMapping(QITestResult test, TestResult result, string description)
        {
            // Result first, then description; no packet index or timing is attached, unlike
            // UpdateTestResultDescWithMapping.
            test.UpdateTestResult(result);
            test.UpdateTestDesc(description, -1);
        }







        #endregion

    }
}
