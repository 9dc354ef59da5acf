/*
 * Runs one guaranteed-power test case against a BSUT and then grades the packet capture it
 * produced. ExecuteTestcase checks the DUT profile and potential power, drives the tester through
 * coil placement and a load sequence, and stores the captured messages as a QIvalidationhelper in
 * a list that ValidateTest reads later. ValidateTest hands the first stored capture to
 * ValidateSubtestEPP1, which narrows it to one Extended phase with GetAppropiatePhasepackets. It
 * then adds subtests for each load step, for the control errors between consecutive loads, and for
 * the final control-error run and rectified voltage. AddStatusMsgs_MP1A supplies the status list
 * for the capture wait, naming the same load order of 84, 42, 24, 11, 6.8, 5.1 and 4.2 ohms that
 * the validation expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase. The caller must set testCase before calling ExecuteTestcase and then
    /// ValidateTest, because both dereference testObj without a null check.
    /// </summary>
    class TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1: iTestCase
    {
        /// <summary>
        /// Tester communication object taken from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor. The ObjComm property and this field name the same instance, and the methods
        /// below use both.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field of testCase. It supplies the test id passed to Start_Service and
        /// Stop_Service and the result object that every subtest is added to.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry per captured run and ValidateTest reads it. Only index 0
        /// is graded, so a second run on the same instance adds a capture that is not validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// The setter replaces the communication instance that every method in this class then
        /// uses, including the m_ObjComm references inside ValidateSubtestEPP1.
        /// </summary>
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

        /// <summary>
        /// ValidateTest reads Count on this list, so setting it to null makes that call throw.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Creates a fresh empty list so that ValidateTest can read Count even when ExecuteTestcase
        /// never captured anything.
        /// </summary>
        public TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Only BSUTs with the ExtendedProfile_15W profile and a potential power of at least 8W are
        /// driven. Any other case is marked NA with a reason and no service is started, and
        /// ValidateTest later leaves that NA untouched.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            // The profile comes from the static QIHelper._dutProfile as it stands when this method
            // runs.
            if (QIHelper._dutProfile == DutProfile.ExtendedProfile_15W)
            {
                if (CommonHelper.potentialPower >= PotentialPower._GreaterthanandEqualto8W)
                {
                    // Start_Service here and Stop_Service at the end of this branch bracket the
                    // capture. Stop_Service runs whether or not the test case is selected.
                    ObjComm.Start_Service(testObj.TestId, null, false, 223);

                    // When the result object is not selected, nothing is captured and the
                    // validation list stays empty. ValidateTest then marks the case _Wr unless it
                    // is already NA.
                    if (testCase.TestResultObject.m_IsSelected == true)
                    {
                        // Uses the MP1A coil type, the same one used by the operating-point check
                        // and the stored helper below.
                        ObjComm.StartTestCase_V_1_3(14, CoilType.valid_mp1A, SectionID._6_3_1, true, true, null, false, -1, true, 0, false, false, -1);

                        // The coil is applied and the operating point checked before the wait, so
                        // message capture starts after positioning.
                        ObjComm.Pol_UserInteractions(TestAction.ApplyCoil, CoilType.valid_tx1b, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Varify_Operating_Point, CoilType.valid_mp1A, true, true, false);
                        // Waits for the captured messages with the _5_MinutesDelay timing
                        // parameter and the eight-entry status list from AddStatusMsgs_MP1A. The
                        // updated messages are read back on the next line.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP1A());
                        // Stores the captured messages with a default subtest enum and the MP1A
                        // coil type. ValidateSubtestEPP1 reads them through this helper.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.valid_mp1A));
                    }
                    ObjComm.Stop_Service(testObj.TestId);
                }
                else
                {
                    // The two NA branches differ only in the description text they write.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Testcase is applicable to BSUT's with Potential Power greater than or equal to 8W", -1);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }

           
            return breturn;
        }

        /// <summary>
        /// Grades the first stored capture if there is one. Otherwise it decides between keeping NA
        /// and asking for a rerun.
        /// </summary>
        public bool ValidateTest()
        {
            bool breturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubtestEPP1 adds its subtests to this result object. The object's
                // current TestResult is then passed back to UpdateTestResult on the next line.
                ValidateSubtestEPP1(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                // An NA set by ExecuteTestcase is kept. Any other result with no capture becomes
                // _Wr and asks for a rerun.
                testCase.TestResultObject.UpdateTestResult(TestResult._Wr);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return breturn;
        }

        /// <summary>
        /// Checks the capture in this order: regulation at 5.8 V, then each load step from 84 down
        /// to 4.2 ohms with a control-error check between each consecutive pair, then a run of ten
        /// control-error packets after 4.2 ohms and the rectified voltage at its end. A failed step
        /// sets only its own result, so later steps still run. A missing load, however, makes both
        /// control-error checks that involve it _Wr. The constructor numbers run from 1 to 17,
        /// while the AddTest calls below go in a different order: load steps first, then
        /// control-error checks, then the final run and voltage.
        /// </summary>
        public bool ValidateSubtestEPP1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool btest = false;

            // Step one result, and the only subtest reported when regulation cannot be confirmed.
            QITestResult testresult_EstablishVR5_8 = new QiDataResultsModel.QITestResult("TD 6_2_14 : Establish_Communication_with_BSUT_and_Regulate_Vr(5.8V) ", 1);
            QITestResult testresult_Set84 = new QiDataResultsModel.QITestResult("TD 6_2_14 : Set TPR to 84ohms Load ", 2);
            QITestResult testresult_Set42 = new QiDataResultsModel.QITestResult("TD 6_2_14 : Set TPR to 42ohms Load", 3);
            QITestResult testresult_Set24 = new QiDataResultsModel.QITestResult("TD 6_2_14 : Set TPR to 24ohms Load", 4);
            QITestResult testresult_Set11 = new QiDataResultsModel.QITestResult("TD 6_2_14 : Set TPR to 11ohms Load", 5);
            QITestResult testresult_Set6_8 = new QiDataResultsModel.QITestResult("TD 6_2_14 : Set TPR to 6.8ohms Load", 6);
            QITestResult testresult_Set5_1 = new QiDataResultsModel.QITestResult("TD 6_2_14 : Set TPR to 5.1ohms Load", 7);
            QITestResult testresult_Set4_2 = new QiDataResultsModel.QITestResult("TD 6_2_14 : Set TPR to 4.2ohms Load", 8);
            QITestResult testresult_MeasureVr = new QiDataResultsModel.QITestResult("TD 6_2_14 : Measured rectified voltage Vr", 9);

            // Six results share this description. Only their numbers and the load pair passed to
            // ValidateCEbetweenLoad tell them apart.
            QITestResult testresult_STEP5_C5_9 = new QiDataResultsModel.QITestResult("TD 6_2_14 :Verify control error packets", 10);
            QITestResult testresult_STEP7_C7_9 = new QiDataResultsModel.QITestResult("TD 6_2_14 :Verify control error packets", 11);
            QITestResult testresult_STEP8_C8_9 = new QiDataResultsModel.QITestResult("TD 6_2_14 :Verify control error packets", 12);
            QITestResult testresult_STEP10_C10_9 = new QiDataResultsModel.QITestResult("TD 6_2_14 :Verify control error packets", 13);
            QITestResult testresult_STEP11_C11_9 = new QiDataResultsModel.QITestResult("TD 6_2_14 :Verify control error packets", 14);
            QITestResult testresult_STEP12_C12_9 = new QiDataResultsModel.QITestResult("TD 6_2_14 :Verify control error packets", 15);
            QITestResult teststep13final = new QiDataResultsModel.QITestResult("TD 6_2_14 :Verify control error packets after applying 4.2 ohms", 16);
            QITestResult testresult_Before84 = new QiDataResultsModel.QITestResult("TD 6_2_14 :Verify control error packets before applying 84 ohms", 17);


            /// STEP1: Verify Vout(5.8V) regulateted
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(testresult_EstablishVR5_8, QiPktData.QIPhaseControl, 5.8, 5, true))
            {
                // The rest runs only when regulation is confirmed. Otherwise the final else
                // reports step one as _Wr and adds nothing else.
                testobj.AddTest(testresult_EstablishVR5_8, true);

                // Limits the rest of the check to the Extended phase that follows the 4.2 ohm load
                // assertion, passing 30 as the monitor time. An empty result sends control to the
                // else near the end, where only the 4.2 ohm step is reported, as _Wr.
                List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 4.2, 30);

                if (qigarenteedpowermsgs.Count > 0)
                {
                    // The Q-category messages of that window, cast to QIMsg, are the packets
                    // checked for control errors between consecutive loads.
                    List<QIMsg> qIMsgs_PTCEDC = new List<QIMsg>();
                    foreach (iMsg msg in qigarenteedpowermsgs)
                    {
                        if (msg.msgCategory == MsgCategory.Q)
                            qIMsgs_PTCEDC.Add((QIMsg)msg);
                    }

                    // The assertion messages of the same window are where each load switch is
                    // looked up below.
                    List<AssersionMsg> assersionMsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.Assersion).Cast<AssersionMsg>().ToList();

                    #region Set84 Load
                    /// STEP2 set varyable loadof 84 ohms
                    AssersionMsg asr84ohms = m_ObjComm.objhelper.GetloadMessage(assersionMsgs, 84, EloadMode.Steptocheck, -1);

                    // The last argument to GetloadMessage is -1 for 84 ohms. Every later step
                    // passes the previous resistance (84, 42, 24, 11, 6.8, 5.1), so each switch is
                    // searched relative to the one before it.
                    if (asr84ohms != null)
                    {
                        double dBTVR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, asr84ohms.dStartTime + 1.00, 0.50);
                        double dBTIR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, asr84ohms.dStartTime + 1.00, 0.50);
                        // A found switch passes. It gets a timestamp, is mapped to its packet
                        // index and start and stop times, and is logged as a Load Resistance
                        // measurement keyed by its start time text.
                        testresult_Set84.UpdateTestResult(TestResult.PASS);
                        testresult_Set84.UpdateTestDesc("TPR_MP1A Switched its load to 84ohms at: " + StaticHelpers.FormatTime(asr84ohms.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult_Set84, asr84ohms.GlobalPktIndex, asr84ohms.dStartTime, asr84ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr84ohms.dStartTime.ToString(), "84", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        // A missing switch is _Wr rather than FAIL, and the description asks for a
                        // rerun.
                        testresult_Set84.UpdateTestResult(TestResult._Wr);
                        testresult_Set84.UpdateTestDesc("TPR_MP1A could not switched its load to 84ohms.verify setup and re-run.", -1);
                    }
                    // Added whether the step passed or not, so each load step appears once in the
                    // path that reaches here.
                    testobj.AddTest(testresult_Set84, true);
                    #endregion

                    #region Validate Rectified Voltage

                    // Nominal value passed to GetPrevAssertionMessage. 4.205 stays unless a PCC
                    // message is found and half of its decoded operating frequency is below 8.
                    double dNomVout = 4.205;
                    /// Find Phase Controlled message form Controlller
                    QIMsg phncntlmsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.PCC);

                    // Only the first PCC message of the full capture is used, not one from the
                    // windowed messages.
                    if (phncntlmsg != null)
                    {
                        // Getting Operating Frequency
                        double dOperatingFreq = m_ObjComm.objhelper.GetQIdecodedElement(phncntlmsg.iMsgElements, MsgDecodedEnum.OperatingFrequency).DecodedVal;
                        // Example: a decoded frequency of 10 gives 10 / 2 = 5, which is below 8,
                        // so the value becomes the square of the MP1A coil voltage divided by 5. A
                        // frequency of 20 gives 10 and keeps 4.205.
                        if ((dOperatingFreq / 2) < 8)
                        {
                            // double.Parse throws FormatException if the coil voltage text is not
                            // numeric.
                            dNomVout = (Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.valid_mp1A)), 2) / (dOperatingFreq / 2));
                        }
                    }
                    // Searches the full firmware assertion list, not the windowed one, for the
                    // assertion tied to the 84 ohm load and dNomVout, passing the list count as
                    // the position argument. That assertion is the starting point of the Before84
                    // check.
                    AssersionMsg asr84ohm5_8 = m_ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 84, dNomVout, 2);

                    if (asr84ohm5_8 != null)
                    {
                        if (asr84ohms != null)
                        {
                            // Unlike the later control-error checks, this one compares against the
                            // whole capture's qIMsgs rather than qIMsgs_PTCEDC.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(testresult_Before84, QiPktData.qIMsgs, asr84ohm5_8, asr84ohms);
                        }
                        else
                        {
                            testresult_Before84.UpdateTestDesc("Load 84 ohms was not applied", -1);
                            testresult_Before84.UpdateTestResult(TestResult._Wr);
                        }
                    }
                    else
                    {
                        // A null here is reported as a missing calibration load, whether or not 84
                        // ohms was found.
                        testresult_Before84.UpdateTestDesc("Calibration load was not applied", -1);
                        testresult_Before84.UpdateTestResult(TestResult._Wr);
                    }
                    #endregion

                    #region Set42 Load
                    /// STEP3 set varyable loadof 42 ohms
                    AssersionMsg asr42ohms = m_ObjComm.objhelper.GetloadMessage(assersionMsgs, 42, EloadMode.Steptocheck, 84);
                    if ( asr42ohms != null)
                    {
                        // Same pattern as the 84 ohm step, with the search anchored on 84 ohms as
                        // the previous load.
                        double dBTVR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, asr42ohms.dStartTime + 1.00, 0.50);
                        double dBTIR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, asr42ohms.dStartTime + 1.00, 0.50);
                        testresult_Set42.UpdateTestResult(TestResult.PASS);
                        testresult_Set42.UpdateTestDesc("TPR_MP1A Switched its load to 42ohms at:" + StaticHelpers.FormatTime(asr42ohms.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult_Set42, asr42ohms.GlobalPktIndex, asr42ohms.dStartTime, asr42ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr42ohms.dStartTime.ToString(), "42", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        testresult_Set42.UpdateTestResult(TestResult._Wr);
                        testresult_Set42.UpdateTestDesc("TPR_MP1A could not switched its load to 42ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(testresult_Set42, true);

                    /// Validate basically on Control Errors
                    if (asr84ohms != null)
                    {
                        if (asr42ohms != null)
                        {
                            // Compares the control-error packets between the 84 and 42 ohm
                            // switches. The outer test is on the earlier load, so when both loads
                            // are missing the description names the earlier one.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(testresult_STEP5_C5_9, qIMsgs_PTCEDC, asr84ohms, asr42ohms);
                        }
                        else
                        {
                            testresult_STEP5_C5_9.UpdateTestDesc("Load 42ohms was not applied", -1);
                            testresult_STEP5_C5_9.UpdateTestResult(TestResult._Wr);
                        }
                    }
                    else
                    {
                        // This wording is used whenever 84 ohms is missing, even if 42 ohms is
                        // missing too.
                        testresult_STEP5_C5_9.UpdateTestDesc("Load 84ohms was not applied", -1);
                        testresult_STEP5_C5_9.UpdateTestResult(TestResult._Wr);
                    }
                    #endregion

                    #region Set24 Load
                    /// STEP4 set varyable loadof 24 ohms
                    AssersionMsg asr24ohms = m_ObjComm.objhelper.GetloadMessage(assersionMsgs, 24, EloadMode.Steptocheck, 42);
                    if ( asr24ohms != null)
                    {
                        double dBTVR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, asr24ohms.dStartTime + 1.00, 0.50);
                        double dBTIR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, asr24ohms.dStartTime + 1.00, 0.50);
                        testresult_Set24.UpdateTestResult(TestResult.PASS);
                        testresult_Set24.UpdateTestDesc("TPR_MP1A Switched its load to 24ohms at:" + StaticHelpers.FormatTime(asr24ohms.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult_Set24, asr24ohms.GlobalPktIndex, asr24ohms.dStartTime, asr24ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr24ohms.dStartTime.ToString(), "24", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        testresult_Set24.UpdateTestResult(TestResult._Wr);
                        testresult_Set24.UpdateTestDesc("TPR_MP1A could not switched its load to 24ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(testresult_Set24, true);

                    /// Validate basically on Control Errors
                    if (asr42ohms != null)
                    {
                        if (asr24ohms != null)
                        {
                            // Compares control errors between the 42 and 24 ohm switches, using
                            // the same window packets as the other pairs.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(testresult_STEP7_C7_9, qIMsgs_PTCEDC, asr42ohms, asr24ohms);
                        }
                        else
                        {
                            testresult_STEP7_C7_9.UpdateTestDesc("Load 24ohms was not applied", -1);
                            testresult_STEP7_C7_9.UpdateTestResult(TestResult._Wr);
                        }
                    }
                    else
                    {
                        // Chosen whenever 42 ohms is missing, even if 24 ohms is missing as well.
                        testresult_STEP7_C7_9.UpdateTestDesc("Load 42ohms was not applied", -1);
                        testresult_STEP7_C7_9.UpdateTestResult(TestResult._Wr);
                    }
                    #endregion

                    #region Set 11ohms Load
                    /// STEP5 set varyable loadof 11 ohms
                    AssersionMsg asr11ohms = m_ObjComm.objhelper.GetloadMessage(assersionMsgs, 11, EloadMode.Steptocheck, 24);
                    if (asr11ohms != null)
                    {
                        double dBTVR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, asr11ohms.dStartTime + 1.00, 0.50);
                        double dBTIR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, asr11ohms.dStartTime + 1.00, 0.50);
                        testresult_Set11.UpdateTestResult(TestResult.PASS);
                        testresult_Set11.UpdateTestDesc("TPR_MP1A Switched its load to 11ohms at:" + StaticHelpers.FormatTime(asr11ohms.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult_Set11, asr11ohms.GlobalPktIndex, asr11ohms.dStartTime, asr11ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr11ohms.dStartTime.ToString(), "11", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        testresult_Set11.UpdateTestResult(TestResult._Wr);
                        testresult_Set11.UpdateTestDesc("TPR_MP1A could not switched its load to 11ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(testresult_Set11, true);

                    /// Validate basically on Control Errors
                    if (asr24ohms != null)
                    {
                        if (asr11ohms != null)
                        {
                            // Compares control errors between the 24 and 11 ohm switches.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(testresult_STEP8_C8_9, qIMsgs_PTCEDC, asr24ohms, asr11ohms);
                        }
                        else
                        {
                            testresult_STEP8_C8_9.UpdateTestDesc("Load 11ohms was not applied", -1);
                            testresult_STEP8_C8_9.UpdateTestResult(TestResult._Wr);
                        }
                    }
                    else
                    {
                        testresult_STEP8_C8_9.UpdateTestDesc("Load 24ohms was not applied", -1);
                        testresult_STEP8_C8_9.UpdateTestResult(TestResult._Wr);
                    }
                    #endregion

                    #region Set 6.8ohms Load
                    /// STEP6 set varyable loadof 6.8 ohms
                    AssersionMsg asr6_8ohms = m_ObjComm.objhelper.GetloadMessage(assersionMsgs, 6.8d, EloadMode.Steptocheck, 11);
                    if ( asr6_8ohms != null)
                    {
                        double dBTVR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, asr6_8ohms.dStartTime + 1.00, 0.50);
                        double dBTIR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, asr6_8ohms.dStartTime + 1.00, 0.50);
                        testresult_Set6_8.UpdateTestResult(TestResult.PASS);
                        testresult_Set6_8.UpdateTestDesc("TPR_MP1A Switched its load to 6.8ohms at:" + StaticHelpers.FormatTime(asr6_8ohms.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult_Set6_8, asr6_8ohms.GlobalPktIndex, asr6_8ohms.dStartTime, asr6_8ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr6_8ohms.dStartTime.ToString(), "6.8", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        testresult_Set6_8.UpdateTestResult(TestResult._Wr);
                        testresult_Set6_8.UpdateTestDesc("TPR_MP1A could not switched its load to 6.8ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(testresult_Set6_8, true);

                    /// Validate basically on Control Errors
                    if (asr11ohms != null)
                    {
                        if (asr6_8ohms != null)
                        {
                            // Compares control errors between the 11 and 6.8 ohm switches.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(testresult_STEP10_C10_9, qIMsgs_PTCEDC, asr11ohms, asr6_8ohms);
                        }
                        else
                        {
                            testresult_STEP10_C10_9.UpdateTestDesc("Load 6.8ohms was not applied", -1);
                            testresult_STEP10_C10_9.UpdateTestResult(TestResult._Wr);
                        }
                    }
                    else
                    {
                        testresult_STEP10_C10_9.UpdateTestDesc("Load 11ohms was not applied", -1);
                        testresult_STEP10_C10_9.UpdateTestResult(TestResult._Wr);
                    }
                    #endregion

                    #region Set 5.1ohms Load
                    /// STEP7 set varyable loadof 5.1 ohms
                    AssersionMsg asr5_1ohms = m_ObjComm.objhelper.GetloadMessage(assersionMsgs, 5.1d, EloadMode.Steptocheck, 6.8);
                    if ( asr5_1ohms != null)
                    {
                        double dBTVR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, asr5_1ohms.dStartTime + 1.00, 0.50);
                        double dBTIR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, asr5_1ohms.dStartTime + 1.00, 0.50);
                        testresult_Set5_1.UpdateTestResult(TestResult.PASS);
                        testresult_Set5_1.UpdateTestDesc("TPR_MP1A Switched its load to 5.1ohms at:" + StaticHelpers.FormatTime(asr5_1ohms.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult_Set5_1, asr5_1ohms.GlobalPktIndex, asr5_1ohms.dStartTime, asr5_1ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr5_1ohms.dStartTime.ToString(), "5.1", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        testresult_Set5_1.UpdateTestResult(TestResult._Wr);
                        testresult_Set5_1.UpdateTestDesc("TPR_MP1A could not switched its load to 5.1ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(testresult_Set5_1, true);

                    /// Validate basically on Control Errors
                    if (asr6_8ohms != null)
                    {
                        if (asr5_1ohms != null)
                        {
                            // Compares control errors between the 6.8 and 5.1 ohm switches.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(testresult_STEP11_C11_9, qIMsgs_PTCEDC, asr6_8ohms, asr5_1ohms);
                        }
                        else
                        {
                            testresult_STEP11_C11_9.UpdateTestDesc("Load 5.1ohms was not applied", -1);
                            testresult_STEP11_C11_9.UpdateTestResult(TestResult._Wr);
                        }
                    }
                    else
                    {
                        testresult_STEP11_C11_9.UpdateTestDesc("Load 6.8ohms was not applied", -1);
                        testresult_STEP11_C11_9.UpdateTestResult(TestResult._Wr);
                    }
                    #endregion

                    #region Set 4.2ohms Load
                    /// STEP8 set varyable loadof 4.2 ohms
                    AssersionMsg asr4_2ohms = m_ObjComm.objhelper.GetloadMessage(assersionMsgs, 4.2d, EloadMode.Steptocheck, 5.1);
                    // This lookup searches only the windowed assertions. It is separate from the
                    // lookup GetAppropiatePhasepackets made on the full firmware list, and either
                    // can succeed without the other.
                    if (asr4_2ohms != null)
                    {
                        double dBTVR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, asr4_2ohms.dStartTime + 1.00, 0.50);
                        double dBTIR5 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, asr4_2ohms.dStartTime + 1.00, 0.50);
                        testresult_Set4_2.UpdateTestResult(TestResult.PASS);
                        testresult_Set4_2.UpdateTestDesc("TPR_MP1A Switched its load to 4.2ohms at:" + StaticHelpers.FormatTime(asr4_2ohms.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult_Set4_2, asr4_2ohms.GlobalPktIndex, asr4_2ohms.dStartTime, asr4_2ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr4_2ohms.dStartTime.ToString(), "4.2", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        testresult_Set4_2.UpdateTestResult(TestResult._Wr);
                        testresult_Set4_2.UpdateTestDesc("TPR_MP1A could not switched its load to 4.2ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(testresult_Set4_2, true);

                    /// Validate basically on Control Errors
                    if (asr5_1ohms != null)
                    {
                        if (asr4_2ohms != null)
                        {
                            // Compares control errors between the 5.1 and 4.2 ohm switches, the
                            // last consecutive pair.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(testresult_STEP12_C12_9, qIMsgs_PTCEDC, asr5_1ohms, asr4_2ohms);
                        }
                        else
                        {
                            testresult_STEP12_C12_9.UpdateTestDesc("Load 4.2 ohms was not applied", -1);
                            testresult_STEP12_C12_9.UpdateTestResult(TestResult._Wr);
                        }
                    }
                    else
                    {
                        testresult_STEP12_C12_9.UpdateTestDesc("Load 5.1ohms was not applied", -1);
                        testresult_STEP12_C12_9.UpdateTestResult(TestResult._Wr);
                    }
                    #endregion


                    #region Update test cases
                    // The control-error results are added only after all load steps, each one even
                    // when a missing load left it _Wr.
                    testobj.AddTest(testresult_Before84, true);
                    testobj.AddTest(testresult_STEP5_C5_9, true);
                    testobj.AddTest(testresult_STEP7_C7_9, true);
                    testobj.AddTest(testresult_STEP8_C8_9, true);
                    testobj.AddTest(testresult_STEP10_C10_9, true);
                    testobj.AddTest(testresult_STEP11_C11_9, true);
                    testobj.AddTest(testresult_STEP12_C12_9, true);
                    #endregion

                    #region validate 10 Control Error Messages with given sequnce
                    // Without the 4.2 ohm switch, the sequence check is _Wr and the voltage result
                    // is still added on the way out, without any result set here.
                    if (asr4_2ohms != null)
                    {
                        /// Get All Control Error Messages after 4.2Ohms
                        List<QIMsg> qIMsgs_Ctrlerrr = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.Q && x.dStartTime > asr4_2ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(y => y.msgType == MsgType.Control_Error);

                        /// Check the Tester Sent 10 Control Error Messages
                        if (qIMsgs_Ctrlerrr.Count >= 10)
                        {
                            // Asks for a run of ten consecutive control-error packets with values
                            // in {-1, 0, 1}. A null or shorter result is reported as FAIL below.
                            List<QIMsg> cesequence = m_ObjComm.objhelper.GetMaxConsitiveCEVal(qIMsgs_Ctrlerrr, 10, new List<double> { -1, 0, 1 });

                            if (cesequence != null)
                            {
                                if (cesequence.Count >= 10)
                                {
                                    // The mapping uses the last packet's index with the first
                                    // packet's start time and the last packet's stop time, so it
                                    // spans the whole run.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(teststep13final, cesequence.Last().GlobalPktIndex, cesequence.First().dStartTime, cesequence.Last().dStopTime);
                                    teststep13final.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 4.2ohm", -1);
                                    teststep13final.UpdateTestResult(TestResult.PASS);

                                    #region Validate Rectified Volatge after Sequence Control Error Packets
                                    double dBVrectifierFinalLoad = 0.00;
                                    if (asr4_2ohms != null)
                                    {
                                        /// Operating Point should not shift. So that, we can compare Rectified voltage
                                        {
                                            QIMsg operatinglastmsg = cesequence.Last();
                                            if (operatinglastmsg != null)
                                            {
                                                // Vr is averaged with a time argument 0.04 before
                                                // the last packet of the run starts and 0.01 as the
                                                // second argument. The load steps used +1.00 and
                                                // 0.50 instead.
                                                dBVrectifierFinalLoad = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, operatinglastmsg.dStartTime - 0.04, 0.01);

                                                // A value outside 5.51 to 6.09 V gives _Wr, not
                                                // FAIL, and the limits printed in the description
                                                // repeat these constants. Example: 5.50 gives _Wr,
                                                // 5.80 gives PASS, and 6.09 passes because the
                                                // bounds are inclusive.
                                                if (dBVrectifierFinalLoad < 5.51 || dBVrectifierFinalLoad > 6.09)
                                                    testresult_MeasureVr.UpdateTestResult(TestResult._Wr);
                                                else
                                                    testresult_MeasureVr.UpdateTestResult(TestResult.PASS);
                                                    
                                                testresult_MeasureVr.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(dBVrectifierFinalLoad, Units.VOLTS) + " ,at " + StaticHelpers.FormatTime(operatinglastmsg.dStartTime - 0.04) + " Limits[5.51v ~ 6.09v]", -1);
                                                // Both mapped times carry the same 0.04 shift, while
                                                // the measurement on the next line is keyed by the
                                                // unshifted start time.
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(testresult_MeasureVr, operatinglastmsg.GlobalPktIndex, operatinglastmsg.dStartTime - 0.04, operatinglastmsg.dStopTime - 0.04);
                                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", operatinglastmsg.dStartTime.ToString(), dBVrectifierFinalLoad.ToString(), Measurement_Unit.Volt));
                                            }
                                            else
                                            {
                                                testresult_MeasureVr.UpdateTestDesc("BSUT could not regulate voltage at Final load", -1);
                                                testresult_MeasureVr.UpdateTestResult(TestResult._Wr);
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                else
                                {
                                    teststep13final.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 4.2ohm", -1);
                                    teststep13final.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                teststep13final.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 4.2ohm", -1);
                                teststep13final.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            teststep13final.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 4.2ohm", -1);
                            teststep13final.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        teststep13final.UpdateTestDesc("Tester failed to apply 4.2ohm", -1);
                        teststep13final.UpdateTestResult(TestResult._Wr);
                    }
                    // Both final results are added in every path that reaches this point, whether
                    // they were set or not.
                    testobj.AddTest(teststep13final, true);
                    testobj.AddTest(testresult_MeasureVr, true);
                    #endregion

                }
                else
                {
                    // Reuses the 4.2 ohm result to report the empty window. No other load,
                    // control-error or voltage result is added in this branch.
                    testresult_Set4_2.UpdateTestResult(TestResult._Wr);
                    testresult_Set4_2.UpdateTestDesc("BSUT removed power signal before applying final 4.2 ohms load", -1);
                    testobj.AddTest(testresult_Set4_2, true);
                }
            }
            else
            {
                // Reached when ValidateBSUT_PTC returns false. Only this first subtest is added to
                // the result object.
                testresult_EstablishVR5_8.UpdateTestResult(TestResult._Wr);
                testresult_EstablishVR5_8.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 5.8V ", -1);
                testobj.AddTest(testresult_EstablishVR5_8, true);
            }
            return btest;
        }

        /// <summary>
        /// Finds the assertion for Endload with 5.1 ohms as the previous load. It then returns
        /// every message whose global packet index lies inside the first Extended phase that has a
        /// packet after that assertion.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> qigarenteedpowermsgs = new List<iMsg>();
            int iPrstartindex = 0;
            int iPrStopindex = 0;

            // The previous-load argument is fixed at 5.1, so this matches only an Endload reached
            // from 5.1 ohms, as the caller's 4.2 ohm step is.
            AssersionMsg assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.Steptocheck, 5.1);
            if (assStartmsg != null)
            {
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    // Phases are scanned in list order, and the break makes the first match win.
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.Extended)
                    {
                        // Find returns the first packet in the phase with a higher global index
                        // than the assertion. Its value is used only to test presence.
                        QIMsg qIMsg_PrFirst = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (qIMsg_PrFirst != null)
                        {
                            // The range covers the whole phase, from its first packet to its last,
                            // not just the packets after the assertion.
                            iPrstartindex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                            iPrStopindex = QiPktData.QIPhaseControl[i].qIMsgs.Last().GlobalPktIndex;
                            break;
                        }
                    }
                }

                // Both indices must be above zero. A missing assertion, no matching phase, or a
                // phase whose first packet has global index 0 all return an empty list.
                if (iPrstartindex > 0 && iPrStopindex > 0)
                {
                    for (int i = 0; i < QiPktData.allmgs.Count; i++)
                    {
                        // The range is inclusive and keeps every category, so callers filter by
                        // msgCategory themselves. Example: for a phase spanning indices 120 to
                        // 480, packets 120 and 480 are both included.
                        if (QiPktData.allmgs[i].GlobalPktIndex >= iPrstartindex && QiPktData.allmgs[i].GlobalPktIndex <= iPrStopindex)
                        {
                            qigarenteedpowermsgs.Add(QiPktData.allmgs[i]);
                        }
                    }
                }
            }
               
            return qigarenteedpowermsgs;
        }

        /// <summary>
        /// Builds the status list that the capture wait in ExecuteTestcase uses. A control-error
        /// entry comes first, then one VOUT entry per load in the order the validation checks them.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP1A()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            // This is the only entry with false as the second argument and the only one with a
            // not-received text.
            StatusMessageElement msgelm = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.LogStatus);
            msgelm.strReceivedExpData = "Tester established Communication with BSUT.";
            msgelm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(msgelm);

            // Entries 2 to 8 each pair a load in ohms with its text. Adding or reordering a load
            // here has a matching step in ValidateSubtestEPP1, and the 5.1 to 4.2 pair also
            // appears in GetAppropiatePhasepackets.
            StatusMessageElement msgelm1 = new StatusMessageElement(MsgType.VOUT, true, 2, MsgDecodedEnum.LogStatus);
            msgelm1.EloadinOhms = 84;
            msgelm1.strReceivedExpData = "Tester draws Load of 84 ohms.";
            statusMessageElements.Add(msgelm1);

            StatusMessageElement msgelm2 = new StatusMessageElement(MsgType.VOUT, true, 3, MsgDecodedEnum.LogStatus);
            msgelm2.EloadinOhms = 42;
            msgelm2.strReceivedExpData = "Tester draws Load of 42 ohms.";
            statusMessageElements.Add(msgelm2);

            StatusMessageElement msgelm3 = new StatusMessageElement(MsgType.VOUT, true, 4, MsgDecodedEnum.LogStatus);
            msgelm3.EloadinOhms = 24;
            msgelm3.strReceivedExpData = "Tester draws Load of 24 ohms.";
            statusMessageElements.Add(msgelm3);

            StatusMessageElement msgelm4 = new StatusMessageElement(MsgType.VOUT, true, 5, MsgDecodedEnum.LogStatus);
            msgelm4.EloadinOhms = 11;
            msgelm4.strReceivedExpData = "Tester draws Load of 11 ohms.";
            statusMessageElements.Add(msgelm4);

            StatusMessageElement msgelm5 = new StatusMessageElement(MsgType.VOUT, true, 6, MsgDecodedEnum.LogStatus);
            msgelm5.EloadinOhms = 6.8;
            msgelm5.strReceivedExpData = "Tester draws Load of 6.8 ohms.";
            statusMessageElements.Add(msgelm5);

            StatusMessageElement msgelm6 = new StatusMessageElement(MsgType.VOUT, true, 7, MsgDecodedEnum.LogStatus);
            msgelm6.EloadinOhms = 5.1;
            msgelm6.strReceivedExpData = "Tester draws Load of 5.1 ohms.";
            statusMessageElements.Add(msgelm6);

            StatusMessageElement msgelm7 = new StatusMessageElement(MsgType.VOUT, true, 8, MsgDecodedEnum.LogStatus);
            msgelm7.EloadinOhms = 4.2;
            msgelm7.strReceivedExpData = "Tester draws Load of 4.2 ohms, Monitor power signal for 120S.";
            statusMessageElements.Add(msgelm7);

            
            // The count of 8 matches the eight elements added above.
            StatusMessage statusmsg = new StatusMessage(statusMessageElements, 8);
            return statusmsg;
        }
    }
}
