/*
 * Checks one decoded Specific Request packet against the request number and field values a test
 * expects, and writes the verdict and a readable description into a QITestResult. The single
 * method first passes the packet's global index and start and stop times to CommonHelper. It then
 * requires the packet's decoded request field to equal the expected request, and picks a branch by
 * that value. Each branch compares only the fields whose expected value the caller passed as zero
 * or more. The value the method returns never changes, so callers learn the outcome only through
 * the result object.
 */
using AppFrameWork;
using System.IO.Compression;
using Newtonsoft.Json.Linq;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Collections.Concurrent;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using System.Windows.Forms;
using System.ComponentModel.Design;
using QiDataResultsModel;


namespace QiDataModelTPR
{
    public partial class QI_Helper
    {

        /// <summary>
        /// Expected field values are optional and default to -1; any negative value turns that
        /// comparison off. Their meaning depends on Request: field_1 is the change count for
        /// request 0, the received power for 2, the proprietary value for 240 to 255, and the
        /// reserved field for every other request. field_2 is the requested load power for 1, the
        /// polarity for 3, the new reference power for 4, and the re-ping value for 5. field_3 is
        /// used only by request 3, as the depth. For example, Request 3 with (-1, 1, 5) skips the
        /// reserved check, expects polarity 1, and expects depth 5.
        /// </summary>
        public int VerifySpecificRequest(QITestResult testobj, QIMsg qIMsg, int Request, int field_1 = -1, int field_2 = -1, int field_3 = -1)
        {
            // Nothing below assigns this again, so the method returns -1 on every path, whether
            // the checks pass, fail, or never run.
            int iretVal = -1;
            // A null message means no packet reached the check, so the else branch records FAIL
            // without touching timing or fields.
            if (qIMsg != null)
            {
                // Runs before any comparison, so the packet index and start and stop times reach
                // the test result even when a later check fails.
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                // The request field is matched on DecodedVal, while every later field is matched
                // on ParamValue; an edit that compares a new field must pick the property its
                // element type fills.
                QIMsgElement ModeObj = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RequestField);
                // One test covers both a missing request element and a request that differs from
                // the expected one, and both lead to the same FAIL message, which quotes the
                // expected Request. After this point DecodedVal equals Request, so the branches
                // below really select on the caller's Request. The ranges are disjoint, so at most
                // one branch runs. A Request below 0 or above 255 that matches still enters none
                // of them, and no verdict is written at all.
                if (ModeObj != null && ModeObj.DecodedVal == Request)
                {
                    // Request 0 has one checkable field, the change count, taken from field_1.
                    if (ModeObj != null && (ModeObj.DecodedVal == 0))
                    {
                        int FieldVal = field_1;
                        // With the default -1 no comparison happens, so a matching request 0
                        // packet leaves the result as the caller set it.
                        if (FieldVal >= 0)
                        {
                            // The element may be absent from the decoded list; a null lookup falls
                            // to the FAIL path below and is not treated as a skipped check.
                            QIMsgElement ModeObjField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ChangeCountField);
                            // The match is exact integer equality, so a packet value of 3 against
                            // an expected 3 passes and 4 fails; there are no tolerance bands.
                            if (ModeObjField != null && (ModeObjField.ParamValue == FieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Change count field , Tester set field :" + ModeObjField.ParamValue.ToString() + " Expected : " + FieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                // The null-conditional access makes a missing element print as
                                // empty text after "Tester set field :", since C# concatenation
                                // turns a null string into nothing. The same pattern recurs in
                                // every FAIL message below, so a blank value in a report means the
                                // field was not decoded, not that it was zero.
                                testobj.UpdateTestDesc("Tester initiated Change count field, Tester set field :" + ModeObjField?.ParamValue.ToString() + " Expected:" + FieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }


                    }
                    // Request 1 checks up to two fields, reserved from field_1 and requested load
                    // power from field_2. Each enabled check sends its own PASS or FAIL to
                    // UpdateTestResult in that order, and how several verdicts combine is left to
                    // that method.
                    if (ModeObj != null && (ModeObj.DecodedVal == 1))
                    {
                        int ReservedFieldVal = field_1;
                        int RequestedPowerFieldVal = field_2;

                        // Several branches repeat this reserved-field check word for word, with
                        // the same element, messages and rule that a negative expected value
                        // disables it.
                        if (ReservedFieldVal >= 0)
                        {
                            QIMsgElement ReservedField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReservedField);
                            if (ReservedField != null && (ReservedField.ParamValue == ReservedFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedField.ParamValue.ToString() + " Expected : " + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedField?.ParamValue.ToString() + " Expected:" + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }
                        // Checked even when the reserved check above failed; the comparisons are
                        // independent and none stops the others.
                        if (RequestedPowerFieldVal >= 0)
                        {
                            QIMsgElement RequestedPower = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RequestedLoadPowerField);
                            if (RequestedPower != null && (RequestedPower.ParamValue == RequestedPowerFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Requested Load Power field , Tester set field :" + RequestedPower.ParamValue.ToString() + " Expected : " + RequestedPowerFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Requested Load Power field, Tester set field :" + RequestedPower?.ParamValue.ToString() + " Expected:" + RequestedPowerFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }
                    }
                    // Request 2 checks only the received power field, taken from field_1; field_2
                    // and field_3 are ignored here.
                    if (ModeObj != null && (ModeObj.DecodedVal == 2))
                    {
                        int ReceivedFieldVal = field_1;
                        
                        // Skipped when field_1 is negative, in which case this branch writes no
                        // verdict.
                        if (ReceivedFieldVal >= 0)
                        {
                            QIMsgElement ReceivedField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReceivedPowerField);
                            if (ReceivedField != null && (ReceivedField.ParamValue == ReceivedFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Received Power field , Tester set field :" + ReceivedField.ParamValue.ToString() + " Expected : " + ReceivedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Received Power field, Tester set field :" + ReceivedField?.ParamValue.ToString() + " Expected:" + ReceivedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }
                    }
                    // Request 3 is the only branch that reads all three expected values, in the
                    // order reserved, polarity, depth. Each runs on its own, so reserved 0,
                    // polarity 1 and depth 5 make three UpdateTestResult calls one after another.
                    if (ModeObj != null && (ModeObj.DecodedVal == 3))
                    {
                        int ReservedFieldVal = field_1;
                        int PolarityFieldVal = field_2;
                        int DepthFieldVal = field_3;

                        // Identical to the reserved check in the other branches; a change to its
                        // wording or rule has to be repeated in each copy.
                        if (ReservedFieldVal >= 0)
                        {
                            QIMsgElement ReservedField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReservedField);
                            if (ReservedField != null && (ReservedField.ParamValue == ReservedFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedField.ParamValue.ToString() + " Expected : " + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedField?.ParamValue.ToString() + " Expected:" + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }
                        // Polarity is matched on ParamValue like the other fields; field_2 below
                        // zero skips it.
                        if (PolarityFieldVal >= 0)
                        {
                            QIMsgElement PolarityField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.PolarityField);
                            if (PolarityField != null && (PolarityField.ParamValue == PolarityFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated polarity field , Tester set field :" + PolarityField.ParamValue.ToString() + " Expected : " + PolarityFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated polarity field, Tester set field :" + PolarityField?.ParamValue.ToString() + " Expected:" + PolarityFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }
                        // Depth is read from field_3, which no other branch uses, so a caller
                        // passing only two values always skips this check.
                        if (DepthFieldVal >= 0)
                        {
                            QIMsgElement DepthField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.DepthField);
                            if (DepthField != null && (DepthField.ParamValue == DepthFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated depth field , Tester set field :" + DepthField.ParamValue.ToString() + " Expected : " + DepthFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated depth field, Tester set field :" + DepthField?.ParamValue.ToString() + " Expected:" + DepthFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }
                    }
                    // Request 4 checks reserved from field_1 and the new reference power from
                    // field_2.
                    if (ModeObj != null && (ModeObj.DecodedVal == 4))
                    {
                        int ReservedFieldVal = field_1;
                        int NewReferenceFieldVal = field_2;
                        if (ReservedFieldVal >= 0)
                        {
                            QIMsgElement ReservedField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReservedField);
                            if (ReservedField != null && (ReservedField.ParamValue == ReservedFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedField.ParamValue.ToString() + " Expected : " + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedField?.ParamValue.ToString() + " Expected:" + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }

                        // Passing -1 for field_1 and a real value here checks only the new
                        // reference power.
                        if (NewReferenceFieldVal >= 0)
                        {
                            QIMsgElement NewReferenceField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.NewReferencePowerField);
                            if (NewReferenceField != null && (NewReferenceField.ParamValue == NewReferenceFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated New Reference Power field , Tester set field :" + NewReferenceField.ParamValue.ToString() + " Expected : " + NewReferenceFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated New Reference Power field, Tester set field :" + NewReferenceField?.ParamValue.ToString() + " Expected:" + NewReferenceFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }
                    }
                    // Request 5 checks reserved from field_1 and the restart/re-ping field from
                    // field_2, which is looked up by ReStartRePingField.
                    if (ModeObj != null && (ModeObj.DecodedVal == 5))
                    {
                        int ReservedFieldVal = field_1;
                        int RePingFieldVal = field_2;
                        if (ReservedFieldVal >= 0)
                        {
                            QIMsgElement ReservedField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReservedField);
                            if (ReservedField != null && (ReservedField.ParamValue == ReservedFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedField.ParamValue.ToString() + " Expected : " + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedField?.ParamValue.ToString() + " Expected:" + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }
                        // The messages call this field Re-Ping, while the lookup uses
                        // ReStartRePingField; search for both names when tracing a report back to
                        // this code.
                        if (RePingFieldVal >= 0)
                        {
                            QIMsgElement RePingField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReStartRePingField);
                            if (RePingField != null && (RePingField.ParamValue == RePingFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Re-Ping field , Tester set field :" + RePingField.ParamValue.ToString() + " Expected : " + RePingFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Re-Ping field, Tester set field :" + RePingField?.ParamValue.ToString() + " Expected:" + RePingFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }

                    }
                    // Request 6 carries only the reserved field, so only field_1 matters.
                    if (ModeObj != null && (ModeObj.DecodedVal == 6))
                    {
                        int ReservedFieldVal = field_1;
                        if (ReservedFieldVal >= 0)
                        {
                            QIMsgElement ReservedField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReservedField);
                            if (ReservedField != null && (ReservedField.ParamValue == ReservedFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedField.ParamValue.ToString() + " Expected : " + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedField?.ParamValue.ToString() + " Expected:" + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }

                    }
                    // Every request from 7 through 239 shares this branch and checks only the
                    // reserved field. For example, requests 7 and 200 compare the same element
                    // against field_1 in the same way.
                    if (ModeObj != null && (ModeObj.DecodedVal > 6 && ModeObj.DecodedVal < 240))
                    {
                        int ReservedFieldVal = field_1;
                        if (ReservedFieldVal >= 0)
                        {
                            // Looked up by the same ReservedField entry as in requests 1 and 3 to
                            // 6, so these messages cannot tell which request was under test; only
                            // the request number passed in does.
                            QIMsgElement ReservedField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReservedField);
                            if (ReservedField != null && (ReservedField.ParamValue == ReservedFieldVal))
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + ReservedField.ParamValue.ToString() + " Expected : " + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + ReservedField?.ParamValue.ToString() + " Expected:" + ReservedFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }

                    }
                    // Requests 240 through 255 are handled here, with both ends included, and are
                    // checked against the proprietary field instead of the reserved one.
                    if (ModeObj != null && (ModeObj.DecodedVal >= 240 && ModeObj.DecodedVal <= 255))
                    {
                        int ProprietaryFieldVal = field_1;
                        if (ProprietaryFieldVal >= 0)
                        {
                            // field_1 holds the expected proprietary value in this branch, not a
                            // reserved value, so the same argument means different things
                            // depending on Request.
                            QIMsgElement ProprietaryField = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ProprietaryField);
                            if (ProprietaryField != null && (ProprietaryField.ParamValue == ProprietaryFieldVal))
                            {
                                // The description carries the packet's start time formatted in
                                // seconds, which ties the verdict to a point in the capture.
                                testobj.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Proprietary field , Tester set field :" + ProprietaryField.ParamValue.ToString() + " Expected : " + ProprietaryFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Proprietary field, Tester set field :" + ProprietaryField?.ParamValue.ToString() + " Expected:" + ProprietaryFieldVal.ToString() + " at " + AppFrameWork.StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }

                    }
                }
                else
                {
                    // Reached when the request element is missing or its DecodedVal differs from
                    // Request. The message names only the expected request, not the value the
                    // packet carried.
                    testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    testobj.UpdateTestDesc("Tester failed to send SRQ Packet with Request field " + Request.ToString() + " , verify setup and rerun.", -1);
                }
            }
            else
            {
                // Covers the case where no message was supplied at all; timing and packet index
                // are not recorded on this path.
                testobj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send SRQ Packet , verify setup and rerun.", -1);
            }
            // Returns the fixed -1 from the start of the method. The pass or fail outcome lives
            // only in testobj, so callers must read it from there.
            return iretVal;
        }
    }
}
