/*
 * Checks that a base station under test enters a calibration phase. The check is run on coil
 * Type12 with FOD disabled, and the protocol messages are captured while the operator places the
 * coil. ExecuteTestcase starts the stream service, configures the tester, waits for messages and
 * stores one validation helper before stopping the service. ValidateTest then reads the first
 * helper and adds four subtests to the test result: calibration phase present, SRQ/en acknowledged
 * in the preceding negotiation phase, RP/2 acknowledged, and T_calibrate. If no helper was stored,
 * for example when the test case is not selected, the result is set to NA instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using TelroTraTPR;
using PacketModuleLib;
using AppFrameWork;
using System.Windows.Forms;
using LordeLix;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1()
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

        public bool ExecuteTestcase()
        {
            bool flag = false;
            // The stream service is started before the selection check and stopped after it, so
            // every call pairs one start with one stop.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coiltype = CoilType.Type12;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coiltype, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false;
                // The test case is started in the negotiation phase before the operator places the
                // coil, so the tester is ready when power transfer begins.
                ObjComm.StartTestCase_V_1_3(5, coiltype, SectionID.Negotiation_Phase, true);
                AppFrameWork.FWAppObj.FWHost.ShowMessage("Place the coil on the BSUT and click ok", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount);
                // Exactly one helper is added per selected run; ValidateTest reads only the first
                // entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Tx_SysOpParamPh2_5, coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);           

            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the subtests are added, the result object's current TestResult is passed
                // back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return flag;
        }

        /// <summary>
        /// Builds the four subtests from one capture. If the calibration phase is missing, only the
        /// first subtest is added, as NA. The outcome is carried by qITest; the returned flag stays
        /// false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                QITestResult test1 = new QITestResult("TD_10_2_5 : Verify calibration Phase", 1);
                QITestResult test2 = new QITestResult("TD_10_2_5 : Verify SRQ/en data packet", 2);
                QITestResult test3 = new QITestResult("TD_10_2_5 : Verify RP/2 data packet", 3);
                QITestResult test4 = new QITestResult("TD_10_2_5 : Measure T_calibrate", 4);
                // Looks for a Calibrate phase that contains a Received_Power packet whose XID
                // field decodes to 2.
                QIPhaseControl ExpectedQIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibrate, MsgType.Received_Power, 2, MsgDecodedEnum.XID, false);
                if (ExpectedQIPhase != null)
                {
                    // The phase subtest is mapped to the index and start time of the phase's first
                    // message.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test1, ExpectedQIPhase.qIMsgs.First().GlobalPktIndex, ExpectedQIPhase.qIMsgs.First().dStartTime, ExpectedQIPhase.qIMsgs.First().dStartTime);
                    test1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(test1, true);
                    QIMsg resQIMsg = null;
                    QIMsg respQimsg = null;                    
                    QIMsg decMsg = null;
                    QIMsg expQIMsg = ObjComm.objhelper.GetExpectedQIMessage(ExpectedQIPhase.qIMsgs, MsgType.Received_Power, MsgDecodedEnum.XID, 2);
                    if (expQIMsg != null)
                    {
                        // Scans every Received_Power packet in the phase and stops at the first
                        // one with XID 2 whose AckNak response is an ACK.
                        List<QIMsg> CalibrateMsglist = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(ExpectedQIPhase.qIMsgs, MsgType.Received_Power);
                        foreach (QIMsg msg in CalibrateMsglist)
                        {
                            QIMsgElement qmsg = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.XID);
                            if (qmsg.DecodedVal == 2)
                            {
                                // resQIMsg keeps the response of the last RP/2 packet examined,
                                // even when it is not an ACK, and it is used later for
                                // T_calibrate.
                                resQIMsg = ObjComm.objhelper.GetQImessageResponse(ExpectedQIPhase.qIMsgs, msg, MsgDecodedEnum.AckNak);
                                if (resQIMsg != null && resQIMsg.msgType == MsgType.ACK)
                                {
                                    decMsg = resQIMsg;
                                    break;
                                }
                            }
                        }
                        if (decMsg != null)
                        {
                            test3.UpdateTestResult(TestResult.PASS);
                            test3.UpdateTestDesc("Response generated for RP/2 data packet at " + decMsg.dStartTime.FormatTime(Units.MILLI) + " is " + decMsg.msgType.ToString(), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test3, decMsg.GlobalPktIndex, decMsg.dStartTime, decMsg.dStartTime);
                            qITest.AddTest(test3, true);
                        }
                        else
                        {
                            // FAIL when some response was seen but none was an ACK; NA when no
                            // response was found at all.
                            test3.UpdateTestResult(resQIMsg != null ? TestResult.FAIL : TestResult.NA);
                            test3.UpdateTestDesc("No ACK response is generated for RP/2 data packet ", -1);
                            qITest.AddTest(test3, true);
                        }
                    }
                    else
                    {
                        test3.UpdateTestDesc("Tester unable to send RP/2 data packet, Verify the setup and rerun", -1);
                        test3.UpdateTestResult(TestResult.NA);
                        qITest.AddTest(test3, true);
                    }                    
                    // The SRQ/en request is searched for in the negotiation phase that comes
                    // before the calibration phase's index.
                    QIPhaseControl Prevphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedQIPhase.index);
                    if (Prevphase != null)
                    {
                        // SRQ/en is a Specific_Request packet whose embedded message field decodes
                        // to 0.
                        QIMsg PrevExpMsg = ObjComm.objhelper.GetExpectedQIMessage(Prevphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.MessageEmbedded, 0.0);
                        if (PrevExpMsg != null)
                        {
                            respQimsg = ObjComm.objhelper.GetQImessageResponse(Prevphase.qIMsgs, PrevExpMsg, MsgDecodedEnum.AckNak);
                            if (respQimsg != null)
                            {
                                // Any response other than ACK fails the SRQ/en subtest.
                                if (respQimsg.msgType == MsgType.ACK)
                                    test2.UpdateTestResult(TestResult.PASS);
                                else
                                    test2.UpdateTestResult(TestResult.FAIL);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test2, respQimsg.GlobalPktIndex, respQimsg.dStartTime, respQimsg.dStartTime);
                                test2.UpdateTestDesc("Response generated for SRQ/en data packet at " + respQimsg.dStartTime.FormatTime(Units.MILLI) + " is " + respQimsg.msgType.ToString(), -1);
                                qITest.AddTest(test2, true);
                            }
                            else
                            {
                                test2.UpdateTestResult(TestResult.NA);
                                test2.UpdateTestDesc("No response generated for SRQ/en data packet", -1);
                                qITest.AddTest(test2, true);
                            }
                        }
                        else
                        {
                            test2.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun", -1);
                            test2.UpdateTestResult(TestResult.NA);
                            qITest.AddTest(test2, true);
                        }

                        QIProtocolTimeParams qIProtocolTimeParams=new QIProtocolTimeParams();
                        double t_cal = 0;
                        // T_calibrate needs both an RP/2 response and an SRQ/en response;
                        // otherwise it is reported as NA.
                        if (resQIMsg != null && respQimsg != null)
                        {
                            // The time is measured between the stop times of the two responses.
                            // Example: stops at 1.200 and 1.350 give 0.150.
                            t_cal = resQIMsg.dStopTime - respQimsg.dStopTime;
                            // The subtest passes only when the measured time is strictly greater
                            // than t_Calibrate from a default QIProtocolTimeParams.
                            if (t_cal > qIProtocolTimeParams.t_Calibrate)
                                test4.UpdateTestResult(TestResult.PASS);
                            else
                                test4.UpdateTestResult(TestResult.FAIL);
                            // The subtest is mapped to the SRQ/en response's packet index, with
                            // the RP/2 and SRQ/en response stop times as its time span.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test4, respQimsg.GlobalPktIndex, resQIMsg.dStopTime, respQimsg.dStopTime);
                            test4.UpdateTestDesc("Measured T_calibrate is " + t_cal.FormatTime(Units.MILLI), -1);
                            qITest.AddTest(test4, true);
                        }
                        else
                        {
                            test4.UpdateTestResult(TestResult.NA);
                            test4.UpdateTestDesc("Unable to measure T_calibrate", -1);
                            qITest.AddTest(test4, true);
                        }
                    }
                    else
                    {
                        // With no earlier negotiation phase, SRQ/en is reported as NA and no
                        // T_calibrate subtest is added.
                        test2.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun", -1);
                        test2.UpdateTestResult(TestResult.NA);
                        qITest.AddTest(test2, true);
                    }

                }
                else
                {
                    test1.UpdateTestDesc("BSUT couldnot enter into Calibration phase, Verify the setup and rerun", -1);
                    test1.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(test1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and any subtests already added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return flag;
        }
    }
}
