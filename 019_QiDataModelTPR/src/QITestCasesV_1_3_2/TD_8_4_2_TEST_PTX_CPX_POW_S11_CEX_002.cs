/*
 * Runs test 2 of subsection 8.4.2 on the WPC coil and checks that the tester sent more than one
 * control error packet during power transfer. ExecuteTestcase starts the session and, for a
 * selected case only, starts the test, steps the user in and out, waits for the AddStatusMsgs
 * elements and stores the capture in a QIvalidationhelper. ValidateTest() then passes the first
 * stored helper to the two-argument overload. That overload records one subresult on the case
 * result, or marks the case as failed for insufficient messages when nothing was captured.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_2_TEST_PTX_CPX_POW_S11_CEX_002 : iTestCase
    {
        #region properties
        /// <summary>
        /// Communication object obtained in the constructor; used for the session, capture and
        /// phase lookups.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before ExecuteTestcase, since the constructor leaves
        /// it null.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest() uses only the first entry.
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
        public TD_8_4_2_TEST_PTX_CPX_POW_S11_CEX_002()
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

            // The session starts whether or not the case is selected, and it is stopped on both
            // paths.
            ObjComm.Start_Service(testCase.TestId, null, false); // to Start,Prepare and Run the Session
            // When the case is not selected, no capture is stored and validation reports
            // insufficient messages.
            if (testCase.TestResultObject.m_IsSelected)
            {

                // Test number 2 in the same subsection used by the sibling cases.
                ObjComm.StartTestCase_V_1_3(2, CoilType.WPC, SectionID.Subsection_8_4_2);

                ObjComm.Pol_UserInteractions(TestAction.STEPINTO, CoilType.WPC);
                ObjComm.Pol_UserInteractions(TestAction.STEPOUT, CoilType.WPC);

                // Waits for the control error packet element from AddStatusMsgs, with the default
                // timeout and the one-minute delay, before reading the updated messages.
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
            // No stored capture means the case result itself is failed with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                fnretval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back after the subresult has been
                // added.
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
            QITestResult TestD_8_4_2 = null;
            try
            {
                TestD_8_4_2 = new QITestResult("TD_8_4_2 : Verify Power Transfer Phase", 1);

                double Total_Power_trasferd = 0;
                QIPhaseControl qIPase_PT = null;

                // This lookup only decides whether a power transfer phase exists; the phase that
                // is counted is fetched on the next step.
                qIPase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

                if (qIPase_PT != null)
                {
                    // The counting uses the power transfer phase returned by GetMaxPhaseMsgs for
                    // control error packets, which replaces the first lookup.
                    qIPase_PT = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.CTL_error_packet);
                    List<QIMsg> CountCE = qIPase_PT.qIMsgs.FindAll(x => x.msgType == MsgType.CTL_error_packet);
                    // Example: two control error packets in that phase give Count 2 and PASS,
                    // while a single packet gives INCONCLUSIVE.
                    if (CountCE.Count > 1)
                    {
                        TestD_8_4_2.UpdateTestResult(TestResult.PASS);
                        TestD_8_4_2.UpdateTestDesc("Tester sent second Control error packets");
                    }
                    else
                    {
                        TestD_8_4_2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        TestD_8_4_2.UpdateTestDesc("Tester cannot send second Control error packet");
                    }
                    qITest.AddTest(TestD_8_4_2, true);
                }
                else
                {
                    // With no power transfer phase at all, the single subresult is recorded as
                    // insufficient messages.
                    TestD_8_4_2.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                    TestD_8_4_2.UpdateTestDesc("BSUT couldnot enter Power Transfer Phase.");
                    qITest.AddTest(TestD_8_4_2, true);
                }


            }
            catch (Exception ex)
            {
                // The exception is logged with the test id, and the subresult is added only if the
                // try block reached AddTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAndDisplay, testCase.TestId + " --> ValidateTest()" + ex);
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
            // One expected element, a control error packet, with the texts shown once it is
            // received and while it is still awaited.
            StatusMessageElement elementCommunication = new StatusMessageElement(MsgType.CTL_error_packet, false, 1, MsgDecodedEnum.Iprms);
            elementCommunication.strReceivedExpData = "Tester establishes Communication with BSUT.";
            elementCommunication.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ListOfStatusElemnts.Add(elementCommunication);
            return new StatusMessage(ListOfStatusElemnts, 1);
        }

        #endregion
    }
}
