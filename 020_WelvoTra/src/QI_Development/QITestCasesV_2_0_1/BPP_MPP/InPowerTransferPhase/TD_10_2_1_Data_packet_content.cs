/*
 * Checks that the base station stays in power transfer and that its power packets agree with the
 * tester's logged estimates. ExecuteTestcase asks the operator to place the coil at the center, or
 * 5 mm to one side, depending on the test case enum. Only after OK does it start the power
 * transfer section and store the captured messages. ValidateSubtest takes the power transfer phase
 * messages from that capture and checks that they span more than 60 seconds. It then pairs each
 * 8-bit received power packet with the latest earlier tester estimate and checks Pt ≤ Pr ≤ Pt +
 * 0.35 W.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;

using PelvoTec;

using QiDataResultsModel;

using static WelvoTra.ModuleHelperTPT;
#endregion
namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.InPowerTransferPhase
{
    public class TD_10_2_1_Data_packet_content : iTestCase
    {
        #region
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_10_2_1_Data_packet_content()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Set in the constructor, so creating the object is what turns on the power transfer
            // phase check.
            testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Center placement is the default. The four directional enum values replace it
                // with a 5 mm offset prompt, and any other value keeps the center prompt.
                string message = "Place the coil at the Center and Click OK";
                if (this.testCase.TestCaseEnum == TestCaseEnum.BPP_QI_10_Data_packet_content_TestCase_10_2_1_Coil_North_5mm)
                    message = "Place the coil at the (5 ± 0.5)mm North from the Center and Click OK";
                else if (this.testCase.TestCaseEnum == TestCaseEnum.BPP_QI_10_Data_packet_content_TestCase_10_2_1_Coil_East_5mm)
                    message = "Place the coil at the (5 ± 0.5)mm East from the Center and Click OK";
                else if (this.testCase.TestCaseEnum == TestCaseEnum.BPP_QI_10_Data_packet_content_TestCase_10_2_1_Coil_South_5mm)
                    message = "Place the coil at the (5 ± 0.5)mm South from the Center and Click OK";
                else if (this.testCase.TestCaseEnum == TestCaseEnum.BPP_QI_10_Data_packet_content_TestCase_10_2_1_Coil_West_5mm)
                    message = "Place the coil at the (5 ± 0.5)mm West from the Center and Click OK";


                var dialogResult = FWAppObj.FWHost.ShowMessage(message, FWAppObj.FWHost.AppDisplayName);
                // Any answer other than OK skips the capture, leaving the helper list empty so
                // ValidateTest reports Error.
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 1, 1);

                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)StatusMessageSource.CharacterizationTest));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
                }
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            // Two sub-results, numbered 1 and 2, cover phase duration and the power-pair check.
            // Each is added to testobj only after its outcome is set.
            QITestResult PTfrmwrk = new QITestResult("TD_10_2_1 : Verify Power Transfer Phase", 1);
            QITestResult recvpwr = new QITestResult("TD_10_2_1 : Log Estimated Transmitted/Received Power Level pairs", 2);

            try
            {
                var pTPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType._8_bit_Received_Power);
                // A null return means no power transfer phase with a received power packet was
                // found, which is handled at the end as an Error.
                if (pTPhase != null)
                {
                    // Duration runs from the first message's start to the last message's stop. For
                    // example, 12.0 to 80.5 gives 68.5 > 60 and passes, while exactly 60.0 does
                    // not.
                    if (pTPhase.qIMsgs.Last().dStopTime - pTPhase.qIMsgs.First().dStartTime > 60.0)
                    {
                        PTfrmwrk.UpdateTestDesc("BSUT stayed in Power Transfer Phase for atleast 1min");
                        PTfrmwrk.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        PTfrmwrk.UpdateTestDesc("BSUT failed to stay Power Transfer Phase for atleast 1min");
                        PTfrmwrk.UpdateTestResult(TestResult.Error);
                    }
                    // The duration result is mapped to the phase time span and added even when it
                    // is an Error, so the power-pair check still runs afterwards.
                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(PTfrmwrk, pTPhase.qIMsgs.First().dStartTime, pTPhase.qIMsgs.Last().dStopTime, "");
                    testobj.AddTest(PTfrmwrk, true);
                    // Keeps only tester assertion messages whose start time lies inside the phase
                    // window, inclusive at both ends.
                    var EstimatedPwr = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime >= pTPhase.qIMsgs.First().dStartTime && x.dStartTime <= pTPhase.qIMsgs.Last().dStopTime);
                    AssersionMsg assm = null;
                    if (EstimatedPwr.Count > 0)
                    {
                        foreach (var item in pTPhase.qIMsgs)
                        {
                            if (item.msgType == MsgType._8_bit_Received_Power)
                            {
                                // Pairs the packet with the last assertion, in list order, that
                                // started strictly before it. Packets with no earlier assertion
                                // are skipped without changing the result.
                                assm = EstimatedPwr.FindAll(x => x.dStartTime < item.dStartTime).LastOrDefault();
                                if (assm != null)
                                {
                                    // The packet's decoded Strength value serves as Pr and the
                                    // assertion's EstimatedPowerTxVal as Pt in the checks below.
                                    var signalstrength = item.iMsgElements.GetMsgElement(MsgDecodedEnum.Strength).DecodedVal;
                                    var recvpowerval = assm.EstimatedPowerTxVal;
                                    // Lower bound: Pr must be at least Pt. For example, Pt 5.00 W
                                    // with Pr 4.90 W fails here and ends the loop.
                                    if (recvpowerval <= signalstrength)
                                    {
                                        recvpwr.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        recvpwr.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(recvpwr, assm.dStartTime, item.dStopTime, $"Pr({signalstrength.ToString("0.##")}W) < Pt({recvpowerval.ToString("0.##")}W)");
                                        break;
                                    }

                                    // The upper bound allows 0.35 W of excess. With Pt 5.00 W, Pr
                                    // passes up to 5.35 W, and Pr 5.40 W fails and ends the loop.
                                    if (signalstrength <= (recvpowerval + 0.35))
                                    {
                                        recvpwr.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        recvpwr.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(recvpwr, assm.dStartTime, item.dStopTime, $"Pr({signalstrength.ToString("0.##")}W) > Pt({recvpowerval.ToString("0.##")}W + 350mW)");
                                        break;
                                    }

                                }
                            }
                        }
                        // The summary text is written only when the final state is PASS. On FAIL,
                        // the time-mapped message from the failing pair explains the result.
                        if (recvpwr.TestResult == TestResult.PASS)
                        {
                            recvpwr.UpdateTestDesc("Each logged Estimated Transmitted Power and Estimated Received Power pair satisfies : Pt ≤ Pr ≤ Pt + 350mW");
                        }

                        testobj.AddTest(recvpwr, true);
                    }
                    else
                    {
                        // No assertion messages inside the window means there is nothing to pair,
                        // so it is reported as Error rather than FAIL.
                        recvpwr.UpdateTestDesc("TPT unable to log Estimated Power Transmitted values");
                        recvpwr.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(recvpwr, true);

                    }
                }
                else
                {
                    PTfrmwrk.UpdateTestDesc("BSUT failed to enter Power Transfer Phase with atleast one RP8 packet");
                    PTfrmwrk.UpdateTestResult(TestResult.Error);
                    testobj.AddTest(PTfrmwrk, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
                // On any exception, the power-pair result is forced to Error and added, so the
                // report still shows the check.
                recvpwr.UpdateTestDesc("Unable to validate Estimated Transmitted/Received Power Level pairs");
                recvpwr.TestResult = TestResult.Error;
                testobj.AddTest(recvpwr, true);
            }
            return status;
        }
    }
}
