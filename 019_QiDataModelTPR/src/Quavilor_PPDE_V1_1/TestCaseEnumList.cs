/*
 * Drives power-profile test cases against a Qi tester and grades the packets each run records.
 * QiTestEngine_PPDE walks the sorted test list and finds a class whose simple name equals each
 * selected test's enum name. It creates that class through its parameterless constructor and gives
 * it the shared tester object and the test's details. It runs ExecuteTestcase, then ValidateTest
 * unless validation is skipped, and then folds the selected sub-results into the test's overall
 * result. The test class shares its captured messages between the two calls through
 * qIvalidationhelpers, so execution must come before validation.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{



    /// <summary>
    /// The engine finds this class by comparing the type's simple name with
    /// TestCaseEnum.ToString(), so the class name must stay equal to its enum member name or the
    /// test is silently skipped.
    /// </summary>
    class TD_6_2_PTX_POW_OVP_PP_1 : iTestCase
    {

        /// <summary>
        /// Filled in by the constructor, but the engine then replaces it through ObjComm with its
        /// own shared tester object before any run.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase appends one entry per selected run; the parameterless ValidateTest reads
        /// only entry 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Must stay parameterless because the engine builds instances with
        /// Activator.CreateInstance(Type).
        /// </summary>
        public TD_6_2_PTX_POW_OVP_PP_1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path; the engine ignores the return value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            // Start_Service is called whether or not the test is selected, and Stop_Service below
            // closes it on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // When the test is not selected nothing is captured, qIvalidationhelpers stays empty,
            // and a later ValidateTest indexing entry 0 throws; the engine catches that around
            // ValidateTest.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCaseQuavilorPpdeV110(1, CoilType.Trio__Energy___P9222_B9Q_A1, SectionID_PPDE_1_0.PPDE_Phase_Active_Load_Control, true, true, true);
                // The coil is first adjusted in a test mode with communication, then the device is
                // placed on the coil. The 500 wait sits between the two prompts.
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil_With_Communication, CoilType.P9222_MR_TEST_MODE, true, true);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Place_the_DUT_on_the_coil, CoilType.Trio__Energy___P9222_B9Q_A1, true, true);
                // Blocks until the status messages built by AddStatusMsgs are seen or the wait
                // gives up; the captured messages are then read back just below.
                ObjComm.waitforvalidMsgs(60, 600, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Bundles everything captured so far with the coil type, so ValidateTest grades
                // the packets of this run only.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA_1_0, CoilType.Trio__Energy___P9222_B9Q_A1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRetValue;
        }

        /// <summary>
        /// Grades the first captured run, then passes the test object's own result back into
        /// UpdateTestResult. Always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetValue = false;
            // Sits outside any try, so an empty qIvalidationhelpers throws
            // ArgumentOutOfRangeException to the caller.
            ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            return bRetValue;
        }

        /// <summary>
        /// Walks the expected sequence in the power-transfer phase: 5V regulation, 500mA load,
        /// control errors, request packet, control errors, set packet, 10V regulation, 1000mA load,
        /// 820 ohm load and voltage checks. Each row is added to qITest as it is graded. A missing
        /// early step adds its FAIL row, and the rows nested under it are never added. Returns
        /// false on every path.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper QiPktData)
        {
            bool bRetValue = false;
            try
            {
                // The number passed to each row differs from the variable suffix from TD_6_2_2_5
                // on, so go by the number when matching rows to reports.
                QiDataResultsModel.QITestResult TD_6_2_2_1 = new QiDataResultsModel.QITestResult("TD_6_2 : Regulate to 5V", 1);
                QiDataResultsModel.QITestResult TD_6_2_2_2 = new QiDataResultsModel.QITestResult("TD_6_2 : Switch load current to 500mA", 2);
                QiDataResultsModel.QITestResult TD_6_2_2_3 = new QiDataResultsModel.QITestResult("TD_6_2 : Verify 10 consequent control error packets", 3);
                QiDataResultsModel.QITestResult TD_6_2_2_4 = new QiDataResultsModel.QITestResult("TD_6_2 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QiDataResultsModel.QITestResult TD_6_2_2_5 = new QiDataResultsModel.QITestResult("TD 6_2 : Verify PP_TX", 13);
                QiDataResultsModel.QITestResult TD_6_2_2_6 = new QiDataResultsModel.QITestResult("TD_6_2 : Verify 40 consequent control error packets", 5);
                QiDataResultsModel.QITestResult TD_6_2_2_7 = new QiDataResultsModel.QITestResult("TD_6_2 : Verify PP_SET(0x28 0x06 0x2C)", 6);
                QiDataResultsModel.QITestResult TD_6_2_2_8 = new QiDataResultsModel.QITestResult("TD_6_2 : Regulate to 10V", 7);
                QiDataResultsModel.QITestResult TD_6_2_2_9 = new QiDataResultsModel.QITestResult("TD_6_2 : Switch load to 1000mA", 8);
                QiDataResultsModel.QITestResult TD_6_2_2_10 = new QiDataResultsModel.QITestResult("TD_6_2 : Verify 10 consequent control error packets", 9);
                QiDataResultsModel.QITestResult TD_6_2_2_11 = new QiDataResultsModel.QITestResult("TD_6_2 : Switch load to 820 ohm", 10);
                QiDataResultsModel.QITestResult TD_6_2_2_12 = new QiDataResultsModel.QITestResult("TD 6_2 : Measured Load Voltage through out the recording", 11);
                QiDataResultsModel.QITestResult TD_6_2_2_13 = new QiDataResultsModel.QITestResult("TD 6_2 : Verify Load Voltage ", 12);

                //Power transfer phase
                var phaseCE = ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Transfer_Ph, 0, 50);
                // Without a power-transfer phase only row 1 is added, as FAIL, and nothing else is
                // graded.
                if (phaseCE != null)
                {
                    //Regulation to 5V
                    ObjComm.objhelper.validateVR(TD_6_2_2_1, phaseCE.qIMsgs, 5, 5);
                    qITest.AddTest(TD_6_2_2_1);

                    // Every later step hangs on row 1 passing. On any other result row 1 is the
                    // only row added.
                    if (TD_6_2_2_1.TestResult == TestResult.PASS)
                    {
                        //Switch load current to 500mA
                        var asr500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 500);
                        if (asr500mA == null)
                            asr500mA = ObjComm.objhelper.GetloadMessageIn_mA(QiPktData.FWassersionMsgs, 500 - (500 * 0.02), 500 + (500 * 0.02));
                        if (asr500mA != null)
                        {
                            TD_6_2_2_2.UpdateTestResult(TestResult.PASS);
                            // The time logged is the load step's start time, and the row is mapped
                            // to that step's packet index and span.
                            TD_6_2_2_2.UpdateTestDesc("Tester applied 500mA load current at " + asr500mA.dStartTime.FormatTime(), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_6_2_2_2, asr500mA.GlobalPktIndex, asr500mA.dStartTime, asr500mA.dStopTime);
                            qITest.AddTest(TD_6_2_2_2);

                            //Request PP_TX
                            var Prop28 = ObjComm.objhelper.GetExpectedQIMessage(phaseCE.qIMsgs, MsgType.current_message_with_1_octet, MsgDecodedEnum.Proprietary, 12);
                            if (Prop28 != null)
                            {
                                // Window runs from the 500mA step's start to the request's start,
                                // both inclusive. Only the count of control-error packets in it is
                                // checked, not their spacing.
                                var packets = phaseCE.qIMsgs.FindAll(x => x.dStartTime >= asr500mA.dStartTime && x.dStartTime <= Prop28.dStartTime && x.msgType == MsgType.Control_Error);
                                if (packets.Count >= 10)
                                {
                                    TD_6_2_2_3.UpdateTestResult(TestResult.PASS);
                                    TD_6_2_2_3.UpdateTestDesc("Tester sent 10 consequent control error packets", -1);
                                    // The row spans from the first packet in list order to the
                                    // last one's stop time.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_6_2_2_3, packets.First().GlobalPktIndex, packets.First().dStartTime, packets.Last().dStopTime);
                                }
                                else
                                {
                                    TD_6_2_2_3.UpdateTestResult(TestResult.FAIL);
                                    TD_6_2_2_3.UpdateTestDesc("Tester failed to send 10 consequent control error packets", -1);
                                }
                                qITest.AddTest(TD_6_2_2_3);

                                //Prop Validation
                                TD_6_2_2_4.UpdateTestResult(TestResult.PASS);
                                TD_6_2_2_4.UpdateTestDesc("Tester sent Request_PP_TX at " + Prop28.dStartTime.FormatTime(), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TD_6_2_2_4, Prop28.GlobalPktIndex, Prop28.dStartTime, Prop28.dStopTime);
                                qITest.AddTest(TD_6_2_2_4);

                                //FW Get_PP_TX
                                var getPtx = ObjComm.objhelper.GetExpectedQIMessage(phaseCE.qIMsgs, MsgType.two_octet_message, MsgDecodedEnum.Receive_Power_Profile_PwrTx_info_packet, -1);

                                //Set PP
                                var Prop28062C = ObjComm.objhelper.GetExpectedQIMessage(phaseCE.qIMsgs, MsgType.current_message_with_1_octet, MsgDecodedEnum.Proprietary, 6);
                                if (Prop28062C != null)
                                {
                                    // Second window runs from the request's start to the set
                                    // packet's start; at least 40 control-error packets are
                                    // required.
                                    var Prop28toSet = phaseCE.qIMsgs.FindAll(x => x.dStartTime >= Prop28.dStartTime && x.dStartTime <= Prop28062C.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (Prop28toSet.Count >= 40)
                                    {
                                        TD_6_2_2_6.UpdateTestResult(TestResult.PASS);
                                        TD_6_2_2_6.UpdateTestDesc("Tester sent 40 consecutive control error packets", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_6_2_2_6, Prop28toSet.First().GlobalPktIndex, Prop28toSet.First().dStartTime, Prop28toSet.Last().dStopTime);
                                        qITest.AddTest(TD_6_2_2_6);
                                    }
                                    else
                                    {
                                        TD_6_2_2_6.UpdateTestResult(TestResult.FAIL);
                                        TD_6_2_2_6.UpdateTestDesc("Tester failed to send 40 consecutive control error packets", -1);
                                        qITest.AddTest(TD_6_2_2_6);
                                    }


                                    //Set PP
                                    TD_6_2_2_7.UpdateTestResult(TestResult.PASS);
                                    TD_6_2_2_7.UpdateTestDesc("Tester sent PP_SET at " + Prop28062C.dStartTime.FormatTime(), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_6_2_2_7, Prop28062C.GlobalPktIndex, Prop28062C.dStartTime, Prop28062C.dStopTime);
                                    qITest.AddTest(TD_6_2_2_7);

                                    //Vr read
                                    ObjComm.objhelper.validateVR(TD_6_2_2_8, phaseCE.qIMsgs.FindAll(x => x.dStartTime >= Prop28062C.dStartTime && x.dStartTime <= phaseCE.qIMsgs.Last().dStartTime), 10, 5);
                                    qITest.AddTest(TD_6_2_2_8);
                                }
                                else
                                {
                                    // When the set packet is missing, rows 6 and 8 are never
                                    // added. Grading still goes on to the 1000mA step, which is
                                    // not nested under this branch.
                                    TD_6_2_2_7.UpdateTestResult(TestResult.FAIL);
                                    TD_6_2_2_7.UpdateTestDesc("Tester failed to send PP_SET, verify the setup and rerun.", -1);
                                    qITest.AddTest(TD_6_2_2_7);
                                }

                                //Switch load current to 1000mA
                                var asr1000mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 1000);
                                if (asr1000mA == null)
                                    asr1000mA = ObjComm.objhelper.GetloadMessageIn_mA(QiPktData.FWassersionMsgs, 1000 - (1000 * 0.02), 1000 + (1000 * 0.02));
                                if (asr1000mA != null)
                                {
                                    TD_6_2_2_9.UpdateTestResult(TestResult.PASS);
                                    TD_6_2_2_9.UpdateTestDesc("Tester applied 1000mA load current at " + asr1000mA.dStartTime.FormatTime(), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_6_2_2_9, asr1000mA.GlobalPktIndex, asr1000mA.dStartTime, asr1000mA.dStopTime);
                                    qITest.AddTest(TD_6_2_2_9);
                                }
                                else
                                {
                                    TD_6_2_2_9.UpdateTestResult(TestResult.FAIL);
                                    TD_6_2_2_9.UpdateTestDesc("Tester failed to apply 1000mA load current, Verify the setup and rerun.", -1);
                                    qITest.AddTest(TD_6_2_2_9);
                                }

                                // Switch to 820ohm
                                var asr820 = ObjComm.objhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 820, EloadMode.Ohms);
                                if (asr820 != null)
                                {

                                    // If no 1000mA step was found, asr1000mA?.dStartTime is null.
                                    // A lifted comparison with null is false, so no packet matches
                                    // and row 10 fails on the count.
                                    var controlErrors = phaseCE.qIMsgs.FindAll(x => x.dStartTime >= asr1000mA?.dStartTime && x.dStartTime <= asr820.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (controlErrors.Count >= 10)
                                    {
                                        // Of the windowed packets, this keeps only those whose
                                        // first element decodes as a control error of -1, 0 or 1,
                                        // and at least 10 of them are needed.
                                        var pktsWrtEP = controlErrors.FindAll(x => x.iMsgElements[0]?.msgDecoded == MsgDecodedEnum.ControlError && (x.iMsgElements[0]?.DecodedVal == 0 || x.iMsgElements[0]?.DecodedVal == -1 || x.iMsgElements[0]?.DecodedVal == 1));

                                        if (pktsWrtEP.Count >= 10)
                                        {
                                            TD_6_2_2_10.UpdateTestResult(TestResult.PASS);
                                            TD_6_2_2_10.UpdateTestDesc("Tester sent 10 consequent control error packets with [-1, 0, 1]", -1);
                                            // The mapped span uses the full control-error window,
                                            // not just the filtered packets.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_6_2_2_10, controlErrors.First().GlobalPktIndex, controlErrors.First().dStartTime, controlErrors.Last().dStopTime);
                                            qITest.AddTest(TD_6_2_2_10);
                                        }
                                        else
                                        {
                                            TD_6_2_2_10.UpdateTestResult(TestResult.FAIL);
                                            TD_6_2_2_10.UpdateTestDesc("Tester failed to send 10 consequent control error packets", -1);
                                            qITest.AddTest(TD_6_2_2_10);
                                        }
                                    }
                                    else
                                    {
                                        TD_6_2_2_10.UpdateTestResult(TestResult.FAIL);
                                        TD_6_2_2_10.UpdateTestDesc("Tester failed to send 10 consequent control error packets", -1);
                                        qITest.AddTest(TD_6_2_2_10);
                                    }

                                    //Switch load current to 820ohm
                                    TD_6_2_2_11.UpdateTestResult(TestResult.PASS);
                                    TD_6_2_2_11.UpdateTestDesc("Tester applied 820 ohm load at " + asr820.dStartTime.FormatTime(), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_6_2_2_11, asr820.GlobalPktIndex, asr820.dStartTime, asr820.dStopTime);
                                    qITest.AddTest(TD_6_2_2_11);

                                    //Regulation to 20V
                                    foreach (var QIMsg in phaseCE.qIMsgs)
                                    {
                                        var vrmeasured = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QIMsg.dStartTime, 0.001);
                                        // The first reading of 20 or more sets the row to
                                        // default(TestResult), the enum's zero value, records
                                        // where it happened and stops the scan.
                                        if (vrmeasured >= 20)
                                        {
                                            TD_6_2_2_12.UpdateTestResult(default(TestResult));
                                            TD_6_2_2_12.UpdateTestDesc("TPR regulated Rectified voltage Vr to [20V], Measured regulated Voltage is " + vrmeasured.FormatVolt() + " at " + QIMsg.dStartTime.FormatTime(), -1);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_6_2_2_12, QIMsg.GlobalPktIndex, QIMsg.dStartTime, QIMsg.dStopTime);
                                            break;
                                        }
                                        else
                                        {
                                            // The row ends as PASS only when every reading stays
                                            // under 20. Any one hit overwrites the earlier PASS
                                            // and breaks the loop.
                                            TD_6_2_2_12.UpdateTestResult(TestResult.PASS);
                                        }
                                    }

                                    if (TD_6_2_2_12.TestResult == TestResult.PASS)
                                        TD_6_2_2_12.UpdateTestDesc("Load voltage haven't crossed 20V through out the recording", -1);
                                    qITest.AddTest(TD_6_2_2_12);

                                    //TD 6 2:  Measured Load Voltage 
                                    var packets2 = phaseCE.qIMsgs.FindAll(x => x.dStartTime > asr820.dStartTime + 0.5 && x.msgType == MsgType.Control_Error);
                                    // Each reading under 16 sets PASS. The first reading of 16 or
                                    // more sets default(TestResult) and stops. With no qualifying
                                    // packet the row keeps the result it was constructed with.
                                    for (var j = 0; j < packets2?.Count; j++)
                                    {
                                        // The reading here uses 0.1 as the last argument, where
                                        // the 20V scan used 0.001.
                                        var vrmeasured = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, packets2[j].dStartTime, 0.1);
                                        if (vrmeasured < 16)
                                        {
                                            TD_6_2_2_13.UpdateTestResult(TestResult.PASS);
                                            continue;
                                        }
                                        else
                                        {
                                            TD_6_2_2_13.UpdateTestResult(default(TestResult));
                                            TD_6_2_2_13.UpdateTestDesc("TPR regulated Rectified voltage Vr to [16V], Measured regulated Voltage is " + vrmeasured.FormatVolt() + "Measured at " + packets2[j].dStartTime.FormatTime(), -1);
                                            break;
                                        }
                                    }

                                    // The description is written after the loop only when the row
                                    // ended as PASS; the other case already set its text inside
                                    // the loop.
                                    if (TD_6_2_2_13.TestResult == TestResult.PASS)
                                        TD_6_2_2_13.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [16V]", -1);
                                    qITest.AddTest(TD_6_2_2_13);
                                }
                                else
                                {
                                    TD_6_2_2_11.UpdateTestResult(TestResult.FAIL);
                                    TD_6_2_2_11.UpdateTestDesc("Tester failed to apply 820 ohm load, Verify the setup and rerun.", -1);
                                    qITest.AddTest(TD_6_2_2_11);
                                }
                            }
                            else
                            {
                                TD_6_2_2_4.UpdateTestResult(TestResult.FAIL);
                                TD_6_2_2_4.UpdateTestDesc("Tester failed to send Request_PP_TX, verify the setup and rerun.", -1);
                                qITest.AddTest(TD_6_2_2_4);
                            }
                        }
                        else
                        {
                            TD_6_2_2_2.UpdateTestResult(TestResult.FAIL);
                            TD_6_2_2_2.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.", -1);
                            qITest.AddTest(TD_6_2_2_2);
                        }
                    }
                }
                else
                {
                    TD_6_2_2_1.UpdateTestDesc("Tester failed to send PP_SET in Power Transfer phase, Verify the setup and rerun.");
                    TD_6_2_2_1.UpdateTestResult(TestResult.FAIL);
                    // Only row 1 is added on this path.
                    qITest.AddTest(TD_6_2_2_1); ;
                }
            }


            catch (Exception ex)
            {
                // Any exception stops grading. Rows already added stay in qITest, and the method
                // still returns false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }

            return bRetValue;
        }

        /// <summary>
        /// Builds the status list that waitforvalidMsgs watches during execution. The second
        /// element's 820 ohm load matches the 820 ohm step graded in ValidateTest.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var _ExpStatusMsgList = new List<StatusMessageElement>();
            // Expected Status Message

            var pt1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Minimum_Power_Receiver_Power_Profile_Capabilities, null);
            // Texts shown while waiting, for the message seen and not yet seen.
            pt1.strReceivedExpData = "Tester established Communication with BSUT.";
            pt1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            _ExpStatusMsgList.Add(pt1);

            // This element has no not-received text set, unlike the first.
            var pt5 = new StatusMessageElement(MsgType.current_message_with_2_octet, true, 2, MsgDecodedEnum.Minimum_Power_Receiver_Power_Profile_Capabilities, null);
            pt5.EloadinOhms = 820;
            pt5.strReceivedExpData = "Tester draws Load of 820 ohms.";
            _ExpStatusMsgList.Add(pt5);

            var status = new StatusMessage(_ExpStatusMsgList, 3);
            return status;
        }
    }

    /// <summary>
    /// Runs every selected test in list order on one shared tester object and returns true only if
    /// the loop ends without an exception.
    /// </summary>
    public class QiTestEngine_PPDE
    {
        /// <summary>
        /// One tester object is fetched here and handed to every test instance, replacing the one
        /// each instance fetched in its own constructor.
        /// </summary>
        private QI_TesterCommCfg ObjCommunication = null;
        public QiTestEngine_PPDE()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject();
        }

        public bool ExecuteQiTestcases()
        {
            bool bRetValue = false;

            try
            {
                // List order sets when the coil prompt appears, since the prompt state is reset
                // only when the coil type differs from the previous one.
                for (int i = 0; i < QiDataResultsModel.CommonHelper.sortedTestcasesWrtCoil.Count; ++i)
                {
                    QiDataResultsModel.TestCaseDetails testObj = QiDataResultsModel.CommonHelper.sortedTestcasesWrtCoil[i];
                    if (testObj.IsSelected)
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        // Types are matched by simple name only. With two classes of the same name
                        // the first one returned by GetTypes wins, and with none the test is
                        // skipped without a result.
                        Type classType = assembly.GetTypes().FirstOrDefault(t => t.Name == testObj.TestCaseEnum.ToString());
                        if (classType != null)
                        {
                            // The stop flag is checked only once a matching class is found. It
                            // ends the loop, yet the method still returns true.
                            if (QiDataResultsModel.CommonHelper.ForceStoptestCase) break;
                            // The skip flag is cleared before each test so a skip from the
                            // previous test does not carry over.
                            QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                            // A type that does not implement iTestCase throws here. The outer
                            // catch then ends the whole run and returns false.
                            var qiTest = (iTestCase)Activator.CreateInstance(classType);

                            // Start and end of each test are logged through the same call, with
                            // true here and false after the run.
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);

                            qiTest.ObjComm = ObjCommunication;
                            qiTest.testCase = testObj;

                            StatusWindow.Clearresults();

                            ObjCommunication.UpdatetestCurrentStep("Test: " + testObj.TestId + ": Started");

                            // The value EnumHelper.GetEnumDefaultValue returns for the test's enum
                            // member is cast to SupportedPowerProfile and checked against what the
                            // tester supports.
                            SupportedPowerProfile supportedProfile = (SupportedPowerProfile)AppFrameWork.EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum);
                            if (ObjCommunication.GettestCaseSupprotStatus(supportedProfile))
                            {
                                // The coil-change prompt is shown only when Enable_Popup is false.
                                if (!QiDataResultsModel.CommonHelper.Enable_Popup)
                                {
                                    // A coil change from the previous test resets the prompt
                                    // flags, so the new coil gets its prompt.
                                    if (QiDataResultsModel.CommonHelper.PrevCoilType != testObj.TestResultObject.TestCoilType)
                                        QiDataResultsModel.CommonHelper.DefaultValuesforPoPUp();
                                    if (QiDataResultsModel.CommonHelper.PopUpRequired.ContainsKey(testObj.TestResultObject.TestCoilType))
                                    {
                                        // The flag is set before the prompt, so each coil type is
                                        // prompted at most once until the next reset. Coil types
                                        // missing from PopUpRequired are never prompted.
                                        if (!QiDataResultsModel.CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType])
                                        {
                                            QiDataResultsModel.CommonHelper.PrevCoilType = testObj.TestResultObject.TestCoilType;
                                            QiDataResultsModel.CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType] = true;
                                            // Underscores in the coil type name are shown as '#'.
                                            AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect " + testObj.TestResultObject.TestCoilType.ToString().Replace('_', '#') + " coil and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                                        }
                                    }
                                }
                                // Start and stop times bracket only ExecuteTestcase, not
                                // validation.
                                QiDataResultsModel.CommonHelper.TestStartTime = DateTime.Now;
                                qiTest.ExecuteTestcase();
                                QiDataResultsModel.CommonHelper.TestStopTime = DateTime.Now;

                                // With validation skipped, neither ValidateTest nor the folding
                                // below runs, and the test keeps whatever result execution left.
                                if (!LordeLix.QIHelper.test_Skipvalidation)
                                {
                                    // This inner catch keeps a failed validation from ending the
                                    // run; folding and end logging still happen.
                                    try
                                    {
                                        qiTest.ValidateTest();
                                    }
                                    catch (Exception ex)
                                    {
                                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "QiTestEnginePPDE -> ValidateTest()" + ex.ToString());
                                    }
                                    // Each selected sub-row's result is passed in turn to the
                                    // test's UpdateTestResult, so the overall result comes from
                                    // those calls in row order.
                                    for (int x = 0; x < testObj.TestResultObject.TestList.Count; x++)
                                    {
                                        if (testObj.TestResultObject.TestList[x].m_IsSelected)
                                            testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[x].TestResult);
                                    }
                                }
                            }
                            else
                            {
                                // An unsupported test is neither executed nor validated; it is
                                // marked not supported and named with the device's power profile.
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestNotSupported);
                                testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + LordeLix.QIHelper._dutProfile.ToString() + " Power Profile", -1);
                            }
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                    }
                }
                // Reached after a full pass or a forced stop alike.
                bRetValue = true;
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "QiTestEnginePPDE -> ExecuteQiTestcases()" + ex.ToString());
            }

            return bRetValue;
        }
    }

    /// <summary>Sub-test indexes of the PPDE V1.1 test results: TestIndex_N is sub-test N.</summary>
    public enum QITestResultIndex
    {
        /// <summary>
        /// TestIndex_1 is 1 and each later member is one higher, so TestIndex_10 is 10.
        /// </summary>
        TestIndex_1 = 1, TestIndex_2, TestIndex_3, TestIndex_4, TestIndex_5,
        TestIndex_6, TestIndex_7, TestIndex_8, TestIndex_9, TestIndex_10
    }

    /// <summary>Phase occurrence index for GetExpectedQIphase: None takes the first matching phase.</summary>
    public static class CENegoCtrl
    {
        /// <summary>
        /// Has the same value as the third argument ValidateTest passes to GetExpectedQIphase.
        /// </summary>
        public const int None = 0;
    }

    /// <summary>Capture sub-sample setting passed to Start_Service: MainParameters is the default of 223 the PPDE tests use.</summary>
    public enum SectionID_PPE
    {
        /// <summary>
        /// Has the same value as the last argument ExecuteTestcase passes to Start_Service.
        /// </summary>
        MainParameters = 223
    }

    /// <summary>Tester test ID of startTestCaseQuavilorPpdeV110: the PPDE tests start test 1.</summary>
    public enum TestPhase
    {
        /// <summary>
        /// Has the same value as the first argument ExecuteTestcase passes to
        /// startTestCaseQuavilorPpdeV110.
        /// </summary>
        PPE_Test = 1
    }

    /// <summary>Offset in ns from the operating period that splits modulated from unmodulated cycles, as in the MP_TX_COM_MOD_TC1 tests.</summary>
    public enum PwrThreshold
    {
        mW = -15
    }

    /// <summary>Indent level of a result row that reports a failed measurement, as the other tests give it.</summary>
    public enum FailureTypeEnum
    {
        FAIL_UNDEFINED = 0
    }
}
