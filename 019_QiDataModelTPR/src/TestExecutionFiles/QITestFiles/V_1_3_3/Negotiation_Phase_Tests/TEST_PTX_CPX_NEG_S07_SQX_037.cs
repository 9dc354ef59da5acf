/*
 * Runs one negotiation-phase check for the Proprietary/6 (Prw_6) packet. ExecuteTestcase hands
 * StartTestCase_V_1_3 a payload headed by byte 0x68 and power-cycles the receiver. It then waits
 * for the packet listed by AddStatusMsgs and stores the capture as a QIvalidationhelper.
 * ValidateTest reads that stored capture, and ValidateSubTest looks for a Prw_6 packet that
 * GetPrevQImessage ties to a preceding CFG_ep packet, then grades the reply to it. Verdicts are
 * written into QITestResult objects, not returned as booleans, so ExecuteTestcase must run first
 * to fill the list that validation reads.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_037: TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool brtn = false;
            // Start_Service and Stop_Service bracket the method, keyed by the test id;
            // Stop_Service is reached whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // An unselected case adds nothing to qIvalidationhelpers here, which sends
            // ValidateTest to its NotTested branch when the list is empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The header byte 0x68 is placed first and UpdatePayload(0x68) appends after it,
                // so the header is always element 0 of the payload given to StartTestCase_V_1_3.
                List<byte> lstPayLoad = new List<byte> { 0x68 };
                lstPayLoad.AddRange(ObjComm.objhelper.UpdatePayload(0x68));
                ObjComm.StartTestCase_V_1_3(9, CoilType.C1, SectionID.REGULATOR, false, true, lstPayLoad, false, -1, true, 0, false, false);
                // The power-down and power-up come after the test case is set up with the payload,
                // and the wait starts only after power-up, so the capture follows the power cycle.
                ObjComm.Pol_UserInteractions(TestAction.POWERDOWN, CoilType.A1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.POWERUP, CoilType.C1, true, true);
                // AddStatusMsgs supplies the packet being waited for; the other arguments take the
                // wait limits from the shared timing parameters and update count.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The whole capture is wrapped once, with index 0 and CoilType.C1; ValidateTest
                // reads only entry 0 of the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, CoilType.C1));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return brtn;
        }
        public override bool ValidateTest()
        {
            bool brtn = false;
            // For example, an unselected run leaves nothing here, so the case is marked NotTested
            // with a setup hint instead of being validated.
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
                // The first sub-result records whether a suitable Prw_6 was sent; the second
                // grades the reply and is added only when a packet was found.
                QITestResult qIResult0478 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/6 packet", 1);
                QITestResult qIResult0479 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Proprietary/6 packet", 2);
                
                QIMsg qIMsg0477 = null;
                // FindAll keeps capture order, so the loop below keeps the earliest accepted
                // packet.
                List<QIMsg> lstPrw6 = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Prw_6);
                foreach (QIMsg qIMsg in lstPrw6)
                {
                    // A Prw_6 is accepted only when GetPrevQImessage, searching from its iMsgInd,
                    // returns a CFG_ep message; a null or other result skips it, so if only the
                    // second of two Prw_6 packets passes, the second is used.
                    QIMsg prevqiMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.DATA, 0, qIMsg.iMsgInd);
                    if (prevqiMsg != null && prevqiMsg.msgType == MsgType.CFG_ep)
                    {
                        qIMsg0477 = qIMsg;
                        break;
                    }
                }
                if (qIMsg0477 != null)
                {
                    qIResult0478.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    qIResult0478.UpdateTestDesc("Tester sent Proprietary/6 data packet at " + StaticHelpers.FormatTime(qIMsg0477.dStartTime));
                    // The lookup is repeated for the chosen packet to pick the wording of the
                    // description.
                    QIMsg prevqiMsg0474 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.DATA, 0, qIMsg0477.iMsgInd);
                    if (prevqiMsg0474.msgType == MsgType.CFG_ep) qIResult0478.UpdateTestDesc("Proprietary/6 data packet is sent next immediate to CFG/ep packet");
                    else qIResult0478.UpdateTestDesc("Proprietary/6 data packet is not sent next immediate to CFG/ep packet");
                    // Ties the sub-result to the packet's global index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult0478, qIMsg0477.GlobalPktIndex, qIMsg0477.dStartTime, qIMsg0477.dStopTime);

                    qITest.AddTest(qIResult0478, true);

                    if (qIMsg0477 != null)
                    {
                        // The reply is looked up with the same Invalid_Payload_0 value that
                        // AddStatusMsgs uses for the Prw_6 element.
                        QIMsg qIMsg0480 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg0477, MsgDecodedEnum.Invalid_Payload_0);
                        if (qIMsg0480 != null)
                        {
                            // Continue_Pulse_or_Failure gives PASS, the three listed types give
                            // FAIL, and any other type gives NotTested; a Not_Acknowledge_packet
                            // reply, for instance, is FAIL, and its type name still goes into the
                            // description.
                            if (qIMsg0480.msgType == MsgType.Continue_Pulse_or_Failure) qIResult0479.UpdateTestResult(TestResult.PASS);
                            else if (qIMsg0480.msgType == MsgType.Optional_configuration_packet_or_Transition || qIMsg0480.msgType == MsgType.Foreign_object_detected_packet || qIMsg0480.msgType == MsgType.Not_Acknowledge_packet) qIResult0479.UpdateTestResult(TestResult.FAIL);
                            else qIResult0479.UpdateTestResult(TestResult.NotTested);

                            qIResult0479.UpdateTestDesc("Response for Proprietary/6 packet is " + qIMsg0480.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult0479, qIMsg0480.GlobalPktIndex, qIMsg0480.dStartTime, qIMsg0480.dStopTime);

                        }
                        else
                        {
                            // A missing reply gives NotTested, not FAIL.
                            qIResult0479.UpdateTestResult(TestResult.NotTested);
                            qIResult0479.UpdateTestDesc("No response was generated for Proprietary/6 packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        qIResult0479.UpdateTestDesc("Tester unable to send Proprietary/6 packet ,Verify the setup and rerun");
                        qIResult0479.UpdateTestResult(TestResult.NotTested);
                    }

                    qITest.AddTest(qIResult0479, true);

                }
                else
                {
                    // With no accepted Prw_6, only the first sub-result is added, as NotTested.
                    qIResult0478.UpdateTestDesc("Tester unable to send Proprietary/6 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qIResult0478.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qIResult0478, true);
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown; sub-results already passed to AddTest
                // stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessageLogger, testCase.TestId + " --> ValidateTest()" + exc);
            }
            return brtn;
        }
        /// <summary>
        /// Builds the watch list for waitforvalidMsgs: one Prw_6 element, with the text shown once
        /// the packet arrives and the prompt shown while it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusElements = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Prw_6, false, 1, MsgDecodedEnum.Invalid_Payload_0);
            element.strReceivedExpData = "Tester sent Proprietary 0x68 data packet.";
            element.strNotreceivedExpData = "Tester yet to send Proprietary 0x68 data packet, please adjust the coil!";
            lstStatusElements.Add(element);

            return new StatusMessage(lstStatusElements);
        }
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Reports false without performing any check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
