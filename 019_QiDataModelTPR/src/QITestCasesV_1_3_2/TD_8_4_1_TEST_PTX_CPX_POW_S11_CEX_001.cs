/*
 * Runs one tester check in subsection 8.4.2 on the WPC coil and then judges the captured traffic.
 * ExecuteTestcase starts the session. Only if the case is selected does it start test 1, step the
 * user in and out, wait for the status messages built by AddStatusMsgs and store the captured
 * messages in a QIvalidationhelper. ValidateTest() must run after ExecuteTestcase, because it
 * reads the first stored helper. It passes that helper to the two-argument ValidateTest, which
 * finds the power transfer phase, measures the gap between its first two control error packets and
 * adds both subresults to the case result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_1_TEST_PTX_CPX_POW_S11_CEX_001 : iTestCase
    {
        #region properties
        /// <summary>
        /// Tester communication object obtained in the constructor from GetTesterCommCfgObject;
        /// session control, capture and helper lookups all go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Left null by the constructor, so testCase must be set before ExecuteTestcase, which
        /// reads its TestId and TestResultObject.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// One entry is added per selected execution; validation reads only element 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region public properties

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion

        #region construct and execute

        /// <summary>
        ///  Constructor Init member variables
        /// </summary>
        public TD_8_4_1_TEST_PTX_CPX_POW_S11_CEX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute Testcase Key Steps and validate and finally mapping data to result object
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool fnretval = false;

            // The session is started even for an unselected case, and Stop_Service at the end runs
            // on both paths.
            ObjComm.Start_Service(testCase.TestId, null, false); // to Start,Prepare and Run the Session
            // An unselected case adds no helper, so ValidateTest() later takes its
            // insufficient-messages branch.
            if (testCase.TestResultObject.m_IsSelected)
            {

                // Test number 1 of subsection 8_4_2; the sibling cases in this folder pass 2 and 4
                // with the same section.
                ObjComm.StartTestCase_V_1_3(1, CoilType.WPC, SectionID.Subsection_8_4_2);

                // Step-into and then step-out, in that order, before waiting for traffic.
                ObjComm.Pol_UserInteractions(TestAction.STEPINTO, CoilType.WPC);
                ObjComm.Pol_UserInteractions(TestAction.STEPOUT, CoilType.WPC);

                // Waits using the default timeout and the one-minute delay for the elements
                // described by AddStatusMsgs, then wraps whatever Getupdatedmsgs returns with a
                // default subtest value.
                ObjComm.waitforvalidMsgs(Host.DefaultTimeout, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.WPC));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);    // to Stop Current Test Session
            return fnretval;
        }

        /// <summary>
        /// Validate and Update the result for single Testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool fnretval = false;
            // A missing capture is reported on the case result instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                fnretval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back through UpdateTestResult
                // after the subresults have been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return fnretval;
        }

        #endregion

        #region validation

        /// <summary>
        /// Validate the all the results of a test case
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool fnretval = false;
            try
            {
                // Subresult 1 covers the phase and subresult 2 covers the control error packet
                // timing.
                QITestResult TestD_8_4_1 = new QITestResult("TD_8_4_1 : Verify Power Transfer Phase", 1);
                QITestResult TestD_8_4_1b = new QITestResult("TD_8_4_1 : Verify Timing between Control Error packets", 2);

                QIPhaseControl qIPase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 2);

                if (qIPase_PT != null)
                {
                    // When the phase is found, subresult 1 is recorded as INCONCLUSIVE without a
                    // description.
                    TestD_8_4_1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(TestD_8_4_1, true);

                    // The first and second control error packets of the phase are fetched by
                    // occurrence numbers 1 and 2.
                    AppFrameWork.QIMsg qIMsginitial = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPase_PT, MsgType.CTL_error_packet, 1);
                    AppFrameWork.QIMsg qIMsgfinal = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPase_PT, MsgType.CTL_error_packet, 2);
                    double measureTime = 0;
                    if (qIMsginitial != null & qIMsgfinal != null)
                    {
                        // The gap is in seconds, which the 799.8–800 ms limit text shows. Math.Abs
                        // keeps it positive if the second lookup returns the earlier packet.
                        measureTime = Math.Abs(qIMsgfinal.dStartTime - qIMsginitial.dStartTime);
                        // Open window (0.7998, 0.8): a gap of 0.7999 s gives INCONCLUSIVE, while
                        // exactly 0.8 s or 0.7998 s falls outside and is marked
                        // FAILEDDUETOINSUFFICIENTMESSAGES.
                        if (measureTime > 0.7998 && measureTime < 0.8)
                            TestD_8_4_1b.UpdateTestResult(TestResult.INCONCLUSIVE);
                        else
                            TestD_8_4_1b.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                        TestD_8_4_1b.UpdateTestDesc("TPR set timing  between " + qIMsginitial.msgType + " and " + qIMsgfinal.msgType + " data packets is " + StaticHelpers.FormatTime(measureTime, Units.MILLI) + " at " + StaticHelpers.FormatTime(qIMsginitial.dStartTime, Units.MILLI) + ", Limit:[799.8 ms ~ 800 ms]");
                        // Links subresult 2 to the first packet's global index and to both start
                        // times.
                        CommonHelper.Map_TestResult_Index_Timing(TestD_8_4_1b, qIMsginitial.GlobalPktIndex, qIMsginitial.dStartTime, qIMsgfinal.dStartTime);
                    }
                    else
                    {
                        // Without both packets there is no gap to measure.
                        TestD_8_4_1b.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                        TestD_8_4_1b.UpdateTestDesc("TPR unable to send Expected messages, verify capture and re-run if required");
                    }
                    qITest.AddTest(TestD_8_4_1b, true);
                }
                else
                {
                    TestD_8_4_1.UpdateTestResult(TestResult.PASS);
                    TestD_8_4_1.UpdateTestDesc("Tester unable to send atleast two CE packets.");
                    qITest.AddTest(TestD_8_4_1, true);
                }

            }
            catch (Exception ex)
            {
                // An exception is only logged with the test id; any subresults already added to
                // qITest stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAndDisplay, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return fnretval;
        }

        #endregion

        #region support functions


        /// <summary>
        /// Add Messages of SM along with description
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> ListOfStatusElemnts = new List<StatusMessageElement>();
            // The single expected element is a control error packet; the two strings are what is
            // shown once it is received and while it is still missing.
            StatusMessageElement elementCommunication = new StatusMessageElement(MsgType.CTL_error_packet, false, 1, MsgDecodedEnum.Iprms);
            elementCommunication.strReceivedExpData = "Tester establishes Communication with BSUT.";
            elementCommunication.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ListOfStatusElemnts.Add(elementCommunication);

            return new StatusMessage(ListOfStatusElemnts, 1);
        }

        #endregion
    }
}
