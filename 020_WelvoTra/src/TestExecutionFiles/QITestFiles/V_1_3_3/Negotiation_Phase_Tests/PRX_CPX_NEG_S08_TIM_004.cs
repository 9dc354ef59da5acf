/*
 * Runs a negotiation-phase test on a TPT and then checks how soon an RP data packet follows the
 * last RP status assertion. ExecuteTestcase drives the run and stores the captured messages in
 * qIvalidationhelpers. ValidateTest hands only the first entry to ValidateSubtest. That method
 * takes a message span requested for the calibration phase with PTX_RPREQ_RP and finds the latest
 * PRU_RPSTAT assertion logged before the span. It then records one timing sub-result on the test
 * result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using JSONMapperEngine;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S08_TIM_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the negotiation-phase check flag on ModuleHelperTPT.testSpecificPhaseCheck at
        /// construction, before any run.
        /// </summary>
        public PRX_CPX_NEG_S08_TIM_004()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool res = false;

            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the negotiation section with 18 passed directly as the transition
                // argument, plus 1 and coil A11.
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase, 18, 1, CoilType.Coil_A11);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(
                                  new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                  ComplianceSubtestEnum.NA,
                                  testCase.TestResultObject.TestCoilType));

            }
            // The service is stopped whether or not the test was selected, and res stays false.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return res;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // The bool from ValidateSubtest is ignored because the results arrive through
                    // the result object.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {

                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

                    return res;
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Manual, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }

            return res;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            return new StatusMessage(statusMessageElements, MessageHierarchy.TestCase_Level);
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            QITestResult Test_RP_timeout = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: RP data packet timeout verification", 1);
            try
            {
                AssersionMsg m = null;
                var calibToShutdown = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Calibration_Phase, MsgType.PTX_RPREQ_RP, true);
                // A null span, a null message list and an empty list all fail this
                // null-conditional comparison and land in the else branch.
                if (calibToShutdown?.qIMsgs?.Count > 0)
                {
                    ModuleHelperTPT.Map_TestResult_Index_Timing(Test_RP_timeout, calibToShutdown.qIMsgs.First().GlobalPktIndex,
                       calibToShutdown.qIMsgs.First().dStartTime,
                       calibToShutdown.qIMsgs.Last().dStopTime);

                    // Takes the last PRU_RPSTAT assertion that starts before the span's first
                    // message. If FWassersionMsgs is null, m stays null and no sub-result is
                    // added. If the list has no match, Last() throws on the empty list and the
                    // catch block records FAIL.
                    m = QiPktData.FWassersionMsgs?.FindAll(x => x.msgType == MsgType.PRU_RPSTAT && x.dStartTime < calibToShutdown.qIMsgs.First().dStartTime)
                        ?.Last();

                    if (m != null)
                    {
                        // The first RP request in the span is the one that gets timed.
                        var rpReq = calibToShutdown.qIMsgs.Find(x => x.msgType == MsgType.PTX_RPREQ_RP);

                        if (rpReq != null)
                        {
                            // The gap is compared with 20, which the descriptions state as
                            // seconds, and 20 itself passes. For example, an assertion at 100.0
                            // and a request at 118.5 give 18.5 and PASS, while a request at 121.0
                            // gives 21.0 and FAIL.
                            var tDiff = rpReq.dStartTime - m.dStartTime;
                            // Maps the result to the RP request itself, after the span-wide
                            // mapping set above.
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_RP_timeout, rpReq, "");
                        
                            if (tDiff <= 20)
                            {
                                Test_RP_timeout.UpdateTestDesc("TPT logged an RP data packet within 20 seconds ", -1);
                                Test_RP_timeout.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                Test_RP_timeout.UpdateTestDesc("TPT did't logged RP data packet within 20 seconds", -1);
                                Test_RP_timeout.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            Test_RP_timeout.UpdateTestResult(TestResult.FAIL);
                            Test_RP_timeout.UpdateTestDesc("TPT failed to log RP data packets", -1);
                        }

                        testobj.AddTest(Test_RP_timeout, true);
                    }

                }
                else
                {
                    Test_RP_timeout.UpdateTestResult(TestResult.FAIL);
                    Test_RP_timeout.UpdateTestDesc("TPT failed to log RP data packet", -1);
                    testobj.AddTest(Test_RP_timeout, true);
                }
            }
            catch (Exception exp)
            {
                // Any exception, including the empty Last() case, marks the timing check FAIL and
                // adds it before logging.
                Test_RP_timeout.UpdateTestResult(TestResult.FAIL);
                testobj.AddTest(Test_RP_timeout, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Manual, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }

            return res;
        }

        #region KEEP THESE EMPTY
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// ValidateTest never calls this override; it calls the lowercase-t ValidateSubtest above.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;

        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        #endregion
    }
}
