/*
 * Runs plugfest cases 11 to 14 and a power-protocol case against an eP9215 coil. Each calls
 * startTestCase_MPP_25W with MPP_TestCase_Phase_25W.None and five arguments, and the five classes
 * differ only in the case number passed: 11, 12, 13, 14 and 1. ExecuteTestcase starts the service;
 * for a selected case it prompts the coil handling, waits with 10 and 600 and appends the returned
 * messages to qIvalidationhelpers; then it stops the service. ValidateTest reads the first stored
 * entry through ValidateSubTest, or marks the result Aborted with a rerun hint when nothing was
 * stored.
 */
using AppFrameWork;
using PelvoTec;
using System.Collections.Generic;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.V_2_2_Pre_ValidationTests
{
    /// <summary>
    /// Case 11 passes 11 as the case number.
    /// </summary>
    public class MPP_PTX_PLUGFEST_TC_11 : TCExecutionAbstract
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
            // Start_Service precedes the selection check, so the service runs even for an
            // unselected case until Stop_Service below.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                // Phase None is used here, where the thermal cases pass Enegotiation_Thermal. Only
                // five arguments are given.
                var test = ObjComm.startTestCase_MPP_25W(11, iCoilType, MPP_TestCase_Phase_25W.None, true, true);
                // The eP5035 prompt runs before the eP9215 placement prompt, and both finish
                // before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                // Passes 10 and 600. The starting count is iFWmsupdateCount as read at this call.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));

                // The messages returned after the wait are wrapped with ComplianceSubtestEnum.NONE
                // and the coil type as the entry ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, iCoilType));


            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // Guards index 0: an empty list goes to the Aborted branch.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Aborted with a setup-and-rerun description when no messages were stored.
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
    /// Case 12 passes 12 as the case number and is otherwise the same as case 11.
    /// </summary>
    public class MPP_PTX_PLUGFEST_TC_12 : TCExecutionAbstract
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
            // The service is opened for this test ID and closed at the end whether or not the case
            // is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                // Passes case number 12 with phase None and the two true flags.
                var test = ObjComm.startTestCase_MPP_25W(12, iCoilType, MPP_TestCase_Phase_25W.None, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                // The count baseline is read after both coil prompts have run.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));

                // One entry per run; ValidateTest grades only element 0.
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
                // After ValidateSubTest, the result object's own TestResult is submitted again.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when capture stored nothing, for example an unselected case.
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
    /// Case 13 passes 13 as the case number and is otherwise the same as case 11.
    /// </summary>
    public class MPP_PTX_PLUGFEST_TC_13 : TCExecutionAbstract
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
            // The service starts and stops for the same test ID on both paths.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                // Passes case number 13, phase None and two true flags.
                var test = ObjComm.startTestCase_MPP_25W(13, iCoilType, MPP_TestCase_Phase_25W.None, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                // Passes 10 and 600, with an empty StatusMessage marked NotTested.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));

                // Appends what Getupdatedmsgs returns after the wait.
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
                // Only the first captured entry reaches ValidateSubTest.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty capture list sets Aborted and a rerun description.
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
    /// Case 14 passes 14 as the case number and is otherwise the same as case 11.
    /// </summary>
    public class MPP_PTX_PLUGFEST_TC_14 : TCExecutionAbstract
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
            // Start_Service runs before the selection check, and Stop_Service after it.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                // Passes case number 14 with phase None.
                var test = ObjComm.startTestCase_MPP_25W(14, iCoilType, MPP_TestCase_Phase_25W.None, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                // The count baseline comes from iFWmsupdateCount after the eP9215 placement
                // prompt.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));

                // The single stored entry is tagged ComplianceSubtestEnum.NONE and eP9215.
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
                // Hands element 0 to ValidateSubTest, then re-submits the current TestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Aborted with a rerun hint when ExecuteTestcase stored no entry.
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
    /// Runs the power-protocol case with 1 as the case number, using the same phase None sequence
    /// as the plugfest cases.
    /// </summary>
    public class MPP_PTX_POW_PROTOCOL_TEST_CASE : TCExecutionAbstract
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
            // The service is started for the test ID before the selection flag is read.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                // Passes case number 1, the eP9215 coil and phase None, with five arguments.
                var test = ObjComm.startTestCase_MPP_25W(1, iCoilType, MPP_TestCase_Phase_25W.None, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                // Passes 10 and 600, with the starting count read after both coil prompts.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));

                // This entry is what ValidateTest checks for and reads at index 0.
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
                // The first captured entry is validated, then the result object's TestResult is
                // submitted again.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no captured entry the case is marked Aborted and the description asks for a
                // rerun.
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
