/*
 * Six test cases each drive the tester through one run and then grade the captured messages for
 * one packet type. ExecuteTestcase starts the tester service. If the case is selected, it builds
 * an override byte list, starts the PRIMARY-coil run with it, performs an insert and a remove on
 * the orientation slider, and waits for the messages named by AddStatusMsgs. It then stores one
 * QIvalidationhelper holding the captured messages and stops the service. ValidateTest must follow
 * ExecuteTestcase, because it reads the first stored helper and hands it to Validate812 with the
 * case's message type; with no helper stored it records an execution error. ExecuteTestcase and
 * both ValidateTest overloads return false on every path, so outcomes are read from
 * testCase.TestResultObject.
 */
using AppFrameWork;
using WelriNo;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Handles the case whose override starts with byte 0x26 and whose expected packet is
    /// ADT2_AUX_DATA_X2. The later classes repeat this shape and change the leading byte, the
    /// random-data count and the message type, except _035, which also grades the PRMC value it
    /// sent.
    /// </summary>
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_015 : iTestCase
    {
        /// <summary>
        /// Holds the test descriptor passed in through the setter; it must be set before
        /// ExecuteTestcase or ValidateTest, since both read TestId and TestResultObject from it.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        /// <summary>
        /// Filled by the constructor from QI_TesterCommCfg.GetTesterCommCfgObject, and the public
        /// setter can replace it; every tester call in this class goes through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// Gets one QIvalidationhelper per ExecuteTestcase run on a selected case; ValidateTest
        /// reads only element 0, so a helper added by a second run on the same instance is not
        /// validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Overwritten by each selected run with the random bytes that follow the leading byte, so
        /// the instance keeps the last data sent.
        /// </summary>
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Starts with an empty helper list, so ValidateTest sees Count 0 until a selected run adds
        /// a capture.
        /// </summary>
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_015()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }


        /// <summary>
        /// Runs one pass on the tester and leaves the captured messages in qIvalidationhelpers for
        /// ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retvalue = false;

            // Opened with the test id; the matching Stop_Service at the end runs on both the
            // selected and the unselected path.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // When the case is not selected, only the start and stop calls run and no helper is
            // stored, so a later ValidateTest records TEST_EXECUTION_ERROR.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The override is the fixed leading byte followed by whatever getrandomData(2)
                // returns, so each run sends fresh data after the same first byte.
                payload = ObjComm.objhelper.getrandomData(2);
                List<byte> ADT = new List<byte>();
                ADT.Add(0x26);
                ADT.AddRange(payload);
                // Sends the list as CoordAxisDetectionOveride with OveridePatterncode true on the
                // PRIMARY coil; the other override arguments are passed as false or -1.
                ObjComm.StartTestCase_V_1_3(coilType: CoilType.PRIMARY, ID: SectionID.ILLUMINATORS,
                    sendack: false, Ackdata: true, CoordAxisDetectionOveride: ADT, InterLeafingOveride: false,
                    DataValue_CPX: -1, OveridePatterncode: true, isv1_2_2: 0, IsDirectPTXCPX: false, changeLocK: false, IsSec48: -1);
                // The insert action is issued before the remove action, and the message wait
                // starts only after both have been issued.
                ObjComm.Pol_UserInteractions( TestAction.INSERT_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                // Waits using the one-minute timing parameter and the current message-update
                // count, with AddStatusMsgs supplying the one packet type this case expects.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots Getupdatedmsgs after the wait, tagged with subtest NONE and the
                // PRIMARY coil; ValidateTest depends on this being the first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));

            }
            // Reached after the selected branch, or directly when the case is unselected; an
            // exception thrown by the steps above leaves the method before this call.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retvalue;
        }

        /// <summary>
        /// Grades the stored capture. With at least one helper, it validates element 0 through the
        /// overload; with none, it records an execution error and a rerun hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool retvalue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Passes the case's own TestResultObject, so the overload works on the same object
                // that is updated on the next line.
                retvalue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies TestResult as it stands after validation, including when the overload
                // caught and logged an exception.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {

                // Reached when ExecuteTestcase never ran, ran on an unselected case, or the list
                // was replaced with an empty one through the setter.
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXECUTION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retvalue;
        }

        /// <summary>
        /// Checks the captured messages for ADT2_AUX_DATA_X2 by delegating to Validate812, which
        /// receives the result object and the tester connection; any exception is logged, and the
        /// method still returns false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;

            try
            {
                QITestResult qITest1 = new QITestResult("TD_8_1_2 : Verify Auxiliary Data Transport 2 Even packet");
                QITestResult prediction_time_test = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double Val = 0;
                // actualvalue -1 and MSG_DECODED_PASS are the expectations handed to Validate812;
                // the call receives testCase.TestResultObject directly, which is the same object
                // ValidateTest() passes as qITest.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, msgType: MsgType.ADT2_AUX_DATA_X2, actualvalue: -1, MsgResults_x: MsgDecodedEnum.MSG_DECODED_PASS, ObjComm: ObjComm);

            }
            catch (Exception ex)
            {
                // Logs the test id, the method name and the exception text; nothing is rethrown,
                // so ValidateTest() goes on with whatever result the object already holds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGVIEWERANDGRLLOG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retvalue;
        }
        /// <summary>
        /// Builds the expectation list for the message wait: one StatusMessageElement for
        /// ADT2_AUX_DATA_X2 with MSG_DECODED_PASS, plus texts for its received and not-yet-received
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessage_lst = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement_ADTSL_15_2 = new StatusMessageElement(MsgType.ADT2_AUX_DATA_X2, false, 1, msgDecodedEnum: MsgDecodedEnum.MSG_DECODED_PASS);
            statusMessageElement_ADTSL_15_2.strReceivedExpData = "Tester sent ADT/2e packet.";
            statusMessageElement_ADTSL_15_2.strNotreceivedExpData = "Tester yet to send ADT/2e packet!";
            statusmessage_lst.Add(statusMessageElement_ADTSL_15_2);
            return new StatusMessage(statusmessage_lst, 1);
        }

    }

    /// <summary>
    /// Same flow as _015, with leading byte 0x67, a random-data count of 6 and ADT6_AUX_DATA_y2 as
    /// the expected and validated packet.
    /// </summary>
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_033 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        List<byte> payload = new List<byte>();
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_033()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }


        public bool ExecuteTestcase()
        {
            bool retvalue = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Count 6 here, against 2 in _015; the result replaces the payload field on every
                // selected run.
                payload = ObjComm.objhelper.getrandomData(6);
                List<byte> ADT = new List<byte>();
                // The leading byte 0x67 is what separates this override from _034, which asks for
                // the same random count.
                ADT.Add(0x67);
                ADT.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(coilType: CoilType.PRIMARY, ID: SectionID.ILLUMINATORS,
                    sendack: false, Ackdata: true, CoordAxisDetectionOveride: ADT, InterLeafingOveride: false,
                    DataValue_CPX: -1, OveridePatterncode: true, isv1_2_2: 0, IsDirectPTXCPX: false, changeLocK: false, IsSec48: -1);
                ObjComm.Pol_UserInteractions( TestAction.INSERT_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.Pol_UserInteractions( TestAction.REMOVE_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));



            }
            // Called for both selected and unselected runs, pairing the Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retvalue;
        }

        public bool ValidateTest()
        {
            bool retvalue = false;
            // Count 0 means no run stored a capture, so the result becomes TEST_EXECUTION_ERROR
            // and Validate812 is not called.
            if (qIvalidationhelpers.Count > 0)
            {
                retvalue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {

                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXECUTION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retvalue;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;

            try
            {
                QITestResult qITest1 = new QITestResult("TD_8_1_2 : Verify Auxiliary Data Transport 6 Odd packet");
                QITestResult prediction_time_test = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double Val = 0;
                // Only the message type, ADT6_AUX_DATA_y2, differs from the _015 call; the outcome
                // is written into testCase.TestResultObject.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, msgType: MsgType.ADT6_AUX_DATA_y2, actualvalue: -1, MsgResults_x: MsgDecodedEnum.MSG_DECODED_PASS, ObjComm: ObjComm);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGVIEWERANDGRLLOG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retvalue;
        }
        public StatusMessage AddStatusMsgs()
        {
        List<StatusMessageElement> statusmessage_lst = new List<StatusMessageElement>();
            // Uses the same message type as the Validate812 call above, so the wait and the
            // grading name the same packet.
            StatusMessageElement statusMessageElement_ADTSL_15_2 = new StatusMessageElement(MsgType.ADT6_AUX_DATA_y2, false, 1, msgDecodedEnum: MsgDecodedEnum.MSG_DECODED_PASS);
            statusMessageElement_ADTSL_15_2.strReceivedExpData = "Tester sent ADT/6o packet.";
            statusMessageElement_ADTSL_15_2.strNotreceivedExpData = "Tester yet to send ADT/6o packet!";
            statusmessage_lst.Add(statusMessageElement_ADTSL_15_2);
            return new StatusMessage(statusmessage_lst, 1);
        }

    }

    /// <summary>
    /// Same flow, with leading byte 0x68, a random-data count of 6 and PROP_DATA_6 as the packet
    /// type for both the wait and Validate812.
    /// </summary>
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_034 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        List<byte> payload = new List<byte>();
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_034()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }


        public bool ExecuteTestcase()
        {
            bool retvalue = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getrandomData(6);
                List<byte> ADT = new List<byte>();
                // 0x68 is the only byte that differs from the _033 override; the random part again
                // uses a count of 6.
                ADT.Add(0x68);
                ADT.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(coilType: CoilType.PRIMARY, ID: SectionID.ILLUMINATORS,
                    sendack: false, Ackdata: true, CoordAxisDetectionOveride: ADT, InterLeafingOveride: false,
                    DataValue_CPX: -1, OveridePatterncode: true, isv1_2_2: 0, IsDirectPTXCPX: false, changeLocK: false, IsSec48: -1);
                ObjComm.Pol_UserInteractions( TestAction.INSERT_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.Pol_UserInteractions( TestAction.REMOVE_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));



            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            // Always false; the result of the run is the helper stored above, not this value.
            return retvalue;
        }

        public bool ValidateTest()
        {
            bool retvalue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Uses qIvalidationhelpers[0]; helpers added by later runs on this instance are
                // left unread.
                retvalue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {

                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXECUTION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retvalue;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;

            try
            {
                QITestResult qITest1 = new QITestResult("TD_8_1_2 : Verify Proprietary/6 packet");
                QITestResult prediction_time_test = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double Val = 0;

                // Checks for PROP_DATA_6 with actualvalue -1 and MSG_DECODED_PASS, the same
                // expectations the ADT cases use.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, msgType: MsgType.PROP_DATA_6, actualvalue: -1, MsgResults_x: MsgDecodedEnum.MSG_DECODED_PASS, ObjComm: ObjComm);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGVIEWERANDGRLLOG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retvalue;
        }
        public StatusMessage AddStatusMsgs()
        {
        List<StatusMessageElement> statusmessage_lst = new List<StatusMessageElement>();
            // The received and not-received texts name Proprietary/6, matching the PROP_DATA_6
            // type given to Validate812.
            StatusMessageElement statusMessageElement_ADTSL_15_2 = new StatusMessageElement(MsgType.PROP_DATA_6, false, 1, msgDecodedEnum: MsgDecodedEnum.MSG_DECODED_PASS);
            statusMessageElement_ADTSL_15_2.strReceivedExpData = "Tester sent Proprietary/6  packet.";
            statusMessageElement_ADTSL_15_2.strNotreceivedExpData = "Tester yet to send Proprietary/6 packet!";
            statusmessage_lst.Add(statusMessageElement_ADTSL_15_2);
            return new StatusMessage(statusmessage_lst, 1);
        }

    }

    /// <summary>
    /// Unlike the other cases, builds the whole override itself from two fixed bytes, a random PRMC
    /// value and random data. Its validation also grades the PRMC it chose, which is kept in
    /// mancode between the two calls.
    /// </summary>
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_035 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Set only by ExecuteTestcase and read by the ValidateTest overload, so the case must run
        /// before it is validated; until a selected run sets it, the value is 0, which the overload
        /// grades as TEST_EXECUTION_ERROR.
        /// </summary>
        private uint mancode = 0;
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_035()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }


        public bool ExecuteTestcase()
        {
            bool retvalue = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // A local list, since this class has no payload field; the override starts with
                // the two fixed bytes 0x71 and 0x13 rather than one leading byte.
                List<byte> payload = new List<byte>() { 0x71, 0x13 };
                // Draws the PRMC value once per selected run and keeps it in mancode, so
                // validation reports the same value that was sent.
                mancode = ModuleHelperTPR.GetRandomPRMC();
                // High byte: for mancode 0x1234, 0x1234 >> 8 is 0x12; the byte cast keeps its low
                // eight bits, and & 0xFF leaves 0x12.
                payload.Add((byte)((byte)(mancode >> 8) & 0xFF));
                // Low byte: 0x1234 & 0xFF gives 0x34, so the list now reads 0x71, 0x13, 0x12,
                // 0x34, high byte first.
                payload.Add((byte)(mancode & 0xFF));
              // The bytes from getrandomData(4) follow the two PRMC bytes.
              payload.AddRange(ObjComm.objhelper.getrandomData(4));

                // The assembled list is passed directly, with no extra leading byte, unlike the
                // other cases.
                ObjComm.StartTestCase_V_1_3(coilType: CoilType.PRIMARY, ID: SectionID.ILLUMINATORS,
                    sendack: false, Ackdata: true, CoordAxisDetectionOveride: payload, InterLeafingOveride: false,
                    DataValue_CPX: -1, OveridePatterncode: true, isv1_2_2: 0, IsDirectPTXCPX: false, changeLocK: false, IsSec48: -1);
                ObjComm.Pol_UserInteractions( TestAction.INSERT_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.Pol_UserInteractions( TestAction.REMOVE_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
               
                // Taken after the wait for the Identification packet listed in AddStatusMsgs
                // below.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));
             


            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retvalue;
        }

        public bool ValidateTest()
        {
            bool retvalue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Passes the same result object that the PRMC sub-result is added to inside the
                // overload.
                retvalue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {

                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXECUTION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retvalue;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;

            try
            {
                QITestResult qITest1 = new QITestResult("TD_8_1_2 : Verify Identification packet");
                QITestResult prediction_time_test = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double Val = 0;
                // Passes actualvalue 3 and MsgDecodedEnum.ID for Identification, in place of the
                // -1 and MSG_DECODED_PASS used by the other cases.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, msgType: MsgType.Identification, actualvalue: 3, MsgResults_x: MsgDecodedEnum.ID, ObjComm: ObjComm);

                // The PRMC check runs only when the capture holds an Identification message;
                // otherwise Find returns null, and no sub-result is graded or added.
                if (qIvalidationhelper.qIMsgs.Find(s => s.msgType == MsgType.Identification) != null)
                {
                    // mancode values 0, 0x24, 0xCACA and 0xFFFF give TEST_EXECUTION_ERROR, and any
                    // other value gives PASS. For example, 0x1234 passes, and the field is still 0
                    // if no selected run set it.
                    if ((mancode == 0 || mancode == 0x24 || mancode == 0xCACA) || mancode == 0xFFFF)
                        qITest1.UpdateTestResult(TestResult.TEST_EXECUTION_ERROR);
                    else
                        qITest1.UpdateTestResult(TestResult.PASS);

                    // ToString("X") writes uppercase hex without leading zeros, so 0x00A5 is shown
                    // as 0xA5 and 0x1234 as 0x1234.
                    qITest1.UpdateTestDesc("Tester set PRMC field is 0x" + mancode.ToString("X").ToUpper());
                    // Attaches the PRMC sub-result to the qITest argument, which ValidateTest()
                    // supplies as testCase.TestResultObject.
                    qITest.AddTest(qITest1);
                }
            }
            catch (Exception ex)
            {
                // Also catches failures in the Find lookup or the PRMC grading; the caller still
                // re-applies the current TestResult.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGVIEWERANDGRLLOG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retvalue;
        }
        public StatusMessage AddStatusMsgs()
        {
        List<StatusMessageElement> statusmessage_lst = new List<StatusMessageElement>();
            // The wait expects one Identification element, and the texts name an ID packet.
            StatusMessageElement statusMessageElement_ADTSL_15_2 = new StatusMessageElement(MsgType.Identification, false, 1, msgDecodedEnum: MsgDecodedEnum.MSG_DECODED_PASS);
            statusMessageElement_ADTSL_15_2.strReceivedExpData = "Tester sent ID packet.";
            statusMessageElement_ADTSL_15_2.strNotreceivedExpData = "Tester yet to send ID packet!";
            statusmessage_lst.Add(statusMessageElement_ADTSL_15_2);
            return new StatusMessage(statusmessage_lst, 1);
        }

    }

    /// <summary>
    /// Same flow, with leading byte 0x76, a random-data count of 7 and ADT7_AUX_DATA_x3; _037
    /// differs only in its leading byte and the y3 type.
    /// </summary>
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_036 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        List<byte> payload = new List<byte>();
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_036()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }


        public bool ExecuteTestcase()
        {
            bool retvalue = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // A count of 7 is shared with _037 and is the largest requested by any case here.
                payload = ObjComm.objhelper.getrandomData(7);
                List<byte> ADT = new List<byte>();
                // 0x76 pairs with the ADT7_AUX_DATA_x3 type used in the wait and the check.
                ADT.Add(0x76);
                ADT.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(coilType: CoilType.PRIMARY, ID: SectionID.ILLUMINATORS,
                    sendack: false, Ackdata: true, CoordAxisDetectionOveride: ADT, InterLeafingOveride: false,
                    DataValue_CPX: -1, OveridePatterncode: true, isv1_2_2: 0, IsDirectPTXCPX: false, changeLocK: false, IsSec48: -1);
                ObjComm.Pol_UserInteractions( TestAction.INSERT_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.Pol_UserInteractions( TestAction.REMOVE_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));



            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retvalue;
        }

        public bool ValidateTest()
        {
            bool retvalue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Validates only the first stored capture, as in the other cases.
                retvalue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {

                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXECUTION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retvalue;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;

            try
            {
                QITestResult qITest1 = new QITestResult("TD_8_1_2 : Verify Auxiliary Data Transport 7 even packet");
                QITestResult prediction_time_test = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double Val = 0;
                // Checks for ADT7_AUX_DATA_x3 with actualvalue -1 and MSG_DECODED_PASS.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, msgType: MsgType.ADT7_AUX_DATA_x3, actualvalue: -1, MsgResults_x: MsgDecodedEnum.MSG_DECODED_PASS, ObjComm: ObjComm);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGVIEWERANDGRLLOG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retvalue;
        }
        public StatusMessage AddStatusMsgs()
        {
        List<StatusMessageElement> statusmessage_lst = new List<StatusMessageElement>();
            // Expects ADT7_AUX_DATA_x3 with MSG_DECODED_PASS, the same type that Validate812
            // checks.
            StatusMessageElement statusMessageElement_ADTSL_15_2 = new StatusMessageElement(MsgType.ADT7_AUX_DATA_x3, false, 1, msgDecodedEnum: MsgDecodedEnum.MSG_DECODED_PASS);
            statusMessageElement_ADTSL_15_2.strReceivedExpData = "Tester sent ADT/7e packet.";
            statusMessageElement_ADTSL_15_2.strNotreceivedExpData = "Tester yet to send ADT/7e packet!";
            statusmessage_lst.Add(statusMessageElement_ADTSL_15_2);
            return new StatusMessage(statusmessage_lst, 1);
        }

    }

    /// <summary>
    /// Last variant: leading byte 0x77, a random-data count of 7, and ADT7_AUX_DATA_y3 for both the
    /// wait and the check.
    /// </summary>
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_037 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        List<byte> payload = new List<byte>();
        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_037()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }


        public bool ExecuteTestcase()
        {
            bool retvalue = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getrandomData(7);
                List<byte> ADT = new List<byte>();
                // 0x77 is the only byte that differs from the _036 override.
                ADT.Add(0x77);
                ADT.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(coilType: CoilType.PRIMARY, ID: SectionID.ILLUMINATORS,
                    sendack: false, Ackdata: true, CoordAxisDetectionOveride: ADT, InterLeafingOveride: false,
                    DataValue_CPX: -1, OveridePatterncode: true, isv1_2_2: 0, IsDirectPTXCPX: false, changeLocK: false, IsSec48: -1);
                ObjComm.Pol_UserInteractions( TestAction.INSERT_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.Pol_UserInteractions( TestAction.REMOVE_INTO_ORIENTATION_SLIDER, CoilType.PRIMARY, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRIMARY));



            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retvalue;
        }

        public bool ValidateTest()
        {
            bool retvalue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Returns the overload's value, which is false on every path, so the outcome is
                // read from TestResultObject.
                retvalue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {

                // Reached whenever no capture was stored, for example when the case was not
                // selected during ExecuteTestcase.
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXECUTION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retvalue;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;

            try
            {
                QITestResult qITest1 = new QITestResult("TD_8_1_2 : Verify Auxiliary Data Transport 7 Odd packet");
                QITestResult prediction_time_test = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);

                double Val = 0;
                // Checks for ADT7_AUX_DATA_y3 with actualvalue -1 and MSG_DECODED_PASS.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, msgType: MsgType.ADT7_AUX_DATA_y3, actualvalue: -1, MsgResults_x: MsgDecodedEnum.MSG_DECODED_PASS, ObjComm: ObjComm);

            }
            catch (Exception ex)
            {
                // Logged with the test id; no exception leaves this method.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGVIEWERANDGRLLOG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retvalue;
        }
        public StatusMessage AddStatusMsgs()
        {
        List<StatusMessageElement> statusmessage_lst = new List<StatusMessageElement>();
            // Expects ADT7_AUX_DATA_y3 with MSG_DECODED_PASS, the same type that Validate812
            // checks above.
            StatusMessageElement statusMessageElement_ADTSL_15_2 = new StatusMessageElement(MsgType.ADT7_AUX_DATA_y3, false, 1, msgDecodedEnum: MsgDecodedEnum.MSG_DECODED_PASS);
            statusMessageElement_ADTSL_15_2.strReceivedExpData = "Tester sent ADT/7o packet.";
            statusMessageElement_ADTSL_15_2.strNotreceivedExpData = "Tester yet to send ADT/7o packet!";
            statusmessage_lst.Add(statusMessageElement_ADTSL_15_2);
            return new StatusMessage(statusmessage_lst, 1);
        }
    }
}
