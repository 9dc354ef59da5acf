/*
 * Runs one tester scenario that loops a single Specific Request packet at the BSUT and then grades
 * the captured trace in up to three sub-results. ExecuteTestcase loads the looped packet, starts
 * the tester sections, waits on the status messages built by AddStatusMsgs and stores the captured
 * messages in one validation helper. ValidateTest passes the first helper to ValidateSubTest,
 * which finds the Power Transfer phase, checks its End of Packet, then the timing and data byte of
 * the Specific Request packets, then T-terminate. ExecuteTestcase must run before ValidateTest,
 * because the helper list is filled only there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_004 : TCExecutionAbstract
    {
        #region Overloaded methods
        /// <summary>
        /// Starts the tester service, and only for a selected test case loads the looped packet,
        /// runs the scenario and captures messages; Stop_Service runs whether or not the case was
        /// selected.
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
                // A one-element list is handed to LoopPacketwithTimer with Time mode, after
                // ClearPrevTestCase and before StartTestCase_V_1_3, so the loop is configured
                // before the scenario begins.
                List<QiPacket> tpaylist = new List<QiPacket>();
                QiPacket packet = new QiPacket(5, 0x00, 0x20, 0x00);
                packet.payload = new List<byte>() { 0x01, 0x0C };
                packet.PreambleCount = 0;
                tpaylist.Add(packet);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Time, tpaylist);
                #endregion
                #region Start Test case
                // The start call, the Display interaction and the Configure interaction run in
                // this order for the EPP coil before the wait for messages begins.
                ObjComm.StartTestCase_V_1_3((int)SectionID.Section_5, CoilType.EPP, SectionID.Section_10);
                ObjComm.Pol_UserInteractions(TestAction.Display, CoilType.EPP);
                ObjComm.Pol_UserInteractions(TestAction.Configure, CoilType.EPP);
                // Waits with the three-minute delay parameter, the firmware update count and the
                // two status elements from AddStatusMsgs; the messages fetched right after by
                // Getupdatedmsgs become the helper's data.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #endregion

                #region Add All validation helpers related to current test case                
                // Only one helper is added here, and ValidateTest reads index 0; for an unselected
                // case nothing is added, and ValidateTest then reports noncompliance.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Coil1, CoilType.EPP));
                #endregion
            }
            // Stop tester service
            ObjComm.Stop_Service(testCase.TestId);
            return bTestExecStatus;
        }

        /// <summary>
        /// With at least one helper, grades the first through ValidateSubTest and then re-applies
        /// the overall object's own TestResult; with none, sets noncompliance and a setup message
        /// with -1 as the description argument.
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
        /// Creates three sub-results numbered 1 to 3 (Control Error, Specific Request, T-terminate)
        /// and adds each to qITest only once its branch is reached. An exception is logged, and
        /// sub-results not yet added stay off the report.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult CE = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult IllegalPacket = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request packet", 2);
                QITestResult TTerminate = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);

                // Searches for the Power Transfer phase with arguments 0 and 20 and Control Error
                // as the message type; a null phase makes only the Control Error sub-result
                // noncompliant.
                var temp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20, MsgType.Control_Error); //Power Transfer phase
               
                if(temp != null)
                {
                    // The first End of Packet in the phase anchors the later timing. Example: an
                    // EOP at 10.0 s gives a window of 12.0 to 18.0 s, and a packet at exactly 12.0
                    // s fails because both bounds are strict.
                    var pt = ObjComm.objhelper.GetExpectedPacketfromPhase(temp, MsgType.End_of_packet, 1); //EOP
                    if (pt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CE, pt.GlobalPktIndex, pt.dStartTime, pt.dStartTime); //timing details
                        CE.UpdateTestResult(TestResult.COMPLIANCE);

                        qITest.AddTest(CE, true);

                        // The Interrogation phase is searched from the Power Transfer phase's
                        // index; if none is found, termination is judged from the Renegotiation
                        // phase in the final branch instead.
                        var iphase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Signal_Interrogation, temp.index, 1, MsgType.Control_Error); //Interrogation phase
                        if (iphase1 != null)
                        {
                            var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iphase1, MsgType.Specific_Request_packet_first_data_byte, 1); //Specific Request packet                           
                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(IllegalPacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime); //timing details to report
                                //8s limit from EOP 
                                if (Illegal_pkt.dStartTime < pt.dStartTime + 8 && Illegal_pkt.dStartTime > pt.dStartTime + 2) IllegalPacket.UpdateTestResult(TestResult.COMPLIANCE);//2s to 8s after the Ping Phase
                                else IllegalPacket.UpdateTestResult(TestResult.FAIL);
                                IllegalPacket.UpdateTestDesc("Tester sent Specific Request packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(pt.dStartTime + 2) + "~" + StaticHelpers.FormatTime(pt.dStartTime + 8) + " ]");

                                // Walks the first helper's messages in order, collecting each one
                                // after the EOP that has the found packet's type, and stops at the
                                // first Configuration packet after the EOP. Example: SRQ packets
                                // at 13, 18 and 23 s and then a CFG at 25 s collect three, and the
                                // one at 23 s becomes the reference.
                                List<QIMsg> Irrepkt = new List<QIMsg>(); //irrelevant packets
                                foreach (var ipkt in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (ipkt.dStartTime > pt.dStartTime && ipkt.msgType == MsgType.Configuration_packet1) break;
                                    else if (ipkt.dStartTime > pt.dStartTime && ipkt.msgType == Illegal_pkt.msgType) Irrepkt.Add(ipkt);
                                }
                                // If nothing was collected, the Specific Request packet found in
                                // the Interrogation phase stays the reference.
                                if (Irrepkt.Count > 0)
                                    Illegal_pkt = Irrepkt.Last(); //last pkt reported to Interrogation phase
                                else
                                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iphase1, MsgType.Specific_Request_packet_first_data_byte, 1);

                                // Replaces the description with the collected count;
                                // ValidateConsecutivePacketTiming then checks the spacing of the
                                // collected packets with 5000 and 3000 as its limit arguments.
                                IllegalPacket.UpdateTestDesc("Tester sent " + Irrepkt.Count + " consecutive SRQ packets.");
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(IllegalPacket, Irrepkt, 5000, 3000);
                                #region validate packet parameters
                                // Decodes the data element of the reference packet, which is the
                                // last collected one whenever any were collected.
                                var pktdata = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Specific_Request_Packet_Data);
                                // The data byte must equal the 0x01 in the looped payload. A
                                // matching byte keeps a noncompliant timing result set above.
                                if (pktdata.ParamValue == 0x01)
                                {
                                    IllegalPacket.UpdateTestResult(TestResult.COMPLIANCE);
                                    IllegalPacket.UpdateTestDesc("Tester sent Specific Request data packet as " + pktdata.ParamValue);
                                }
                                else
                                {
                                    IllegalPacket.UpdateTestResult(TestResult.NONCOMPLIANCE);
                                    IllegalPacket.UpdateTestDesc("Tester sent Specific Request data packet as " + pktdata.ParamValue);
                                }
                                #endregion
                                qITest.AddTest(IllegalPacket, true);

                                // Both searches take the first match after the reference packet's
                                // start, so earlier CFG or CONNECT messages are ignored. A CONNECT
                                // message, when present, is used over the CFG packet as the start
                                // of T-terminate, but either calculation runs only when a CFG
                                // packet exists.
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
                                    // CFG packet's message index; if none is found, diff is null
                                    // and the lifted comparison is false, so the one-minute check
                                    // is skipped. Example: entry at 100 s and CFG at 170 s give
                                    // diff 70, which exceeds 60 and sets noncompliance.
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
                                    // No CFG packet after the reference packet means no
                                    // termination was recorded, so T-terminate is added as
                                    // noncompliant.
                                    TTerminate.UpdateTestDesc("BSUT didn't removed power signal");
                                    TTerminate.UpdateTestResult(TestResult.NONCOMPLIANCE);
                                    qITest.AddTest(TTerminate, true);
                                }
                            }
                            else
                            {
                                // With no Specific Request packet in the Interrogation phase, the
                                // last message of the Power Transfer phase replaces the EOP as the
                                // reference, and termination is checked against the first CFG
                                // packet of a Renegotiation phase found after it, using the
                                // Specific Request message length.
                                pt = temp.qIMsgs.Last(); //Last packet reported in Power Transfer phase 
                                var iphase2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, temp.index, 1, MsgType.Control_Error); //Renegotiation phase                                        
                                if (iphase2 != null)
                                {
                                    var Ttrm = ObjComm.objhelper.GetExpectedPacketfromPhase(iphase2, MsgType.Configuration_packet1, 1); //CFG packet                           
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TTerminate, pt, Ttrm,EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request_packet_first_data_byte));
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
                            // Same Renegotiation check as above, reached when no Interrogation
                            // phase follows the Power Transfer phase; here the Specific Request
                            // sub-result is never added.
                            pt = temp.qIMsgs.Last(); //Last packet reported in Power Transfer phase  
                            var iphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, temp.index, 1, MsgType.Control_Error); //Renegotiation phase                                        
                            if (iphase != null)
                            {
                                var Ttrm = ObjComm.objhelper.GetExpectedPacketfromPhase(iphase, MsgType.Configuration_packet1, 1); //CFG packet                           
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TTerminate, pt, Ttrm, EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request_packet_first_data_byte));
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
                        // The phase exists but has no End of Packet, so only the Control Error
                        // sub-result is reported, as noncompliant.
                        CE.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        CE.UpdateTestResult(TestResult.NONCOMPLIANCE);
                        qITest.AddTest(CE, true);
                    }
                }
                else
                {
                    // Reached when the Power Transfer phase search returns null; the other two
                    // sub-results are not added.
                    CE.UpdateTestDesc("BSUT could not enter into Power Transfer phase with SRQ/gp packet,Verify the setup and re run");
                    CE.UpdateTestResult(TestResult.NONCOMPLIANCE);
                    qITest.AddTest(CE, true);
                }
            }
            catch (Exception e)
            {
                // Logs the test id with the exception; sub-results already added to qITest before
                // the throw remain there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }
            return bRetVal;
        }

        /// <summary>
        /// Added status message to show as Fetching Messages in status window
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds two status elements, numbered 1 and 2, for Communication and for the looped
            // Specific Request packet type, each with a received and a not-received text;
            // StatusMessage gets the list and 2.
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            #region Communication
            StatusMessageElement Status1 = new StatusMessageElement(MsgType.Communication, false, 1, MsgDecodedEnum.Communication_Status);
            Status1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Status1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(Status1);
            #endregion
            StatusMessageElement Status2 = new StatusMessageElement(MsgType.Specific_Request_packet_first_data_byte, false, 2, MsgDecodedEnum.Communication_Status);
            Status2.strReceivedExpData = "Tester sent SRQ/gp data packet.";
            Status2.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";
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
