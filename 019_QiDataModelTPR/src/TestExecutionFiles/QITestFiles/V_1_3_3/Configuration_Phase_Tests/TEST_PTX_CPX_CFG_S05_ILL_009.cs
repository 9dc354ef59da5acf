/*
 * Drives one illegal-packet case on coil E1 and then grades the capture. ExecuteTestcase starts
 * the service, starts the test case with the illegal-packet option bytes plus three more, requests
 * Apply then Connect, waits for the Configuration and RP packets listed by AddStatusMsgs, and
 * stores the capture as a QIvalidationhelper. ValidateTest hands the first stored helper to
 * ValidateSubTest. ValidateSubTest finds the RP packet and the Configuration packet before it,
 * then adds up to three sub-results: the RP packet check, the T_terminate measurement and the
 * Configuration packet check.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
   internal class TEST_PTX_CPX_CFG_S05_ILL_009: TCExecutionAbstract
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

            // Start_Service runs before the selection check and Stop_Service after it, so the
            // service is started and stopped even for an unselected test case.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {

                List<Byte> lstata = new List<byte>();

                lstata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BSUT_ALLOW_ILLEGAL_PACKETS);
                // The first appended byte, 0x01, is the number later passed to VerifyRPP. The next
                // two, 0x3A then 0x12, read high byte first give 0x3A12 = 14866, the
                // Register_Address value that ValidateSubTest compares against.
                lstata.Add(0x01);
                lstata.Add(0x3A);
                lstata.Add(0x12);
                ObjComm.StartTestCase_V_1_3(17, CoilType.E1, SectionID.RCBSUTS05, false, true, lstata);
                ObjComm.Pol_UserInteractions(TestAction.Apply, CoilType.E1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.E1, true, true, false);
                // Waits for the two packets described by AddStatusMsgs, with the one-minute delay
                // parameter. Its outcome is not checked, so the helper below is built from
                // whatever was captured.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

            }
            ObjComm.Stop_Service(testCase.TestId);
            
            return retVal;
        }
        #endregion

        #region  Testcase Validations

        public override Boolean ValidateTest()
        {
            Boolean blretVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                blretVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubTest received this same TestResultObject as qITest and added its
                // sub-results to it; its current TestResult is then passed back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when no capture was stored, for example when the test case was not
                // selected during execution.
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
                // The sub-results are numbered 1 to 3 and, when every packet is found, are added
                // to qITest in that order. An early exit adds only the sub-result that names the
                // missing piece.
                QITestResult RPIllegalpackethelper = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/1 packet", 1);
                QITestResult PTXillegalT_terminatehelper = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult CRPConfigpackethelper = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                double linetime = 0;

               

                // The RP packet is searched for only inside the
                // Identification_And_Configuration_Phase picked from the captured phases.
                QIPhaseControl IllegalpacketQIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);

                if (IllegalpacketQIPhaseControl != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IllegalpacketQIPhaseControl, MsgType.B1IllegalRegisterPkt);
                    if (Illegal_pkt!=null)
                    {
                        // VerifyRPP grades the RP packet against 1, the value of the first
                        // appended payload byte. The address check below may set this result
                        // again.
                        ObjComm.objhelper.VerifyRPP(RPIllegalpackethelper, 
                            Illegal_pkt, 
                            1);
                        // Walks back from the RP packet's phase index to the earlier
                        // Cmd_Negotiation phase. The Configuration packet is taken from that
                        // phase, not from the phase holding the RP packet.
                        QIPhaseControl CFGphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Cmd_Negotiation, IllegalpacketQIPhaseControl.index);
                        if (CFGphase != null)
                        {
                            QIMsg CFGpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFGphase, MsgType.B1Configuration);
                            if (CFGpkt != null)
                            {
                                QIMsgElement SentExpVal = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Register_Address);
                                // A Register_Address of 14866 (0x3A12) matches the two bytes
                                // appended in ExecuteTestcase and marks the RP sub-result PASS.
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
                                    // When SentExpVal is null, the ?. yields null, concatenation
                                    // treats it as empty, and the description ends at 0x.
                                    RPIllegalpackethelper.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + SentExpVal?.ParamValue.ToString("X"));
                                }
                                // Takes the message directly after the Configuration packet in the
                                // full capture; true and sectionstatus are handed to
                                // GetImmediateQImsg unchanged.
                                QIMsg immediateCFGpkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFGpkt, true,MsgDecodedEnum.sectionstatus);
                                // If no message follows, the null-conditional makes this
                                // comparison false, so the NE branch runs and immediateCFGpkt is
                                // never dereferenced.
                                if (immediateCFGpkt?.msgType == Illegal_pkt.msgType)
                                {
                                    // The address check is repeated so that a missing or wrong
                                    // address keeps its NE or FAIL result and is not promoted to
                                    // PASS by the ordering check.
                                    if (SentExpVal != null && SentExpVal.ParamValue == 14866)
                                    {
                                        RPIllegalpackethelper.UpdateTestResult(TestResult.PASS);
                                        RPIllegalpackethelper.UpdateTestDesc("RP packet is sent next immediate to CFG packet");
                                    }

                                    qITest.AddTest(RPIllegalpackethelper);
                                    // On this branch the message after the Configuration packet is
                                    // the RP packet itself, so its index and times are mapped to
                                    // the RP sub-result.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(RPIllegalpackethelper, immediateCFGpkt.GlobalPktIndex, immediateCFGpkt.dStartTime, immediateCFGpkt.dStopTime);

                                }
                                else
                                {
                                    RPIllegalpackethelper.UpdateTestResult(TestResult.NE);
                                    RPIllegalpackethelper.UpdateTestDesc("RP packet is not sent next immediate to CFG packet, Verify the setup and rerun");

                                    qITest.AddTest(RPIllegalpackethelper);
                                    
                                }

                                
                               // List.Find returns the first match in list order, and only
                               // messages starting after the RP packet count. A firmware
                               // coil-voltage assertion is the first choice for measuring
                               // T_terminate from the RP packet.
                               var FWAssersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (Int32)x.msgType == (Int32)MsgType.VRC2_Coil_Voltage && x.dStartTime > Illegal_pkt.dStartTime);
                                if (FWAssersionMsg != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(PTXillegalT_terminatehelper, FWAssersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                else
                                {
                                    // Fallback reference: the first FW_Error in the full capture
                                    // that starts after the RP packet.
                                    var FwErrorMsg = qIvalidationhelper.qIMsgs.Find(x => (Int32)x.msgType == (Int32)MsgType.FW_Error && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (FwErrorMsg != null)
                                        ObjComm.objhelper.GetT_terminate(PTXillegalT_terminatehelper, FwErrorMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                    else
                                    {
                                        // With neither reference message, no T_terminate is
                                        // measured and the sub-result fails outright.
                                        PTXillegalT_terminatehelper.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        PTXillegalT_terminatehelper.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                qITest.AddTest(PTXillegalT_terminatehelper);

                                ObjComm.objhelper.VerifyConfigurationPacket( CRPConfigpackethelper, CFGpkt);
                                
                                qITest.AddTest(CRPConfigpackethelper);
                            }
                            else
                            {
                                // The Cmd_Negotiation phase exists but holds no Configuration
                                // packet. Only this NE sub-result is added, not the RP result
                                // graded by VerifyRPP.
                                CRPConfigpackethelper.UpdateTestResult(TestResult.NE);
                                CRPConfigpackethelper.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(CRPConfigpackethelper);
                            }
                        }
                        else
                        {
                            CRPConfigpackethelper.UpdateTestResult(TestResult.NE);
                            CRPConfigpackethelper.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(CRPConfigpackethelper);
                        }
                    }
                    else
                    {
                       
                        // The identification and configuration phase holds no illegal register
                        // packet, so the RP sub-result is NE.
                        RPIllegalpackethelper.UpdateTestResult(TestResult.NE);
                        RPIllegalpackethelper.UpdateTestDesc("Tester unable to send RP/1 packet");
                        qITest.AddTest(RPIllegalpackethelper);
                    }

                    

                }
                else
                {
                    // No Identification_And_Configuration_Phase was found. The whole capture goes
                    // to ValidateIllegalPacketsTermination with the expected illegal-packet length
                    // from EnumHelper, and the RP sub-result passed to it is then added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(RPIllegalpackethelper, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.B1IllegalRegisterPkt));
                    qITest.AddTest(RPIllegalpackethelper);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with AssertandContinue and not rethrown. Sub-results
                // already added stay on qITest, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AssertandContinue, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return blretVal;
        }

        #endregion


        #region STATUS MESSAGE UPDATE

        /// <summary>
        /// Builds the status list for waitforvalidMsgs: the Configuration packet as element 1 and
        /// the RP packet as element 2, the order ValidateSubTest expects in the capture. Each
        /// element holds one prompt for when its packet arrived and one for when it has not.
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
