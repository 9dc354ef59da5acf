/*
 * Runs a ping-phase test that starts the Enable_Disable_EPT action with one randomly chosen
 * reserved packet type and its generated payload, and then checks the capture for that type. The
 * randomPacket field carries the chosen type from ExecuteTestcase into AddStatusMsgs and
 * ValidateSubTest, so both must run after it is filled. ExecuteTestcase stores the captured
 * messages in qIvalidationhelpers. ValidateTest checks only the first entry, or marks the test
 * INCOMPLETE when there is none.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_044 : TCExecutionAbstract
    {
        /// <summary>
        /// Starts empty, and First() on it throws InvalidOperationException until
        /// getRandomReservedPacket fills it; it stays empty when the test is not selected.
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
                // One type is requested, and only its first element is used in every later step.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);//Send HEader packet and randam payload;
                // The payload's first byte is the chosen type's value cast to byte, followed by
                // the bytes UpdatePayload returns for that same value.
                payLoad.Add((byte)randomPacket.First());
                payLoad.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));
                var testId = ObjComm.StartTestCase_V_1_3(TestAction.Enable_Disable_EPT, coilType: CoilType.PRI, ID: SectionID.IdentificationConfiguration, timeOut: false, storemsgs: true, ePacketValues: payLoad, statusUpdate: true, msgCont: 1);
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.EPT, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);//send EPT
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.Power_Reduce_10percentPowTransit, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);
                // The wait limit is the host's global timeout cast to QITimingParameters.
                // AddStatusMsgs is called here, after randomPacket is set, so its element names
                // the chosen type.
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
                // Reached only when a capture exists; when ExecuteTestcase filled the list,
                // randomPacket already holds the chosen type.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture there is nothing to judge, so the test is INCOMPLETE rather than
                // failed.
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
                QITestResult VerifyID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Resreved packet");
                QITestResult VerifyTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
                double dEPTtime = 0;
                // Validate812 checks for the same random type that was sent and awaited, and
                // writes its findings to testCase.TestResultObject.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, randomPacket.First(), 
                    actualvalue: -1, ObjComm: testCase.m_MeasurementObj);
            }
            catch (System.Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex); }
            // Exceptions, including First() on an empty randomPacket, are logged with the test id
            // and swallowed, so the method returns false.
            return result;
        }
        public StatusMessage AddStatusMsgs()
        {
            var msgelements = new List<StatusMessageElement>();
            // Keying the element by the chosen reserved type makes the wait look for the packet
            // actually sent rather than a fixed type.
            StatusMessageElement smgElement = new StatusMessageElement(randomPacket.First());
            smgElement.strReceivedExpData = "Tester sent Reserved packet.";
            smgElement.strNotreceivedExpData = "Tester yet to send Reserved packet!";
            msgelements.Add(smgElement);
            return (new StatusMessage(msgelements));
        }
    }
}
