/*
 * Runs an MPP phone-detection case with the iPhone_15_5W coil. ExecuteTestcase sets a major/minor
 * version and PRMC chosen by valuesInIDPackets, drives both interaction parts and stores the
 * captured messages. ValidateTest passes the first capture to ValidateSubTest. ValidateSubTest
 * walks from the ID_PRMC identification message to the 360kHz ping phase and times the PLA_2
 * response against a 16-byte power-transfer packet. randomValue supplies values from the host's
 * seeded Random for the PRMC and for some version numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelbeTix;
using JSONMapperEngine;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_VMC_MPP_013 : TCExecutionAbstract
    {
        #region overrides

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Runs only when the QAL_V2 valmedex is active or the ESDF mode is one of the two EPP15W
        /// variants; otherwise it shows a message and captures nothing, so ValidateTest later
        /// reports NotApplicable.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Return value
            bool funReturn = false;

            // When the valmedex map is null or has no QAL_V2 entry, notalobj stays default and the
            // ?? false turns that case into "not enabled", which leaves only the ESDF mode to
            // decide.
            QIAppMode ESDFQiModestatus = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<AppFrameWork.QIAppMode>(ESDFElement.QI_EPP_PC15W);
            Notals notalobj = default;

            // Get QiMode status from ESDF
            if (((AppController.projectConfiguration.TesterConfigurationModel.valmedex?.TryGetValue(ValmedexNumber.QAL_V2, out notalobj) ?? false) && notalobj.isActive) || (ESDFQiModestatus == QIAppMode.EPP15W_7POINTS || ESDFQiModestatus == QIAppMode.EPP15W_8POINTS))
            {
                // The session is opened only in the enabled branch, so the disabled path opens
                // nothing and leaves qIvalidationhelpers empty.
                ObjComm.Start_Service(testCase.TestId, null, false, 100);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType selectedCoil = CoilType.iPhone_15_5W;
                    // The previous case is cleared and the coil is selected before
                    // startTestCase_MPP_25W, so case 15 starts on the 5W coil.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(selectedCoil);
                    ObjComm.startTestCase_MPP_25W(15, selectedCoil, MPP_TestCase_Phase_25W.Ext_Test_Ind_PhoneDetection);
                    // The sub-test ID of this case's enum picks the version pair; for example, ID
                    // 4 gives major 3, minor 0 and a random PRMC.
                    List<(byte VMajor, byte VMinor, ushort PRMC)> versionCombos = valuesInIDPackets(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                    // valuesInIDPackets always appends at least one entry, and only the first one
                    // is applied, before the interaction parts are driven.
                    if (versionCombos.Count > 0)
                    {
                        ObjComm.objTester.ObjTesterAPI.configureMajor_MinorVersion(versionCombos[0].VMajor, versionCombos[0].VMinor);
                        ObjComm.objTester.ObjTesterAPI.configurePRMC(versionCombos[0].PRMC);

                    }

                    ObjComm.Pol_UserInteractions(TestAction.StartPart1, CoilType.TPR, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.StartPart2, selectedCoil, true, true, false);
                    // Waits with the current message-update count as baseline, then stores the
                    // messages with subtest 0 and the coil.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, selectedCoil));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                FWAppObj.FWHost.ShowMessage(EnumHelper.GetEnumDescription(ValmedexNumber.QAL_V2, true) + " configuration is disabled. Enable the checkbox to execute this test case.",
                    null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            }
            return funReturn;
        }

        /// <summary>
        /// Without a capture, the same valmedex/ESDF condition as in ExecuteTestcase decides between
        /// Not_Tested (setup problem) and NotApplicable (feature disabled).
        /// </summary>
        public override bool ValidateTest()
        {
            // Return value
            bool funReturn = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                // The condition is read again rather than remembered, so a configuration changed
                // between execution and validation changes the verdict.
                QIAppMode ESDFQiModestatus = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<AppFrameWork.QIAppMode>(ESDFElement.QI_EPP_PC15W);
                Notals notalobj = default;

                if (((AppController.projectConfiguration.TesterConfigurationModel.valmedex?.TryGetValue(ValmedexNumber.QAL_V2, out notalobj) ?? false) && notalobj.isActive) || (ESDFQiModestatus == QIAppMode.EPP15W_7POINTS || ESDFQiModestatus == QIAppMode.EPP15W_8POINTS))
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc(EnumHelper.GetEnumDescription(ValmedexNumber.QAL_V2, true) + " configuration is disabled. Enable the checkbox to execute this test case.");
                }

            }
            return funReturn;
        }

        /// <summary>
        /// Adds child logs to testobj. Log 1 checks that the configuration after the ID_PRMC
        /// message gets an ACK. Log 2 reports a missing ping phase or a ping phase without
        /// PLA_0RC1FSK. Log 3 times the PLA_2 response. Each check runs only when the earlier phase
        /// was found, and a missing identification message marks testobj itself NotTested.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {

            bool funReturn = false;

            try
            {
                //Test to Update Logs
                QITestResult testLogsIDPacketsPRMC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FSK MPP Pattern for configuration packet ", 1);
                QITestResult testLogsFSKInPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 360kHz Power transfer phase", 2);
                QITestResult testLogStatusPackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PLA_2 response received within 5 seconds of the 360kHz Digital Ping.");

                // The search starts at phase 0, and the found phase's index becomes the lower
                // bound for the ping and power-transfer searches.
                QIPhaseControl identificationPRMC = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.ID_PRMC);

                #region Identification Configuration

                if (identificationPRMC != null)
                {
                    // Log 1 is added whatever the ACK check's outcome.
                    ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(testLogsIDPacketsPRMC, identificationPRMC.qIMsgs, MsgType.Configuration, MsgDecodedEnum.ACK, 0);

                    testobj.AddTest(testLogsIDPacketsPRMC);

                    // Get 360kHz ping phase
                    QIPhaseControl pingphase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP360kHzPingPhase, identificationPRMC.index, 0, MsgType.PING360kHz, 0);

                    if (pingphase360 != null)
                    {
                        if (pingphase360.qIMsgs.Find(x => x.msgType == MsgType.PLA_0RC1FSK) != null)
                        {
                            // FindLast takes the latest power transfer phase strictly between
                            // identification and ping that holds a 16-byte packet; for example,
                            // with identification at 2, qualifying phases at 4 and 6 and ping at
                            // 7, phase 6 is used.
                            QIPhaseControl powerTransferPhase = QIPktData.QIPhaseControl.FindLast(x => x.index > identificationPRMC.index && x.PhaseType == Phase_Type.Power_transfer_Phase && x.qIMsgs.Any(y => y.msgType == MsgType.Packet16Bytes) && x.index < pingphase360.index);

                            if (powerTransferPhase != null)
                            {
                                QIMsg FSKMPCPM = powerTransferPhase.qIMsgs.Find(x => x.msgType == MsgType.Packet16Bytes);

                                // Walks PLA_0RC1FSK messages by rising iMsgInd, searching only
                                // past the last one seen. It stops at the first candidate with a
                                // PRM_PLA_1RC11Packet response, or when no candidate is left; flag
                                // records that any candidate was found.
                                int iMsgInd = 0;
                                QIMsg QiResponce = null;
                                QIMsg QiResponceP1 = null;
                                bool flag = false;

                                do
                                {
                                    QiResponceP1 = pingphase360.qIMsgs.Find(x => x.iMsgInd > iMsgInd && x.msgType == MsgType.PLA_0RC1FSK);
                                    if (QiResponceP1 == null)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        flag = true;
                                        iMsgInd = QiResponceP1.iMsgInd;
                                        QiResponce = ObjComm.obj_MPPhelper.GetQImessageResponse(pingphase360.qIMsgs, QiResponceP1, MsgDecodedEnum.PRM_PLA_1RC11Packet);
                                    }
                                }
                                while (QiResponce == null);

                                // With no candidate at all, the PLA_2 packet counts as missing;
                                // with candidates but no response, the result is NotTested rather
                                // than FAIL.
                                if (QiResponceP1 == null && !flag)
                                {
                                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(testLogStatusPackets, TestResult.NotTested, "PLA_2 data packet not received in power transfer phase");
                                }
                                else if (QiResponce == null)
                                {
                                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(testLogStatusPackets, TestResult.NotTested, "PLA_2 response not received", QiResponceP1);
                                }
                                else
                                {
                                    // A packet at 12.300 and a response at 15.100 give 2.8, which
                                    // is below 5 and passes; a difference of exactly 5 fails.
                                    testLogStatusPackets.UpdateTestResult((QiResponce.dStartTime - FSKMPCPM.dStartTime) < 5 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testLogStatusPackets, FSKMPCPM.GlobalPktIndex, FSKMPCPM.dStartTime, QiResponce.dStartTime, string.Format("PLA_2 packet response received within {0} seconds of the 360kHz Digital Ping. Limit: [ <5 seconds]", Math.Round(QiResponce.dStartTime - FSKMPCPM.dStartTime, 3)));
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.FSKtoFSKTime, FSKMPCPM.dStartTime.ToString(), (QiResponce.dStartTime - FSKMPCPM.dStartTime), Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                }
                            }
                            else
                            {
                                // Log 3 fails when no qualifying power transfer phase exists, and
                                // it is added after either branch.
                                testLogStatusPackets.UpdateTestResult(TestResult.FAIL);
                                testLogStatusPackets.UpdateTestDesc("360kHz Ping phase was not found. Verify setup and rerun.");
                            }
                            testobj.AddTest(testLogStatusPackets);
                        }
                        else
                        {
                            // A ping phase without PLA_0RC1FSK fails log 2, while a missing ping
                            // phase (below) is only NotTested.
                            testLogsFSKInPT.UpdateTestResult(TestResult.FAIL);

                            testLogsFSKInPT.UpdateTestDesc("PLA_2 data packet not received in power transfer phase");

                            testobj.AddTest(testLogsFSKInPT);
                        }
                    }
                    else
                    {
                        testLogsFSKInPT.UpdateTestResult(TestResult.NotTested);

                        testLogsFSKInPT.UpdateTestDesc("360kHz Power transfer phase was not found. Verify setup and rerun.");

                        testobj.AddTest(testLogsFSKInPT);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NotTested);
                    testobj.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                }
                #endregion

            }
            catch (Exception ee)
            {
                // Exceptions are only logged; logs already added stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ee);
            }
            return funReturn;
        }

        #endregion


        /// <summary>
        /// Listed IDs yield one entry. Any other ID yields two identical (0, 0, PRMC) entries,
        /// because the default case and the final Add both append.
        /// </summary>
        public List<(byte VMajor, byte VMinor, ushort PRMC)> valuesInIDPackets(int testCaseID)
        {
            List<(byte VMajor, byte VMinor, ushort PRMC)> versionCombos = new List<(byte VMajor, byte VMinor, ushort PRMC)>();
            // PRMC is drawn first, in 1..65534. With a fixed seed, the draw order (PRMC, then
            // major, then minor for IDs 1 and 2) keeps runs repeatable.
            ushort randPRMC = randomValue(FWAppObj.FWHost.randomWithSeed, 1, 65534);

            byte major = 0, minor = 0;

            switch (testCaseID)
            {
                case 0:
                    (major, minor) = (2, 2);
                    break;
                // IDs 1 and 2 draw major and minor, each in 2..15.
                case 1:
                case 2:
                    (major, minor) = ((byte)randomValue(FWAppObj.FWHost.randomWithSeed, 2, 15), (byte)randomValue(FWAppObj.FWHost.randomWithSeed, 2, 15));
                    break;
                case 3:
                    (major, minor) = (2, 3);
                    break;
                case 4:
                    (major, minor) = (3, 0);
                    break;
                case 5:
                    (major, minor) = (3, 1);
                    break;
                case 6:
                    (major, minor) = (15, 15);
                    break;
                case 7:
                    (major, minor) = (2, 4);
                    break;
                case 8:
                    (major, minor) = (2, 5);
                    break;
                case 9:
                    (major, minor) = (3, 2);
                    break;
                default:
                    versionCombos.Add((major, minor, randPRMC));
                    break;
            }
            versionCombos.Add((major, minor, randPRMC));
            return versionCombos;
        }

        /// <summary>
        /// Both bounds are inclusive: rangeTo + 1 is computed as int, so (1, 65534) calls Next(1,
        /// 65535) and 65535 cannot wrap. Values 36, 270 and 51914 are redrawn, so the range must
        /// hold another value or the loop never ends.
        /// </summary>
        public ushort randomValue(Random random, ushort rangeFrom, ushort rangeTo)
        {
            while (true)
            {
                // Generating a random integer within the specified range
                int randomNumber = random.Next(rangeFrom, rangeTo + 1);

                // Cast the random number to ushort
                ushort result = (ushort)randomNumber;

                // Check if the result is not equal to 36, 270, and 51914
                if (result != 36 && result != 270 && result != 51914)
                {
                    return result;
                }
                // If the result is equal to 36, 270, or 51914, the loop will continue generating a new random number
            }
        }


    }
}
