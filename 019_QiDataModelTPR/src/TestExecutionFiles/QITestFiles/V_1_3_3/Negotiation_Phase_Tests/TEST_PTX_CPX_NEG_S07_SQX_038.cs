/*
 * Runs one negotiation-phase check for the Proprietary/7 (Prw_7) packet. ExecuteTestcase gives
 * StartTestCase_V_1_3 a payload headed by byte 0x78 and power-cycles the receiver. It then waits
 * for the Prw_7 packet named in AddStatusMsgs and stores the capture in qIvalidationhelpers.
 * ValidateTest passes the first stored capture to ValidateSubTest, which finds a Prw_7 that
 * GetPrevQImessage links to a CFG_ep packet and grades the reply to it. Verdicts are recorded on
 * QITestResult objects rather than in the boolean returns, and validation depends on the capture
 * saved by ExecuteTestcase.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_038: TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool brtn = false;
            // Stop_Service at the end runs for selected and unselected cases alike, so the service
            // is started and stopped once per call.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // When the case is not selected, no helper is added, and ValidateTest reports
            // NotTested with a setup hint.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // 0x78 is the first byte, and UpdatePayload(0x78) appends the remainder behind it.
                List<byte> lstPayLoad = new List<byte> { 0x78 };
                lstPayLoad.AddRange(ObjComm.objhelper.UpdatePayload(0x78));
                ObjComm.StartTestCase_V_1_3(9, CoilType.C1, SectionID.REGULATOR, false, true, lstPayLoad, false, -1, true, 0, false, false);
                // The power cycle follows the setup call, and waitforvalidMsgs runs only after
                // power-up, so the captured messages come from after the power cycle.
                ObjComm.Pol_UserInteractions(TestAction.POWERDOWN, CoilType.A1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.POWERUP, CoilType.C1, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs is wrapped with index 0 and coil C1; validation reads list entry
                // 0 only.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, CoilType.C1));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return brtn;
        }
        public override bool ValidateTest()
        {
            bool brtn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Both sub-results are attached to the case's own result object, and brtn takes
                // ValidateSubTest's return.
                brtn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return brtn;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool brtn = false;
            try
            {
                // The second sub-result, for the reply, is added only on the path where an
                // accepted Prw_7 exists.
                QITestResult qIResult0481 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/7 packet", 1);
                QITestResult qIResult0482 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Proprietary/7 packet", 2);
                
                QIMsg qIMsg0480 = null;
                // FindAll preserves capture order, so the earliest Prw_7 that passes the check
                // below is chosen.
                List<QIMsg> lstPrw7 = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Prw_7);
                foreach (QIMsg qIMsg in lstPrw7)
                {
                    // A candidate passes only if GetPrevQImessage, starting at its iMsgInd,
                    // returns a message typed CFG_ep; a null result moves on to the next
                    // candidate.
                    QIMsg prevqiMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.DATA, 0, qIMsg.iMsgInd);
                    if (prevqiMsg != null && prevqiMsg.msgType == MsgType.CFG_ep)
                    {
                        qIMsg0480 = qIMsg;
                        break;
                    }
                }
                if (qIMsg0480 != null)
                {
                    qIResult0481.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    qIResult0481.UpdateTestDesc("Tester sent Proprietary/7 data packet at " + StaticHelpers.FormatTime(qIMsg0480.dStartTime));
                    // The CFG_ep lookup is run again for the chosen packet to choose which
                    // description line to add.
                    QIMsg prevqiMsg0474 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.DATA, 0, qIMsg0480.iMsgInd);
                    if (prevqiMsg0474.msgType == MsgType.CFG_ep) qIResult0481.UpdateTestDesc("Proprietary/7 data packet is sent next immediate to CFG/ep packet");
                    else qIResult0481.UpdateTestDesc("Proprietary/7 data packet is not sent next immediate to CFG/ep packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult0481, qIMsg0480.GlobalPktIndex, qIMsg0480.dStartTime, qIMsg0480.dStopTime);

                    qITest.AddTest(qIResult0481, true);

                    if (qIMsg0480 != null)
                    {
                        // The reply search uses Invalid_Payload_0, the same decoded value as the
                        // Prw_7 entry in AddStatusMsgs.
                        QIMsg qIMsg0483 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg0480, MsgDecodedEnum.Invalid_Payload_0);
                        if (qIMsg0483 != null)
                        {
                            // PASS only for Continue_Pulse_or_Failure; FAIL for
                            // Optional_configuration_packet_or_Transition,
                            // Foreign_object_detected_packet or Not_Acknowledge_packet; NotTested
                            // otherwise. A Foreign_object_detected_packet reply, for example, is
                            // FAIL.
                            if (qIMsg0483.msgType == MsgType.Continue_Pulse_or_Failure) qIResult0482.UpdateTestResult(TestResult.PASS);
                            else if (qIMsg0483.msgType == MsgType.Optional_configuration_packet_or_Transition || qIMsg0483.msgType == MsgType.Foreign_object_detected_packet || qIMsg0483.msgType == MsgType.Not_Acknowledge_packet) qIResult0482.UpdateTestResult(TestResult.FAIL);
                            else qIResult0482.UpdateTestResult(TestResult.NotTested);

                            qIResult0482.UpdateTestDesc("Response for Proprietary/7 packet is " + qIMsg0483.msgType.ToString());
                            // Maps the reply sub-result to the reply packet's global index and
                            // timing.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult0482, qIMsg0483.GlobalPktIndex, qIMsg0483.dStartTime, qIMsg0483.dStopTime);

                        }
                        else
                        {
                            // No reply yields NotTested instead of FAIL.
                            qIResult0482.UpdateTestResult(TestResult.NotTested);
                            qIResult0482.UpdateTestDesc("No response was generated for Proprietary/7 packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        qIResult0482.UpdateTestDesc("Tester unable to send Proprietary/7 packet ,Verify the setup and rerun");
                        qIResult0482.UpdateTestResult(TestResult.NotTested);
                    }

                    qITest.AddTest(qIResult0482, true);

                }
                else
                {
                    // Without an accepted Prw_7, only the first sub-result is added, marked
                    // NotTested.
                    qIResult0481.UpdateTestDesc("Tester unable to send Proprietary/7 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qIResult0481.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qIResult0481, true);
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown; any sub-result already added stays on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessageLogger, testCase.TestId + " --> ValidateTest()" + exc);
            }
            return brtn;
        }
        /// <summary>
        /// Builds the single-element watch list used by waitforvalidMsgs, with the text shown when
        /// Prw_7 arrives and the prompt shown while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusElements = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Prw_7, false, 1, MsgDecodedEnum.Invalid_Payload_0);
            element.strReceivedExpData = "Tester sent Proprietary 0x78 data packet.";
            element.strNotreceivedExpData = "Tester yet to send Proprietary 0x78 data packet, please adjust the coil!";
            lstStatusElements.Add(element);

            return new StatusMessage(lstStatusElements);
        }
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
