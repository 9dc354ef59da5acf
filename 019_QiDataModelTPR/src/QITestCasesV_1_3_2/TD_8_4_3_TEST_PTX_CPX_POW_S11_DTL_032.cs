/*
 * Runs the TD 8.4.3 specific command 32 test on the tester and grades the captured log.
 * ExecuteTestcase brackets the run with Start_Service and Stop_Service. Only for a selected test,
 * it sends the setup with a payload built from the command entry, prompts the user, waits on the
 * status list from AddStatusMsgs and stores one validation helper of the captured messages.
 * ValidateTest() must run afterwards, because it grades the first stored helper and fails the test
 * when none exists. The overload adds sub-results for the power transfer phase, the 0x84 packet,
 * four RP, CE, 0x84 sequences and the response to each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
    {
    /// <summary>
    /// TD.8.4.3 Specific Command -32-
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_032 : iTestCase
        {
        #region "-- Member Variables --"
        /// <summary>
        /// Shared tester connection taken from GetTesterCommCfgObject in the constructor; every
        /// device call and every objhelper lookup goes through it, so replacing it through ObjComm
        /// affects both.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set through testCase before either public method runs, since both read TestId
        /// and TestResultObject from it without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest(); only the first entry is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region "-- Properties --"
        /// <summary>
        /// Test Case Details object
        /// </summary>
        public TestCaseDetails testCase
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
        /// Testcase communication
        /// </summary>
        public QI_TesterCommCfg ObjComm
            {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
            }

        /// <summary>
        /// List of objects that holds the string data from logger
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
            {
            set { _qivalidation = value; }
            get { return _qivalidation; }
            }
        #endregion

        /// <summary>
        /// Constructor 
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_032()
            {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty, so ValidateTest() without a prior selected run takes its FAIL branch.
            _qivalidation = new List<QIvalidationhelper>();
            }

        /// <summary>
        /// Function to execute the Testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
            {
            bool flag = false;
            // The matching Stop_Service at the end runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected test skips the device steps and adds no helper.
            if (testCase.TestResultObject.m_IsSelected)
                {

                List<Byte> Addidatapacket = new List<byte>();
                // The payload is the byte list decoded from the command 32 entry with eight zero
                // bytes appended, so a decoded list of n bytes is sent as n + 8 bytes.
                Addidatapacket = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_4_3_Specific_Command_32);
                for (int i = 0; i < 8; i++)
                    {
                    Addidatapacket.Add(0);
                    }
                // The same coil type is used for the setup, the removal prompt and the validation
                // helper.
                CoilType coil = CoilType.HPP_125khz;

                ObjComm.StartTestCase_V_1_3(3, coil, SectionID.Compliance_POR, true, true, Addidatapacket);

                // The ping prompt names the LPP 128 kHz coil, while the removal prompt that
                // follows names the coil chosen above.
                ObjComm.Pol_UserInteractions(TestAction.PING_ACTION, CoilType.LPP_128khz);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL_ACTION, coil);


                // Getupdatedmsgs is read into the new helper only after this wait on the status
                // list returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Validate the logger
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FULL_POWER, coil));
                }
            ObjComm.Stop_Service(testCase.TestId);
            // Returns false on every path; outcomes are reported only through the result objects.
            return flag;
            }

        /// <summary>
        /// Function to update the Testcase Result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
            {
            bool flag = false;
            // Only qIvalidationhelpers[0] is graded, so helpers from repeated runs are ignored.
            if (qIvalidationhelpers.Count > 0)
                {
                //Validate and Execute Test
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload adds its sub-results, the result object's current TestResult
                // is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
            else
                {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            // flag holds the overload's return, which is false on every path.
            return flag;
            }

        /// <summary>
        /// Function to Validate the Testcase
        /// </summary>
        /// <param name="qITest"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
            bool flag = false;
            try
                {
                // Sub-results numbered 1 to 4 cover phase, packet, sequence and response; tempres3
                // is recreated at the start of every loop pass, so this first instance is never
                // added.
                QITestResult tempres1 = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult tempres2 = new QITestResult("TD_8_4_3 : Verify Proprietary 0x84 Packet", 2);
                QITestResult tempres3 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult tempres4 = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x84 Packet", 4);


                // A null phase adds only a FAIL for sub-test 1.
                QIPhaseControl Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER_TRANSFER_PHASE_3, 0, 0, 0);
                if (Phase != null)
                    {
                    //Power Transfer Phase
                    tempres1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(tempres1);

                    //Packets
                    //CommandPacket
                    QIMsg commandPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.COMMAND_PACKET_0x84, 1);
                    // Without a 0x84 packet in the phase, only a FAIL for sub-test 2 is added and
                    // the sequence checks are skipped.
                    if (commandPacket != null)
                        {
                        tempres2.UpdateTestResult(TestResult.PASS);
                        tempres2.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(commandPacket.dStartTime, Units.mSec));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tempres2, commandPacket.GlobalPktIndex, commandPacket.dStartTime, commandPacket.dStopTime);

                        qITest.AddTest(tempres2);
                        //Tester must send the sequence RP/0, CE, Proprietary.
                        List<MsgType> messagesequence = new List<MsgType>() { MsgType._24_bit_Received_Power, MsgType.Control_Error, MsgType.COMMAND_PACKET_0x84 };
                        List<MsgType> err;
                        // Checks four occurrences of the RP, CE, 0x84 sequence, passing i as the
                        // occurrence index; each pass adds two sub-results, so a full run adds
                        // eight entries after sub-tests 1 and 2.
                        for (int i = 0; i < 4; i++)
                            {
                            //Conform tester sent Proprietary
                            List<QIMsg> Ltemp = ObjComm.objhelper.GetQImsgSequencefromList(Phase.qIMsgs, messagesequence, out err, i);

                            tempres3 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                            // A null list makes this comparison false, so a missing or short
                            // result, such as two messages against the three expected, goes to the
                            // FAIL branch.
                            if (Ltemp?.Count == messagesequence.Count)
                                {

                                // Only a leading received power packet has its decoded value
                                // checked: zero passes, and any other value fails with that value
                                // in the text.
                                if (Ltemp[0].msgType == MsgType._24_bit_Received_Power)
                                    {
                                    QIMsgElement element0 = ObjComm.objhelper.GetQIdecodedElement(Ltemp[0].iMsgElements, MsgDecodedEnum.R_PACKET_VALUE_0);
                                    if (element0.ParamValue == 0)
                                        {
                                        tempres3.UpdateTestResult(TestResult.PASS);
                                        tempres3.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(Ltemp.First().dStartTime, Units.mSec));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(tempres3, Ltemp.First().GlobalPktIndex, Ltemp.First().dStartTime, Ltemp.First().dStopTime);
                                        }
                                    else
                                        {
                                        tempres3.UpdateTestResult(TestResult.FAIL);
                                        tempres3.UpdateTestDesc("Tester sent RP/" + element0.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(Ltemp.First().dStartTime, Units.mSec));
                                        }
                                    }
                                // This check runs after the RP/0 check. Zero or one entry in err
                                // counts as a pass, but a FAIL set above stays, as a later PASS
                                // does not replace a FAIL.
                                if (err.Count > 1)
                                    {
                                    tempres3.UpdateTestResult(TestResult.FAIL);
                                    tempres3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                    }
                                else
                                    {
                                    tempres3.UpdateTestResult(TestResult.PASS);
                                    tempres3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(Ltemp.First().dStartTime, Units.mSec));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(tempres3, Ltemp.First().GlobalPktIndex, Ltemp.First().dStartTime, Ltemp.First().dStopTime);
                                    }
                                //Response

                                QIMsg SpecificPingResponsepacket = Ltemp.Find(x => x.msgType == MsgType.COMMAND_PACKET_0x84);
                                // The response is looked up in the phase messages, starting from
                                // this occurrence's 0x84 packet.
                                if (SpecificPingResponsepacket != null)
                                    {
                                    QIMsg Responsetocommandpacket = ObjComm.objhelper.GetQImessageResponse(Phase.qIMsgs, SpecificPingResponsepacket, MsgDecodedEnum.NONE);
                                    tempres4 = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x84 Packet", 4);

                                    if (Responsetocommandpacket != null)
                                        {
                                        // A 0x3f request or a received power packet passes and an
                                        // ACK gives Warning; for any other type no result is set
                                        // here, though the description and timing are still
                                        // recorded.
                                        if (Responsetocommandpacket.msgType == MsgType.REQUEST_PACKET_0x3f || Responsetocommandpacket.msgType == MsgType._24_bit_Received_Power)
                                            tempres4.UpdateTestResult(TestResult.PASS);
                                        else if (Responsetocommandpacket.msgType == MsgType.ACK || Responsetocommandpacket.msgType == MsgType.ACK)
                                            tempres4.UpdateTestResult(TestResult.Warning);
                                        tempres4.UpdateTestDesc("BSUT generated " + Responsetocommandpacket.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(Responsetocommandpacket.dStartTime, Units.mSec));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(tempres4, Responsetocommandpacket.GlobalPktIndex, Responsetocommandpacket.dStartTime, Responsetocommandpacket.dStopTime);

                                        }
                                    else
                                        {
                                        tempres4.UpdateTestResult(TestResult.FAIL);
                                        tempres4.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(SpecificPingResponsepacket.dStartTime, Units.mSec));
                                        }
                                    }
                                }
                            else
                                {
                                // The text counts from one, so the pass with i = 2 reports "for 3
                                // time."
                                tempres3.UpdateTestResult(TestResult.FAIL);
                                tempres3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (i + 1) + " time.");
                                }
                            //Add to parent test
                            qITest.AddTest(tempres3);
                            // The response sub-result is added on every pass, including when the
                            // sequence check failed.
                            qITest.AddTest(tempres4);
                            }
                        }
                    else
                        {
                        tempres2.UpdateTestResult(TestResult.FAIL);
                        tempres2.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(tempres2);
                        }

                    }
                else
                    {
                    tempres1.UpdateTestResult(TestResult.FAIL);
                    tempres1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(tempres1);
                    }


                }
            catch (Exception e)
                {
                // An exception ends the checks and is logged with the TestId; sub-results added
                // before it remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e?.ToString());
                }
            return flag;
            }

        //Add messages to list
        public StatusMessage AddStatusMsgs()
            {
            // Builds the status list that ExecuteTestcase passes to waitforvalidMsgs: a Control
            // Error entry numbered 1 and a 0x84 entry numbered 2, each with texts for received and
            // not yet received.
            List<StatusMessageElement> statuslist = new List<StatusMessageElement>();

            StatusMessageElement item1 = new StatusMessageElement(MsgType.Control_Error, false, 1)
                {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
                };
            statuslist.Add(item1);

            StatusMessageElement item2 = new StatusMessageElement(MsgType.COMMAND_PACKET_0x84, false, 2)
                {
                strReceivedExpData = "Tester sent Prop 0x84 data packet.",
                strNotreceivedExpData = "Tester yet to send Prop 0x84, please adjust the coil!"
                };
            statuslist.Add(item2);
            // The value 2 passed here equals the number of entries in the list.
            return new StatusMessage(statuslist, 2);
            }
        }
    }
