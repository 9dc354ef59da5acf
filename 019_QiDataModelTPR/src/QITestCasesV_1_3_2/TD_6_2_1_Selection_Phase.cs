/*
 * Runs one Qi selection-phase test case against the BSUT when it is configured for a 2.5W supply.
 * ExecuteTestcase starts the tester service and drives the tester through ping, load-removal and
 * user-action steps. It then waits for the expected messages described by AddStatusMsgs and stores
 * the capture in qIvalidationhelpers. ValidateTest reads only the first captured entry and appends
 * numbered sub-results to a QITestResult: supply setup, communication and regulation to 4.2V, the
 * 16, 8 and 3.5 ohm load steps, the End Power Transfer packet and a count of End Power Transfer
 * packets. ExecuteTestcase must run before ValidateTest; with nothing captured, validation records
 * a single failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case object implementing iTestCase; the runner sets testCase and reads its
    /// TestResultObject after the two-phase run.
    /// </summary>
    class TD_6_2_1_Selection_Phase : iTestCase
    {
        /// <summary>
        /// Shared tester communication object, taken from QI_TesterCommCfg.GetTesterCommCfgObject
        /// in the constructor; every tester call and capture lookup below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One entry is appended per selected ExecuteTestcase run, and ValidateTest reads only
        /// index 0, so a second run in the same instance adds an entry that validation ignores.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_6_2_1_Selection_Phase()
        {
            // The list is created here so ExecuteTestcase can Add to it and ValidateTest can check
            // Count without a null test.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Without 2.5W support in the configuration, no service is started and the case is
            // marked FAIL_Fatal with setup instructions, which leaves qIvalidationhelpers empty.
            if (QIHelper.qIConfiguration.support25W)
            {
                // Start_Service here and Stop_Service at the end bracket the run; Stop_Service is
                // reached even when the case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false,223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The calls run in this order: start the section 6 test case, then ping, then
                    // load removal, then the user action, before waiting for messages.
                    ObjComm.StartTestCase_V_1_3(1, CoilType.QI_WPC, SectionID.Section6, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.Ping, CoilType.QI_WPC, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.LoadRemoval, CoilType.QI_WPC, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.UserAction, CoilType.QI_WPC, true, true);

                    // Blocks until the messages listed by AddStatusMsgs are seen, using the 600
                    // and 860 arguments and the current firmware message update count as the
                    // starting point.
                    ObjComm.waitforvalidMsgs(600, 860, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the updated messages into a helper that holds firmware assertion
                    // messages, phase-control data and decoded Qi messages for ValidateTest.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotApplicable));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_Fatal);
                testCase.TestResultObject.UpdateTestDesc("Connect 2.5W Power supply to the BSUT and Enable the checkbox in BSUT SDF.");
            }
            return retVal;
        }

        /// <summary>
        /// Validates into the test case's own result object, then re-applies its current TestResult
        /// so the overall result is updated after sub-results were added.
        /// </summary>
        public bool ValidateTest()
        {

            bool retVal = false;
            ValidateTest(testCase.TestResultObject);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            return retVal;
        }

        /// <summary>
        /// Sub-results are appended in a fixed order. A failed regulation check or a missing End
        /// Power Transfer packet returns false straight away, so later checks are not added. An
        /// exception is logged and leaves the sub-results added before it.
        /// </summary>
        public bool ValidateTest(QITestResult qITest)
        {
            // -- Validate after message transfer is complete
            bool retVal = false;

            try
            {
                // An empty list means ExecuteTestcase captured nothing, because the case was not
                // selected or 2.5W support was off.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult qITest1 = new QITestResult("TD_6_2_1 :Configure BSUT to draw 2.5W Power ", 1);
                    AppFrameWork.QIMsg pauseQImsg = null;
                    // The load-removal firmware assertion is taken as evidence that the BSUT was
                    // switched to the 2.5W supply; its packet index and timing are mapped onto
                    // sub-result 1.
                    AssersionMsg contrltest1A = ObjComm.objhelper.GetFWAssertionMsg(qIvalidationhelpers[0].FWassersionMsgs, TestAction.LoadRemoval);
                    if (contrltest1A != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, contrltest1A.GlobalPktIndex, contrltest1A.dStartTime, contrltest1A.dStopTime);
                        qITest1.UpdateTestResult(TestResult.INF_ValidationComplete);
                        qITest1.UpdateTestDesc("BSUT set to draw power from 2.5W USB power Supply.");
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.FAIL_ValidationFailure);
                        qITest1.UpdateTestDesc("BSUT could not set to draw power from 2.5W USB power Supply.verify setup and re-run.");
                    }
                    qITest.AddTest(qITest1, true);

                    qITest1 = new QITestResult("TD_6_2_1 : Establish Communication with BSUT and Regulate Vr(4.2V)", 2);
                    // Checks phase-control data against a 4.2 V target with argument 2. The
                    // sub-result is added either way, but on failure no load checks are run.
                    if (m_ObjComm.objhelper.ValidateBSUT_PTC(qITest1, qIvalidationhelpers[0].QIPhaseControl, 4.2, 2, false))
                    {
                        qITest.AddTest(qITest1, true);
                    }
                    else
                    {
                        qITest.AddTest(qITest1, true);
                        return false;
                    }

                    // -----------------------------------------------------------------------
                    qITest1 = new QITestResult("TD_6_2_1 : Set TPR to 16ohms Load", 3);
                    //check test measurement timing and result.
                    AssersionMsg contrltest1 = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16, EloadMode.CR_Mode, -1);

                    // The block uses contrltest1, fetched just above with the same arguments; its
                    // iMsgInd is the index from which the control error message with value 0 is
                    // searched.
                    if (ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16, EloadMode.CR_Mode, -1) != null)
                    {
                        pauseQImsg = m_ObjComm.objhelper.GetControlErrormsgwithvalue0(qIvalidationhelpers[0].allmgs, contrltest1.iMsgInd);

                        if (pauseQImsg != null)
                        {
                            // Voltage and current are averaged from real-time data starting 5
                            // after the pause message's stop time, with argument 1. Power is their
                            // product; for example 5.0 and 0.3 print as "1.5w" with format #0.##.
                            double v_r = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, pauseQImsg.dStopTime + 5, 1);
                            double i_out = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, pauseQImsg.dStopTime + 5, 1);

                            // Result start and stop are both pinned to the same sample point used
                            // for the averages.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, pauseQImsg.GlobalPktIndex, pauseQImsg.dStopTime + 5, pauseQImsg.dStopTime + 5);
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load_Resistance", contrltest1.dStartTime.ToString(), "16", Measurement_Unit.ohms));

                            // Both branches report INF_ValidationComplete; a rectified voltage
                            // above 0.2 only adds the measured-power description.
                            if (v_r > 0.2)
                            {
                                qITest1.UpdateTestResult(TestResult.INF_ValidationComplete);
                                qITest1.UpdateTestDesc("TPR Switched its load to 16ohms. Measured power is :" + (v_r * i_out).ToString("#0.##") + "w ");
                            }
                            else
                                qITest1.UpdateTestResult(TestResult.INF_ValidationComplete);
                        }
                        else
                        {
                            // A load message with no following control error value of 0 is a plain
                            // FAIL, not a validation failure.
                            qITest1.UpdateTestResult(TestResult.FAIL);
                            qITest1.UpdateTestDesc("Tester not received expected Voltage, Control Error value is neither 0 nor 1.");
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.FAIL_ValidationFailure);
                        qITest1.UpdateTestDesc("TPR could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    qITest.AddTest(qITest1, true);


                    qITest1 = new QITestResult("TD_6_2_1 : Set TPR to 8ohms Load", 4);
                    //check test measurement timing and result.
                    contrltest1 = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 8, EloadMode.CR_Mode, -1);
                    if (contrltest1 != null)
                    {
                        // For the 8 ohm step the timing is pinned to 5 after the load message's
                        // stop time, and the measurement is logged with the message start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, contrltest1.GlobalPktIndex, contrltest1.dStopTime + 5, contrltest1.dStopTime + 5);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load_Resistance", contrltest1.dStartTime.ToString(), "8", Measurement_Unit.ohms));
                        qITest1.UpdateTestResult(TestResult.INF_ValidationComplete);
                        qITest1.UpdateTestDesc("TPR Switched its load to 8ohms.");
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.FAIL_ValidationFailure);
                        qITest1.UpdateTestDesc("TPR could not switched its load to 8ohms.verify setup and re-run.");
                    }
                    qITest.AddTest(qITest1, true);
                    // -----------------------------------------------------------------------
                    qITest1 = new QITestResult("TD_6_2_1 : Set TPR to 3.5ohms Load", 4);
                    //check test measurement timing and result.
                    contrltest1 = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 3.5, EloadMode.CR_Mode, -1);
                    if (contrltest1 != null)
                    {
                        // Same handling as the 8 ohm step, with the 3.5 ohm load message.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, contrltest1.GlobalPktIndex, contrltest1.dStopTime + 5, contrltest1.dStopTime + 5);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load_Resistance", contrltest1.dStartTime.ToString(), "3.5", Measurement_Unit.ohms));
                        qITest1.UpdateTestResult(TestResult.INF_ValidationComplete);
                        qITest1.UpdateTestDesc("TPR Switched its load to 3.5ohms.");
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.FAIL_ValidationFailure);
                        qITest1.UpdateTestDesc("TPR could not switched its load to 3.5ohms.verify setup and re-run.");
                    }
                    qITest.AddTest(qITest1, true);
                    // -----------------------------------------------------------------------

                    qITest1 = new QITestResult("TD_6_2_1 : Verify End Power Transfer Packet", 5);
                    //Check the status of ept packet captured after 7 phases.
                    QIMsg qImsgpwr = ObjComm.objhelper.GetQImessage(qIvalidationhelpers[0].qIMsgs, true, MsgType.End_Power_Transfer, MsgCategory.UNKNOWN);
                    // Uses the End Power Transfer message found by GetQImessage in the decoded Qi
                    // messages; its charge-complete element must carry 0x08, which the failure
                    // text calls No Response.
                    if (qImsgpwr != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, qImsgpwr.GlobalPktIndex, qImsgpwr.dStartTime, qImsgpwr.dStopTime);
                        QIMsgElement enlm = m_ObjComm.objhelper.GetQIdecodedElement(qImsgpwr.iMsgElements, MsgDecodedEnum.Chargecompleteindication);
                        if (enlm != null && enlm.ParamValue == 0x08)
                        {
                            qITest1.UpdateTestResult(TestResult.INF_ValidationComplete);
                            qITest1.UpdateTestDesc("TPR sent End Power transfer packet.");
                        }
                        else
                        {
                            qITest1.UpdateTestResult(TestResult.FAIL_ValidationFailure);
                            qITest1.UpdateTestDesc("TPR Could not set 0x08(No Response) on End Power transfer packet.");
                        }
                    }
                    else
                    {
                        // With no End Power Transfer packet, the sub-result is recorded and
                        // validation stops before the re-entry count check.
                        qITest1.UpdateTestResult(TestResult.FAIL_ValidationFailure);
                        qITest1.UpdateTestDesc("TPR could not send End Power transfer packet.verify setup and re-run.");
                        qITest.AddTest(qITest1, true);
                        return false;
                    }
                    qITest.AddTest(qITest1, true);

                    // -----------------------------------------------------------------------

                    qITest1 = new QITestResult("TD_6_2_1 : Verify Power transmitter refrain entering Power transfer Phase", 5);
                    // Counts every End Power Transfer message. For each one that has a following
                    // message, it records whether that message is of type Zeros, which this check
                    // treats as the BSUT detaching; later packets update the same sub-result after
                    // earlier ones.
                    int countrenegoreq = 0;
                    for (int i = 0; i < qIvalidationhelpers[0].qIMsgs.Count; i++)
                    {
                        if (qIvalidationhelpers[0].qIMsgs[i].msgType == MsgType.End_Power_Transfer)
                        {
                            countrenegoreq++;
                            // check the message following the end power transfer packet for detach
                            if (i + 1 < qIvalidationhelpers[0].qIMsgs.Count)
                                if (qIvalidationhelpers[0].qIMsgs[i + 1].msgType != MsgType.Zeros)
                                {
                                    qITest1.UpdateTestResult(TestResult.FAIL);
                                    qITest1.UpdateTestDesc("BSUT failed to detach after sending EPT/nr");
                                }
                                else
                                {
                                    qITest1.UpdateTestResult(TestResult.INF_ValidationComplete);
                                    qITest1.UpdateTestDesc("BSUT detached after sending EPT/nr at " + StaticHelpers.FormatTime(qIvalidationhelpers[0].qIMsgs[i + 1].dStartTime, Units.SECONDS));

                                }
                        }
                    }
                    // More than three End Power Transfer packets is a FAIL; for example 4 fails
                    // and 3 passes. This update is applied to the sub-result after the detach
                    // updates above.
                    if (countrenegoreq > 3)
                    {
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest1.UpdateTestDesc("BSUT entered into Power transfer Phase for " + countrenegoreq.ToString("##") + " times");
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.INF_ValidationComplete);
                        qITest1.UpdateTestDesc("BSUT entered into Power transfer Phase for " + countrenegoreq.ToString("##") + " times");
                    }
                    qITest.AddTest(qITest1, true);
                    // -----------------------------------------------------------------------
                }
                else
                {
                    // Writes to testCase.TestResultObject directly, not to the qITest argument, so
                    // an empty capture is reported on the test case itself.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_ValidationFailure);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are only written to the status window; the method then returns retVal
                // like the normal path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StatusWindow, "TD_6_2_1_Selection_phase -> ValidateTest() " + Ex );
            }
            return retVal;
        }

        /// <summary>
        /// Builds the list of messages that ExecuteTestcase waits for: Identification, three
        /// FOD_Status entries for the 16, 8 and 3.5 ohm loads, and End Power Transfer. Each element
        /// has a message type, a flag, a number (2, 3, 4, 4, 7 in order) and the decoded value
        /// NONE. Entries flagged true carry a load in ohms, and entries flagged false carry a
        /// not-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement sm1 = new QiDataModelTPR.StatusMessageElement(MsgType.Identification,false, 2, MsgDecodedEnum.NONE);
            sm1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sm1.strNotreceivedExpData = "Tester yet to establishes Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(sm1);
            QiDataModelTPR.StatusMessageElement sm2 = new QiDataModelTPR.StatusMessageElement(MsgType.FOD_Status, true, 3, MsgDecodedEnum.NONE);
            sm2.EloadinOhms = 16;
            sm2.strReceivedExpData = "Tester draws Load of 16 ohms.";
            statusMessageElements.Add(sm2);
            QiDataModelTPR.StatusMessageElement sm3 = new QiDataModelTPR.StatusMessageElement(MsgType.FOD_Status, true, 4, MsgDecodedEnum.NONE);
            sm3.EloadinOhms = 8;
            sm3.strReceivedExpData = "Tester draws Load of 8 ohms.";
            statusMessageElements.Add(sm3);
            QiDataModelTPR.StatusMessageElement sm4 = new QiDataModelTPR.StatusMessageElement(MsgType.FOD_Status, true, 4, MsgDecodedEnum.NONE);
            sm4.EloadinOhms = 3.5;
            sm4.strReceivedExpData = "Tester draws Load of 3.5 ohms.";
            statusMessageElements.Add(sm4);
            QiDataModelTPR.StatusMessageElement sm5 = new QiDataModelTPR.StatusMessageElement(MsgType.End_Power_Transfer, false, 7, MsgDecodedEnum.NONE);
            sm5.strReceivedExpData = "Tester Sent End of power message, Do not remove TPR#1A from BSUT atleast 10mins.";
            sm5.strNotreceivedExpData = "Tester yet to send End of power message!";
            statusMessageElements.Add(sm5);

            // The 7 passed here matches the number on the last element, the End Power Transfer
            // entry.
            return new StatusMessage(statusMessageElements, 7);
        }
    }
}
