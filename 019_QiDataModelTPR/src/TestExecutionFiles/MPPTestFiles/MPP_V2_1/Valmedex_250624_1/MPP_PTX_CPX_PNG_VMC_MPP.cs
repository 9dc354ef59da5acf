/*
 * Runs an MPP ping case only when Valmedex_3 is active or the app mode is one of two USB modes.
 * Before the ping, it programs the tester's version pair and PRMC value, chosen by
 * valuesInIDPackets from the sub-test ID. Validation first checks the configuration packet
 * pattern. It then requires a later power transfer phase with proprietary messages and times the
 * interval from a control message in the nearest preceding ping phase to the MPPReceivedPL
 * response. Under 3 seconds passes, and the delay is stored as a measurement. ValidateTest repeats
 * the same gate, so an empty capture is reported as Aborted when the gate was open and as Info
 * when it was closed. randomValue draws seeded values that skip 36, 270 and 51914.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Valmedex_250624_1
{
    /// <summary>
    /// Case that runs only when Valmedex 3 is active or the app runs in one of the two USB valmedex
    /// modes; it programs the tester's identification values before the ping.
    /// </summary>
    public class MPP_PTX_CPX_PNG_VMC_MPP : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        // precheck
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bReturnObj = false; // Assume failure 
            // The app mode is read from the ESDF configuration for the gate below.
            var qiAppMode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.APPMode);
            Notals valmedex = default;
            // Runs only if Valmedex 3 is present and active, or the app mode is MPPNOTALUSB or
            // NativeValmedexMPP_USB; a null valmedex dictionary counts as not configured.
            if (((AppController.projectConfiguration.TesterConfigurationModel.valmedex?.TryGetValue(ValmedexNumber.Valmedex_3, out valmedex) ?? false)
               && valmedex.isActive) || qiAppMode == QIAppMode.MPPNOTALUSB || qiAppMode == QIAppMode.NativeValmedexMPP_USB) // App mode NATIVENOTAL_MPP
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 100);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType mode = CoilType.ADCoil_5V;
                    ObjComm.startTestCase_MPP(1, mode, MPP_TestCase_Phase.Valmedex_251004_20, true, true, null, 0, 0, false, true);
                    // The sub-test ID taken from the test case enum selects the protocol bytes.
                    // Only the first list entry is used.
                    List<(byte protocolType, byte protocolSubType, ushort manufactureCode)> protocolValues = valuesInIDPackets(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                    // valuesInIDPackets always adds at least one entry, so this branch runs
                    // whenever the case is selected.
                    if (protocolValues.Count > 0)
                    {
                        // The version pair and PRMC are configured before the Align and
                        // NativeTesting interactions start.
                        ObjComm.objTester.ObjTesterAPI.configureMajor_MinorVersion(
                            protocolValues[0].protocolType, protocolValues[0].protocolSubType);

                        ObjComm.objTester.ObjTesterAPI.configurePRMC(protocolValues[0].manufactureCode);
                    }
                    ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.ADCoil_8V, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.NativeTesting, mode, true, true, false);
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, mode));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {

                FWAppObj.FWHost.ShowMessage(EnumHelper.GetEnumDescription(ValmedexNumber.Valmedex_3) + " configuration is disabled. Enable the checkbox to execute this test case.");
            }

            // Always returns false. The result is kept on TestResultObject.
            return bReturnObj;
        }
        public override bool ValidateTest()
        {
            bool bReturnObj = false; // Assume failure 
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                var qiAppMode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.APPMode);
                Notals valmedex = default;

                // Re-evaluates the ExecuteTestcase gate so an empty list can be labeled. Gate open
                // means the capture failed (Aborted). Gate closed means the case was skipped on
                // purpose (Info).
                if (((AppController.projectConfiguration.TesterConfigurationModel.valmedex?.TryGetValue(ValmedexNumber.Valmedex_3, out valmedex) ?? false)
             && valmedex.isActive) || qiAppMode == QIAppMode.MPPNOTALUSB || qiAppMode == QIAppMode.NativeValmedexMPP_USB)
                {

                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Info);
                    testCase.TestResultObject.UpdateTestDesc(EnumHelper.GetEnumDescription(ValmedexNumber.Valmedex_3) + " configuration is disabled. Enable the checkbox to execute this test case.");

                }
            }
            return bReturnObj;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bRetVal = false; // Assume failure 
            try
            {
                // itest1 and itest2 get trailing numbers 1 and 2. itest3 uses the constructor
                // without one.
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FSK MPP Pattern for configuration packet ", 1);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 360kHz Power transfer phase", 2);
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                    " : Verify PLA response received within 3 seconds of the 360kHz Digital Ping.");

                QIPhaseControl qIPhase_ID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification);

                if (qIPhase_ID != null)
                {
                    // Expects the MPP configuration packet answered by ACK in the identification
                    // phase. The helper writes the outcome into itest1.
                    ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest1, qIPhase_ID.qIMsgs, MsgType.Configuration,
                        MsgDecodedEnum.MPP_Config, 0.0, MsgType.ACK, false);
                    testobj.AddTest(itest1, true);

                    // The power transfer phase must come after the identification phase.
                    // MsgType.Ping is passed as the message type argument.
                    QIPhaseControl pt_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhase_ID.index, 0, MsgType.Ping);

                    if (pt_phase != null)
                    {
                        // Without any Proprietary message in power transfer, itest2 is marked FAIL
                        // and itest3 is never added.
                        if (pt_phase.qIMsgs.Find(x => x.msgType == MsgType.Proprietary) != null)
                        {
                            // FindLast picks the ping phase closest before power transfer that
                            // lies strictly between the two anchors and holds a control message.
                            // For example, with identification at 2, ping phases with control at 4
                            // and 6, and power transfer at 7, it picks 6.
                            QIPhaseControl qiPowerPhase = QIPktData.QIPhaseControl.FindLast(x => x.index > qIPhase_ID.index && x.PhaseType == Phase_Type.Ping_Phase &&
                            x.qIMsgs.Any(y => y.msgType == MsgType.Control)
                            && x.index < pt_phase.index);

                            if (qiPowerPhase != null)
                            {
                                // The first control message in that ping phase is the time
                                // reference for the 3-second limit.
                                QIMsg qIMsg360Ctrl = qiPowerPhase.qIMsgs.Find(x => x.msgType == MsgType.Control);

                                QIMsg qIMsgproPri, qIMsg360RecievedPT = null;
                                // Starting at 0 makes the first search take the earliest
                                // Proprietary message with iMsgInd above 0.
                                int imsgIndex = 0;
                                qIMsgproPri = null;
                                bool isProprietaryFound = false;

                                // Steps through Proprietary messages in increasing iMsgInd and
                                // tries each for an MPPReceivedPL response. It stops at the first
                                // one answered or when no later one exists. For example, with
                                // proprietary messages at 5 and 9 and only 9 answered, pass one
                                // checks 5, pass two checks 9 and exits with a response.
                                do
                                {
                                    qIMsgproPri = pt_phase.qIMsgs.Find(x => x.iMsgInd > imsgIndex && x.msgType == MsgType.Proprietary);
                                    if (qIMsgproPri == null)
                                    {
                                        break;
                                    }
                                    isProprietaryFound = true;
                                    imsgIndex = qIMsgproPri.iMsgInd;

                                    qIMsg360RecievedPT = ObjComm.obj_MPPhelper.GetQImessageResponse(pt_phase.qIMsgs, qIMsgproPri, MsgDecodedEnum.MPPReceivedPL);

                                } while (qIMsg360RecievedPT == null && (!isProprietaryFound || pt_phase.qIMsgs.Any(x => x.iMsgInd > imsgIndex && x.msgType == MsgType.Proprietary)));

                                // A null qIMsgproPri means no proprietary message was found at
                                // all. A null response means none of them was answered. Both
                                // outcomes are Aborted, and only the second is linked to a packet.
                                if (qIMsgproPri == null)
                                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Aborted, "PLA data packet not received in power transfer phase");
                                else if (qIMsg360RecievedPT == null)
                                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest3, TestResult.Aborted, "PLA response not received", qIMsgproPri);
                                else
                                {

                                    // The delay is the difference of the two start times, and
                                    // strictly under 3 passes. For example, 12.400 and 14.950 give
                                    // 2.55 and PASS, while a difference of exactly 3.0 gives FAIL.
                                    itest3.UpdateTestResult(qIMsg360RecievedPT.dStartTime - qIMsg360Ctrl.dStartTime < 3 ? TestResult.PASS : TestResult.FAIL
                                        );
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qIMsg360Ctrl.GlobalPktIndex, qIMsg360Ctrl.dStartTime, qIMsg360RecievedPT.dStartTime,
                                        $"PLA packet response received within {Math.Round(qIMsg360RecievedPT.dStartTime - qIMsg360Ctrl.dStartTime, 3)} seconds of the 360kHz Digital Ping. Limit: [ <3 seconds]");

                                    // The delay is recorded as a measurement only on this timed
                                    // path, with the ping start time as its text label.
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Mea_38b,
                                        qIMsg360Ctrl.dStartTime.ToString(), qIMsg360RecievedPT.dStartTime - qIMsg360Ctrl.dStartTime,
                                         Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                }
                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.FAIL);
                                itest3.UpdateTestDesc("360kHz Ping phase was not found. Verify setup and rerun.");

                            }

                            // itest3 is added on every path below the proprietary check. itest2 is
                            // added only on failure paths.
                            testobj.AddTest(itest3, true);
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("PLA data packet not received in power transfer phase");
                            testobj.AddTest(itest2, true);
                        }
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.Aborted);
                        itest2.UpdateTestDesc("360kHz Power transfer phase was not found. Verify setup and rerun.");
                        testobj.AddTest(itest2, true);
                    }
                }
                else
                {
                    // Failing here adds no sub-results. The whole test is Aborted.
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. Sub-results added before the throw stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Maps a sub-test ID to a protocol type and subtype byte pair, plus one manufacturer code
        /// shared by the entries. IDs 0 to 11 each pick a pair. Any other ID leaves both bytes at
        /// 0.
        /// </summary>
        public List<(byte protocolType, byte protocolSubType, ushort manufactureCode)> valuesInIDPackets(int testCaseID)
        {
            List<(byte protocolType, byte protocolSubType, ushort manufactureCode)> protocolValues = new List<(byte protocolType, byte protocolSubType, ushort manufactureCode)>();

            // random value for manufacture code
            ushort randomMF_ID = randomValue(FWAppObj.FWHost.randomWithSeed, 1, 65534); // (Reserve values: 36, 270, and 51914)
            byte protocolType = 0;
            byte protocolSubType = 0;

            switch (testCaseID)
            {


                case 0:
                    protocolType = 0x02;
                    protocolSubType = 0x00;

                    break;

                case 1:
                    protocolType = 0x02;
                    protocolSubType = 0x01;
                    break;

                // IDs 2 and 3 share one random draw per byte. Values stay between 2 and 15, so the
                // byte cast cannot truncate.
                case 2:
                case 3:
                    // random numbers from 2 to 15 for (MSB - first 4 bytes) and (LSB - last 4 bytes) 
                    protocolType = (byte)randomValue(FWAppObj.FWHost.randomWithSeed, 2, 15);
                    protocolSubType = (byte)randomValue(FWAppObj.FWHost.randomWithSeed, 2, 15);
                    break;
                case 4:
                    protocolType = 0x02;
                    protocolSubType = 0x02;
                    break;
                case 5:
                    protocolType = 0x02;
                    protocolSubType = 0x03;
                    break;
                case 6:
                    protocolType = 0x03;
                    protocolSubType = 0x00;
                    break;
                case 7:
                    protocolType = 0x03;
                    protocolSubType = 0x01;
                    break;
                case 8:
                    protocolType = 0x0F;
                    protocolSubType = 0x0F;
                    break;
                case 9:
                    protocolType = 0x02;
                    protocolSubType = 0x04;
                    break;
                case 10:
                    protocolType = 0x02;
                    protocolSubType = 0x05;
                    break;
                case 11:
                    protocolType = 0x03;
                    protocolSubType = 0x02;
                    break;
                default:
                    protocolValues.Add((protocolType, protocolSubType, randomMF_ID));
                    break;

            }

            // The caller reads only index 0 of this list.
            protocolValues.Add((protocolType, protocolSubType, randomMF_ID));
            return protocolValues;
        }
        /// <summary>
        /// Draws from rangeFrom to rangeTo inclusive. Random.Next excludes its upper bound, and
        /// rangeTo + 1 is computed as int, so 65534 + 1 does not wrap.
        /// </summary>
        public ushort randomValue(Random random, ushort rangeFrom, ushort rangeTo)
        {
            int randomValue;
            ushort randomUshortValue;
            do
            {
                randomValue = random.Next(rangeFrom, rangeTo + 1);
                // The cast cannot truncate, because Next returns at most rangeTo, which is at most
                // 65535.
                randomUshortValue = (ushort)randomValue;
            } while (randomUshortValue == 36 || randomUshortValue == 270 || randomUshortValue == 51914);

            // Any draw of 36, 270 or 51914 is repeated. Ranges such as 2 to 15 cannot hit these
            // values, so they need only one draw.
            return randomUshortValue;
        }
    }
}
