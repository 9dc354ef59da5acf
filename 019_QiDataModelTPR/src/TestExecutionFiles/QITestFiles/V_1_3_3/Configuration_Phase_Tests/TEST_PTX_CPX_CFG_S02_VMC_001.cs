/*
 * Runs one configuration-phase test. ExecuteTestcase sends a payload made of 0x71, the fixed byte
 * 0x10, a random manufacturer code and four random bytes, waits for the traffic, and stores what
 * it captured. ValidateTest then checks that capture for three things: a configuration packet, the
 * version fields of the identification packet, and the manufacturer code. The field mancode
 * carries the random code from execution to validation, so ExecuteTestcase must run first. The
 * findings go into three numbered sub-results under the test's result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_001 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Holds the manufacturer code drawn in ExecuteTestcase so that ValidateSubTest can read it
        /// back. It stays 0 until a selected test has run.
        /// </summary>
        uint mancode = 0;
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns false on every path. Start_Service and Stop_Service wrap the run whether or not
        /// the test is selected. Only a selected test sends a payload and adds a capture to
        /// qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var quit = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)         //testcase exist to execute
            {
                //Add to containertype, version, major,minor
                List<byte> temppayload = new List<byte>() { 0x71, 0x10 };
                //Add random data for  Manusf.code,SN2,SN3,SN4
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                // The code goes into the payload high byte first: for mancode 0x1234 the payload
                // gets 0x12, then 0x34.
                temppayload.Add((byte)(mancode >> 8 & 0xFF));
                temppayload.Add((byte)(mancode & 0xFF));
                List<byte> tempdata = ObjComm.objhelper.getrandomData(4);
                // Clears the top bit of the first random byte, so 0xC5 becomes 0x45. The other
                // three bytes stay fully random.
                tempdata[0] = (byte)(tempdata[0] & 0x7F);
                temppayload.AddRange(tempdata);

                //Start MS with current test setting
                ObjComm.StartTestCase_V_1_3(5, CoilType.COIL_1, SectionID.CHARGING, false, true, temppayload);
                // Once the test case has started with this payload, the timer start and end
                // interactions run back to back. The wait then gets 10, 180, the current update
                // count and the set from AddStatusMsgs, and the capture is taken after it.
                ObjComm.Pol_UserInteractions(TestAction.TimerStart, CoilType.COIL_1);
                ObjComm.Pol_UserInteractions(TestAction.TimerEnd, CoilType.COIL_1);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only this one capture is stored, and ValidateTest reads it at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return quit;
        }

        /// <summary>
        /// With no capture, as when the test was not selected, ValidateSubTest is skipped. The
        /// whole result becomes COIL_NOT_POSITIONED with a re-run hint instead.
        /// </summary>
        public override bool ValidateTest()
        {
            var retval = false;

            if (this.qIvalidationhelpers.Count > 0)
            {
                retval = ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COIL_NOT_POSITIONED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retval;
        }

        /// <summary>
        /// Builds three sub-results numbered 1 to 3 and adds to qITest only the ones the capture
        /// reaches. A missing phase adds just the configuration result, as FAIL. A missing
        /// identification packet adds the configuration result plus a COIL_NOT_POSITIONED version
        /// result, and never the manufacturer-code result.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {

                #region Validation

                QITestResult config_rcvd = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult major_minor = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify minor version", 2);
                QITestResult prmc = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Manufacturer code", 3);

                // Takes the Identification_And_Configuration_Phase at index 0. Both packets below
                // are searched for only inside this phase.
                var configphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0);

                if (configphase != null)
                {
                    QIMsg config = ObjComm.objhelper.GetExpectedPacketfromPhase(configphase, MsgType.Configurationdata);

                    if (config != null)
                    {
                        // Links the sub-result to the packet's global index and its start and stop
                        // times before marking it PASS.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(config_rcvd, config.GlobalPktIndex, config.dStartTime, config.dStopTime);
                        config_rcvd.UpdateTestResult(TestResult.PASS);
                        config_rcvd.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(config.dStartTime));
                        qITest.AddTest(config_rcvd, true);
                    }
                    else
                    {
                        config_rcvd.UpdateTestResult(TestResult.FAIL);
                        config_rcvd.UpdateTestDesc("Tester failed to send Configuration packet");
                        qITest.AddTest(config_rcvd, true);
                    }

                    QIMsg minor = ObjComm.objhelper.GetExpectedPacketfromPhase(configphase, MsgType.Identification);

                    if (minor != null)
                    {
                        // Checks the identification packet against the values given, including 0,
                        // which is the low nibble of the 0x10 byte sent. For the manufacturer
                        // code, the four listed values give COIL_NOT_POSITIONED. Any other code
                        // passes only if the decoded Manufacturer_Code equals mancode. A missing
                        // decoded element yields null, which fails the comparison.
                        ObjComm.objhelper.VerifyIdentificationPacket(major_minor, minor, -1, 0, -1, 0);
                        qITest.AddTest(major_minor, true);

                        //2.5.5 b,c
                        if (mancode == 0x00 || mancode == 0x24 || mancode == 0xCABA || mancode == 0xFFFF)
                            prmc.UpdateTestResult(TestResult.COIL_NOT_POSITIONED);
                        else
                            prmc.UpdateTestResult(ObjComm.objhelper.GetQIdecodedElement(minor.iMsgElements, MsgDecodedEnum.Manufacturer_Code)?.ParamValue == mancode ? TestResult.PASS : TestResult.FAIL);

                        // The hex text is upper case. 0x1A2B prints as 0x1A2B, while 0x3C takes
                        // the 0x00 prefix and prints as 0x003C.
                        if (mancode > 0xFF)
                            prmc.UpdateTestDesc("Tester set PRMC field is 0x" + Convert.ToString(mancode, 16).ToUpper());
                        else
                            prmc.UpdateTestDesc("Tester set PRMC field is 0x00" + Convert.ToString(mancode, 16).ToUpper());
                        qITest.AddTest(prmc, true);
                    }
                    else
                    {
                        major_minor.UpdateTestResult(TestResult.COIL_NOT_POSITIONED);
                        major_minor.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun");
                        qITest.AddTest(major_minor, true);
                    }
                }
                else
                {
                    config_rcvd.UpdateTestResult(TestResult.FAIL);
                    config_rcvd.UpdateTestDesc("Tester failed to send configuration packet,verify the setup and rerun");
                    qITest.AddTest(config_rcvd, true);
                }

                #endregion
            }
            catch (System.Exception ex)
            {
                // The exception is only logged with the test id. Any sub-results added before it
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AllDebugMessages, testCase.TestId + "--> ValidateTest()" + ex);
            }

            // retval is never reassigned here, so the outcome is read from the sub-results added
            // to qITest, not from this value.
            return retval;
        }


        /// <summary>
        /// Builds the expected-message set handed to waitforvalidMsgs. It holds one
        /// Configurationdata element tied to PC_MPT_Configuration, with texts for its received and
        /// not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ExpMsgs = new List<StatusMessageElement>();
            StatusMessageElement expmsg;

            expmsg = new StatusMessageElement(MsgType.Configurationdata, false, 1, MsgDecodedEnum.PC_MPT_Configuration);
            expmsg.strReceivedExpData = "Tester sent Configuration data packet.";
            expmsg.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";

            ExpMsgs.Add(expmsg);

            StatusMessage statusMsg = new StatusMessage(ExpMsgs, 1);

            return statusMsg;
        }

    }
}
