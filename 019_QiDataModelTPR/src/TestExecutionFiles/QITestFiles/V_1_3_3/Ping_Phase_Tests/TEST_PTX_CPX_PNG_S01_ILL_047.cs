/*
 * Runs a ping-phase test that sends one randomly selected reserved packet type with generated
 * payload bytes under the Enable_Disable_EPT action, and then checks that the capture holds it.
 * The randomPacket field links the steps. ExecuteTestcase fills it, and AddStatusMsgs and
 * ValidateSubTest later read its first element. The capture goes into qIvalidationhelpers, from
 * which ValidateTest takes the first entry, or marks the run INCOMPLETE if none exists.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_047 : TCExecutionAbstract
    {
        /// <summary>
        /// Empty at construction, so any First() call before ExecuteTestcase's selected branch
        /// throws InvalidOperationException.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();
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
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                var payLoad = new List<byte>();
                // A single random reserved type is requested, and only its first element is used
                // afterwards.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);//Send HEader packet and randam payload;
                // The payload begins with the chosen type's value cast to byte, followed by the
                // bytes UpdatePayload generates for that value.
                payLoad.Add((byte)randomPacket.First());
                payLoad.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));
                var testId = ObjComm.StartTestCase_V_1_3(TestAction.Enable_Disable_EPT, coilType: CoilType.PRI, ID: SectionID.IdentificationConfiguration, timeOut: false, storemsgs: true, ePacketValues: payLoad, statusUpdate: true, msgCont: 1);
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.EPT, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);//send EPT
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.Power_Reduce_10percentPowTransit, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);
                // The wait uses the host's global timeout cast to QITimingParameters, and
                // AddStatusMsgs is built after randomPacket is set, so it names the chosen type.
                ObjComm.waitforvalidMsgs(10, (ObjComm.QITimingParameters)ObjComm.objhelper.FWAPP.FWHost.m_GlobalTimeOut, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Validates only the first capture; each run appends at most one.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies what Validate812 wrote, since the flag returned by ValidateSubTest
                // does not hold the verdict.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Nothing captured means nothing can be judged, so the run is INCOMPLETE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult VerifyID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved packet");
                QITestResult VerifyTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
                double dEPTtime = 0;
                // Checks for the same random type that was sent and awaited, and Validate812
                // writes the outcome to testCase.TestResultObject.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, randomPacket.First(), 
                    actualvalue: -1, ObjComm: testCase.m_MeasurementObj);
            }
            catch (System.Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex); }
            // Exceptions are logged with the test id and not rethrown, so the method returns
            // false.
            return result;
        }
        public StatusMessage AddStatusMsgs()
        {
            var msgelements = new List<StatusMessageElement>();
            // Uses the chosen type so that the wait loop and its status text match the packet
            // sent.
            StatusMessageElement smgElement = new StatusMessageElement(randomPacket.First());
            smgElement.strReceivedExpData = "Tester sent Reserved packet.";
            smgElement.strNotreceivedExpData = "Tester yet to send Reserved packet!";
            msgelements.Add(smgElement);
            return (new StatusMessage(msgelements));
        }
    }
}
