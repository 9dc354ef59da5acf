/*
 * Checks that the policy extension value in a captured manufacturer certificate ends in the
 * expected bytes. ExecuteTestcase has the tester remove and replace the transmitter and stores the
 * capture in qIvalidationhelpers. ValidateTest then passes only the first stored helper to
 * ValidateSubTest. ValidateSubTest ignores the helper's contents and decodes the first valid
 * certificate from the shared ObjComm.m_StrmSrv.AuthMsgList. Its verdict is added as a sub-result
 * of the test case's result object, so ExecuteTestcase must run first to fill both the list and
 * the helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using PelvoTec;
using LordeLix;
using QiDataResultsModel;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    class PTX_APX_CONTENT_POLICY_MPP : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool Passed = false;
            // Start_Service and Stop_Service take the same test id and bracket the capture;
            // Stop_Service runs even when the case is not selected, so the two calls always come
            // as a pair.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilType = CoilType.Max_FAN;
                ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_ExtnDataSequence);
                // The transmitter is removed first and then put back, in that order, before any
                // messages are awaited; the removal uses CoilType.Miniature1 while the placement
                // uses coilType.
                ObjComm.Pol_UserInteractions(TestAction.RemoveTx, CoilType.Miniature1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PutTx, coilType, true, true);
                // Getupdatedmsgs is read only after this wait returns, so the stored helper holds
                // the capture taken after the placement.
                ObjComm.waitforvalidMsgs();
                // One helper is added per run; ValidateTest uses a count above zero to decide
                // whether anything was captured.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return Passed;
        }
        public override bool ValidateTest()
        {
            bool Passed = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult objtestresult = this.testCase.TestResultObject;
                    // A result already marked Informative becomes NonOperational and no sub-check
                    // runs; any other state goes on to validate the first captured helper only.
                    if (objtestresult.TestResult == TestResult.Informative)
                        objtestresult.TestResult = TestResult.NonOperational;
                    else
                        ValidateSubTest(objtestresult, qIvalidationhelpers[0]);
                }
                else if (this.testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    // Reached only when nothing was captured; a FAIL set earlier is left as it is
                    // so its description survives, and any other state becomes SKIPPED.
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and swallowed, so the result object
                // keeps whatever state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return Passed;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool Passed = false;
            try
            {
                // This one sub-result carries the outcome of the whole check; each branch below
                // that completes sets its result and adds it to testobj.
                QITestResult objCheck_WPCqiPolicyExtn = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify extnValue sub-object of the wpc-qi-policy extension (policy value)", 4);
                List<AuthMsg> lstauthMsgs_CERTIFICATE_Resp = ObjComm.m_StrmSrv.AuthMsgList;
                // Only certificates accepted by GetValidCertificates are examined, and of those
                // only the first one's decoded MfrCertificate element is used.
                List<AuthMsg> lstValidAuthMsgs = ObjComm.objhelper.GetValidCertificates(lstauthMsgs_CERTIFICATE_Resp);
                if (lstValidAuthMsgs != null && lstValidAuthMsgs.Count > 0)
                {
                    var msgElementCERTIFICATE_Resp = ObjComm.objhelper.GetQIdecodedElement(lstValidAuthMsgs.First().msgElements, MsgDecodedEnum.MfrCertificate);
                    if (msgElementCERTIFICATE_Resp != null)
                    {
                        ManufacturerCACert objManufacturerCACert = new ManufacturerCACert();
                        // Parses the payload bytes into certificateFields, from which the
                        // ExtnValue field is then looked up by its field name.
                        objManufacturerCACert.UpdateCertificateFields(msgElementCERTIFICATE_Resp.PayloadBytes);
                        var fieldValueExtnValue = objManufacturerCACert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.Cert_ExtnValue).Value;
                        if (fieldValueExtnValue.Count > 0)
                        {
                            // Reference tail for the comparison: the last four bytes of extnValue
                            // must equal these four exactly.
                            byte[] bitsZeroAndOneSet = { 0x00, 0x00, 0x00, 0x03 };
                            // Only the trailing bytes are compared. For a 5-byte value 04 00 00 00
                            // 03, Skip(1) leaves 00 00 00 03 and the check is true. For 00 00 00
                            // 07 the tail differs and it is false. Values shorter than four bytes
                            // give false.
                            bool bitsZeroAndOneCheck = (fieldValueExtnValue.Count >= bitsZeroAndOneSet.Length) &&
                                                        fieldValueExtnValue.Skip(fieldValueExtnValue.Count - bitsZeroAndOneSet.Length).SequenceEqual(bitsZeroAndOneSet);
                            // Only lengths 4 through 6 are judged; any other non-zero length is
                            // reported SKIPPED with the received count.
                            if (fieldValueExtnValue.Count >= 4 && fieldValueExtnValue.Count <= 6)
                            {
                                // The two least significant bits should be set 003= b0 b1, as required:
                                if (bitsZeroAndOneCheck)
                                {
                                    objCheck_WPCqiPolicyExtn.UpdateTestResult(TestResult.PASS);
                                    objCheck_WPCqiPolicyExtn.UpdateTestDescWithoutDecimalRounding($"The extnValue sub-object of the wpc-qi-policy extension contains bits zero and one set (b0, b1), as required" +
                                        $"\nExpected Value: The two least significant bits should be set 0x00 00 00 03\nReceived Value: 0x00 00 00 03");
                                }
                                else
                                {
                                    // The received value shows at most the last four bytes as hex
                                    // separated by spaces; for example, bytes 00 00 01 02 print as
                                    // 0x00 00 01 02.
                                    objCheck_WPCqiPolicyExtn.UpdateTestResult(TestResult.FAIL);
                                    objCheck_WPCqiPolicyExtn.UpdateTestDescWithoutDecimalRounding($"The extnValue sub-object of the wpc-qi-policy extension does not contain both bits zero and one set (b0, b1), which is required" +
                                        $"\nExpected Value: The two least significant bits should be set 0x00 00 00 03" +
                                        $"\nReceived Value: 0x{BitConverter.ToString(fieldValueExtnValue.Skip(Math.Max(0, fieldValueExtnValue.Count - 4)).ToArray()).Replace("-", " ")}");
                                }
                                testobj.AddTest(objCheck_WPCqiPolicyExtn);
                                // Ties the sub-result to the packet index of the first Qi message
                                // of the first valid certificate and to the start times of its
                                // first and last Qi messages; the SKIPPED length branches add no
                                // such mapping.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(objCheck_WPCqiPolicyExtn, lstValidAuthMsgs.First().QiMsgs.First().GlobalPktIndex,
                                        lstValidAuthMsgs.First().QiMsgs.First().dStartTime,
                                        lstValidAuthMsgs.First().QiMsgs.Last().dStartTime);
                            }

                            else
                            {
                                objCheck_WPCqiPolicyExtn.UpdateTestResult(TestResult.SKIPPED);
                                objCheck_WPCqiPolicyExtn.UpdateTestDesc(string.Format("Invalid Extensions.2.extnValue, received {0}, Expected 4 octets", fieldValueExtnValue.Count));
                                testobj.AddTest(objCheck_WPCqiPolicyExtn);
                            }
                        }
                        else
                        {
                            // Reached when extnValue is empty (count 0); the description reports
                            // that count against the expected four octets.
                            objCheck_WPCqiPolicyExtn.UpdateTestResult(TestResult.SKIPPED);
                            objCheck_WPCqiPolicyExtn.UpdateTestDesc(string.Format("Invalid Extensions.2.extnValue, received {0}, Expected 4 octets", fieldValueExtnValue.Count));
                            testobj.AddTest(objCheck_WPCqiPolicyExtn);
                        }
                    }
                    else
                    {
                        // A valid certificate message exists but its MfrCertificate element could
                        // not be decoded, so the timing below is still mapped from that message.
                        objCheck_WPCqiPolicyExtn.UpdateTestResult(TestResult.SKIPPED);
                        objCheck_WPCqiPolicyExtn.UpdateTestDesc("Tester unable to capture Manufacturer Certificate message");
                        testobj.AddTest(objCheck_WPCqiPolicyExtn);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(objCheck_WPCqiPolicyExtn, lstValidAuthMsgs.First().QiMsgs.First().GlobalPktIndex,
                                        lstValidAuthMsgs.First().QiMsgs.First().dStartTime,
                                        lstValidAuthMsgs.First().QiMsgs.Last().dStartTime);
                    }
                }
                else
                {
                    // No valid certificate was found, so no packet index or timing is mapped for
                    // this sub-result.
                    objCheck_WPCqiPolicyExtn.UpdateTestResult(TestResult.SKIPPED);
                    objCheck_WPCqiPolicyExtn.UpdateTestDesc("Tester unable to capture Certificate message");
                    testobj.AddTest(objCheck_WPCqiPolicyExtn);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return Passed;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elementsMessages = new List<StatusMessageElement> { };
            // A single status element carrying the texts for the received and not-received states
            // of communication with the BSUT.
            StatusMessageElement element = (new StatusMessageElement(MsgType.A, false, 1, MsgDecodedEnum.BSUT_Type_Colvsdoll, null)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!",
            });
            elementsMessages.Add(element);
            return new StatusMessage(elementsMessages, 3);
        }
    }
}
