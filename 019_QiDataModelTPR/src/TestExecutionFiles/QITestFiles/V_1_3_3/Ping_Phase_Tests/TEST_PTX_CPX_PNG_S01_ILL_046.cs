/*
 * Runs a ping-phase test that sends a random reserved packet type with a generated payload under
 * the Enable_Disable_EPT action, and then checks the capture for it. ExecuteTestcase picks the
 * type into the randomPacket field, builds the payload, and drives the EPT and power-reduce
 * interactions. It then waits for that packet and stores the capture in qIvalidationhelpers.
 * ValidateTest uses the first stored capture, or marks the run INCOMPLETE when there is none.
 * ValidateSubTest and AddStatusMsgs both read randomPacket, so they rely on it being filled first.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_046 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the chosen reserved type between calls; it is empty until ExecuteTestcase fills
        /// it, and First() on an empty list throws.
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
                // Asks for one random reserved type, and all later steps use only its first
                // element.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);//Send HEader packet and randam payload;
                // The first payload byte is the chosen type cast to byte, and the bytes appended
                // next come from UpdatePayload for that value.
                payLoad.Add((byte)randomPacket.First());
                payLoad.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));
                var testId = ObjComm.StartTestCase_V_1_3(TestAction.Enable_Disable_EPT, coilType: CoilType.PRI, ID: SectionID.IdentificationConfiguration, timeOut: false, storemsgs: true, ePacketValues: payLoad, statusUpdate: true, msgCont: 1);
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.EPT, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);//send EPT
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.Power_Reduce_10percentPowTransit, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);
                // The host's global timeout, cast to QITimingParameters, limits the wait; the
                // status element built here names the type chosen above.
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
                // Only index 0 is used, since each ExecuteTestcase call adds at most one capture.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The outcome written by Validate812 is re-applied here; the returned flag does
                // not carry it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list, for instance when the test was not selected, gives INCOMPLETE
                // instead of a failure.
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
                // Validates the same random type that was sent, with the findings going to
                // testCase.TestResultObject.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, randomPacket.First(), 
                    actualvalue: -1, ObjComm: testCase.m_MeasurementObj);
            }
            catch (System.Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex); }
            // A thrown exception is logged with the test id and swallowed, so the result is false.
            return result;
        }
        public StatusMessage AddStatusMsgs()
        {
            var msgelements = new List<StatusMessageElement>();
            // Keyed by the chosen type, so the wait looks for exactly the packet that was sent.
            StatusMessageElement smgElement = new StatusMessageElement(randomPacket.First());
            smgElement.strReceivedExpData = "Tester sent Reserved packet.";
            smgElement.strNotreceivedExpData = "Tester yet to send Reserved packet!";
            msgelements.Add(smgElement);
            return (new StatusMessage(msgelements));
        }
    }
}
