/*
 * Runs and judges two compliance test cases. They differ only in the PMU selection sent to the
 * tester and in the EPT data value expected in the last power-transfer DATA packet. In each class,
 * ExecuteTestcase starts the service, walks the user through coil placement and waits for the DATA
 * packet described by AddStatusMsgs. It then stores the captured messages as one
 * QIvalidationhelper and stops the service. ValidateTest reads that stored helper and adds
 * sub-tests for the EPT value, the shutdown time and T_nextping to the test result object.
 * ExecuteTestcase must therefore run before ValidateTest, and testCase must be assigned before
 * either.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// EPT/null variant: the tester is told to select no PMU bit, and the decoded DATAVALUE of the
    /// last power-transfer DATA packet must be 0 for the first sub-test to pass.
    /// </summary>
    class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_009 : iTestCase
    {
        #region Public Properties
        //Required for all Testcase class to maintain the current TestCase Object
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Tester communication object used by every step; the constructor fills it from
        /// GetTesterCommCfgObject(false), and assigning through this setter replaces it for all
        /// later calls.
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

        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Test case being run; it stays null until the caller assigns it, and both ExecuteTestcase
        /// and ValidateTest read its TestId and TestResultObject.
        /// </summary>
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
        //Add/Remove QI-Ext messages as per requirements of Testcase.
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Captured-message sets. A selected run of ExecuteTestcase appends one entry, and
        /// ValidateTest only ever examines the entry at index 0.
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
        #endregion Public Properties


        #region Constructor
        /// <summary>
        /// Sets up the communication object and an empty capture list; testCase is left for the
        /// caller to assign.
        /// </summary>
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_009()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor


        #region Public Methods
        /// <summary>
        /// This method will execute only TESTCASE Specific to this class
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // retVal is never reassigned, so ExecuteTestcase returns false in every path; pass or
            // fail is decided later by ValidateTest.
            bool retVal = false;

            // Initiate start of stream with default values


            ObjComm.Start_Service($"{testCase.TestId}");

            //Get Subtests to Execute
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The empty list is replaced at once by the bytes decoded for NO_PMU_BIT_SELECTED,
                // which is what sets this class apart from the EPT/if class below.
                List<byte> testAddParams = new List<byte>();

                // Select No PMU BIT
                testAddParams = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.NO_PMU_BIT_SELECTED);

                // Test number 44 and the remaining arguments are the same in both classes; only
                // testAddParams differs between them.
                ObjComm.StartTestCase_V_1_3(44,
                            CoilType.Primary_Coil,
                            SectionID.None, false,
                            true,
                            testAddParams,
                            false,
                            -1,
                            true,
                            5,
                            false);

                // The user is asked to adjust and then place the primary coil before
                // waitforvalidMsgs is called with the status message from AddStatusMsgs, which
                // describes the awaited DATA packet.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL, CoilType.Primary_Coil);
                // place the coil
                ObjComm.Pol_UserInteractions(TestAction.PLACE_ON_COIL, CoilType.Primary_Coil);
                // WaitForMessages
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages into a helper tagged PARENT for the primary coil;
                // this is the only place the list is filled, and ValidateTest depends on it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.PARENT, CoilType.Primary_Coil));
            }

            // Runs whether or not the test case is selected, so the service started above is
            // stopped on a normal return.
            ObjComm.Stop_Service($"{testCase.TestId}");

            return retVal;
        }


        /// <summary>
        /// Wrapper Validate test for creating QITest object
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            // Ends up as whatever the detailed overload returns, and that overload returns false
            // in every path.
            bool _retvalue = false;

            // The list is empty when ExecuteTestcase was not run or the test case was not
            // selected, because only a selected run adds a helper.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured set is validated; the detailed overload adds its
                // sub-tests to TestResultObject.
                _retvalue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-tests are added, the result now held by TestResultObject is passed
                // back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With nothing captured, no sub-tests are built and the overall result is Error
                // with a re-run hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return _retvalue;
        }

        /// <summary>
        /// This method validate test logic and create sub-tests.
        /// </summary>
        /// <param name="qITest">Current testcase to update result</param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // _retvalue is not reassigned below. This overload's real output is the sub-tests
            // added to qITest, and an exception keeps those already added.
            bool _retvalue = false;
            try
            {

                //--------------------------------------

                QiDataResultsModel.QITestResult test_1 = new QiDataResultsModel.QITestResult("TD_8_4_44 : Verify EPT/null packet", 1);
                // The sub-tests are numbered 1 to 3 but added in the order 1, 3, 2. test_2 and
                // test_3 are only added once a DATA packet was found.
                QiDataResultsModel.QITestResult test_2 = new QiDataResultsModel.QITestResult("TD_8_4_44 : Measure T_nextping", 2);
                QiDataResultsModel.QITestResult test_3 = new QiDataResultsModel.QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
                // In the NE_TPR_15W and TPR_30W_BPP_ANTMFI modes, the same three checks are
                // reported under the TD_8_4_45 label instead of TD_8_4_44.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.NE_TPR_15W || LordeLix.QIHelper.QIAppmode == QIAppMode.TPR_30W_BPP_ANTMFI)
                {
                    test_1 = new QiDataResultsModel.QITestResult("TD_8_4_45 : Verify EPT/null packet", 1);
                    test_2 = new QiDataResultsModel.QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                    test_3 = new QiDataResultsModel.QITestResult("TD_8_4_45 : Measure Shutdown time", 3);
                }

                // Holds the measured T_nextping in the timestamp unit of the messages; the 0.032
                // limit is reported as 32ms.
                double t_Assert = 0;
                // Looks up the power-transfer phase holding DATA messages. A null result means
                // none was captured, and only test_1 is recorded, as Error.
                QIPhaseControl test_3_phase_qiControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.DATA);
                if (test_3_phase_qiControl != null)
                {

                    // The last DATA message of that phase is taken as the EPT packet. If the phase
                    // has no DATA message, Last() throws and the catch block logs it.
                    var test_3_qiMsg = test_3_phase_qiControl.qIMsgs.FindAll(x => x.msgType == MsgType.DATA).Last();
                    if (test_3_qiMsg != null)
                    {
                        // Decodes the DATAVALUE element. Here it must be 0 for a PASS, and any
                        // other value gives Error rather than FAIL.
                        QIMsgElement test_3_element = ObjComm.objhelper.GetQIdecodedElement(test_3_qiMsg.iMsgElements, MsgDecodedEnum.DATAVALUE);
                        // Anchors test_1 to the EPT packet's global index and start time, so the
                        // reported result points at that packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test_1, test_3_qiMsg.GlobalPktIndex, test_3_qiMsg.dStartTime, test_3_qiMsg.dStartTime);
                        if (test_3_element.ParamValue == 0)
                        {
                            test_1.UpdateTestResult(TestResult.PASS);
                            test_1.UpdateTestDesc($"Tester sent EPT/null data packet at {StaticHelpers.FormatTime(test_3_qiMsg.dStartTime, Units.MILLI_SEC)}");
                        }
                        else
                        {
                            test_1.UpdateTestResult(TestResult.Error);
                            test_1.UpdateTestDesc("Tester unable to send EPT/null data packet");
                        }
                        qITest.AddTest(test_1, true);


                        // Shutdown time verification
                        QIPhaseControl test_4_phase_qiControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER_TX_DISABLED, test_3_phase_qiControl.index);
                        if (test_4_phase_qiControl != null)
                        {
                            // Find returns null when the disabled phase has no POWER_TX_OFF
                            // message. The next statement then throws, and validation ends in the
                            // catch block after test_1.
                            QIMsg PT_Off_qiMsg = test_4_phase_qiControl.qIMsgs.Find(x => x.msgType == MsgType.POWER_TX_OFF);

                            // Looks back from the POWER_TX_OFF message index for the earlier CFG
                            // message, whose start time is the reference for the shutdown time.
                            QIMsg TXOndqiMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, (MsgType)MsgCategory.CFG,
                                                    MsgCategory.CTRL, 0, PT_Off_qiMsg.iMsgInd);
                            var test_4_total_T = PT_Off_qiMsg.dStartTime;
                            // This is a double?. Subtracting a null from a double yields null, and
                            // comparing null with 60 is false, so without the explicit null test a
                            // missing CFG message would fall through to PASS.
                            var test_3_total_T = TXOndqiMsg?.dStartTime;
                            // A null CFG message leaves no start time to measure from, so the
                            // shutdown check does not pass.
                            if (test_3_total_T == null || test_4_total_T - test_3_total_T > 60)
                            {
                                // Example: a CFG start of 5.0 and a POWER_TX_OFF start of 40.0
                                // give 35.0, which passes; a POWER_TX_OFF at 70.0 gives 65.0,
                                // which exceeds 60 and lands here as Error.
                                test_3.UpdateTestDesc($"BSUT failed to detach within 1min after the start of CFG packet");
                                test_3.UpdateTestResult(TestResult.Error);
                            }
                            else
                            {
                                test_3.UpdateTestResult(TestResult.PASS);
                                test_3.UpdateTestDesc($"BSUT detached within 1min after the start of CFG packet.");
                            }
                            // The timing link is only set when a CFG message exists, because its
                            // index and start time are the anchor.
                            if (TXOndqiMsg != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_3, TXOndqiMsg.GlobalPktIndex, TXOndqiMsg.dStartTime, TXOndqiMsg.dStartTime);
                            qITest.AddTest(test_3, true);
                        }
                        else
                        {
                            // A missing disabled phase is a FAIL, while an over-long or
                            // unmeasurable shutdown above is an Error.
                            test_3.UpdateTestResult(TestResult.FAIL);
                            test_3.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(test_3, true);
                        }

                        // T_nextping verification
                        var eptNullPkt = test_4_phase_qiControl != null
                            ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, test_4_phase_qiControl.qIMsgs.First().dStopTime, MeasurementChannels.LI, 0.07, 4)
                            : null;
                        // GetValidNextPing searches the captured messages on the LI channel after
                        // the stop time of the disabled phase's first message. With no disabled
                        // phase, no search is made and the fallback below runs.
                        if (eptNullPkt != null)
                        {
                            // T_nextping is the gap from the end of the EPT packet to the start of
                            // the ping. For example, an EPT stop at 12.400 and a ping start at
                            // 12.450 give 0.050, which passes, while a gap of 0.020 fails.
                            t_Assert = (eptNullPkt.dStartTime - test_3_qiMsg.dStopTime);
                            if (t_Assert >= 0.032) test_2.UpdateTestResult(TestResult.PASS);
                            else test_2.UpdateTestResult(TestResult.FAIL);
                            test_2.UpdateTestDesc($"Measured T_nextping is {StaticHelpers.FormatTime(t_Assert, Units.MILLI_SEC)}, Limit : >=32ms");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_2, eptNullPkt.GlobalPktIndex, eptNullPkt.dStartTime, eptNullPkt.dStartTime);
                        }
                        else
                        {
                            // -1.0 is only a starting value; each branch that reads power_off_time
                            // assigns it first.
                            double power_off_time = -1.0;
                            if (test_4_phase_qiControl != null)
                            {
                                // Takes the timestamp of the last sample in RTDataStore_Rect and
                                // divides it by 100000000; the 1.0 factor makes the division
                                // floating point so the fraction is kept.
                                var power_device_off_time = 1.0 * FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000;
                                // The first firmware assertion message marked PASSED, if there is
                                // one, supplies the end point instead of the last sample.
                                var first_field_absent_time = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.PASSED);
                                // With no ping packet to point at, test_2 is anchored to the EPT
                                // packet.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_2, test_3_qiMsg.GlobalPktIndex, test_3_qiMsg.dStartTime, test_3_qiMsg.dStartTime);
                                if (first_field_absent_time != null)
                                {
                                    // power_device_off_time cancels out, so this is the
                                    // assertion's start time minus the EPT stop time. An assertion
                                    // at 3.10 after an EPT stop at 3.00 gives 0.10, which passes.
                                    power_off_time = (power_device_off_time - (power_device_off_time - first_field_absent_time.dStartTime)) - test_3_qiMsg.dStopTime;
                                }
                                else
                                {
                                    // Without a passed assertion, the gap runs from the EPT stop
                                    // to the last sample time.
                                    power_off_time = (power_device_off_time - test_3_qiMsg.dStopTime);
                                }
                                if (power_off_time >= 0.032)
                                {
                                    test_2.UpdateTestResult(TestResult.PASS);
                                    test_2.UpdateTestDesc("T_nextping is > 32ms");
                                }
                                else
                                {
                                    // In this fallback a gap under the limit is reported as Error,
                                    // whereas a measured ping under the limit above is a FAIL.
                                    test_2.UpdateTestResult(TestResult.Error);
                                    test_2.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                            }
                            else
                            {
                                // Reached when no disabled phase was found, so neither a ping
                                // search nor a fallback time was possible.
                                test_2.UpdateTestResult(TestResult.FAIL);
                                test_2.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        // test_2 is added after test_3, whichever measurement branch ran.
                        qITest.AddTest(test_2, true);
                    }
                    else
                    {
                        // Reached when the last DATA entry itself is null; only test_1 is
                        // recorded.
                        test_1.UpdateTestResult(TestResult.Error);
                        test_1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(test_1, true);
                    }
                }
                else
                {
                    // No power-transfer phase with DATA was found, so neither the shutdown time
                    // nor T_nextping is measured.
                    test_1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    test_1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(test_1, true);
                }

                //--------------------------------------
            }
            catch (Exception ex)
            {
                // Logs the test id with the exception. The method still returns false, and qITest
                // keeps every sub-test added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{testCase.TestId} --> ValidateTest()" + ex);
            }


            return _retvalue;
        }
        #endregion Public Methods

        /// <summary>
        /// Builds the status message handed to waitforvalidMsgs: one DATA element decoded as
        /// USER_ENUM_VALUE with no required value, plus texts for the received and not-yet-received
        /// cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.DATA, false, 1, msgDecodedEnum: MsgDecodedEnum.USER_ENUM_VALUE, reqValue: null);
            statusMessageElement.strReceivedExpData = $"Tester sent EPT/null data packet.";
            // The not-received text asks the user to adjust the coil, in line with the ADJUST_COIL
            // step in ExecuteTestcase.
            statusMessageElement.strNotreceivedExpData = $"Tester yet to send EPT/null data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 1);
        }
    }

    /// <summary>
    /// EPT/if variant: only the PMU bit is selected, and the decoded DATAVALUE must be 2. The rest
    /// mirrors the EPT/null class, except that in the T_nextping fallback test_2's timing anchor is
    /// set after its result instead of before.
    /// </summary>
    class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_010 : iTestCase
    {
        #region Public Properties
        //Required for all Testcase class to maintain the current TestCase Object
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Communication object created in the constructor; assigning a new one through this setter
        /// changes the tester used by every later call.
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

        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Null until the caller sets it; both ExecuteTestcase and ValidateTest dereference it.
        /// </summary>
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
        //Add/Remove QI-Ext messages as per requirements of Testcase.
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Appended to by a selected run of ExecuteTestcase; validation reads index 0 only.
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
        #endregion Public Properties


        #region Constructor
        /// <summary>
        /// Fills the communication object and an empty capture list, leaving testCase unset.
        /// </summary>
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// This method will execute only TESTCASE Specific to this class
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Not reassigned anywhere, so the method always returns false.
            bool retVal = false;

            // Initiate start of stream with default values


            ObjComm.Start_Service($"{testCase.TestId}");

            //Get Subtests to Execute
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The bytes decoded for ONLY_PMU_BIT_SELECTED are the only difference in how this
                // class drives the tester.
                List<byte> testAddParams = new List<byte>();

                // Select PMU BIT only
                testAddParams = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.ONLY_PMU_BIT_SELECTED);

                // Arguments match the EPT/null class apart from testAddParams.
                ObjComm.StartTestCase_V_1_3(44,
                            CoilType.Primary_Coil,
                            SectionID.None, false,
                            true,
                            testAddParams,
                            false,
                            -1,
                            true,
                            5,
                            false);

                // Coil prompts and the message wait follow the same order as in the EPT/null
                // class, with AddStatusMsgs naming the EPT/if packet.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL, CoilType.Primary_Coil);
                // place the coil
                ObjComm.Pol_UserInteractions(TestAction.PLACE_ON_COIL, CoilType.Primary_Coil);
                // WaitForMessages
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This capture is what ValidateTest later reads as qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.PARENT, CoilType.Primary_Coil));
            }

            // Stops the service even when the test case was not selected.
            ObjComm.Stop_Service($"{testCase.TestId}");

            return retVal;
        }


        /// <summary>
        /// Wrapper Validate test for creating QITest object
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool _retvalue = false;

            // An empty list means nothing was captured, and the overall result becomes Error.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is checked; sub-tests land on TestResultObject.
                _retvalue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result held by TestResultObject once the sub-tests are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return _retvalue;
        }

        /// <summary>
        /// This method validate test logic and create sub-tests.
        /// </summary>
        /// <param name="qITest">Current testcase to update result</param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Stays false; the sub-tests added to qITest carry the outcome.
            bool _retvalue = false;
            try
            {

                //--------------------------------------
                QiDataResultsModel.QITestResult test_1 = new QiDataResultsModel.QITestResult("TD_8_4_44 : Verify EPT/if packet", 1);
                QiDataResultsModel.QITestResult test_2 = new QiDataResultsModel.QITestResult("TD_8_4_44 : Measure T_nextping", 2);
                QiDataResultsModel.QITestResult test_3 = new QiDataResultsModel.QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
                // The two listed modes switch the labels to TD_8_4_45; the numbering and checks
                // stay the same.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.NE_TPR_15W || LordeLix.QIHelper.QIAppmode == QIAppMode.TPR_30W_BPP_ANTMFI)
                {
                    test_1 = new QiDataResultsModel.QITestResult("TD_8_4_45 : Verify EPT/if packet", 1);
                    test_2 = new QiDataResultsModel.QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                    test_3 = new QiDataResultsModel.QITestResult("TD_8_4_45 : Measure Shutdown time", 3);
                }

                double t_Assert = 0;
                // A null phase leaves only test_1, recorded as Error.
                QIPhaseControl test_3_phase_qiControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.DATA);
                if (test_3_phase_qiControl != null)
                {

                    // An empty DATA match makes Last() throw, and the catch block below logs it.
                    var test_3_qiMsg = test_3_phase_qiControl.qIMsgs.FindAll(x => x.msgType == MsgType.DATA).Last();
                    if (test_3_qiMsg != null)
                    {
                        QIMsgElement test_3_element = ObjComm.objhelper.GetQIdecodedElement(test_3_qiMsg.iMsgElements, MsgDecodedEnum.DATAVALUE);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test_1, test_3_qiMsg.GlobalPktIndex, test_3_qiMsg.dStartTime, test_3_qiMsg.dStartTime);
                        // The EPT/if case requires the value 2; any other value is an Error.
                        if (test_3_element.ParamValue == 2)
                        {
                            test_1.UpdateTestResult(TestResult.PASS);
                            test_1.UpdateTestDesc($"Tester sent EPT/if data packet at {StaticHelpers.FormatTime(test_3_qiMsg.dStartTime, Units.MILLI_SEC)}");
                        }
                        else
                        {
                            test_1.UpdateTestResult(TestResult.Error);
                            test_1.UpdateTestDesc("Tester unable to send EPT/if data packet");
                        }
                        qITest.AddTest(test_1, true);


                        // Shutdown time verification
                        QIPhaseControl test_4_phase_qiControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER_TX_DISABLED, test_3_phase_qiControl.index);
                        if (test_4_phase_qiControl != null)
                        {
                            // A disabled phase without POWER_TX_OFF makes this null and the next
                            // statement throw, ending validation in the catch block.
                            QIMsg PT_Off_qiMsg = test_4_phase_qiControl.qIMsgs.Find(x => x.msgType == MsgType.POWER_TX_OFF);

                            // The earlier CFG message found before POWER_TX_OFF gives the shutdown
                            // start time.
                            QIMsg TXOndqiMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, (MsgType)MsgCategory.CFG,
                                                    MsgCategory.CTRL, 0, PT_Off_qiMsg.iMsgInd);
                            var test_4_total_T = PT_Off_qiMsg.dStartTime;
                            // Nullable: the explicit null test is what keeps a missing CFG message
                            // from being compared as false and passing.
                            var test_3_total_T = TXOndqiMsg?.dStartTime;
                            // A null CFG message leaves no start time to measure from, so the
                            // shutdown check does not pass.
                            if (test_3_total_T == null || test_4_total_T - test_3_total_T > 60)
                            {
                                // With CFG at 2.0 and POWER_TX_OFF at 63.0, the 61.0 difference
                                // exceeds 60 and gives Error here.
                                test_3.UpdateTestDesc($"BSUT failed to detach within 1min after the start of CFG packet");
                                test_3.UpdateTestResult(TestResult.Error);
                            }
                            else
                            {
                                test_3.UpdateTestResult(TestResult.PASS);
                                test_3.UpdateTestDesc($"BSUT detached within 1min after the start of CFG packet.");
                            }
                            if (TXOndqiMsg != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_3, TXOndqiMsg.GlobalPktIndex, TXOndqiMsg.dStartTime, TXOndqiMsg.dStartTime);
                            qITest.AddTest(test_3, true);
                        }
                        else
                        {
                            // No disabled phase is reported as FAIL.
                            test_3.UpdateTestResult(TestResult.FAIL);
                            test_3.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(test_3, true);
                        }

                        // T_nextping verification
                        var eptNullPkt = test_4_phase_qiControl != null
                            ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, test_4_phase_qiControl.qIMsgs.First().dStopTime, MeasurementChannels.LI, 0.07, 4)
                            : null;
                        // A null result, from a failed search or a missing disabled phase, sends
                        // control to the fallback below.
                        if (eptNullPkt != null)
                        {
                            // Ping start minus EPT stop; 8.040 minus 8.000 gives 0.040, which is
                            // at least 0.032 and passes.
                            t_Assert = (eptNullPkt.dStartTime - test_3_qiMsg.dStopTime);
                            if (t_Assert >= 0.032) test_2.UpdateTestResult(TestResult.PASS);
                            else test_2.UpdateTestResult(TestResult.FAIL);
                            test_2.UpdateTestDesc($"Measured T_nextping is {StaticHelpers.FormatTime(t_Assert, Units.MILLI_SEC)}, Limit : >=32ms");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_2, eptNullPkt.GlobalPktIndex, eptNullPkt.dStartTime, eptNullPkt.dStartTime);
                        }
                        else
                        {
                            double power_off_time = -1.0;
                            if (test_4_phase_qiControl != null)
                            {
                                // Last sample time divided by 100000000 in floating point.
                                var power_device_off_time = 1.0 * FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000;
                                // A PASSED firmware assertion, if present, replaces the sample
                                // time as the end point.
                                var first_field_absent_time = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.PASSED);
                                if (first_field_absent_time != null)
                                {
                                    // Simplifies to the assertion's start time minus the EPT stop
                                    // time.
                                    power_off_time = (power_device_off_time - (power_device_off_time - first_field_absent_time.dStartTime)) - test_3_qiMsg.dStopTime;
                                }
                                else
                                {
                                    // Falls back to the last sample time when no assertion passed.
                                    power_off_time = (power_device_off_time - test_3_qiMsg.dStopTime);
                                }
                                if (power_off_time >= 0.032)
                                {
                                    test_2.UpdateTestResult(TestResult.PASS);
                                    test_2.UpdateTestDesc("T_nextping is > 32ms");
                                }
                                else
                                {
                                    // Under the limit here is Error, not FAIL.
                                    test_2.UpdateTestResult(TestResult.Error);
                                    test_2.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                                // Anchored to the EPT packet, since no ping packet was found.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_2, test_3_qiMsg.GlobalPktIndex, test_3_qiMsg.dStartTime, test_3_qiMsg.dStartTime);
                            }
                            else
                            {
                                // No disabled phase means the ping cannot be measured, so test_2
                                // is a FAIL.
                                test_2.UpdateTestResult(TestResult.FAIL);
                                test_2.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        // Added last, after test_1 and test_3.
                        qITest.AddTest(test_2, true);
                    }
                    else
                    {
                        // The last DATA entry was null, so only test_1 is recorded.
                        test_1.UpdateTestResult(TestResult.Error);
                        test_1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(test_1, true);
                    }
                }
                else
                {
                    // Without a power-transfer DATA phase, only test_1 is reported.
                    test_1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    test_1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(test_1, true);
                }

                //--------------------------------------
            }
            catch (Exception ex)
            {
                // Logs the test id and exception; sub-tests already added stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{testCase.TestId} --> ValidateTest()" + ex);
            }


            return _retvalue;
        }
        #endregion Public Methods

        /// <summary>
        /// Supplies waitforvalidMsgs with one DATA element and the EPT/if prompt texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.DATA, false, 1, msgDecodedEnum: MsgDecodedEnum.USER_ENUM_VALUE, reqValue: null);
            statusMessageElement.strReceivedExpData = $"Tester sent EPT/if data packet.";
            // Tells the user to adjust the coil while the packet has not arrived.
            statusMessageElement.strNotreceivedExpData = $"Tester yet to send EPT/if data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
