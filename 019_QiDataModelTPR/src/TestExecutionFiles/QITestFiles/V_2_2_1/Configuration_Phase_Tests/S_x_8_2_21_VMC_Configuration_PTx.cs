/*
 * Runs six near-identical transmitter configuration tests, each of which sends a payload made of
 * two fixed bytes, a random manufacturer code and random user bytes, waits for the tester's reply
 * and then checks the captured traffic. In each class, ExecuteTestcase starts the service and,
 * when the case is selected, builds the payload, starts the run, prompts two coil moves, waits on
 * the status list from AddStatusMsgs and stores the capture in qIvalidationhelpers. It then stops
 * the service. ValidateTest hands the first stored capture to ValidateSubTest, which passes the
 * mancode drawn during execution to a shared validator, so execution must come first. The first
 * five classes use coil L1 and differ only in the second payload byte; the last class uses an EPP
 * coil, section, expected message and phase.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests
{
    /// <summary>
    /// Test Case: 8_2_21_VMC_Configuration_PTx
    /// </summary>
    /// <seealso cref="TCExecutionAbstract" />
    internal class TEST_PTX_CPX_CFG_S02_VMC_006 : TCExecutionAbstract
    {
        private List<byte> payload = new List<byte>();
        /// <summary>
        /// Holds the manufacturer code drawn in ExecuteTestcase and stays 0 until then;
        /// ValidateSubTest reads it so the validator looks for the same code that went into the
        /// payload.
        /// </summary>
        public uint mancode { get; private set; } = 0;
        private List<byte> MajorMinor = new List<byte>();

        /// <summary>
        /// Pres the execution check.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Pres the validation check.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Executes the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            // The service is started before the selection check, so each call starts and stops it
            // even when the case is not selected and nothing is sent.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            // Only a selected case builds a payload and records a capture; an unselected case adds
            // nothing to qIvalidationhelpers, which ValidateTest then reports as RETEST.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Among the L1 classes the second fixed byte is what tells them apart: 0x21 here,
                // then 0x22, 0x23, 0x30 and 0xFF in the following classes.
                List<byte> payload = new List<byte>() { 0x71, 0x21 };
                // Draws a fresh code between 0x0001 and 0xFFFE on every run and keeps it in the
                // property rather than a local, so validation can compare against it later.
                mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                // Appends the code high byte first, since >> binds tighter than &: for mancode
                // 0x1A2B the shift gives 0x1A and the low mask gives 0x2B, so the payload becomes
                // 71 21 1A 2B.
                payload.Add((byte)(mancode >> 8 & 0xff));
                payload.Add((byte)(mancode & 0xff));
                List<byte> userData = ObjComm.objhelper.getrandomData(4);
                // Clears the top bit of the first random byte only, e.g. 0xC5 & 0x7F = 0x45; the
                // other random bytes are appended unchanged.
                userData[0] = (byte)(userData[0] & 0x7F);
                payload.AddRange(userData);

                // Starts the run on coil L1 in section S03_CFG_PTx with the payload built above,
                // which ends with the random user bytes.
                ObjComm.StartTestCase_V_1_3(5, CoilType.L1, SectionID.S03_CFG_PTx, false, true, payload, false, -1, true);

                // The two prompts run in this order, over the centre and then from the centre to
                // the end, before any waiting for messages begins.
                ObjComm.Pol_UserInteractions(TestAction.move_over_center, CoilType.L1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.move_center_to_end, CoilType.L1, true, true, false);

                // Waits on the list built by AddStatusMsgs, whose element carries both the
                // received and the not-received text for the expected packet.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The wait's outcome is not checked here, so whatever was captured is stored and
                // validation decides the result from it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// Validates the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            // Only the first stored capture is validated; with none stored, as for an unselected
            // case, the result becomes RETEST with a setup hint instead.
            if (qIvalidationhelpers.Count > 0)
            {
                 // Passes the case's own result object, so the validation helper works on the same
                 // object whose result is re-applied on the next line.
                 retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result the object holds after validation through
                // UpdateTestResult instead of setting a new value.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Delegates all checking to Validate8_2_21_VMC_EPPTestcase; any exception thrown inside
        /// the try is logged and the method still returns retVal, so errors do not reach
        /// ValidateTest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                // Sub-results are labelled with the spec test ID, numbered 1 for the RP check and
                // 2 for the ID check, and created anew on every call.
                QITestResult tstResult_RP = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP data packet", 1);
                QITestResult tstResult_ID = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ID data packet", 2);

              
                // The argument 2, the identification-and-configuration phase and Renegotiation_NAK
                // are the same in all five L1 classes; the EPP class passes 3, the power transfer
                // phase and Epp_Rec_Pwr_Neg.
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(
                    qITest, qIvalidationhelper, tstResult_RP, tstResult_ID, 2,
                        mancode,
                        Phase_Type.Identification_And_Configuration_Phase,
                        MsgType.Renegotiation_NAK);

              
            }
            catch (Exception ex)
            {
                // Logs the test ID and the exception text at error level; the catch itself changes
                // no test result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Builds the single-entry status list that ExecuteTestcase waits on, choosing the expected
        /// type from the tester configuration at the moment of the call.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Unknown is only a starting value, because both branches below replace it.
            MsgType expMsg = MsgType.Unknown;
            // The expected reply depends on whether Valmedex13 is present and active in the tester
            // configuration. If it is, a Renegotiation_NAK is expected; if it is missing or
            // inactive, a Configuration packet is expected.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals) && notals.isActive)
            {
                expMsg = MsgType.Renegotiation_NAK;
            }
            else
            {
                expMsg = MsgType.Configuration;

            }
            List<StatusMessageElement> strMsgs = new List<StatusMessageElement>();
            // The same expMsg goes into both texts; with Valmedex13 present and active, for
            // example, the received text reads "Tester sent Renegotiation_NAK data packet."
            strMsgs.Add(new StatusMessageElement(expMsg,
                false,
                1,
               msgDecodedEnum: MsgDecodedEnum.RP8_EPP_MODE_POWER_CFG
                )
            {
                strReceivedExpData = $"Tester sent {expMsg} data packet.",
                strNotreceivedExpData = $"Tester yet to send {expMsg} data packet, please adjust the coil!",

            });
            return new StatusMessage(strMsgs);
        }
    }
    /// <summary>
    /// Same flow as the 006 class, except that the second fixed payload byte is 0x22.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_007 : TCExecutionAbstract
    {
        private List<byte> payload = new List<byte>();
        /// <summary>
        /// Readable from outside but set only here; each run of ExecuteTestcase overwrites it with
        /// a newly drawn code.
        /// </summary>
        public uint mancode { get; private set; } = 0;
        /// <summary>
        /// Pres the execution check.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Pres the validation check.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Executes the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // 0x22 in second place is this class's variant; the code and user bytes are built
                // exactly as in the neighbouring classes.
                List<byte> payload = new List<byte>() { 0x71, 0x22 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                payload.Add((byte)(mancode >> 8 & 0xff));
                payload.Add((byte)(mancode & 0xff));
                List<byte> userData = ObjComm.objhelper.getrandomData(4);
                // Masking with 0x7F limits the first user byte to 0x00 through 0x7F, so a drawn
                // 0xFF becomes 0x7F.
                userData[0] = (byte)(userData[0] & 0x7F);
                payload.AddRange(userData);

                ObjComm.StartTestCase_V_1_3(5, CoilType.L1, SectionID.S03_CFG_PTx, false, true, payload, false, -1, true);

                ObjComm.Pol_UserInteractions(TestAction.move_over_center, CoilType.L1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.move_center_to_end, CoilType.L1, true, true, false);

                // The update count is read at this point, after both coil prompts, and passed to
                // the wait together with 10 and 180.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// Validates the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            // The count check comes before the indexer, so qIvalidationhelpers[0] is never read
            // from an empty list.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // RETEST together with the setup hint marks the run as incomplete rather than as a
                // failure.
                testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult tstResult_RP = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP data packet", 1);
                QITestResult tstResult_ID = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ID data packet", 2);


                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(
                    qITest, qIvalidationhelper, tstResult_RP, tstResult_ID, 2,
                        mancode,
                       Phase_Type.Identification_And_Configuration_Phase,
                        MsgType.Renegotiation_NAK);

              
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            MsgType expMsg = MsgType.Unknown;
            // If the key is absent, TryGetValue returns false and && short-circuits, so notals is
            // not read; only a present and active entry selects Renegotiation_NAK.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals) && notals.isActive)
            {
                expMsg = MsgType.Renegotiation_NAK;
            }
            else
            {
                expMsg = MsgType.Configuration;

            }
            List<StatusMessageElement> strMsgs = new List<StatusMessageElement>();
            strMsgs.Add(new StatusMessageElement(expMsg,
                false,
                1,
               msgDecodedEnum: MsgDecodedEnum.RP8_EPP_MODE_POWER_CFG
                )
            {
                strReceivedExpData = $"Tester sent {expMsg} data packet.",
                strNotreceivedExpData = $"Tester yet to send {expMsg} data packet, please adjust the coil!",

            });
            return new StatusMessage(strMsgs);
        }
    }
    /// <summary>
    /// Test Case: 8_2_21_VMC_Configuration_PTx
    /// </summary>
    /// <seealso cref="TCExecutionAbstract" />
    internal class TEST_PTX_CPX_CFG_S02_VMC_008 : TCExecutionAbstract
    {
        private List<byte> payload = new List<byte>();
        public uint mancode { get; private set; } = 0;
        /// <summary>
        /// Pres the execution check.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Pres the validation check.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Executes the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            // Start_Service and Stop_Service both take the same test ID string, so each run is
            // bracketed by a start and a stop for that ID.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The second byte 0x23 sets this case apart from its siblings.
                List<byte> payload = new List<byte>() { 0x71, 0x23 };
                // At the bounds, 0x0001 gives the code bytes 00 01 and 0xFFFE gives FF FE.
                mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                payload.Add((byte)(mancode >> 8 & 0xff));
                payload.Add((byte)(mancode & 0xff));
                List<byte> userData = ObjComm.objhelper.getrandomData(4);
                userData[0] = (byte)(userData[0] & 0x7F);
                payload.AddRange(userData);

                ObjComm.StartTestCase_V_1_3(5, CoilType.L1, SectionID.S03_CFG_PTx, false, true, payload, false, -1, true);

                ObjComm.Pol_UserInteractions(TestAction.move_over_center, CoilType.L1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.move_center_to_end, CoilType.L1, true, true, false);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Built from the captured messages alone; the EPP class also passes a subtest
                // value and a coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// Validates the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// The helper receives the sub-results and the capture and reports through qITest, while
        /// this method's own return value comes from retVal.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult tstResult_RP = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP data packet", 1);
                QITestResult tstResult_ID = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ID data packet", 2);


                // Passing mancode ties the check to the code that was sent in this run's payload.
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(
                    qITest, qIvalidationhelper, tstResult_RP, tstResult_ID, 2,
                        mancode,
                       Phase_Type.Identification_And_Configuration_Phase,
                        MsgType.Renegotiation_NAK);

              
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            MsgType expMsg = MsgType.Unknown;
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals) && notals.isActive)
            {
                expMsg = MsgType.Renegotiation_NAK;
            }
            else
            {
                expMsg = MsgType.Configuration;

            }
            List<StatusMessageElement> strMsgs = new List<StatusMessageElement>();
            // Positional form of the constructor call that the sibling classes write with a named
            // msgDecodedEnum argument; the fourth argument is the decoded kind.
            strMsgs.Add(new StatusMessageElement(expMsg, false, 1, MsgDecodedEnum.RP8_EPP_MODE_POWER_CFG)
            {
                strReceivedExpData = $"Tester sent {expMsg} data packet.",
                strNotreceivedExpData = $"Tester yet to send {expMsg} data packet, please adjust the coil!",

            });
            return new StatusMessage(strMsgs);
        }
    }
    
    /// <summary>
    /// Test Case: 8_2_21_VMC_Configuration_PTx
    /// </summary>
    /// <seealso cref="TCExecutionAbstract" />
    internal class TEST_PTX_CPX_CFG_S02_VMC_009 : TCExecutionAbstract
    {
        private List<byte> payload = new List<byte>();
        public uint mancode { get; private set; } = 0;

        /// <summary>
        /// Pres the execution check.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Pres the validation check.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Executes the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The second byte 0x30 is this class's variant.
                List<byte> payload = new List<byte>() { 0x71, 0x30 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                // For mancode 0x00FF the high byte is 0x00 and the low byte 0xFF, so a leading
                // zero byte is kept and the code always takes two bytes.
                payload.Add((byte)(mancode >> 8 & 0xff));
                payload.Add((byte)(mancode & 0xff));
                List<byte> userData = ObjComm.objhelper.getrandomData(4);
                userData[0] = (byte)(userData[0] & 0x7F);
                payload.AddRange(userData);

                ObjComm.StartTestCase_V_1_3(5, CoilType.L1, SectionID.S03_CFG_PTx, false, true, payload, false, -1, true);

                // Both prompts name coil L1, matching the coil given to StartTestCase_V_1_3 above.
                ObjComm.Pol_UserInteractions(TestAction.move_over_center, CoilType.L1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.move_center_to_end, CoilType.L1, true, true, false);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// Validates the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                // The description set here is what remains when no capture was stored for this
                // run.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult tstResult_RP = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP data packet", 1);
                QITestResult tstResult_ID = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ID data packet", 2);


                // An exception from this call skips the rest of the try block and is caught and
                // logged below.
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(
                    qITest, qIvalidationhelper, tstResult_RP, tstResult_ID, 2,
                        mancode,
                       Phase_Type.Identification_And_Configuration_Phase,
                        MsgType.Renegotiation_NAK);

               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            MsgType expMsg = MsgType.Unknown;
            // The lookup runs on every call, so a change to the Valmedex13 entry between runs
            // changes which message the next wait expects.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals) && notals.isActive)
            {
                expMsg = MsgType.Renegotiation_NAK;
            }
            else
            {
                expMsg = MsgType.Configuration;

            }
            List<StatusMessageElement> strMsgs = new List<StatusMessageElement>();
            strMsgs.Add(new StatusMessageElement(expMsg,
                false,
                1,
               msgDecodedEnum: MsgDecodedEnum.RP8_EPP_MODE_POWER_CFG
                )
            {
                strReceivedExpData = $"Tester sent {expMsg} data packet.",
                strNotreceivedExpData = $"Tester yet to send {expMsg} data packet, please adjust the coil!",

            });
            return new StatusMessage(strMsgs);
        }
    }
    /// <summary>
    /// Test Case: 8_2_21_VMC_Configuration_PTx
    /// </summary>
    /// <seealso cref="TCExecutionAbstract" />
    internal class TEST_PTX_CPX_CFG_S02_VMC_010 : TCExecutionAbstract
    {
        private List<byte> payload = new List<byte>();
        public uint mancode { get; private set; } = 0;
        /// <summary>
        /// Pres the execution check.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Pres the validation check.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Executes the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The second byte 0xFF, the largest byte value, is this class's variant.
                List<byte> payload = new List<byte>() { 0x71, 0xFF };
                mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                payload.Add((byte)(mancode >> 8 & 0xff));
                payload.Add((byte)(mancode & 0xff));
                List<byte> userData = ObjComm.objhelper.getrandomData(4);
                userData[0] = (byte)(userData[0] & 0x7F);
                payload.AddRange(userData);

                // The run starts with the same coil, section and flags as the other L1 classes;
                // only the payload bytes differ.
                ObjComm.StartTestCase_V_1_3(5, CoilType.L1, SectionID.S03_CFG_PTx, false, true, payload, false, -1, true);

                ObjComm.Pol_UserInteractions(TestAction.move_over_center, CoilType.L1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.move_center_to_end, CoilType.L1, true, true, false);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// Validates the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult tstResult_RP = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP data packet", 1);
                QITestResult tstResult_ID = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ID data packet", 2);


                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(
                    qITest, qIvalidationhelper, tstResult_RP, tstResult_ID, 2,
                        mancode,
                       Phase_Type.Identification_And_Configuration_Phase,
                        MsgType.Renegotiation_NAK);

              
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            MsgType expMsg = MsgType.Unknown;
            // A missing Valmedex13 entry and an inactive one both lead to the Configuration
            // branch.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals) && notals.isActive)
            {
                expMsg = MsgType.Renegotiation_NAK;
            }
            else
            {
                expMsg = MsgType.Configuration;

            }
            List<StatusMessageElement> strMsgs = new List<StatusMessageElement>();
            strMsgs.Add(new StatusMessageElement(expMsg, false, 1, MsgDecodedEnum.RP8_EPP_MODE_POWER_CFG)
            {
                strReceivedExpData = $"Tester sent {expMsg} data packet.",
                strNotreceivedExpData = $"Tester yet to send {expMsg} data packet, please adjust the coil!",

            });
            return new StatusMessage(strMsgs);
        }
    }
    /// <summary>
    /// EPP variant of the same flow: second payload byte 0x20, coil EPPM6_0, section
    /// S53_EPP_MODE_CFG_PTx, a fixed expected Epp_Rec_Pwr_Neg message and validation in the power
    /// transfer phase.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_011 : TCExecutionAbstract
    {
        private List<byte> payload = new List<byte>();
        /// <summary>
        /// A private field here instead of a property; it carries the drawn code from
        /// ExecuteTestcase to ValidateSubTest in the same way.
        /// </summary>
        private uint mancode = 0;

        /// <summary>
        /// Pres the execution check.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Pres the validation check.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Executes the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The second byte 0x20 is this class's variant.
                List<byte> payload = new List<byte>() { 0x71, 0x20 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                payload.Add((byte)(mancode >> 8 & 0xff));
                payload.Add((byte)(mancode & 0xff));
                List<byte> userData = ObjComm.objhelper.getrandomData(4);
                userData[0] = (byte)(userData[0] & 0x7F);
                payload.AddRange(userData);

                // Starts on coil EPPM6_0 in section S53_EPP_MODE_CFG_PTx and passes 0 as the first
                // argument, where the L1 classes pass 5.
                ObjComm.StartTestCase_V_1_3(0, CoilType.EPPM6_0, SectionID.S53_EPP_MODE_CFG_PTx, false, true, payload, false, -1, true);

                // The first prompt names coil L1 and the second names EPPM6_0, whereas in the L1
                // classes both prompts name L1.
                ObjComm.Pol_UserInteractions(TestAction.move_over_center, CoilType.L1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.move_center_to_end, CoilType.EPPM6_0, true, true, false);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Tags the capture with the default subtest value and coil EPPM6_0, neither of
                // which the L1 classes pass.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.EPPM6_0));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// Validates the testcase implementation of powertransmitter compliance testcase using valid parameters
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.SELECTED && testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // Reached only when no capture exists and the result is neither SELECTED nor PASS;
                // a case that is still SELECTED, or already PASS, keeps its result and
                // description.
                testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult tstResult_RP = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP data packet", 1);
                QITestResult tstResult_ID = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ID data packet", 2);


                // Passes 3 where the L1 classes pass 2, together with the power transfer phase and
                // Epp_Rec_Pwr_Neg, the same message AddStatusMsgs waits for.
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(
                    qITest, qIvalidationhelper, tstResult_RP, tstResult_ID, 3,
                        mancode,
                       Phase_Type.Power_transfer_Phase,
                        MsgType.Epp_Rec_Pwr_Neg);
                        
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            // The texts name the Received Power packet directly instead of interpolating a message
            // type.
            List<StatusMessageElement> strMsgs = new List<StatusMessageElement>();
            // The expected message is fixed and does not depend on Valmedex13, unlike the L1 cases.
            strMsgs.Add(new StatusMessageElement(MsgType.Epp_Rec_Pwr_Neg,
                false,
                1,
               msgDecodedEnum: MsgDecodedEnum.RP8_EPP_MODE_POWER_CFG
                )
            {
                strReceivedExpData = "Tester sent Received Power data packet.",
                strNotreceivedExpData = "Tester yet to send Received Power data packet, please adjust the coil!",

            });
            return new StatusMessage(strMsgs);
        }
    }
}
