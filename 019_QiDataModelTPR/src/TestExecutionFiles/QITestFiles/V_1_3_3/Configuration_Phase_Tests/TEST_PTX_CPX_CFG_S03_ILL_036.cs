/*
 * Runs a configuration-phase test in which the tester sends a Proprietary_0x68 packet, labelled
 * Prop/6 in the results, after an identification packet, and then grades what was captured.
 * ExecuteTestcase builds that packet, has the tester send it in the identification-packet section,
 * waits for it, and stores the captured messages in qIvalidationhelpers. ValidateTest later hands
 * the first stored capture to ValidateSubTest. ValidateSubTest adds sub-results for whether the
 * packet was sent, the identification packet's Ext bit field, and T_terminate. ExecuteTestcase has
 * to run before ValidateTest; with no stored capture the test is reported as COMM_ERROR.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_036 : TCExecutionAbstract
    {

        /// <summary>
        /// Payload bytes from UpdatePayload for the Proprietary_0x68 type, replaced on each run and
        /// read only by ExecuteTestcase.
        /// </summary>
        List<byte> payload = new List<byte>();
        
        public override void PreExecutionCheck()
        {           
        }

        /// <summary>
        /// Always true, so pre-validation never stops this test.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool  ExecuteTestcase()
        {
            bool matchError = false;
            // The service is started before the selection check, and the Stop_Service call below
            // runs on both paths, so start and stop are paired even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null,false,223);

            if (testCase.TestResultObject.m_IsSelected)    
            {
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.Proprietary_0x68);
                // The sent packet is the message type byte followed by the payload, so an n-byte
                // payload gives an n+1-byte packet.
                List<byte> pktData = new List<byte>() { (byte)MsgType.Proprietary_0x68 };
                pktData.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.Power, SectionID.SEC_04_SEND_IDENTIFICATION_PACKET, false, true, pktData);
                // The prompt comes first, then the measurement step, and only after both does the
                // wait for messages begin.
                ObjComm.Pol_UserInteractions(TestAction.Prompt, CoilType.Power);
                ObjComm.Pol_UserInteractions(TestAction.GetMeasurements, CoilType.Power);
                // Waits up to the one-minute delay for the single Prop/6 status element built by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only a selected run stores a capture here, and ValidateTest reads only the first
                // entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ToCFGCov_IllegalExtFieldintheMsgs, CoilType.Power));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
            return matchError;
        }

        public override bool ValidateTest()
        {
            bool matchError = false;

            // An empty list means no capture was stored, because the test was not selected or
            // ExecuteTestcase did not run.
            if (qIvalidationhelpers.Count > 0)
            {
                matchError = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's current TestResult is passed back through UpdateTestResult
                // after ValidateSubTest has added its sub-results.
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
                // All three result points are created up front, but only TestPktTermination is
                // added on the paths where no injected packet is found.
                QITestResult TestPktTermination = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/6 packet", TestPointResultTypeEnum.TEST_RESULT);
                QITestResult ExtBitfield = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", TestPointResultTypeEnum.TEST_EXT_BIT_POINT);
                QITestResult Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", TestPointResultTypeEnum.TEST_TTERMINATE_POINT);


                List<QIMsg> IllegalPackets = new List<QIMsg>();

                List <MsgType> msgtype = new List<MsgType>() { MsgType.Q, MsgType.Identification,MsgType.Proprietary_0x68};
                // The capture is split into message lists that match the Q, Identification,
                // Proprietary_0x68 pattern.
                List<List<QIMsg>> lstQIdataMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgtype);

                QIMsg identification_msg = null;
                if (lstQIdataMsgs.Count > 0)
                {
                    // Only the first list that holds an Identification message is copied into
                    // IllegalPackets; the loop then stops.
                    foreach (List<QIMsg> x in lstQIdataMsgs)
                    {
                        identification_msg = x.Find(_ => _.msgType == MsgType.Identification);
                        if (identification_msg != null)
                        {
                            IllegalPackets.AddRange(x);
                            break;
                        }
                    }
                    // The injected packet must be a Proprietary_0x68 message in that list that
                    // starts after the identification message.
                    QIMsg Illegal_pkt = IllegalPackets.Find(_ => _.msgType == MsgType.Proprietary_0x68 && _.dStartTime > identification_msg.dStartTime);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestPktTermination, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        TestPktTermination.UpdateTestResult(TestResult.PASS);
                        TestPktTermination.UpdateTestDesc("Tester sent Prop/6 data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(TestPktTermination);
                        // The Ext bit field is checked on the identification message, not on the
                        // injected packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(ExtBitfield, identification_msg);
                        qITest.AddTest(ExtBitfield);

                        // FW Msgs
                        AssersionMsg fw_Vtg_assert_msg = qIvalidationhelper.FWassersionMsgs.Find(_ => (int)_.msgType == (int)MsgDecodedEnum.Q_VALID_TO_POWER_SUPPLY_ASSERT && _.dStartTime > Illegal_pkt.dStartTime);
                        // T_terminate is taken from the first Q_VALID_TO_POWER_SUPPLY_ASSERT
                        // firmware assertion that starts after the injected packet. Both sides are
                        // cast to int because the assertion type is compared with a MsgDecodedEnum
                        // value.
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
                                // message after the injected packet.
                                ObjComm.objhelper.GetT_terminate(Tterminate, fw_Coil_undriven_msg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // If neither firmware event follows the packet, no timing is
                                // measured and the point fails with this fixed text.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        qITest.AddTest(Tterminate);
                    }
                    else
                    {
                        // A sequence was found but no Prop/6 packet follows the identification
                        // message, so only the packet point is reported, as COMM_ERROR.
                        TestPktTermination.UpdateTestResult(TestResult.COMM_ERROR);
                        TestPktTermination.UpdateTestDesc("Tester unable to send Prop/6 packet, Verify the setup and rerun");
                        qITest.AddTest(TestPktTermination);
                    }
                }
                else
                {
                    // If no matching sequence exists, ValidateIllegalPacketsTermination grades the
                    // capture using the expected Proprietary_0x68 message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TestPktTermination, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_0x68));
                    qITest.AddTest(TestPktTermination);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; any sub-results added before the throw stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + e);
            }
            return matchError;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageelements = new List<StatusMessageElement>(); ;
            // A single status element for Proprietary_0x68; new int?() passes a null nullable int.
            StatusMessageElement Prop6Obj = new StatusMessageElement(MsgType.Proprietary_0x68, false, 1, MsgDecodedEnum.BRIVATRA_CCHBSTM_READ_B, new int?());

            #region StatusMessageElement_Description
            Prop6Obj.strReceivedExpData = "Tester sent Prop/6 data packet.";
            Prop6Obj.strNotreceivedExpData = "Tester yet to send Prop/6 data packet, please adjust the coil!";
            #endregion

            StatusMessageelements.Add(Prop6Obj);
            // The StatusMessage wraps that one element with a count of 1.
            StatusMessage curStatusMessage = new StatusMessage(StatusMessageelements, 1);
            return curStatusMessage;

        }

    }
}
