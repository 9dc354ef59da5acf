/*
 * Runs a configuration-phase test in which the tester sends a second identification packet,
 * carrying a random manufacturer code, right after the first one. It then checks that packet and
 * the device's termination timing. ExecuteTestcase picks the code, stores it in the mancode field,
 * builds and sends the packet, waits for it, and stores the capture. ValidateTest passes the first
 * capture to ValidateSubTest, which checks the injected packet and its manufacturer code against
 * mancode. It also checks the Ext bit field of the identification packet before it, and
 * T_terminate. ValidateSubTest depends on mancode, so ExecuteTestcase must run first on the same
 * instance.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_037 : TCExecutionAbstract
    {

        /// <summary>
        /// Manufacturer code written by ExecuteTestcase and compared by ValidateSubTest; it stays 0
        /// if the test was not selected.
        /// </summary>
        uint mancode = 0;
        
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

        public override bool ExecuteTestcase()
        {
            bool matchError = false;
            // Started before the selection check and stopped after it on every path.
            ObjComm.Start_Service(testCase.TestId.ToString(), null,false,223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Send 71/13,ManCode,data
                List<byte> pktData = new List<byte>() { (byte)MsgType.Identification, (byte)Address.AddressValue };
                // The code is drawn between ManufacturerCode.UnClassified and one below
                // Prohibited_Start, using the bounds rules of RandomValueWithinRange.
                mancode = ModuleHelperTPR.RandomValueWithinRange((int)(ManufacturerCode.UnClassified), (int)(ManufacturerCode.Prohibited_Start - 1));
                // The code is written high byte first: 0x1234 gives 0x12 then 0x34. Any bits above
                // the low 16 are dropped.
                pktData.Add((byte)((mancode >> 8) & 0XFF));
                pktData.Add((byte)(mancode & 0XFF));
                // With four random data bytes the packet totals eight bytes: type, address, two
                // code bytes and data.
                pktData.AddRange(ObjComm.objhelper.getrandomData(4));

                ObjComm.StartTestCase_V_1_3(6, CoilType.Power, SectionID.SEC_04_SEND_IDENTIFICATION_PACKET, false, true, pktData);
                // The prompt comes before the measurement step, and both come before the wait.
                ObjComm.Pol_UserInteractions(TestAction.Prompt, CoilType.Power);
                ObjComm.Pol_UserInteractions(TestAction.GetMeasurements, CoilType.Power);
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

            // An empty list means no capture was stored, and the test is reported as COMM_ERROR.
            if (qIvalidationhelpers.Count > 0)
            {
                matchError = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result's current TestResult is passed back through UpdateTestResult after
                // the sub-results are added.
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
                // Three result points are created up front; the fallback paths add only
                // TestPktTermination.
                QITestResult TestPktTermination = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet", TestPointResultTypeEnum.TEST_RESULT);
                QITestResult ExtBitfield = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", TestPointResultTypeEnum.TEST_EXT_BIT_POINT);
                QITestResult Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", TestPointResultTypeEnum.TEST_TTERMINATE_POINT);


                List<QIMsg> IllegalPackets = new List<QIMsg>();

                // Identification appears twice in the pattern because the injected packet is
                // itself an identification packet following the tester's first one.
                List <MsgType> msgtype = new List<MsgType>() { MsgType.Q, MsgType.Identification, MsgType.Identification, };
                List<List<QIMsg>> lstQIdataMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgtype);

                QIMsg identification_msg = null;
                if (lstQIdataMsgs.Count > 0)
                {
                    foreach (List<QIMsg> x in lstQIdataMsgs)
                    {
                        // Find returns the first Identification in the list, which the injected
                        // packet below must start after.
                        identification_msg = x.Find(_ => _.msgType == MsgType.Identification);
                        if (identification_msg != null)
                        {
                            IllegalPackets.AddRange(x);
                            break;
                        }
                    }
                    QIMsg Illegal_pkt = IllegalPackets.Find(_ => _.msgType == MsgType.Identification && _.dStartTime > identification_msg.dStartTime);
                    // The previous message is looked up only when an injected packet was found;
                    // otherwise it stays null.
                    QIMsg PrevQImsg = Illegal_pkt != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, Illegal_pkt) : null;

                    {
                        // The packet just before the injected one has to be an identification
                        // packet; if it is not, the termination fallback below is used.
                        {
                            // The null checks come first, so the short-circuit keeps msgType from
                            // being read on a null message.
                            if(Illegal_pkt != null && PrevQImsg!=null && PrevQImsg.msgType == MsgType.Identification)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestPktTermination, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                                TestPktTermination.UpdateTestResult(TestResult.PASS);
                                TestPktTermination.UpdateTestDesc("Tester sent ID data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                                // The injected packet's own fields are checked into the packet
                                // point, with the extra arguments passed through as they stand.
                                ObjComm.objhelper.VerifyIdentificationPacket(TestPktTermination, Illegal_pkt, -1, 3, 1,0);
                                // The code carried by the received packet is compared with the
                                // mancode value chosen during execution.
                                ObjComm.objhelper.VerifyManufacturerCode(TestPktTermination, mancode, Illegal_pkt);
                                qITest.AddTest(TestPktTermination);
                                // The Ext bit field is checked on the identification packet before
                                // the injected one, not on the injected packet.
                                ObjComm.objhelper.VerifyIdentificationPacket(ExtBitfield, PrevQImsg);
                                qITest.AddTest(ExtBitfield);

                                // FW Msgs
                                AssersionMsg fw_Vtg_assert_msg = qIvalidationhelper.FWassersionMsgs.Find(_ => (int)_.msgType == (int)MsgDecodedEnum.Q_VALID_TO_POWER_SUPPLY_ASSERT && _.dStartTime > Illegal_pkt.dStartTime);
                                // When a Q_VALID_TO_POWER_SUPPLY_ASSERT assertion starts after the
                                // injected packet, T_terminate is derived from the coil voltage.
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
                                        // In this fallback the timing comes from the first
                                        // COIL_UNDRIVEN message after the injected packet.
                                        ObjComm.objhelper.GetT_terminate(Tterminate, fw_Coil_undriven_msg, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // With neither firmware event after the packet, no timing
                                        // is measured and the point fails with this fixed text.
                                        Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        Tterminate.UpdateTestResult(TestResult.FAIL);
                                    }

                                }
                                qITest.AddTest(Tterminate);
                            }
                            else
                            {
                                // An injected packet that is missing or not preceded by an
                                // identification packet is graded the same way as a missing
                                // sequence, using the Identification message length.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination(TestPktTermination, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Identification));
                                qITest.AddTest(TestPktTermination);
                            }
                                

                        }
                    }
                }
                else
                {
                    // No matching sequence at all leaves ValidateIllegalPacketsTermination to
                    // grade the capture.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TestPktTermination, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Identification));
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
            // A single status element for Identification; new int?() passes a null nullable int.
            StatusMessageElement idObj = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.BRIVATRA_CCHBSTM_READ_B, new int?());

            #region StatusMessageElement_Description
            idObj.strReceivedExpData = "Tester sent identification data packet.";
            idObj.strNotreceivedExpData = "Tester yet to send identification data packet, please adjust the coil!";
            #endregion

            StatusMessageelements.Add(idObj);
            // The StatusMessage wraps that one element with a count of 1.
            StatusMessage curStatusMessage = new StatusMessage(StatusMessageelements, 1);
            return curStatusMessage;

        }

    }
}
