/*
 * Checks a captured packet exchange held as phases and decoded messages. Field verifiers compare
 * decoded elements of PTx PLAPX, XCAP and extended identification packets with expected values. A
 * phase finder picks the Nth matching phase, and scanners walk extended control error messages by
 * their Configuration_Protocol_Version_Number value. Cloak checks look for an EOP packet and its
 * response inside phases. Verdicts go into the caller's QITestResult through UpdateTestResult and
 * UpdateTestDesc, and verifyPtxEOPCLoak calls GetExpectedQIphase to find its phase before it
 * checks messages.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Runs up to three independent field checks on a decoded PLAPX message. Each check runs
        /// only when its expected value is zero or more, so the default -1 skips it. A check passes
        /// only when the element exists and its ParamValue equals the expected double exactly;
        /// otherwise the verdict is FAIL when UpdateTestResultFail is true and NA when it is false.
        /// Checks run in the order Reserved_B0, g_coil_Rx, Reserved_B3_B4, and each makes its own
        /// result and description calls. A null msg makes no calls at all.
        /// </summary>
        public int Verify_PLAPX_PacketResponse(QITestResult testobj, QIMsg msg, bool UpdateTestResultFail = false, double Reserved_B0 = -1, double g_coil_Rx = -1, double Reserved_B3_B4 = -1)
        {
            // Nothing reassigns Res, so the method returns -1 on every path; outcomes are read
            // from testobj.
            int Res = -1;
            if (msg != null)
            {
                // A negative value means not requested; 0 is a real expected value and is checked.
                if (Reserved_B0 >= 0)
                {

                    // The element is looked up by decoded kind through GetQIdecodedElement, with
                    // no ByteIndex filter, unlike the XCAP and identification reserved checks.
                    QIMsgElement QI = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs);
                    // A missing element (null) falls into the else branch, so an absent field is
                    // reported the same way as a wrong value.
                    if (QI != null && QI.ParamValue == Reserved_B0)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in PLAPX packet :" + QI.ParamValue + " Expected :" + Reserved_B0);
                    }
                    else
                    {
                        // UpdateTestResultFail chooses between a hard FAIL and NA for a mismatch;
                        // with the default false, a mismatch only marks the test NA.
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field, Expected :" + Reserved_B0);

                    }
                }
                if (g_coil_Rx >= 0)
                {

                    // g_coil_Rx has its own decoded kind, so no byte index is needed to single it
                    // out.
                    QIMsgElement QI = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.g_coil_Rx);
                    if (QI != null && QI.ParamValue == g_coil_Rx)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set g_coil_Rx field in PLAPX packet :" + QI.ParamValue + " Expected :" + g_coil_Rx);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid g_coil_Rx field, Expected :" + g_coil_Rx);

                    }
                }
                if (Reserved_B3_B4 >= 0)
                {

                    QIMsgElement QI = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Reserved_B3_B4);
                    if (QI != null && QI.ParamValue == Reserved_B3_B4)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved_B3_B4 field in PLAPX packet :" + QI.ParamValue + " Expected :" + Reserved_B3_B4);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved_B3_B4 field, Expected :" + Reserved_B3_B4);

                    }
                }
            }
            return Res;
        }
        /// <summary>
        /// Checks each XCAP field whose expected value is zero or more, in the order of the if
        /// blocks below, with the same PASS/FAIL/NA rule as the PLAPX checks. Reserved bytes all
        /// share the Reserved_PlaPx_Xcap_Xid_Msgs decoded kind and are told apart by ByteIndex,
        /// while named fields are fetched with GetMsgElement. The two load power fields compare
        /// DecodedVal; the other fields compare ParamValue.
        /// </summary>
        public int Verify_XCAP_PacketResponse(QITestResult testobj, QIMsg msg, bool UpdateTestResultFail = false,
           double Reserved_B0 = -1, double Reserved_B1 = -1,
           double Reserved_B3 = -1, double Reserved_B5 = -1,
           double Reserved_B6 = -1, double Reserved_B7 = -1,
           double Reserved_B7_B8 = -1, double Potential_Load_Power = -1,
           double Negotiable_Load_power = -1, double Battery = -1,
           double Dual_Role = -1, double Tether = -1,
           double Power_Limit_Reason = -1, double Buffer_Size = -1)
        {
            int Res = -1;
            if (msg != null)
            {
                if (Reserved_B0 >= 0)
                {
                    // Find returns the first element that matches both the shared reserved kind
                    // and byte B0. Without the ByteIndex term it could return the element of
                    // another reserved byte; for example, when elements for B0 and B1 are both
                    // present, only ByteIndex picks the B0 one.
                    var QI = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs && x.ByteIndex == ByteInd.Reserved_PlaPx_Xcap_Xid_Msgs_B0);
                    if (QI != null && QI.ParamValue == Reserved_B0)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B0 Byte of XCAP packet :" + QI.ParamValue + "Expected :" + Reserved_B0);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B0 Byte of XCAP packet, Expected :" + Reserved_B0);

                    }
                }

                if (Reserved_B1 >= 0)
                {
                    var QI = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs && x.ByteIndex == ByteInd.Reserved_PlaPx_Xcap_Xid_Msgs_B1);
                    if (QI != null && QI.ParamValue == Reserved_B1)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B1 Byte of XCAP packet :" + QI.ParamValue + "Expected :" + Reserved_B1);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B1 Byte of XCAP packet, Expected :" + Reserved_B1);

                    }
                }

                if (Reserved_B3 >= 0)
                {
                    var QI = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs && x.ByteIndex == ByteInd.Reserved_PlaPx_Xcap_Xid_Msgs_B3);
                    if (QI != null && QI.ParamValue == Reserved_B3)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B3 Byte of XCAP packet :" + QI.ParamValue + "Expected :" + Reserved_B3);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B3 Byte of XCAP packet, Expected :" + Reserved_B3);

                    }
                }
                if (Reserved_B5 >= 0)
                {
                    var QI = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs && x.ByteIndex == ByteInd.Reserved_PlaPx_Xcap_Xid_Msgs_B5);
                    if (QI != null && QI.ParamValue == Reserved_B5)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B5 Byte of XCAP packet :" + QI.ParamValue + "Expected :" + Reserved_B5);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B5 Byte of XCAP packet, Expected :" + Reserved_B5);

                    }
                }
                if (Reserved_B6 >= 0)
                {
                    var QI = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs && x.ByteIndex == ByteInd.Reserved_PlaPx_Xcap_Xid_Msgs_B6);
                    if (QI != null && QI.ParamValue == Reserved_B6)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B6 Byte of XCAP packet :" + QI.ParamValue + "Expected :" + Reserved_B6);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B6 Byte of XCAP packet, Expected :" + Reserved_B6);

                    }
                }

                // Reserved_B7_B8 is matched as a single element with its own byte index and is
                // compared as one value.
                if (Reserved_B7_B8 >= 0)
                {
                    var QI = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs && x.ByteIndex == ByteInd.Reserved_PlaPx_Xcap_Xid_Msgs_B7_B8);
                    if (QI != null && QI.ParamValue == Reserved_B7_B8)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B7_B8 Byte of XCAP packet :" + QI.ParamValue + "Expected :" + Reserved_B7_B8);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B7_B8 Byte of XCAP packet, Expected :" + Reserved_B7_B8);

                    }
                }
                // Load power fields are compared on DecodedVal rather than ParamValue, so the
                // expected value must be given in the same form as DecodedVal.
                if (Potential_Load_Power >= 0)
                {
                    var QI = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Potential_Load_Power);
                    if (QI != null && QI.DecodedVal == Potential_Load_Power)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Potential Load Power field in XCAP packet :" + QI.DecodedVal + ", Expected :" + Potential_Load_Power);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Potential Load Power field in XCAP packet, Expected :" + Potential_Load_Power);

                    }
                }

                if (Negotiable_Load_power >= 0)
                {
                    // Uses the same DecodedVal comparison as Potential_Load_Power.
                    var QI = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Negiotiable_Load_power);
                    if (QI != null && QI.DecodedVal == Negotiable_Load_power)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Negotiable Load Power field in XCAP packet :" + QI.DecodedVal + ", Expected : " + Negotiable_Load_power);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Negotiable Load Power field in XCAP packet, Expected :" + Negotiable_Load_power);

                    }
                }

                // Dual_Role, Battery and Tether compare ParamValue. Dual_Role is checked before
                // Battery, even though Battery comes first in the parameter list.
                if (Dual_Role >= 0)
                {
                    var QI = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Dual_Role);
                    if (QI != null && QI.ParamValue == Dual_Role)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Dual Role field in XCAP packet :" + QI.ParamValue + "Expected :" + Dual_Role);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Dual Role field in XCAP packet, Expected :" + Dual_Role);

                    }
                }
                if (Battery >= 0)
                {
                    var QI = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Battery);
                    if (QI != null && QI.ParamValue == Battery)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Battery field in XCAP packet :" + QI.ParamValue + "Expected :" + Battery);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Battery field in XCAP packet, Expected :" + Battery);

                    }
                }

                if (Tether >= 0)
                {
                    var QI = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Tether);
                    if (QI != null && QI.ParamValue == Tether)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Tether field in XCAP packet :" + QI.ParamValue + "Expected :" + Tether);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Tether field in XCAP packet, Expected :" + Tether);

                    }
                }

            }
            return Res;
        }
        /// <summary>
        /// Checks fields of an extended PTx identification message, using the same skip-on-negative
        /// and FAIL/NA rule. Family_Collection, Reference_Design and Device_Identifier are fetched
        /// by their own decoded kinds. Mfg_Rsvd, Reserved_B2_B3 and Reserved_B0 come from the
        /// shared reserved kind, selected by ByteIndex. All of them compare ParamValue exactly, in
        /// the order shown, with Reserved_B0 last.
        /// </summary>
        public int Verify_ExtendedPowerTransmitter_IdentificationPacket(QITestResult testobj, QIMsg msg, bool UpdateTestResultFail = false, double Family_Collection = -1, double Reference_Design = -1, double DeviceIdentifier = -1, double Mfg_Rsvd = -1, double Reserved_B0 = -1, double Reserved_B2_B3 = -1)
        {
            int Res = -1;
            if (msg != null)
            {
                if (Family_Collection >= 0)
                {
                    var QI = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Family_Collection);
                    if (QI != null && QI.ParamValue == Family_Collection)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Family Collection field of PTx XID packet :" + QI.ParamValue + "Expected :" + Family_Collection);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Family Collection field of PTx XID packet, Expected :" + Family_Collection);

                    }
                }

                if (Reference_Design >= 0)
                {
                    var QI = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Reference_Design);
                    if (QI != null && QI.ParamValue == Reference_Design)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reference Design field of PTx XID packet :" + QI.ParamValue + "Expected :" + Reference_Design);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reference Design field field of PTx XID packet, Expected :" + Reference_Design);

                    }
                }

                if (DeviceIdentifier >= 0)
                {
                    var QI = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Device_Identifier);
                    if (QI != null && QI.ParamValue == DeviceIdentifier)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Device Identifier field of PTx XID packet :" + QI.ParamValue + "Expected :" + DeviceIdentifier);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Device Identifier field of PTx XID packet, Expected :" + DeviceIdentifier);

                    }
                }

                if (Mfg_Rsvd >= 0)
                {
                    // Mfg_Rsvd is stored under the shared reserved decoded kind, so
                    // ByteInd.Mfg_Rsvd is what separates it from the B0 and B2_B3 reserved
                    // elements.
                    var QI = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs && x.ByteIndex == ByteInd.Mfg_Rsvd);
                    if (QI != null && QI.ParamValue == Mfg_Rsvd)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Mfg Rsvd field of PTx XID packet :" + QI.ParamValue + "Expected :" + Mfg_Rsvd);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Mfg Rsvd field of PTx XID packet, Expected :" + Mfg_Rsvd);

                    }
                }

                if (Reserved_B2_B3 >= 0)
                {
                    var QI = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs && x.ByteIndex == ByteInd.Reserved_PlaPx_Xcap_Xid_Msgs_B2_B3);
                    if (QI != null && QI.ParamValue == Reserved_B2_B3)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in Byte B2 and B3 of PTx XID packet :" + QI.ParamValue + "Expected :" + Reserved_B2_B3);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in Byte B2 and B3 of PTx XID packet, Expected :" + Reserved_B2_B3);

                    }
                }

                // Reserved_B0 is checked last here; the order of these blocks is the order in
                // which testobj receives its UpdateTestResult calls.
                if (Reserved_B0 >= 0)
                {
                    var QI = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_PlaPx_Xcap_Xid_Msgs && x.ByteIndex == ByteInd.Reserved_PlaPx_Xcap_Xid_Msgs_B0);
                    if (QI != null && QI.ParamValue == Reserved_B0)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in Byte B0 of PTx XID packet :" + QI.ParamValue + "Expected :" + Reserved_B0);
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in Byte B0 of PTx XID packet, Expected :" + Reserved_B0);

                    }
                }
            }
            return Res;
        }
        /// <summary>
        /// Returns the phase that is the expectedOccurence-th match (zero-based) among the phases
        /// from iIndex onward, or null. A phase matches when its PhaseType equals expectedPhase, it
        /// holds at least expectednumberofPackets messages when that count is positive, and it
        /// contains a message of ExpectedmsginPhase when that type is not Unknown. Example:
        /// expectedOccurence 1 with XEOP over [calibration without XEOP, calibration with XEOP,
        /// another type, calibration with XEOP] counts index 1 as occurrence 0 and returns index 3.
        /// </summary>
        public QIPhaseControl GetExpectedQIphase(List<QIPhaseControl> qIPhases, Phase_Type expectedPhase, int iIndex = 0, int expectednumberofPackets = 0, MsgType ExpectedmsginPhase = MsgType.Unknown, int expectedOccurence = 0)
        {
            QIPhaseControl QIPhase = null;
            // Only phases that pass every filter are counted, so non-matching phases do not use up
            // an occurrence.
            int Occurrence = 0;
            // A null list returns null without entering the try block.
            if (qIPhases == null)
            {
                return QIPhase;
            }
            try
            {
                // Starting at iIndex lets callers begin past an earlier hit. A negative iIndex
                // makes qIPhases[i] throw, and the catch turns that into a null result.
                for (int i = iIndex; i < qIPhases.Count; i++)
                {
                    if (qIPhases[i].PhaseType == expectedPhase)
                    {
                        if (expectednumberofPackets > 0)
                        {
                            // A phase with fewer messages than requested is skipped without being
                            // counted.
                            if (qIPhases[i].qIMsgs.Count >= expectednumberofPackets)
                            {
                                if (ExpectedmsginPhase != MsgType.Unknown)
                                {
                                    // Only the presence of one message of the type matters;
                                    // several such messages in one phase still count as a single
                                    // occurrence.
                                    var Msg1 = qIPhases[i].qIMsgs.Find(x => x.msgType == ExpectedmsginPhase);
                                    if (Msg1 != null)
                                    {
                                        // A qualifying phase that is not the requested one only
                                        // advances the counter. A negative expectedOccurence never
                                        // equals it, so that search returns null.
                                        if (Occurrence == expectedOccurence)
                                        {
                                            QIPhase = qIPhases[i];
                                            break;
                                        }
                                        else
                                        {
                                            Occurrence = Occurrence + 1;
                                        }
                                    }
                                    else
                                    { }
                                }
                                else
                                {
                                    if (Occurrence == expectedOccurence)
                                    {
                                        QIPhase = qIPhases[i];
                                        break;
                                    }
                                    else
                                    {
                                        Occurrence = Occurrence + 1;
                                    }
                                }
                            }
                            else
                            {}
                        }
                        else
                        {
                            if (ExpectedmsginPhase != MsgType.Unknown)
                            {
                                var Msg1 = qIPhases[i].qIMsgs.Find(x => x.msgType == ExpectedmsginPhase);
                                if (Msg1 != null)
                                {
                                    if (Occurrence == expectedOccurence)
                                    {
                                        QIPhase = qIPhases[i];
                                        break;
                                    }
                                    else
                                    {
                                        Occurrence = Occurrence + 1;
                                    }
                                }
                                else
                                { }
                            }
                            else
                            {
                                // With neither filter, any phase of the expected type counts, and
                                // expectedOccurence 0 returns the first one.
                                if (Occurrence == expectedOccurence)
                                {
                                    QIPhase = qIPhases[i];
                                    break;
                                }
                                else
                                {
                                    Occurrence = Occurrence + 1;
                                }
                            }
                        }
                    }
                    else
                    { }
                }
            }
            catch (Exception)
            { }
            // Any exception, such as a phase whose qIMsgs is null, ends the scan with null,
            // because QIPhase is set only right before a break.
            return QIPhase;
        }
        /// <summary>
        /// Collects the leading run of Extended_Control_Error messages whose
        /// Configuration_Protocol_Version_Number ParamValue is above 3. Messages of other types are
        /// skipped without ending the run. The first extended message with a value of 3 or less, or
        /// without that element, stops the scan. Example: [XCE 5, other, XCE 4, XCE 2, XCE 6]
        /// yields [XCE 5, XCE 4].
        /// </summary>
        public List<QIMsg> GetCE_Msgs_until_XCEvalue_3(List<QIMsg> CEMsgList)
        {
            List<QIMsg>  cqi3ReCieved = new List<QIMsg>();
            // A null CEMsgList throws here; an empty list returns an empty list.
            for (int i = 0; i < CEMsgList.Count; i++)
            {
                if (CEMsgList[i].msgType == MsgType.Extended_Control_Error)
                {
                    var x = CEMsgList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.Configuration_Protocol_Version_Number);
                    // A missing element is treated like a low value and ends the scan.
                    if (x != null && x.ParamValue > 3)
                        cqi3ReCieved.Add(CEMsgList[i]);
                    else
                        break;
                }
            }
            return cqi3ReCieved;
        }
        /// <summary>
        /// Looks for windows of five consecutive messages that start at a message whose
        /// Configuration_Protocol_Version_Number ParamValue is 3 or less and contain no value above
        /// 3, and takes the fifth message of each window. Messages without the element cannot start
        /// a window but do not break one. The outer loop continues after a hit, so the last window
        /// wins. Example: values [5,3,2,1,0,2,1] give windows at indices 1 and 2, and the message
        /// at index 6 is returned.
        /// </summary>
        public QIMsg Get_XCEvalue_index_lessthan3(List<QIMsg> XCEmsgList)
        {
            QIMsg XCE2msg = null;
            for (int I = 0; I < XCEmsgList.Count; I++)
            {
                var x = XCEmsgList[I].iMsgElements.GetMsgElement(MsgDecodedEnum.Configuration_Protocol_Version_Number);
                if (x != null)
                {
                    if (x.ParamValue <= 3)
                    {
                        // The (I + 4) < Count term stops the inner loop before it starts when
                        // fewer than four messages follow I, so index I + 4 always exists when it
                        // is reached.
                        for (int ii = I; ii < XCEmsgList.Count && ((I + 4) < XCEmsgList.Count); ii++)
                        {
                            var numberList = XCEmsgList[ii].iMsgElements.GetMsgElement(MsgDecodedEnum.Configuration_Protocol_Version_Number);
                            if (numberList != null)
                            {
                                if (numberList.ParamValue > 3)
                                    break;
                            }
                            // The value test comes before this index test, so the fifth message
                            // itself must not be above 3.
                            if (ii == I + 4)
                            {
                                XCE2msg = XCEmsgList[ii];
                                break;
                            }

                        }
                    }
                }
            }
            return XCE2msg;
        }
        /// <summary>
        /// Finds the first run of consecutiveUpTo adjacent messages whose
        /// Configuration_Protocol_Version_Number DecodedVal is at most lessOrEqualValue, and
        /// returns the iMsgInd of the run's last message. When no run exists, or the list is null
        /// or shorter than the run, it marks itest FAIL with a description and returns -1. Every
        /// message examined must carry the element, because the lookup result is dereferenced
        /// without a null check.
        /// </summary>
        public int IsconsecutiveXCE(QITestResult itest, List<QIMsg> XceList, int lessOrEqualValue, int consecutiveUpTo)
        {
            if (XceList != null && XceList.Count >= consecutiveUpTo)
            {
                // j stops at Count - consecutiveUpTo, so the window from j to j + consecutiveUpTo
                // - 1 always fits in the list.
                for (int j = 0; j <= (XceList.Count - consecutiveUpTo); j++)
                {
                    if ((XceList[j].iMsgElements.GetMsgElement(MsgDecodedEnum.Configuration_Protocol_Version_Number)).DecodedVal <= lessOrEqualValue)
                    {
                        // Example with lessOrEqualValue 3 and consecutiveUpTo 3 over values
                        // [4,2,3,5,1,1,0]: start j=1 fails at the 5, while j=4 passes q=5 and
                        // reaches q=6, which returns that message's iMsgInd.
                        for (int q = j + 1; q < j + consecutiveUpTo; q++)
                        {
                            if (!((XceList[q].iMsgElements.GetMsgElement(MsgDecodedEnum.Configuration_Protocol_Version_Number)).DecodedVal <= lessOrEqualValue))
                            {
                                break;
                            }
                            // A hit is returned only from inside this inner loop, so
                            // consecutiveUpTo must be at least 2 for a run to be reported.
                            if (q == j + (consecutiveUpTo - 1))
                            {

                                return XceList[q].iMsgInd;

                            }

                        }
                    }


                }
                // Reached only after every window has failed, so the description names the
                // requested run length.
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc(string.Format("{0} ConsecutiveXCE Extended control error packet was not found", consecutiveUpTo));
                return -1;
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("Extended control error packet was not found");
                return -1;
            }

        }
        /// <summary>
        /// Finds a Calibration_Phase phase that contains an XEOP message. In it, the method
        /// requires an XEOP that was not sent by the tester, has category ForwardCapability_Valid
        /// and has an End_Power_Transfer ParamValue of 0. On success itest is set to PASS and the
        /// phase is returned for further checks; otherwise the test is set to FAIL with a
        /// description of the failed step, and null is returned.
        /// </summary>
        public QIPhaseControl verifyPtxEOPCLoak(QITestResult itest, QIvalidationhelper QiPktData)
        {
            // Start index 0, packet count 0 and the default occurrence 0 select the first
            // calibration phase holding any XEOP, which may be a tester-sent one. The stricter
            // filter below runs only on that phase.
            var varfaccPhase3 = GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Calibration_Phase, 0, 0, MsgType.XEOP);
            if (varfaccPhase3 != null)
            {
                // && short-circuits, so End_Power_Transfer is read only on XEOP messages that pass
                // the earlier tests; such a message without the element would throw.
                var Msg = varfaccPhase3.qIMsgs.Find(x => x.msgType == MsgType.XEOP && x.IsTesterMsg == false &&
                                                        x.msgCategory == MsgCategory.ForwardCapability_Valid && x.iMsgElements.GetMsgElement(MsgDecodedEnum.End_Power_Transfer).ParamValue == 0);

                if (Msg != null)
                {
                    itest.UpdateTestResult(TestResult.PASS);
                    return varfaccPhase3;
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("PTX sent EOP/Cloak packet was not found, verify & rerun");
                    return null;
                }
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("PTX sent cloak phase was not found, verify & rerun");
                return null;
            }
        }
        /// <summary>
        /// Walks the given phases in order. Each phase must contain an XEOP whose
        /// End_Power_Transfer ParamValue is 0, plus an AckCloak response found through
        /// GetQImessageResponse. A phase without such an EOP sets NA and returns false at once, so
        /// later phases go unchecked. A missing Ack only clears result, so the remaining phases are
        /// still examined. An empty list passes, and a null list throws in foreach.
        /// </summary>
        public bool verify_5CloakPhaseEnter(QITestResult itest, List<QIPhaseControl> pRXCLoakPhases)
        {
            bool result = true;
            QIMsg EopMsg;
            // q is the 1-based position of the current phase and is used in the NA description.
            int q = 0;
            foreach (var v in pRXCLoakPhases)
            {
                EopMsg = GetExpectedQIMessage(v.qIMsgs, MsgType.XEOP, MsgDecodedEnum.End_Power_Transfer);
                q++;
                // This relies on the returned message carrying an End_Power_Transfer element,
                // because the GetMsgElement result is dereferenced directly.
                if (EopMsg != null && EopMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.End_Power_Transfer).ParamValue == 0)
                {
                    QIMsg CloakAckmsg = GetQImessageResponse(v.qIMsgs, MsgType.AckCloak);

                    // Each Ack that is found goes to UpdateTestResultswithMapping, so itest can
                    // receive several updates before the final verdict below.
                    if (CloakAckmsg != null)
                        UpdateTestResultswithMapping(itest, CloakAckmsg, "Ack response for EOP Packet found");
                    else
                    {
                        result = false;
                        itest.UpdateTestDesc("Ack response for EOP Packet was not found");

                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.NA);
                    itest.UpdateTestDesc(string.Format("{0} Eop Packet was not found, Verify & rerun", q));
                    return false;


                }
            }

            // Reached only when every phase had a zero EOP; PASS requires an Ack in each of them.
            if (result)
                itest.UpdateTestResult(TestResult.PASS);
            else
                itest.UpdateTestResult(TestResult.FAIL);
            return result;
        }
        /// <summary>
        /// Checks one phase for the exit from cloak. Its XEOP, found with GetExpectedQIMessage,
        /// must have category ReverseCapability, and the phase must hold an AttnCloak response.
        /// Success sets PASS, hands the response to UpdateTestResultswithMapping and returns true.
        /// Either missing piece sets NA rather than FAIL and returns false, and a null
        /// exitCloakPhase throws on the first line.
        /// </summary>
        public bool verify_PtxCloakPhaseExitByresponse(QITestResult itest, QIPhaseControl exitCloakPhase)
        {
            var EopMsg = GetExpectedQIMessage(exitCloakPhase.qIMsgs, MsgType.XEOP, MsgDecodedEnum.End_Power_Transfer);
            // An XEOP with any other category is treated the same as no XEOP.
            if (EopMsg != null && EopMsg.msgCategory == MsgCategory.ReverseCapability)
            {
                QIMsg ATNCloakAckmsg = GetQImessageResponse(exitCloakPhase.qIMsgs, MsgType.AttnCloak);

                if (ATNCloakAckmsg != null)
                {

                    // PASS is set before UpdateTestResultswithMapping runs with the response
                    // message.
                    itest.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(itest, ATNCloakAckmsg, "ATN response for EOP Packet found");
                    return true;
                }

                else
                {

                    itest.UpdateTestDesc("Ack response for EOP Packet was not found");
                    itest.UpdateTestResult(TestResult.NA);
                    return false;

                }
            }
            else
            {
                itest.UpdateTestDesc("EOP/cloak was not found , verify & rerun");
                itest.UpdateTestResult(TestResult.NA);
                return false;
            }
        }


    }
}
