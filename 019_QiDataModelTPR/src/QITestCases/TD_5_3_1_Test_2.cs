/*
 * Runs one Qi TPR test on the tester and then grades the captured traffic into a list of
 * sub-results. ExecuteTestcase starts the service and, if the test is selected, starts the test
 * case and walks the operator through setup, ECA channel configuration and power. It then waits
 * for traffic, using the prompts built by AddStatusMsgs, and stores the capture as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest reads only entry 0 of that list, so
 * ExecuteTestcase must run first. The validation grades ECA configuration, regulation at 4.2, load
 * steps of 16, 8 and 3.5 ohms, the End Power Transfer reason code, and how often the BSUT
 * re-entered power transfer.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Holds the comm config, the test case details and the list of captures that ExecuteTestcase
    /// fills and ValidateTest reads.
    /// </summary>
    class TD_5_3_1_Test_2 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// Backs ObjComm, and the methods use both names for it, so assigning ObjComm also changes
        /// every m_ObjComm call.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Stays null until testCase is assigned, and ExecuteTestcase reads testObj.TestId at once,
        /// so testCase must be set before the test runs.
        /// </summary>
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TD_5_3_1_Test_2()
        {
            // The comm config comes from the GetTesterCommCfgObject factory. The list starts
            // empty, so validation finds Count 0 until a capture is added.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRes = false;
            // The service is started before the selection check, so an unselected test still
            // starts it and stops it at the end of the method.
            ObjComm.Start_Service(testObj.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase(5, 1, CoilType.RX_TPRONLY, false, true);
                // These interactions run in a fixed order. ECA_ChannelConfiguration matters later,
                // because the first validation step looks for a firmware assertion with that
                // action.
                ObjComm.Pol_UserInteractions(TestAction.SetupCommunication, CoilType.RX_TPRONLY, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ECA_ChannelConfiguration, CoilType.RX_TPRONLY, true, true);
                ObjComm.Pol_UserInteractions(TestAction.VerifyRPPS_and_SetPower, CoilType.RX_TPRONLY, true, true);
                // Blocks until the expected messages arrive or the 15-minute delay parameter runs
                // out, and shows the operator the prompts built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(600, ObjComm.QITimingParameters._15_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A skip only marks the result ForceSkip. The capture below is still stored, but
                // ValidateTest turns ForceSkip into SKIPPED and does not grade it.
                if (CommonHelper.IsSkip_testCase == true)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.ForceSkip);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }

                // Snapshots the captured messages under this subtest and coil type. Validation
                // reads index 0 only, so captures added on a later run are not graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Configure_BSUT_to_draw_2_5W_Power, CoilType.RX_TPRONLY));

            }
            ObjComm.Stop_Service(testObj.TestId, null, false);
            return bRes;
        }
        public bool ValidateTest()
        {
            bool bRes = false;
            // ForceSkip is replaced by direct assignment. Otherwise the sub-results are graded
            // into the same result object, and its overall result is then passed through
            // UpdateTestResult again.
            if (testCase.TestResultObject.TestResult == TestResult.ForceSkip) { testCase.TestResultObject.TestResult = TestResult.SKIPPED; }
            else
            {
                ValidateTest(testCase.TestResultObject);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            return bRes;
        }
        /// <summary>
        /// Each sub-result is appended to qITest as it is graded. Any exception is written to the
        /// debug log and swallowed, so qITest keeps whatever was added before the throw.
        /// </summary>
        public bool ValidateTest(QITestResult qITest)
        {
            bool brs = false;
            try
            {
                // With no capture, nothing is added here and no failure is recorded.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult te = new QITestResult("5.3.1: Configure_BSUT_to_draw_2.5W_Power ", 1);
                    QIMsg flgmsg = null;

                    // The ECA step passes only if an assertion for ECA_ChannelConfiguration exists
                    // among the captured firmware assertions. If it is missing, the result is a
                    // non-critical failure.
                    if (ObjComm.objhelper.GetFWAssertionMsg(qIvalidationhelpers[0].FWassersionMsgs, TestAction.ECA_ChannelConfiguration) != null)
                    {
                        te.UpdateTestResult(TestResult.PASS);
                        te.UpdateTestDesc("BSUT set to draw power from 2.5W USB power Supply.", -1);
                    }
                    else
                    {
                        te.UpdateTestResult(TestResult.Fail_NonCritical);
                        te.UpdateTestDesc("BSUT could not set to draw power from 2.5W USB power Supply.verify setup and re-run.", -1);
                    }
                    qITest.AddTest(te, true);


                    QITestResult TestRes1 = new QITestResult("5.3.1: Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V)", 2);

                    // Regulation at 4.2 gates the rest. If it fails, only this sub-result is added
                    // (see the else branch at the end), and the load, End Power Transfer and
                    // re-entry steps are not graded.
                    if (m_ObjComm.objhelper.ValidateBSUT_PTC(TestRes1, qIvalidationhelpers[0].QIPhaseControl, 4.2, 2, false, false))
                    {

                        qITest.AddTest(TestRes1, true);


                        QITestResult TestRes2 = new QITestResult("5.3.1: Set_TPR_to_16ohms_Load", 3);

                        // The 16-ohm lookup is repeated for the null check below, while the body
                        // uses assermsg from this first call, so both calls must find the same
                        // message.
                        AssersionMsg assermsg = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16, EloadMode.ExternalEload);


                        if (ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16, EloadMode.ExternalEload) != null)
                        {
                            // Looks in allmgs, from the load message's index on, for a message
                            // whose value is -1, 0 or 1 (the failure text calls this the Control
                            // Error value).
                            flgmsg = m_ObjComm.objhelper.GetCEMsgwithExpectedValues(qIvalidationhelpers[0].allmgs, assermsg.iMsgInd, new List<int>() { -1, 0, 1 });
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestRes2, assermsg.GlobalPktIndex, assermsg.dStartTime, assermsg.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assermsg.dStartTime.ToString(),
                            "16", Measurement_Unit.Ohms, "None"));
                            if (flgmsg != null)
                            {
                                // Samples 5 after that message ends and averages over a 1.0
                                // window. For example, a stop time of 12.3 gives a sample at 17.3.
                                double ptime = flgmsg.dStopTime + 5;
                                double current = 0, voltage = 0;
                                current = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, ptime, (float)1.0);
                                voltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, ptime, (float)1.0);
                                // Both branches pass. The 0.20 current threshold only decides
                                // whether the measured power is added to the text; for example,
                                // 0.5 × 5.0 gives "2.5w" with the "#0.##" format.
                                if (current > 0.20)
                                {
                                    TestRes2.UpdateTestResult(TestResult.PASS);
                                    TestRes2.UpdateTestDesc("TPR_1A Switched its load to 16ohms. Measured power is :" + (current * voltage).ToString("#0.##") + "w", -1);
                                }
                                else
                                {
                                    TestRes2.UpdateTestResult(TestResult.PASS);
                                }
                            }
                            else
                            {
                                // The load was applied but no matching control-error message
                                // followed, so the step is only a non-critical failure.
                                TestRes2.UpdateTestResult(TestResult.Fail_NonCritical);
                                TestRes2.UpdateTestDesc("Tester not received expected Voltage, Control Error value is neither 0 nor 1.", -1);
                            }
                        }
                        else
                        {
                            // Without the 16-ohm load message the step fails critically, but
                            // grading still goes on to the 8-ohm step.
                            TestRes2.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            TestRes2.UpdateTestDesc("TPR_1A failed to load 16ohms.verify setup and re-run.", -1);
                        }
                        qITest.AddTest(TestRes2, true);


                        // The 8-ohm step only needs the load assertion to exist. It has no
                        // control-error or power check.
                        QITestResult TestRes3 = new QITestResult("5.3.1: Set_TPR_to 8ohms_Load", 4);
                        AssersionMsg assermsg8ohms = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 8, EloadMode.ExternalEload);
                        if (assermsg8ohms != null)
                        {
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assermsg8ohms.dStartTime.ToString(),
                                                             "8", Measurement_Unit.Ohms, "None"));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestRes3, assermsg8ohms.GlobalPktIndex, assermsg8ohms.dStartTime, assermsg8ohms.dStopTime);
                            TestRes3.UpdateTestResult(TestResult.PASS);
                            TestRes3.UpdateTestDesc("TPR_1A Switched its load to 8ohms.", -1);
                        }
                        else
                        {
                            TestRes3.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            TestRes3.UpdateTestDesc("TPR_1A failed to load 8ohms.verify setup and re-run.", -1);
                        }
                        qITest.AddTest(TestRes3, true);


                        // The 3.5-ohm step follows the same pattern as the 8-ohm step; the
                        // variable named for 4 ohms holds the 3.5 lookup.
                        QITestResult TestRes5 = new QITestResult("5.3.1: Set_TPR_to_3.5ohms_Load", 4);
                        AssersionMsg assermsg4ohms = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 3.5, EloadMode.ExternalEload);
                        if (assermsg4ohms != null)
                        {
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assermsg4ohms.dStartTime.ToString(),
                                 "3.5", Measurement_Unit.Ohms, "None"));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestRes5, assermsg4ohms.GlobalPktIndex, assermsg4ohms.dStartTime, assermsg4ohms.dStopTime);
                            TestRes5.UpdateTestResult(TestResult.PASS);
                            TestRes5.UpdateTestDesc("TPR_1A Switched its load to 3.5ohms.", -1);
                        }
                        else
                        {
                            TestRes5.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            TestRes5.UpdateTestDesc("TPR_1A failed to load 3.5ohms.verify setup and re-run.", -1);
                        }
                        qITest.AddTest(TestRes5, true);

                        QITestResult TestRes6 = new QITestResult("5.3.1: Verify_End_Power_Transfer_Packet", 5);

                        // Takes the End_Power_Transfer message in the TPR category from the
                        // captured Qi messages.
                        QIMsg endpowermsg = ObjComm.objhelper.GetQImessage(qIvalidationhelpers[0].qIMsgs, true, MsgType.End_Power_Transfer, MsgCategory.TPR);
                        if (endpowermsg != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestRes6, endpowermsg.GlobalPktIndex, endpowermsg.dStartTime, endpowermsg.dStopTime);
                            QIMsgElement ElmEptReason = m_ObjComm.objhelper.GetQIdecodedElement(endpowermsg.iMsgElements, MsgDecodedEnum.EndPowerTransferReasonCode);
                            // Reason code 8 is the only value that passes. A missing reason
                            // element or any other value fails critically.
                            if (ElmEptReason!=null && (ElmEptReason.ParamValue == 8))
                            {
                                TestRes6.UpdateTestResult(TestResult.PASS);
                                TestRes6.UpdateTestDesc("TPR_1A sent End Power transfer packet.", -1);
                            }
                            else
                            {
                                TestRes6.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                TestRes6.UpdateTestDesc("TPR_1A Could not set 0x08(No Response) on End Power transfer packet.", -1);
                            }
                        }
                        else
                        {
                            // With no End Power Transfer packet, the method returns early, because
                            // the range below is built from that packet's index.
                            TestRes6.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            TestRes6.UpdateTestDesc("TPR_1A could not send End Power transfer packet.verify setup and re-run.", -1);
                            qITest.AddTest(TestRes6, true);
                            return false;
                        }
                        qITest.AddTest(TestRes6, true);
                        // Takes every message after the End Power Transfer packet. For example, 20
                        // messages with iSubtestmsgind 7 give GetRange(8, 12), which covers
                        // indices 8 to 19.
                        List<QIMsg> rng = qIvalidationhelpers[0].qIMsgs.GetRange((endpowermsg.iSubtestmsgind + 1), qIvalidationhelpers[0].qIMsgs.Count - (endpowermsg.iSubtestmsgind + 1));
                        QIMsg ssptime = null;
                        // A Signal_Strength message after End Power Transfer shows the transmitter
                        // pinged again, and only that case triggers the re-entry count.
                        for (int i = 0; i < rng.Count; i++)
                        {
                            if (rng[i].msgType == MsgType.Signal_Strength)
                            {
                                ssptime = rng[i];
                                break;
                            }
                        }
                        QITestResult TestRes7 = new QITestResult("5.3.1: Verify Power transmitter refrain entering Power transfer Phase", 5);
                        if (ssptime != null)
                        {
                            // The count starts at 1 for the first End Power Transfer and adds one
                            // for each later one. Two later packets give 3, which passes; three
                            // give 4, which fails (non-critical).
                            int iCount = 1;
                            for (int i = 0; i < rng.Count; i++)
                            {
                                if (rng[i].msgType == MsgType.End_Power_Transfer)
                                    iCount++;
                            }
                            if (iCount > 3)
                            {
                                TestRes7.UpdateTestResult(TestResult.Fail_NonCritical);
                                TestRes7.UpdateTestDesc("BSUT entered into Power transfer Phase for " + iCount.ToString("##") + " times", -1);
                            }
                            else
                            {
                                TestRes7.UpdateTestResult(TestResult.PASS);
                                TestRes7.UpdateTestDesc("BSUT entered into Power transfer Phase for " + iCount.ToString("##") + " times", -1);
                            }
                            qITest.AddTest(TestRes7, true);
                        }
                        else
                        {
                            // No Signal_Strength after End Power Transfer means the transmitter
                            // never came back, so the step passes.
                            TestRes7.UpdateTestResult(TestResult.PASS);
                            TestRes7.UpdateTestDesc("Power transmitter refrained entering Power transfer Phase", -1);
                            qITest.AddTest(TestRes7, true);
                        }
                    }
                    else
                        qITest.AddTest(TestRes1, true);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " -> ValidateTest() " + ex);
            }
            return brs;
        }
        /// <summary>
        /// Builds the prompt list that waitforvalidMsgs shows while it waits. Each element pairs an
        /// expected message type with the text shown when it is received or still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> StmsgArray = new List<StatusMessageElement>();

            // Tester establishes Communication with BSUT.
            StatusMessageElement stmsgEle = new StatusMessageElement(MsgType.Signal_Strength, false, 2, MsgDecodedEnum.ByteToCheck);
            stmsgEle.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stmsgEle.strNotreceivedExpData = "Tester yet to establishes Communication with BSUT, please adjust the coil!";
            StmsgArray.Add(stmsgEle);

            // add a msg to show that tester draws 16 ohms load
            StatusMessageElement stmsgEle2 = new StatusMessageElement(MsgType.Control_Error, true, 3, MsgDecodedEnum.ByteToCheck);
            // The load elements carry EloadinOhms values of 16, 8 and 3.5, the same loads that
            // ValidateTest looks up through GetloadMessage.
            stmsgEle2.EloadinOhms = 16;
            stmsgEle2.strReceivedExpData = "Tester draws Load of 16 ohms.";
            StmsgArray.Add(stmsgEle2);

            // add a msg to show that tester draws 8 ohms load
            StatusMessageElement stmsgEle3 = new StatusMessageElement(MsgType.Control_Error, true, 4, MsgDecodedEnum.ByteToCheck);
            stmsgEle3.EloadinOhms = 8;
            stmsgEle3.strReceivedExpData = "Tester draws Load of 8 ohms.";
            StmsgArray.Add(stmsgEle3);

            // add a msg to show that tester draws 3.5 ohms load
            StatusMessageElement stmsgEle4 = new StatusMessageElement(MsgType.Control_Error, true, 4, MsgDecodedEnum.ByteToCheck);
            stmsgEle4.EloadinOhms = 3.5;
            stmsgEle4.strReceivedExpData = "Tester draws Load of 3.5 ohms.";
            StmsgArray.Add(stmsgEle4);

            // add a msg to show EOP msg and delay for removal of TPR from BSUT
            StatusMessageElement stmsgEle5 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 7, MsgDecodedEnum.ByteToCheck);
            // This prompt tells the operator to leave the TPR on the BSUT, which lets the capture
            // include any traffic after End Power Transfer for the re-entry count.
            stmsgEle5.strReceivedExpData = "Tester Sent End of power message, Do not remove TPR#1A from BSUT atleast 10mins.";
            stmsgEle5.strNotreceivedExpData = "Tester yet to send End of power message!";
            StmsgArray.Add(stmsgEle5);

            return new StatusMessage(StmsgArray, 7);
        }
    }
}
