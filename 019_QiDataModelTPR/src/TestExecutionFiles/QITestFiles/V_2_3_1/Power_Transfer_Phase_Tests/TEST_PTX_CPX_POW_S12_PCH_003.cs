/*
 * V_2_3_1 variant of the PTX_CPX_POW_S12_PCH_003 test, which runs its own execution sequence but
 * passes spec version 2.2.1 to the tester and leaves sub-test validation to the V_2_2_1 class of
 * the same name. On a selected result it starts the case on coil A11, enables resistive load
 * switching, sends a ping with the HPP_with_NFC coil, waits for idle on A11, then waits for a
 * Control Error message. The captured messages become the one validation helper that ValidateTest
 * reads.
 */
using System.Collections.Generic;
using TelroTraTPR;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using SQLiteORM;
using System.IO.Compression;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Power_Transfer_Phase_Tests;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S12_PCH_003 : TCExecutionAbstract
    {
        //Using the TC defaults/latest version TC class which has lesser changes.
        private V_2_2_1.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S12_PCH_003 testInstance = new V_2_2_1.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S12_PCH_003();
        /// <summary>
        /// Overwritten to SpecVer_2_2_1 at the start of ExecuteTestcase before it is ever passed
        /// on.
        /// </summary>
        private QISpecVersion SpecVer = QISpecVersion.SpecVer_2_3_1;

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // The tester is started with the 2.2.1 spec version, not 2.3.1.
            SpecVer = QISpecVersion.SpecVer_2_2_1;
            // The inner instance gets the same test case, communication object and helper list, so
            // its ValidateSubTest sees what this run captured.
            testInstance.testCase = testCase;
            testInstance.ObjComm = ObjComm;
            testInstance.qIvalidationhelpers = qIvalidationhelpers;
            #region Test Case
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            
            // When the result is not selected nothing is captured, and ValidateTest then reports
            // FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(TestcaseNo.PTX_CPX_POW_S12_PCH_003, CoilType.A11, SectionID.Power_Transfer_Phase, false, true, null, false, -1, true, 0, false, false, 1, SpecVer);
                #region testcase

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(true);
                ObjComm.Pol_UserInteractions(TestAction.SendPingAndSearchPower, CoilType.HPP_with_NFC);
                ObjComm.Pol_UserInteractions(TestAction.WaitForIdealMode, CoilType.A11);

                // Waits, with the five-minute timing value, for the message set built by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is added per run, which is why ValidateTest reads only index
                // 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.A11));
                #endregion testcase
            }
            // Stop_Service runs whether or not the result was selected.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            #endregion Test Case
            // Always false; the engine does not read this return value.
            return ret;
        }
        public override bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retval;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
        /// <summary>
        /// Expects one Control Error packet from the tester; the two texts are what is shown while
        /// it is missing and once it is received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> qIvalidationhelperReceivedData = new List<StatusMessageElement>();

            //Validate Proprietary message
            StatusMessageElement element = new StatusMessageElement(MsgType.PropCntlError, false, 1, MsgDecodedEnum.ControlError);
            element.strReceivedExpData = "Tester sent Control Error data packet.";
            element.strNotreceivedExpData = "Tester yet to send Control Error data packet, please adjust the coil!";
            qIvalidationhelperReceivedData.Add(element);

            return new StatusMessage(qIvalidationhelperReceivedData, 1);
        }
    }
}
