/*
 * Checks packets the tester sent against expected field values and records PASS or FAIL, with a
 * description, on a QITestResult. Each Verify method takes the result object and a decoded QIMsg.
 * When the message exists, the method copies the packet's global index and start/stop times onto
 * the result through CommonHelper.Map_TestResult_Index_Timing. It then compares each expected
 * value the caller supplied with the ParamValue of the matching element that GetQIdecodedElement
 * returns. A null QIMsg is reported as FAIL with a setup hint. Every method returns the QI_NOT_OK
 * code it starts with, so callers read the outcome from the QITestResult.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Xml.Linq;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        /// <summary>
        /// Verifies an Identification packet using up to four independent checks, run in this
        /// order: extension, major version, minor version, PRMC. Each check runs only when its
        /// expected value is supplied, and each posts its own PASS or FAIL and description to
        /// testobj. If every argument is left at its default and the packet is present, only the
        /// index and timing are set and no result is posted.
        /// </summary>
        public int VerifyIdentificationPacket(QITestResult testobj, QIMsg qIMsg, int Extfield = -1 , int MinorVersionField = -1 , int MajorVersionField = -1 , uint uiPRMCcode=0 )
        {
            // Never reassigned further down, so the method always returns QI_NOT_OK; the verdict
            // is carried by testobj.
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            // A null message means no Identification packet was captured from the tester, which
            // the else branch reports as FAIL.
            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
               
                // A value of -1, the default, means "not requested". Zero is a real expected value
                // and is checked.
                if (Extfield >=0)
                {
                    // Looks up the decoded extension element of the message. A null result means
                    // the field was not decoded, and it is handled by the FAIL branch below.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_RX_EXT);

                    // The null test comes first so ParamValue is never read from a missing
                    // element; a missing element and a wrong value both end in FAIL.
                    if ((ele != null) && (ele.ParamValue == Extfield))
                    {
                        // On success the description is written before the result. The failure
                        // path below posts the result first.
                        testobj.UpdateTestDesc("Tester initiated Ext field in Identification message, Tester set Extension field is "  + ele.ParamValue.ToString() + ", expected : " + Extfield.ToString(), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        // When ele is null, ele?. yields null, and string concatenation turns that
                        // null into an empty string, so the text reads "field is , expected : 1"
                        // for an expected value of 1.
                        testobj.UpdateTestDesc("Tester initiated invalid Ext field in Identification message, Tester set Extension field is " + ele?.ParamValue.ToString() + ", expected : " + Extfield.ToString(), -1);
                    }
                }
                // Runs after the extension check and before the minor check, even though
                // MinorVersionField comes first in the parameter list.
                if (MajorVersionField >=0)
                {
                    // Fetches the decoded major version element; a null result is handled like a
                    // mismatch.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_MAJOR);

                    if ((ele != null) && (ele.ParamValue == MajorVersionField))
                    {
                        testobj.UpdateTestDesc("Tester initiated Major Version field in Identification message, Tester set Major version field is " + ele.ParamValue.ToString() + ", expected : " + MajorVersionField.ToString(), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        // The same null-to-empty behaviour as the extension failure text applies
                        // to the reported major value.
                        testobj.UpdateTestDesc("Tester initiated invalid Major Version field in Identification message, Tester set Major version field is " + ele?.ParamValue.ToString() + ", expected : " + MajorVersionField.ToString(), -1);
                    }
                }
                // The minor version check follows the same pattern as the major one: skipped when
                // negative, FAIL when the element is missing or unequal.
                if (MinorVersionField >=0)
                {
                    // Fetches the decoded minor version element of the same message.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_MINOR);

                    if ((ele != null) && (ele.ParamValue == MinorVersionField))
                    {
                        testobj.UpdateTestDesc("Tester initiated Minor Version field in Identification message, Tester set Minor version field is " + ele.ParamValue.ToString() + ", expected : " + MinorVersionField.ToString(), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        // For a missing element the actual-value slot in this text is empty.
                        testobj.UpdateTestDesc("Tester initiated invalid Minor Version field in Identification message, Tester set Minor version field is " + ele?.ParamValue.ToString() + ", expected : " + MinorVersionField.ToString(), -1);
                    }
                }

                // Unlike the int fields, the PRMC check is disabled by 0 (its default) rather than
                // by a negative value. An expected PRMC of 0x0000 therefore can never be checked
                // by this method.
                if(uiPRMCcode!=0x0000)
                { 
                    // Fetches the decoded PRMC element; it may be null if the message carries
                    // none.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_PRMC);

                    // This is a lifted comparison. When ele is null, ele?.ParamValue is null and
                    // the comparison is false, so a missing PRMC element goes to the FAIL branch.
                    // Inside this branch ele is therefore known to be non-null.
                    if (ele?.ParamValue == uiPRMCcode )
                    {
                        // Builds a 0x-prefixed display string. 0x1234 is at least 0x0100 and
                        // prints as 0x1234. 0xAB takes the other branch and prints as 0x00 plus
                        // AB, giving 0x00AB; a one-digit value such as 0x5 gives 0x005. Values
                        // above 0xFFFF would make Convert.ToUInt16 throw OverflowException.
                        if (ele.ParamValue >= 0x0100)
                            testobj.UpdateTestDesc("Tester set PRMC field is 0x" + Convert.ToUInt16(ele.ParamValue).ToString("X").ToUpper(), -1);
                        else testobj.UpdateTestDesc("Tester set PRMC field is 0x00" + ele.ParamValue.ToString("X").ToUpper(), -1);

                        // PASS is posted after the description, matching the other Identification
                        // success paths.
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        // PadLeft(4) pads with spaces, not zeros, so an actual value of 0x5 shows
                        // as "0x   5". When ele is null the ?. chain skips ToString, ToUpper and
                        // PadLeft, and the text reads "0x, expected : 0x...".
                        testobj.UpdateTestDesc("Tester initiated invalid PRMC field in Identification message, Tester set PRMC field is 0x" + ele?.ParamValue.ToString("X").ToUpper().PadLeft(4) + ", expected : 0x" + uiPRMCcode.ToString("X").ToUpper().PadLeft(4), -1);
                    }
                }
            }
            else
            {
                // With no message there is no index or timing to map, so only the FAIL and a setup
                // hint are recorded.
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send identification packet, verify setup and rerun.", -1);
            }

            return iRetVal;

        }

        /// <summary>
        /// Verifies only that an Extended Identification packet exists; none of its fields are
        /// compared.
        /// </summary>
        public int VerifyExtendedIdentificationPacket(QITestResult testobj, QIMsg qIMsg)
        {
            // Left at QI_NOT_OK and returned unchanged.
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                // Here PASS is posted before the index and timing are mapped, the reverse of the
                // other Verify methods. No description is added on success.
                testobj.UpdateTestResult(TestResult.PASS);
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                // Reached when no Extended Identification message was found after the
                // Identification message; FAIL is recorded with no timing data.
                testobj.UpdateTestDesc("Tester Could not initiated Extended identification message after identification message.", -1);
            }

            return iRetVal;
        }

        /// <summary>
        /// Verifies a Power Control Hold Off packet. Unlike the Identification check, leaving the
        /// expected time at its default still posts PASS, so the packet's presence alone is enough.
        /// </summary>
        public int VerifyPowerControlHoldOffPacket(QITestResult testobj, QIMsg qIMsg, int PowerControlHoldOffTimefield = -1)
        {
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                // For an int, > -1 is the same test as >= 0, so an expected value of 0 is checked.
                if (PowerControlHoldOffTimefield > -1)
                {
                    // Fetches the decoded hold-off time element; null falls to FAIL.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_POWERCONTROLHOLDOFF);

                    // Compares the decoded hold-off value with the expected one; both the actual
                    // and expected values go into the description.
                    if ((ele != null) && (ele.ParamValue == PowerControlHoldOffTimefield))
                    {
                        testobj.UpdateTestDesc("Tester initiated Power Control Hold Off Packet, Tester set field :" + ele.ParamValue.ToString() +
                            " Expected:" + PowerControlHoldOffTimefield.ToString(), -1);
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        // For a missing element the "Tester set field :" slot is left empty by the
                        // null-conditional.
                        testobj.UpdateTestDesc("Tester initiated invalid Power Control Hold Off Packet, Tester set field :" + ele?.ParamValue.ToString() +
                            " Expected:" + PowerControlHoldOffTimefield.ToString(), -1);
                    }

                }
                else
                {
                    // No expected value was given, so the packet's presence is enough for PASS.
                    testobj.UpdateTestResult(TestResult.PASS);
                }

            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send Power Control Hold Off packet, verify setup and rerun.", -1);
            }

            return iRetVal;
        }


        /// <summary>
        /// Verifies a Configuration packet field by field: Count, Prop, Neg, Pol, Depth, Reserved,
        /// Zero, then AI. Each check is skipped when its expected value is negative; otherwise it
        /// posts PASS or FAIL with a description. Unlike Identification, the result is posted
        /// before the description on both branches.
        /// </summary>
        public int VerifyConfigurationPacket(QITestResult testobj, QIMsg qIMsg, int CountField = -1, int PropField = -1, int NegField = -1,
           int PolField = -1, int DepthField = -1, int Reservedbits = -1, int ZERObit = -1, int AI = -1)
        {
            // Returned unchanged as QI_NOT_OK.
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                // Each field check below is independent. A caller passing only DepthField, for
                // example, gets just the Depth check, then the PASS from the AI else branch.
                if (CountField >= 0)
                {
                    // Fetches the decoded Count element; a null element and a mismatch both lead
                    // to FAIL.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Count);
                    if ((ele != null) && (ele.ParamValue == CountField))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester set Count field in Configuration message :" + ele.ParamValue.ToString() +
                                    " Expected :" + CountField.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Count field in Configuration message, tester set :" + ele?.ParamValue.ToString() +
                             " Expected :" + CountField.ToString(), -1);
                    }
                }
                // The Prop check uses the same skip, lookup and compare pattern as Count.
                if (PropField >= 0)
                {

                    // Fetches the decoded Prop element.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Prop);
                    if ((ele != null) && (ele.ParamValue == PropField))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester set Prop field in Configuration message :" + ele.ParamValue.ToString() +
                             " Expected :" + PropField.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Prop Field in configuration message, tester Set :" + ele?.ParamValue.ToString() +
                             " Expected :" + PropField.ToString(), -1);
                    }
                }
                // The Neg check is skipped when NegField is negative.
                if (NegField >= 0)
                {

                    // Fetches the decoded Neg element.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Neg);
                    if ((ele != null) && (ele.ParamValue == NegField))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester set Neg field in Configuration message :" + ele.ParamValue.ToString() +
                            " Expected :" + NegField.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Neg Field in configuration message, tester Set :" + ele?.ParamValue.ToString() +
                             " Expected :" + NegField.ToString(), -1);
                    }
                }
                // The polarity check is skipped when PolField is negative.
                if (PolField >= 0)
                {

                    // Fetches the decoded Pol element.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Pol);
                    if ((ele != null) && (ele.ParamValue == PolField))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester set polarity field in Configuration message :" + ele.ParamValue.ToString() +
                             " Expected :" + PolField.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Polarity Field in configuration message, tester Set :" + ele?.ParamValue.ToString() +
                             " Expected :" + PolField.ToString(), -1);
                    }
                }
                // The Depth check is skipped when DepthField is negative.
                if (DepthField >= 0)
                {

                    // Fetches the decoded Depth element.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Depth);
                    if ((ele != null) && (ele.ParamValue == DepthField))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester set Depth field in Configuration message :" + ele.ParamValue.ToString() +
                             " Expected :" + DepthField.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Depth Field in configuration message, tester Set :" + ele?.ParamValue.ToString() +
                             " Expected :" + DepthField.ToString(), -1);
                    }
                }

                // The reserved bits are compared as one decoded value, the QIdecodedEnum_Reserved
                // element, which VerifyFODPacket also reads.
                if (Reservedbits >= 0)
                {

                    // Fetches the decoded Reserved element of the Configuration message.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Reserved);
                    if ((ele != null) && (ele.ParamValue == Reservedbits))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester set Reserved field in Configuration message :" + ele.ParamValue.ToString() +
                             " Expected :" + Reservedbits.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Reserved Field in configuration message, tester Set :" + ele?.ParamValue.ToString() +
                             " Expected :" + Reservedbits.ToString(), -1);
                    }
                }

                // The Zero bit check is skipped when ZERObit is negative; 0 and 1 are both
                // checked.
                if (ZERObit >= 0)
                {
                    // Fetches the decoded Zero element.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Zero);

                    if ((ele != null) && (ele.ParamValue == ZERObit))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester set Zero field in Configuration message :" + ele.ParamValue.ToString() +
                        " Expected :" + ZERObit.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Zero field in Configuration message, tester set :" + ele?.ParamValue.ToString() +
                        " Expected :" + ZERObit.ToString(), -1);
                    }
                }

                // The else further down pairs only with this AI check. When AI is negative, a PASS
                // is posted after whatever the Count through Zero checks posted. When AI is given,
                // no extra PASS is added.
                if (AI >= 0)
                {
                    // Fetches the decoded advanced interrupt element.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_AdvancedInterrupt);

                    if ((ele != null) && (ele.ParamValue == AI))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester set AI field in Configuration message :" + ele.ParamValue.ToString() +
                        " Expected :" + AI.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid AI field in Configuration message, tester set :" + ele?.ParamValue.ToString() +
                        " Expected :" + AI.ToString(), -1);
                    }
                }
                else
                {
                    // Reached only when AI is negative, whatever the other expected values were.
                    testobj.UpdateTestResult(TestResult.PASS);
                }

            }
            else
            {
                // No message means no Configuration packet was captured; FAIL is recorded without
                // timing.
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send Configuration packet, verify setup and rerun.", -1);
            }

            return iRetVal;
        }

        /// <summary>
        /// Verifies a Proprietary packet. Both branches post PASS, so the outcome depends only on
        /// whether the message exists, and ProprietaryVal does not change the result.
        /// </summary>
        public int VerifyProprietaryPacket(QITestResult testobj, QIMsg qIMsg, int ProprietaryVal = -1)
        {
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);


                // A non-negative ProprietaryVal only causes the proprietary element to be looked
                // up; the value is not compared.
                if (ProprietaryVal >= 0)
                {
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_ProprietaryField);

                    testobj.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.PASS);
                }

            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                // The only FAIL path in this method is a missing Proprietary message.
                testobj.UpdateTestDesc("Tester failed to send Proprietary packet, Verify the setup and rerun", -1);
            }

            return iRetVal;
        }

        /// <summary>
        /// Verifies an End Power Transfer packet's code field. A negative expected code, the
        /// default, posts PASS as soon as the packet exists.
        /// </summary>
        public int VerifyEndPowerTransferPacket(QITestResult testobj, QIMsg qIMsg, int EndPowerTransferCode = -1)
        {
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                // A code of 0 is a real expected value and is checked.
                if (EndPowerTransferCode>=0)
                {
                    // Fetches the decoded end-power-transfer code; null falls to FAIL.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_EndPowerTransferCode);

                    // Compares the decoded end-power-transfer code with the expected one; a
                    // missing element is treated as a mismatch.
                    if ((ele!=null) && (ele.ParamValue == EndPowerTransferCode))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester initiated End_Power_Transfer_Code field , Tester set field :" + ele.ParamValue.ToString() +
                            " Expected : " + EndPowerTransferCode.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid End_Power_Transfer_Code field, Tester set field :" + ele?.ParamValue.ToString() +
                            " Expected:" + EndPowerTransferCode.ToString(), -1);
                    }
                }
                else
                {
                    // No expected code was given, so presence alone passes.
                    testobj.UpdateTestResult(TestResult.PASS);
                }

            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send End Power Transfer Packet , verify setup and rerun.", -1);
            }

            return iRetVal;
        }

        /// <summary>
        /// Verifies a Charge Status packet's value. Here the description prints the numbers in
        /// hexadecimal, unlike most other checks in this class.
        /// </summary>
        public int VerifyChargeStatusPacket(QITestResult testobj, QIMsg qIMsg, int ChargeStatusValue = -1)
        {
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                if (ChargeStatusValue >= 0)
                {
                    // Fetches the decoded charge status element.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_CHARGESTATUS);

                    if ((ele != null) && (ele.ParamValue == ChargeStatusValue))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        // ToString("X") prints hex without padding or leading zeros, so an
                        // expected value of 100 appears as 0x64.
                        testobj.UpdateTestDesc("Tester initiated Charge Status Value field , Tester set field : 0x" + ele.ParamValue.ToString("X") +
                            " Expected : 0x" + ChargeStatusValue.ToString("X"), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Charge Status Value field, Tester set field : 0x" + ele?.ParamValue.ToString("X") +
                            " Expected: 0x" + ChargeStatusValue.ToString("X"), -1);
                    }
                }
                else
                {
                    // No expected charge status was given, so presence alone passes.
                    testobj.UpdateTestResult(TestResult.PASS);
                }

            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send Charge Status Packet , verify setup and rerun.", -1);
            }

            return iRetVal;
        }


        /// <summary>
        /// Verifies a FOD packet in three parts: Reserved, then a second field, then FOD_Value.
        /// Which decoded element the second field is read from (Type or Mode) depends on the
        /// application mode. The Type parameter is the expected value for whichever element is
        /// chosen.
        /// </summary>
        public int VerifyFODPacket(QITestResult testobj, QIMsg qIMsg, int Reserved = -1, int Type = -1, int FOD_Value = -1)
        {
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                // Reads the same QIdecodedEnum_Reserved element used by the Configuration check,
                // here from the FOD message.
                if (Reserved >= 0)
                {
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Reserved);

                    if ((ele != null) && (ele.ParamValue == Reserved))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ele.ParamValue.ToString() +
                            " Expected : " + Reserved.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid Reserved field, Tester set field :" + ele?.ParamValue.ToString() +
                            " Expected:" + Reserved.ToString(), -1);
                    }
                }

                
                // Chooses which element Type is compared against. The inner && chain is true only
                // when QIHelper.QIAppmode is none of the listed modes, so its negation is true for
                // any listed mode; the || adds WPTQISENSINGOFINBWITHLOADANDFOUR_NRP. For example,
                // mode WPTQIWEBRWP makes one comparison false, so the chain is false, the negation
                // true, and the Type element is used. A mode outside the list and not _NRP uses
                // the Mode element instead.
                if (!(QIHelper.QIAppmode != QIAppMode.WPTQIWEBRWP &&
                 QIHelper.QIAppmode != QIAppMode.WPTQIWEBWITH_Optional &&
                 QIHelper.QIAppmode != QIAppMode.WPTQIWEBWITH_Optional_With_Proprietary &&
                 QIHelper.QIAppmode != QIAppMode.WPTQIWEBWITHOUT_Optional &&
                 QIHelper.QIAppmode != QIAppMode.WPTQIWEBWITHOUT_Optional_With_Proprietary &&
                 QIHelper.QIAppmode != QIAppMode.WPTQIWEBWITH_Optional_Without_Proprietary &&
                 QIHelper.QIAppmode != QIAppMode.WPTQI15RTXINBLWITHOPTPROP &&
                 QIHelper.QIAppmode != QIAppMode.WPTQI15RTXINWITH &&
                 QIHelper.QIAppmode != QIAppMode.WPTQI_WIRELESSRX_MD &&
                 QIHelper.QIAppmode != QIAppMode.WPTQI_WIRELESSRX_MD_NO_PROPRIETARY &&
                 QIHelper.QIAppmode != QIAppMode.WPTQI_WIRELESSRX_MD_REQUEST_WITH_SUFF &&
                 QIHelper.QIAppmode != QIAppMode.WPTQI_WIRELESSRX_MD_REQUEST_WITH_PROPRIETARY &&
                 QIHelper.QIAppmode != QIAppMode.WPTQISENSINGOFINB &&
                 QIHelper.QIAppmode != QIAppMode.WPTQISENSINGOFINBWITHPROP &&
                 QIHelper.QIAppmode != QIAppMode.WPTQISENSINGOFINBWITHPROPANDFOUR &&
                 QIHelper.QIAppmode != QIAppMode.WPTQISENSINGOFINBWITHLOADANDFIVE &&
                 QIHelper.QIAppmode != QIAppMode.WPTQIWEBRWP_NO_PROPRIETARY &&
                 QIHelper.QIAppmode != QIAppMode.Test_Reduced_Power_Packet_And_Charge_Complete &&
                 QIHelper.QIAppmode != QIAppMode.WPTQISENSINGOFINBWITHLOADANDFOUR) ||
                 QIHelper.QIAppmode == QIAppMode.WPTQISENSINGOFINBWITHLOADANDFOUR_NRP)
                {
                    // Inside the chosen branch, the check is still skipped when Type is negative.
                    if (Type >= 0)
                    {
                        // Fetches the decoded Type element, used for the listed modes.
                        QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Type);

                        if ((ele != null) && (ele.ParamValue == Type))
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("Tester initiated Type field , Tester set field :" + ele.ParamValue.ToString() +
                                " Expected : " + Type.ToString(), -1);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Tester initiated invalid Type field, Tester set field :" + ele?.ParamValue.ToString() +
                                " Expected:" + Type.ToString(), -1);
                        }
                    }
                }
                else
                {
                    if (Type >= 0)
                    {
                        // The same expected value is read from the Mode element here, the same
                        // element VerifyRPP checks.
                        QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Mode);

                        if ((ele != null) && (ele.ParamValue == Type))
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("Tester initiated Mode field , Tester set field :" + ele.ParamValue.ToString() +
                                " Expected : " + Type.ToString(), -1);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Tester initiated invalid Mode field, Tester set field :" + ele?.ParamValue.ToString() +
                                " Expected:" + Type.ToString(), -1);
                        }
                    }
                }
                // The else further down pairs only with FOD_Value. A negative FOD_Value posts PASS
                // after the Reserved and Type or Mode results.
                if (FOD_Value >= 0)
                {
                    // Fetches the decoded FOD parameter element.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_FODParams);
                    if ((ele != null) && (ele.ParamValue == FOD_Value))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester initiated FOD_Value field , Tester set field :" + ele.ParamValue.ToString() +
                            " Expected : " + FOD_Value.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid FOD_Value field, Tester set field :" + ele?.ParamValue.ToString() +
                            " Expected:" + FOD_Value.ToString(), -1);
                    }
                }
                else
                {
                    // Reached only when FOD_Value is negative.
                    testobj.UpdateTestResult(TestResult.PASS);
                }

            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send FOD Packet , verify setup and rerun.", -1);
            }

            return iRetVal;
        }


        /// <summary>
        /// Verifies a WPID packet's manufacturer-string segment and CRC. Unlike the other methods,
        /// the failure branches here are else-if tests that require ele to be non-null. A missing
        /// element therefore posts neither PASS nor FAIL for that check.
        /// </summary>
        public int VerifyWPIDPacket(QITestResult testobj, QIMsg qIMsg, int WPIDSegment = -1, int CRC = -1)
        {
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                // The segment check is skipped when WPIDSegment is negative.
                if (WPIDSegment >= 0)
                {
                    // Fetches the decoded WPID segment element; with null, nothing is recorded for
                    // this check.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_WPIDMANUFSTRING);

                    // Compares the decoded segment value with the expected one; both are written
                    // to the description in hex.
                    if ((ele != null) && (ele.ParamValue == WPIDSegment))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester initiated WPIDSegment field , Tester set field : 0x" + ele.ParamValue.ToString("X") +
                            " Expected : 0x" + WPIDSegment.ToString("X"), -1);
                    }
                    else if ((ele != null) && (ele.ParamValue != WPIDSegment))
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid WPIDSegment field, Tester set field : 0x" + ele.ParamValue.ToString("X") +
                            " Expected:" + WPIDSegment.ToString("X"), -1);
                    }
                }
                // The else further down pairs with this CRC check, so a negative CRC posts PASS
                // whatever the segment check recorded.
                if (CRC >= 0)
                {
                    // Fetches the decoded CRC element; as with the segment, null records nothing.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_CRC);

                    if ((ele != null) && (ele.ParamValue == CRC))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester initiated CRC field , Tester set field : 0x" + ele.ParamValue.ToString("X") +
                            " Expected : 0x" + CRC.ToString("X"), -1);
                    }
                    else if ((ele != null) && (ele.ParamValue != CRC))
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid CRC field, Tester set field : 0x" + ele.ParamValue.ToString("X") +
                            " Expected: 0x" + CRC.ToString("X"), -1);
                    }
                }

                else
                {
                    // Reached only when CRC is negative.
                    testobj.UpdateTestResult(TestResult.PASS);
                }

                // Index and timing are mapped a second time with the same values once the checks
                // finish.
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send WPID Packet , verify setup and rerun.", -1);
            }

            return iRetVal;
        }

        /// <summary>
        /// Verifies a General Request packet's request field. request has no default. A negative
        /// value skips the check, and with a packet present no PASS or FAIL is posted at all, only
        /// the index and timing.
        /// </summary>
        public int VerifyGeneralRequestPacket(QITestResult testobj, QIMsg qIMsg, int request)
        {
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                if (request >= 0)
                {
                    // Fetches the decoded general request element; null falls to FAIL.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_GeneralRequest);

                    // Compares the decoded request value with the expected one, and both values go
                    // into the description.
                    if ((ele != null) && (ele.ParamValue == request))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester initiated request field , Tester set field :" + ele.ParamValue.ToString() +
                            " Expected : " + request.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Tester initiated invalid request field, Tester set field :" + ele?.ParamValue.ToString() +
                            " Expected:" + request.ToString(), -1);
                    }
                }
            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send GRQ Packet , verify setup and rerun.", -1);
            }

            return iRetVal;
        }

        /// <summary>
        /// Verifies the mode field of a Received Power packet, read from the same Mode element the
        /// FOD check uses in some application modes. As in VerifyGeneralRequestPacket, a negative
        /// imode posts no result.
        /// </summary>
        public int VerifyRPP(QITestResult testobj, QIMsg qIMsg, int imode)
        {
            int iRetVal = (int)eQIReturnValues.QI_NOT_OK;

            if (qIMsg != null)
            {
                //setting test object with frame index
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                if (imode >= 0)
                {
                    // Fetches the decoded Mode element; null and a mismatch both lead to the FAIL
                    // below.
                    QIMsgElement ele = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.QIdecodedEnum_Mode);

                    if ((ele != null) && (ele.ParamValue == imode))
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Tester initiated mode field , Tester set field :" + ele.ParamValue.ToString() +
                            " Expected : " + imode.ToString(), -1);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        // Unlike the other failure texts, this description does not include the
                        // actual or expected value.
                        testobj.UpdateTestDesc("Tester unable to configure required mode in 16 bit Received Power packet", -1);
                    }
                }
            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                // FAIL is recorded without timing because no Received Power message is available.
                testobj.UpdateTestDesc("Tester failed to send RP Packet , verify setup and rerun.", -1);
            }

            return iRetVal;
        }

    }
}
