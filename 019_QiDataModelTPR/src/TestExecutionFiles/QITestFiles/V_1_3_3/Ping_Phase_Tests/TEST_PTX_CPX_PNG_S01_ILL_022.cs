/*
 * Runs one test case in which the tester sends a Proprietary/3 packet during the ILL test section
 * on the AC primary coil, and then checks the traffic it captured. ExecuteTestcase starts the
 * service. If the case is selected, it builds the packet bytes, starts the run, takes the user
 * through power-transmitter setup and milliwatt power, waits for messages and stores them as a
 * validation helper. ValidateTest reads that helper, so it only makes sense after ExecuteTestcase.
 * AddStatusMsgs tells the wait which single packet it is watching for.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    /// <summary>
    /// Test case class. ObjComm, testCase and qIvalidationhelpers are not declared here, so they
    /// come from the TCExecutionAbstract base.
    /// </summary>
    class TEST_PTX_CPX_PNG_S01_ILL_022 : TCExecutionAbstract
    {
        /// <summary>
        /// Random bytes that follow the message-type byte in the sent packet; reassigned on every
        /// selected run.
        /// </summary>
        List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {
         
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bResult = false;

            // This call comes before the selection check, so the service is started here and
            // stopped below even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());


            if (testCase.TestResultObject.m_IsSelected)
            {
                // The packet list is the Proprietary/3 type byte followed by whatever the helper
                // returns for a count argument of 3.
                payload = ObjComm.objhelper.getrandomData(3);
                List<byte> plist = new List<byte>();
                plist.Add((byte)MsgType.Proprietary_3);
                plist.AddRange(payload);
                // Passes the packet to the run with the RX option flag, AC primary coil and ILL
                // section; this must come before the user prompts and the wait.
                ObjComm.StartTestCase_V_1_3((byte)ParallelOptionsFlags.RX, CoilType.AC_Primary_Coil, SectionID.ILLTest, false, true, plist);
                ObjComm.Pol_UserInteractions(TestAction.ConfigForPowerTx, CoilType.AC_Primary_Coil);
                ObjComm.Pol_UserInteractions(TestAction.MilliwattPower, CoilType.AC_Primary_Coil, true, true);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Snapshot of the messages gathered during the wait; this is the only place this
                // class adds a helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.AC_Primary_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bResult;
        }

        public override bool ValidateTest()
        {
            bool validated = false;

            // An empty list means ExecuteTestcase captured nothing, for example because the case
            // was not selected, so the result is left for manual selection along with a rerun
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked; any later entries are ignored.
                validated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-records the result object's current TestResult, so whatever the sub-test
                // check left there is what gets reported.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ManualSelect);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return validated;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validated = false;
            try
            {
                QITestResult DataCountTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 3 packet");
                QITestResult TimeoutTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
                double theorytime = 0;
                // Checks the captured messages for Proprietary/3; it writes into
                // testCase.TestResultObject, the same object ValidateTest passes in as qITest.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Proprietary_3, -1, MsgDecodedEnum.NONE, testCase.m_MeasurementObj);
            }
            catch (Exception e)
            {
                // Any exception from the check is logged with the test id instead of propagating
                // to ValidateTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            return validated;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            // One expected entry, keyed by message type; the two strings are the texts for the
            // packet being seen and for it still being awaited.
            StatusMessageElement statusMsgEle = new StatusMessageElement(MsgType.Proprietary_3, false);
            statusMsgEle.strReceivedExpData = "Tester sent Proprietary/3 packet.";
            statusMsgEle.strNotreceivedExpData = "Tester yet to send Proprietary/3 packet!";
            statusMsgs.Add(statusMsgEle);



            return new StatusMessage(statusMsgs, 1);
        }

    }
}
