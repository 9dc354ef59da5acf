/*
 * Runs the configuration-phase test that injects an authentication-request packet and checks how
 * the receiver terminates. ExecuteTestcase builds its payload itself: it puts the packet type byte
 * in front of what UpdatePayload returns and keeps the helper's result in the payload field. It
 * then starts the tester, cycles transmitter power and stores the capture in qIvalidationhelpers.
 * ValidateTest sends the first capture to ValidateSubTest, which finds the requested-power,
 * capabilities, authentication-request run. Finding that packet alone gives a PASS, and the method
 * then adds the capabilities and termination-time sub-results. If no capture was stored, the
 * result is NOT_RUN.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// TEST_PTX_CPX_CFG_S03_ILL_017
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_017 : TCExecutionAbstract
    {
        /// <summary>
        /// Empty override; nothing is checked before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so validation always proceeds.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }


        /// <summary>
        /// ExecuteTestcase
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool btestcaseexecuted = false;
            // The session opened under the test ID is closed by Stop_Service at the end, selected
            // or not.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // Only a selected test builds the payload, drives the tester and stores a capture.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload field is replaced with what UpdatePayload returns for the
                // Authentication_Request_auth_0 type byte.
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.Authentication_Request_auth_0);
                // The type byte goes first and the field's bytes follow. If UpdatePayload returned
                // two bytes a and b, the sent payload would be type, a, b.
                List<byte> payload1 = new List<byte>() { (byte)MsgType.Authentication_Request_auth_0 };
                payload1.AddRange(payload);
                // Starts section S03_01 under spec 1.3.3 on the primary coil with the combined
                // payload.
                ObjComm.StartTestCase_V_1_3(6, CoilType.Primary, SectionID.S03_01_ILL_PACKETS_IN_CFG_PHASE, false, true, payload1, false, -1, true,
                    0, false, false, -1, QISpecVersion.V_1_3_3);
                // Power is stopped and then restarted, so the capture starts from a new power
                // transfer.
                ObjComm.Pol_UserInteractions(TestAction.Stop_TX_Power, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Start_TX_Power, CoilType.Primary, true, true, false);
                // Waits up to one minute, prompting with the expectation from AddStatusMsgs, which
                // is one authentication-request packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored as the only helper that ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoneSelected, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return btestcaseexecuted;
        }
        #region "Validation Methods"
        /// <summary>
        /// ValidateTest
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool result = false;
            // A capture must exist; only index 0 is validated, and otherwise the test is NOT_RUN.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are added to testCase.TestResultObject, and the next line re-applies
                // its TestResult.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                /***Update result*/
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        /// <summary>
        /// ValidateSubTest
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // Three sub-results: packet presence, capabilities ext bit field and termination
                // time, numbered 1 to 3.
                QITestResult qtr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2e packet", 1);
                QITestResult qtrIdentificationPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult qtr3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                double Timediff = 0;
                List<QIMsg> listofIllegalSeq = new List<QIMsg>();
                // The sequence is matched on PacketType_Authentication_Request, and the chosen run
                // is searched for the same type.
                List<MsgType> IllegalSequence = new List<MsgType>() { MsgType.PacketType_Requested_Power, MsgType.Qi_Capabilities, MsgType.PacketType_Authentication_Request };
                // Each run matching the pattern is returned separately; no runs leads to the
                // length-based fallback below.
                List<List<QIMsg>> SelectedlistofSeq = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, IllegalSequence);
                QIMsg qInegot = null;
                if (SelectedlistofSeq.Count > 0)
                {
                    // The first run holding a capabilities packet is the one examined.
                    foreach (List<QIMsg> sublist in SelectedlistofSeq)
                    {
                        qInegot = sublist.Find(x => x.msgType == MsgType.Qi_Capabilities);
                        if (qInegot != null)
                        {
                            listofIllegalSeq.AddRange(sublist);
                            break;
                        }
                    }
                    // The request packet must start after the capabilities packet. With
                    // capabilities at 50 ms, a request at 62 ms is taken.
                    QIMsg Illegal_pkt = listofIllegalSeq.Find(x => x.msgType == MsgType.PacketType_Authentication_Request && x.dStartTime > qInegot.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qtr, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Unlike a content check, finding the packet alone gives PASS, and its
                        // start time is reported in milliseconds.
                        qtr.UpdateTestResult(TestResult.PASS);
                        qtr.UpdateTestDesc("Tester sent ADT/2e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(qtr);
                        // Sub-result 2 grades the capabilities packet of the chosen run.
                        ObjComm.objhelper.VerifyIdentificationPacket(qtrIdentificationPacket, qInegot);
                        qITest.AddTest(qtrIdentificationPacket);
                        // Termination timing uses the first type-4105 assertion after the packet
                        // with coil voltage, or else the first type-4066 message after it.
                        AssersionMsg ControlErrorResponse = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (ControlErrorResponse != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qtr3, ControlErrorResponse, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg qIdetach = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qIdetach != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qtr3, qIdetach, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither message after the packet, sub-result 3 fails with
                                // this text.
                                qtr3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qtr3.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        qITest.AddTest(qtr3);

                    }
                    else
                    {
                        // A run matched but it held no request packet after capabilities, so only
                        // sub-result 1 is reported, as NOT_RUN.
                        qtr.UpdateTestResult(TestResult.NOT_RUN);
                        qtr.UpdateTestDesc("Tester unable to send ADT/2e packet, Verify the setup and rerun");
                        qITest.AddTest(qtr);
                    }


                }
                else
                {
                    // The fallback judges termination from the capture, given the
                    // authentication-request message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qtr, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.PacketType_Authentication_Request));
                    qITest.AddTest(qtr);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-results already added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CatchException, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return result;
        }


        /// <summary>
        /// AddStatusMsgs
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementsList = new List<StatusMessageElement>();
            // Declares one expected PacketType_Authentication_Request with the operator's received
            // and pending texts.
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.PacketType_Authentication_Request, false, 1, MsgDecodedEnum.NONE, null)
            {
                strReceivedExpData = "Tester sent ADT/2e data packet.",
                strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!"
            };
            statusMessageElementsList.Add(statusMessageElement1);
            // A count of 1 pairs with the single element above.
            return new StatusMessage(statusMessageElementsList, 1);
        }
        #endregion

        #region "Private Members"

        /// <summary>
        /// payload
        /// </summary>
        List<byte> payload = new List<byte>();
        #endregion
    }
}
