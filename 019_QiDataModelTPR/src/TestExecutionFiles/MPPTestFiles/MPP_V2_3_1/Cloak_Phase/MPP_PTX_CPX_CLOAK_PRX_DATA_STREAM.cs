/*
 * Checks that after a Cloak exit the tester's GET_CERTIFICATE request is acknowledged by the PTx
 * with SDSR messages and answered with a certificate. ExecuteTestcase starts a capture service,
 * runs the cloak-phase test on the Q5_TX coil, prompts for a cloak exit and for placing the coil,
 * then stores the collected messages as one helper entry. ValidateSubTest splits the
 * authentication message list at the stop time of the cloak-exit assertion message and fills two
 * sub-results, one for the request acknowledgement and one for the certificate response.
 * ValidateSDSRAck and ValidateCertificateHeader each write a verdict and a message mapping to one
 * of them.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Digital_Ping;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Cloak_Phase;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements;
using QiDataResultsModel;
using MPP_PTX_POW_Cloak_Ping_360kHz_HPM = QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping.MPP_PTX_POW_Cloak_Ping_360kHz_HPM;
using MPP_PTX_POW_Cloak_Ping_360kHz_CPM = QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping.MPP_PTX_POW_Cloak_Ping_360kHz_CPM;
using PacketModuleLib;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Cloak_Phase
{
    public class MPP_PTX_CPX_CLOAK_PRX_DATA_STREAM : TCExecutionAbstract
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
            bool _executionstatus = false;



            // Passed as the first argument of startTestCase_MPP_25W for the cloak-phase run.
            byte Trans_CloakExit = 2;

            //CloakExit
            ObjComm.Start_Service(testCase.TestId, null, false, (int)AppFrameWork.TestCaseCapturingMethod.MPP_Services);

            // When the test is not selected no helper entry is added, and ValidateTest then
            // records Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil_in_Test = AppFrameWork.CoilType.Q5_TX;


                ObjComm.startTestCase_MPP_25W(Trans_CloakExit,
                    coil_in_Test,
                    AppFrameWork.MPP_TestCase_Phase_25W.Cloak_Phase_Test,
                    true,
                    true);

                //Cyclewait for CloakExit
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.GiveCloakExit, AppFrameWork.CoilType.QCOILV15_TX_independent, true, true, false);
                //Cyclewait for Q5.5
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlaceCoil, coil_in_Test, true, true, false);

                // The message wait starts only after both prompts above have returned.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount,  new StatusMessage(new List<StatusMessageElement>(), (int)AppFrameWork.CapturingStatusMassege.NA));

                // The entry built here is the QiPktData whose assertion messages and Qi messages
                // ValidateSubTest searches for the cloak exit and the acknowledgements.
                qIvalidationhelpers.Add(new QIvalidationhelper(
                                                  ObjComm.Getupdatedmsgs(),
                                                  AppFrameWork.ComplianceSubtestEnum.Main,
                                                  coil_in_Test
                                                  ));
            }
            // Runs whether or not the test was selected, matching the Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return _executionstatus;
        }


        public override bool ValidateTest()
        {
            bool _validitystatus = false;
            // Unlike the authentication tests, an empty list always becomes Error, even over an
            // earlier FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate message content and update sub testcase verdicts mapping messages
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result ValidateSubTest left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            // Returns the initial false; ValidateSubTest's return value is not read.
            return _validitystatus;
        }

        /// <summary>
        ///   PTx DUT ensures SDSR / ACK to all SDSP/ SA_LIST / SA_NOTIFICATION / SA_DATA
        ///   TPR initiates GET_CERTIFICATE request in the SDSP/ SA_LIST / SA_NOTIFICATION / SA_DATA   - Supported
        ///   Then PTx DUT retransmit the SDSR / ACK to the GET_CERTIFICATE
        ///   The second GET_CERTIFICATE message payload shall contains 0x12 which is Header type 18 = Certificate
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _validitystatus = false;
            // _itest1 holds the request acknowledgement verdict and _itest2 the certificate
            // verdict; the finally block adds both to testobj on every path, including the early
            // returns.
            QITestResult _itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GET_CERTIFICATE request after Cloak Exit", (int)AppFrameWork.QITestResultsIndex.REQUEST);
            QITestResult _itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CERTIFICATE response after Cloak Exit", (int)AppFrameWork.QITestResultsIndex.RESPONSE);
            try
            {
                // Authentication messages come from the stream service on ObjComm, while the cloak
                // exit is taken from the captured QiPktData.
                List<AuthMsg> authmsgs = ObjComm.m_StrmSrv.AuthMsgList;

                // Only the first MPP_CLOAK_EXIT assertion message is used; its stop time is the
                // dividing point for everything below.
                AssersionMsg cloak_exit = QiPktData.FWassersionMsgs.Find(x => x.msgType == AppFrameWork.QiMsgEnumID.MPP_CLOAK_EXIT);

                //--------------verify the device send GET_CERTIFICATE packet as pre condition to verify
                if (cloak_exit == null)
                {
                    var result = "Cloak exit sequence not found.";
                    // Without a cloak exit neither check can be judged, so both sub-results become
                    // Error rather than FAIL.
                    UpdateIncnclusiveWithDescription(_itest1, _itest2, result);
                    return _validitystatus;
                }

                // Messages starting before the cloak exit ends only serve as a precondition that
                // the tester sent a request; they are not checked further.
                var authmsginGETCERTIFICATE = authmsgs.FindAll(x => x.dStartTime < cloak_exit.dStopTime);

                if (authmsginGETCERTIFICATE == null || authmsginGETCERTIFICATE.Count == 0)
                {
                    var result = "TPR failed to send GET_CERTIFICATE request before Cloak. Verify setup and rerun.";
                    UpdateIncnclusiveWithDescription(_itest1, _itest2, result);
                    return _validitystatus;
                }
                // Both comparisons are strict, so a message starting exactly at the cloak exit
                // stop time, for example both at 1500, falls into neither list.
                var authmsginAfter = authmsgs.FindAll(x => x.dStartTime > cloak_exit.dStopTime);

                // Only the first GET_CERTIFICATE after the cloak exit is used; later ones are
                // ignored.
                var TPRAUTHMsginAfter = authmsginAfter.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);

                // The response is looked up only when a request exists; otherwise
                // LastCertificateResp stays null and the certificate check below fails.
                var LastCertificateResp = TPRAUTHMsginAfter != null ? ObjComm.objhelper.GetAuthMsgResponse(authmsginAfter, TPRAUTHMsginAfter) : null;

                //---Get Certifiate req after cloak exit
                if (TPRAUTHMsginAfter == null)
                {
                    // Without a GET_CERTIFICATE, the acknowledgement check falls back to every
                    // SDSP, SDSR or S_ADT-type message after the cloak exit; ValidateSDSRAck then
                    // looks only at the SDSRs among them.
                    List<QIMsg> SDSPACK = QiPktData.qIMsgs.FindAll(x => x.dStartTime > cloak_exit.dStopTime && (x.msgType == QiMsgEnumID.SDSP || x.msgType == QiMsgEnumID.SDSR || ObjComm.obj_MPPhelper.isS_ADT(x.msgType)));
                    if (SDSPACK == null || SDSPACK.Count <= 0)
                    {
                        // No such traffic means there is nothing to acknowledge, so the request
                        // check is Error, not FAIL.
                        _itest1.UpdateTestResult(TestResult.Error);
                        _itest1.UpdateTestDesc("TPR does not initiate GET_CERTIFICATE request after Cloak exit", -1);
                    }
                    else
                    {
                        ValidateSDSRAck(_itest1, SDSPACK);
                    }
                }
                else
                {
                    // With a request present, only the Qi messages belonging to that request are
                    // checked.
                    ValidateSDSRAck(_itest1, TPRAUTHMsginAfter.QiMsgs);
                }

                //---------------Validate CERTIFICATE after Cloak exit ------------------
                if (LastCertificateResp == null)
                {
                    // A missing response counts against the PTx as FAIL, unlike the setup problems
                    // above, which give Error.
                    _itest2.UpdateTestResult(TestResult.FAIL);
                    _itest2.UpdateTestDesc("PTx failed to respond with a valid CERTIFICATE.", -1);
                }
                else
                {
                    ValidateCertificateHeader(_itest2, LastCertificateResp);

                }



            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed; the finally block still adds both
                // sub-results with whatever verdict they had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                testobj.AddTest(_itest1, true);
                testobj.AddTest(_itest2, true);
            }
            return _validitystatus;
        }

        /// <summary>
        /// Gives both sub-results the same Error verdict and description; used only for setup
        /// problems found before any PTx behaviour can be judged.
        /// </summary>
        private void UpdateIncnclusiveWithDescription(QITestResult itest1, QITestResult itest2, string desc)
        {
            itest1.UpdateTestResult(TestResult.Error);
            itest1.UpdateTestDesc(desc, -1);

            itest2.UpdateTestResult(TestResult.Error);
            itest2.UpdateTestDesc(desc, -1);
        }


        /// <summary>
        /// Verify CERTIFICATE response after cloak exit
        /// The first byte of CERTIFICATE response starts with 0x12
        /// </summary>
        /// <param name="itest2"></param>
        /// <param name="certificate_response"></param>
        private void ValidateCertificateHeader(QITestResult itest2, AuthMsg certificate_response)
        {
            // Reads the decoded Type and Subtype elements of the certificate response.
            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(certificate_response.msgElements, AppFrameWork.MsgDecodedEnum.Type);

            QIMsgElement element1 = ObjComm.objhelper.GetQIdecodedElement(certificate_response.msgElements, AppFrameWork.MsgDecodedEnum.Subtype);

            // A pass needs Type 1 and Subtype 2, which the mapping text reports as header 0x12;
            // any other pair is a FAIL.
            if (element.ParamValue == 1 && element1.ParamValue == 2)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                // Maps the verdict to the response's first Qi message, or to the default null when
                // it has none.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, certificate_response.QiMsgs.FirstOrDefault(), "Certificate response starts with header 0x12");
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, certificate_response.QiMsgs.FirstOrDefault(), "Certificate response does not starts with header 0x12");
            }

        }


        /// <summary>
        // PTx DUT to Respond with SDSR ACK
        // TPR initiates GET_CERTIFICATE request in the SDSP / SA_LIST / SA_NOTIFICATION / SA_DATA
        // Then PTx DUT retransmit the SDSR / ACK to the GET_CERTIFICATE
        // The second GET_CERTIFICATE message payload shall contains 0x12 which is Header type 18 = Certificate
        /// </summary>
        /// <param name="itest1"></param>
        /// <param name="authMsginGETCERTIFICATE"></param>
        private void ValidateSDSRAck(QITestResult itest1, List<QIMsg> authMsginGETCERTIFICATE)
        {

            // Starts as true; it is cleared when the list holds no SDSR at all or a bad one.
            bool _sdsrackstatus = true;
            // Only SDSR messages are judged; any SDSP or S_ADT messages in the list are dropped
            // here.
            List<QIMsg> sdsrmsgs = authMsginGETCERTIFICATE.FindAll(x => x.msgType == AppFrameWork.QiMsgEnumID.SDSR);
            if (sdsrmsgs.Count == 0)
            {
                _sdsrackstatus = false;
                // Having no SDSR at all is a FAIL, mapped to the first message of the list.
                itest1.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, authMsginGETCERTIFICATE.FirstOrDefault(),
                    "PTx DUT did not send any SDSR/ACK to the request messages after Cloak exit.");
            }

            foreach (QIMsg qi in sdsrmsgs)
            {
                // The list holds only SDSRs, so the decoded Type value decides: 0 counts as an
                // acknowledgement and any other value fails.
                if (qi.msgType != QiMsgEnumID.SDSR || qi.iMsgElements.GetMsgElement(MsgDecodedEnum.Type).DecodedVal != 0)
                {
                    _sdsrackstatus = false;
                    itest1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qi,
                        "PTx DUT does not correctly acknowledge the retransmitted GET_CERTIFICATE request after Cloak exit." +
                        "\nReceived " + EnumHelper.GetEnumDescription(qi.msgType) + "/" + qi.iMsgElements.GetMsgElement(MsgDecodedEnum.Type).ElementDes + " at " + UnitFormatter.FormatValue(qi.dStartTime, Measurement_Unit.MilliSec));
                    // Stops at the first bad SDSR. Example: Types 0, 0, 3 set PASS twice, then
                    // FAIL on the third, and the loop ends with the status false.
                    break;
                }
                else
                {
                    _sdsrackstatus = true;
                    // Each good SDSR sets PASS again; because of the break, a FAIL is never
                    // followed by a PASS.
                    itest1.UpdateTestResult(TestResult.PASS);
                }
            }

            // The summary mapping spans from the start of the first message to the end of the last
            // message in the given list, using the first SDSR's packet index or 0.
            if (_sdsrackstatus)
            {
                // Runs only when at least one SDSR was found and every one acknowledged.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, sdsrmsgs?.FirstOrDefault()?.GlobalPktIndex ?? 0, authMsginGETCERTIFICATE.FirstOrDefault().dStartTime, authMsginGETCERTIFICATE.LastOrDefault().dStopTime,
                    "PTx DUT responded with SDSR/ACK to all request messages in GET_CERTIFICATE.");
            }
        }
    }
}
