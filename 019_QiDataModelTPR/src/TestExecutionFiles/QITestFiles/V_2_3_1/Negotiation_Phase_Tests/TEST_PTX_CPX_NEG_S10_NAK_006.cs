/*
 * Runs this negotiation-phase test case against the tester on coil S6 and hands the checks to the
 * matching V_2_1 test class. ExecuteTestcase starts the service. If the case is selected, it
 * starts the test, drives placement and the operating phase, waits for the expected SRQ/en packet,
 * stores one helper of captured messages and stops the service. ValidateTest then passes that
 * helper to ValidateSubTest, which forwards it to the V_2_1 instance. The delegate is given this
 * object's testCase, ObjComm and helper collection inside ExecuteTestcase, so ExecuteTestcase must
 * run before validation.
 */
using System.Collections.Generic;
using System.Linq;
using TelroTraTPR;
using AppFrameWork;
using QiDataResultsModel;



namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S10_NAK_006:TCExecutionAbstract
    {
        #region Base class Implementation

        /// <summary>
        /// Delegate that does all sub-test validation; its framework members are only set inside
        /// ExecuteTestcase.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S10_NAK_006 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S10_NAK_006();
        private QISpecVersion SpecVer = QISpecVersion.QI_WPC_v2_3;

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool testSuccess = false;
            // Replaces the v2_3 value from the field initialiser, so StartTestCase_V_1_3 below
            // receives QI_WPC_v2_1.
            SpecVer = QISpecVersion.QI_WPC_v2_1;
            // Hands the delegate this object's test case, communication object and helper
            // collection, so the helpers added below are the ones it validates.
            testInstance.testCase = testCase;
            testInstance.ObjComm = ObjComm;
            testInstance.qIvalidationhelpers = qIvalidationhelpers;

            // The service starts before the selection check, so an unselected case still starts
            // and stops it without sending anything.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // wpc v1.3
                ObjComm.StartTestCase_V_1_3(52, CoilType.S6, SectionID.Negotiation_Phase,
                false, true, null, false,
                -1, true, 0,SpecVer: SpecVer);

                // Placement, the test start and the operating phase all use coil S6.
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.S6, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.OperatingPhase, CoilType.S6, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Exactly one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.S6));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // testSuccess is not changed here, so this returns false; the outcome is recorded
            // through TestResultObject during validation.
            return testSuccess;
        }

        public override bool ValidateTest()
        {
            bool testSuccess = false;
            // Assert whether any messages are received from tester
            if (qIvalidationhelpers.Count > 0)
            {
                testSuccess = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the same result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // An empty helper list means the case was unselected or nothing was captured, so
                // the case fails outright.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }
            return testSuccess;
        }

        //qi_vol2_part1_1.3.1_section_component_in_primary_coil_participatory_topology
        //qi_vol2_part1_1.3.1_section_component_in_secondary_coil_participatory_topology
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
        #endregion

        #region Status Messages implementation
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> negReq = new List<StatusMessageElement>();
            StatusMessageElement m = new StatusMessageElement(MsgType.CpmSrqPkt);
            m.strReceivedExpData = "Tester sent SRQ/en data packet.";
            m.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            negReq.Add(m);
            return new StatusMessage(negReq);
        }
        #endregion
    }
}
