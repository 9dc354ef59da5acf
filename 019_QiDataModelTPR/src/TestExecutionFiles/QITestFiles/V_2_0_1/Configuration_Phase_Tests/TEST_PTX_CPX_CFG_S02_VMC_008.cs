/*
 * Runs a configuration-phase test in which the tester sends input bytes that carry a random
 * manufacturer code, then checks the captured log. When the case is selected, ExecuteTestcase
 * draws the code into the mancode field, builds the bytes, starts the test on the Downg_ACC coil,
 * waits for a Configuration packet and stores the capture as one validation helper. ValidateTest
 * passes that helper to ValidateSubTest, which adds results for the Configuration packet, the ID
 * packet version and the manufacturer code. Because mancode links the two steps, execution must
 * run first on the same instance.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_008 : TCExecutionAbstract
    {
        /// <summary>
        /// Written in ExecuteTestcase and read in ValidateSubTest. It stays 0 when the draw is
        /// skipped, but validation then has no helper and never reaches the code check.
        /// </summary>
        uint mancode = 0;
        List<byte> MajorMinor = new List<byte>();
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public TEST_PTX_CPX_CFG_S02_VMC_008()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool results = false;
            // Stop_Service below runs whether or not the case is selected, closing the service
            // opened here.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The input is two fixed bytes, then the code high byte first, then four random
                // bytes, eight bytes in all. For mancode 0x1234 the code bytes are 0x12 and 0x34.
                List<byte> ConfigInputParameter = new List<byte> { 0x71, 0x23 };
                // The draw is bounded by 1 and ushort.MaxValue - 1 (65534), so it fits in the two
                // bytes appended below.
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, ushort.MaxValue - 1);
                ConfigInputParameter.Add((byte)((mancode >> 8) & 0XFF));
                ConfigInputParameter.Add((byte)(mancode & 0XFF));
                List<byte> randomnmbers = ObjComm.objhelper.getrandomData(4);
                // Clears the top bit of the first random byte, so 0xC5 becomes 0x45; the other
                // three bytes are left as drawn.
                randomnmbers[0] = (byte)(randomnmbers[0] & 0x7F);
                ConfigInputParameter.AddRange(randomnmbers);
                // Starts the case in the OPTIONAL section on the Downg_ACC coil with these eight
                // bytes, under spec version 2.0.1.
                ObjComm.StartTestCase_V_1_3(AdditionalTestcasesEnum_V_1_3.ALLTestCaseInAXis, CoilType.Downg_ACC, SectionID.OPTIONAL, false, true, ConfigInputParameter, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0_1);
                ObjComm.Pol_UserInteractions(TestAction.TestExecute, CoilType.Downg_ACC, true);

                ObjComm.Pol_UserInteractions(TestAction.USER_ADJUST_COIL, CoilType.Downg_ACC, true);
                // After the coil-adjust prompt, waits on the single Configuration status element
                // built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture becomes the only helper, which ValidateTest reads as
                // qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BimodalTest_SingleTest, CoilType.Downg_ACC));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return results;
        }

        /// <summary>
        /// An empty helper list, as after an unselected run, gives COMMUNICATION_ERROR. Otherwise
        /// the sub-results go onto TestResultObject, and its own TestResult is passed back to
        /// UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return result;
        }

        /// <summary>
        /// Without a configuration phase, only the Configuration result is added, as FAIL. With
        /// one, the Configuration result is added as PASS or FAIL. If an ID packet is also present,
        /// the version and manufacturer results follow; if not, only the version result is added,
        /// as COMMUNICATION_ERROR.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool results = false;
            try
            {

                QITestResult qiResult_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult qiResult_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify major and minor version", 2);
                QITestResult qiResult_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Manufacturer code", 3);

                QIPhaseControl Config_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2);

                if (Config_Phase != null)
                {
                    QIMsg recqimsgCFG = ObjComm.objhelper.GetExpectedPacketfromPhase(Config_Phase, MsgType.Configuration, 1);
                    if (recqimsgCFG != null)
                    {

                        // The pass result is linked to the packet's global index and its start and
                        // stop times, and the time is printed in milliseconds.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiResult_1, recqimsgCFG.GlobalPktIndex, recqimsgCFG.dStartTime, recqimsgCFG.dStopTime);
                        qiResult_1.UpdateTestResult(TestResult.PASS);
                        qiResult_1.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(recqimsgCFG.dStartTime, Units.MILLI), -1);
                        qITest.AddTest(qiResult_1);

                    }
                    else
                    {
                        qiResult_1.UpdateTestResult(TestResult.FAIL);
                        qiResult_1.UpdateTestDesc("Tester failed to send Configuration packet", -1);
                        qITest.AddTest(qiResult_1);
                    }

                    // The first individualMsg is taken as the ID packet, whether or not a
                    // Configuration packet was found.
                    QIMsg qiMsg_reccfg = ObjComm.objhelper.GetExpectedPacketfromPhase(Config_Phase, MsgType.individualMsg, 1);


                    if (qiMsg_reccfg != null)
                    {
                        ObjComm.objhelper.VerifyIdentificationPacket(qiResult_2, qiMsg_reccfg, -1, 3, 2);
                        qITest.AddTest(qiResult_2);

                        // The code is judged from mancode, the value drawn during execution, not
                        // from a captured packet. Any of the four listed values gives
                        // COMMUNICATION_ERROR, and every other value passes.
                        if (mancode == 0x00 || mancode == 0x24 || mancode == 0xCAEA || mancode == 0xFFFF)
                        {
                            qiResult_3.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                        }
                        else
                        {
                            qiResult_3.UpdateTestResult(TestResult.PASS);
                        }
                        // Values up to 255 get "00" before their hex digits, so 0x2A prints as
                        // "0x002A" while 0x1234 prints as "0x1234".
                        if (mancode > 255)
                            qiResult_3.UpdateTestDesc("Tester set PRMC field is 0x" + mancode.ToString("X").ToUpper(), -1);
                        else
                            qiResult_3.UpdateTestDesc("Tester set PRMC field is 0x00" + mancode.ToString("X").ToUpper(), -1);
                        qITest.AddTest(qiResult_3);
                    }
                    else
                    {
                        qiResult_2.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                        qiResult_2.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun", -1);
                        qITest.AddTest(qiResult_2);
                    }
                }
                else
                {
                    qiResult_1.UpdateTestResult(TestResult.FAIL);
                    qiResult_1.UpdateTestDesc("Tester failed to send configuration packet,verify the setup and rerun", -1);
                    qITest.AddTest(qiResult_1);
                }
            }
            catch (Exception err)
            {
                // An exception is only logged, and sub-results already added stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + err);
            }
            return results;
        }

        /// <summary>
        /// One status element, for the Configuration packet, with received and not-received texts;
        /// the StatusMessage is built with 1, the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement sme_1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.DEC_GENERIC);
            sme_1.strReceivedExpData = "Tester sent Configuration data packet.";
            sme_1.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
            statusMessages.Add(sme_1);

            StatusMessage sm_Msg = new StatusMessage(statusMessages, 1);
            return sm_Msg;
        }
    }
}
