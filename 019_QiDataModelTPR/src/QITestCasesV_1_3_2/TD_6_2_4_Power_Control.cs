/*
 * Runs and grades one power-control test that looks for a single Control Error +60 request during
 * power transfer and times how the measured voltage settles afterward. ExecuteTestcase drives the
 * tester and stores one capture in qIvalidationhelpers; ValidateTest must run after it, because it
 * grades only that first stored capture. The detailed ValidateTest locates the power-transfer
 * phase holding the +60 request, checks the configuration-phase packets before it, and measures
 * Tstabilize from the channel-2 crossing of 7.2 V. The tester link comes from QI_TesterCommCfg,
 * and the Tstabilize measurement is appended to its shared m_MeasurementObj list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Reflection.Emit;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_6_2_4_Power_Control : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return this.m_ObjComm; }
            set { this.m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Backing fields for the three properties; the constructor sets the comm object and an
        /// empty capture list, while testObj stays null until a caller assigns testCase.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Takes the comm object from QI_TesterCommCfg.GetTesterCommCfgObject(false) and starts
        /// with an empty capture list, so ValidateTest sees zero captures unless ExecuteTestcase
        /// has run.
        /// </summary>
        public TD_6_2_4_Power_Control()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bisTestDone = false;
            // Start_Service and the Stop_Service call below bracket the run under the same test
            // id; Stop_Service runs even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // An unselected test adds no capture, so a later ValidateTest takes its no-capture
            // branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eCoilType = CoilType.Primary_Ex2;

                ObjComm.StartTestCase_V_1_3(4, eCoilType, SectionID.Power_Transfer_Phase,
                    false, true, null, false);

                // The power signal is stopped on Primary_Ex1 and then started on Primary_Ex2, so
                // the capture begins from a fresh start on the coil this test uses.
                ObjComm.Pol_UserInteractions(TestAction.STOP_WPC, CoilType.Primary_Ex1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.START_WPC, eCoilType, true, true, false);

                // Waits for messages using the status-message set from AddStatusMsgs, which also
                // supplies the operator prompts while waiting.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps whatever Getupdatedmsgs returns, tagged with the coil type; ValidateTest
                // reads only element 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CheckCompliance, eCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bisTestDone;
        }
        public bool ValidateTest()
        {
            bool bisTestValidated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are added to TestResultObject by the detailed overload, and their
                // combined result is then passed back through UpdateTestResult.
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture, the whole test is reported as lost communication and no
                // sub-checks are added.
                testCase.TestResultObject.UpdateTestResult(TestResult.LostCommunication);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bisTestValidated;
        }
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool bResult = false;
            QITestResult qIitem1 = new QITestResult("TD 6_2_4 : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
            QITestResult qIitemholdoff = new QITestResult("TD 6_2_4 : Verify Power control hold off Packet", 2);
            QITestResult qIitemconfigpkt = new QITestResult("TD 6_2_4 : Verify Configuration Packet", 5);
            QITestResult qIitemTstabl = new QITestResult("TD 6_2_4 : Measure Tstabilize just before rectified voltage crosses 7.2", 3);
            QITestResult qIitemCEMinus60 = new QITestResult("TD 6_2_4 : Verify CE +60 packet", 4);

            QIMsg objmsg = null;
            // Searches the captured phases for a communications-and-control phase containing a
            // Control_Error whose decoded value is 60; a null result means the +60 request was
            // never seen, which the final else reports.
            QIPhaseControl ptphase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.CommunicationsAndControlPhase, MsgType.Control_Error, 60, MsgDecodedEnum.Control_Error_Value, false);
            if (ptphase != null)
            {

                // Checks the rectified voltage in this phase against 7 V; every later step runs
                // only when this item passes.
                m_ObjComm.objhelper.validateVR(qIitem1, ptphase.qIMsgs, 7, 2, false);
                if (qIitem1.TestResult == TestResult.PASS)
                {
                    testobj.AddTest(qIitem1, true);
                    // Finds the identification-and-configuration phase that precedes the
                    // power-transfer phase at ptphase.index, then GetExpectedQIphase resolves the
                    // phase used for the packet checks from that phase's index.
                    QIPhaseControl objPreviousPC = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, ptphase.index);
                    QIPhaseControl objphase4 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl,
                        Phase_Type.Identification_And_Configuration_Phase, objPreviousPC.index, 0, MsgType.Not_Specified);
                    objmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(objphase4, MsgType.Power_Control_Hold_off, 1);
                    // The hold-off packet is checked with the argument 100; its item is added
                    // whether it passes or not.
                    m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(qIitemholdoff, objmsg, 100);
                    testobj.AddTest(qIitemholdoff, true);

                    // List.Find returns null when no Configuration message exists, and that null
                    // goes straight to the verify call.
                    QIMsg objqimsg = objphase4.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                    ObjComm.objhelper.VerifyConfigurationPacket(qIitemconfigpkt, objqimsg, 1);
                    testobj.AddTest(qIitemconfigpkt, true);

                    QIMsg objCEON = null;
                    QIMsg objCEOFF = null;
                    // Scans for a Control_Error of +60 that sits between two zero-valued
                    // Control_Error data requests. For example, CE 0, CE +60, CE 0 qualifies,
                    // while a +60 whose following PU_Control message is an ACK, STAT or PPP
                    // control error is skipped.
                    for (int i = 0; i < ptphase.qIMsgs.Count; i++)
                    {
                        if (ptphase.qIMsgs[i].msgType == MsgType.Control_Error)
                        {
                            QIMsgElement CntrlError = m_ObjComm.objhelper.GetQIdecodedElement(ptphase.qIMsgs[i].iMsgElements, MsgDecodedEnum.Control_Error_Value);
                            if (CntrlError != null)
                            {
                                if (CntrlError.ParamValue == 60)
                                {
                                    QIMsg objtest1msptr = m_ObjComm.objhelper.GetPrevQImessage(ptphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.DataRequestPacket, 0, ptphase.qIMsgs[i].iMsgInd);
                                    QIMsg objtest2msptr = m_ObjComm.objhelper.GetImmediateQImsg(ptphase.qIMsgs, ptphase.qIMsgs[i], false, MsgDecodedEnum.PU_Control);
                                    if (objtest2msptr != null && (objtest2msptr.msgType == MsgType.Power_Control_ACK || objtest2msptr.msgType == MsgType.STAT || objtest2msptr.msgType == MsgType.PPP_Control_Error))
                                        continue;
                                    // The next-message lookup starts from the message after i, so
                                    // a +60 in the last slot cannot qualify.
                                    if (i + 1 < ptphase.qIMsgs.Count)
                                    {
                                        QIMsg objtest3msptr = m_ObjComm.objhelper.GetNextQImessage(ptphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.DataRequestPacket, 0, ptphase.qIMsgs[i + 1].iMsgInd);
                                        if (objtest1msptr != null && objtest3msptr != null)
                                        {
                                            // Both neighbours must carry value 0; the first match
                                            // stops the scan and becomes objCEOFF.
                                            if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(objtest1msptr, 0) &&
                                                m_ObjComm.objhelper.VerifyControlErrorExpectedValue(objtest3msptr, 0))
                                            {
                                                objCEON = objtest3msptr;
                                                objCEOFF = ptphase.qIMsgs[i];
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A qualifying +60 passes the CE item and stamps it with that packet's index
                    // and start and stop times before the timing checks.
                    if (objCEOFF != null)
                    {
                        qIitemCEMinus60.UpdateTestResult(TestResult.PASS);
                        qIitemCEMinus60.UpdateTestDesc("TPR send ten CE/0 data packets, one CE/+60 data packet, and ten CE/0 data packets at " +
                        StaticHelpers.FormatTime(objCEOFF.dStartTime, AppFrameWork.Units.SECONDS), -1);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIitemCEMinus60, objCEOFF.GlobalPktIndex, objCEOFF.dStartTime,
                                    objCEOFF.dStopTime);
                        testobj.AddTest(qIitemCEMinus60, true);

                        // Finds the time when channel 2 crosses 7.2 V, searching from the end of
                        // the +60 packet; the settle time is the absolute gap between the two.
                        double crossovertime = FWAppObj.FWHost.RTDataManager.GetCrossOverTime(2, objCEOFF.dStopTime, 7.2, 0, true);
                        double TstableTime = Math.Abs((objCEOFF.dStopTime - crossovertime));
                        // A non-positive crossover time is treated as no crossing, so the settle
                        // time is forced to 0 and takes the fail branch with the "unable to
                        // measure" text.
                        if (crossovertime <= 0)
                            TstableTime = 0;
                        // Pass window is 0.1 s to 0.2 s inclusive. For example, a +60 ending at
                        // 5.000 s with a crossing at 5.150 s gives 0.150 s, which passes, while
                        // 0.050 s or 0.250 s fails.
                        if (TstableTime < 0.1)
                        {
                            qIitemTstabl.UpdateTestResult(TestResult.FAIL);
                            if (TstableTime == 0)
                                qIitemTstabl.UpdateTestDesc("Voltage not regulated to 7.2V after sending CE with +60, Unable to measure Tstabilize time");
                            else
                                qIitemTstabl.UpdateTestDesc("Measured Tstabilize time is " + StaticHelpers.FormatTime(TstableTime, AppFrameWork.Units.SECONDS) + " at : " + StaticHelpers.FormatTime(objCEOFF.dStopTime, AppFrameWork.Units.SECONDS) + " Expected is : >=100mS");
                        }
                        else
                        {
                            if (TstableTime > 0.2)
                            {
                                qIitemTstabl.UpdateTestResult(TestResult.FAIL);
                                qIitemTstabl.UpdateTestDesc("BSUT unable to regulate 7.2V, Measured Tstabilize time is 0ms, Limits : >=100mS");
                            }
                            else
                            {
                                qIitemTstabl.UpdateTestResult(TestResult.PASS);
                                qIitemTstabl.UpdateTestDesc("Measured BSUT time is " + StaticHelpers.FormatTime(TstableTime, AppFrameWork.Units.SECONDS) + " Limits : >=100mS");
                            }
                        }
                        // The measurement records the crossover time and the settle time as
                        // strings, whichever branch was taken.
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tstabilize", crossovertime.ToString(), TstableTime.ToString(), Measurement_Unit.Time, "m"));
                        testobj.AddTest(qIitemTstabl, true);
                    }

                    else
                    {
                        // The +60 phase exists, but no +60 request had zero-valued neighbours, so
                        // Tstabilize is not measured or added.
                        qIitemCEMinus60.UpdateTestResult(TestResult.LostCommunication);
                        qIitemCEMinus60.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value +60.", -1);
                        testobj.AddTest(qIitemCEMinus60, true);
                    }
                }

                else
                {
                    // The voltage item is added with lost communication, and no packet or timing
                    // items follow.
                    qIitem1.UpdateTestResult(TestResult.LostCommunication);
                    qIitem1.TestDesc = "Since BSUT failed to regulate to 7.2Volts, Tester failed to measure Tstabilize";
                    testobj.AddTest(qIitem1, true);
                }
            }
            else
            {
                // No phase contained the +60 request, so only the CE item is reported.
                qIitemCEMinus60.UpdateTestResult(TestResult.LostCommunication);
                qIitemCEMinus60.UpdateTestDesc("Tester could not sent CE +60 packet,Verify setup and re-run again.", -1);
                testobj.AddTest(qIitemCEMinus60, true);
            }
            return bResult;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmsgElements = new List<StatusMessageElement>();
            // The status set holds one element that waits for Control_Error messages decoded as
            // PU_Control, with the operator text to show once they are received or while they are
            // still missing.
            StatusMessageElement statusmsgele = new StatusMessageElement(MsgType.Control_Error, false, 3, MsgDecodedEnum.PU_Control, null);
            statusmsgele.strReceivedExpData = "Tester entered Power Transfer Phase";
            statusmsgele.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            statusmsgElements.Add(statusmsgele);
            return new StatusMessage(statusmsgElements, 4);
        }
    }
}
