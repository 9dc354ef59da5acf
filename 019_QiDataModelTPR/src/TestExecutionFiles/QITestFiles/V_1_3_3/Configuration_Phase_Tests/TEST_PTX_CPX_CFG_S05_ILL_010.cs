/*
 * Sends an illegal RP packet selected by the payload byte 0x02 on coil E1 and checks how the
 * capture reflects it. ExecuteTestcase brackets the run with Start_Service and Stop_Service,
 * builds the payload, asks for Apply then Connect, waits for the packets AddStatusMsgs names, and
 * saves the capture in qIvalidationhelpers. ValidateTest passes the first saved capture to
 * ValidateSubTest. ValidateSubTest finds the RP packet in the identification and configuration
 * phase and the Configuration packet in the Cmd_Negotiation phase before it. It then records the
 * RP check, the T_terminate measurement and the Configuration packet check.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{ 
    internal class TEST_PTX_CPX_CFG_S05_ILL_010 : TCExecutionAbstract
    {
        #region TestcaseExecution
        public override void PreExecutionCheck()
        {
           
        }

        public override Boolean PreValidationCheck()
        {
            return true;
        }

        public override Boolean ExecuteTestcase()
        {
          
            Boolean retVal = false;

            // The service is started ahead of the selection test and stopped after it, so an
            // unselected test case still gets the start and stop pair.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {

                List<Byte> lstata = new List<byte>();

                lstata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BSUT_ALLOW_ILLEGAL_PACKETS);
                 // 0x02 equals the argument later given to VerifyRPP. The bytes 0x3A and 0x12,
                 // high byte first, make 0x3A12 = 14866, the Register_Address value checked during
                 // validation.
                 lstata.Add(0x02);
                lstata.Add(0x3A);
                lstata.Add(0x12);
                ObjComm.StartTestCase_V_1_3(17, CoilType.E1, SectionID.RCBSUTS05, false, true, lstata);

                ObjComm.Pol_UserInteractions(TestAction.Apply, CoilType.E1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.E1, true, true, false);
                
                // The status messages from AddStatusMsgs define what is waited for; the result of
                // the wait is not checked, so a partial capture is still stored below.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()) );
            }

            ObjComm.Stop_Service(testCase.TestId);
            
            return retVal;
        }
        #endregion

        #region TestcaseValidation
        public override Boolean ValidateTest()
        {
            Boolean blretVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                blretVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The sub-results were added to this same object through qITest, and its resulting
                // TestResult is fed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture was stored, as happens when the test case was not selected in
                // ExecuteTestcase.
                testCase.TestResultObject.UpdateTestResult(TestResult.NE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blretVal;
        }

        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean blretVal = false;
            try
            {
                // Numbered 1 to 3, these three sub-results are added to qITest in order when all
                // packets exist. Each early exit adds only the one sub-result that reports what
                // was missing.
                QITestResult RPIllegalpackethelper = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/2 packet", 1);
                QITestResult PTXillegalT_terminatehelper = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult CRPConfigpackethelper = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                double linetime = 0;

                // The RP packet is looked for only within the
                // Identification_And_Configuration_Phase of the captured phases.
                QIPhaseControl IllegalpacketQIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);

                if (IllegalpacketQIPhaseControl != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IllegalpacketQIPhaseControl, MsgType.B1IllegalRegisterPkt);
                    if (Illegal_pkt != null)
                    {
                        // The 2 passed here matches the first appended payload byte. The address
                        // check that follows can set the RP result again.
                        ObjComm.objhelper.VerifyRPP(RPIllegalpackethelper, Illegal_pkt, 2);
                        // The Configuration packet comes from the Cmd_Negotiation phase before the
                        // RP packet's phase index, not from the RP packet's own phase.
                        QIPhaseControl CFGphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Cmd_Negotiation, IllegalpacketQIPhaseControl.index);
                        if (CFGphase != null)
                        {
                            QIMsg CFGpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFGphase, MsgType.B1Configuration);
                            if (CFGpkt != null)
                            {
                                QIMsgElement SentExpVal = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Register_Address);
                                // 14866 is 0x3A12, the two bytes appended in ExecuteTestcase; a
                                // match sets the RP sub-result to PASS.
                                if (SentExpVal != null && SentExpVal.ParamValue == 14866)
                                {

                                    RPIllegalpackethelper.UpdateTestResult(TestResult.PASS);
                                    RPIllegalpackethelper.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + SentExpVal.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    // Set directly, as UpdateTestResult would keep the PASS from VerifyRPP.
                                    if (RPIllegalpackethelper.TestResult != TestResult.FAIL)
                                        RPIllegalpackethelper.TestResult = TestResult.NE;
                                    // A null SentExpVal turns the ?. expression into null, which
                                    // concatenates as empty, leaving the description ending at 0x.
                                    RPIllegalpackethelper.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + SentExpVal?.ParamValue.ToString("X"));
                                }
                                // Picks the message that immediately follows the Configuration
                                // packet in the full message list, with the true flag and
                                // sectionstatus passed through.
                                QIMsg immediateCFGpkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFGpkt, true, MsgDecodedEnum.sectionstatus);
                                // With no following message, the lifted comparison is false, so
                                // the NE branch is taken and immediateCFGpkt is never
                                // dereferenced.
                                if (immediateCFGpkt?.msgType == Illegal_pkt.msgType)
                                {
                                    // Re-checking the address keeps a missing or wrong address
                                    // from being promoted to PASS just because the packet order is
                                    // right.
                                    if (SentExpVal != null && SentExpVal.ParamValue == 14866)
                                    {
                                        RPIllegalpackethelper.UpdateTestResult(TestResult.PASS);
                                        RPIllegalpackethelper.UpdateTestDesc("RP packet is sent next immediate to CFG packet");
                                    }

                                    qITest.AddTest(RPIllegalpackethelper);
                                    // The following message on this branch is the RP packet, so
                                    // its global index and start and stop times are attached to
                                    // the RP sub-result.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(RPIllegalpackethelper, immediateCFGpkt.GlobalPktIndex, immediateCFGpkt.dStartTime, immediateCFGpkt.dStopTime);
                                }
                                else
                                {
                                    RPIllegalpackethelper.UpdateTestResult(TestResult.NE);
                                    RPIllegalpackethelper.UpdateTestDesc("RP packet is not sent next immediate to CFG packet, Verify the setup and rerun");

                                    qITest.AddTest(RPIllegalpackethelper);

                                }

                                // Find returns the earliest matching message in list order among
                                // those starting after the RP packet. A firmware coil-voltage
                                // assertion is used first as the end point for T_terminate.
                                var FWAssersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (Int32)x.msgType == (Int32)MsgType.VRC2_Coil_Voltage && x.dStartTime > Illegal_pkt.dStartTime);
                                if (FWAssersionMsg != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(PTXillegalT_terminatehelper, FWAssersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                else
                                {
                                    // If no such assertion exists, the first FW_Error after the RP
                                    // packet in the full capture is used instead.
                                    var FwErrorMsg = qIvalidationhelper.qIMsgs.Find(x => (Int32)x.msgType == (Int32)MsgType.FW_Error && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (FwErrorMsg != null)
                                        ObjComm.objhelper.GetT_terminate(PTXillegalT_terminatehelper, FwErrorMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                    else
                                    {
                                        // Neither end point exists, so T_terminate fails without a
                                        // measurement.
                                        PTXillegalT_terminatehelper.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        PTXillegalT_terminatehelper.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                qITest.AddTest(PTXillegalT_terminatehelper);

                                ObjComm.objhelper.VerifyConfigurationPacket(CRPConfigpackethelper, CFGpkt);

                                qITest.AddTest(CRPConfigpackethelper);
                            }
                            else
                            {
                                // The phase was found but has no Configuration packet. Only this
                                // NE sub-result is added; the RP result from VerifyRPP is not.
                                CRPConfigpackethelper.UpdateTestResult(TestResult.NE);
                                CRPConfigpackethelper.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(CRPConfigpackethelper);
                            }
                        }
                        else
                        {
                            // No Cmd_Negotiation phase was found before the RP packet's phase, and
                            // again only the Configuration sub-result is added.
                            CRPConfigpackethelper.UpdateTestResult(TestResult.NE);
                            CRPConfigpackethelper.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(CRPConfigpackethelper);
                        }
                    }
                    else
                    {
                        
                        // The phase exists but contains no illegal register packet, so the RP
                        // sub-result is NE.
                        RPIllegalpackethelper.UpdateTestResult(TestResult.NE);
                        RPIllegalpackethelper.UpdateTestDesc("Tester unable to send RP/2 packet");
                        qITest.AddTest(RPIllegalpackethelper);
                        
                    }
                }
                else
                {
                    // Without the identification and configuration phase, the capture goes to
                    // ValidateIllegalPacketsTermination with the expected illegal-packet length
                    // from EnumHelper, and the RP sub-result passed to it is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(RPIllegalpackethelper, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.B1IllegalRegisterPkt));
                    qITest.AddTest(RPIllegalpackethelper);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with AssertandContinue and swallowed. Sub-results added so
                // far remain on qITest, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AssertandContinue, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return blretVal;
        }
        #endregion

        #region STATUS MESSAGE UPDATE

        /// <summary>
        /// Lists the Configuration packet as element 1 and the RP packet as element 2 for the wait,
        /// matching the order ValidateSubTest checks. Each element pairs a received prompt with a
        /// not-yet-received prompt.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusmessages = new List<StatusMessageElement>();
            StatusMessageElement stmsg = new StatusMessageElement(MsgType.B1Configuration, false, 1, MsgDecodedEnum.sectionstatus);
            stmsg.strReceivedExpData = "Tester sent Configuration packet.";
            stmsg.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            lststatusmessages.Add(stmsg);

            StatusMessageElement stmsg1 = new StatusMessageElement(MsgType.B1IllegalRegisterPkt, false, 2, MsgDecodedEnum.sectionstatus);
            stmsg1.strReceivedExpData = "Tester sent RP data packet.";
            stmsg1.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            lststatusmessages.Add(stmsg1);

            return new StatusMessage(lststatusmessages, 2);
        }
        #endregion
    }
}
