/*
 * Drives a V_1_3 negotiation-phase compliance run on the focused power coil and reuses the V_2_1
 * class of the same name for judging the captured traffic. The call order matters: ExecuteTestcase
 * must run first, because it hands the wrapped instance this object's testCase, ObjComm and helper
 * list and fills that list with captured messages. Between Start_Service and Stop_Service it asks
 * the operator to set up the air gap without and then with the coil, and it waits for the tester's
 * SRQ/en packet. ValidateTest checks that a helper exists and delegates the verdict to the wrapped
 * instance.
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
    class TEST_PTX_CPX_NEG_S10_ACK_006 : TCExecutionAbstract
    {
        /// <summary>
        /// The V_2_1 class holds the validation rules; this class only prepares its inputs.
        /// </summary>
        V_2_1.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S10_ACK_006 testInstance = new V_2_1.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S10_ACK_006();
        QISpecVersion SpecVer = QISpecVersion.V_1_3;

        #region ITestComplianceTestCase Implements
        public override void PreExecutionCheck() { }

        public override bool PreValidationCheck() { return true; }

        public override bool ExecuteTestcase()
        {
            Boolean result = false;
            SpecVer = QISpecVersion.V_1_3;
            // Without these assignments the wrapped ValidateSubTest would run without this run's
            // test case and communication object.
            testInstance.testCase = testCase; testInstance.ObjComm = ObjComm; testInstance.qIvalidationhelpers = qIvalidationhelpers;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // Hardware steps run only for selected cases; Start_Service and Stop_Service run
            // either way.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                //Pass BMP Baseline with spec version as argument in this method inside this method need to pass version number 
                ObjComm.StartTestCase_V_1_3(50, CoilType.FOCUSEDPOWERCOIL, SectionID.Negotiation_Phase, false, true, null, false, -1, true, 0, false, false, -1, SpecVer);

                //One Msg will be received by Tester PTx transmits Baseline power packet to Power off it.
                ObjComm.Pol_UserInteractions(TestAction.ENTER_AIRGAP_WITHOUT_COIL_DIALOGBOX, CoilType.MAXSTYE, true, true, false);
                //Tester transmits SRQen packet so entering air gap.
                ObjComm.Pol_UserInteractions(TestAction.ENTER_AIRGAP_WITH_COIL_DIALOGBOX, CoilType.FOCUSEDPOWERCOIL, true, true, false);
                // Blocks until the single SRQ/en element from AddStatusMsgs is satisfied or the
                // one-minute delay from QITimingParameters applies.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Becomes the helper at index 0, the only one ValidateTest reads.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.FOCUSEDPOWERCOIL));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return result;
        }

        public override bool ValidateTest()
        {
            Boolean result = false;
            // An empty list means capture never happened, for example for an unselected case.
            if(this.qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the outcome that ValidateSubTest stored on the result object back through
                // UpdateTestResult.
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
        /// Returns one expected RxEPPParameter element decoded as NEGPHASESRQPKT_SENT, whose two
        /// texts tell the operator whether the SRQ/en packet arrived or the coil needs adjusting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> TempMsgQueue = new List<StatusMessageElement>();
            StatusMessageElement MSG = new StatusMessageElement(MsgType.RxEPPParameter, false, Constants.DataOne, MsgDecodedEnum.NEGPHASESRQPKT_SENT);
            MSG.strReceivedExpData = "Tester sent SRQ/en data packet.";
            MSG.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            TempMsgQueue.Add(MSG);
            return new StatusMessage(TempMsgQueue, Constants.DataOne);
        }
    }
}
