/*
 * Runs one negotiation-phase check for the Proprietary/12 packet. ExecuteTestcase hands
 * StartTestCase_V_1_3 a payload headed by byte 0xA4, power-cycles the receiver, and waits for the
 * MsgType.Prw_12 entry built by AddStatusMsgs. The capture is stored in qIvalidationhelpers.
 * ValidateSubTest picks a captured message whose type has integer value 164 and that
 * GetPrevQImessage links to a CFG_ep packet, then grades the reply to it. Results are written to
 * QITestResult objects rather than returned, and validation reads only what ExecuteTestcase
 * stored.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_040: TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool brtn = false;
            // Start_Service here pairs with Stop_Service at the end, which runs for selected and
            // unselected cases alike.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // Skipping an unselected case adds no capture, so ValidateTest falls to NotTested.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // 0xA4 leads the payload, and UpdatePayload(0xA4) supplies the bytes that follow
                // it.
                List<byte> lstPayLoad = new List<byte> { 0xA4 };
                lstPayLoad.AddRange(ObjComm.objhelper.UpdatePayload(0xA4));
                ObjComm.StartTestCase_V_1_3(9, CoilType.C1, SectionID.REGULATOR, false, true, lstPayLoad, false, -1, true, 0, false, false);
                // The power cycle comes after setup and before the wait, so the captured messages
                // follow power-up.
                ObjComm.Pol_UserInteractions(TestAction.POWERDOWN, CoilType.A1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.POWERUP, CoilType.C1, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs is stored once with index 0 and coil C1; validation reads entry
                // 0.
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
                // Sub-results are attached to the case's own result object, and brtn takes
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
                // The reply sub-result is added only when a qualifying packet was found.
                QITestResult qIResult0487 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/12 packet", 1);
                QITestResult qIResult0488 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Proprietary/12 packet", 2);
                
                QIMsg qIMsg0486 = null;
                // The filter compares the type's integer value with 164, while AddStatusMsgs uses
                // MsgType.Prw_12 by name; candidates stay in capture order.
                List<QIMsg> lstPrw12 = qIvalidationhelper.qIMsgs.FindAll(x => (int)x.msgType == 164);
                foreach (QIMsg qIMsg in lstPrw12)
                {
                    // Only a candidate for which GetPrevQImessage returns a CFG_ep message is
                    // kept; a null result or a different type moves the loop on.
                    QIMsg prevqiMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.DATA, 0, qIMsg.iMsgInd);
                    if (prevqiMsg != null && prevqiMsg.msgType == MsgType.CFG_ep)
                    {
                        qIMsg0486 = qIMsg;
                        break;
                    }
                }
                if (qIMsg0486 != null)
                {
                    qIResult0487.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    qIResult0487.UpdateTestDesc("Tester sent Proprietary/12 data packet at " + StaticHelpers.FormatTime(qIMsg0486.dStartTime));
                    // The lookup is repeated for the chosen packet to pick the description
                    // wording.
                    QIMsg prevqiMsg0474 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.DATA, 0, qIMsg0486.iMsgInd);
                    if (prevqiMsg0474.msgType == MsgType.CFG_ep) qIResult0487.UpdateTestDesc("Proprietary/12 data packet is sent next immediate to CFG/ep packet");
                    else qIResult0487.UpdateTestDesc("Proprietary/12 data packet is not sent next immediate to CFG/ep packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult0487, qIMsg0486.GlobalPktIndex, qIMsg0486.dStartTime, qIMsg0486.dStopTime);

                    qITest.AddTest(qIResult0487, true);

                    if (qIMsg0486 != null)
                    {
                        // The reply search passes Invalid_Payload_0, as the watch-list element
                        // does.
                        QIMsg qIMsg0489 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg0486, MsgDecodedEnum.Invalid_Payload_0);
                        if (qIMsg0489 != null)
                        {
                            // A Continue_Pulse_or_Failure reply gives PASS, the three listed types
                            // give FAIL, and any other type gives NotTested; for example, an
                            // Optional_configuration_packet_or_Transition reply is FAIL.
                            if (qIMsg0489.msgType == MsgType.Continue_Pulse_or_Failure) qIResult0488.UpdateTestResult(TestResult.PASS);
                            else if (qIMsg0489.msgType == MsgType.Optional_configuration_packet_or_Transition || qIMsg0489.msgType == MsgType.Foreign_object_detected_packet || qIMsg0489.msgType == MsgType.Not_Acknowledge_packet) qIResult0488.UpdateTestResult(TestResult.FAIL);
                            else qIResult0488.UpdateTestResult(TestResult.NotTested);

                            qIResult0488.UpdateTestDesc("Response for Proprietary/12 packet is " + qIMsg0489.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIResult0488, qIMsg0489.GlobalPktIndex, qIMsg0489.dStartTime, qIMsg0489.dStopTime);

                        }
                        else
                        {
                            // No reply means NotTested, not FAIL.
                            qIResult0488.UpdateTestResult(TestResult.NotTested);
                            qIResult0488.UpdateTestDesc("No response was generated for Proprietary/12 packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        qIResult0488.UpdateTestDesc("Tester unable to send Proprietary/12 packet ,Verify the setup and rerun");
                        qIResult0488.UpdateTestResult(TestResult.NotTested);
                    }

                    qITest.AddTest(qIResult0488, true);

                }
                else
                {
                    // With no qualifying packet, only the first sub-result is added, as NotTested.
                    qIResult0487.UpdateTestDesc("Tester unable to send Proprietary/12 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qIResult0487.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qIResult0487, true);
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown, so sub-results already added stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessageLogger, testCase.TestId + " --> ValidateTest()" + exc);
            }
            return brtn;
        }
        /// <summary>
        /// Builds a one-element watch list for waitforvalidMsgs, for Prw_12 with its received and
        /// not-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusElements = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Prw_12, false, 1, MsgDecodedEnum.Invalid_Payload_0);
            element.strReceivedExpData = "Tester sent Proprietary 0xA4 data packet.";
            element.strNotreceivedExpData = "Tester yet to send Proprietary 0xA4 data packet, please adjust the coil!";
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
