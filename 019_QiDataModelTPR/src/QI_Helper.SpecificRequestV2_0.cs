/*
 * Checks decoded Qi packets against expected field values, writes a verdict and a description into
 * a QITestResult, and picks out runs of control error packets. Each Verify method ties the test
 * result to the packet's global index and start/stop times through
 * CommonHelper.Map_TestResult_Index_Timing. It then looks up decoded elements by MsgDecodedEnum
 * with GetQIdecodedElement and compares their ParamValue with each expected argument that is zero
 * or more; arguments left at -1 skip their check. The Verify methods return -1 whatever the
 * outcome, so callers read the verdict from the QITestResult. A second path cuts control error
 * packets out of an index range with GetControlErrorMsgsFromphase, then uses GetMaxConsitiveCEVal
 * and GetCEValuesintolerance to find the first window of a given length whose control error values
 * all fall in an allowed set.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        /// <summary>
        /// Verifies a specific request packet. The packet's request code must equal Request, and
        /// that code then picks which optional fields are compared. field_1 to field_4 mean
        /// different decoded elements depending on the code, so callers must pass them in the order
        /// the matching branch below reads them. For example, code 3 reads reserved, NCYCLES,
        /// polarity and depth in that order, while code 2 reads only the received power value.
        /// </summary>
        public int VerifySpecificRequest_V2_0(QITestResult testobj, QIMsg qIMsg, int Request, int field_1 = -1, int field_2 = -1, int field_3 = -1, int field_4 = -1)
        {
            // retval is never reassigned, so the caller always gets -1 back; the outcome lives
            // only in testobj.
            int retval = -1;
            // A null message means no matching packet was captured, so the else branch records
            // Error with a setup hint instead of checking fields.
            if (qIMsg != null)
            {
                // Links the result to this packet's index and timing before any verdict is
                // written, so every outcome below refers to the same packet.
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                // Looks up the decoded request-code element; the null check below covers a packet
                // that lacks it.
                QIMsgElement el = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Vendor_Specific_Request);

                // A missing request element and a request code other than Request both fall to the
                // Error branch that names the expected Request. Past this point DecodedVal equals
                // Request, so the branches below are in effect chosen by the caller's Request.
                if (el != null && el.DecodedVal == Request)
                {
                    // Code 0 checks only the change count element, and only when field_1 is zero
                    // or more.
                    if (el != null && el.DecodedVal == 0)//Change Count
                    {
                        #region Change Count
                        // A negative field_1, including the default -1, skips the check. The
                        // request code has still matched, but no PASS is written then.
                        if (field_1 >= 0)
                        {

                            // The change count is compared as a raw ParamValue, with no scaling,
                            // so field_1 must be given in the packet's encoded units.
                            QIMsgElement newChangeCount = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Change_Count);
                            if (newChangeCount != null && newChangeCount.ParamValue == field_1)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Change count field , Tester set field :" + newChangeCount.ParamValue.ToString() + " Expected : " + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                // When the element is missing, the ?. yields null and string
                                // concatenation turns it into empty text. With field_1 = 3 this
                                // gives "Tester set field : Expected:3 at ...". The same pattern
                                // runs through every Error message below.
                                testobj.UpdateTestDesc("Tester initiated Change count field, Tester set field :" + newChangeCount?.ParamValue.ToString() + " Expected:" + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        #endregion
                    }
                    else if (el != null && el.DecodedVal == 1)//Vendor Defined ReservedNoPower Ensure
                    {
                        #region Vendor Defined ReservedNoPower Ensure

                        // Code 1 runs two independent checks: field_1 against the reserved element
                        // and field_2 against the requested load power. Each check calls
                        // UpdateTestResult and UpdateTestDesc in turn; how a PASS followed by an
                        // Error combines is up to QITestResult.
                        if (field_1 >= 0)
                        {
                            QIMsgElement ReservedNoPower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved_No_Power);
                            if (ReservedNoPower != null && ReservedNoPower.ParamValue == field_1)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedNoPower.ParamValue.ToString() + " Expected : " + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedNoPower?.ParamValue.ToString() + " Expected:" + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        // Runs whether or not the reserved check above passed, so a caller can
                        // check only the load power by passing -1 for field_1.
                        if (field_2 >= 0)
                        {
                            QIMsgElement RequestedLoadPower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Requested_Load_Power);
                            if (RequestedLoadPower != null && RequestedLoadPower.ParamValue == field_2)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Requested Load Power field , Tester set field :" + RequestedLoadPower.ParamValue.ToString() + " Expected : " + field_2.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Requested Load Power field, Tester set field :" + RequestedLoadPower?.ParamValue.ToString() + " Expected:" + field_2.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }

                        #endregion
                    }
                    else if (el != null && el.DecodedVal == 2)//Vendor Defined PowerLossMeasurement
                    {
                        #region Vendor Defined PowerLossMeasurement
                        // Code 2 has a single check, and it compares field_1 with the received
                        // power value element, not a reserved element.
                        if (field_1 >= 0)
                        {
                            QIMsgElement ReceivedLoadPower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Received_Power_Value);
                            if (ReceivedLoadPower != null && ReceivedLoadPower.ParamValue == field_1)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Received Power field , Tester set field :" + ReceivedLoadPower.ParamValue.ToString() + " Expected : " + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Received Power field, Tester set field :" + ReceivedLoadPower?.ParamValue.ToString() + " Expected:" + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        #endregion
                    }
                    else if (el != null && el.DecodedVal == 3)//Vendor Defined Perform Foreign Object Detection
                    {
                        #region Vendor Defined Perform Foreign Object Detection
                        // Code 3 checks up to four elements in a fixed order: reserved (field_1),
                        // NCYCLES (field_2), polarity (field_3) and depth (field_4). Any of them
                        // can be skipped with a negative argument.
                        if (field_1 >= 0)
                        {
                            QIMsgElement ReservedNoPower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved_No_Power);
                            if (ReservedNoPower != null && ReservedNoPower.ParamValue == field_1)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedNoPower.ParamValue.ToString() + " Expected : " + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedNoPower?.ParamValue.ToString() + " Expected:" + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        // NCYCLES is compared as its raw decoded ParamValue.
                        if (field_2 >= 0)
                        {
                            QIMsgElement Ncycles = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.NCYCLES);
                            if (Ncycles != null && Ncycles.ParamValue == field_2)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Ncycles field , Tester set field :" + Ncycles.ParamValue.ToString() + " Expected : " + field_2.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Ncycles field, Tester set field :" + Ncycles?.ParamValue.ToString() + " Expected:" + field_2.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        // Polarity is compared as a plain integer ParamValue, so field_3 must
                        // match the encoded value rather than a sign.
                        if (field_3 >= 0)
                        {
                            QIMsgElement polarity = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Polarity);
                            if (polarity != null && polarity.ParamValue == field_3)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated polarity field , Tester set field :" + polarity.ParamValue.ToString() + " Expected : " + field_3.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated polarity field, Tester set field :" + polarity?.ParamValue.ToString() + " Expected:" + field_3.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        // Depth is the last of the four checks. If an earlier check failed, this
                        // one still runs and writes its own result and description.
                        if (field_4 >= 0)
                        {
                            QIMsgElement depth = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Depth);
                            if (depth != null && depth.ParamValue == field_4)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated depth field , Tester set field :" + depth.ParamValue.ToString() + " Expected : " + field_4.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated depth field, Tester set field :" + depth?.ParamValue.ToString() + " Expected:" + field_4.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        #endregion
                    }
                    else if (el != null && el.DecodedVal == 4)//Vendor Defined FOD NewReference Power Setting
                    {
                        #region Vendor Defined FOD NewReference Power Setting
                        // Code 4 checks the reserved element with field_1 and the new reference
                        // power with field_2.
                        if (field_1 >= 0)
                        {
                            QIMsgElement ReservedNoPower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved_No_Power);
                            if (ReservedNoPower != null && ReservedNoPower.ParamValue == field_1)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedNoPower.ParamValue.ToString() + " Expected : " + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedNoPower?.ParamValue.ToString() + " Expected:" + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        // Runs even when field_1 was skipped or failed.
                        if (field_2 >= 0)
                        {
                            QIMsgElement NewReferencePower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.New_Reference_Power);
                            if (NewReferencePower != null && NewReferencePower.ParamValue == field_2)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated New Reference Power field , Tester set field :" + NewReferencePower.ParamValue.ToString() + " Expected : " + field_2.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated New Reference Power field, Tester set field :" + NewReferencePower?.ParamValue.ToString() + " Expected:" + field_2.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        #endregion
                    }
                    else if (el != null && el.DecodedVal == 5)//Vendor Defined Request Re-Ping
                    {
                        #region Vendor Defined Request Re-Ping
                        // Code 5 checks the reserved element with field_1 and the re-ping interval
                        // with field_2.
                        if (field_1 >= 0)
                        {
                            QIMsgElement ReservedNoPower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved_No_Power);
                            if (ReservedNoPower != null && ReservedNoPower.ParamValue == field_1)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedNoPower.ParamValue.ToString() + " Expected : " + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedNoPower?.ParamValue.ToString() + " Expected:" + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        if (field_2 >= 0)
                        {
                            // The re-ping interval is compared as its raw ParamValue, so field_2
                            // must be in the packet's encoded units.
                            QIMsgElement Repinginterval = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RePing_interval);
                            if (Repinginterval != null && Repinginterval.ParamValue == field_2)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Re-Ping field , Tester set field :" + Repinginterval.ParamValue.ToString() + " Expected : " + field_2.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Re-Ping field, Tester set field :" + Repinginterval?.ParamValue.ToString() + " Expected:" + field_2.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        #endregion
                    }
                    else if (el != null && el.DecodedVal == 6)//Vendor Defined  SRQ Re-Negotiate
                    {
                        #region Vendor Defined  SRQ Re-Negotiate
                        // Code 6 checks only the reserved element; field_2 to field_4 are ignored
                        // here.
                        if (field_1 >= 0)
                        {
                            QIMsgElement ReservedNoPower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved_No_Power);
                            if (ReservedNoPower != null && ReservedNoPower.ParamValue == field_1)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedNoPower.ParamValue.ToString() + " Expected : " + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedNoPower?.ParamValue.ToString() + " Expected:" + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }

                        #endregion
                    }
                    else if (el != null && el.DecodedVal > 6 && el.DecodedVal < 0xF0)//Reserved ForFutureUse
                    {
                        #region Reserved ForFutureUse
                        // Covers codes 7 to 0xEF inclusive, which share a single check of the
                        // reserved element with field_1. For example, Request 0x20 lands here, and
                        // only field_1 is used.
                        if (field_1 >= 0)
                        {
                            QIMsgElement ReservedNoPower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved_No_Power);
                            if (ReservedNoPower != null && ReservedNoPower.ParamValue == field_1)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedNoPower.ParamValue.ToString() + " Expected : " + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedNoPower?.ParamValue.ToString() + " Expected:" + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }

                        #endregion
                    }
                    else if (el != null && el.DecodedVal >= 0xF0 && el.DecodedVal <= 0xff)//Vendor Defined Specific ProprietaryRequest
                    {
                        #region Vendor Defined Specific ProprietaryRequest
                        // Covers codes 0xF0 to 0xFF and compares field_1 with the proprietary
                        // request element. A Request above 0xFF can pass the equality test above,
                        // but it matches no branch, so only the timing mapping is written and no
                        // verdict is recorded.
                        if (field_1 >= 0)
                        {
                            QIMsgElement Proprietary = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Vendor_Defined_Proprietary_Request);
                            if (Proprietary != null && Proprietary.ParamValue == field_1)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Proprietary field , Tester set field :" + Proprietary.ParamValue.ToString() + " Expected : " + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Tester initiated Proprietary field, Tester set field :" + Proprietary?.ParamValue.ToString() + " Expected:" + field_1.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime), -1);
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // Reached when the packet has no request element or carries a different
                    // request code.
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Tester failed to send SRQ Packet with Request field " + Request.ToString() + " , verify setup and rerun.", -1);
                }
            }
            else
            {
                // Reached when the caller passed a null message, which means no packet of the
                // expected kind was found.
                testobj.UpdateTestResult(TestResult.Error);
                testobj.UpdateTestDesc("Tester failed to send SRQ Packet , verify setup and rerun.", -1);
            }
            // Always -1; see retval above.
            return retval;
        }
        /// <summary>
        /// Verifies an ADC packet's request field and start/stop parameter field, each only when
        /// its expected value is zero or more. With both left at -1, the only effect is the timing
        /// mapping.
        /// </summary>
        public int VerifyADCPacket(QITestResult testobj, QIMsg qIMsg, int request = -1, int parameter = -1)
        {
            int retval = -1;
            if (qIMsg != null)
            {
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                if (request >= 0)
                {
                    // Compares the decoded ADC request element with request. A missing element and
                    // a different value both give Error.
                    QIMsgElement request_field = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ADC_Request);
                    if (request_field != null && request_field.ParamValue == request)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        // Unlike the specific request checks, these descriptions carry no
                        // timestamp; the packet time is still stored through the timing mapping
                        // above.
                        testobj.UpdateTestDesc("Tester initiated request field , Tester set field :" + request_field.ParamValue.ToString() + " Expected : " + request.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Tester initiated invalid request field, Tester set field :" + request_field?.ParamValue.ToString() + " Expected:" + request.ToString(), -1);
                    }
                }

                // Checked independently of the request field, so a failed request check does not
                // stop this one from writing its own result.
                if (parameter >= 0)
                {
                    QIMsgElement parameter_field = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Start_Stop_Parameter);
                    if (parameter_field != null && parameter_field.ParamValue == parameter)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester initiated parameter field , Tester set field :" + parameter_field.ParamValue.ToString() + " Expected : " + parameter.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Tester initiated invalid parameter field, Tester set field :" + parameter_field?.ParamValue.ToString() + " Expected:" + parameter.ToString(), -1);
                    }
                }
            }
            else
            {
                // A null packet records Error and skips both field checks.
                testobj.UpdateTestResult(TestResult.Error);
                testobj.UpdateTestDesc("Tester failed to send ADC Packet , verify setup and rerun.", -1);
            }
            return retval;
        }
        /// <summary>
        /// Verifies an XCAP packet's reserved field and its three advertised timing fields, each
        /// only when its expected argument is zero or more. Unlike the other Verify methods, a null
        /// packet writes nothing into testobj.
        /// </summary>
        public int VerifyXCAP(QITestResult testobj, QIMsg xcap, int reserved = -1, int tps = -1, int tde = -1, int tds = -1)
        {
            int retval = -1;
            if (xcap != null)
            {
                CommonHelper.Map_TestResult_Index_Timing(testobj, xcap.GlobalPktIndex, xcap.dStartTime, xcap.dStopTime);

                // Mismatches here are recorded as FAIL rather than Error, which the other Verify
                // methods use for mismatches.
                if (reserved >= 0)
                {
                    QIMsgElement el_r = GetQIdecodedElement(xcap.iMsgElements, MsgDecodedEnum.Reserved_No_Power);
                    if (el_r != null && el_r.ParamValue == reserved)
                        testobj.UpdateTestResult(TestResult.PASS);
                    else
                        testobj.UpdateTestResult(TestResult.FAIL);
                    // The description is written whether the check passed or failed. When the
                    // element is missing, the value part is empty, for example "Reserved field set
                    // to : Expected : 0".
                    testobj.UpdateTestDesc("Reserved field set to :" + el_r?.ParamValue.ToString() + " Expected : " + reserved.ToString(), -1);
                }

                // TPS is compared with the decoded advertised minimum preamble time as a raw
                // ParamValue.
                if (tps >= 0)
                {
                    QIMsgElement el_t1 = GetQIdecodedElement(xcap.iMsgElements, MsgDecodedEnum.Advertised_Min_Time_Preamble);
                    if (el_t1 != null && el_t1.ParamValue == tps)
                        testobj.UpdateTestResult(TestResult.PASS);
                    else
                        testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPS field set to :" + el_t1?.ParamValue.ToString() + " Expected : " + tps.ToString(), -1);
                }
                if (tde >= 0)
                {
                    // TDE is compared with the decoded advertised maximum extended power time.
                    QIMsgElement el_t2 = GetQIdecodedElement(xcap.iMsgElements, MsgDecodedEnum.Advertised_Max_Time_Extended_Power);
                    if (el_t2 != null && el_t2.ParamValue == tde)
                        testobj.UpdateTestResult(TestResult.PASS);
                    else
                        testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TDE field set to :" + el_t2?.ParamValue.ToString() + " Expected : " + tde.ToString(), -1);

                }
                if (tds >= 0)
                {
                    // TDS is compared with the decoded advertised maximum shutdown time.
                    QIMsgElement el_t3 = GetQIdecodedElement(xcap.iMsgElements, MsgDecodedEnum.Advertised_Max_Time_Shutdown);
                    if (el_t3 != null && el_t3.ParamValue == tds)
                        testobj.UpdateTestResult(TestResult.PASS);
                    else
                        testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TDS field set to :" + el_t3?.ParamValue.ToString() + " Expected : " + tds.ToString(), -1);
                }

                // Maps the result to the same packet index and times once more, after all field
                // checks have run.
                CommonHelper.Map_TestResult_Index_Timing(testobj, xcap.GlobalPktIndex, xcap.dStartTime, xcap.dStopTime);
            }
            // Returned unchanged; a null xcap leaves testobj untouched.
            return retval;
        }

        /// <summary>
        /// Checks that every decoded element of kind decodedEnum carries val, optionally only those
        /// at byte index byteInd. A null message, a negative val or no matching element leaves
        /// testobj untouched, with no timing mapping either.
        /// </summary>
        public int VerifyImsgElementValueForSpecificByte(QITestResult testobj, QIMsg qIMsg, int val = -1, MsgDecodedEnum decodedEnum = MsgDecodedEnum.UnKnown, ByteInd byteInd = ByteInd.NONE)
        {
            int retval = -1;

            if (qIMsg != null)
            {
                if (val >= 0)
                {
                    // All matches are collected, not only the first, because a field can appear in
                    // several bytes of the packet. The & in the filter evaluates both comparisons,
                    // which gives the same result as && here.
                    List<QIMsgElement> FieldVal = new List<QIMsgElement>();
                    if (byteInd != ByteInd.NONE)
                        FieldVal = qIMsg.iMsgElements.FindAll(x => x.msgDecoded == decodedEnum & x.ByteIndex == byteInd);
                    else
                        FieldVal = qIMsg.iMsgElements.FindAll(x => x.msgDecoded == decodedEnum);
                    // With no element found, neither a result nor a description is written, so the
                    // caller sees no verdict from this call.
                    if (FieldVal.Count > 0)
                    {
                        foreach (QIMsgElement msg in FieldVal)
                        {
                            // Every matching element must equal val. For example, elements 2, 2, 5
                            // with val 2 give PASS, PASS and then FAIL.
                            if (msg.ParamValue == val)
                                testobj.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc(string.Format("Tester failed to set {0} field to {1}", decodedEnum, val), -1);
                                // Stops at the first mismatch so the failure text is written only
                                // once.
                                break;
                            }
                        }
                        // The success text depends on testobj's own TestResult after the loop, so
                        // it appears only when that reads PASS. It names the byte when byteInd was
                        // given and says "all" fields otherwise.
                        if (testobj.TestResult == TestResult.PASS)
                            if (byteInd != ByteInd.NONE)
                                testobj.UpdateTestDesc(string.Format("Tester set {0} field to {1} in Byte {2}", decodedEnum, val, byteInd), -1);
                            else
                                testobj.UpdateTestDesc(string.Format("Tester set all {0} fields to {1}", decodedEnum, val), -1);
                        // Unlike the other Verify methods, timing is mapped after the checks and
                        // only when at least one element matched.
                        CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                    }
                }
            }
            return retval;
        }


        #region Private Functions

        /// <summary>
        /// Returns the control error packets whose global index lies strictly between the two
        /// bounds, in list order. For example, bounds 10 and 20 keep indices 11 to 19; the packets
        /// at 10 and 20 are excluded.
        /// </summary>
        public List<QIMsg> GetControlErrorMsgsFromphase(List<QIMsg> qIMsgs, int GlobalstartInd, int GlobalStopInd)
        {
            List<QIMsg> qIMsgs1 = new List<QIMsg>();

            try
            {
                int Startindex = GlobalstartInd;
                int stopind = GlobalStopInd;
                // The bounds are copied into locals that the lambda captures, and every packet's
                // type and index are tested with non-short-circuit &.
                qIMsgs1 = qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error & x.GlobalPktIndex > Startindex & x.GlobalPktIndex < stopind);
            }
            catch (Exception ex)
            {
                // Any exception, such as a null input list, is logged and an empty list is
                // returned, so callers can't tell a failure from a range with no control errors.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Summary, "QIHelper-> ValidateControlerrormsgs()" + ex);
            }

            return qIMsgs1;
        }
        /// <summary>
        /// Finds the first run of MaxCount consecutive packets that starts on a packet whose
        /// control error value is in CeValues and passes GetCEValuesintolerance. It returns that
        /// run, or an empty list if none exists. QImsgslist is expected to be in capture order,
        /// such as the output of GetControlErrorMsgsFromphase.
        /// </summary>
        public List<QIMsg> GetMaxConsitiveCEVal(List<QIMsg> QImsgslist, int MaxCount, List<double> CeValues)
        {
            List<QIMsg> qIMsgs1 = new List<QIMsg>();
            try
            {
                // A list shorter than MaxCount can't hold a full window, so an empty list is
                // returned.
                if (QImsgslist.Count >= MaxCount)
                {
                    // The bound keeps GetRange in range. With 12 packets and MaxCount 10, the
                    // starts tried are 0, 1 and 2, and the last window covers indices 2 to 11.
                    for (int i = 0; i <= QImsgslist.Count - MaxCount; i++)
                    {
                        QIMsgElement CE = GetQIdecodedElement(QImsgslist[i].iMsgElements, MsgDecodedEnum.Control_Error);
                        if (CE != null)
                        {
                            // A window may only start on a packet that has a control error element
                            // whose value is in the set. List<double>.Contains uses exact
                            // equality, so a value such as 1.5 must appear exactly in CeValues.
                            if (CeValues.Contains(CE.DecodedVal))
                            {
                                // Checks the whole window of MaxCount packets starting here,
                                // including the starting packet again.
                                if (GetCEValuesintolerance(QImsgslist.GetRange(i, MaxCount), CeValues))
                                {
                                    // Takes the first qualifying window and stops, so later
                                    // windows are never considered.
                                    qIMsgs1.AddRange(QImsgslist.GetRange(i, MaxCount));
                                    break;
                                }
                            }
                        }
                        else
                            continue;
                    }
                }
            }
            catch (Exception ex)
            {
                // A negative MaxCount makes GetRange throw once a start candidate is reached. That
                // exception and any other are logged here, and whatever was collected so far,
                // normally an empty list, is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, "QI_Helper-> Get10ConsitiveCEVal():" + ex);
            }
            return qIMsgs1;
        }

        /// <summary>
        /// Returns true only when at least one packet in the window has a control error element and
        /// every such element's value is in CeValues. Packets without the element are skipped and
        /// neither pass nor fail the window.
        /// </summary>
        private bool GetCEValuesintolerance(List<QIMsg> qI, List<double> CeValues)
        {
            // Starts false, so an empty window, or one with no control error elements at all,
            // returns false.
            bool result = false;
            for (int i = 0; i < qI.Count; i++)
            {
                QIMsgElement CE = GetQIdecodedElement(qI[i].iMsgElements, MsgDecodedEnum.Control_Error);
                if (CE != null)
                {
                    // For example, with CeValues {0, 1}, the values 0, (missing), 1 give true,
                    // while 0, 3 stop at 3 and give false.
                    if (CeValues.Contains(CE.DecodedVal))
                    {
                        result = true;
                    }
                    else
                    {
                        // One value outside the set ends the scan, because no later packet can
                        // make the window acceptable.
                        result = false;
                        break;
                    }
                }
                else
                    continue;
            }
            // Holds the state from the last packet that had a control error element, which is true
            // only if no value failed.
            return result;


        }
        #endregion
    }
}
