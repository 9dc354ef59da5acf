/*
 * Runs a configuration-phase test in which the tester sends a Proprietary76 packet, labelled
 * ADT/7e in the results, after an identification packet, and then grades the capture.
 * ExecuteTestcase builds the packet from the type byte and a payload from UpdatePayload, has the
 * tester send it, waits for it, and stores the captured messages. ValidateTest passes the first
 * stored capture to ValidateSubTest. ValidateSubTest finds a Q, Identification, Proprietary76
 * sequence and reports whether the packet was sent, the identification packet's Ext bit field, and
 * T_terminate. Without a stored capture the test is reported as COMM_ERROR.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_038 : TCExecutionAbstract
    {

        /// <summary>
        /// Payload bytes for the Proprietary76 type, replaced on each run and read only by
        /// ExecuteTestcase.
        /// </summary>
        List<byte> payload = new List<byte>();
        
        public override void PreExecutionCheck()
        {           
        }

        public override bool PreValidationCheck()
        {
            // Always true, so pre-validation never stops this test.
            return true;
        }

        public override bool  ExecuteTestcase()
        {
            bool matchError = false;
            // Started before the selection check, with Stop_Service reached on every path.
            ObjComm.Start_Service(testCase.TestId.ToString(), null,false,223);

            if (testCase.TestResultObject.m_IsSelected)    
            {

                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.Proprietary76);
                // The type byte is followed by the payload, so an n-byte payload gives an n+1-byte
                // packet.
                List<byte> pktData = new List<byte>() { (byte)MsgType.Proprietary76 };
                pktData.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.Power, SectionID.SEC_04_SEND_IDENTIFICATION_PACKET, false, true, pktData);
                // The prompt comes before the measurement step, and both come before the wait.
                ObjComm.Pol_UserInteractions(TestAction.Prompt, CoilType.Power);
                ObjComm.Pol_UserInteractions(TestAction.GetMeasurements, CoilType.Power);
                // Waits up to the one-minute delay for the single ADT/7e status element from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only a selected run stores a capture; ValidateTest reads only the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ToCFGCov_IllegalExtFieldintheMsgs, CoilType.Power));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
            return matchError;
        }

        public override bool ValidateTest()
        {
            bool matchError = false;

            // An empty list means no capture was stored, so the test is reported as COMM_ERROR.
            if (qIvalidationhelpers.Count > 0)
            {
                matchError = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COMM_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return matchError;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool matchError = false;
            try
            {
                // All three points are created up front; paths without an injected packet add only
                // TestPktTermination.
                QITestResult TestPktTermination = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/7e packet", TestPointResultTypeEnum.TEST_RESULT);
                QITestResult ExtBitfield = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", TestPointResultTypeEnum.TEST_EXT_BIT_POINT);
                QITestResult Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", TestPointResultTypeEnum.TEST_TTERMINATE_POINT);


                List<QIMsg> IllegalPackets = new List<QIMsg>();

                List <MsgType> msgtype = new List<MsgType>() { MsgType.Q, MsgType.Identification, MsgType.Proprietary76,};
                // The capture is split into lists matching the Q, Identification, Proprietary76
                // pattern.
                List<List<QIMsg>> lstQIdataMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgtype);

                QIMsg identification_msg = null;
                if (lstQIdataMsgs.Count > 0)
                {
                    // The first list that holds an Identification message is copied into
                    // IllegalPackets, and the loop stops there.
                    foreach (List<QIMsg> x in lstQIdataMsgs)
                    {
                        identification_msg = x.Find(_ => _.msgType == MsgType.Identification);
                        if (identification_msg != null)
                        {
                            IllegalPackets.AddRange(x);
                            break;
                        }
                    }
                    // The injected packet must be a Proprietary76 message that starts after that
                    // identification message.
                    QIMsg Illegal_pkt = IllegalPackets.Find(_ => _.msgType == MsgType.Proprietary76 && _.dStartTime > identification_msg.dStartTime);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestPktTermination, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        TestPktTermination.UpdateTestResult(TestResult.PASS);
                        TestPktTermination.UpdateTestDesc("Tester sent ADT/7e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(TestPktTermination);
                        // The Ext bit field is checked on the identification message, not on the
                        // ADT/7e packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(ExtBitfield, identification_msg);
                        qITest.AddTest(ExtBitfield);

                        // FW Msgs
                        AssersionMsg fw_Vtg_assert_msg = qIvalidationhelper.FWassersionMsgs.Find(_ => (int)_.msgType == (int)MsgDecodedEnum.Q_VALID_TO_POWER_SUPPLY_ASSERT && _.dStartTime > Illegal_pkt.dStartTime);
                        // The first Q_VALID_TO_POWER_SUPPLY_ASSERT after the packet gives
                        // T_terminate from the coil voltage; int casts let the assertion type be
                        // compared with a MsgDecodedEnum value.
                        if (fw_Vtg_assert_msg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, fw_Vtg_assert_msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Get Coil undriven msg if Vtg assert message is not present
                            QIMsg fw_Coil_undriven_msg = qIvalidationhelper.qIMsgs.Find(_ => (int)_.msgType == (int)MsgDecodedEnum.COIL_UNDRIVEN && _.dStartTime > Illegal_pkt.dStartTime);
                            if (fw_Coil_undriven_msg != null)
                            {
                                // In this fallback the timing comes from the first COIL_UNDRIVEN
                                // message after the packet.
                                ObjComm.objhelper.GetT_terminate(Tterminate, fw_Coil_undriven_msg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither event after the packet, the point fails with this
                                // fixed text and no timing is taken.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        qITest.AddTest(Tterminate);
                    }
                    else
                    {
                        // A sequence exists but holds no ADT/7e packet after the identification
                        // message, so only the packet point is reported, as COMM_ERROR.
                        TestPktTermination.UpdateTestResult(TestResult.COMM_ERROR);
                        TestPktTermination.UpdateTestDesc("Tester unable to send ADT/7e packet, Verify the setup and rerun");
                        qITest.AddTest(TestPktTermination);
                    }
                }
                else
                {
                    // Without any matching sequence, grading falls to
                    // ValidateIllegalPacketsTermination with the Proprietary76 message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TestPktTermination, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary76));
                    qITest.AddTest(TestPktTermination);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; sub-results already added stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + e);
            }
            return matchError;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageelements = new List<StatusMessageElement>(); ;
            // A single status element for Proprietary76; new int?() passes a null nullable int.
            StatusMessageElement Prop7Obj = new StatusMessageElement(MsgType.Proprietary76, false, 1, MsgDecodedEnum.BRIVATRA_CCHBSTM_READ_B, new int?());

            #region StatusMessageElement_Description
            Prop7Obj.strReceivedExpData = "Tester sent ADT/7e data packet.";
            Prop7Obj.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";
            #endregion

            StatusMessageelements.Add(Prop7Obj);
            StatusMessage curStatusMessage = new StatusMessage(StatusMessageelements, 1);
            return curStatusMessage;

        }

    }
}
