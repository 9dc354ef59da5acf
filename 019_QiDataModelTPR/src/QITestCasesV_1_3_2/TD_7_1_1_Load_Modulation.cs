/*
 * Runs the load modulation case as three back-to-back captures of the power transfer phase and
 * judges each run by how long that phase lasted. ExecuteTestcase starts the tester service and
 * repeats the section start, move-to-communication and full-power interactions up to three times.
 * After each run it waits for the expected status messages and stores one QIvalidationhelper. An
 * operator skip stops the remaining runs and marks the case User_Cancel. ValidateTest later turns
 * the stored helpers, in run order, into three numbered subtests through ptPhaseCheckFor30sec. The
 * helper list is the only state passed between the two steps, so ExecuteTestcase must finish
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_7_1_1_Load_Modulation
    /// </summary>
    public class TD_7_1_1_Load_Modulation : iTestCase
    {
        /// <summary>
        /// testcase object for test case information
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// OBject for tester communication
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// list of Validation objects
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// TD_7_1_1_Load_Modulation
        /// </summary>
        public TD_7_1_1_Load_Modulation()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Execute Actual Test case 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool isPassed = false;

            // The channel-to-count map is built once and passed unchanged to the data-logging
            // setup before the second and third runs; the first run is not preceded by that setup.
            Dictionary<MeasurementChannels, int> testfilecunts = new Dictionary<MeasurementChannels, int>();
            testfilecunts.Add(MeasurementChannels.VRECT_PRIMARY, 1000);
            testfilecunts.Add(MeasurementChannels.IRECT_PRIMARY, 1000);
            testfilecunts.Add(MeasurementChannels.VRECT_MULTICOIL, 4378);
            testfilecunts.Add(MeasurementChannels.IRECT_MULTICOIL, 4378);
            // Start_Service runs before the selection check and Stop_Service after it, so the
            // service is started and stopped even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                if(testCase.TestResultObject.m_IsSelected)
                {
                    string msg = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase ot not," + Environment.NewLine + "Update PASS if enters. else FAIL";
                    string passmsg = "Pass if enteres into Power Transfer Phase as FAIL ";
                    // Each run starts the Power_Transfer_Phase section on the validation coil,
                    // moves to the communication phase with the CV+ coil and raises full power on
                    // the validation coil; all three runs repeat this exact sequence.
                    ObjComm.StartTestCase_V_1_3(0, CoilType.COIL_VALIDATION_JAVAD_WLPC, SectionID.Power_Transfer_Phase, false, true, null, false);
                    ObjComm.Pol_UserInteractions(TestAction.TransToCommPhaseViaMove, CoilType.COIL_TPR_CVPLUS);
                    ObjComm.Pol_UserInteractions(TestAction.TransToFullWattPower, CoilType.COIL_VALIDATION_JAVAD_WLPC);
                    // Every wait uses the three-minute delay and the status set from
                    // AddStatusMsgs. CommonHelper.IsSkip_testCase is read only after the wait
                    // returns.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // A skip at the first run ends the case with no helper stored, so validation
                    // later sees an empty list.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.User_Cancel);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at 1st run", 1);
                    }
                    else
                    {
                        // Getupdatedmsgs is read right after the wait, so each helper holds the
                        // messages of its own run; all three helpers use the same subtest enum and
                        // coil.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_7_1_1_Load_modulationnew1, CoilType.COIL_VALIDATION_JAVAD_WLPC));



                        //DATALOG
                        ObjComm.objTester.ObjTesterAPI.DMAEnableConfig(testfilecunts, 0, 60, 3000);
                        //Run2-------------------------------------------------
                        ObjComm.StartTestCase_V_1_3(0, CoilType.COIL_VALIDATION_JAVAD_WLPC, SectionID.Power_Transfer_Phase, false, true, null, false);
                        ObjComm.Pol_UserInteractions(TestAction.TransToCommPhaseViaMove, CoilType.COIL_TPR_CVPLUS);
                        ObjComm.Pol_UserInteractions(TestAction.TransToFullWattPower, CoilType.COIL_VALIDATION_JAVAD_WLPC);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // A skip at the second run leaves one helper and a skip at the third
                        // leaves two; either count falls short of the three that validation
                        // requires.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.User_Cancel);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at 2nd run", 1);
                        }
                        else
                        {
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_7_1_1_Load_modulationnew1, CoilType.COIL_VALIDATION_JAVAD_WLPC));
                            ObjComm.objTester.ObjTesterAPI.DMAEnableConfig(testfilecunts, 0, 60, 3000);
                            //Run3-------------------------------------------------
                            ObjComm.StartTestCase_V_1_3(0, CoilType.COIL_VALIDATION_JAVAD_WLPC, SectionID.Power_Transfer_Phase, false, true, null, false);
                            ObjComm.Pol_UserInteractions(TestAction.TransToCommPhaseViaMove, CoilType.COIL_TPR_CVPLUS);
                            ObjComm.Pol_UserInteractions(TestAction.TransToFullWattPower, CoilType.COIL_VALIDATION_JAVAD_WLPC);
                            ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            if (CommonHelper.IsSkip_testCase)
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.User_Cancel);
                                testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at 3rd run", 1);
                            }
                            else
                            {
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_7_1_1_Load_modulationnew1, CoilType.COIL_VALIDATION_JAVAD_WLPC));
                            }
                        }
                    }
                }
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isPassed;
        }

        /// <summary>
        /// Validating execuited test case and update test status.
        /// </summary>
        public bool ValidateTest()
        {
            bool isValidate = false;
            // The overall result copies TestList[0]. If fewer than three runs were captured, no
            // subtests are added and the result set by the validation is kept.
            isValidate = ValidateTest(testCase.TestResultObject);
            if (testCase.TestResultObject.TestList.Any())
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestList[0].TestResult);
            return isValidate;
        }
        /// <summary>
        /// Validating execuited test case and update test status.
        /// </summary>
        public bool ValidateTest(QITestResult qITest)
        {
            bool isValidate = false;

            // An exception in any check, for example from an empty message list inside
            // ptPhaseCheckFor30sec, is logged with the test id; subtests added before it remain on
            // the result.
            try
            {
                // More than two helpers means all three runs completed. Helpers 0, 1 and 2 become
                // subtests numbered 1, 2 and 3 in run order. With fewer helpers, the parent result
                // gets Tester_ErrorHandling and no subtests are added.
                if (qIvalidationhelpers.Count > 2)
                {
                    QITestResult qITestData = new QITestResult("TD_7_1_1(1): Establish_Communication_with_BSUT_and_Regulate_Vr(8.5V)", 1);
                    ptPhaseCheckFor30sec(qIvalidationhelpers[0], qITestData);
                    qITest.AddTest(qITestData);

                    QITestResult qITestData1 = new QITestResult("TD_7_1_1(2): Establish_Communication_with_BSUT_and_Regulate_Vr(8.5V)", 2);
                    ptPhaseCheckFor30sec(qIvalidationhelpers[1], qITestData1);
                    qITest.AddTest(qITestData1);

                    QITestResult qITestData2 = new QITestResult("TD_7_1_1(3): Establish_Communication_with_BSUT_and_Regulate_Vr(8.5V)", 3);
                    ptPhaseCheckFor30sec(qIvalidationhelpers[2], qITestData2);
                    qITest.AddTest(qITestData2);
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.Tester_ErrorHandling);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-> ValidateTest()" + ex); }
            return isValidate;
        }

        /// <summary>
        /// Validation method to check BSUT entered and maintained or not atleast for 30sec.
        /// </summary>
        public bool ptPhaseCheckFor30sec(QIvalidationhelper qIvalidationhelper, QITestResult itest)
        {
            bool isValidate = false;

            // Looks for the power transfer phase among the run's decoded phases. If none is found,
            // the subtest becomes a tester error rather than a FAIL, because there is nothing to
            // time.
            QIPhaseControl powerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NONE);
            if (powerTransferPhase != null)
            {
                double dTimeLapse = 0;
                // The duration runs from the start time of the phase's first message to the stop
                // time of its last. First and Last throw on an empty message list, and the
                // caller's try block catches that.
                dTimeLapse = powerTransferPhase.qIMsgs.Last().dStopTime - powerTransferPhase.qIMsgs.First().dStartTime;
                // 30 - 0.5 gives a 29.5 threshold, half a second under the 30 seconds named in the
                // description. A phase from 2.0 to 31.7 lasts 29.7 and passes; one from 2.0 to
                // 31.4 lasts 29.4 and fails.
                if (dTimeLapse > (30 - 0.5))
                {
                    itest.UpdateTestResult(TestResult.PASS);
                    itest.UpdateTestDesc("BSUT maintained Power Transfer Phase for 30sec");
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("BSUT failed to maintain Power Transfer Phase for atleast 30sec");
                }
            }
            else
            {
                itest.UpdateTestResult(TestResult.Tester_ErrorHandling);
                itest.UpdateTestDesc("BSUT failed to enter into Power Transfer Phase");
            }

            return isValidate;
        }

        /// <summary>
        /// Adding statusmessages
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMessages = new List<StatusMessageElement>();
            // The single expected element is a Configuration message flagged PTx_Not_Enter; its
            // two texts are shown to the operator depending on whether that message has arrived
            // yet.
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.PTx_Not_Enter)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT, keep coil atleast 30 Secs"
            };
            sme1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil";
            lststatusMessages.Add(sme1);
            // 4 is passed as the message update count together with the one-element list.
            return new StatusMessage(lststatusMessages, 4);// mesg update count 
        }
    }
}
