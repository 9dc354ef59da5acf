/*
 * Runs a configuration-phase test. It builds a payload that carries a random manufacturer code and
 * starts a capture with it. Later it checks that the tester's Identification packet reports that
 * code. ExecuteTestcase stores the captured messages in qIvalidationhelpers. ValidateTest passes
 * the first entry to ValidateSubTest, which adds one to three sub-results to the test result:
 * configuration packet, minor version and manufacturer code. The mancode field links the two
 * stages, so validation compares against the value drawn during the preceding execution.
 * AddStatusMsgs supplies the wait condition, which is a single Configuration packet.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_001 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Drawn in ExecuteTestcase and compared in ValidateSubTest. It stays 0 when the test case
        /// is not selected, and ValidateSubTest then reports Inconclusive.
        /// </summary>
        uint mancode = 0;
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
            // Start_Service and Stop_Service bracket the whole execution, and Stop_Service runs
            // even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The payload is two fixed bytes, then the two bytes of the manufacturer code,
                // then four random bytes, for eight bytes in all.
                List<byte> payload = new List<byte> { 0x71, 0x20 };

                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 0xFFFE);

                // The code is written high byte first, so 0x1234 gives 0x12 and then 0x34.
                payload.Add((byte)((mancode >> 8) & 0xFF));
                payload.Add((byte)((mancode & 0xFF)));

                List<byte> restpayload = ObjComm.objhelper.getrandomData(4);
                // Clears only the top bit of the first random byte, so 0xC5 becomes 0x45. The
                // other three bytes stay as drawn.
                restpayload[0] = (byte)(restpayload[0] & 0x7F);

                payload.AddRange(restpayload);
                ObjComm.StartTestCase_V_1_3(5, CoilType.LPC, SectionID._13_753, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0);
                ObjComm.Pol_UserInteractions(TestAction.DRV_ON, CoilType.BCV, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.INT_MID, CoilType.LPC, true, true, false);
                // Waits until the status condition from AddStatusMsgs is met before the updated
                // messages are taken as the capture.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.LPC));


            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // With nothing captured, the case is marked Inconclusive rather than failed.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the overall result after ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {


                QITestResult qITestResults = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult IdResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify minor version", 2);
                QITestResult manResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Manufacturer code", 3);


                // The configuration check and the ID check both look inside this phase. If it is
                // absent, only the configuration sub-result is written, as FAIL.
                var configphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2, MsgType.Digital_Ping);
                if (configphase != null)
                {
                    var packet = ObjComm.objhelper.GetExpectedPacketfromPhase(configphase, MsgType.Configuration);
                    if (packet != null)
                    {

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResults, packet.GlobalPktIndex, packet.dStartTime, packet.dStopTime);
                        qITestResults.UpdateTestResult(TestResult.PASS);
                        qITestResults.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(packet.dStartTime, Units.MILLI));
                        qITest.AddTest(qITestResults, true);
                    }
                    else
                    {
                        qITestResults.UpdateTestResult(TestResult.FAIL);
                        qITestResults.UpdateTestDesc("Tester failed to send Configuration packet");
                        qITest.AddTest(qITestResults, true);
                    }
                    // The ID packet is searched for even when the Configuration packet was not
                    // found, so both outcomes can be reported together.
                    var IDpacket = ObjComm.objhelper.GetExpectedPacketfromPhase(configphase, MsgType.Identification);
                    if (IDpacket != null)
                    {
                        // Fills IdResult from the decoded ID packet. IdResult is then added
                        // whatever it was set to.
                        ObjComm.objhelper.VerifyIdentificationPacket(IdResult, IDpacket, -1, 0, -1, 0);

                        qITest.AddTest(IdResult, true);


                        // These code values give Inconclusive. Any other code passes only when the
                        // ID packet carries it.
                        if (mancode == 0x00 || mancode == 0x24 || mancode == 51914 || mancode == 0xFFFF)
                            manResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        else
                            manResult.UpdateTestResult(ObjComm.objhelper.GetQIdecodedElement(IDpacket.iMsgElements, MsgDecodedEnum.Manufacturer_Code)?.ParamValue == mancode ? TestResult.PASS : TestResult.FAIL);

                        // Codes up to 255 get "0x00" prepended, so 0x3A reads "0x003A". Larger
                        // codes print as plain hex, such as "0x1234".
                        if (mancode > 255)
                            manResult.UpdateTestDesc("Tester set PRMC field is 0x" + mancode.ToString("X"));
                        else
                            manResult.UpdateTestDesc("Tester set PRMC field is 0x00" + mancode.ToString("X"));


                        qITest.AddTest(manResult, true);
                    }
                    else
                    {
                        // Without an ID packet, the manufacturer-code sub-result is not added at
                        // all.
                        IdResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        IdResult.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun");
                        qITest.AddTest(IdResult, true);
                    }
                }
                else
                {
                    qITestResults.UpdateTestResult(TestResult.FAIL);
                    qITestResults.UpdateTestDesc("Tester failed to send configuration packet,verify the setup and rerun");
                    qITest.AddTest(qITestResults, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Sub-results added before the throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Builds a single-element status message, which is satisfied once a Configuration packet
        /// is seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementsnoload = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.Configuration, false, 1);
            sme.strReceivedExpData = "Tester sent Configuration data packet.";
            sme.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
            statusMessageElementsnoload.Add(sme);
            return new StatusMessage(statusMessageElementsnoload, 1);
        }
    }
}
