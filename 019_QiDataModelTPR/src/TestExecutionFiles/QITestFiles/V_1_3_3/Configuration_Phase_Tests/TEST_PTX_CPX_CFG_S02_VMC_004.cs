/*
 * Runs one configuration-phase test whose payload is 0x71, one random byte, a random manufacturer
 * code and four random bytes. The random byte is kept in MajorMinor and the code in mancode.
 * ExecuteTestcase sends the payload, waits and stores one capture. ValidateSubTest splits the kept
 * byte into nibbles to check the identification packet, and compares the decoded manufacturer code
 * with mancode. Both fields are filled only by ExecuteTestcase, so it must run before validation.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_004 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Holds the drawn manufacturer code, shared from ExecuteTestcase to ValidateSubTest. It is
        /// 0 until then.
        /// </summary>
        uint mancode = 0;
        /// <summary>
        /// Holds the single random byte sent after 0x71. It stays empty until ExecuteTestcase runs
        /// for a selected test.
        /// </summary>
        List<byte> MajorMinor = new List<byte>();
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }


        /// <summary>
        /// Returns false on every path. Service start and stop run regardless of selection, and
        /// only a selected test builds the payload and adds a capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var quit = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)         //testcase exist to execute
            {
                //Add to containertype, version, major,minor
                List<byte> temppayload = new List<byte>() { 0x71 };
                // One byte from getrandomData_nonzero. It is kept in the field because validation
                // derives its expected values from it.
                MajorMinor = ObjComm.objhelper.getrandomData_nonzero(1);
                temppayload.AddRange(MajorMinor);
                //Add random data for  Manusf.code,SN2,SN3,SN4
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                // The code is sent high byte first: 0x1234 adds 0x12, then 0x34.
                temppayload.Add((byte)(mancode >> 8 & 0xFF));
                temppayload.Add((byte)(mancode & 0xFF));
                List<byte> tempdata = ObjComm.objhelper.getrandomData(4);
                // Clears the top bit of the first random byte, so 0xC5 becomes 0x45.
                tempdata[0] = (byte)(tempdata[0] & 0x7F);
                temppayload.AddRange(tempdata);

                //Start MS with current test setting
                ObjComm.StartTestCase_V_1_3(5, CoilType.COIL_1, SectionID.CHARGING, false, true, temppayload);
                // After the test case starts with this payload, the timer start and end actions
                // run back to back. The wait on the AddStatusMsgs set follows before the capture
                // is read.
                ObjComm.Pol_UserInteractions(TestAction.TimerStart, CoilType.COIL_1);
                ObjComm.Pol_UserInteractions(TestAction.TimerEnd, CoilType.COIL_1);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one capture is kept, and ValidateTest reads it at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return quit;
        }


        /// <summary>
        /// With no capture, ValidateSubTest is skipped and the result becomes COIL_NOT_POSITIONED
        /// with a re-run message.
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
        /// Adds up to three numbered sub-results. A missing phase gives only a failed configuration
        /// result. A missing identification packet gives a COIL_NOT_POSITIONED version result and
        /// no manufacturer-code result. If MajorMinor is empty, First() throws; the catch logs it,
        /// and earlier sub-results stay.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {

                #region Validation

                QITestResult config_rcvd = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult major_minor = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify major and minor version", 2);
                QITestResult prmc = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Manufacturer code", 3);

                // Both packets are searched for only within the first
                // Identification_And_Configuration_Phase.
                var configphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0);

                if (configphase != null)
                {
                    QIMsg config = ObjComm.objhelper.GetExpectedPacketfromPhase(configphase, MsgType.Configurationdata);

                    if (config != null)
                    {
                        // Maps the packet's global index and timing onto the sub-result before it
                        // passes.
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
                        // Expects the low nibble and then the high nibble of the byte sent. For
                        // 0x5A the values are 10 and 5. The manufacturer code passes only when the
                        // decoded Manufacturer_Code equals mancode. A missing element gives null
                        // and fails, and the four listed codes give COIL_NOT_POSITIONED.
                        ObjComm.objhelper.VerifyIdentificationPacket(major_minor, minor, -1, MajorMinor.First() & 0x0F, (MajorMinor.First() >> 4) & 0x0F, 0);
                        qITest.AddTest(major_minor, true);

                        //2.5.5 b,c
                        if (mancode == 0x00 || mancode == 0x24 || mancode == 0xCABA || mancode == 0xFFFF)
                            prmc.UpdateTestResult(TestResult.COIL_NOT_POSITIONED);
                        else
                            prmc.UpdateTestResult(ObjComm.objhelper.GetQIdecodedElement(minor.iMsgElements, MsgDecodedEnum.Manufacturer_Code)?.ParamValue == mancode ? TestResult.PASS : TestResult.FAIL);

                        // Upper-case hex: 0x1A2B prints as is, while 0x3C gets the 0x00 prefix and
                        // prints as 0x003C.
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
                // Logs the exception with the test id. The method then returns retval.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AllDebugMessages, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return retval;
        }


        /// <summary>
        /// Builds the expected set passed to waitforvalidMsgs. It holds one Configurationdata
        /// element for PC_MPT_Configuration, with texts for the received and not-yet-received
        /// states.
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
