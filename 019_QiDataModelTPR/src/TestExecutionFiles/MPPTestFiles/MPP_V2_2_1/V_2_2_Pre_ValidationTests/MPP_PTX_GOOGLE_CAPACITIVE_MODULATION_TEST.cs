using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.V_2_2_Pre_ValidationTests
{
    /// <summary>
    /// 	<para>MPP_PTX_GOOGLE_CAPACITIVE_MODULATION_TEST</para>
    ///     <para>This Test Case verifies that PTX can operate with a capacitive modulation PRX DUT.</para>
    /// </summary>
    public class MPP_PTX_GOOGLE_CAPACITIVE_MODULATION_TEST : TCExecutionAbstract
    {
        /// <summary>
        /// This Method runs before the execution of the Test case
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// This Method runs before the validation of the Test case
        /// </summary>
        /// <returns>Returns true</returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// This Method Executes the Test case
        /// </summary>
        /// <returns>Returns true, if execution is successfull</returns>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            //Start Capturing Messages
            ObjComm.Start_Service(testCase.TestId);

            // Load A41 coil
            if (this.testCase.TestResultObject.m_IsSelected == true)
            {
                // The coil value is shared by the test start, pad placement and validation helper,
                // so they must change together.
                uint Rx_ID = 24; //A31 = 8 ; A41 = 24
                //Update Id & Xid info
                ObjComm.startTestCase_MPP_25W((uint)TestId_25W.GOOGLE_CAPACITIVE_MODULATION_TEST, (CoilType)Rx_ID, MPP_TestCase_Phase_25W.eMPP_PTX_CPX_POW_REG_IDE_STRT, true, true, null);
                //Remove all the items from charging pad before starting the test case. Coil type is replaced to pulse Ping.
                ObjComm.Pol_UserInteractions(TestAction.TA_DoNothing, CoilType.A3, true, true, false);

                //placing the reference device
                ObjComm.Pol_UserInteractions(TestAction.TA_AddToPad, (CoilType)Rx_ID, true, true, false);

                //Wait till A17E testcase completes.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>(), 0));

                //Create validation helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.sub1, (CoilType)Rx_ID));
            }
            // The capture service is stopped even when the case is not selected.
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        /// <summary>
        /// This Method Validates the Test case
        /// </summary>
        /// <returns>Returns true, if validation is successfull</returns>
        public override bool ValidateTest()
        {
            bool ret = false;
            //validate capture messages
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds no sub-test results, so the re-applied result comes only
                // from TestResultObject itself.
                this.ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a validation helper, the case is reported as failed with a rerun hint.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return ret;
        }

        /// <summary>
        /// This Method Validate the sub tests
        /// </summary>
        /// <returns>Returns true, if validation is successfull</returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // No sub-tests are created or added, and the method always returns false.
            bool ret = false;

            return ret;
        }
    }
}
