/*
 * Runs a ping-phase test: it starts the Enable_Disable_EPT action with a payload built from
 * PROP_20 plus generated bytes, and then checks the capture for a proprietary packet with header.
 * ExecuteTestcase opens the service for this test id and runs the sequence only when the test is
 * selected. It stores the captured messages in qIvalidationhelpers, so ValidateTest depends on
 * ExecuteTestcase having run first. ValidateSubTest hands the check to Validate812, which writes
 * into the test's result object. AddStatusMsgs tells the wait loop which packet type to expect and
 * what status text to show.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_043 : TCExecutionAbstract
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
            bool result = false;
            // Start_Service and Stop_Service bracket the run with the same test id, and
            // Stop_Service is reached whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                var payLoad = new List<byte>();
                // The list returned by EnumDecodeV_1_3 replaces the empty list made above, and the
                // bytes from UpdatePayload(226) are appended after it, so the decoded bytes lead
                // the payload.
                payLoad = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PROP_20);//Send with only header packet;
                payLoad.AddRange(ObjComm.objhelper.UpdatePayload(226));
                var testId = ObjComm.StartTestCase_V_1_3(TestAction.Enable_Disable_EPT, coilType: CoilType.PRI, ID: SectionID.IdentificationConfiguration, timeOut: false, storemsgs: true, ePacketValues: payLoad, statusUpdate: true, msgCont: 1);
                // The two polls run in a fixed order, first the EPT step and then the
                // Power_Reduce_10percentPowTransit step, both filtered to the primary coil.
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.EPT, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);//send EPT
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.Power_Reduce_10percentPowTransit, testCont: true, coilFilter: CoilType.PRI, respTimeOut: true);
                // The wait uses the one-minute delay limit and the packet type named by
                // AddStatusMsgs; whatever Getupdatedmsgs then returns becomes this run's single
                // capture entry.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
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
                // Only the first capture is checked, since each ExecuteTestcase call adds at most
                // one entry.
                result = ValidateSubTest(testCase.TestResultObject,qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the result object, so the
                // stored outcome comes from Validate812 and not from the returned flag.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means nothing was captured, for example because the test was not
                // selected, so the outcome is INCOMPLETE rather than FAIL.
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
                QITestResult VerifyID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/20 packet");
                QITestResult VerifyTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
                double dEPTtime = 0;                
                // Validate812 records its findings on testCase.TestResultObject, which is the same
                // object ValidateTest passes in as qITest.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.ProprietaryPacketwithHeader, actualvalue: -1, ObjComm: testCase.m_MeasurementObj);
            }
            catch (System.Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex); }
            // Any exception in the check is logged with the test id and not rethrown, so the
            // method still returns false.
            return result;
        }
        public StatusMessage AddStatusMsgs()
        {
            var msgelements = new List<StatusMessageElement>();
            // The element is keyed by ProprietaryPacketwithHeader, the same type Validate812
            // checks, so the wait and the validation look for one packet type.
            StatusMessageElement smgElement = new StatusMessageElement(MsgType.ProprietaryPacketwithHeader);
            smgElement.strReceivedExpData = "Tester sent Proprietary/20 packet.";
            smgElement.strNotreceivedExpData = "Tester yet to Proprietary/20 send packet!";
            msgelements.Add(smgElement);
            return (new StatusMessage(msgelements));
        }
    }
}
