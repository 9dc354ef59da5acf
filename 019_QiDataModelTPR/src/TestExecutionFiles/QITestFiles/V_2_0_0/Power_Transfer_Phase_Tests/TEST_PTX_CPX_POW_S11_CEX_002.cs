/*
 * Drives a standard power transfer session on the tester, captures the decoded packet stream, then
 * checks that stream for a power transfer phase and for the spacing between Control Error packets.
 * ExecuteTestcase must run before ValidateTest, because it is the only place that fills
 * qIvalidationhelpers, the list ValidateTest reads. If nothing was captured, ValidateTest reports
 * FAIL with a rerun hint. Otherwise ValidateSubTest writes up to two sub-results onto the test's
 * result object. AddStatusMsgs supplies the condition the capture wait uses.
 */
using System;
using System.Collections.Generic;
using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// The framework calls each override through TCExecutionAbstract, so the order of calls comes
    /// from the base class and not from this class.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_CEX_002 : TCExecutionAbstract
    {
        /// <summary>
        /// No preparation is done before execution for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returning true lets validation go ahead unconditionally.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The return value stays false whatever happens. The real output is the capture placed in
        /// qIvalidationhelpers for ValidateTest to read.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is opened here and closed by Stop_Service on both paths, so an
            // unselected case still opens and closes it.
            this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Ensuring TP is active
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The case is started on the tester before the operator is prompted to start and
                // then to place the coil, and the prompts follow in that order.
                ObjComm.StartTestCase_V_1_3(2, CoilType.StandardPowerTransfer, SectionID.qiSectionUnknown, false, true, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.STARTTESTCASE, CoilType.StandardPowerTransfer, true);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_TXCOIL, CoilType.StandardPowerTransfer);
                // Waits against the condition built by AddStatusMsgs, bounded by the one-minute
                // delay. The update count is read when the call is made.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is added per run, which is why ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }

        /// <summary>
        /// With an empty qIvalidationhelpers, because the case was not selected or nothing was
        /// captured, the overall result is FAIL. Otherwise the result comes from the sub-results
        /// ValidateSubTest adds.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if(qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult
                    (testCase.TestResultObject.TestResult);
            }
            else
            {
                //Could not capture complete messages, verify setup and re-run
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        /// <summary>
        /// Sub-result A records whether a second Control Error packet appeared, and B records the
        /// spacing between the first two. B is added only when at least two exist. Exceptions are
        /// logged and swallowed, so sub-results already added stay in place and false is still
        /// returned.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult qiRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase", (int)ComplianceSubtestEnum.A);
                QITestResult qiRes1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Timing between Control Error packets", (int)ComplianceSubtestEnum.B);
                // Verify Power Transfer Phase
                double ctrlErr_interval = 0;
                // A null phase means no power transfer phase was found in the capture, and
                // sub-result A becomes FAIL.
                QIPhaseControl pod = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (pod != null)
                {
                    //do analysis for  Timing between Control Error packets
                    pod = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Control_Error);
                    // pod now holds the phase that GetMaxPhaseMsgs picked for Control Error
                    // packets. FindAll keeps the order of its message list, so [0] and [1] are the
                    // first two such packets.
                    var ctrlErrpkts = pod.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error);
                    // Two or more packets mean the tester did send a second one. A is then marked
                    // TEST_NORESULT rather than PASS, and the timing check runs.
                    if (ctrlErrpkts.Count > 1)
                    {
                        //"Tester sent second Control Error packet"
                        qiRes.UpdateTestResult(TestResult.TEST_NORESULT);
                        qiRes.UpdateTestDesc("Tester sent second Control error packets", -1);
                        qITest.AddTest(qiRes);

                        // Measured from start to start. For example, starts at 10.000 and 11.8275
                        // give 1.8275, which lies inside the open window (1.826, 1.829) and
                        // passes; an interval of exactly 1.829 fails.
                        ctrlErr_interval = ctrlErrpkts[1].dStartTime - ctrlErrpkts[0].dStartTime;
                        if (ctrlErr_interval > 1.826 &&
                            ctrlErr_interval < 1.829)
                        {
                            //do analysis for Timing between Control Error packets
                            qiRes1.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            // Test Failed
                            qiRes1.UpdateTestResult(TestResult.FAIL);
                        }
                        //"Measured T_interval is 1.8s, Limits (1,828 ± 0.1)ms"
                        qiRes1.UpdateTestDesc("Measured T_interval is " + StaticHelpers.FormatTime(ctrlErr_interval) + ", Limits (1,828 ± 0.1)ms", -1);
                        // The mapped span runs from the first packet's start to the second
                        // packet's stop, keyed on the first packet's global index.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiRes1, ctrlErrpkts[0].GlobalPktIndex, ctrlErrpkts[0].dStartTime, ctrlErrpkts[1].dStopTime);
                        qITest.AddTest(qiRes1);
                    }
                    else
                    {
                        //"Tester cannot send second Control Error packet"
                        qiRes.UpdateTestResult(TestResult.PASS);
                        // With zero or one Control Error packet, A passes and no timing sub-result
                        // is produced.
                        qiRes.UpdateTestDesc("Tester cannot send second Control error packet", -1);
                        qITest.AddTest(qiRes);
                    }
                }
                else
                {
                    //"BSUT couldn't enter Power Transfer Phase."
                    qiRes.UpdateTestResult(TestResult.FAIL);
                    qiRes.UpdateTestDesc("BSUT couldn't enter Power Transfer Phase.", -1);
                    qITest.AddTest(qiRes);
                }
            }
            catch (Exception ex)
            {
                // Only the debug log records the exception, and the caller just sees false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one element watching for Control_Error,
        /// with operator text for when it is seen and when it is not. The second StatusMessage
        /// argument equals the number of elements added, here 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Attempt to Establish communication with BSUT
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement sm1e = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.INCORRECT);
            sm1e.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sm1e.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(sm1e);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
