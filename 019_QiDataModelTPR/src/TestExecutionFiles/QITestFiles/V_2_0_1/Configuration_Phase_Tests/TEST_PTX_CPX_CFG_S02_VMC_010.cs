/*
 * Runs a configuration-phase test in which the tester's input bytes embed a randomly drawn
 * manufacturer code, and then validates the captured log. For a selected case, ExecuteTestcase
 * draws the code into mancode, assembles the bytes, starts the test on the Downg_ACC coil, waits
 * for a Configuration packet and stores the capture as one helper. ValidateTest passes the helper
 * to ValidateSubTest, which adds results for the Configuration packet, the ID packet's version and
 * the manufacturer code. The check reads mancode from the same instance, so execution has to come
 * first.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_010 : TCExecutionAbstract
    {
        /// <summary>
        /// Carries the drawn code from ExecuteTestcase to ValidateSubTest. A value of 0 means no
        /// draw happened, in which case validation ends early with no helper.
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

        public TEST_PTX_CPX_CFG_S02_VMC_010()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool results = false;
            // Stop_Service at the end closes this service, selected case or not.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Final layout is two fixed bytes, the code high byte then low byte, and four
                // random bytes. A code of 0x1234 contributes 0x12, 0x34.
                List<byte> ConfigInputParameter = new List<byte> { 0x71, 0xFF };
                // Bounded by 1 and 65534 so that the code fits the two bytes split off below.
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, ushort.MaxValue - 1);
                ConfigInputParameter.Add((byte)((mancode >> 8) & 0XFF));
                ConfigInputParameter.Add((byte)(mancode & 0XFF));
                List<byte> randomnmbers = ObjComm.objhelper.getrandomData(4);
                // Keeps the low seven bits of the first random byte, so 0xF0 becomes 0x70; the
                // other three are untouched.
                randomnmbers[0] = (byte)(randomnmbers[0] & 0x7F);
                ConfigInputParameter.AddRange(randomnmbers);
                // The start call targets the OPTIONAL section on the Downg_ACC coil with spec
                // version 2.0.1 and these eight bytes.
                ObjComm.StartTestCase_V_1_3(AdditionalTestcasesEnum_V_1_3.ALLTestCaseInAXis, CoilType.Downg_ACC, SectionID.OPTIONAL, false, true, ConfigInputParameter, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0_1);
                ObjComm.Pol_UserInteractions(TestAction.TestExecute, CoilType.Downg_ACC, true);

                ObjComm.Pol_UserInteractions(TestAction.USER_ADJUST_COIL, CoilType.Downg_ACC, true);
                // Waits, after the operator adjusts the coil, on the single Configuration element
                // from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This is the only helper added; ValidateTest reads it as qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BimodalTest_SingleTest, CoilType.Downg_ACC));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return results;
        }

        /// <summary>
        /// A missing helper gives COMMUNICATION_ERROR and a re-run hint. Otherwise ValidateSubTest
        /// adds sub-results and TestResultObject's own TestResult is passed back to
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
        /// Without the configuration phase, one FAIL Configuration result is added. With it, the
        /// Configuration result always goes in, and the ID packet lookup decides the rest: found
        /// adds the version and manufacturer results, missing adds only the version result as
        /// COMMUNICATION_ERROR.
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

                        // The pass result records the packet's global index plus its start and
                        // stop times; the description gives the start in milliseconds.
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

                    // The first individualMsg of the phase serves as the ID packet, regardless of
                    // the Configuration lookup above.
                    QIMsg qiMsg_reccfg = ObjComm.objhelper.GetExpectedPacketfromPhase(Config_Phase, MsgType.individualMsg, 1);
                    if (qiMsg_reccfg != null)
                    {
                        ObjComm.objhelper.VerifyIdentificationPacket(qiResult_2, qiMsg_reccfg, -1, 15, 15);
                        qITest.AddTest(qiResult_2);

                        // The code checked is mancode as drawn, not one read back from a packet.
                        // Any of these four values yields COMMUNICATION_ERROR; all others yield
                        // PASS.
                        if (mancode == 0x00 || mancode == 0x24 || mancode == 0xCAEA || mancode == 0xFFFF)
                        {
                            qiResult_3.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                        }
                        else
                        {
                            qiResult_3.UpdateTestResult(TestResult.PASS);
                        }
                        // For codes up to 255, "00" goes before the hex digits: 0x41 prints as
                        // "0x0041", while 0xBEEF prints as "0xBEEF".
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
                // Exceptions end validation with only a log entry, and results already added
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + err);
            }
            return results;
        }

        /// <summary>
        /// A single Configuration status element with operator texts for received and not yet
        /// received, built with 1, the element count.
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
