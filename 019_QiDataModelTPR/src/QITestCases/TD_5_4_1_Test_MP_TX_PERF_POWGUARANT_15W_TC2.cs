/*
 * Steps a test receiver on a TPR_MP3 coil through a falling series of load resistances on an
 * extended-profile base station, then grades the captured traffic into sub-results.
 * ExecuteTestcase configures the tester, pings, applies load and waits for the expected messages
 * that AddStatusMsgs_MP3 lists, then appends the capture to qIvalidationhelpers. ValidateTest
 * later passes the first entry of that list to ValidateSubtestEPP4, which uses
 * GetAppropiatePhasepackets to cut out the power-transfer window and checks each load step. The
 * loads 192, 96, 82, 42, 27, 20, 16, 13, 11 and 9.6 ohms appear both in the status list and in the
 * validation, so they must change together. ExecuteTestcase must run before ValidateTest, because
 * the capture list is the only data passed between them.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using Newtonsoft.Json;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Implements iTestCase. The host must assign testCase before either entry point runs, because
    /// ExecuteTestcase and ValidateTest dereference testObj and testCase without a null check. The
    /// public properties read and write the backing fields directly, so testCase and testObj always
    /// name the same object.
    /// </summary>
    public class TD_5_4_1_Test_MP_TX_PERF_POWGUARANT_15W_TC2 : iTestCase
    {
        #region Global vars
        /// <summary>
        /// Gets or sets the value of testCase
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Gets or sets the value of ObjComm
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Gets or sets the value of qIvalidationhelpers
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Tester communication object, obtained in the constructor. Every hardware action, wait
        /// and message capture in this class goes through it, and its objhelper does all packet
        /// matching during validation.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase. ExecuteTestcase uses both names for the same object, and
        /// both lead to the TestResultObject where every verdict is written.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captured message sets, one appended per selected run. Validation reads only
        /// index 0, so a later run's data is not what gets validated while an earlier entry
        /// remains.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        /// <summary>
        /// Gets the communication object from GetTesterCommCfgObject and starts with an empty
        /// capture list. ValidateTest therefore sees Count 0 until a selected run stores data, and
        /// it reports that case as missing capture.
        /// </summary>
        public TD_5_4_1_Test_MP_TX_PERF_POWGUARANT_15W_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Executes Testcase execution routine for the selected compliance tests.
        /// </summary>
        /// <returns>true/false</returns>
        public bool ExecuteTestcase()
        {
            // This initial false is what the method returns. Results are reported only through
            // testObj.TestResultObject.
            bool mRetVal = false;
            // Only Extended-profile devices run. Any other profile gets NOT_EXECUTED with a
            // reason, and no tester service is started.
            if (LordeLix.QIHelper._dutProfile == DutProfile.Extended)
            {
                // Potential power is cast to int before the comparison, so the fraction is
                // dropped. For example, 7.9 becomes 7 and runs, while 6.9 becomes 6 and is
                // reported NOT_EXECUTED.
                if ((int)CommonHelper.potentialPower >= 7)
                {
                    // The prompt appears before Start_Service, so the operator places the coil and
                    // spacer before the tester begins.
                    AppFrameWork.FWAppObj.FWHost.ShowMessage("This Test case requires both TPR#MP3 coil and 1.5mm Spacer, Please keep 1.5mm spacer in between TPR#MP3 coil and BSUT");
                    // Start_Service here and Stop_Service after the selection block bracket the
                    // run. Stop_Service is reached whether or not the test case is selected, so
                    // the service never stays open after this branch. The arguments are passed as
                    // given.
                    m_ObjComm.Start_Service(testObj.TestId, null, false, 223);

                    CoilType mpCoil = CoilType.TPR_MP3;
                    // Only a selected test case drives the tester. An unselected one still starts
                    // and stops the service but stores no capture, and ValidateTest then marks it
                    // Invalid unless it is already NOT_EXECUTED.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Static flag on QIHelper, set before the run. It stays true after this
                        // method returns, because nothing here resets it.
                        QIHelper.isFODWithNoLoadRamp = true;
                        // Fixed order: clear the previous case, select TPR_MP3, set the reference
                        // Q factor and the received-power offset, and only then call
                        // StartTestCase. The configuration calls precede the start, and their
                        // values are passed as given.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_MP3);
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, (short)10);
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(true, (short)115, true);
                        m_ObjComm.StartTestCase(27, 10, CoilType.TPR_MP3, true, false);
                        // A ping is requested with Vref1 while the rest of the run uses TPR_MP3.
                        // The 500 wait separates that request from the load request that follows.
                        m_ObjComm.Pol_UserInteractions(TestAction.START_NEXT_PING, CoilType.Vref1, true);
                        m_ObjComm.WaitFor(500);
                        m_ObjComm.Pol_UserInteractions(TestAction.ApplyLoadOn_BSUT, CoilType.TPR_MP3, true);
                        // Blocks on the expected-message list built by AddStatusMsgs_MP3, bounded
                        // by the five-minute delay from QITimingParameters. The 10 and
                        // iFWmsupdateCount are passed through unchanged.
                        m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs_MP3());

                        // Skip is read from a shared static flag after the wait. A skipped run is
                        // still captured below, and ValidateTest later turns SKIPPED into
                        // NOT_EXECUTED instead of validating it.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                        }
                        // Stores the updated messages together with COMMUNICATIONS_1 and TPR_MP3.
                        // ValidateSubtestEPP4 later receives this entry as QiPktData, so its
                        // phases, QI messages and assertion messages all come from this one call.
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMMUNICATIONS_1, CoilType.TPR_MP3));
                    }

                    m_ObjComm.Stop_Service(testObj.TestId);
                }
                else
                {
                    // finally Update test Description
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testObj.TestResultObject.UpdateTestDesc("Testcase is applicable to BSUT's with Potential Power greater than or equal to 15W");
                }
            }
            else
            {
                // finally Update test Description
                testObj.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            return mRetVal;
        }

        /// <summary>
        /// Verifies the messages logged by fw against Specification
        /// </summary>
        /// <returns>true/false</returns>
        public bool ValidateTest()
        {
            bool mRetVal = false;
            try
            {
                // A non-empty list means ExecuteTestcase captured data. Only element 0 is
                // validated, so entries added by later runs are ignored.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResultObject = testCase.TestResultObject;
                    // A skipped run becomes NOT_EXECUTED by direct assignment rather than through
                    // UpdateTestResult, and sub-test validation is bypassed, so no sub-results are
                    // added.
                    if (testResultObject.TestResult == TestResult.SKIPPED)
                        testResultObject.TestResult = TestResult.NOT_EXECUTED;
                    else
                        ValidateSubtestEPP4(testResultObject, qIvalidationhelpers[0]);
                }
                else
                {
                    // An empty list with NOT_EXECUTED means the profile or power check already
                    // rejected the device, and that verdict is kept. Any other state with no
                    // capture becomes Invalid with a setup hint.
                    if (!(testCase.TestResultObject.TestResult == TestResult.NOT_EXECUTED))
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception)
            {
            }
            return mRetVal;
        }

        /// <summary>
        /// Creates 23 sub-results but adds only those its path reaches. It first requires
        /// communication at Vr 12 and a power-transfer phase. For each load step it finds the
        /// load's assertion message, records the measured power, and checks control-error behaviour
        /// between that step and the one before it. It ends with the control-error sequence and
        /// rectified voltage after 9.6 ohms. The return value stays false.
        /// </summary>
        public bool ValidateSubtestEPP4(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool mRetVal = false;
            // Sub-results 2 to 11 cover the load steps from 192 down to 9.6 ohms. 12 is the final
            // voltage, 13 to 21 are the control-error checks between consecutive steps, 22 is the
            // sequence after 9.6 ohms, and 23 is the step from the calibration load into 192 ohms.
            QITestResult subTestResult1 = new QITestResult("TD 5_4_1_#MP3 : Establish_Communication_with_BSUT_and_Regulate_Vr(12V) ", 1);
            QITestResult subTestResult2 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 192ohms Load ", 2);
            QITestResult subTestResult3 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 96ohms Load", 3);
            QITestResult subTestResult4 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 82ohms Load", 4);
            QITestResult subTestResult5 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 42ohms Load", 5);
            QITestResult subTestResult6 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 27ohms Load", 6);
            QITestResult subTestResult7 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 20ohms Load", 7);
            QITestResult subTestResult8 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 16ohms Load", 8);
            QITestResult subTestResult9 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 13ohms Load", 9);
            QITestResult subTestResult10 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 11ohms Load", 10);
            QITestResult subTestResult11 = new QITestResult("TD 5_4_1_#MP3 : Set TPR to 9.6ohms Load", 11);
            QITestResult subTestResult12 = new QITestResult("TD 5_4_1_#MP3 : Measure rectified voltage Vr", 12);

            QITestResult subTestResult13 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets", 13);
            QITestResult subTestResult14 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets", 14);
            QITestResult subTestResult15 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets", 15);
            QITestResult subTestResult16 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets", 16);
            QITestResult subTestResult17 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets", 17);
            QITestResult subTestResult18 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets", 18);
            QITestResult subTestResult19 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets", 19);
            QITestResult subTestResult20 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets", 20);
            QITestResult subTestResult21 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets", 21);
            QITestResult subTestResult22 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets after applying 9.6 ohms", 22);
            QITestResult subTestResult23 = new QITestResult("TD 5_4_1_#MP3 :Verify control error packets before applying 192 ohms", 23);



            // subTestResult1 is passed to ValidateBSUT_PTC together with the phase list and 12. On
            // success it is added as returned; on failure the final else marks it Invalid, and
            // nothing else is reported.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(subTestResult1, QiPktData.QIPhaseControl, 12, 5, true, false))
            {
                testobj.AddTest(subTestResult1);
                // The returned phase is used only as a null check. The 0 and 70 arguments are
                // passed through as given.
                QIPhaseControl pwrtrnphase = m_ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 70);
                if (pwrtrnphase != null)
                {
                    // Takes messages from the first power-transfer phase that follows the 9.6-ohm
                    // assertion and lasts at least 27 (30 less 10 %). An empty result sends
                    // control to the else near the end, which reports only sub-result 11 as the
                    // power signal ending early.
                    List<iMsg> QiGarenteedpowerpackets = GetAppropiatePhasepackets(QiPktData, 9.6, 30);
                    if (QiGarenteedpowerpackets.Count > 0)
                    {
                        // Despite its name, this list holds every QI-category message in the
                        // window, not only control errors. The casts rely on each QI-category iMsg
                        // being a QIMsg.
                        List<QIMsg> controlerrorpackets = new List<QIMsg>();
                        foreach (iMsg iMSG in QiGarenteedpowerpackets)
                            if (iMSG.msgCategory == MsgCategory.QI)
                                controlerrorpackets.Add((QIMsg)iMSG);


                        // Assertion messages of the window. The load-switch records for every step
                        // below are looked up here, not in the full capture.
                        List<AssersionMsg> fullLoadAssersphackets = QiGarenteedpowerpackets.FindAll(x => x.msgCategory == MsgCategory.ASSERSION).Cast<AssersionMsg>().ToList();

                        // Each step searches for its load with EloadMode.ABOVE and the previous
                        // step's load as the last argument, which is -1 for this first step. The
                        // variable named 960 holds the 192-ohm match.
                        AssersionMsg loadmsg960ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 192, EloadMode.ABOVE, -1);
                        if (loadmsg960ohms != null)
                        {
                            // Current and rectified voltage are averaged from dStartTime + 1 with
                            // window argument 0.5, and the reported power is their product. For
                            // example, 12 V across 192 ohms draws 0.0625 A, which gives 0.75 W.
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg960ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg960ohms.dStartTime + 1, 0.5);
                            subTestResult2.UpdateTestResult(TestResult.APPROVED);
                            subTestResult2.UpdateTestDesc("TPR_MP3 Switched its load to 192ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg960ohms.dStartTime + 1, Units.MILLI));

                            // Attaches the assertion's packet index and start and stop times to
                            // the sub-result, then adds a Load Resistance measurement row whose
                            // time is the start time as text and whose value is the nominal load
                            // string.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult2, loadmsg960ohms.GlobalPktIndex, loadmsg960ohms.dStartTime, loadmsg960ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg960ohms.dStartTime.ToString(), "192", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult2.UpdateTestResult(TestResult.Invalid);
                            subTestResult2.UpdateTestDesc("TPR_MP3 could not switched its load to 192ohms." + "verify setup and re-run.");
                        }
                        // The sub-result is added whether it is Approved or Invalid. Later steps
                        // still search when this one failed, because each lookup depends only on
                        // the assertion list and the fixed load numbers.
                        testobj.AddTest(subTestResult2);

                        // The calibration load defaults to 9.6 ohms. If the first QI message whose
                        // type casts to 65329 exists and its decoded reference power is below 15,
                        // the load becomes coil voltage squared over that power. For example, a
                        // parsed voltage of 12 and a power of 10 give 144 / 10 = 14.4 ohms. At 15
                        // or above, 9.6 stays.
                        double calibLoad = 9.6;
                        QIMsg configPacket = QiPktData.qIMsgs.Find(x => (int)x.msgType == 65329);
                        if (configPacket != null)
                        {
                            double referencePower = m_ObjComm.objhelper.GetQIdecodedElement(configPacket.iMsgElements, MsgDecodedEnum.Reference_Power).DecodedVal;
                            // This is double division, so a decoded reference power of 0 passes
                            // the test and yields positive infinity instead of throwing.
                            if (referencePower < 15)
                                calibLoad = Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.TPR_MP3)), 2) / referencePower;
                        }
                        // Searches the full FWassersionMsgs list, with its count, 192, calibLoad
                        // and 2 as arguments. Sub-result 23 then checks control errors across the
                        // whole qIMsgs list, not the windowed list, from the calibration-load
                        // message to the 192-ohm message.
                        AssersionMsg calibLoadmsg = m_ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 192, calibLoad, 2);
                        if (calibLoadmsg != null)
                        {
                            if (loadmsg960ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult23, QiPktData.qIMsgs, calibLoadmsg, loadmsg960ohms);
                            else
                            {
                                subTestResult23.UpdateTestDesc("Load 192 ohms was not applied");
                                subTestResult23.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult23.UpdateTestDesc("Calibration load was not applied");
                            subTestResult23.UpdateTestResult(TestResult.Invalid);
                        }


                        // Same block as the 192 step: find, average, record, add. Here 192 is the
                        // preceding load passed as the last argument.
                        AssersionMsg loadmsg96ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 96, EloadMode.ABOVE, 192);
                        if (loadmsg96ohms != null)
                        {
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg96ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg96ohms.dStartTime + 1, 0.5);
                            subTestResult3.UpdateTestResult(TestResult.APPROVED);
                            subTestResult3.UpdateTestDesc("TPR_MP3 Switched its load to 96ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg96ohms.dStartTime + 1, Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult3, loadmsg96ohms.GlobalPktIndex, loadmsg96ohms.dStartTime, loadmsg96ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg96ohms.dStartTime.ToString(), "96", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult3.UpdateTestResult(TestResult.Invalid);
                            subTestResult3.UpdateTestDesc("TPR_MP3 could not switched its load to 96ohms." + "verify setup and re-run.");
                        }
                        testobj.AddTest(subTestResult3);

                        // The 192-to-96 control-error check needs both messages. The earlier step
                        // is tested first, so when both are missing the description names 192.
                        if (loadmsg960ohms != null)
                        {
                            if (loadmsg96ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult13, controlerrorpackets, loadmsg960ohms, loadmsg96ohms);
                            else
                            {
                                subTestResult13.UpdateTestDesc("Load 96ohms was not applied");
                                subTestResult13.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult13.UpdateTestDesc("Load 192ohms was not applied");
                            subTestResult13.UpdateTestResult(TestResult.Invalid);
                        }

                        // From here each step repeats the find-and-record block, followed by a
                        // pair check against the step before it: 82 after 96, 42 after 82, 27
                        // after 42, and so on down to 9.6 after 11.
                        AssersionMsg loadmsg82ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 82, EloadMode.ABOVE, 96);
                        if (loadmsg82ohms != null)
                        {
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg82ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg82ohms.dStartTime + 1, 0.5);
                            subTestResult4.UpdateTestResult(TestResult.APPROVED);
                            subTestResult4.UpdateTestDesc("TPR_MP3 Switched its load to 82ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg82ohms.dStartTime + 1, Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult4, loadmsg82ohms.GlobalPktIndex, loadmsg82ohms.dStartTime, loadmsg82ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg82ohms.dStartTime.ToString(), "82", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult4.UpdateTestResult(TestResult.Invalid);
                            subTestResult4.UpdateTestDesc("TPR_MP3 could not switched its load to 82ohms." + "verify setup and re-run.");
                        }
                        testobj.AddTest(subTestResult4);
                        // Pair check 14 spans 96 to 82 and uses the windowed QI list, as do checks
                        // 13 to 21.
                        if (loadmsg96ohms != null)
                        {
                            if (loadmsg82ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult14, controlerrorpackets, loadmsg96ohms, loadmsg82ohms);
                            else
                            {
                                subTestResult14.UpdateTestDesc("Load 82ohms was not applied");
                                subTestResult14.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult14.UpdateTestDesc("Load 96ohms was not applied");
                            subTestResult14.UpdateTestResult(TestResult.Invalid);
                        }


                        AssersionMsg loadmsg42ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 42, EloadMode.ABOVE, 82);
                        if (loadmsg42ohms != null)
                        {
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg42ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg42ohms.dStartTime + 1, 0.5);
                            subTestResult5.UpdateTestResult(TestResult.APPROVED);
                            subTestResult5.UpdateTestDesc("TPR_MP3 Switched its load to 42ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg42ohms.dStartTime + 1, Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult5, loadmsg42ohms.GlobalPktIndex, loadmsg42ohms.dStartTime, loadmsg42ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg42ohms.dStartTime.ToString(), "42", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult5.UpdateTestResult(TestResult.Invalid);
                            subTestResult5.UpdateTestDesc("TPR_MP3 could not switched its load to 42ohms." + "verify setup and re-run.");
                        }
                        testobj.AddTest(subTestResult5);

                        // Pair check 15 spans 82 to 42. A missing earlier message takes precedence
                        // in the description.
                        if (loadmsg82ohms != null)
                        {
                            if (loadmsg42ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult15, controlerrorpackets, loadmsg82ohms, loadmsg42ohms);
                            else
                            {
                                subTestResult15.UpdateTestDesc("Load 42ohms was not applied");
                                subTestResult15.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult15.UpdateTestDesc("Load 82ohms was not applied");
                            subTestResult15.UpdateTestResult(TestResult.Invalid);
                        }


                        AssersionMsg loadmsg27ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 27, EloadMode.ABOVE, 42);
                        if (loadmsg27ohms != null)
                        {
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg27ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg27ohms.dStartTime + 1, 0.5);
                            subTestResult6.UpdateTestResult(TestResult.APPROVED);
                            subTestResult6.UpdateTestDesc("TPR_MP3 Switched its load to 27ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg27ohms.dStartTime + 1, Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult6, loadmsg27ohms.GlobalPktIndex, loadmsg27ohms.dStartTime, loadmsg27ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg27ohms.dStartTime.ToString(), "27", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult6.UpdateTestResult(TestResult.Invalid);
                            subTestResult6.UpdateTestDesc("TPR_MP3 could not switched its load to 27ohms." + "verify setup and re-run.");
                        }
                        testobj.AddTest(subTestResult6);
                        // Pair check 16 spans 42 to 27.
                        if (loadmsg42ohms != null)
                        {
                            if (loadmsg27ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult16, controlerrorpackets, loadmsg42ohms, loadmsg27ohms);
                            else
                            {
                                subTestResult16.UpdateTestDesc("Load 27ohms was not applied");
                                subTestResult16.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult16.UpdateTestDesc("Load 42ohms was not applied");
                            subTestResult16.UpdateTestResult(TestResult.Invalid);
                        }




                        AssersionMsg loadmsg20ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 20, EloadMode.ABOVE, 27);
                        if (loadmsg20ohms != null)
                        {
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg20ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg20ohms.dStartTime + 1, 0.5);
                            subTestResult7.UpdateTestResult(TestResult.APPROVED);
                            subTestResult7.UpdateTestDesc("TPR_MP3 Switched its load to 20ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg20ohms.dStartTime + 1, Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult7, loadmsg20ohms.GlobalPktIndex, loadmsg20ohms.dStartTime, loadmsg20ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg20ohms.dStartTime.ToString(), "20", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult7.UpdateTestResult(TestResult.Invalid);
                            subTestResult7.UpdateTestDesc("TPR_MP3 could not switched its load to 20ohms." + "verify setup and re-run.");
                        }
                        testobj.AddTest(subTestResult7);
                        // Pair check 17 spans 27 to 20.
                        if (loadmsg27ohms != null)
                        {
                            if (loadmsg20ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult17, controlerrorpackets, loadmsg27ohms, loadmsg20ohms);
                            else
                            {
                                subTestResult17.UpdateTestDesc("Load 20ohms was not applied");
                                subTestResult17.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult17.UpdateTestDesc("Load 27ohms was not applied");
                            subTestResult17.UpdateTestResult(TestResult.Invalid);
                        }



                        AssersionMsg loadmsg16ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 16, EloadMode.ABOVE, 20);
                        if (loadmsg16ohms != null)
                        {
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg16ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg16ohms.dStartTime + 1, 0.5);
                            subTestResult8.UpdateTestResult(TestResult.APPROVED);
                            subTestResult8.UpdateTestDesc("TPR_MP3 Switched its load to 16ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg16ohms.dStartTime + 1, Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult8, loadmsg16ohms.GlobalPktIndex, loadmsg16ohms.dStartTime, loadmsg16ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg16ohms.dStartTime.ToString(), "16", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult8.UpdateTestResult(TestResult.Invalid);
                            subTestResult8.UpdateTestDesc("TPR_MP3 could not switched its load to 16ohms." + "verify setup and re-run.");
                        }
                        testobj.AddTest(subTestResult8);

                        // Pair check 18 spans 20 to 16.
                        if (loadmsg20ohms != null)
                        {
                            if (loadmsg16ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult18, controlerrorpackets, loadmsg20ohms, loadmsg16ohms);
                            else
                            {
                                subTestResult18.UpdateTestDesc("Load 16ohms was not applied");
                                subTestResult18.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult18.UpdateTestDesc("Load 20ohms was not applied");
                            subTestResult18.UpdateTestResult(TestResult.Invalid);
                        }



                        AssersionMsg loadmsg13ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 13, EloadMode.ABOVE, 16);
                        if (loadmsg13ohms != null)
                        {
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg13ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg13ohms.dStartTime + 1, 0.5);
                            subTestResult9.UpdateTestResult(TestResult.APPROVED);
                            subTestResult9.UpdateTestDesc("TPR_MP3 Switched its load to 13ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg13ohms.dStartTime + 1, Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult9, loadmsg13ohms.GlobalPktIndex, loadmsg13ohms.dStartTime, loadmsg13ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg13ohms.dStartTime.ToString(), "13", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult9.UpdateTestResult(TestResult.Invalid);
                            subTestResult9.UpdateTestDesc("TPR_MP3 could not switched its load to 13ohms." + "verify setup and re-run.");
                        }
                        testobj.AddTest(subTestResult9);
                        // Pair check 19 spans 16 to 13.
                        if (loadmsg16ohms != null)
                        {
                            if (loadmsg13ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult19, controlerrorpackets, loadmsg16ohms, loadmsg13ohms);
                            else
                            {
                                subTestResult19.UpdateTestDesc("Load 13ohms was not applied");
                                subTestResult19.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult19.UpdateTestDesc("Load 16ohms was not applied");
                            subTestResult19.UpdateTestResult(TestResult.Invalid);
                        }



                        AssersionMsg loadmsg11ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 11, EloadMode.ABOVE, 13);
                        if (loadmsg11ohms != null)
                        {
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg11ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg11ohms.dStartTime + 1, 0.5);
                            subTestResult10.UpdateTestResult(TestResult.APPROVED);
                            subTestResult10.UpdateTestDesc("TPR_MP3 Switched its load to 11ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg11ohms.dStartTime + 1, Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult10, loadmsg11ohms.GlobalPktIndex, loadmsg11ohms.dStartTime, loadmsg11ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg11ohms.dStartTime.ToString(), "11", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult10.UpdateTestResult(TestResult.Invalid);
                            subTestResult10.UpdateTestDesc("TPR_MP3 could not switched its load to 11ohms." + "verify setup and re-run.");
                        }
                        testobj.AddTest(subTestResult10);
                        // Pair check 20 spans 13 to 11.
                        if (loadmsg13ohms != null)
                        {
                            if (loadmsg11ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult20, controlerrorpackets, loadmsg13ohms, loadmsg11ohms);
                            else
                            {
                                subTestResult20.UpdateTestDesc("Load 11ohms was not applied");
                                subTestResult20.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult20.UpdateTestDesc("Load 13ohms was not applied");
                            subTestResult20.UpdateTestResult(TestResult.Invalid);
                        }






                        // The 9.6-ohm step is the final load. Its message also anchors the
                        // sequence search for sub-result 22 and the voltage check for 12 below.
                        AssersionMsg loadmsg9pt6ohms = m_ObjComm.objhelper.GetloadMessage(fullLoadAssersphackets, 9.6, EloadMode.ABOVE, 11);
                        if (loadmsg9pt6ohms != null)
                        {
                            double avgIr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Configure_Load_Current, loadmsg9pt6ohms.dStartTime + 1, 0.5);
                            double avgVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, loadmsg9pt6ohms.dStartTime + 1, 0.5);
                            subTestResult11.UpdateTestResult(TestResult.APPROVED);
                            subTestResult11.UpdateTestDesc("TPR_MP3 Switched its load to 9.6ohms. " + "Measured power is :" + StaticHelpers.FormatPower(avgVr * avgIr, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime(loadmsg9pt6ohms.dStartTime + 1, Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult11, loadmsg9pt6ohms.GlobalPktIndex, loadmsg9pt6ohms.dStartTime, loadmsg9pt6ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", loadmsg9pt6ohms.dStartTime.ToString(), "9.6", Measurement_Unit.ohms, "None"));
                        }
                        else
                        {
                            subTestResult11.UpdateTestResult(TestResult.Invalid);
                            subTestResult11.UpdateTestDesc("TPR_MP3 could not switched its load to 9.6ohms." + "verify setup and re-run.");
                        }
                        testobj.AddTest(subTestResult11);
                        // Pair check 21 spans 11 to 9.6, the last of the step-to-step checks.
                        if (loadmsg11ohms != null)
                        {
                            if (loadmsg9pt6ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(subTestResult21, controlerrorpackets, loadmsg11ohms, loadmsg9pt6ohms);
                            else
                            {
                                subTestResult21.UpdateTestDesc("Load 9.6ohms was not applied");
                                subTestResult21.UpdateTestResult(TestResult.Invalid);
                            }
                        }
                        else
                        {
                            subTestResult21.UpdateTestDesc("Load 11ohms was not applied");
                            subTestResult21.UpdateTestResult(TestResult.Invalid);
                        }

                        // The pair checks are added after load steps 2 to 11, in the order 23,
                        // then 13 through 21. Each was given a verdict above, so none is added
                        // empty.
                        testobj.AddTest(subTestResult23);
                        testobj.AddTest(subTestResult13);
                        testobj.AddTest(subTestResult14);
                        testobj.AddTest(subTestResult15);
                        testobj.AddTest(subTestResult16);
                        testobj.AddTest(subTestResult17);
                        testobj.AddTest(subTestResult18);
                        testobj.AddTest(subTestResult19);
                        testobj.AddTest(subTestResult20);
                        testobj.AddTest(subTestResult21);

                        if (loadmsg9pt6ohms != null)
                        {
                            // Keeps control-error messages that start strictly after the 9.6-ohm
                            // switch and before the stop time of the window's last message, so the
                            // search covers the rest of the capture.
                            List<QIMsg> CELstAfterLoadChange = QiGarenteedpowerpackets.FindAll(x => x.msgCategory == MsgCategory.QI && x.dStartTime > loadmsg9pt6ohms.dStartTime && x.dStartTime < QiGarenteedpowerpackets.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.Control_Error);
                            // Fewer than 10 control errors is a FAIL for 22, and sub-result 12 is
                            // then never added.
                            if (CELstAfterLoadChange.Count >= 10)
                            {
                                // Asks for a run of 10 consecutive control errors with values in
                                // {-1, 0, 1}. A null or shorter result also fails 22.
                                List<QIMsg> CESeqCorrectChangingfinal10pkts = m_ObjComm.objhelper.GetMaxConsitiveCEVal(CELstAfterLoadChange, 10, new List<double>() { -1, 0, 1 });
                                if (CESeqCorrectChangingfinal10pkts != null && CESeqCorrectChangingfinal10pkts.Count >= 10)
                                {
                                    subTestResult22.UpdateTestDesc("Tester sent Sequence of Control Error packets with 0, -1, +1 sent after applying 9.6ohm");
                                    subTestResult22.UpdateTestResult(TestResult.APPROVED);

                                    double vrectvolt = 0;
                                    if (loadmsg9pt6ohms != null)
                                    {
                                        // First() cannot throw here, because the run holds at
                                        // least 10 packets. The voltage is sampled at that
                                        // packet's stop time + 0.05 with window argument 0.01.
                                        var CELstAfterLoadChangemsg = CESeqCorrectChangingfinal10pkts.First();
                                        if (CELstAfterLoadChangemsg != null)
                                        {
                                            vrectvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, CELstAfterLoadChangemsg.dStopTime + 0.05, 0.01);
                                            // The limits are 12 V ± 5 %: 12 × 0.95 = 11.4 and 12 ×
                                            // 1.05 = 12.6, both inclusive. An out-of-range voltage
                                            // gives Invalid, not FAIL.
                                            if (vrectvolt < 11.4 || vrectvolt > 12.6)
                                                subTestResult12.UpdateTestResult(TestResult.Invalid);
                                            else
                                                subTestResult12.UpdateTestResult(TestResult.APPROVED);

                                            subTestResult12.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(vrectvolt, Units.MILLI, 3) + " ,at " + StaticHelpers.FormatTime(CELstAfterLoadChangemsg.dStopTime + 0.05, Units.MILLI) + " Limits[11.4v ~ 12.6v]");

                                            // The same instant serves as start and stop of the
                                            // mapped timing and as the time of the
                                            // rectified-voltage measurement row.
                                            double VtmeChecked = CELstAfterLoadChangemsg.dStopTime + 0.05;
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult12, CELstAfterLoadChangemsg.GlobalPktIndex, VtmeChecked, VtmeChecked);
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", VtmeChecked.ToString(), vrectvolt.ToString(), Measurement_Unit.Volt, "None"));
                                        }
                                        else
                                        {
                                            subTestResult12.UpdateTestDesc("BSUT could not regulate voltage at Final load");
                                            subTestResult12.UpdateTestResult(TestResult.Invalid);
                                        }
                                        // Sub-result 12 appears in the report only on this path,
                                        // after 22 has been approved.
                                        testobj.AddTest(subTestResult12);
                                    }
                                }
                                else
                                {
                                    subTestResult22.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 9.6ohm");
                                    subTestResult22.UpdateTestResult(TestResult.FAIL);

                                }
                            }
                            else
                            {
                                subTestResult22.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 9.6ohm");
                                subTestResult22.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            subTestResult22.UpdateTestDesc("Tester failed to apply 9.6ohm");
                            subTestResult22.UpdateTestResult(TestResult.FAIL);
                        }
                        // Sub-result 22 is added last on every path that reaches the window check,
                        // whether approved or failed.
                        testobj.AddTest(subTestResult22);
                    }
                    else
                    {
                        // An empty window means no qualifying power-transfer phase followed the
                        // 9.6-ohm assertion. Only sub-results 1 and 11 are reported.
                        subTestResult11.UpdateTestResult(TestResult.Invalid);
                        subTestResult11.UpdateTestDesc("BSUT removed power signal before applying final 9.6 ohms load");
                        testobj.AddTest(subTestResult11);
                    }
                }
                else
                {
                    // The power-transfer phase was missing, so only sub-result 1 is reported, as
                    // Invalid.
                    subTestResult1.UpdateTestResult(TestResult.Invalid);
                    subTestResult1.UpdateTestDesc("BSUT could not enter into Power transfer phase, Verify the setup and re-run");
                    testobj.AddTest(subTestResult1);
                }
            }
            else
            {
                // Communication at Vr 12 failed, so sub-result 1 is the only entry added.
                subTestResult1.UpdateTestResult(TestResult.Invalid);
                subTestResult1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 12V ");
                testobj.AddTest(subTestResult1);
            }
            return mRetVal;
        }

        /// <summary>
        /// Returns every captured message from the first qualifying power-transfer phase onward. It
        /// finds the Endload assertion with ABOVE and 11, then walks QIPhaseControl in order and
        /// takes the first power-transfer phase that holds a QI message after that assertion and
        /// lasts at least dmonitortime less 10 %. All messages in allmgs from that phase's first
        /// index are returned. If any step fails, the list is empty.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> retmsgs = new List<iMsg>();
            // Zero doubles as the not-found value, so a phase whose first GlobalPktIndex is 0 also
            // yields an empty result.
            int nstartindex = 0;
            AssersionMsg assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.ABOVE, 11);
            if (assStartmsg != null)
            {
                for (int iqicount = 0; iqicount < QiPktData.QIPhaseControl.Count; iqicount++)
                {
                    if (QiPktData.QIPhaseControl[iqicount].PhaseType == Phase_Type.Power_transfer_Phase)
                    {
                        // Compares by GlobalPktIndex, so a phase qualifies only when it contains a
                        // message later than the assertion.
                        QIMsg strtmsg = QiPktData.QIPhaseControl[iqicount].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (strtmsg != null)
                        {
                            // The duration is the last message's stop minus the first message's
                            // start. First and Last cannot throw, because Find above returned a
                            // message from this same list.
                            double nsp = QiPktData.QIPhaseControl[iqicount].qIMsgs.Last().dStopTime - QiPktData.QIPhaseControl[iqicount].qIMsgs.First().dStartTime;
                            // The tolerance is 10 % of the monitor time. With 30 the threshold is
                            // 27, so a phase of 28.5 qualifies and one of 26.9 does not.
                            double nchktimediff = dmonitortime * 0.1;
                            if (nsp >= dmonitortime - nchktimediff)
                            {
                                // The first qualifying phase wins, and break stops the search.
                                // Later phases are not considered even if they are longer.
                                nstartindex = QiPktData.QIPhaseControl[iqicount].qIMsgs.First().GlobalPktIndex;
                                break;
                            }
                        }
                    }
                }
                if (nstartindex > 0)
                {
                    // Filters by GlobalPktIndex, not by position, and includes every message at or
                    // after the start index, including messages after the phase ends.
                    for (int iloop = 0; iloop < QiPktData.allmgs.Count; iloop++)
                    {
                        if (QiPktData.allmgs[iloop].GlobalPktIndex >= nstartindex)
                            retmsgs.Add(QiPktData.allmgs[iloop]);
                    }
                }
            }

            return retmsgs;
        }

        /// <summary>
        /// contains only the expected conditions
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs_MP3()
        {
            // Expected-message list for waitforvalidMsgs: one control-error entry with order 1,
            // then ten End_Power_Transfer entries, orders 2 to 11, carrying the loads from 192
            // down to 9.6 ohms. The loads and their order match the lookups in
            // ValidateSubtestEPP4, so a change on one side needs the same change on the other.
            List<StatusMessageElement> MissingAssersionMessges = new List<StatusMessageElement>();
            //Power signal message
            StatusMessageElement statusobj0 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.limitVRECT);
            // Only this entry sets a not-received text. Its second constructor argument is false,
            // where every load entry passes true.
            statusobj0.strReceivedExpData = "Tester established Communication with BSUT.";
            statusobj0.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            MissingAssersionMessges.Add(statusobj0);

            //manual load switch messages
            StatusMessageElement statusobj1 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 2, MsgDecodedEnum.limitVRECT);
            // EloadinOhms carries the expected load for this step. The entries that follow differ
            // only in order number, load and received text.
            statusobj1.EloadinOhms = 192;
            statusobj1.strReceivedExpData = "Tester draws Load of 192 ohms.";
            MissingAssersionMessges.Add(statusobj1);
            StatusMessageElement statusobj2 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 3, MsgDecodedEnum.limitVRECT);
            statusobj2.EloadinOhms = 96;
            statusobj2.strReceivedExpData = "Tester draws Load of 96 ohms.";
            MissingAssersionMessges.Add(statusobj2);
            StatusMessageElement statusobj3 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 4, MsgDecodedEnum.limitVRECT);
            statusobj3.EloadinOhms = 82;
            statusobj3.strReceivedExpData = "Tester draws Load of 82 ohms.";
            MissingAssersionMessges.Add(statusobj3);
            StatusMessageElement statusobj4 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 5, MsgDecodedEnum.limitVRECT);
            statusobj4.EloadinOhms = 42;
            statusobj4.strReceivedExpData = "Tester draws Load of 42 ohms.";
            MissingAssersionMessges.Add(statusobj4);
            StatusMessageElement statusobj5 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 6, MsgDecodedEnum.limitVRECT);
            statusobj5.EloadinOhms = 27;
            statusobj5.strReceivedExpData = "Tester draws Load of 27 ohms.";
            MissingAssersionMessges.Add(statusobj5);
            StatusMessageElement statusobj6 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 7, MsgDecodedEnum.limitVRECT);
            statusobj6.EloadinOhms = 20;
            statusobj6.strReceivedExpData = "Tester draws Load of 20 ohms.";
            MissingAssersionMessges.Add(statusobj6);
            StatusMessageElement statusobj7 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 8, MsgDecodedEnum.limitVRECT);
            statusobj7.EloadinOhms = 16;
            statusobj7.strReceivedExpData = "Tester draws Load of 16 ohms.";
            MissingAssersionMessges.Add(statusobj7);
            StatusMessageElement statusobj8 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 9, MsgDecodedEnum.limitVRECT);
            statusobj8.EloadinOhms = 13;
            statusobj8.strReceivedExpData = "Tester draws Load of 13 ohms.";
            MissingAssersionMessges.Add(statusobj8);
            StatusMessageElement statusobj9 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 10, MsgDecodedEnum.limitVRECT);
            statusobj9.EloadinOhms = 11;
            statusobj9.strReceivedExpData = "Tester draws Load of 11 ohms.";
            MissingAssersionMessges.Add(statusobj9);
            StatusMessageElement statusobj10 = new StatusMessageElement(MsgType.End_Power_Transfer, true, 11, MsgDecodedEnum.limitVRECT);
            // Final step. Its order number 11 equals the count passed to StatusMessage below.
            statusobj10.EloadinOhms = 9.6;
            statusobj10.strReceivedExpData = "Tester draws Load of 9.6 ohms, Monitor power signal for 120S.";
            MissingAssersionMessges.Add(statusobj10);

            // 11 matches the number of entries added above and the last order number. Adding or
            // removing a step means changing both.
            return new StatusMessage(MissingAssersionMessges, 11);
        }
    }
}
