/*
 * Runs and grades a negotiation-phase check in which the tester sends a GRQ data packet right
 * after an SRQ data packet, and the unit under test must acknowledge it. ExecuteTestcase
 * configures the test with a decoded byte list plus one extra byte, prompts the operator, waits
 * for the expected message, and stores the captured messages in qIvalidationhelpers. ValidateTest
 * passes the first captured list to ValidateSubTest. ValidateSubTest records up to two numbered
 * sub-results: whether a qualifying GRQ was seen, and whether the reply to it was an ACK.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_GRQ_007 : TCExecutionAbstract
    {


        /// <summary>
        /// Start_Service and Stop_Service bracket the run, so the service is stopped even when the
        /// test case is not selected. The returned flag stays false; the captured data reaches
        /// ValidateTest through qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool success = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false,223);
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<byte> adder = new List<byte>();
                // The returned list replaces the empty one created above, so the extra byte has to
                // be appended after this call.
                adder = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Tester_Sends_Legacy_Alert_Packets);
                adder.Add(4);//Add extra byte for Selecting Message from Config file

                //Testcase Information 
                ObjComm.StartTestCase_V_1_3(30, CoilType.NegotiationCoil, SectionID.CPx_Sec_9, false, true, adder, false, -1, true, 0, false, false, -1, QISpecVersion.v1_4);

                //Negotiation Configuration 
                ObjComm.Pol_UserInteractions(TestAction.MSG_DETECTION_START, CoilType.PTMDisplayCoil, true, true, false);

                // This prompt comes after MSG_DETECTION_START, so detection is already running
                // when the SRQ packet is requested.
                ObjComm.Pol_UserInteractions(TestAction.TESTER_SENDS_SRQ_DATA_PACKET, CoilType.NegotiationCoil, true, true);

                // Waits for the message described by AddStatusMsgs, bounded by the two-minute
                // timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                // Only one helper is added and ValidateTest reads index 0; if the test is not
                // selected the list stays empty and validation aborts.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DIGITALPING, CoilType.NegotiationCoil));


            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return success;
        }
        public override bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        /// <summary>
        /// Sub-result 1 is added whenever the search finishes, and sub-result 2 only when a
        /// qualifying GRQ was found. The outcome lives in these sub-results, not in the returned
        /// flag. Exceptions are logged and swallowed, so any sub-result added before a throw stays
        /// in qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;


            try
            {
                //General Requirements Qi Spec R1.0:  1st Test
                QiDataResultsModel.QITestResult packetBasedTest = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + TestcaseMappingProperties.TestID_StartProcedure + TestcaseMappingProperties.TestID_PacketVerification, 1);

                //General Requirements Qi Spec R1.0:  2nd Test
                QiDataResultsModel.QITestResult responseBasedTest = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + TestcaseMappingProperties.TestID_StartProcedure + TestcaseMappingProperties.TestID_ResponseVerification, 2);
                // Candidates are the General_Request messages in capture order, and the loop keeps
                // the first one that meets both checks below.
                var QIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request);
                QIMsg generalRequestConfigMsg = null;
                foreach (var QIMsg in QIMsgs)
                {
                    // First check: the POINTER element must decode to 0x04, the same value
                    // appended to adder during execution.
                    var requestDecode = ObjComm.objhelper.GetQIdecodedElement(QIMsg.iMsgElements, MsgDecodedEnum.POINTER);
                    if (requestDecode.DecodedVal == 0x04)
                    {
                        // Second check: the nearest earlier SR data packet must exist and its ID
                        // selection must decode to 2. Because of the null-conditional tests, a
                        // missing packet or element just rejects the candidate.
                        var prevDataMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SR, MsgCategory.DATA_PACKET, 0, QIMsg.iMsgInd);
                        if (prevDataMsg?.msgType == MsgType.SR)
                        {
                            var dataPktDecode = ObjComm.objhelper.GetQIdecodedElement(prevDataMsg.iMsgElements, MsgDecodedEnum.ID_SELECTION_DECODE);
                            if (dataPktDecode?.DecodedVal == 2)
                            {
                                generalRequestConfigMsg = QIMsg;
                                break;
                            }
                        }
                    }
                }

                // Example: a capture of SR (selection 2), then GRQ (pointer 0x04), then ACK passes
                // both sub-results. With no qualifying GRQ, only sub-result 1 is recorded, as
                // Aborted.
                if (generalRequestConfigMsg != null)
                {
                    packetBasedTest.UpdateTestResult(TestResult.PASS);
                    packetBasedTest.UpdateTestDesc($"Tester sent GRQ data packet at {generalRequestConfigMsg.dStartTime.FormatTime()}");
                    var prevDataMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SR, MsgCategory.DATA_PACKET, 0, generalRequestConfigMsg.iMsgInd);
                    if (prevDataMsg.msgType == MsgType.SR)
                        packetBasedTest.UpdateTestDesc("GRQ data packet is sent next immediate to SRQ/rpr packet");
                    else
                        packetBasedTest.UpdateTestDesc("GRQ data packet is not sent next immediate to SRQ/rpr packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(packetBasedTest, generalRequestConfigMsg.GlobalPktIndex, generalRequestConfigMsg.dStartTime, generalRequestConfigMsg.dStopTime);
                    qITest.AddTest(packetBasedTest);


                    if (generalRequestConfigMsg != null)
                    {
                        // The reply to the chosen GRQ is looked up in the full capture using the
                        // ALERT_RESPONSE decode.
                        var generalAlertResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, generalRequestConfigMsg, MsgDecodedEnum.ALERT_RESPONSE);
                        if (generalAlertResponse != null)
                        {
                            // Only an ACK passes; any other reply type fails, and a missing reply
                            // aborts sub-result 2.
                            if (generalAlertResponse.msgType == MsgType.ACK)
                                responseBasedTest.UpdateTestResult(TestResult.PASS);
                            else
                                responseBasedTest.UpdateTestResult(TestResult.FAIL);
                            responseBasedTest.UpdateTestDesc($"Response for GRQ packet is {generalAlertResponse.msgType}");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(responseBasedTest, generalAlertResponse.GlobalPktIndex, generalAlertResponse.dStartTime, generalAlertResponse.dStopTime);
                        }
                        else
                        {
                            responseBasedTest.UpdateTestResult(TestResult.Aborted);
                            responseBasedTest.UpdateTestDesc("No response was generated for GRQ packet");
                        }
                    }
                    else
                    {
                        responseBasedTest.UpdateTestDesc($"Tester unable to send GRQ packet ,Verify the setup and rerun");
                        responseBasedTest.UpdateTestResult(TestResult.Aborted);
                    }
                    qITest.AddTest(responseBasedTest);
                }
                else
                {
                    packetBasedTest.UpdateTestDesc("Tester unable to send GRQ data packet next immediate to SRQ/rpr packet, Verfy the setup and rerun.");
                    packetBasedTest.UpdateTestResult(TestResult.Aborted);
                    qITest.AddTest(packetBasedTest);

                }




            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> " + "ValidateTest()" + ex.ToString());
            }
            return status;
        }

        /// <summary>
        /// Builds the single element watched while waiting: a General_Request whose reply uses the
        /// ALERT_RESPONSE decode, with the texts shown once it arrives or while it is still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMgs = new List<StatusMessageElement>();
            StatusMessageElement statusMg = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.ALERT_RESPONSE);
            statusMg.strReceivedExpData = "Tester sent GRQ/null data packet.";
            statusMg.strNotreceivedExpData = "Tester yet to send GRQ/null data packet, please adjust the coil!";
            statusMgs.Add(statusMg);
            return new StatusMessage(statusMgs, 1);
        }

        /// <summary>
        /// No setup runs before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without performing any check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
