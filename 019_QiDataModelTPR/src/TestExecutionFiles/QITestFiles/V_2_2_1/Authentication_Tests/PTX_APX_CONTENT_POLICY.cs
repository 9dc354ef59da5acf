/*
 * Captures one authentication exchange on the 6.78 uH coil and checks that the wpc-qi-policy
 * extension value in the first valid Manufacturer CA certificate ends in the bytes 00 00 00 03.
 * ExecuteTestcase starts the service and starts the run. It then begins reading, triggers
 * intervention, waits against the checklist built by AddStatusMsgs, and stores the captured
 * packets as one QIvalidationhelper. ValidateTest hands that first capture to ValidateSubTest,
 * which reads certificates from the stream server's AuthMsgList, decodes the certificate and adds
 * one sub-result to the test result object.
 */
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Authentication_Tests
{
    class PTX_APX_CONTENT_POLICY : TCExecutionAbstract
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
            bool ret_value = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes a session but captures nothing.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, QIDataPackets.Extensions.Standard);
            if (testCase.TestResultObject.m_IsSelected)
            {

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType._6_78uHCoil, false, true);
                // Starts the authentication-section run for spec V2_2_1 with no custom payload
                // (null).
                ObjComm.StartTestCase_V_1_3(1, CoilType._6_78uHCoil, SectionID.AuthenticationTestsTPR, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V2_2_1);
                // Reading is started before intervention, so packets sent as a result of the
                // intervention fall inside the capture.
                ObjComm.Pol_UserInteractions(TestAction.StartReadingData, CoilType._6_78uHCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Intervention, CoilType._6_78uHCoil, true, true);
                // Waits until the AddStatusMsgs checklist is met or the _5_MinutesDelay limit
                // passes; the next line runs either way, so a timed-out wait still stores whatever
                // packets arrived.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This is the only place in the class that fills the list, and ValidateTest reads
                // only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType._6_78uHCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return ret_value;
        }

        public override bool ValidateTest()
        {
            bool ret_value = false;
            try
            {
                // Within this class the list is filled only by a selected run of ExecuteTestcase,
                // so an empty list means nothing was captured.
                if (qIvalidationhelpers.Count > 0)
                {

                    QITestResult tc = testCase.TestResultObject;
                    // An INCOMPLETE result is moved to PENDING and the certificate check is
                    // skipped; any other state, including a result left from an earlier pass, goes
                    // on to ValidateSubTest.
                    if (tc.TestResult == TestResult.INCOMPLETE)
                        tc.TestResult = TestResult.PENDING;
                    else
                        ValidateSubTest(tc, qIvalidationhelpers[0]);

                }
                else
                {
                    // A FAIL already recorded is kept, and any other result is replaced by Error
                    // with a re-run message.
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",-1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and swallowed, so the test result
                // keeps whatever state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, MethodBase.GetCurrentMethod().Name + ex);
            }
            return ret_value;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool ret_value = false;
            try
            {
                // Every branch below gives this sub-result a result and adds it to testobj, unless
                // an exception jumps to the catch first.
                QITestResult testcase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify extnValue sub-object of the wpc-qi-policy extension (policy value)", 4);
                List<AuthMsg> authMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // When GetValidCertificates returns null or an empty list, the else branch reports
                // that no certificate message was captured.
                List<AuthMsg> Validcertificates = ObjComm.objhelper.GetValidCertificates(authMsgs);
                if (Validcertificates != null && Validcertificates.Count > 0)
                {
                    // Only the first valid certificate is examined; later ones are ignored.
                    var qidata = ObjComm.objhelper.GetQIdecodedElement(Validcertificates.First().msgElements, MsgDecodedEnum.ManufacturerCACert);
                    if (qidata != null)
                    {
                        //Create the DOM for cert
                        ManufacturerCACert validcert = new ManufacturerCACert();
                        validcert.UpdateCertificateFields(qidata.PayloadBytes);

                        // If no field is named PolicyValueWPCResult, Find returns null and reading
                        // Value throws, so the catch logs it and no sub-result is added.
                        var cfield = validcert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.PolicyValueWPCResult).Value;

                        if (cfield.Count > 0)
                        {
                            byte[] expectedPolicy = new byte[] { 0x00, 0x00, 0x00, 0x03 };
                            // Only the trailing four bytes are compared. For example, a six-byte
                            // value 0A 0B 00 00 00 03 skips two bytes and leaves 00 00 00 03, so
                            // it matches, while a value ending 00 00 00 01 does not.
                            bool policyMatches = cfield.Count >= expectedPolicy.Length && cfield.Skip(cfield.Count - expectedPolicy.Length).SequenceEqual(expectedPolicy);
                            // Lengths 4 through 6 are accepted. A 3- or 7-byte value goes to Error
                            // even if its tail would match.
                            if (cfield.Count >= 4 && cfield.Count <= 6)
                            {
                                if (policyMatches)
                                {
                                    testcase.UpdateTestResult(TestResult.PASS);
                                    // The received value can be written as a fixed string because
                                    // policyMatches has already proven the last four bytes are 00
                                    // 00 00 03.
                                    testcase.UpdateTestDescWithoutDecimalRounding("The extnValue sub-object of the wpc-qi-policy extension contains bits zero and one set (b0, b1), as required\nExpected Value: The two least significant bits should be set 0x00 00 00 03\nReceived Value: 0x00 00 00 03", -1);
                                }
                                else
                                {
                                    testcase.UpdateTestResult(TestResult.FAIL);
                                    // Prints the last four bytes as two-digit hex separated by
                                    // spaces; a value ending 00 00 00 01 is shown as 0x00 00 00
                                    // 01.
                                    testcase.UpdateTestDescWithoutDecimalRounding("The extnValue sub-object of the wpc-qi-policy extension does not contain both bits zero and one set (b0, b1), which is required\nExpected Value: The two least significant bits should be set 0x00 00 00 03\nReceived Value: 0x" + string.Join(" ", cfield.Skip(Math.Max(0, cfield.Count - 4)).Select(b => b.ToString("X2"))), -1);
                                }
                                testobj.AddTest(testcase, true);
                                AuthMsg firstCertificate = Validcertificates.First();
                                // Links the sub-result to the first certificate's packets: the
                                // global index of its first Qi message and the start times of its
                                // first and last messages.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testcase, firstCertificate.QiMsgs.First().GlobalPktIndex, firstCertificate.QiMsgs.First().dStartTime, firstCertificate.QiMsgs.Last().dStartTime);
                            }
                            else
                            {
                                // An out-of-range length is reported as Error rather than FAIL,
                                // and no packet timing is mapped for it.
                                testcase.UpdateTestResult(TestResult.Error);
                                testcase.UpdateTestDesc(string.Format("Invalid Extensions.2.extnValue, received {0}, Expected 4 octets", cfield.Count), -1);
                                testobj.AddTest(testcase, true);
                            }
                        }
                        else
                        {
                            // An empty value, Count 0, is reported the same way with 0 as the
                            // received length.
                            testcase.UpdateTestResult(TestResult.Error);
                            testcase.UpdateTestDesc(string.Format("Invalid Extensions.2.extnValue, received {0}, Expected 4 octets", cfield.Count), -1);
                            testobj.AddTest(testcase, true);
                        }
                    }
                    else
                    {
                        testcase.UpdateTestResult(TestResult.Error);
                        // A valid certificate was found but its ManufacturerCACert element could
                        // not be decoded; timing is still mapped to that certificate's packets.
                        testcase.UpdateTestDesc("Tester unable to capture Manufacturer Certificate message", -1);
                        testobj.AddTest(testcase, true);
                        AuthMsg firstCertificate = Validcertificates.First();
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testcase, firstCertificate.QiMsgs.First().GlobalPktIndex, firstCertificate.QiMsgs.First().dStartTime, firstCertificate.QiMsgs.Last().dStartTime);
                    }
                }
                else
                {
                    testcase.UpdateTestResult(TestResult.Error);
                    testcase.UpdateTestDesc("Tester unable to capture Certificate message", -1);
                    testobj.AddTest(testcase, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, MethodBase.GetCurrentMethod().Name + ex);
            }
            // ret_value is never set to true, so the verdict is carried only by the sub-result
            // added to testobj.
            return ret_value;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsmsgs = new List<StatusMessageElement>();


            // The single element watches for one Control_Error message. The two strings set below
            // are the texts for the received and the not-yet-received states.
            StatusMessageElement mlaxmsgelem = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NONE);
            mlaxmsgelem.strReceivedExpData = "Tester established Communication with BSUT.";
            mlaxmsgelem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            stsmsgs.Add(mlaxmsgelem);
            StatusMessage stsmsg = new StatusMessage(stsmsgs, 3);
            return stsmsg;
        }
    }
}
