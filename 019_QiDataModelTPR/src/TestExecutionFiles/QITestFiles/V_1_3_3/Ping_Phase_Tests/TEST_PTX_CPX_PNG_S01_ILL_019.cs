/*
 * Runs one illegal-packet case on coil P1. Unlike its neighbours, it has no random payload: the
 * control sequence comes from EnumDecodeV_1_3 for Illegal_RP. The case then connects, starts power
 * transfer, waits for the tester's RP packet, and appends the captured messages to the inherited
 * qIvalidationhelpers list. ValidateTest reads the first entry and checks the RP message against a
 * fixed value, reporting Error if nothing was captured.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_019 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool flag = false;
            // The service is started and later stopped under the same test id string.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // When the case is not selected, no helper is added and ValidateTest reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> pcontrol = new List<byte>();
                // The control bytes come from EnumDecodeV_1_3 with Illegal_RP and -1 rather than
                // from random data.
                pcontrol = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_RP, -1);

                // The control bytes are passed to StartTestCase_V_1_3 before the connect and
                // power-transfer steps, which depend on this order.
                ObjComm.StartTestCase_V_1_3((int)TestAction.Initiate_Removal_Failure_Test,
                    CoilType.P1, SectionID.CPX_ILL_SId, false, true, pcontrol, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.P1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Initiate_Power_Transfer, CoilType.P1, true, true);
                // Waits, using the one-minute timing value, on the single _24_bit_Received_Power
                // element from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the messages Getupdatedmsgs returns now, tagged CPX and P1, as the entry
                // ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPX, CoilType.P1));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return flag;
        }

        public override bool ValidateTest()
        {
            bool flag = false;
            // Only index 0 is checked.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Commits the TestResult that TestResultObject holds after ValidateSubTest has
                // passed it to Validate812.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return flag;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            try
            {
                QITestResult F3_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP packet");
                QITestResult F3_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);

                double d = 0;

                // Unlike the wait list, which uses Valvalue, this check passes a fixed value of
                // 29795 with Bolvalue, so changing one selector does not change the other.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType._24_bit_Received_Power, 29795, MsgDecodedEnum.Bolvalue, testCase.m_MeasurementObj);

            }
            catch (System.Exception ex)
            {
                // The exception is logged with the test id and not rethrown, so ValidateTest
                // continues to UpdateTestResult.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return flag;
        }
        /// <summary>
        /// Returns one expected element, _24_bit_Received_Power decoded as Valvalue, with its
        /// status texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list_statusmessge = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement;
            statusMessageElement = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 1, MsgDecodedEnum.Valvalue, null);
            statusMessageElement.strReceivedExpData = "Tester sent RP packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send RP packet!";
            list_statusmessge.Add(statusMessageElement);
            return (new StatusMessage(list_statusmessge, 1));
        }
    }
}
