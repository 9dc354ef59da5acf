/*
 * Runs one negotiation-phase check for the Proprietary/8 packet. ExecuteTestcase gives
 * StartTestCase_V_1_3 a payload headed by byte 0x84 and power-cycles the receiver. It waits for
 * the MsgType.Prw_8 entry from AddStatusMsgs and stores the capture in qIvalidationhelpers.
 * ValidateSubTest then selects a captured message whose type has integer value 132 and that
 * GetPrevQImessage links to a CFG_ep packet, and it grades the reply to that message. Verdicts are
 * recorded on QITestResult objects, not in the boolean returns, so ExecuteTestcase must run before
 * ValidateTest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_039: TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool brtn = false;
            // The service is started here and stopped at the end whether or not the case is
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // Nothing is captured for an unselected case, which leaves ValidateTest nothing to
            // read.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The header 0x84 comes first, and UpdatePayload(0x84) appends the rest of the
                // payload after it.
                List<byte> lstPayLoad = new List<byte> { 0x84 };
                lstPayLoad.AddRange(ObjComm.objhelper.UpdatePayload(0x84));
                ObjComm.StartTestCase_V_1_3(9, CoilType.C1, SectionID.REGULATOR, false, true, lstPayLoad, false, -1, true, 0, false, false);
                // The power-down and power-up happen after setup, and the wait comes after
                // power-up, so the capture follows the power cycle.
                ObjComm.Pol_UserInteractions(TestAction.POWERDOWN, CoilType.A1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.POWERUP, CoilType.C1, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper holds the whole capture, with index 0 and coil C1; ValidateTest uses
                // entry 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, CoilType.C1));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return brtn;
        }
        public override bool ValidateTest()
        {
            bool brtn = false;
            // If no capture was stored, the case is marked NotTested with a re-run hint instead of
            // being validated.
            if (qIvalidationhelpers.Count > 0)
            {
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
                // The reply sub-result is created up front but added only when a candidate packet
                // is found.
                QITestResult qIResult0484 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/8 packet", 1);
                QITestResult qIResult0485 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Proprietary/8 packet", 2);
                
                QIMsg qIMsg0483 = null;
                // Candidates are matched by comparing the message type's integer value with 132,
                // while AddStatusMsgs names MsgType.Prw_8 directly; FindAll keeps capture order.
                List<QIMsg> lstPrw8 = qIvalidationhelper.qIMsgs.FindAll(x => (int)x.msgType == 132);
                foreach (QIMsg qIMsg in lstPrw8)
                {
                    // A candidate is taken only if GetPrevQImessage, from its iMsgInd, returns a
                    // CFG_ep message; if the first candidate fails and a later one passes, the
                    // later one is used.
                    QIMsg prevqiMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.DATA, 0, qIMsg.iMsgInd);
                    if (prevqiMsg != null && prevqiMsg.msgType == MsgType.CFG_ep)
                    {
                        qIMsg0483 = qIMsg;
                        break;
                    }
                }
                if (qIMsg0483 != null)
                {
                    qIResult0484.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    qIResult0484.UpdateTestDesc("Tester sent Proprietary/8 data packet at " + StaticHelpers.FormatTime(qIMsg0483.dStartTime));
                    // The same CFG_ep lookup is repeated for the chosen packet to pick the
                    // description line.
                    QIMsg prevqiMsg0474 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.DATA, 0, qIMsg0483.iMsgInd);
                    if (prevqiMsg0474.msgType == MsgType.CFG_ep) qIResult0484.UpdateTestDesc("Proprietary/8 data packet is sent next immediate to CFG/ep packet");
                    else qIResult0484.UpdateTestDesc("Proprietary/8 data packet is not sent next immediate to CFG/ep packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult0484, qIMsg0483.GlobalPktIndex, qIMsg0483.dStartTime, qIMsg0483.dStopTime);

                    qITest.AddTest(qIResult0484, true);

                    if (qIMsg0483 != null)
                    {
                        // The reply is looked up with Invalid_Payload_0, matching the watch-list
                        // element.
                        QIMsg qIMsg0486 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg0483, MsgDecodedEnum.Invalid_Payload_0);
                        if (qIMsg0486 != null)
                        {
                            // PASS only for Continue_Pulse_or_Failure, FAIL for the three listed
                            // types, and NotTested for anything else; a Not_Acknowledge_packet
                            // reply therefore gives FAIL.
                            if (qIMsg0486.msgType == MsgType.Continue_Pulse_or_Failure) qIResult0485.UpdateTestResult(TestResult.PASS);
                            else if (qIMsg0486.msgType == MsgType.Optional_configuration_packet_or_Transition || qIMsg0486.msgType == MsgType.Foreign_object_detected_packet || qIMsg0486.msgType == MsgType.Not_Acknowledge_packet) qIResult0485.UpdateTestResult(TestResult.FAIL);
                            else qIResult0485.UpdateTestResult(TestResult.NotTested);

                            qIResult0485.UpdateTestDesc("Response for Proprietary/8 packet is " + qIMsg0486.msgType.ToString());
                            // Links the reply sub-result to the reply packet's index and timing.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult0485, qIMsg0486.GlobalPktIndex, qIMsg0486.dStartTime, qIMsg0486.dStopTime);

                        }
                        else
                        {
                            // A missing reply leaves this sub-result NotTested.
                            qIResult0485.UpdateTestResult(TestResult.NotTested);
                            qIResult0485.UpdateTestDesc("No response was generated for Proprietary/8 packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        qIResult0485.UpdateTestDesc("Tester unable to send Proprietary/8 packet ,Verify the setup and rerun");
                        qIResult0485.UpdateTestResult(TestResult.NotTested);
                    }

                    qITest.AddTest(qIResult0485, true);

                }
                else
                {
                    // With no candidate found, only the packet sub-result is added, as NotTested.
                    qIResult0484.UpdateTestDesc("Tester unable to send Proprietary/8 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qIResult0484.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qIResult0484, true);
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown; sub-results added before it remain on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessageLogger, testCase.TestId + " --> ValidateTest()" + exc);
            }
            return brtn;
        }
        /// <summary>
        /// Builds the watch list for waitforvalidMsgs: one Prw_8 element carrying the received text
        /// and the coil-adjust prompt.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusElements = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Prw_8, false, 1, MsgDecodedEnum.Invalid_Payload_0);
            element.strReceivedExpData = "Tester sent Proprietary 0x84 data packet.";
            element.strNotreceivedExpData = "Tester yet to send Proprietary 0x84 data packet, please adjust the coil!";
            lstStatusElements.Add(element);

            return new StatusMessage(lstStatusElements);
        }
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
