/*
 * Runs and checks one Qi compliance case in which the tester is set up with the
 * Send_Illegl_DataStreamResponseinNE additional case, and Data Stream Response (DSR) packets are
 * validated. ExecuteTestcase captures messages between Start_Service and Stop_Service and adds a
 * QIvalidationhelper to the shared qIvalidationhelpers list. ValidateTest then passes the first
 * helper to ValidateSubTest, so the two must run in that order. ValidateSubTest records up to four
 * numbered sub-results: the DSR packet, T_terminate, the timing of consecutive DSR packets, and
 * the absence of SRQ/GP packets. AddStatusMsgs provides the operator status text used during the
 * wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using System.IO;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_005 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Stop_Service always follows, even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case captures nothing, and ValidateTest then reports Error because the
            // helper list is empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Additionaltestcases = new List<byte>();
                // The freshly created list is discarded and replaced by the bytes decoded from the
                // DSR additional-case value, which are handed to StartTestCase_V_1_3.
                Additionaltestcases = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Send_Illegl_DataStreamResponseinNE);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The value passed is 78 minus the DSR packet length, so a length of 30 gives 48.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.DSR_Pkt_length);
                ObjComm.StartTestCase_V_1_3(5, CoilType.L2, SectionID.S7, false, false, Additionaltestcases);
                ObjComm.Pol_UserInteractions(TestAction.PLACECOIL);
                ObjComm.Pol_UserInteractions(TestAction.REMOVECOIL, CoilType.L2);
                // Waits using a count of 10 and the one-minute delay parameter, with the DSR
                // status from AddStatusMsgs shown meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());//Specific messages to capture status
                // The helper is tagged TR and L2, and it is the only entry ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TR, CoilType.L2));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // With no captured helper, the overall result becomes Error and a re-run hint replaces
            // any validation.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result once the sub-results are attached.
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
                // The sub-results are numbered 1 to 4 with the spec test ID as prefix, and each
                // one is added only on a branch that fills it in.
                QITestResult verify_DSR_packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Data Stream Response packet", 1);
                QITestResult T_Terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult verifySRQ_GPpacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult verifytimingof2cDSRpackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive DSR packets", 4);
                // The phase searched is SELECT_PHASE with index argument 0, even though the
                // variable is named NE_phasectrl. If it is missing, only the DSR Error sub-result
                // is added.
                QIPhaseControl NE_phasectrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.SELECT_PHASE, 0);
                if (NE_phasectrl != null)
                {
                    //Test Case 1
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NE_phasectrl, MsgType.Data_Stream_Response, 1);
                    if (Illegal_pkt != null)
                    {
                        verify_DSR_packet.UpdateTestResult(TestResult.PASS);
                        verify_DSR_packet.UpdateTestDesc(String.Format("Tester sent DSR packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Milli_Sec)));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verify_DSR_packet, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        qITest.AddTest(verify_DSR_packet);
                        // Every DSR packet in the phase is gathered, and the last one replaces the
                        // reference used for T_terminate.
                        List<QIMsg> Lstillegalpackets = NE_phasectrl.qIMsgs.FindAll(x => x.msgType == MsgType.Data_Stream_Response);
                        if (Lstillegalpackets.Count > 0)
                        {
                            Illegal_pkt = Lstillegalpackets.Last();
                            // The timing sub-result is pinned to the first DSR packet, from its
                            // start to its stop time.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifytimingof2cDSRpackets, Lstillegalpackets.First().GlobalPktIndex, Lstillegalpackets.First().dStartTime, Lstillegalpackets.First().dStopTime);
                        }
                        else
                            Illegal_pkt = null;//Setting illegal packet to NULL to consider remaining packets in phase for measuring Tterminate


                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(verifytimingof2cDSRpackets, Lstillegalpackets);
                        // The description is filled in from the same list before the timing check
                        // runs with the arguments 60 and 20.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(verifytimingof2cDSRpackets, Lstillegalpackets, 60, 20);
                        qITest.AddTest(verifytimingof2cDSRpackets);
                        //Test Case 2: Verifying Tterminate
                        QIPhaseControl extcoilpresent = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.EXT_COIL_PRESENT, NE_phasectrl.index, 1);
                        if (extcoilpresent != null)
                        {
                            // Each search returns the first entry starting after the reference DSR
                            // packet.
                            QIMsg Powertransfer = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.PTX && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg Voltagerequest = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Voltage_Request && x.dStartTime > Illegal_pkt.dStartTime);
                            // A voltage-request assertion is preferred and gives T_terminate from
                            // coil voltage. A later PTX packet is the fallback, and with neither,
                            // the result is Error.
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
                            // If either packet is missing, the nullable difference is null and the
                            // test below is false. For example, PTX at 80 and CFG at 15 give 65,
                            // which is over 60 and so marks Error.
                            double? timeintervalDT = Powertransfer?.dStartTime - lastCFG?.dStartTime;
                            if (timeintervalDT > 60)
                            {
                                T_Terminate.UpdateTestDesc(String.Format("BSUT failed to detach within 1min after the start of CFG packet"));
                                // This replaces the result set by the T_terminate measurement
                                // above.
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
                        // This path is taken when the phase has no DSR packet. The timing and
                        // T_terminate sub-results are then left out, but the SRQ/GP check still
                        // follows.
                        verify_DSR_packet.UpdateTestResult(TestResult.Error);
                        verify_DSR_packet.UpdateTestDesc("Tester unable to send Data Stream Response packet ,Verify the setup and rerun");
                        qITest.AddTest(verify_DSR_packet);
                    }
                    //Test Case 3
                    List<QIMsg> listSRQ_GP = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQ_GP);
                    QIMsg verifySRQ_GPpacket_SA = null;
                    foreach (QIMsg qIMsg in listSRQ_GP)
                    {
                        QIMsgElement decodedElementval = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.SRQ_GP_data_packets);
                        // The first SRQ/GP packet whose decoded data-packets field is 1 is kept,
                        // with its start and stop times, and scanning ends.
                        if (decodedElementval.DecodedVal == 1)
                        {
                            verifySRQ_GPpacket_SA = qIMsg;
                            verifySRQ_GPpacket.UpdateTestDesc(String.Format("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(verifySRQ_GPpacket_SA.dStartTime, Units.Milli_Sec)));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifySRQ_GPpacket, verifySRQ_GPpacket_SA.GlobalPktIndex, verifySRQ_GPpacket_SA.dStartTime, verifySRQ_GPpacket_SA.dStopTime);
                            break;
                        }

                    }
                    // A matching SRQ/GP packet makes this sub-result Error. Having none is a PASS,
                    // described as SRQ/GP having been replaced by DSR.
                    if (verifySRQ_GPpacket_SA != null)
                        verifySRQ_GPpacket.UpdateTestResult(TestResult.Error);
                    else
                    {
                        verifySRQ_GPpacket.UpdateTestResult(TestResult.PASS);
                        verifySRQ_GPpacket.UpdateTestDesc(String.Format("SRQ/GP packet is replaced with DSR packet"));
                    }
                    qITest.AddTest(verifySRQ_GPpacket);
                }
                else
                {
                    verify_DSR_packet.UpdateTestResult(TestResult.Error);
                    verify_DSR_packet.UpdateTestDesc("Tester unable to send Data Stream Response packet ,Verify the setup and rerun");
                    qITest.AddTest(verify_DSR_packet);
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged at INFORMATION level. Sub-results added before the
                // exception stay on qITest, and later ones are dropped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFORMATION, testCase.TestId.ToString() + "--> ValidateTest()" + e);
            }
            return retVal;
        }
        /// <summary>
        /// Returns one status element for Data Stream Response packets with the
        /// ILLEGAL_EXTENSION_BITS decode, holding the arrived and still-awaited texts, wrapped with
        /// a count argument of 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> textissue = new List<StatusMessageElement>();
            StatusMessageElement statusMessage = new StatusMessageElement(MsgType.Data_Stream_Response, false, 1, MsgDecodedEnum.ILLEGAL_EXTENSION_BITS);
            statusMessage.strReceivedExpData = "Tester sent DSR data packet.";
            statusMessage.strNotreceivedExpData = "Tester yet to send DSR data packet, please adjust the coil!";
            textissue.Add(statusMessage);
            return new StatusMessage(textissue, 1);

        }

        /// <summary>
        /// No pre-execution step exists for this case, and PreValidationCheck always returns false.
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
