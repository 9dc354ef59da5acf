/*
 * Runs a configuration-response check. The test case starts with the Auo coil, the coil is put on
 * and removed, and the run waits for a Configuration packet from the tester and an ACK from the
 * unit under test before the capture is stored under Auo. ValidateSubTest finds the Configuration
 * packet in the Identification and Configuration phase, uses GetQImessageResponse to find the
 * response to it, and grades both the response type and its timing. An ACK passes the response
 * check, and T_Response passes only between 3 and 10 ms inclusive. A NACK passes only when the
 * packet just before it by global index is an ACK, and any other type fails. Up to three
 * sub-results are added, in order: packet, response, timing.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{ 
     internal class TEST_PTX_CPX_CFG_S06_EPX_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            bool retVal = true;
            return retVal;
        }
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //_________________Required Pre-Validations are done__________
                //Call Start_testcase and wait for the validation messages
                ObjComm.StartTestCase_V_1_3((int)V1_3.TestCaseNo_Enum.PTX_CPX_CFG_S06_EPX_001, CoilType.Auo, SectionID.FULL_POWER, false, true, null);
                ObjComm.Pol_UserInteractions(TestAction.put, CoilType.Aui, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.remove, CoilType.Auo, true, true, false);
                // Waits on the two elements from AddStatusMsgs, so both the Configuration packet
                // and the ACK are expected within the one-minute delay parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The helper is stored under Auo, and ValidateTest reads only this first one.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.APP, CoilType.Auo));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the current TestResult back through UpdateTestResult after ValidateSubTest
                // has added up to three sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No helper means there is no capture to grade, so the whole case is NOT_EXECUTED.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal; ;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            try
            {
                QITestResult QI_TT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 1);
                QITestResult QI_TR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response",2);
                // The third sub-result holds the timing and is added only on the ACK path or on
                // the NACK path with an ACK just before it.
                QITestResult QI_T_Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response", 3);

                // Looks up the Identification and Configuration phase with the arguments 0 and 3;
                // null marks QI_TT NOT_EXECUTED with the phase-entry message.
                QIPhaseControl qIconfiguration = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 3, MsgType.NUL);
                if (qIconfiguration != null)
                {
                    // Looks for the Configuration packet with 1 as the last argument; null marks
                    // QI_TT NOT_EXECUTED, and no response check is added.
                    QIMsg expected = ObjComm.objhelper.GetExpectedPacketfromPhase(qIconfiguration, MsgType.Configuration, 1);     //GetExpectedPacketfromPhase
                    if (expected != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TT, expected.GlobalPktIndex, expected.dStartTime, expected.dStopTime);
                        QI_TT.UpdateTestResult(TestResult.PASS);
                        // The packet check is added as PASS before the response is graded, so it
                        // stands whatever the response turns out to be.
                        qITest.AddTest(QI_TT, true);
                        // Searches the captured messages for the response to this Configuration
                        // packet, matching on decoded message type; null gives a NOT_EXECUTED
                        // response result.
                        QIMsg data = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, expected, MsgDecodedEnum.MsgTypeDecode);   //acktypes
                        
                        double time_ = 0;
                        if (data != null)
                        {
                            QIMsg ack_pkt;
                            switch (data.msgType)
                            {
                                case MsgType.ACK:
                                    {
                                        QI_TR.UpdateTestResult(TestResult.PASS);
                                        QI_TR.UpdateTestDesc("Response received for CFG packet is " + data.msgType.ToString(), -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TR, data.GlobalPktIndex, data.dStartTime, data.dStopTime);
                                        qITest.AddTest(QI_TR, true);
                                        // Converts the gap in seconds between the end of the
                                        // Configuration packet and the start of the ACK into
                                        // milliseconds; for example, a stop at 1.2000 s and a
                                        // start at 1.2065 s give 6.5 ms.
                                        time_ = (data.dStartTime - expected.dStopTime) * 1000;
                                        // The two times passed are the ACK's start and the
                                        // Configuration packet's stop, whereas the NACK branch
                                        // passes the response's own start and stop.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_T_Response, data.GlobalPktIndex, data.dStartTime, expected.dStopTime);
                                        // The gap is recorded in milliseconds in the case's
                                        // measurement list before the window check, so it is kept
                                        // whether it passes or fails.
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppEnum.MeasurementType_C3_TPR.meas_t_response, data != null ? data.dStartTime.ToString() : null, time_, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                                        // An inclusive window: 3 ms and 10 ms pass, 6.5 ms passes,
                                        // while 2.5 ms and 10.2 ms fail.
                                        if (time_ >= 3 && time_ <= 10) 
                                        {
                                            QI_T_Response.UpdateTestResult(TestResult.PASS);
                                            QI_T_Response.UpdateTestDesc("Measured T_Response is " + StaticHelpers.FormatTime(time_, Units.MILLI), -1);
                                            qITest.AddTest(QI_T_Response, true);
                                        }
                                        else
                                        {
                                           QI_T_Response.UpdateTestResult(TestResult.FAIL);
                                            QI_T_Response.UpdateTestDesc("Measured T_Response is " + StaticHelpers.FormatTime(time_, Units.MILLI), -1);
                                            qITest.AddTest(QI_T_Response, true);
                                        }
                                        break;
                                    }
                                //BSUT Response for CFG packet - NACK
                                case MsgType.NACK:
                                    {
                                        // For a NACK, the packet one global index earlier is
                                        // fetched; only an ACK there counts as a valid response.
                                        ack_pkt = ObjComm.objhelper.GetQIMessageByIndex(data.GlobalPktIndex - 1, qIvalidationhelper);
                                        if (ack_pkt != null)
                                        {
                                            if (ack_pkt.msgType == MsgType.ACK)
                                            {
                                                QI_TR.UpdateTestDesc("BSUT Response ACK packet received for CFG packet", -1);
                                                QI_TR.UpdateTestResult(TestResult.PASS);
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TR, ack_pkt.GlobalPktIndex, ack_pkt.dStartTime, ack_pkt.dStopTime);
                                                qITest.AddTest(QI_TR, true);
                                                // The timing is still measured from the start of the
                                                // NACK packet, not from the earlier ACK, against the
                                                // Configuration packet's stop time.
                                                time_ = (data.dStartTime - expected.dStopTime) * 1000;
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(QI_T_Response, data.GlobalPktIndex, data.dStartTime, data.dStopTime);
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(AppEnum.MeasurementType_C3_TPR.meas_t_response, data != null ? data.dStartTime.ToString() : null, time_, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                                                QI_T_Response.UpdateTestResult(TestResult.PASS);
                                                QI_T_Response.UpdateTestDesc("Measured T_Response is " + StaticHelpers.FormatTime(time_, Units.MILLI), -1);
                                                qITest.AddTest(QI_T_Response, true);
                                            }
                                            else
                                            {
                                                // A packet other than an ACK before the NACK fails
                                                // the response check, and no T_Response sub-result
                                                // is added.
                                                QI_TR.UpdateTestResult(TestResult.FAIL);
                                                QI_TR.UpdateTestDesc("BSUT Response CFG Nack packet " + data.msgType.ToString(), -1);
                                                qITest.AddTest(QI_TR, true);
                                            }
                                        }
                                        else
                                        {
                                            // No packet at the previous index leaves the response
                                            // NOT_EXECUTED, and no timing is recorded.
                                            QI_TR.UpdateTestResult(TestResult.NOT_EXECUTED);
                                            QI_TR.UpdateTestDesc("Coil settling issue identified.Unable to get response packet related to CFG packet ", -1);
                                            qITest.AddTest(QI_TR, true);
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        // Any response type other than ACK or NACK fails, and no
                                        // timing is measured.
                                        QI_TR.UpdateTestDesc("BSUT Response with packet of type " + data.msgType.ToString() + ", CFG packet Wrongly handled", -1);
                                        QI_TR.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(QI_TR, true);
                                        break;
                                    }

                            }
                        }
                        else
                        {
                            // Without a matched response, only the packet check and this
                            // NOT_EXECUTED response result are reported.
                            QI_TR.UpdateTestResult(TestResult.NOT_EXECUTED);
                            QI_TR.UpdateTestDesc("Could not find related response packet for the CFG packet", -1);
                            qITest.AddTest(QI_TR, true);
                        }
                    }
                    else
                    {
                        QI_TT.UpdateTestDesc("Tester unable to send Configuration packet", -1);
                        QI_TT.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest.AddTest(QI_TT, true);
                    }
                }
                else
                {
                    QI_TT.UpdateTestDesc("BSUT unable to enter into configuration Phase with response of CFG, Verify the setup and rerun", -1);
                    QI_TT.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(QI_TT, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; sub-results already added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            return retVal;
        }
        /// <summary>
        /// Builds two wait elements: a Configuration packet numbered 1 and an ACK numbered 2, with
        /// 2 passed to StatusMessage where the single-element tests pass 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MsgTypeDecode);
            sme.strReceivedExpData = "Tester sent Configuration packet.";
            sme.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMsgElements.Add(sme);
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.ACK, false, 2, MsgDecodedEnum.MsgTypeDecode);
            sme1.strReceivedExpData = "BSUT sent ACK response for CFG packet.";
            sme1.strNotreceivedExpData = "Tester yet to send ACK response for CFG data packet, please adjust the coil!";
            statusMsgElements.Add(sme1);
            StatusMessage statusMessage = new StatusMessage(statusMsgElements, 2);
            return statusMessage;
        }
    }
}
