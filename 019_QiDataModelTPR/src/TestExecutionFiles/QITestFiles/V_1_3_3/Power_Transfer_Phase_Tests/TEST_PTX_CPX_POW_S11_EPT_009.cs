/*
 * Runs one compliance case. The tester keeps sending a one-byte data packet carrying 0x0A, and the
 * captured traffic is then checked to see whether the base station under test ends power transfer.
 * ExecuteTestcase sets up the looped packet, starts the session, asks the operator to place and
 * then remove the receiver, and stores the capture as a QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest has to run afterwards, because it reads only the first stored helper and hands it
 * to ValidateSubTest. ValidateSubTest finds the EPT identification phase and fills up to three
 * subresults: the payload byte, the spacing of repeated packets, and the termination timing.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    #region Using Directives

    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion Using Directives

    internal class TEST_PTX_CPX_POW_S11_EPT_009 : TCExecutionAbstract
    {
        #region Public Methods

        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            // Start_Service is paired with Stop_Service at the end, which runs whether or not the
            // case is selected, so the service is closed on every path.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case sends and captures nothing and adds no helper here, so
            // ValidateTest has nothing new to check.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<QiPacket> listpacketDetails = new List<QiPacket>();

                // The payload byte set here is the value ValidateSubTest compares against the
                // decoded element, so the two must change together.
                QiPacket packetDetails = new QiPacket((double)5, 0, (byte)QiDefines.QiMsgCategory.Data, 0, false, false)
                {
                    payload = new List<byte> { 0x0A },//Illegal EPT code 
                    PreambleCount = 0
                };
                listpacketDetails.Add(packetDetails);
                // Leftover state from a previous case is cleared before the new packet list is
                // handed to LoopPacketwithTimer on the next line.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.invalidMode, listpacketDetails);

                // The session starts only after the packet loop is configured, for spec version
                // QI_V_1_3_3 on the HPP coil in section sTID_PTx_BPP_POW_S11.
                ObjComm.StartTestCase_V_1_3(4, CoilType.HPP, SectionID.sTID_PTx_BPP_POW_S11, false, false, null, false, -1, true, (int)TestMeasType.E_NONE, false, false, -1, QISpecVersion.QI_V_1_3_3);

                // The operator prompts run in a fixed order: place first, then remove, before
                // waiting for the messages.
                ObjComm.Pol_UserInteractions(TestAction.e_PLACEACENTER, CoilType.HPP);
                ObjComm.Pol_UserInteractions(TestAction.e_REMOVE, CoilType.HPP);
                // Waits for the expected traffic, bounded by the one-minute delay parameter,
                // showing the prompts from AddStatusMsgs as each message type arrives or is still
                // missing.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated message log; ValidateTest reads only index 0, so any
                // helper appended later is not validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.other, CoilType.HPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bReturn;
        }

        public override bool ValidateTest()
        {
            bool bReturn = false;

            // An empty list means nothing was captured, so the whole case is marked Invalid with a
            // hint to check the setup and re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its subresults to TestResultObject, and the next line
                // applies that object's resulting TestResult.
                bReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(QiDefines.TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bReturn;
        }

        /// <summary>
        /// Works through a chain of lookups where each missing item stops the chain and records
        /// only an Invalid test1. Only a complete path adds test1, test3 and test2, in that order.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;

            // Any exception thrown by the helpers is written to the debug log with the test id and
            // not rethrown, and subresults already added to qITest remain.
            try
            {
                QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify EPT/an packet", 1);
                QITestResult test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 2);
                QITestResult test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure timing of EPT/an packet", 3);
                double TerminationTiming = 0;

                // Searches the captured phases for the EPT identification phase; null means it was
                // not found and the last else records test1 as Invalid.
                QIPhaseControl EPTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.powerTransferEPTidentification, 0, 5, MsgType.ServiceReq);
                if (EPTPhase != null)
                {
                    // A Ping must exist in the phase before the data packet is checked; without
                    // one, test1 reports that the tester could not send.
                    QIMsg TesterMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(EPTPhase, MsgType.Ping, 1);
                    if (TesterMsg != null)
                    {
                        // The ServiceReq packet fetched here is the one whose payload is decoded
                        // and whose index and start and stop times are mapped onto test1.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(EPTPhase, MsgType.ServiceReq, 0);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.eEPT0x00); //EPT/an
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // Only an exact 0x0A passes. Any other value marks test1 Invalid
                            // instead of failed, and both descriptions quote the packet start
                            // time.
                            if (element.ParamValue == 0x0A)
                            {
                                test1.UpdateTestResult(QiDefines.TestResult.PASS);
                                test1.UpdateTestDesc("Tester sent EPT/an data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                            }
                            else
                            {
                                test1.UpdateTestResult(QiDefines.TestResult.Invalid);
                                test1.UpdateTestDesc("Tester unable to send EPT/an data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));

                            }
                            qITest.AddTest(test1);

                            // The last ServiceReq in the phase becomes the reference point for
                            // termination, so T-terminate is measured from the final packet. For
                            // example, packets at 1.0, 1.5 and 2.0 give a reference of 2.0.
                            List<QIMsg> listqIMsgs = EPTPhase.qIMsgs.FindAll(x => x.msgType == MsgType.ServiceReq);//Select all EPT packets
                            if (listqIMsgs.Count > 0)
                                Illegal_pkt = listqIMsgs.Last();
                            else
                                Illegal_pkt = null;
                            // The count covers every ServiceReq in the phase, including the packet
                            // checked for test1.
                            test3.UpdateTestDesc("Tester sent" + " " + listqIMsgs.Count.ToString() + " " + "consecutive EPT packets.");
                            // The helper writes its verdict on the packet spacing into test3 using
                            // the two limits passed here.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(test3, listqIMsgs, 5000, 3000);
                            qITest.AddTest(test3);

                            // Looks for a power-transfer phase relative to EPTPhase.index; if
                            // there is none, test2 says the BSUT did not remove power and is
                            // marked Invalid.
                            QIPhaseControl TerminationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransferPt, EPTPhase.index, 1);
                            if (TerminationPhase != null)
                            {
                                // List.Find returns the first PowerControl message that starts
                                // after the reference packet, or null when there is none.
                                QIMsg TerminatinPkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.PowerControl && x.dStartTime > Illegal_pkt.dStartTime);
                                // A firmware power-status assertion after the same reference time
                                // takes priority, and T-terminate is then derived from coil
                                // voltage; otherwise the PowerControl packet is used.
                                AssersionMsg FW_assersionTerminatin = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.BSUTPowerStatus && x.dStartTime > Illegal_pkt.dStartTime);
                                if (FW_assersionTerminatin != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(test2, FW_assersionTerminatin, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(test2, TerminatinPkt, Illegal_pkt, testCase.m_MeasurementObj); 
                                
                                }
                                // Looks up an EndSession proprietary request relative to the
                                // PowerControl message index, and is skipped when no PowerControl
                                // message exists.
                                QIMsg prevDetachMsg = TerminatinPkt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, (MsgType)DecodedMsgType.EndSession, MsgCategory.PropReqMsg, 0, TerminatinPkt.iMsgInd);
                                // If either message is missing, the lifted subtraction yields
                                // null, which becomes 0, so the limit below cannot trip. For
                                // example, PowerControl at 75.0 and EndSession at 10.0 give 65.
                                double dTermination = (TerminatinPkt?.dStartTime - prevDetachMsg?.dStartTime) ?? 0;
                                // A gap over 60 replaces whatever the T-terminate helper wrote
                                // with Invalid and a detach-timeout description.
                                if (dTermination > 60)
                                {
                                    test2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    test2.UpdateTestResult(QiDefines.TestResult.Invalid);
                                    if (prevDetachMsg != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(test2, TerminatinPkt.GlobalPktIndex, TerminatinPkt.dStartTime, prevDetachMsg.dStartTime);
                                }
                                // test2 is added on both branches, after test1 and test3.
                                qITest.AddTest(test2);
                            }
                            else
                            {
                                test2.UpdateTestDesc("BSUT didn't removed power signal");
                                test2.UpdateTestResult(QiDefines.TestResult.Invalid);
                                qITest.AddTest(test2);
                            }
                        }
                        else
                        {
                            test1.UpdateTestResult(QiDefines.TestResult.Invalid);
                            test1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(test1);
                        }
                    }
                    else
                    {
                        test1.UpdateTestDesc("Tester unable to send EPT packets" + ",Verify the setup and re run");
                        test1.UpdateTestResult(QiDefines.TestResult.Invalid);
                        qITest.AddTest(test1);
                    }
                }
                else
                {
                    test1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    test1.UpdateTestResult(QiDefines.TestResult.Invalid);
                    qITest.AddTest(test1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_EXCEPTION, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bReturn;
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Builds the prompts that waitforvalidMsgs shows: Ping first, then ServiceReq, each with
        /// one text for received and one for not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElementTmp = new List<StatusMessageElement>();
            StatusMessageElement PingMessageElementTmp = new StatusMessageElement(MsgType.Ping, false, 1, MsgDecodedEnum.ping);
            PingMessageElementTmp.strReceivedExpData = "Tester establishes Communication with BSUT.";
            PingMessageElementTmp.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElementTmp.Add(PingMessageElementTmp);
            StatusMessageElement PPMessageElementTmp = new StatusMessageElement(MsgType.ServiceReq, false, 2, MsgDecodedEnum.ping);
            PPMessageElementTmp.strReceivedExpData = "Tester sent EPT/an data packet.";
            PPMessageElementTmp.strNotreceivedExpData = "Tester yet to send EPT/an, please adjust the coil!";
            StatusMessageElementTmp.Add(PPMessageElementTmp);
            // The list order, Ping and then ServiceReq, is the order handed to StatusMessage.
            return new StatusMessage(StatusMessageElementTmp);
        }
        #endregion Internal Methods
    }
}
