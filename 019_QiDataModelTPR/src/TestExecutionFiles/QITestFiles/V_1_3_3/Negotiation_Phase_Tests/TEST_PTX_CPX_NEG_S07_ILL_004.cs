/*
 * Runs and checks one Qi compliance case in which the tester is set up with the NEGO_after_SRQ
 * additional case and the reaction of the unit under test is measured. ExecuteTestcase captures
 * messages between Start_Service and Stop_Service and stores them as a QIvalidationhelper in the
 * shared qIvalidationhelpers list. ValidateTest must run afterwards, because it reads the first
 * entry of that list and passes it to ValidateSubTest. ValidateSubTest adds up to four numbered
 * sub-results to the case result: the NEGO packet itself, T_terminate, the timing of consecutive
 * NEGO packets, and the absence of SRQ/GP packets. AddStatusMsgs supplies the status text shown
 * while messages are awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_004 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Stop_Service below is paired with this call and runs whether or not the case is
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // When the case is not selected, nothing is captured and no helper is added, so
            // ValidateTest later reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Additionaltestcases = new List<byte>();
                // The empty list is replaced at once by the bytes decoded from the NEGO_after_SRQ
                // value, which StartTestCase_V_1_3 receives as its additional test cases.
                Additionaltestcases = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.NEGO_after_SRQ);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The value passed is 78 minus the NEGO packet length, so a length of 20 gives 58,
                // and a longer packet gives a smaller value.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.NEGO_Pkt_length);
                ObjComm.StartTestCase_V_1_3(5, CoilType.L2, SectionID.S7, false, false, Additionaltestcases);
                ObjComm.Pol_UserInteractions(TestAction.PLACECOIL);
                ObjComm.Pol_UserInteractions(TestAction.REMOVECOIL, CoilType.L2);
                // Waits with a count of 10 and the one-minute delay parameter, and shows the NEGO
                // status from AddStatusMsgs while it waits.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());//Specific messages to capture status
                // This helper is tagged TR and L2, and ValidateTest reads back only this first
                // entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TR, CoilType.L2));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty list, as after an unselected run, is reported as Error with a re-run hint
            // instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                // The four sub-results are numbered 1 to 4 and share the spec test ID prefix. Each
                // one is added to qITest only on a path that sets it.
                QITestResult verify_NEGO_packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NEGO packet", 1);
                QITestResult T_Terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult verifySRQ_GPpacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult verifytimingof2cNEGOpackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive NEGO packets", 4);

                // The NE_PHASE is looked up with index argument 0. Without it, only the NEGO Error
                // sub-result is recorded, and the T_terminate, timing and SRQ/GP checks are all
                // skipped.
                QIPhaseControl NE_phasectrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.NE_PHASE, 0);
                if (NE_phasectrl != null)
                {
                    // The NEGO packet is matched as a Renegotiate message, with index argument 1.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NE_phasectrl, MsgType.Renegotiate, 1);
                    if (Illegal_pkt != null)
                    {
                        //Test Case 1
                        verify_NEGO_packet.UpdateTestResult(TestResult.PASS);
                        verify_NEGO_packet.UpdateTestDesc(String.Format("Tester sent NEGO packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Milli_Sec)));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verify_NEGO_packet, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        qITest.AddTest(verify_NEGO_packet);

                        // All Renegotiate packets in the NE phase are collected, and the last one
                        // becomes the reference for T_terminate. With three NEGO packets in a row,
                        // the measurement therefore starts from the third.
                        List<QIMsg> Lstillegalpackets = NE_phasectrl.qIMsgs.FindAll(x => x.msgType == MsgType.Renegotiate);
                        if (Lstillegalpackets.Count > 0)
                        {
                            Illegal_pkt = Lstillegalpackets.Last();
                        }
                        else
                            Illegal_pkt = null;//Setting illegal packet to NULL to consider remaining packets in phase for measuring Tterminate

                        //Test Case 4
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(verifytimingof2cNEGOpackets, Lstillegalpackets);
                        // The description is written from the same list before the timing check
                        // runs on it with the arguments 60 and 20.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(verifytimingof2cNEGOpackets, Lstillegalpackets, 60, 20);
                        qITest.AddTest(verifytimingof2cNEGOpackets);
                        //Test Case 2: Verifying Tterminate
                        QIPhaseControl extcoilpresent = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.EXT_COIL_PRESENT, NE_phasectrl.index, 1);
                        if (extcoilpresent != null)
                        {
                            // Both searches take the first entry whose start time is later than
                            // the reference NEGO packet.
                            QIMsg Powertransfer = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.PTX && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg Voltagerequest = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Voltage_Request && x.dStartTime > Illegal_pkt.dStartTime);
                            // A voltage-request assertion takes precedence, so T_terminate comes
                            // from coil voltage. Otherwise it comes from the first later PTX
                            // packet, and with neither, the result is Error.
                            if (Voltagerequest != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(T_Terminate, Voltagerequest, Illegal_pkt, testCase.m_MeasurementObj);

                            }
                            else if (Powertransfer != null)
                            {
                                ObjComm.objhelper.GetT_terminate(T_Terminate, Powertransfer, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                T_Terminate.UpdateTestDesc("Could not find power transfer packet after the illegal packet, unable to measure T_terminate");
                                T_Terminate.UpdateTestResult(TestResult.Error);
                            }
                            //BSUT failed to detach within 1min after the start of CFG packet
                            QIMsg lastCFG = Powertransfer == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Unknown_ChargeObs, 0, Powertransfer.iMsgInd);
                            // Nullable arithmetic: if either packet is missing, the result is null
                            // and the comparison below is false, so no error is set. With PTX at
                            // 75 and CFG at 10, the interval is 65, which exceeds 60.
                            double? timeintervalDT = Powertransfer?.dStartTime - lastCFG?.dStartTime;
                            if (timeintervalDT > 60)
                            {
                                T_Terminate.UpdateTestDesc(String.Format("BSUT failed to detach within 1min after the start of CFG packet"));
                                // This overrides whatever result the T_terminate measurement above
                                // has set.
                                T_Terminate.UpdateTestResult(TestResult.Error);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(T_Terminate, Powertransfer.GlobalPktIndex, Powertransfer.dStartTime, lastCFG.dStartTime);

                            }
                            qITest.AddTest(T_Terminate);
                        }
                        else
                        {
                            //Exception sc: Could not verify Tterminate : test case failed
                            T_Terminate.UpdateTestDesc(String.Format("BSUT failed to detach , Tterminate > 28ms"));
                            T_Terminate.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(T_Terminate);
                        }

                    }
                    else
                    {
                        // This path is reached when the NE phase exists but holds no Renegotiate
                        // packet. Sub-results 2 and 4 are then never added, yet the SRQ/GP check
                        // below still runs.
                        verify_NEGO_packet.UpdateTestResult(TestResult.Error);
                        verify_NEGO_packet.UpdateTestDesc("Tester unable to send NEGO packet ,Verify the setup and rerun");
                        qITest.AddTest(verify_NEGO_packet);
                    }
                    //Test Case 3
                    List<QIMsg> listSRQ_GP = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQ_GP);
                    QIMsg verifySRQ_GPpacket_SA = null;
                    foreach (QIMsg qIMsg in listSRQ_GP)
                    {
                        QIMsgElement decodedElementval = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.SRQ_GP_data_packets);
                        // Only the first SRQ/GP packet whose decoded data-packets field equals 1
                        // is recorded, and the loop stops there.
                        if (decodedElementval.DecodedVal == 1)
                        {
                            verifySRQ_GPpacket_SA = qIMsg;
                            verifySRQ_GPpacket.UpdateTestDesc(String.Format("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(verifySRQ_GPpacket_SA.dStartTime, Units.Milli_Sec)));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifySRQ_GPpacket, verifySRQ_GPpacket_SA.GlobalPktIndex, verifySRQ_GPpacket_SA.dStartTime, verifySRQ_GPpacket_SA.dStartTime);
                            break;
                        }

                    }
                    // Finding such a packet yields Error. Finding none is a PASS, described as the
                    // SRQ/GP packet having been replaced by NEGO.
                    if (verifySRQ_GPpacket_SA != null)
                        verifySRQ_GPpacket.UpdateTestResult(TestResult.Error);
                    else
                    {
                        verifySRQ_GPpacket.UpdateTestResult(TestResult.PASS);
                        verifySRQ_GPpacket.UpdateTestDesc(String.Format("SRQ/GP packet is replaced with NEGO packet"));
                    }
                    qITest.AddTest(verifySRQ_GPpacket);
                }
                else
                {
                    verify_NEGO_packet.UpdateTestResult(TestResult.Error);
                    verify_NEGO_packet.UpdateTestDesc("Tester unable to send NEGO packet ,Verify the setup and rerun");
                    qITest.AddTest(verify_NEGO_packet);
                }

            }
            catch (Exception e)
            {
                // Any exception is logged at INFORMATION level. Sub-results already added to
                // qITest remain, and the rest are not added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, testCase.TestId.ToString() + "--> ValidateTest()" + e);
            }
            return retVal;
        }
        /// <summary>
        /// Builds one status element for Renegotiate packets with the ILLEGAL_EXTENSION_BITS
        /// decode. It holds the texts shown once the packet arrives and while it is still awaited,
        /// and it is wrapped in a StatusMessage with a count argument of 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> textissue = new List<StatusMessageElement>();
            StatusMessageElement statusMessage = new StatusMessageElement(MsgType.Renegotiate, false, 1, MsgDecodedEnum.ILLEGAL_EXTENSION_BITS);
            statusMessage.strReceivedExpData = "Tester sent NEGO data packet.";
            statusMessage.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            textissue.Add(statusMessage);
            return new StatusMessage(textissue, 1);

        }

        /// <summary>
        /// Nothing is done before execution, and PreValidationCheck below always returns false.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
