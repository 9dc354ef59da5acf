/*
 * Makes the tester send an End Power Transfer packet with a chosen reason during power transfer,
 * then times how long the PTx takes to raise the coil voltage afterwards. The sub-test ID selects
 * an entry in EPTConfigurations. EPTPacketConfigurationBasedOnEnum copies that entry's limits,
 * short name, random flag and payload into instance fields while building the packet bytes.
 * ExecuteTestcase must run first, because ValidateTR1 and ValidateTnextPing read those fields to
 * find the EPT by reason, label messages and judge the delay. Validation looks up, in order, the
 * power-transfer phase, the EPT packet and the next valid ping, and reports a Warning at the first
 * one that is missing.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Transfer_Phase
{
    public class MPP_PTX_CPX_POW_SXF_EPT_001 : TCExecutionAbstract
    {
        /// <summary>
        /// These fields are filled only by EPTPacketConfigurationBasedOnEnum. For an ID not in the
        /// table they keep their earlier values, so on a fresh instance both limits stay 0.
        /// </summary>
        private bool randomDataConfig;
        private string EPTshortname;
        private int EPTpayload;
        private int minPasslimitms, maxPasslimitms;

        /// <summary>
        /// Built once for the type from the packet's short form; every name in the table starts
        /// with it.
        /// </summary>
        private static readonly string EPTPacketShortname = EnumHelper.GetPacketShortForm(MsgType.End_Power_Transfer);

        /// <summary>
        /// One row of the table. Payload is the reason byte sent after the 0x02 byte and is null
        /// only where RandomData is set. The two limits are the inclusive pass window, in
        /// milliseconds, for the EPT-to-voltage delay.
        /// </summary>
        private readonly struct EPTConfiguration
        {
            public EPTConfiguration(byte? payload, string eptType, bool randomData, int minPassLimit, int maxPassLimit)
            {
                Payload = payload;
                EPTtype = eptType;
                RandomData = randomData;
                MinPassLimit = minPassLimit;
                MaxPassLimit = maxPassLimit;
            }
            public byte? Payload { get; }
            public string EPTtype { get; }
            public bool RandomData { get; }
            public int MinPassLimit { get; }
            public int MaxPassLimit { get; }
        }

        /// <summary>
        /// Keyed by sub-test ID. Entries 1 to 12 share the 0 to 400 ms window, 13 widens it to 32
        /// to 2000 ms and 14 uses 32 to 500 ms. Entries 8 and 9 draw a random reason instead of a
        /// fixed one.
        /// </summary>
        private static readonly Dictionary<int, EPTConfiguration> EPTConfigurations = new Dictionary<int, EPTConfiguration>()
        {
{ 1, new EPTConfiguration(0x01, EPTPacketShortname + "/cc", false, 0, 400)},
{ 2, new EPTConfiguration(0x03, EPTPacketShortname + "/ot", false, 0, 400)},
{ 3, new EPTConfiguration(0x04, EPTPacketShortname + "/ov", false, 0, 400)},
{ 4, new EPTConfiguration(0x05, EPTPacketShortname + "/oc", false, 0, 400)},
{ 5, new EPTConfiguration(0x06, EPTPacketShortname + "/bf",false, 0,400)},
{ 6, new EPTConfiguration(0x08, EPTPacketShortname + "/nr", false, 0, 400)},
{ 7, new EPTConfiguration(0x0A, EPTPacketShortname + "/an", false, 0, 400)},
{ 8, new EPTConfiguration(null, EPTPacketShortname, true, 0, 400)},
{ 9, new EPTConfiguration(null, EPTPacketShortname, true, 0, 400)},
{ 10, new EPTConfiguration(0x00, EPTPacketShortname + "/nul", false, 0, 400)},
{ 11, new EPTConfiguration(0x0D, EPTPacketShortname + "/nfc", false, 0, 400)},
{ 12, new EPTConfiguration(0x0E, EPTPacketShortname + "/ptxnfc", false, 0, 400)},
{ 13, new EPTConfiguration(0x10, EPTPacketShortname + "/pmc", false, 32, 2000)},
{ 14, new EPTConfiguration(0x0F, EPTPacketShortname + "/rcl", false, 32, 500)},
        };
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {           
        return true;
        }
        public override bool ExecuteTestcase()
        {
            bool errorsFound = false;
            ObjComm.Start_Service(this.testCase.TestId, null, false, (int)AppFrameWork.GUIBoardEnumTPR.Qi_Recorder_Analog);
            
            // Unselected runs skip packet setup entirely, so the configuration fields stay unset
            // and nothing is captured.
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilType = AppFrameWork.CoilType.MPP_TPR;

                //Configuring ept packet parameters
                var pktparam = EPTPacketConfigurationBasedOnEnum(testCase.TestCaseEnum.GetSubTestIDFromENUM());
                // The same byte list goes to illegelPacketwithTiming and to startTestCase_MPP.
                // randomDataConfig is set by the call just above, so these two lines must come
                // after it.
                ObjComm.objTester.ObjTesterAPI.illegelPacketwithTiming(0, pktparam, randomDataConfig);

                //Last parameter i.e randomdata true/false is based on wether packet data can be random or fixed depends on every test cases
                ObjComm.startTestCase_MPP(17, coilType, MPP_TestCase_Phase.CUSTOMDUT_Power_Transfer, true, true, pktparam, 0, 0, false,true);
                ObjComm.Pol_UserInteractions(TestAction.Mate_PTx_to_TPR, CoilType.TypeAA, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Confirm_PTx_Mated, coilType, true, true, false);
                // Waits for messages, then takes a snapshot into the single helper that
                // ValidateTest reads.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));

            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return errorsFound;
        }
        public override bool ValidateTest()
        {
            bool errorsFound = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return errorsFound;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool errorsFound = false;
            // The result is created outside the try so the finally block attaches it even if
            // ValidateTR1 throws.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + (MeasurmentType.SupervsnEPTTimeStampDiff.GetEnumDescription()), 1);
            try
            {
                ValidateTR1(QiPktData, itest1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult>() { itest1 });
            }

            return errorsFound;
        }

        /// <summary>
        /// Works through the capture in steps: the power-transfer phase holding CAL_ENTER_RSP_V2,
        /// then the EPT carrying the configured reason, then the next valid ping after it. Each
        /// missing step ends with a Warning and a message naming that step. Only a complete chain
        /// reaches the timing check.
        /// </summary>
        private void ValidateTR1(QIvalidationhelper QiPktData, QITestResult itest1)
        {
            QIMsg ept_pkt = null;
            // Threshold in millivolts for the voltage-regulation assertion; 4000 mV is the 4 V
            // named in the warning text.
            double coilVoltagedrop = 4000d;
            QIPhaseControl txpowerphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.CAL_ENTER_RSP_V2);
            if (txpowerphase == null)
            {
                itest1.UpdateTestResult(TestResult.Warning);
                itest1.UpdateTestDesc("PTx unable to enter 360kHz Power transfer phase", -1);

                return;
            }
            // Also matches on the reason value, so an EPT with another reason in the same phase is
            // ignored. For random entries this is the value drawn in
            // EPTPacketConfigurationBasedOnEnum.
            if ((ept_pkt = txpowerphase.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPTReason).DecodedVal == EPTpayload)) == null)
            {
                itest1.UpdateTestResult(TestResult.Warning);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, txpowerphase.qIMsgs.FirstOrDefault(), "Unable to send " + EPTshortname + " data packet");
                return;
            }

            // The search starts from the EPT across the whole message list, not only the
            // power-transfer phase, with 0.019 passed as the ping-interval argument.
            QIMsg nextPingDetected = ObjComm.obj_MPPhelper.GetNextValidPingWithPingIntervalduration(QiPktData.qIMsgs, ept_pkt, 0.019);
            if (nextPingDetected == null)
            {
                itest1.UpdateTestResult(TestResult.Warning);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ept_pkt, "PTx unable to reping after sending " + EPTshortname + " data packet");
                return;
            }

            ValidateTnextPing(QiPktData, itest1, ept_pkt, coilVoltagedrop, nextPingDetected);
        }


        private void ValidateTnextPing(QIvalidationhelper QiPktData, QITestResult itest1, QIMsg Ept_Pkt, double coilVoltagedrop, QIMsg nextPingDetected)
        {
            AssersionMsg asserMsg;
            // FindLast picks the latest voltage-regulation assertion that starts after the EPT
            // ends, reaches at least coilVoltagedrop and starts no later than the next ping. An
            // earlier qualifying assertion in that window is passed over.
            if ((asserMsg = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.AssertVoltageReg && x.dStartTime > Ept_Pkt.dStopTime
                && x.voltRegulationVal_mV >= coilVoltagedrop && x.dStartTime <= nextPingDetected.dStartTime)) == null)
            {
                itest1.UpdateTestResult(TestResult.Warning);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, Ept_Pkt, "Uro didn't increased above 4 V");
                return;
            }

            // Converts seconds to milliseconds. An EPT ending at 2.100 s and an assertion at 2.250
            // s give 150 ms, which passes for entry 1 (0 ≤ 150 ≤ 400) and for entry 13 (32 ≤ 150 ≤
            // 2000).
            double timestampdelta = (asserMsg.dStartTime - Ept_Pkt.dStopTime) * 1000d;
            bool pass = timestampdelta >= minPasslimitms && timestampdelta <= maxPasslimitms;
            itest1.UpdateTestResult(pass ? TestResult.PASS : TestResult.FAIL);
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, Ept_Pkt.GlobalPktIndex, Ept_Pkt.dStopTime, asserMsg.dStartTime
                , "Measured " + MeasurmentType.SupervsnEPTTimeStampDiff.GetEnumDescription() + " is " + timestampdelta.FormatValue(Measurement_Unit.msec) + ", " +
                  "Limits [" + UpdateLimitforTC13_14() + "≤ " + maxPasslimitms.FormatValue(Measurement_Unit.msec) + "]");

        }
        /// <summary>
        /// Adds a lower-bound clause to the limit text only for the enum values 3286 and 3287. For
        /// every other case the text shows only the upper bound.
        /// </summary>
        private string UpdateLimitforTC13_14()
        {
            string Limits_text = string.Empty;
            if ((int)testCase.TestCaseEnum == 3286 || (int)testCase.TestCaseEnum == 3287)
            {
                Limits_text = minPasslimitms.FormatValue(Measurement_Unit.msec) + " ≤ " + MeasurmentType.SupervsnEPTTimeStampDiff.GetEnumDescription() + " ";
            }
            return Limits_text;
        }

        /// <summary>
        /// Returns the bytes for the tester and, as a side effect, loads the entry's settings into
        /// the instance fields. An unknown ID returns just 0x00 and changes no fields. A known ID
        /// returns two bytes, 0x02 followed by the reason, so a random draw of 200 yields {0x02,
        /// 0xC8}. The single-byte {0x02} branch is taken only by a non-random entry with no
        /// payload, and the table contains none.
        /// </summary>
        private List<byte> EPTPacketConfigurationBasedOnEnum(int testCaseID)
        {
            byte eptPayload;
            if (!EPTConfigurations.TryGetValue(testCaseID, out var config))
            {
                return new List<byte>() { 0x00 };

            }
            randomDataConfig = config.RandomData;
            minPasslimitms = config.MinPassLimit;
            maxPasslimitms = config.MaxPassLimit;
            EPTshortname = config.EPTtype;
            if (config.RandomData) eptPayload = (byte)FWAppObj.FWHost.randomWithSeed.Next(17, 255);
            else if (config.Payload.HasValue) eptPayload = config.Payload.Value;
            else return new List<byte>() { 0x02 };

            // EPTpayload is set only on the two-byte path, so ValidateTR1 searches for the reason
            // that was actually sent.
            EPTpayload = eptPayload;
            return new List<byte>() { 0x02, eptPayload };
        }
    }

}
