/*
 * Executes a V_1_3 negotiation-phase compliance test and delegates the pass or fail decision to
 * the V_2_1 class of the same name. ExecuteTestcase shares its test case, communication object and
 * helper list with that wrapped instance, runs two operator dialogs for the air gap, and waits for
 * the SRQ/en packet. The messages gathered are stored as a single helper, which ValidateTest gives
 * to the wrapped ValidateSubTest. If no helper was stored, the test is reported NOT_EXECUTED with
 * a message asking for a re-run.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows;
using LordeLix;
using PacketModuleLib;
using TelbeTix;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Negotiation_Phase_Tests;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S10_ACK_007 : TCExecutionAbstract
    {
        /// <summary>
        /// Provides the validation logic; the fields it needs are assigned in ExecuteTestcase.
        /// </summary>
        V_2_1.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S10_ACK_007 testInstance = new V_2_1.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S10_ACK_007();
        QISpecVersion SpecVer = QISpecVersion.V_1_3;

        #region ITestComplianceTestCase Implements
        public override void PreExecutionCheck() { }

        public override bool PreValidationCheck() { return true; }

        public override bool ExecuteTestcase()
        {
            Boolean result = false;
            SpecVer = QISpecVersion.V_1_3;
            // The wrapped instance reads this test case, communication object and helper list when
            // ValidateSubTest is delegated, so these assignments must happen before validation.
            testInstance.testCase = testCase; testInstance.ObjComm = ObjComm; testInstance.qIvalidationhelpers = qIvalidationhelpers;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // Unselected cases start and stop the service but capture nothing, which leads
            // ValidateTest to NOT_EXECUTED.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                //Pass BMP Baseline with spec version as argument in this method inside this method need to pass version number 
                ObjComm.StartTestCase_V_1_3(51, CoilType.FOCUSEDPOWERCOIL, SectionID.Negotiation_Phase, false, true, null, false, -1, true, 0, false, false, -1, SpecVer);

                //One Msg will be received by Tester PTx transmits Baseline power packet to Power off it.
                ObjComm.Pol_UserInteractions(TestAction.ENTER_AIRGAP_WITHOUT_COIL_DIALOGBOX, CoilType.MAXSTYE, true, true, false);
                //Tester transmits SRQen packet so entering air gap.
                ObjComm.Pol_UserInteractions(TestAction.ENTER_AIRGAP_WITH_COIL_DIALOGBOX, CoilType.FOCUSEDPOWERCOIL, true, true, false);
                // Waits on the expectation from AddStatusMsgs, using the one-minute delay from
                // QITimingParameters.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the gathered messages against subtest NONE and the focused power coil;
                // only index 0 is validated later.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.FOCUSEDPOWERCOIL));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return result;
        }

        public override bool ValidateTest()
        {
            Boolean result = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the TestResult that ValidateSubTest set back into UpdateTestResult.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

           return result;
        }

        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
        #endregion ITestComplianceTestCase Implements

        /// <summary>
        /// Expects exactly one element: an RxEPPParameter message decoded as NEGPHASESRQPKT_SENT,
        /// with texts for when the tester has sent SRQ/en and for when it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> TempMsgQueue = new List<StatusMessageElement>();
            StatusMessageElement MSG = new StatusMessageElement(MsgType.RxEPPParameter, false, (int)Constants.DataOne, MsgDecodedEnum.NEGPHASESRQPKT_SENT);
            MSG.strReceivedExpData = "Tester sent SRQ/en data packet.";
            MSG.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            TempMsgQueue.Add(MSG);
            return new StatusMessage(TempMsgQueue, (int)Constants.DataOne);
        }
    }
}
