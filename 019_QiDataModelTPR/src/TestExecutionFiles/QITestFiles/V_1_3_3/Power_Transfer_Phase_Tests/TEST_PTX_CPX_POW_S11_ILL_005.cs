/*
 * Runs one tester scenario that loops a single FOD packet at the BSUT and then grades the captured
 * trace in up to three sub-results. ExecuteTestcase loads the looped packet, starts the tester
 * sections, waits on the status messages built by AddStatusMsgs and stores the captured messages
 * in one validation helper. ValidateTest passes the first helper to ValidateSubTest, which finds
 * the Power Transfer phase, checks its End of Packet, then the timing and status byte of the FOD
 * packets, then T-terminate. ExecuteTestcase has to run before ValidateTest, since only it fills
 * the helper list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_005 : TCExecutionAbstract
    {
        #region Overloaded methods
        /// <summary>
        /// Starts the tester service, and for a selected test case only, loads the looped FOD
        /// packet, runs the scenario and captures messages; Stop_Service runs in both cases.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bTestExecStatus = false;

            // Start Tester Service
            ObjComm.Start_Service(testCase.TestId);

            // Run only if the test case is selected
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                #region Load conditions 
                // ClearPrevTestCase is called before LoopPacketwithTimer receives this one-packet
                // list in Time mode, and both come before StartTestCase_V_1_3.
                List<QiPacket> tpaylist = new List<QiPacket>();
                QiPacket packet = new QiPacket(5, 0x00, 0x22, 0x00);
                // The second payload byte, 0x39, is the same value the status check in
                // ValidateSubTest compares the decoded element against.
                packet.payload = new List<byte>() { 0x00, 0x39 };
                packet.PreambleCount = 0;
                tpaylist.Add(packet);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Time, tpaylist);
                #endregion
                #region Start Test case
                // The start call, then the Display and Configure interactions for the EPP coil,
                // must run in this order before the message wait.
                ObjComm.StartTestCase_V_1_3((int)SectionID.Section_5, CoilType.EPP, SectionID.Section_10);
                ObjComm.Pol_UserInteractions(TestAction.Display, CoilType.EPP);
                ObjComm.Pol_UserInteractions(TestAction.Configure, CoilType.EPP);
                // Waits with the three-minute delay parameter, the firmware update count and the
                // two status elements from AddStatusMsgs; Getupdatedmsgs then supplies the
                // messages for the helper.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #endregion

                #region Add All validation helpers related to current test case                
                // A single helper is added, and ValidateTest reads index 0; an unselected case
                // adds none, which ValidateTest reports as noncompliance.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Coil1, CoilType.EPP));
                #endregion
            }
            // Stop tester service
            ObjComm.Stop_Service(testCase.TestId);
            return bTestExecStatus;
        }

        /// <summary>
        /// With a helper present, grades the first one through ValidateSubTest and re-applies the
        /// overall object's own TestResult; with none, sets noncompliance and a setup message with
        /// -1 as the description argument.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bTestCaseStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bTestCaseStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NONCOMPLIANCE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bTestCaseStatus;
        }

        /// <summary>
        /// Creates sub-results 1 to 3 for Control Error, FOD and T-terminate, adding each to qITest
        /// only when its branch is reached; an exception is logged, and sub-results not yet added
        /// are left off.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult CE = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult IllegalPacket = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packet", 2);
                QITestResult TTerminate = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);

                // Searches for the Power Transfer phase with arguments 0 and 20 keyed to Control
                // Error; when it is null, only the Control Error sub-result is reported.
                var temp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20, MsgType.Control_Error); //Power Transfer phase
               
                if(temp != null)
                {
                    // The first End of Packet here anchors the FOD window of 2 to 8 seconds, both
                    // bounds strict. Example: an EOP at 30.0 s accepts a packet at 35.0 s and
                    // fails one at 38.0 s.
                    var pt = ObjComm.objhelper.GetExpectedPacketfromPhase(temp, MsgType.End_of_packet, 1); //EOP
                    if (pt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CE, pt.GlobalPktIndex, pt.dStartTime, pt.dStartTime); //timing details
                        CE.UpdateTestResult(TestResult.COMPLIANCE);

                        qITest.AddTest(CE, true);

                        // The Interrogation phase is searched from the Power Transfer phase's
                        // index; when absent, the final branch judges termination from the
                        // Renegotiation phase.
                        var iphase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Signal_Interrogation, temp.index, 1, MsgType.Control_Error); //Interrogation phase
                        if (iphase1 != null)
                        {
                            var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iphase1, MsgType.Foreign_Object_Detection, 1); //FOD packet                           
                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(IllegalPacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime); //timing details to report
                                //8s limit from EOP 
                                if (Illegal_pkt.dStartTime < pt.dStartTime + 8 && Illegal_pkt.dStartTime > pt.dStartTime + 2) IllegalPacket.UpdateTestResult(TestResult.COMPLIANCE);//2s to 8s after the Ping Phase
                                else IllegalPacket.UpdateTestResult(TestResult.FAIL);
                                IllegalPacket.UpdateTestDesc("Tester sent FOD packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(pt.dStartTime + 2) + "~" + StaticHelpers.FormatTime(pt.dStartTime + 8) + " ]");

                                // Walks the first helper's messages in order, keeping each
                                // FOD-type message after the EOP and stopping at the first
                                // Configuration packet after it. Example: FOD packets at 33 and 38
                                // s and then a CFG at 40 s collect two, and the one at 38 s
                                // becomes the reference.
                                List<QIMsg> Irrepkt = new List<QIMsg>(); //irrelevant packets
                                foreach (var ipkt in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (ipkt.dStartTime > pt.dStartTime && ipkt.msgType == MsgType.Configuration_packet1) break;
                                    else if (ipkt.dStartTime > pt.dStartTime && ipkt.msgType == Illegal_pkt.msgType) Irrepkt.Add(ipkt);
                                }
                                // With an empty collection the FOD packet found in the
                                // Interrogation phase stays the reference.
                                if (Irrepkt.Count > 0)
                                    Illegal_pkt = Irrepkt.Last(); //last pkt reported to Interrogation phase
                                else
                                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iphase1, MsgType.Foreign_Object_Detection, 1);

                                // Overwrites the description with the collected count;
                                // ValidateConsecutivePacketTiming then checks the collected
                                // packets' spacing against 5000 and 3000.
                                IllegalPacket.UpdateTestDesc("Tester sent " + Irrepkt.Count + " consecutive FOD/qf packets.");
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(IllegalPacket, Irrepkt, 5000, 3000);
                                #region validate packet parameters
                                // Decodes the FOD status element from the reference packet, the
                                // last collected one whenever any were collected.
                                var pktdata = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.First_Byte_of_FOD_Status_Packet);
                                // A null element fails this check here, and the report below
                                // prints an empty value for it. A passing check keeps an earlier
                                // timing non-compliance.
                                if (pktdata != null && pktdata.ParamValue == 0x39)
                                {
                                    IllegalPacket.UpdateTestResult(TestResult.COMPLIANCE);
                                    // ToString("X") prints the value in hexadecimal after the
                                    // literal prefix, so a value of 57 is reported as 0x39.
                                    IllegalPacket.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + pktdata.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    IllegalPacket.UpdateTestResult(TestResult.NONCOMPLIANCE);
                                    IllegalPacket.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + pktdata?.ParamValue.ToString("X"));
                                }
                                #endregion
                                qITest.AddTest(IllegalPacket, true);

                                // Both searches take the first match after the reference packet's
                                // start. A CONNECT message, when present, is used over the CFG
                                // packet as the start of T-terminate, but neither calculation runs
                                // without a CFG packet.
                                var CfgPkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Configuration_packet1 && x.dStartTime > Illegal_pkt.dStartTime); //Fetch any CFG pkt
                                var CONNECT = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CONNECT_ &&  x.dStartTime > Illegal_pkt.dStartTime);//Fetch ASU messages
                                if (CfgPkt != null)
                                {
                                    if (CONNECT != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(TTerminate, CONNECT, Illegal_pkt, testCase.m_MeasurementObj); //calculate the T-terminate from CONNECT state until undervoltage 
                                    }
                                    else
                                        ObjComm.objhelper.GetT_terminate(TTerminate, CfgPkt, Illegal_pkt, testCase.m_MeasurementObj); //calculate the T-terminate from CFG packet until undervoltage 
                                    #region Validating T-terminate to be within 1min
                                    // Finds the Power Transfer Phase Entry state change before the
                                    // CFG packet's message index; a missing entry leaves diff
                                    // null, the lifted comparison is false and the one-minute
                                    // check is skipped. Example: entry at 200 s and CFG at 250 s
                                    // give diff 50, which passes.
                                    var prevpkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Power_Transfer_Phase_Entry, MsgCategory.State_Change, 0, CfgPkt.iMsgInd);
                                    double? diff = CfgPkt.dStartTime - prevpkt?.dStartTime;
                                    if (diff > 60)
                                    {
                                        TTerminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        TTerminate.UpdateTestResult(TestResult.NONCOMPLIANCE);
                                        if (prevpkt != null) ModuleHelperTPR.Map_TestResult_Index_Timing(TTerminate, CfgPkt.GlobalPktIndex, CfgPkt.dStartTime, prevpkt.dStartTime); //timing details to report
                                    }
                                    #endregion
                                    qITest.AddTest(TTerminate, true);
                                }
                                else
                                {
                                    // With no CFG packet after the reference packet, T-terminate
                                    // is added as noncompliant.
                                    TTerminate.UpdateTestDesc("BSUT didn't removed power signal");
                                    TTerminate.UpdateTestResult(TestResult.NONCOMPLIANCE);
                                    qITest.AddTest(TTerminate, true);
                                }
                            }
                            else
                            {
                                // With no FOD packet in the Interrogation phase, the last message
                                // of the Power Transfer phase becomes the reference, and
                                // termination is checked against the first CFG packet of a
                                // following Renegotiation phase, using the FOD message length.
                                pt = temp.qIMsgs.Last(); //Last packet reported in Power Transfer phase 
                                var iphase2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, temp.index, 1, MsgType.Control_Error); //Renegotiation phase                                        
                                if (iphase2 != null)
                                {
                                    var Ttrm = ObjComm.objhelper.GetExpectedPacketfromPhase(iphase2, MsgType.Configuration_packet1, 1); //CFG packet                           
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TTerminate, pt, Ttrm, EnumHelper.GetMsgLengthfromEnum(MsgType.Foreign_Object_Detection));
                                }
                                else
                                {
                                    TTerminate.UpdateTestDesc("BSUT didn't removed power signal");
                                    TTerminate.UpdateTestResult(TestResult.NONCOMPLIANCE);
                                }
                                qITest.AddTest(TTerminate, true);
                            }
                        }
                        else
                        {
                            // Same Renegotiation check, reached when no Interrogation phase
                            // follows; the FOD sub-result is not added on this path.
                            pt = temp.qIMsgs.Last(); //Last packet reported in Power Transfer phase  
                            var iphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, temp.index, 1, MsgType.Control_Error); //Renegotiation phase                                        
                            if (iphase != null)
                            {
                                var Ttrm = ObjComm.objhelper.GetExpectedPacketfromPhase(iphase, MsgType.Configuration_packet1, 1); //CFG packet                           
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TTerminate, pt, Ttrm, EnumHelper.GetMsgLengthfromEnum(MsgType.Foreign_Object_Detection));
                            }
                            else
                            {
                                TTerminate.UpdateTestDesc("BSUT didn't removed power signal");
                                TTerminate.UpdateTestResult(TestResult.NONCOMPLIANCE);
                            }
                            qITest.AddTest(TTerminate, true);
                        }
                    }
                    else
                    {
                        // The phase has no End of Packet, so only the Control Error sub-result is
                        // reported, as noncompliant.
                        CE.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        CE.UpdateTestResult(TestResult.NONCOMPLIANCE);
                        qITest.AddTest(CE, true);
                    }
                }
                else
                {
                    // Reached when no Power Transfer phase is found; the FOD and T-terminate
                    // sub-results are not added.
                    CE.UpdateTestDesc("Tester unable to send FOD/qf packet,Verify the setup and re run");
                    CE.UpdateTestResult(TestResult.NONCOMPLIANCE);
                    qITest.AddTest(CE, true);
                }
            }
            catch (Exception e)
            {
                // Logs the test id with the exception; sub-results added to qITest before the
                // throw stay on it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            return bRetVal;
        }

        /// <summary>
        /// Added status message to show as Fetching Messages in status window
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds status elements 1 and 2 for Communication and for the looped FOD packet type,
            // each with received and not-received texts, and passes the list with 2 to
            // StatusMessage.
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            #region Communication
            StatusMessageElement Status1 = new StatusMessageElement(MsgType.Communication, false, 1, MsgDecodedEnum.Communication_Status);
            Status1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Status1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(Status1);
            #endregion
            StatusMessageElement Status2 = new StatusMessageElement(MsgType.Foreign_Object_Detection, false, 2, MsgDecodedEnum.Communication_Status);
            Status2.strReceivedExpData = "Tester sent FOD/qf data packet.";
            Status2.strNotreceivedExpData = "Tester yet to send FOD/qf data packet, please adjust the coil!";
            list.Add(Status2);
            return new StatusMessage(list, 2);
        }

        public override void PreExecutionCheck()
        {
            //Empty as not in use
        }

        public override bool PreValidationCheck()
        {
            //Empty as not in use
            return false;
        }
        #endregion

    }
}
