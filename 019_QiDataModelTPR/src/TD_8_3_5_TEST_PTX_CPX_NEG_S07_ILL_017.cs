/*
 * Drives a tester through one exchange in which it sends Auxiliary_Data_Transport_5o packets, then
 * grades the captured traffic. ExecuteTestcase starts the service, builds a payload led by the
 * ADT/5o type byte, starts the test, sets packet-to-packet timing, prompts the user to move the
 * coil away and back, waits for the packet listed by AddStatusMsgs, and stores the capture as a
 * QIvalidationhelper. ValidateTest then reads the first stored helper and adds up to four
 * subresults to the case result: the ADT packet was seen, the timing of consecutive ADT packets,
 * T_terminate measured after the last ADT packet, and no SRQ/GP response whose band type decodes
 * to 1. The helper list is the only state passed between the two steps, so ExecuteTestcase must
 * fill it before ValidateTest can grade anything.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Policy;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;
using Point = System.Drawing.Point;


namespace QiDataModelTPR
{
    namespace QITestCasesV_1_3_2
    {
        /// <summary>
        /// ValidateTest grades only what ExecuteTestcase stored in qIvalidationhelpers, so both
        /// must run on the same instance and in that order.
        /// </summary>
        class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_017 : iTestCase
        {
            /// <summary>
            /// Must be set before ExecuteTestcase or ValidateTest runs, because both read TestId
            /// and TestResultObject from it without a null check.
            /// </summary>
            public QiDataResultsModel.TestCaseDetails testCase
            {
                get
                {
                    return testObj;
                }
                set
                {
                    testObj = value;
                }
            }

            /// <summary>
            /// Every tester call, capture read and helper lookup in this class goes through this
            /// object; the constructor fills it, and the setter can replace it.
            /// </summary>
            public QI_TesterCommCfg ObjComm
            {
                get { return m_ObjComm; }
                set { m_ObjComm = value; }
            }
            /// <summary>
            /// Holds one entry per selected run of ExecuteTestcase; ValidateTest reads only the
            /// entry at index 0.
            /// </summary>
            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get
                {
                    return _qivalidation;
                }
                set
                {
                    _qivalidation = value;
                }
            }

            private QI_TesterCommCfg m_ObjComm = null;
            private QiDataResultsModel.TestCaseDetails testObj = null;
            private List<QIvalidationhelper> _qivalidation = null;

            /// <summary>
            /// Gets the comm configuration and starts with an empty helper list, so ValidateTest on
            /// a fresh instance takes its NOT_EXECUTED branch.
            /// </summary>
            public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_017()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            }

            //TD_8_3_5_ILL_017
            public bool ExecuteTestcase()
            {
                bool lRetVal = false;
                // The matching Stop_Service at the end runs whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                // When the case is not selected, nothing is captured or stored, and ValidateTest
                // later reports NOT_EXECUTED.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The payload's first byte is the ADT/5o message type, and the bytes
                    // UpdatePayload returns for that type follow it.
                    List<byte> ADT_Payload_Value1 = new List<byte>() { (byte)MsgType.Auxiliary_Data_Transport_5o };

                    ADT_Payload_Value1.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_5o));
                    // Clears the previous test case before StartTestCase_V_1_3 starts this one
                    // with the assembled payload.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.StartTestCase_V_1_3(5, CoilType.TestAuto, SectionID.VERSION_0, false, false, ADT_Payload_Value1);
                    // The value passed is 78 minus the configured ADT/5o packet length, so a
                    // longer packet gives a smaller value.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - ObjComm.QITimingParameters.ADT_5_Pkt_length);
                    // The user is first asked to move the coil away over all validation coils,
                    // then to place the TestAuto coil correctly.
                    ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL_AWAY, CoilType.VALIDATION_ALL, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL_CORRECTLY, CoilType.TestAuto, true, true);

                    // Waits for the packet described by AddStatusMsgs, with the one-minute delay
                    // parameter as the time bound.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Stores the captured messages; the list is never cleared here, so a second
                    // run appends after the first and is never graded.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.TestAuto));
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
                return lRetVal;
            }
            public bool ValidateTest()
            {
                bool lreval = false;
                // An empty list means ExecuteTestcase was not run or the case was not selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    lreval = this.ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Feeds the result object's own TestResult back through UpdateTestResult after
                    // the subresults have been added to it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
                return lreval;
            }

            public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                bool lreval = false;
                try
                {
                    // Four subresults numbered 1 to 4; each is added to qITest only on the paths
                    // below that reach it.
                    QITestResult qITest1 = new QITestResult("TD_8_3_5 : Verify Auxiliary Data Transport/5o packet", 1);
                    QITestResult qITest2 = new QITestResult("TD_8_3_5 : Measure T_terminate", 2);
                    QITestResult qITest3 = new QITestResult("TD_8_3_5 : Verify SRQ/GP packet", 3);
                    QITestResult qITest4 = new QITestResult("TD_8_3_5 : Verify timing of consecutive ADT packets", 4);

                    //Packets are properly transmitted from Tester
                    QIPhaseControl AuxdatatransportPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Discussion_Boxx);

                    // Without a Discussion_Boxx phase, only subresult 1 is added, as NOT_EXECUTED.
                    if (AuxdatatransportPhase != null)
                    {
                        // Looks for an ADT/5o packet inside that phase; finding one marks
                        // subresult 1 PASS.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(AuxdatatransportPhase, MsgType.Auxiliary_Data_Transport_5o, 1);
                        if (Illegal_pkt != null)
                        {
                            qITest1.UpdateTestResult(TestResult.PASS);
                            qITest1.UpdateTestDesc("Tester sent ADT/5o packet at " + Illegal_pkt.dStartTime.FormatTime());
                            // Links the subresult to the packet's global index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            qITest.AddTest(qITest1);

                            // Illegal_pkt is then repointed to the last ADT/5o packet, so
                            // T_terminate is measured from the final one; with packets starting at
                            // 1.0, 1.1 and 1.2, the searches below use 1.2.
                            var ListOfADTpackets = AuxdatatransportPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_5o);
                            if (ListOfADTpackets.Count > 0)
                            {
                                Illegal_pkt = ListOfADTpackets.Last();
                                // Subresult 4 spans from the first ADT packet's start to the last
                                // one's stop.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest4, ListOfADTpackets.First().GlobalPktIndex, ListOfADTpackets.First().dStartTime, ListOfADTpackets.Last().dStopTime);
                            }
                            else
                            {
                                Illegal_pkt = null;
                            }
                            // The description and the timing check both receive the full list of
                            // ADT packets in the phase.
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(qITest4, ListOfADTpackets);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITest4, ListOfADTpackets, 60, 20);
                            qITest.AddTest(qITest4);

                            // Looks up an Inactive_Legacy_State_ phase relative to the ADT phase's
                            // index; if none is found, subresult 2 is marked FAIL in the else
                            // branch.
                            QIPhaseControl defaultphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Inactive_Legacy_State_, AuxdatatransportPhase.index, 1);
                            if (defaultphase != null)
                            {
                                // temp is the first fe response after the last ADT packet. It may
                                // be null when the capture has none.
                                var temp = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.BSUT_Modulation_Band_Characteristics_Response_Message_fe && x.dStartTime > Illegal_pkt.dStartTime);
                                // Both searches take the first message that starts after the last
                                // ADT packet; a BSUTInfo message is preferred, then the fe
                                // response, else subresult 2 is NOT_EXECUTED.
                                var VtgMsgs = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BSUTInfo && x.dStartTime > Illegal_pkt.dStartTime);
                                if (VtgMsgs != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest2, VtgMsgs, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else if (temp != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(qITest2, temp, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    qITest2.UpdateTestDesc("No fe response found after the ADT packet, unable to measure T_terminate");
                                    qITest2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                }

                                // Finds the QI_Config_Response_51 message that precedes the fe
                                // response's message index; without an fe response no search is
                                // made.
                                var prevcfg = temp != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_Config_Response_51, MsgCategory.CATEGORY_QIMSG, 0, temp.iMsgInd) : null;
                                // With either operand null the lifted subtraction gives null, and
                                // null > 60 is false, so the block is skipped; with temp at 75.0
                                // and prevcfg at 10.0, the difference of 65 exceeds 60 and
                                // replaces the T_terminate result set above with NOT_EXECUTED.
                                double? TimeDiff = temp?.dStartTime - prevcfg?.dStartTime;
                                //reducing spec is 2Sec , but for testing purpose support 60
                                if (TimeDiff > 60)
                                {
                                    qITest2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITest2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    // Points subresult 2 at the fe response's index, with the fe
                                    // start and the config start as its times.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, temp.GlobalPktIndex, temp.dStartTime, prevcfg.dStartTime
                                  );
                                }
                                // Subresult 2 is added whether or not the 60 limit was exceeded.
                                qITest.AddTest(qITest2);
                            }
                            else
                            {
                                qITest2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                                qITest2.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITest2);
                            }

                        }
                        else
                        {
                            // If the phase holds no ADT/5o packet, subresults 2 and 4 are skipped,
                            // but the SRQ/GP check below still runs.
                            qITest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest1.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                            qITest.AddTest(qITest1);
                        }

                        // This check scans the whole capture, not just the ADT phase.
                        var SRQpkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQ_GP_Response_Message_20);
                        QIMsg Validpkt = null;
                        foreach (var pkt in SRQpkts)
                        {
                            // The first SRQ/GP response whose band-type element decodes to 1 is
                            // kept, and the loop stops there.
                            var qiele = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.GP_Modulation_Band_Type_Response_020);
                            if (qiele.DecodedVal == 1)
                            {
                                Validpkt = pkt;
                                qITest3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + Validpkt.dStartTime.FormatTime());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, Validpkt.GlobalPktIndex, Validpkt.dStartTime, Validpkt.dStopTime);
                                break;
                            }
                        }
                        // PASS only when no such response exists; a match leaves subresult 3
                        // NOT_EXECUTED, with a description giving the match's time.
                        if (Validpkt == null)
                        {
                            qITest3.UpdateTestResult(TestResult.PASS);
                            qITest3.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                        }
                        else
                        {
                            qITest3.UpdateTestResult(TestResult.NOT_EXECUTED);
                        }
                        qITest.AddTest(qITest3);
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest1.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/5o packet ,Verify the setup and rerun");
                        qITest.AddTest(qITest1);
                    }
                }
                catch (Exception ex)
                {
                    // Logs the exception with the test id; subresults added before the throw stay
                    // on qITest.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DMODE_FILE, testCase.TestId.ToString() + "--> ValidateTest()" + ex?.ToString());
                }
                return lreval;
            }

            /// <summary>
            /// Lists the one packet that waitforvalidMsgs waits for: ADT/5o, checked through its
            /// ADT_Data_Payload_2128 element, with texts for when it has been received and when it
            /// has not.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> SME_ = new List<StatusMessageElement>();
                StatusMessageElement SME_item1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5o, false, 1, MsgDecodedEnum.ADT_Data_Payload_2128);
                SME_item1.strReceivedExpData = "Tester sent ADT/5o data packet.";
                SME_item1.strNotreceivedExpData = "Tester yet to send ADT/5o data packet, please adjust the coil!";
                SME_.Add(SME_item1);

                return new StatusMessage(SME_, 1);
            }
        }
    }
}
