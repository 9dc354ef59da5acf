/*
 * Runs three MPP 25W thermal cases with an eP9215 coil. LPM case 3 passes only five arguments to
 * startTestCase_MPP_25W. Cases 5 and 6 pass 0 as the last argument and wait with 600 instead of
 * 5400. All three share the same execute flow: start the service; for a selected case, prompt the
 * eP5035 and eP9215 coil handling, wait for messages and append the returned messages to
 * qIvalidationhelpers; then stop the service. ValidateTest hands the first entry to
 * ValidateSubTest, or marks the case Aborted when the list is empty.
 */
using AppFrameWork;
using PelvoTec;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Thermal_requirements
{
    /// <summary>
    /// Case 3 for LPM uses the same EDS-response helper as the other case 3 classes. Its
    /// startTestCase_MPP_25W call leaves the parameters after the two flags to the called method.
    /// </summary>
    public class MPP_PTX_THERMAL_LPM_TC_3 : TCExecutionAbstract
    {
        #region Overrides of TCExecutionAbstract

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service runs for the test ID before the selection flag is read.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                // Passes case number 3, the eP9215 coil, the Enegotiation_Thermal phase and two
                // true flags.
                var test = ObjComm.startTestCase_MPP_25W(3, iCoilType, MPP_TestCase_Phase_25W.Enegotiation_Thermal,
                    true, true);
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                // Passes 10 and 5400. The starting count comes from iFWmsupdateCount as read at
                // this call, after the coil prompts.
                ObjComm.waitforvalidMsgs(10, 5400, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));
                // The wrapped messages become the single entry that ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, iCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // With nothing captured, indexing is skipped and the Aborted branch runs instead.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Sets Aborted and a description asking for a setup check and rerun.
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Creates one sub-result named from the spec test ID and the EDS check, with 1 as its
            // second argument.
            var test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EDS response parameter",
                1);

            try
            {
                MPP_PTX_THERMAL_TC3_Helper.TR1_ValidateEDSresponse(ObjComm, test1, QiPktData);
            }
            catch (System.Exception ex)
            {
                // Logs the exception and does not rethrow, so ValidateTest continues.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateSubTest: " + ex);
            }
            finally
            {
                // Attaches test1 with AddTest in finally, whether or not the helper threw.
                testobj.AddTest(new List<QITestResult>() { test1 }, true);
            }

            return false;
        }

        #endregion
    }


    /// <summary>
    /// Case 5 passes 5 as the case number and 0 as the last argument, and waits with 600 in place
    /// of 5400.
    /// </summary>
    public class MPP_PTX_25W_THERMAL_TC_5 : TCExecutionAbstract
    {
        #region Overrides of TCExecutionAbstract

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service starts before the selection check, matching the Stop_Service call after
            // it.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                var test = ObjComm.startTestCase_MPP_25W(5, iCoilType, MPP_TestCase_Phase_25W.Enegotiation_Thermal,
                    true, true, null, 0);
                // The eP5035 prompt comes before the eP9215 placement prompt.
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                // Uses 600 where the thermal cases 3 and 4 use 5400. The other arguments are the
                // same.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));

                // This single appended entry is what ValidateTest checks for.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, iCoilType));


            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Passes the first captured entry on, then re-submits the result object's current
                // TestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty capture list leads to Aborted plus a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return false;
        }

        #endregion
    }



    /// <summary>
    /// Case 6 matches case 5 except that it passes 6 as the case number.
    /// </summary>
    public class MPP_PTX_25W_THERMAL_TC_6 : TCExecutionAbstract
    {
        #region Overrides of TCExecutionAbstract

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started for the test ID, and Stop_Service closes it on both paths.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                // Passes case number 6 and 0 as the last argument.
                var test = ObjComm.startTestCase_MPP_25W(6, iCoilType, MPP_TestCase_Phase_25W.Enegotiation_Thermal,
                    true, true, null, 0);
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                // Passes 10 and 600, with the starting count taken from iFWmsupdateCount after the
                // coil prompts.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));

                // Appends the messages returned after the wait, tagged ComplianceSubtestEnum.NONE
                // and eP9215.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, iCoilType));


            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // Only element 0 is read when the list is not empty.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // The case is marked Aborted when ExecuteTestcase stored no entry.
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return false;
        }

        #endregion
    }









}
