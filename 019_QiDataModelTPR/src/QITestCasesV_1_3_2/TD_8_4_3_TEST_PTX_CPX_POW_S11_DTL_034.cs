/*
 * Runs one PROP 0xC4 test on a tester and then grades the messages it captured. The constructor
 * takes the shared tester configuration object and starts an empty helper list. ExecuteTestcase
 * starts the service and, if the test is selected, builds the argument bytes, starts the test with
 * coil 9_0 and prompts the user to remove and place the coil. It then waits for the status
 * messages from AddStatusMsgs, stores the captured messages as one helper and stops the service.
 * ValidateTest must run after ExecuteTestcase, because it grades only the first stored helper and
 * marks the result FAIL when none exists.
 */
using static System.Net.Mime.MediaTypeNames;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using QiDataResultsModel;
using AppFrameWork;
using static QiDataModelTPR.ModuleHelperTPR;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_034 : iTestCase
    {
        /// <summary>
        /// Shared tester object from GetTesterCommCfgObject(false); it starts and stops the
        /// service, runs the test and, through objhelper, gives every lookup that the validation
        /// uses.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry to this list for each selected run; ValidateTest reads
        /// only index 0, so entries from later runs are never graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_034()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// RetValue is never reassigned, so this method always returns false. Start_Service and
        /// Stop_Service bracket the run whether or not the test is selected; only a selected test
        /// sends anything or captures messages.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool RetValue = false;

            m_ObjComm.Start_Service(((QiDataResultsModel.TestCaseDetails)testCase).TestId, null, false, (int)QI_Service.CLL);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> arguments = new List<byte>();
                // The cast assumes EnumDecodeV_1_3 returns a List<byte>; any other type throws
                // InvalidCastException here.
                arguments = (List<byte>)this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PROP_FF_C4, -1);
                // Appends 16 zero bytes after the returned bytes, so a return of n bytes leaves
                // n+16 arguments for StartTestCase_V_1_3.
                for (int i = 0; i < 16; i++)
                        arguments.Add(0);
                CoilType ct = CoilType.NON_QI;

                // The NON_QI start value is overwritten at once, so coil 9_0 is used for starting
                // the test, placing the coil and tagging the helper.
                ct = CoilType.Coil_9_0;
                m_ObjComm.StartTestCase_V_1_3(3, ct, SectionID.FOD_PPL, true, true, arguments, false, -1, true, 0, false, false, -1);

                // The user is asked to remove the coil and then place it again before the message
                // wait begins.
                m_ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Coil_9_0, true, true, false);
                m_ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, ct, true, true, false);
                // Blocks, with a two-minute delay parameter, on the expectations built by
                // AddStatusMsgs: Control_Error first, then PROP_C4.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Takes the messages captured up to now, tagged with subtest S_11 and the coil
                // type, for ValidateTest to grade later.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.S_11, ct));

            }
            m_ObjComm.Stop_Service(((QiDataResultsModel.TestCaseDetails)testCase).TestId, null, false);
            return RetValue;
        }
        /// <summary>
        /// With no helper stored (test not selected, or ExecuteTestcase not run), the result is set
        /// to FAIL with a setup message. Otherwise the overload grades the first helper, and the
        /// result it left in TestResult is written back through UpdateTestResult. The return value
        /// comes from the overload, which always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool reValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                reValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return reValue;
        }
        /// <summary>
        /// Adds sub-results to qITest in nested steps, and each later step runs only if the earlier
        /// one found its target. A missing phase adds one FAIL entry and a missing PROP_C4 adds two
        /// entries. When both are found, eight more entries come from the sequence loop. Any
        /// exception is logged and swallowed, so qITest keeps the entries already added. retValue
        /// is never set, so the method returns false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                QITestResult phasetest = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult prop_c4_test = new QITestResult("TD_8_4_3 : Verify Proprietary 0xC4 Packet", 2);
                QITestResult sequenceTest = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult qIRTest_1 = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0xC4Packet", 4);

                //Step 1: Verify Power Transfer Phase
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (qiphase != null)
                {
                    phasetest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(phasetest);

                    //Step 2: Verify Proprietary 0xC4 Packet
                    QIMsg regQIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, MsgType.PROP_C4);
                    // Searches only the messages of the power-transfer phase found in step 1.
                    if (regQIMsg != null)
                    {
                        prop_c4_test.UpdateTestResult(TestResult.PASS);
                        prop_c4_test.UpdateTestDesc("Tester sent Proprietary packet at " + regQIMsg.dStartTime.FormatTime(Units.MILLI));
                        prop_c4_test.Map_TestResult_Index_Timing(regQIMsg.GlobalPktIndex, regQIMsg.dStartTime, regQIMsg.dStopTime);
                        qITest.AddTest(prop_c4_test);

                        //Step 3: Verify Inserted Packet sequence
                        List<MsgType> sequenceList = new List<MsgType> { MsgType._24_bit_Received_Power, MsgType.Control_Error, MsgType.PROP_C4 };

                        // i runs from 0 to 3, giving four searches. Each pass adds one sequence
                        // result and one response result, even when the search failed.
                        for (int i = 0; i <= 3; i++)
                        {
                            // i is passed to the helper on each pass. The helper also fills
                            // tempOrder, which is used below to choose between pass and fail.
                            List<QIMsg> sequenceFoundOrder = ObjComm.objhelper.GetQImsgSequencefromList(qiphase.qIMsgs, sequenceList, out List<QIMsg> tempOrder, i);

                            sequenceTest = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);

                            // A null result fails the comparison through ?. and falls to the else
                            // branch. So does a partial match, for example two of three types.
                            if (sequenceFoundOrder?.Count == sequenceList.Count)
                            {
                                if (sequenceFoundOrder[0].msgType == MsgType._24_bit_Received_Power)
                                {
                                    var rpvalue = ObjComm.objhelper.GetQIdecodedElement(sequenceFoundOrder[0].iMsgElements, MsgDecodedEnum.RP);
                                    // The first packet passes only with a decoded RP parameter of
                                    // 0. Any other value fails and is reported with its decoded
                                    // value.
                                    if (rpvalue.ParamValue == 0)
                                    {
                                        sequenceTest.UpdateTestResult(TestResult.PASS);
                                        sequenceTest.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + sequenceFoundOrder.First().dStartTime.FormatTime(Units.MILLI));
                                        sequenceTest.Map_TestResult_Index_Timing(sequenceFoundOrder.First().GlobalPktIndex, sequenceFoundOrder.First().dStartTime, sequenceFoundOrder.First().dStopTime);
                                    }
                                    else
                                    {
                                        sequenceTest.UpdateTestResult(TestResult.FAIL);
                                        sequenceTest.UpdateTestDesc("Tester sent RP/" + rpvalue.DecodedVal.ToString() + " in the sequence, at " + sequenceFoundOrder.First().dStartTime.FormatTime(Units.MILLI));
                                    }

                                }

                                // This check writes to sequenceTest after the RP check, so its
                                // result and description are the last ones set. More than one
                                // entry in tempOrder gives FAIL; zero or one gives PASS with the
                                // timing of the first packet.
                                if (tempOrder.Count > 1)
                                {
                                    sequenceTest.UpdateTestResult(TestResult.FAIL);
                                    sequenceTest.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else
                                {
                                    sequenceTest.UpdateTestResult(TestResult.PASS);
                                    sequenceTest.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + sequenceFoundOrder.First().dStartTime.FormatTime(Units.MILLI));
                                    sequenceTest.Map_TestResult_Index_Timing(sequenceFoundOrder.First().GlobalPktIndex, sequenceFoundOrder.First().dStartTime, sequenceFoundOrder.First().dStopTime);
                                }

                                // The response check is tied to the PROP_C4 message inside this
                                // found sequence, not to the one from step 2.
                                QIMsg tempqimsg = sequenceFoundOrder.Find(x => x.msgType == MsgType.PROP_C4);
                                if (tempqimsg != null)
                                {
                                    var responsemsg = ObjComm.objhelper.GetQImessageResponse(qiphase.qIMsgs, tempqimsg, MsgDecodedEnum.Comm_Establish);

                                    //Step 4: Verify Response of  Proprietary 0xC4Packet
                                    qIRTest_1 = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0xC4Packet", 4);
                                    if (responsemsg != null)
                                    {
                                        // Either C4 response type gives PASS. Proprietary_C4_0 or
                                        // Prop_C4_1 gives eBSUT_NonResponsive. Any other type sets
                                        // no result but still gets the description and timing
                                        // below.
                                        if (responsemsg.msgType == MsgType.Proprietary_C4_0_Respons || responsemsg.msgType == MsgType.Proprietary_C4_1_Response)
                                            qIRTest_1.UpdateTestResult(TestResult.PASS);
                                        else if (responsemsg.msgType == MsgType.Proprietary_C4_0 || responsemsg.msgType == MsgType.Prop_C4_1)
                                            qIRTest_1.UpdateTestResult(TestResult.eBSUT_NonResponsive);

                                        qIRTest_1.UpdateTestDesc("BSUT generated " + responsemsg.msgType.ToString() + " response for PROP packet at " + responsemsg.dStartTime.FormatTime(Units.MILLI));
                                        qIRTest_1.Map_TestResult_Index_Timing(responsemsg.GlobalPktIndex, responsemsg.dStartTime, responsemsg.dStopTime);
                                    }
                                    else
                                    {
                                        qIRTest_1.UpdateTestResult(TestResult.FAIL);
                                        qIRTest_1.UpdateTestDesc("No Response is observed for PROP packet at " + tempqimsg.dStartTime.FormatTime(Units.MILLI));
                                    }
                                }

                            }
                            else
                            {
                                sequenceTest.UpdateTestResult(TestResult.FAIL);
                                // The count is 1-based, so i = 2 reports "3 time".
                                sequenceTest.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (i + 1).ToString() + " time.");
                            }
                            qITest.AddTest(sequenceTest);
                            qITest.AddTest(qIRTest_1);
                        }
                    }
                    else
                    {
                        prop_c4_test.UpdateTestResult(TestResult.FAIL);
                        prop_c4_test.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(prop_c4_test);

                    }
                }
                else
                {
                    phasetest.UpdateTestResult(TestResult.FAIL);
                    phasetest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(phasetest);
                }
            }
            catch (Exception ex)
            {
                // ex?. and the test id guard the message text. A null testCase would throw again
                // inside this handler.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return retValue;
        }

        /// <summary>
        /// Builds what waitforvalidMsgs waits for: a Control_Error element with rank 1 and a
        /// PROP_C4 element with rank 2. Each has text shown when it is received and text shown
        /// while it is still missing. The StatusMessage is created with the value 2, which matches
        /// the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> StatusMsgsElements = new List<StatusMessageElement>();
            StatusMessageElement CommunicationMsgstate = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Comm_Establish, null);
            CommunicationMsgstate.strReceivedExpData = "Tester establishes Communication with BSUT.";
            CommunicationMsgstate.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
                StatusMsgsElements.Add(CommunicationMsgstate);
                StatusMessageElement Audipingmsgstate = new StatusMessageElement(MsgType.PROP_C4, false, 2, MsgDecodedEnum.Comm_Establish, null);
            Audipingmsgstate.strReceivedExpData = "Tester sent Prop 0xC4 data packet.";
            Audipingmsgstate.strNotreceivedExpData = "Tester yet to send Prop 0xC4, please adjust the coil!";
                StatusMsgsElements.Add(Audipingmsgstate);
            return new StatusMessage(StatusMsgsElements, 2);
        }

    }
}
