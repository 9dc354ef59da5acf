/*
 * Runs one ping-phase test case on the TX coil in section S01 and checks the message it produces.
 * When the case is selected, ExecuteTestcase sends 0x77 followed by random bytes, issues Start and
 * Stop interactions, waits for the message set up in AddStatusMsgs and stores the capture in
 * qIvalidationhelpers. ValidateTest hands the first stored capture to ValidateSubTest, which
 * checks it with Validate812 for message type _119E. With no capture, the result becomes NA.
 */
#region References
using System;
using System.Collections.Generic;

using AppFrameWork;

using TelroTra;
using TelroTraTPR;


using QiDataResultsModel;
#endregion
#region typedefs
using MSPLogData = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.Collections.Generic.List<byte>, System.DateTime>>;
using RawLogData = System.Collections.Generic.Dictionary<
                        System.Collections.Generic.KeyValuePair<System.DateTime, System.DateTime>,
                        System.Collections.Generic.List<System.Array>
                    >;
#endregion
namespace QiDataModelTPR
{
    namespace TestExecutionFiles
    {
        namespace QITestFiles
        {
            namespace V_1_3_3
            {
                namespace Ping_Phase_Tests
                {
                    class TEST_PTX_CPX_PNG_S01_ILL_037 : TCExecutionAbstract
                    {
                        /// <summary>
                        /// Random bytes of the most recent selected run; replaced on each selected
                        /// ExecuteTestcase call.
                        /// </summary>
                        List<byte> payload = new List<byte>();
                        #region Pre and Post Execution
                        /// <summary>
                        /// Write the pretestexecution or reading of messages for the next test
                        /// </summary>
                        public override void PreExecutionCheck()
                        {
                            // nothing to do for now.
                        }
                        /// <summary>
                        /// Prevalidation e.g checking capture msgs
                        /// </summary>
                        /// <returns></returns>
                        public override bool PreValidationCheck()
                        {
                            // Always true, so validation is never held back here.
                            return true;
                        }
                        #endregion

                        #region Execution
                        /// <summary>
                        /// implement the TestCaseExecution in this method.
                        /// </summary>
                        /// <returns></returns>
                        public override bool ExecuteTestcase()
                        {
                            // Never reassigned, so false is returned on every path; results travel
                            // to validation through qIvalidationhelpers.
                            bool bRetVal = false;

                            // Opened before the selection check and closed after it, so
                            // Start_Service and Stop_Service pair up with the same test id whether
                            // or not the case is selected.
                            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                            // When the case is not selected, no bytes are sent and no helper is
                            // added, so ValidateTest will record NA.
                            if (testCase.TestResultObject.m_IsSelected)
                            {
                                payload = ObjComm.objhelper.getrandomData(7);

                                List<Byte> dataBytes1 = new List<byte>();
                                // 0x77 leads and the random payload follows in order: [p0, p1, …]
                                // becomes [0x77, p0, p1, …].
                                dataBytes1.Add(0x77);
                                dataBytes1.AddRange(payload);
                                ObjComm.StartTestCase_V_1_3(2, CoilType.TX, SectionID.S01, false, true, dataBytes1);
                                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.TX);
                                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.TX);
                                // Waits for the message described by AddStatusMsgs; its message
                                // type must stay the same as the one passed to Validate812 in
                                // ValidateSubTest.
                                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                                // The messages returned by Getupdatedmsgs are tagged with subtest
                                // A and the TX coil; one helper is appended per selected run and
                                // only the first is validated.
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.TX));
                            }
                            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                            return bRetVal;
                        }
                        #endregion

                        #region Validation
                        /// <summary>
                        /// Validate the testcase. and retrieve the measurement data
                        /// </summary>
                        /// <returns></returns>
                        public override bool ValidateTest()
                        {
                            bool bRetVal = false;

                            if (qIvalidationhelpers.Count > 0)
                            {
                                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                                // Stores whatever TestResult the result object carries after
                                // ValidateSubTest, so the outcome depends on that object's state,
                                // not on the returned flag.
                                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                            }
                            else
                            {
                                // Without any capture the case is marked NA, not failed, and the
                                // description tells the operator to check the setup and rerun.
                                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                            }
                            return bRetVal;
                        }
                        /// <summary>
                        /// Runs Validate812 for message type _119E on the given capture, using the
                        /// test's result and measurement objects; ValidateTest passes that same
                        /// result object as qITest. Any exception is caught and logged, so
                        /// validation carries on without it.
                        /// </summary>
                        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
                        {
                            bool bRetVal = false;

                            try
                            {
                                QITestResult QiSubTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport 7 Odd packet");
                                QITestResult QiSubTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);

                                double dbFrequency = 0;
                                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType._119E, -1, MsgDecodedEnum.UNIQUE_ID_RESPONSE_MSG, testCase.m_MeasurementObj);
                            }
                            catch (Exception ex)
                            {
                                // Logs the test id, a method tag and the exception text using
                                // file_output_only_detailederror mode.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.file_output_only_detailederror, (testCase.TestId + " --> ValidateTest()") + ex);
                            }
                            return bRetVal;
                        }
                        /// <summary>
                        /// Builds the single status element that waitforvalidMsgs waits on: message
                        /// type _119E plus texts for the received and not-received cases, wrapped
                        /// as a Mandatory-level StatusMessage.
                        /// </summary>
                        public StatusMessage AddStatusMsgs()
                        {
                            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();
                            StatusMessageElement statusMessageElementObj = new StatusMessageElement(MsgType._119E, false, 1, MsgDecodedEnum.UNIQUE_ID_RESPONSE_MSG);
                            statusMessageElementObj.strReceivedExpData = "Tester sent ADT/7o packet.";
                            statusMessageElementObj.strNotreceivedExpData = "Tester yet to send ADT/7o packet!";
                            statusMessageElement.Add(statusMessageElementObj);
                            return new StatusMessage(statusMessageElement, (int)QIMsgLevels.Mandatory);
                        }
                        #endregion
                    }
                }
            }
        }
    }
}
