/*
 * Runs a compliance case in which the BSUT must go from ping through a full
 * identification-and-configuration sequence, including proprietary packets, into a phase carrying
 * control error values of 0. ExecuteTestcase starts the tester service and starts a ferrite-based
 * resonance coil. It waits with the status set from AddStatusMsgs8c and stores the capture as one
 * QIvalidationhelper. ValidateTest must run afterwards. It hands the first stored helper to
 * ValidateSubtest3, which walks the phases in order and adds up to eight numbered sub-results to
 * the case result. The shared QI_TesterCommCfg object comes from the constructor.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_3_1_Test8c : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase appends to this list and ValidateTest reads its first entry. An empty
        /// list fails the case.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Creating the list here lets ValidateTest check Count even if no capture was ever added.
        /// </summary>
        public TD_5_3_3_1_Test8c()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Any exception in the try block is logged and swallowed, so Stop_Service below still runs
        /// and the service is always stopped after a start attempt.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isSuccess = false;
            try
            {
                ObjComm.Start_Service(testObj.TestId, null, false, 223);
                string result = "Monitor Picoscope application and measure Rectified Voltages Vr1 and Vr2 after transmitting of stop bit of Signal strength and Configuration Packet respectively" + Environment.NewLine + "Updated Measured Values" + Environment.NewLine;
                string result1 = "Updated measured Rectified Voltages Vr1 " + Environment.NewLine;
                string result2 = "Updated measured Rectified Voltages Vr2 " + Environment.NewLine;
                double RectifiedVoltage1 = 0; double RectifiedVoltage2 = 0;
                // An unselected case captures nothing, which leaves the helper list empty and
                // makes ValidateTest fail the case.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    result = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase with Control Error Packets having value 0 ," + Environment.NewLine + "Update FAIL Either if not entered into Power Transfer Phase or Control Error Value's are 0's else PASS";
                    result1 = "FAIL if BSUT not entered into Power Transfer Phase with atleast 3 Control Error Packets having value 0's else Pass";
                    ObjComm.WaitFor(500);
                    // Starts the ferrite-based resonance coil test, sends the start action, and
                    // polls user interactions again half a second later.
                    ObjComm.StartTestCase(10, 3, CoilType.FERRITE_BASED_RESONANCE);
                    ObjComm.Pol_UserInteractions(TestAction.StartAction, CoilType.FERRITE_BASED_RESONANCE, true);
                    ObjComm.WaitFor(500); ObjComm.Pol_UserInteractions();
                    // Waits on the incoming messages for up to the two-minute delay, reporting
                    // progress through the RectificationPacket status set from AddStatusMsgs8c.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs8c());
                    // A skip marks the result SKIPPED but still stores the capture. ValidateTest
                    // then changes SKIPPED to Ignore and does not grade it.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, CoilType.FERRITE_BASED_RESONANCE));
                }
            }
            catch (Exception Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ExecutetestCase" + Ex?.ToString()); }
            ObjComm.Stop_Service(testObj.TestId, null);
            return isSuccess;
        }

        /// <summary>
        /// Grades the first capture through ValidateSubtest3 unless the result is SKIPPED, in which
        /// case the result becomes Ignore. With no capture at all, the case itself is set to FAIL.
        /// </summary>
        public bool ValidateTest()
        {
            bool isSuccess = false;//5.3.3.1_#8c(1)
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult TestCaseResult = testCase.TestResultObject;
                if (TestCaseResult.TestResult == TestResult.SKIPPED)
                    TestCaseResult.TestResult = TestResult.Ignore;
                else
                    ValidateSubtest3(TestCaseResult, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isSuccess;
        }
        /// <summary>
        /// Passes only if every decoded element has ParamValue 0. Because the flag starts true, an
        /// element-free message passes.
        /// </summary>
        public void ValidateProprietaryPacket(QIMsg qIMsg, QITestResult qITest) 
        {
            bool b1=true;
            for (int i = 0; i < qIMsg.iMsgElements.Count; i++)
            {
                if (qIMsg.iMsgElements[i].ParamValue != 0) b1 = false;
            }
            if (b1)
            {
                qITest.UpdateTestResult(TestResult.PASS);
            }
            else { qITest.UpdateTestResult(TestResult.FAIL); qITest.UpdateTestDesc("Tester failed to set Proprietary Packets message bytes to 0x00."); }
        }
        /// <summary>
        /// The walk is anchored on an Identification_and_Negotiation phase found from index 0. From
        /// there it steps back to the ping phase, forward to the configuration phase, and forward
        /// again to a later Identification_and_Negotiation phase. Each search starts from the index
        /// of the phase found before it. Which sub-results appear depends on how far the walk gets.
        /// If the anchor is missing, only 1 is added. If the configuration phase is missing, 1 to 3
        /// are added. If the packet order is wrong, 1 to 3 and 7 are added. A full walk adds all
        /// eight.
        /// </summary>
        public bool ValidateSubtest3(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            bool isSuccess = false;
            QITestResult qITestResult1 = new QITestResult("5.3.3.1_#8c(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult qITestResult2 = new QITestResult("5.3.3.1_#8c(1.b): 11 bit Preamble checking", 2);
            QITestResult qITestResult3 = new QITestResult("5.3.3.1_#8c(1.c): Signal strength packet as first packet", 3);
            QITestResult qITestResult4 = new QITestResult("5.3.3.1_#8c(1.d) : Verify identification packet", 4);
            QITestResult qITestResult5 = new QITestResult("5.3.3.1_#8c(1.e) : Verify Proprietary packets", 5);
            QITestResult qITestResult6 = new QITestResult("5.3.3.1_#8c(1.f) : Verify Configuration Packet", 6);
            QITestResult qITestResult7 = new QITestResult("5.3.3.1_#8c(1.g) : Verify Time Tstart", 7);
            QITestResult qITestResult8 = new QITestResult("5.3.3.1_#8c(1.h) : Verify Power Transfer phase", 8);
            QIMsg preamblepkt = null;
            // If no Identification_and_Negotiation phase exists, the else branch fails sub-result
            // 1 and returns at once.
            QIPhaseControl qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Identification_and_Negotiation, 0, 3);
            if (qIPhase != null)
            {
                qIPhase = m_ObjComm.objhelper.GetPreviousQIPhase(qiPktdata.QIPhaseControl, Phase_Type.Ping_Phase, qIPhase.index);
                // Checks the ping phase against the 40 ms start named in sub-result 1's title.
                m_ObjComm.objhelper.ValidatepingPhase(qITestResult1, qIPhase, 40, 0.25); testobj.AddTest(qITestResult1);
                preamblepkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Signal_Strength);
                // Sub-result 3 passes when the ping phase contains a Signal_Strength packet, and
                // takes that packet's index and times.
                if (preamblepkt != null)
                {
                    qITestResult3.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, Decimal.ToInt32(preamblepkt.GlobalPktIndex), preamblepkt.dStartTime, preamblepkt.dStopTime);
                }
                else
                { qITestResult3.UpdateTestResult(TestResult.FAIL); qITestResult3.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run."); }
                // Searches forward from the ping phase's index. A miss fails sub-result 2 and
                // reports only sub-results 2 and 3 after 1.
                qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase.index, 9);
                if (qIPhase != null)
                {
                    m_ObjComm.objhelper.ValidatePreamble(qITestResult2, qIPhase); testobj.AddTest(qITestResult2);
                    testobj.AddTest(qITestResult3);
                    // The nine packet types the configuration phase must contain, in this order:
                    // identification, extended identification, six proprietary packets of
                    // increasing size, then Configuration.
                    List<MsgType> expectedOrder = new List<MsgType>() { MsgType.Identification, MsgType.Extended_Identification, MsgType._8Bit_Proprietary1_Packet, MsgType._16Bit_Proprietary2_Packet, MsgType._32Bit_Proprietary3_Packet, MsgType._48Bit_Proprietary4_Packet, MsgType._64Bit_Proprietary5_Packet, MsgType._80Bit_Proprietary6_Packet, MsgType.Configuration };
                    // The order check writes into sub-result 7, whose title is about Tstart. Only
                    // when the check returns true are the individual packets inspected. Otherwise
                    // sub-result 7 is added alone and sub-results 4, 5, 6 and 8 are left out.
                    if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(qITestResult7, qIPhase, expectedOrder))
                    {
                        m_ObjComm.objhelper.VerifyIdentificationPacket(qITestResult4, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Identification), 0);
                        // Extended identification and all six proprietary packets are checked into
                        // the same sub-result 5. Its final state therefore reflects all seven
                        // calls to VerifyProprietaryPacket together.
                        m_ObjComm.objhelper.VerifyProprietaryPacket(qITestResult5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Extended_Identification), 0);
                        m_ObjComm.objhelper.VerifyProprietaryPacket(qITestResult5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType._8Bit_Proprietary1_Packet), 0);
                        m_ObjComm.objhelper.VerifyProprietaryPacket(qITestResult5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType._16Bit_Proprietary2_Packet), 0);
                        m_ObjComm.objhelper.VerifyProprietaryPacket(qITestResult5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType._32Bit_Proprietary3_Packet), 0);
                        m_ObjComm.objhelper.VerifyProprietaryPacket(qITestResult5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType._48Bit_Proprietary4_Packet), 0);
                        m_ObjComm.objhelper.VerifyProprietaryPacket(qITestResult5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType._64Bit_Proprietary5_Packet), 0);
                        m_ObjComm.objhelper.VerifyProprietaryPacket(qITestResult5, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType._80Bit_Proprietary6_Packet), 0);
                        // Sub-result 6 receives the Configuration packet together with the
                        // arguments 7 and 0.
                        m_ObjComm.objhelper.VerifyConfigurationPacket(qITestResult6, ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Configuration), 7, 0);
                        testobj.AddTest(qITestResult4);
                        testobj.AddTest(qITestResult5);
                        testobj.AddTest(qITestResult6);
                        testobj.AddTest(qITestResult7);
                        // Searches for a second Identification_and_Negotiation phase after the
                        // configuration phase. This is the phase scanned for control error values.
                        qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Identification_and_Negotiation, qIPhase.index, 3);
                        if (qIPhase != null)
                        {
                            // Scans the phase in order and stops at the first RectificationPacket
                            // whose Max_Control_Error element decodes to 0. That packet passes
                            // sub-result 8 and is linked to it. Packets of other types, packets
                            // without the element, and non-zero values are skipped.
                            for (int e = 0; e < qIPhase.qIMsgs.Count; e++)
                            {
                                QIMsg qIMsg = qIPhase.qIMsgs[e];
                                if (qIMsg.msgType == MsgType.RectificationPacket)
                                {
                                    QIMsgElement mElement1 = m_ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Max_Control_Error);
                                    if (mElement1 != null)
                                    {
                                        if (mElement1.ParamValue == 0)
                                        {
                                            qITestResult8.UpdateTestResult(TestResult.PASS);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult8, Decimal.ToInt32(qIMsg.GlobalPktIndex), qIMsg.dStartTime, qIMsg.dStopTime);
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            qITestResult8.UpdateTestResult(TestResult.FAIL);
                            qITestResult8.UpdateTestDesc("BSUT not allowed to power transfer phase with minimum control Error packets with Value 0.");
                        }
                        // This catches both a scan that found no zero value and the
                        // phase-not-found branch above. In the not-found case, sub-result 8 is
                        // failed again and given this second description.
                        if (qITestResult8.TestResult != TestResult.PASS)
                        {
                            qITestResult8.UpdateTestResult(TestResult.FAIL);
                            qITestResult8.UpdateTestDesc("BSUT not allowed to power transfer phase with control Error Value 0.");
                        }
                        testobj.AddTest(qITestResult8);
                    }
                    else
                        testobj.AddTest(qITestResult7);
                }
                else
                {
                    qITestResult2.UpdateTestResult(TestResult.FAIL);
                    qITestResult2.UpdateTestDesc("BSUT could not enter into Identification Phase with required sequence of packets, verify setup and re-run");
                    testobj.AddTest(qITestResult2);
                    testobj.AddTest(qITestResult3);
                }

            }
            else
            {
                qITestResult1.UpdateTestResult(TestResult.FAIL);
                qITestResult1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with atleast 3 control error packets, verify setup and re-run");
                testobj.AddTest(qITestResult1);
                return isSuccess;
            }
            return isSuccess;
        }
        /// <summary>
        /// Builds the status set used during the wait in ExecuteTestcase. It has one element
        /// watching for RectificationPacket, with its received and not-received texts, and is
        /// passed to StatusMessage with 3.
        /// </summary>
        public StatusMessage AddStatusMsgs8c()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
            StatusMessageElement Configpkt = new StatusMessageElement(MsgType.RectificationPacket, false, 1, MsgDecodedEnum.NONE);
            Configpkt.strReceivedExpData = "Tester entered Power transfer phase.";
            Configpkt.strNotreceivedExpData = "Tester yet to enter Power transfer phase, please adjust the coil !";
            messageElements.Add(Configpkt);
            return new StatusMessage(messageElements, 3);
        }
    }
}
