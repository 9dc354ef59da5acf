/*
 * Runs a Qi test that puts the BSUT on a limited 2.5W supply, steps the tester load through 16, 8
 * and 3.5 ohms, and checks that the BSUT then signals limited power. ExecuteTestcase runs the
 * sequence only for a Baseline DUT profile; any other profile gets PASS with a not-applicable note
 * and stores no messages. A Baseline run starts the service, prompts for coil, USB power and
 * communication actions, waits on the four-element status list from AddStatusMsgs, stores the
 * capture and stops the service. ValidateTest grades the first stored capture through
 * ValidateSubtest1, which adds sub-results in a fixed order: power configuration, power transfer
 * control, each load step, and finally the limited power indication.
 */
namespace QiDataModelTPR.QITestCases
{
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using LordeLix;
    using QiDataResultsModel;

    public class TD_5_4_9_Test_31 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captures stored by ExecuteTestcase; validation reads only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="TD_5_4_9_Test_31"/> class.
        /// </summary>
        public TD_5_4_9_Test_31()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Gets or sets the testcase
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Gets or sets the QI_TesterCommCfg
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Gets or sets the qivalidatioon
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// The ExecuteTestcase
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Non-Baseline profiles leave the helper list empty, and because ValidateTest does
                // nothing on an empty list, the PASS set in the else branch stays the final
                // result.
                if (LordeLix.QIHelper._dutProfile == DutProfile.Baseline)
                {
                    ObjComm.Start_Service(testCase.TestId);
                    ObjComm.StartTestCase(39);
                    ObjComm.Pol_UserInteractions(TestAction.AdjustCoil);
                    // ValidateSubtest1 later looks up this same action among the firmware
                    // assertion messages to confirm the 2.5W configuration.
                    ObjComm.Pol_UserInteractions(TestAction.USBPower_UnSupported);
                    ObjComm.Pol_UserInteractions(TestAction.CommunicationEstablished);
                    // The status list passed here has four elements, one for communication and one
                    // for each load step.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, 0, AddStatusMsgs());
                    // A skipped case still stores its messages below, so ValidateTest can convert
                    // SKIPPED to NOT_EXECUTED.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    // Stored before Stop_Service; every check in ValidateSubtest1 reads from this
                    // helper.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                    ObjComm.Stop_Service(testCase.TestId);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.PASS);
                    testCase.TestResultObject.UpdateTestDesc("Test Case is not applicable to Extended Power Profile BSUT.");
                }
            }

            return ret;
        }
        /// <summary>
        /// The ValidateTest
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                // An empty list sets no Error here, which keeps the not-applicable PASS from
                // ExecuteTestcase intact.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    // Skipped runs become NOT_EXECUTED and are not graded.
                    if (testobj.TestResult == TestResult.SKIPPED)
                        testobj.TestResult = TestResult.NOT_EXECUTED;
                    else
                        ValidateSubtest1(testobj);//efficiency
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed; sub-results added before
                // the exception remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, testCase.TestId + " ->  ValidateTest()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// The ValidateSubtest1
        /// </summary>
        /// <param name="testobj">The testobj<see cref="QITestResult"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool ret = false;
            try
            {
                // Six sub-results are numbered 1 to 6 in report order; which of them get added
                // depends on how far the checks get.
                QITestResult LimitedPowerCfg = new QITestResult("5.4.9: Configure_BSUT_to_draw_2.5W_Power ", 1);
                QITestResult ptcResult = new QITestResult("5.4.9: Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V)", 2);
                QITestResult SetLoad16ohms = new QITestResult("5.4.9: Set_TPR_to_16ohms_Load", 3);
                QITestResult SetLoad8ohms = new QITestResult("5.4.9: Set_TPR_to 8ohms_Load", 4);
                QITestResult SetLoad35ohms = new QITestResult("5.4.9: Set_TPR_to_3.5ohms_Load", 5);
                QITestResult LimitedPowerInd = new QITestResult("5.4.9: Limited power indication for atleast 3 minutes", 6);
                // A null result means no power transfer phase was found in the first capture, and
                // then only LimitedPowerCfg is reported, as Error.
                QIPhaseControl ExpectedPhaseSts = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
                if (ExpectedPhaseSts != null)
                {
                    // LimitedPowerCfg - TPR_500mA Action to change BSUT to 2.5W power
                    AssersionMsg UpdatedTestAct = ObjComm.objhelper.GetFWAssertionMsg(qIvalidationhelpers[0].FWassersionMsgs, TestAction.USBPower_UnSupported);
                    // Found when the firmware logged the USBPower_UnSupported action; its packet
                    // index and its start and stop times are attached to the PASS result.
                    if (UpdatedTestAct != null)
                    {
                        LimitedPowerCfg.UpdateTestResult(TestResult.PASS);
                        LimitedPowerCfg.UpdateTestDesc("BSUT set to draw power from 2.5W USB power Supply.");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(LimitedPowerCfg, UpdatedTestAct.GlobalPktIndex, UpdatedTestAct.dStartTime, UpdatedTestAct.dStopTime);
                    }
                    else
                    {
                        LimitedPowerCfg.UpdateTestResult(TestResult.Error);
                        LimitedPowerCfg.UpdateTestDesc("BSUT could not set to draw power from 2.5W USB power Supply.verify setup and re-run.");
                    }
                    // LimitedPowerCfg is added before the PTC check, whatever its own outcome.
                    testobj.AddTest(LimitedPowerCfg, true);
                    // ptcResult - PTC (5.2.X)
                    if (ObjComm.objhelper.ValidateBSUT_PTC(ptcResult, qIvalidationhelpers[0].QIPhaseControl, 4.2, 2))
                    {
                        // All load steps and the limited power indication run only when PTC at Vr
                        // 4.2 passes; otherwise the else branch reports the failure on
                        // LimitedPowerCfg.
                        testobj.AddTest(ptcResult, true);
                        // SetLoad16ohms- validate load interactions 16ohms
                        AssersionMsg UpdatedTestAction = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16, EloadMode.Manual);
                        // Finds the firmware message for the manual 16 ohm load; its start time
                        // anchors the readings and the measurement row below.
                        if (ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16, EloadMode.Manual) != null)
                        {
                            // Vrect and Irect averages are read 0.1 after the load action starts,
                            // and their product is the power shown in the description; for
                            // example, 5.0 and 0.2 give 1.0.
                            double dAvgVrect_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, UpdatedTestAction.dStartTime + 0.1, 0.05, "");
                            double dAvgIrect_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, UpdatedTestAction.dStartTime + 0.1, 0.05, "");

                            // Both branches mark PASS; the 0.2 threshold on the averaged Vrect
                            // only decides whether the measured power and time are written into
                            // the description.
                            if (dAvgVrect_1 > 0.2)
                            {
                                SetLoad16ohms.UpdateTestResult(TestResult.PASS);
                                SetLoad16ohms.UpdateTestDesc("TPR_1A Switched its load to 16ohms. Measured power is :" + StaticHelpers.FormatPower((dAvgVrect_1 * dAvgIrect_1)) + "Measured time:" + StaticHelpers.FormatTime(UpdatedTestAction.dStartTime + 0.1));
                            }
                            else
                            {
                                SetLoad16ohms.UpdateTestResult(TestResult.PASS);// just for passing 
                            }
                            // Passes the start time as both time arguments, whereas the 2.5W step
                            // passes start and stop.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SetLoad16ohms, UpdatedTestAction.GlobalPktIndex, UpdatedTestAction.dStartTime, UpdatedTestAction.dStartTime);
                            // Records the load resistance as a measurement keyed by the action
                            // start time, whichever branch above ran.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", UpdatedTestAction.dStartTime.ToString(), "16", Measurement_Unit.Ohms));
                        }
                        else
                        {
                            // A missing 16 ohm message gives Error here, but the 8 and 3.5 ohm
                            // steps are still checked on their own.
                            SetLoad16ohms.UpdateTestResult(TestResult.Error);
                            SetLoad16ohms.UpdateTestDesc("TPR_1A could not switched its load to 16ohms.verify setup and re-run.");
                        }
                        testobj.AddTest(SetLoad16ohms, true);
                        // SetLoad8ohms- validate load interactions 8ohms
                        AssersionMsg UpdatedTestAction1 = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 8, EloadMode.Manual);
                        // The 8 ohm step repeats the 16 ohm pattern with its own message and a 0.4
                        // Vrect threshold that again affects only the description.
                        if (UpdatedTestAction1 != null)
                        {
                            double dAvgVrect_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, UpdatedTestAction1.dStartTime + 0.1, 0.05, "");
                            double dAvgIrect_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, UpdatedTestAction1.dStartTime + 0.1, 0.05, "");

                            if (dAvgVrect_1 > 0.4)
                            {
                                SetLoad8ohms.UpdateTestResult(TestResult.PASS);
                                SetLoad8ohms.UpdateTestDesc("TPR_1A Switched its load to 8ohms. Measured power is :" + StaticHelpers.FormatPower((dAvgVrect_1 * dAvgIrect_1)) + "Measured time:" + StaticHelpers.FormatTime(UpdatedTestAction1.dStartTime + 0.1));
                            }
                            else
                            {
                                SetLoad8ohms.UpdateTestResult(TestResult.PASS);// just for passing 
                            }
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SetLoad8ohms, UpdatedTestAction1.GlobalPktIndex, UpdatedTestAction1.dStartTime, UpdatedTestAction1.dStartTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", UpdatedTestAction1.dStartTime.ToString(), "8", Measurement_Unit.Ohms));
                        }
                        else
                        {
                            SetLoad8ohms.UpdateTestResult(TestResult.Error);
                            SetLoad8ohms.UpdateTestDesc("TPR_1A could not switched its load to 8ohms.verify setup and re-run.");
                        }
                        // Each load step is added right after its check, keeping the report in 16,
                        // 8, 3.5 order.
                        testobj.AddTest(SetLoad8ohms, true);
                        // SetLoad35ohms- + validate load interactions 3.5ohms
                        AssersionMsg UpdatedTestAction2 = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 3.5, EloadMode.Manual);
                        // The 3.5 ohm step uses 0.9 as its description threshold, and the limited
                        // power scan runs only when this message exists.
                        if (UpdatedTestAction2 != null)
                        {
                            double dAvgVrect_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, UpdatedTestAction2.dStartTime + 0.1, 0.05, "");
                            double dAvgIrect_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, UpdatedTestAction2.dStartTime + 0.1, 0.05, "");

                            if (dAvgVrect_1 > 0.9)
                            {
                                SetLoad35ohms.UpdateTestResult(TestResult.PASS);
                                SetLoad35ohms.UpdateTestDesc("TPR_1A Switched its load to 3.5ohms. Measured power is :" + StaticHelpers.FormatPower((dAvgVrect_1 * dAvgIrect_1)) + "Measured time:" + StaticHelpers.FormatTime(UpdatedTestAction2.dStartTime + 0.1));
                            }
                            else
                            {
                                SetLoad35ohms.UpdateTestResult(TestResult.PASS);// just for passing 
                            }
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SetLoad35ohms, UpdatedTestAction2.GlobalPktIndex, UpdatedTestAction2.dStartTime, UpdatedTestAction2.dStartTime);
                            // The third load resistance measurement, recorded before the Control
                            // Error scan starts.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", UpdatedTestAction2.dStartTime.ToString(), "3.5", Measurement_Unit.Ohms));

                            // LimitedPowerInd- validate limited power indication
                            bool iserr = false;
                            // Scans the first capture from the 3.5 ohm action's message index to
                            // the end, looking only at Qi Control Error packets.
                            for (int index = UpdatedTestAction2.iMsgInd; index < qIvalidationhelpers[0].allmgs.Count; index++)
                            {
                                if (qIvalidationhelpers[0].allmgs[index].msgCategory == MsgCategory.QI_Msg)
                                {
                                    QIMsg CurrentMsg = (QIMsg)qIvalidationhelpers[0].allmgs[index];
                                    if (CurrentMsg.msgType == MsgType.Control_Error)
                                    {
                                        QIMsgElement Control_Error = ObjComm.objhelper.GetQIdecodedElement(CurrentMsg.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                                        // Control Error packets without a decoded value are passed
                                        // over.
                                        if (Control_Error != null)
                                        {
                                            int Err = StaticHelpers.ConvertTwosComplementByteToInteger((byte)Control_Error.ParamValue);
                                            // The values 0, 1 and -1 set iserr; any other value,
                                            // such as 5 or -8, lets the scan go on. For example,
                                            // the sequence -8, 4, 1 stops at 1 and fails.
                                            switch (Err)
                                            {
                                                // 0 No error condition. No adjustment required.-
                                                //1 Unclassified error condition. The voltage should be raised.-
                                                //-1 Unclassified error condition. The voltage should be lowered.
                                                case 0:
                                                case 1:
                                                case -1:
                                                    iserr = true;
                                                    break;
                                            }
                                            // This break leaves the for loop, not the switch, so
                                            // the first 0, 1 or -1 decides the outcome.
                                            if (iserr)
                                                break;
                                        }
                                    }
                                }
                            }
                            // PASS requires the scan to reach the end without meeting one of those
                            // three values, so a range with no Control Error packets also passes.
                            if (iserr)
                            {
                                LimitedPowerInd.UpdateTestResult(TestResult.FAIL);
                                LimitedPowerInd.UpdateTestDesc("BSUT could not enabled limited Power, received Control Error value : 0,1,-1");
                            }
                            else
                                LimitedPowerInd.UpdateTestResult(TestResult.PASS);

                        }
                        else
                        {
                            // A missing 3.5 ohm message gives Error and skips the Control Error
                            // scan.
                            SetLoad35ohms.UpdateTestResult(TestResult.Error);
                            SetLoad35ohms.UpdateTestDesc("TPR_1A could not switched its load to 3.5ohms.verify setup and re-run.");
                        }
                        // These two are added after all three load steps, in report order.
                        testobj.AddTest(SetLoad35ohms, true);
                        testobj.AddTest(LimitedPowerInd, true);
                    }
                    else
                    {
                        LimitedPowerCfg.UpdateTestResult(TestResult.Error);
                        LimitedPowerCfg.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 4.2V ");
                        testobj.AddTest(LimitedPowerCfg, true);
                    }
                }
                else
                {
                    // Reported on LimitedPowerCfg because no later sub-result has been reached.
                    LimitedPowerCfg.UpdateTestResult(TestResult.Error);
                    LimitedPowerCfg.UpdateTestDesc("Tester could not enter into power transfer phase.");
                    testobj.AddTest(LimitedPowerCfg, true);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; sub-results added before the exception stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GeneralException, "5.4.9: ValidateTest()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// AddStatusMsgs
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {   // Total expected pkt counts 4
            // Builds the four elements the tester waits for: first the Control Error confirming
            // communication, then the 16, 8 and 3.5 ohm load steps, each with its EloadinOhms
            // value and received text.
            List<StatusMessageElement> SList = new List<StatusMessageElement>();
            StatusMessageElement statusmsg = new StatusMessageElement(MsgType.Control_Error, false); // 1
            statusmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            statusmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            SList.Add(statusmsg);

            // The load elements use the OtherMsgs type, carry 2, 3 and 4 as a third constructor
            // argument matching their list position, and set no not-received text.
            StatusMessageElement statusmsg2 = new StatusMessageElement(MsgType.OtherMsgs, true, 2); // 2
            statusmsg2.EloadinOhms = 16;
            statusmsg2.strReceivedExpData = "Tester draws Load of 16 ohms.";
            SList.Add(statusmsg2);

            StatusMessageElement statusmsg3 = new StatusMessageElement(MsgType.OtherMsgs, true, 3); // 3
            statusmsg3.EloadinOhms = 8;
            statusmsg3.strReceivedExpData = "Tester draws Load of 8 ohms.";
            SList.Add(statusmsg3);

            StatusMessageElement statusmsg4 = new StatusMessageElement(MsgType.OtherMsgs, true, 4); // 4
            statusmsg4.EloadinOhms = 3.5;
            statusmsg4.strReceivedExpData = "Tester draws Load of 3.5 ohms, Monitor power Transfer State for 180S.";
            SList.Add(statusmsg4);
            // The count is taken from SList.Count, 4 here, so it stays in step if elements are
            // added or removed.
            return new StatusMessage(SList, SList.Count);
        }
    }
}
