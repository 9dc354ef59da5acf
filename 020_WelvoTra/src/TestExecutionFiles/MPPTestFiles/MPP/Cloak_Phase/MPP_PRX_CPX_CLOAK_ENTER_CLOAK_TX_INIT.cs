/*
 * Runs one compliance test that captures Qi message traffic and checks that the PRx enters cloak
 * when the PTx starts it. ExecuteTestcase starts the shared tester service, launches the test,
 * waits for fresh messages and stores them as one QIvalidationhelper. ValidateTest then passes the
 * first stored helper to ValidateSubTest. ValidateSubTest moves forward through the captured list
 * with a StInd cursor bounded by SpInd: frequency assertions, power transfer phase, ATN with
 * DSR/POLL, FSK Cloak, then the ASK Cloak answer and its timing. The five sub-results are reported
 * in a finally block, so early returns still report them.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT : TCExecutionAbstract
    {
        /// <summary>
        /// These assertion settings are copied from the captured test parameters at the start of
        /// each ValidateSubTest call and are only read within that call.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        public MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT()
        {
            // Takes the shared tester communication object; capture, message search and result
            // mapping all go through it and its obj_MPPhelper.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        #region  ExecuteTestcase

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {

            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget grows with the number of selected test cases: with three selected it
            // is three times the per-case constant.
            int iWaitTimeinSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType bistatic = CoilType.Bistatic_MPP_NFC;
            ObjComm.startTestCase_MPP((int)ComplianceTestCaseEnum.MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.HSK_MPPXXX, false, 0);

            //Wait till FWmsupdateCount toggles
            ObjComm.waitforvalidMsgs(10, iWaitTimeinSec, ObjComm.iFWmsupdateCount);
            // Only one helper is added here, holding the messages captured after the update count
            // moved; ValidateTest reads index 0 and reports INCOMPLETE if the list is empty.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, bistatic));
            ObjComm.Stop_Service(testCase.TestId);
            // bRetVal is never set, so this returns false; the capture reaches validation through
            // qIvalidationhelpers, not through the return value.
            return bRetVal;
        }
        #endregion

        #region ValidateTest
        public override bool PreValidationCheck()
        {

            bool bRetVal = true;

            return bRetVal;

        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the result held by testCase.TestResultObject after ValidateSubTest has
                // passed its sub-results to UpdateMainTestRes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }


            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;

            QITestResult itest1 = new QITestResult("Verify power transfer phase", 1);
            QITestResult itest2 = new QITestResult("Verify ATN and DSR/POLL", 2);
            QITestResult itest3 = new QITestResult("Verify FSK CLOAK", 3);
            QITestResult itest4 = new QITestResult("Verify ASK CLOAK", 4);
            QITestResult itest5 = new QITestResult("Verify Tptxcloak", 5);
            try
            {
                // StInd is the search cursor: each step moves it to the message it matched, so the
                // next search starts there, and SpInd bounds every search.
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool bRet = false;

                // A failed assertion check returns at once; the finally block still reports all
                // five sub-results, and the later ones stay as they were created.
                bRet = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!bRet)
                {
                    return bRetVal;
                }

                bRet = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!bRet)
                {
                    return bRetVal;
                }
                //Verify PRx enters power transfer phase
                (bRet, StInd) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, StInd, SpInd, false, isValidartionforCloak: true);
                // If the PRx never reaches power transfer, sub-results two to five are left
                // untouched.
                if (bRet)
                {

                    //Verify ATN and DSR/POLL
                    StInd = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest2, StInd, SpInd, Constants_MPP_TPT.PTphasePkts);

                    // The ATN check signals failure with -1, which ends the chain here.
                    if (StInd != -1)
                    {
                        // Looks between the cursor and SpInd for an FSK Cloak whose Mod_Index
                        // field decodes to 4.
                        QIMsg FSKCloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.FSK_Cloak, MsgDecodedEnum.Mod_Index, 4, out QIMsgElement _, StInd, SpInd, false);
                        if (FSKCloak != null)
                        {
                            itest3.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, FSKCloak, "PTx sent FSK Cloak at " + StaticHelpers.FormatTime(FSKCloak.dStartTime, Units.MILLI));
                            // The PRx answer must come within the 0.6 limit measured from the FSK
                            // Cloak, and its type and category are checked again on the returned
                            // message.
                            QIMsg ASKCloak = ObjComm.obj_MPPhelper.VerifyResponseWithTimeoutLimit(QiPktData, FSKCloak, 0.6, MsgCategory.MPP_MISC, MsgType.ASK_Cloak);
                            if (ASKCloak != null && ASKCloak.msgType == MsgType.ASK_Cloak && ASKCloak.msgCategory == MsgCategory.MPP_MISC)
                            {
                                VerifyReasonTptxcloak(itest4, itest5, FSKCloak, ASKCloak);
                            }
                            else
                            {
                                // Without a timely ASK Cloak, a PRx Poll after the cursor starts a
                                // search for a later PTx-initiated cloak attempt. With no Poll,
                                // both the reason check and the timing check fail.
                                QIMsg poll = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PRx_Poll, StInd, SpInd, false);
                                if (poll != null)
                                {
                                    // Rep only supplies the ordinal in the description. The loop
                                    // ends on the first successful attempt, or when an attempt
                                    // leaves the result INCOMPLETE or does not move StInd, so the
                                    // same search is not repeated.
                                    for (int Rep = 1; Rep < SpInd; Rep++)
                                    {
                                        itest4.UpdateTestDesc("PRx failed to send Cloak: PTx initiated for " + StaticHelpers.GetOrdinal(Rep) + " FSK Cloak at " + StaticHelpers.FormatTime(FSKCloak.dStartTime, Units.MILLI), -1);
                                        int oldInd = StInd;
                                        (bRet, StInd) = ObjComm.obj_MPPhelper.VerifyPTxInitiatesCloakPhase(QiPktData, itest4, StInd, SpInd);
                                        if (bRet)
                                        {
                                            // After a successful attempt, the FSK Cloak is
                                            // searched again from just after the previous one up
                                            // to the new cursor. The message at StInd is treated
                                            // as the PRx's ASK Cloak, and isRetryCase suppresses
                                            // the response text.
                                            FSKCloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.FSK_Cloak, MsgDecodedEnum.Mod_Index, 4, out QIMsgElement _, FSKCloak.iMsgInd + 1, StInd, false);
                                            VerifyReasonTptxcloak(itest4, itest5, FSKCloak, (QIMsg)QiPktData.allmgs[StInd], true);
                                            break;
                                        }

                                        if (itest4.TestResult == TestResult.INCOMPLETE || oldInd == StInd)
                                        {
                                            itest4.UpdateTestResult(TestResult.FAIL);
                                            itest4.UpdateTestDesc("[FAIL] PRx failed to send Cloak: PTx initiated", -1);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    itest4.UpdateTestResult(TestResult.FAIL);
                                    itest5.UpdateTestResult(TestResult.FAIL);
                                    itest4.UpdateTestDesc("[FAIL] PRx failed to send Cloak: PTx initiated", -1);
                                }
                            }
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.FAIL);
                            itest3.UpdateTestDesc("PTx failed to send Cloak: Coex Mitigation ", -1);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are only logged; the sub-results keep the state they had reached, and
                // the finally block still reports them.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, (new List<QITestResult> { itest1, itest2, itest3, itest4, itest5 }));
            }
            return bRetVal;
        }


        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }


        /// <summary>
        /// Grades the ASK Cloak's reason: a Mod_Index value of 6 passes, while a missing field or
        /// any other value fails. It then maps the message and passes both messages to the timing
        /// check.
        /// </summary>
        private void VerifyReasonTptxcloak(QITestResult AskReasonTest, QITestResult TptxCloaktest, QIMsg FSKCloak, QIMsg ASKCloak, bool isRetryCase = false)
        {
            try
            {
                QIMsgElement ifld = ObjComm.obj_MPPhelper.GetQIdecodedElement(ASKCloak.iMsgElements, MsgDecodedEnum.Mod_Index);
                if (ifld != null && ifld.DecodedVal == 6)
                    AskReasonTest.UpdateTestResult(TestResult.PASS);
                else
                {
                    AskReasonTest.UpdateTestResult(TestResult.FAIL);
                    AskReasonTest.UpdateTestDesc("PRx failed to send Cloak: PTx initiated", -1);
                }
                if (!isRetryCase)
                    AskReasonTest.UpdateTestDesc("PRx responded with ASK Cloak at " + StaticHelpers.FormatTime(ASKCloak.dStartTime, Units.MILLI), -1);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AskReasonTest, ASKCloak, "");

                VerifyTptxcloak(TptxCloaktest, FSKCloak, ASKCloak);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private void VerifyTptxcloak(QITestResult itest5, QIMsg FSKCloak, QIMsg ASKCloak)
        {
            try
            {
                // Message times are in seconds, so the gap is scaled to milliseconds. An FSK Cloak
                // ending at 2.100 s and an ASK Cloak starting at 2.450 s give 350 ms, which
                // passes; a start at 2.700 s gives 600 ms, which fails.
                double Tcloak = (ASKCloak.dStartTime - FSKCloak.dStopTime) * 1000;//ms
                if (Tcloak <= 500)
                    itest5.UpdateTestResult(TestResult.PASS);
                else
                    itest5.UpdateTestResult(TestResult.FAIL);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, FSKCloak.GlobalPktIndex, FSKCloak.dStopTime, ASKCloak.dStartTime, "Expected Limit: [<= 500ms] \n Measured Tptxcloak is " + StaticHelpers.FormatTime(Tcloak, Units.SECONDS));
                // The measurement is recorded whether the check passed or failed.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tptxcloak, FSKCloak.dStopTime, Tcloak, Measurement_Unit.Time, Measurement_Unit_Prefix.milli));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);


            }
        }


        #endregion
    }
}
