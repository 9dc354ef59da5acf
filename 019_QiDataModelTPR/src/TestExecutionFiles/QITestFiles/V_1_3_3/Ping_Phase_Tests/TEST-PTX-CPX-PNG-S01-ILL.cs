/*
 * Runs seven firmware-host test cases on the T1 coil. Each class sends its own payload and checks
 * that one expected message type comes back. Every class follows the same order: ExecuteTestcase
 * starts the service, builds the payload, starts the test case, sends Set and then Enable, waits
 * on the condition from AddStatusMsgs, stores the captured messages in the inherited
 * qIvalidationhelpers list, and stops the service. ValidateTest then takes the first stored helper
 * and hands it to ValidateSubTest, which passes the check to Validate812 with a message type and
 * decoded kind chosen per class. The verdict is written into testCase.TestResultObject, not
 * returned through the bools.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    /// <summary>
    /// Builds its payload locally instead of looking it up through EnumDecodeV_1_3 like the other
    /// six classes: one random byte behind a fixed leading byte. It then expects a Control_Error
    /// message decoded as Generic_CE.
    /// </summary>
    class TEST_PTX_CPX_PNG_S01_ILL_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the random bytes from the latest run. Each ExecuteTestcase call replaces it with a
        /// fresh result, so values never build up across runs.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so nothing is stopped at this point. The real gate is in
        /// ValidateTest, which checks whether any captured messages were stored.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Start_Service and Stop_Service wrap the run whether or not the case is selected. An
        /// unselected case still opens and closes the service, but it sends nothing and adds no
        /// helper. The bool returned here stays false; the outcome reaches ValidateTest through
        /// qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getrandomData(1); // generate random 1 octet payload and append optional header
                List<byte> lstRes = new List<byte>();
                // The fixed byte goes in first and the random octet follows it. For a random byte
                // of 0x5A the list sent is {0x03, 0x5A}, two bytes long.
                lstRes.Add(0x03);
                lstRes.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.T1, SectionID.Defaultsect, false, true, lstRes); ///Run TestCase in FW host through SPI
                ///Trigger Wait's
                ObjComm.Pol_UserInteractions(TestAction.Set, CoilType.T1, true, true);
                // Runs after Set, and both calls target T1, the same coil given to
                // StartTestCase_V_1_3. The wait for messages starts only after both interactions
                // have been sent.
                ObjComm.Pol_UserInteractions(TestAction.Enable, CoilType.T1, true, true);

                /// wait for valid messages based on strStatus_7 or timeout
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                /// Validate the messages captured for given strStatus_7

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.T1));
            }
            // Sits outside the selection check, so the service opened by Start_Service with the
            // same test id is stopped on both paths.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // Stays false on every path; the pass or fail result is recorded on
            // testCase.TestResultObject during validation.
            return retVal;

        }
        /// <summary>
        /// Turns what ExecuteTestcase captured into a verdict. With one or more helpers, only index
        /// 0 is validated and later entries are ignored. With none, the result becomes NoResponse
        /// and a setup hint is written. The bool returned is whatever ValidateSubTest returns.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back into UpdateTestResult, so whatever
                // ValidateSubTest left on that object goes through the same update path as the
                // NoResponse branch below.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when nothing was stored, for example when the case was not selected. The
                // -1 passed with the description is forwarded unchanged.
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResponse);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;



        }

        /// <summary>
        /// Checks the captured messages for a Control_Error decoded as Generic_CE by calling
        /// Validate812 on testCase.TestResultObject. That is the same object ValidateTest passes in
        /// as qITest. The -1 argument is forwarded as given. An exception is logged and swallowed
        /// so it does not escape ValidateTest, and the method returns false either way.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                /// Collect the validated messages in strStatus_7 list sequential order 
                // validate CE packet
                QITestResult ilvCETest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify CE packet");
                QITestResult TermTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 1);
                double retVals = 0;



                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Control_Error, -1, MsgDecodedEnum.Generic_CE, testCase.m_MeasurementObj);
            }
            catch (System.Exception ex)
            {
                // Logged at Error level with the test id and the label ValidateTest(), so failures
                // from this sub-check appear in the debug log under ValidateTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return retVal;

        }
        /// <summary>
        /// Builds the wait condition that ExecuteTestcase passes to waitforvalidMsgs: a
        /// StatusMessage holding a single Control_Error element. A new list is built on each call,
        /// so runs share no state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> x = new List<StatusMessageElement>();
            // The element keys on Control_Error. The two strings set below supply its received and
            // not-yet-received texts.
            StatusMessageElement c0 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Generic_CE);
            c0.strReceivedExpData = "Tester sent CE packet.";
            c0.strNotreceivedExpData = "Tester yet to send CE packet!";
            x.Add(c0);
            return new StatusMessage(x, 1);
        }

    }

    /// <summary>
    /// Takes its payload from EnumDecodeV_1_3 using this class's enum member. It waits for an RX
    /// message and validates it as Received_Power_Value.
    /// </summary>
    class TEST_PTX_CPX_PNG_S01_ILL_002 : TCExecutionAbstract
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
            bool retVal = false;

            // The test id string passed here is the same one given to Stop_Service below, so both
            // calls refer to the same run; 223 is passed as given.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstRes = new List<byte>();
                // The bytes for this case come from the enum member that matches the class name.
                // Changing the payload means changing that mapping, not this class.
                lstRes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_PNG_S01_ILL_002);
                ObjComm.StartTestCase_V_1_3(2, CoilType.T1, SectionID.Defaultsect, false, true, lstRes); ///Run TestCase in FW host through SPI
                ///Trigger Wait's
                ObjComm.Pol_UserInteractions(TestAction.Set, CoilType.T1, true, true);
                // Follows Set on the same T1 coil, so the firmware has both interactions before
                // the wait starts.
                ObjComm.Pol_UserInteractions(TestAction.Enable, CoilType.T1, true, true);

                /// wait for valid messages based on strStatus_7 or timeout
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                /// Validate the messages captured for given strStatus_7

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.T1));
            }
            // Runs on both the selected and unselected paths, which closes the service even when
            // no test case was sent.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;

        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // Only the first helper is read. A run that captured nothing falls to the NoResponse
            // branch instead of validating an empty message set.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResponse);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;



        }

        /// <summary>
        /// Validates the captured messages as MsgType.RX with Received_Power_Value through
        /// Validate812. The 99 argument is forwarded as given. Exceptions are logged and the method
        /// returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                /// Collect the validated messages in strStatus_7 list sequential order 
                // validate RP packet
                QITestResult ilvCETest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Received Packet packet");
                QITestResult TermTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 1);
                double retVals = 0;



                // The result object passed here is the one whose TestResult ValidateTest feeds
                // back into UpdateTestResult afterwards.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.RX, 99, MsgDecodedEnum.Received_Power_Value, testCase.m_MeasurementObj);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return retVal;

        }
        /// <summary>
        /// Waits on a single RX element; the strings give its received and not-yet-received texts
        /// for the wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> x = new List<StatusMessageElement>();
            StatusMessageElement c0 = new StatusMessageElement(MsgType.RX, false, 1, MsgDecodedEnum.Generic_CE);
            c0.strReceivedExpData = "Tester sent RP8 packet.";
            c0.strNotreceivedExpData = "Tester yet to send RP8 packet!";
            x.Add(c0);
            return new StatusMessage(x, 1);
        }

    }
    /// <summary>
    /// Payload comes from EnumDecodeV_1_3 for this class's enum member. It waits for a
    /// Charge_Status message and validates it with the ChargeStatus decoded kind.
    /// </summary>
    class TEST_PTX_CPX_PNG_S01_ILL_003 : TCExecutionAbstract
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
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstRes = new List<byte>();
                // Replaces the list created on the line above with the bytes mapped to
                // TEST_PTX_CPX_PNG_S01_ILL_003.
                lstRes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_PNG_S01_ILL_003);
                ObjComm.StartTestCase_V_1_3(2, CoilType.T1, SectionID.Defaultsect, false, true, lstRes); ///Run TestCase in FW host through SPI
                ///Trigger Wait's
                ObjComm.Pol_UserInteractions(TestAction.Set, CoilType.T1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Enable, CoilType.T1, true, true);

                /// wait for valid messages based on strStatus_7 or timeout
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                /// Validate the messages captured for given strStatus_7

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.T1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;

        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty helper list leads to NoResponse; otherwise only index 0 is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResponse);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;



        }

        /// <summary>
        /// Passes the helper to Validate812 with Charge_Status, ChargeStatus and the argument 82 as
        /// given. A thrown exception is logged and the method still returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                /// Collect the validated messages in strStatus_7 list sequential order 
                // validate CHS packet
                QITestResult ilvCETest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Charge Status packet");
                QITestResult TermTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 1);
                double retVals = 0;



                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Charge_Status, 82, MsgDecodedEnum.ChargeStatus, testCase.m_MeasurementObj);
            }
            catch (System.Exception ex)
            {
                // The log line carries the test id, so failures from each of the seven classes can
                // be told apart.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return retVal;

        }
        /// <summary>
        /// A single Charge_Status element forms the whole wait condition for this case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> x = new List<StatusMessageElement>();
            StatusMessageElement c0 = new StatusMessageElement(MsgType.Charge_Status, false, 1, MsgDecodedEnum.Generic_CE);
            c0.strReceivedExpData = "Tester sent CHS packet.";
            c0.strNotreceivedExpData = "Tester yet to send CHS packet!";
            x.Add(c0);
            return new StatusMessage(x, 1);
        }
    }
    /// <summary>
    /// Payload comes from EnumDecodeV_1_3 for this class's enum member. It waits for a
    /// Power_Control_Hold_off message and validates it with the PowerControlHoldoff decoded kind.
    /// </summary>
    class TEST_PTX_CPX_PNG_S01_ILL_004 : TCExecutionAbstract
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
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstRes = new List<byte>();
                // The mapped bytes for TEST_PTX_CPX_PNG_S01_ILL_004 become the payload sent
                // through StartTestCase_V_1_3.
                lstRes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_PNG_S01_ILL_004);
                ObjComm.StartTestCase_V_1_3(2, CoilType.T1, SectionID.Defaultsect, false, true, lstRes); ///Run TestCase in FW host through SPI
                ///Trigger Wait's
                ObjComm.Pol_UserInteractions(TestAction.Set, CoilType.T1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Enable, CoilType.T1, true, true);

                /// wait for valid messages based on strStatus_7 or timeout
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                /// Validate the messages captured for given strStatus_7

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.T1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;

        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the object's own current result back into UpdateTestResult after
                // ValidateSubTest has run.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResponse);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;



        }

        /// <summary>
        /// Calls Validate812 with Power_Control_Hold_off, PowerControlHoldoff and the argument 10
        /// as given. Any exception is logged and the method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                /// Collect the validated messages in strStatus_7 list sequential order 
                // validate PCH packet
                QITestResult PCHTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Control Hold-off packet");

                QITestResult TermTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 1);
                double retVals = 0;



                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Power_Control_Hold_off, 10, MsgDecodedEnum.PowerControlHoldoff, testCase.m_MeasurementObj);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return retVal;

        }
        /// <summary>
        /// Builds a one-element condition for Power_Control_Hold_off; waitforvalidMsgs uses it to
        /// decide when to stop waiting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> x = new List<StatusMessageElement>();
            StatusMessageElement c0 = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1, MsgDecodedEnum.Generic_CE);
            c0.strReceivedExpData = "Tester sent PCH packet.";
            c0.strNotreceivedExpData = "Tester yet to send PCH packet!";
            x.Add(c0);
            return new StatusMessage(x, 1);
        }

    }

    /// <summary>
    /// Payload comes from EnumDecodeV_1_3 for this class's enum member. It waits for a
    /// General_Request message and validates it as Generic_GRQ.
    /// </summary>
    class TEST_PTX_CPX_PNG_S01_ILL_005 : TCExecutionAbstract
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
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstRes = new List<byte>();
                // Replaces the empty list with the bytes mapped to TEST_PTX_CPX_PNG_S01_ILL_005.
                lstRes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_PNG_S01_ILL_005);
                ObjComm.StartTestCase_V_1_3(2, CoilType.T1, SectionID.Defaultsect, false, true, lstRes); ///Run TestCase in FW host through SPI
                ///Trigger Wait's
                ObjComm.Pol_UserInteractions(TestAction.Set, CoilType.T1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Enable, CoilType.T1, true, true);

                /// wait for valid messages based on strStatus_7 or timeout
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                /// Validate the messages captured for given strStatus_7

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.T1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;

        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Marks the run NoResponse when no helper was stored, for example when the case
                // was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResponse);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;



        }

        /// <summary>
        /// Validates through Validate812 with General_Request, Generic_GRQ and the argument 49 as
        /// given. Exceptions are logged, not rethrown.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                /// Collect the validated messages in strStatus_7 list sequential order 
                // validate GRQ packet
                QITestResult GRQTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify General Request packet");

                QITestResult TermTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 1);
                double retVals = 0;



                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.General_Request, 49, MsgDecodedEnum.Generic_GRQ, testCase.m_MeasurementObj);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return retVal;

        }

        /// <summary>
        /// Builds a one-element wait condition for General_Request, new on every call.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> x = new List<StatusMessageElement>();
            StatusMessageElement c0 = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.Generic_CE);
            c0.strReceivedExpData = "Tester sent GRQ packet.";
            c0.strNotreceivedExpData = "Tester yet to send GRQ packet!";
            x.Add(c0);
            return new StatusMessage(x, 1);
        }
    }
    /// <summary>
    /// Payload comes from EnumDecodeV_1_3 for this class's enum member. It waits for a Renegotiate
    /// message and validates it with the Request decoded kind.
    /// </summary>
    class TEST_PTX_CPX_PNG_S01_ILL_006 : TCExecutionAbstract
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
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstRes = new List<byte>();
                // The mapped bytes for TEST_PTX_CPX_PNG_S01_ILL_006 are the only payload sent for
                // this case.
                lstRes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_PNG_S01_ILL_006);
                ObjComm.StartTestCase_V_1_3(2, CoilType.T1, SectionID.Defaultsect, false, true, lstRes); ///Run TestCase in FW host through SPI
                ///Trigger Wait's
                ObjComm.Pol_UserInteractions(TestAction.Set, CoilType.T1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Enable, CoilType.T1, true, true);

                /// wait for valid messages based on strStatus_7 or timeout
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                /// Validate the messages captured for given strStatus_7

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.T1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;

        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResponse);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            // Returns the bool from ValidateSubTest, or false when nothing was captured.
            return retVal;



        }

        /// <summary>
        /// Calls Validate812 with Renegotiate, Request and the argument 0 as given. An exception is
        /// logged and the method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                /// Collect the validated messages in strStatus_7 list sequential order 
                // validate NEGO packet
                QITestResult NEGOTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Negotiation packet");

                QITestResult TermTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 1);
                double retVals = 0;



                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Renegotiate, 0, MsgDecodedEnum.Request, testCase.m_MeasurementObj);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return retVal;

        }
        /// <summary>
        /// A single Renegotiate element forms the whole wait condition for this case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> x = new List<StatusMessageElement>();
            StatusMessageElement c0 = new StatusMessageElement(MsgType.Renegotiate, false, 1, MsgDecodedEnum.Generic_CE);
            c0.strReceivedExpData = "Tester sent NEGO packet.";
            c0.strNotreceivedExpData = "Tester yet to send NEGO packet!";
            x.Add(c0);
            return new StatusMessage(x, 1);
        }
    }
    /// <summary>
    /// Payload comes from EnumDecodeV_1_3 for this class's enum member. It waits for a
    /// Data_Stream_Response message and validates it as Generic_DSR.
    /// </summary>
    class TEST_PTX_CPX_PNG_S01_ILL_007 : TCExecutionAbstract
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
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstRes = new List<byte>();
                // Replaces the empty list with the bytes mapped to TEST_PTX_CPX_PNG_S01_ILL_007
                // before the test case is started.
                lstRes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_PNG_S01_ILL_007);
                ObjComm.StartTestCase_V_1_3(2, CoilType.T1, SectionID.Defaultsect, false, true, lstRes); ///Run TestCase in FW host through SPI
                ///Trigger Wait's
                ObjComm.Pol_UserInteractions(TestAction.Set, CoilType.T1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Enable, CoilType.T1, true, true);

                /// wait for valid messages based on strStatus_7 or timeout
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                /// Validate the messages captured for given strStatus_7

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.T1));
            }
            // Closes the service opened above with the same test id, on both the selected and
            // unselected paths.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;

        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored helper is validated, even if several runs have added
                // entries.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResponse);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;



        }

        /// <summary>
        /// Calls Validate812 with Data_Stream_Response, Generic_DSR and the argument 255 as given.
        /// Exceptions are logged and the method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                /// Collect the validated messages in strStatus_7 list sequential order 
                // validate DSR packet
                QITestResult DSRTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Data Stream Response packet");

                QITestResult TermTest = new QITestResult("" + testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 1);
                double retVals = 0;



                // Writes into testCase.TestResultObject, which ValidateTest reads back right after
                // this method returns.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Data_Stream_Response, 255, MsgDecodedEnum.Generic_DSR, testCase.m_MeasurementObj);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return retVal;

        }

        /// <summary>
        /// Builds a one-element wait condition for Data_Stream_Response; a new list is created on
        /// each call.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> x = new List<StatusMessageElement>();
            StatusMessageElement c0 = new StatusMessageElement(MsgType.Data_Stream_Response, false, 1, MsgDecodedEnum.Generic_CE);
            c0.strReceivedExpData = "Tester sent DSR packet.";
            c0.strNotreceivedExpData = "Tester yet to send DSR packet!";
            x.Add(c0);
            // The condition holds exactly one element, the Data_Stream_Response entry added above.
            return new StatusMessage(x, 1);
        }
    }


}
