/*
 * Runs a ping-phase test on coil S1 in which the tester sends an illegal or reserved packet, then
 * measures how the device restarts and how high VRECT goes. ExecuteTestcase gets a sub-test number
 * from the test case enum, builds the packet bytes for it and sends them. It then places the coil,
 * runs the operating phase, waits for the packet to show up and captures one helper of messages.
 * The configuration method also sets illegalPktType, iData, decodedEnum and reservedPacketName,
 * which AddStatusMsgs and ValidateSubTest read later, so it must run first. ValidateSubTest cuts
 * the capture down to the test window and groups it into shutdown sequences, then reports the
 * largest restart time and the largest VRECT as sub-results, with min and max lines on the parent.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Ping_Phase_Tests
{
    public class TEST_PTX_CPX_PNG_S01_ILL : TCExecutionAbstract
    {

        #region Local Variables
        /// <summary>
        /// Expected data value passed to Validate812; -1 unless a case below sets it.
        /// </summary>
        private int iData = -1;
        MsgDecodedEnum decodedEnum = MsgDecodedEnum.ANY;
        /// <summary>
        /// When empty, packet names come from the description of illegalPktType; cases 44–47 set it
        /// to "Reserved".
        /// </summary>
        string reservedPacketName = "";

        /// <summary>
        /// Header type of the illegal packet. It is taken from the first configuration byte, except
        /// in cases 19 and 44–47, which set it directly and return early.
        /// </summary>
        private MsgType illegalPktType;
        #endregion

        #region Base class Implementation
        public override void PreExecutionCheck()
        {
            
            
        }
        
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {

            bool testSuccess = false;
            List<byte> configuration = null;
            int id = -1;

            // The service is started and stopped whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Get id from final enum
                id = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                // Must run before AddStatusMsgs is evaluated below, because that method reads
                // illegalPktType and reservedPacketName set here.
                configuration = illegalPacketConfigurationBasedOnEnum(id);

                // The built configuration bytes are passed as the packet the tester sends during
                // the ping phase.
                ObjComm.StartTestCase_V_1_3(2, CoilType.S1, SectionID.Ping_Phase,
                    false, true, configuration, false,
                    -1, true, 0,
                    false, false, -1, SpecVer:QISpecVersion.QI_WPC_v2_3);

                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.S1, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.OperatingPhase, CoilType.S1, true, true,false);
               
                 ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                

                // Only one helper is stored per run, and ValidateTest validates index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // testSuccess is never changed here, so the method returns false; results are carried
            // by TestResultObject.
            return testSuccess;
        }

        public override bool ValidateTest()
        {
            bool testSuccess = false;
            // Assert whether any messages are received from tester
            if (qIvalidationhelpers.Count > 0)
            {
                testSuccess = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the same result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No helper means the case was unselected or the capture failed, so the whole case
                // fails.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

            }
            return testSuccess;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool testSuccess = false;
            try
            {
                string pktName;


                pktName = string.IsNullOrEmpty(reservedPacketName) ? EnumHelper.GetEnumDescription(illegalPktType) : reservedPacketName;

                // Checks the illegal packet itself using the type, expected data and decoding kind
                // chosen by the configuration method.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, illegalPktType, iData, decodedEnum, testCase.m_MeasurementObj);

                // If no WaitPhase_Starting assertion is found, assert_ExeStart is null and
                // dereferencing it below throws; the catch at the end of the method logs this and
                // marks the result failed, and the method returns false.
                AssersionMsg assert_ExeStart = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PmaProtocolExe_MsgStatus
                            && x.testStatus == TestStatus.WaitPhase_Starting);
                // Teardown assertion marking the window end. If it is missing, the last captured
                // message is used instead; Last throws on an empty list, which ends in the catch
                // block.
                iMsg assert_testStop = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PmaProtocolExe_MsgStatus
                                            && x.testStatus == TestStatus.TearDown_Stopping);
                if (assert_testStop == null)
                    assert_testStop = (qIvalidationhelper.allmgs).Last();
                // Looks for the configuration packet indexed one before the execution-start
                // assertion. If found, the window starts at it so the packet is included; e.g.
                // start assertion at index 41 picks a packet at index 40.
                QIMsg assert_illegalpkt = (QIMsg)qIvalidationhelper.allmgs.Find(x => x.msgType == MsgType.PmaPtxConfig_Wpt
                  && ((iMsg)x).iMsgInd == (assert_ExeStart.iMsgInd - 1));

                int startInd = assert_ExeStart.iMsgInd;

                if (assert_illegalpkt != null)
                    startInd = assert_illegalpkt.iMsgInd;
                // Window is half-open: with startInd 40 and teardown at index 120, messages 40
                // through 119 are kept.
                List<QIMsg> msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd >= startInd && x.iMsgInd < assert_testStop.iMsgInd);

                // Shutdown groups are found in the window messages; the loop below keeps only
                // groups whose first and last messages both lie inside the window.
                var shutdownGroupsInAlgoPeriod = ObjComm.objhelper.GetAttachToShutdownGroups(msgs);

                List<List<QIMsg>> shutdownGroups = new List<List<QIMsg>>();

                foreach (var sequence in shutdownGroupsInAlgoPeriod)
                {
                    if (sequence.First().iMsgInd >= startInd && sequence.Last().iMsgInd < assert_testStop.iMsgInd)
                        shutdownGroups.Add(sequence);
                }

                //Filter valid detach sequence
                List<List<QIMsg>> validSequences = ObjComm.objhelper.FilterValidDetachSequences(shutdownGroups, qIvalidationhelper.qIMsgs);

                // Without any valid detach sequence neither value can be measured, so two failed
                // sub-results are attached and the method returns false early.
                if (validSequences == null || validSequences.Count == 0)
                {
                    QITestResult trestart = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal)}", MeasurementType_C3_TPR.t_restart_after_illegal);
                    QITestResult vrect = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.vrect_max)}", MeasurementType_C3_TPR.vrect_max);

                    trestart.UpdateTestResult(TestResult.FAIL);
                    trestart.UpdateTestDesc($"No Illegal packet sequence found, unable to measure {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal)}", -1);

                    vrect.UpdateTestResult(TestResult.FAIL);
                    vrect.UpdateTestDesc($"No Illegal packet sequence found, unable to measure {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.vrect_max)}", -1);

                    qITest.AddTest(trestart, true);
                    qITest.AddTest(vrect, true);

                    return testSuccess;
                }

                // All successful measurements are collected here for the min/max summary lines;
                // only the largest of each kind becomes a sub-result.
                List<double> trestart_after_illegalvalues = new List<double>();
                List<double> perturbationtimevalues = new List<double>();

                // Maxima start at 0, so only a positive measurement can be chosen; a value of 0 or
                // less is still listed but leaves the matching result null.
                double maxtrestart_after_illegalvalue = 0;
                QITestResult maxtrestart_QITestResult = null;
                iMsg maxtrestart_assert_illegalpkt = null;
                QIMsg maxtrestart_msg_tStartPing = null;

                double maxperturbationtimevalue = 0;
                QITestResult maxperturbationtime_QITestResult = null;
                iMsg maxperturbationtime_assert_illegalpkt = null;
                QIMsg maxperturbationtime_msg_nextillegalpkt = null;

                // Runs to Count - 1, so the last valid sequence is only used as the following
                // sequence of the one before it. With 3 sequences, i takes 0 and 1, and sequence 2
                // only serves as end for i = 1.
                for (int i = 0; i < validSequences.Count - 1; i++)
                {
                    // Fresh result objects are made for each sequence; only those holding a new
                    // maximum are kept and attached later.
                    QITestResult trestart = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal)}", MeasurementType_C3_TPR.t_restart_after_illegal);
                    QITestResult vrect = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.vrect_max)}", MeasurementType_C3_TPR.vrect_max);

                    List<QIMsg> singleSequence = validSequences[i];

                    //Validation for tREstart_after_illegal
                    QIMsg illegalpkt = singleSequence.Find(msg => msg.msgType == illegalPktType || msg.msgType == MsgType.PmaPtxConfig_UserDefWpc);
                    // A sequence with neither the illegal packet type nor a user-defined WPC
                    // configuration packet yields no measurement.
                    if (illegalpkt == null) continue;
                    // Prefers a dummy-pulse assertion strictly inside the sequence bounds;
                    // otherwise it falls back to a 5 Hz WPT message within the sequence.
                    iMsg assert_Pulse = qIvalidationhelper
                                            .FWassersionMsgs
                                            .Find(x => x.msgType == MsgType.CoilDummy_Pulse
                                                && x.iMsgInd > singleSequence.First().iMsgInd
                                                && x.iMsgInd < singleSequence.Last().iMsgInd);
                    if (assert_Pulse == null)
                        assert_Pulse = singleSequence.Find(x => x.msgType == MsgType.Wpc5_0_5Hz_Wpt);

                    if (assert_Pulse != null)
                    {
                        double timeGW; QIMsg tStartPing;

                        // On success timeGW holds the measured restart time and tStartPing the
                        // ping it ended at; a failed check records nothing.
                        if (ObjComm.objhelper.Validate_t_restart_after_illegal_with_reping(trestart, qIvalidationhelper, assert_Pulse, out timeGW, out tStartPing, testCase.m_MeasurementObj, true))
                        {
                            trestart_after_illegalvalues.Add(timeGW);

                            // Strict comparison keeps the earliest sequence when two restart times
                            // are equal.
                            if (timeGW > maxtrestart_after_illegalvalue)
                            {
                                maxtrestart_after_illegalvalue = timeGW;
                                maxtrestart_QITestResult = trestart;
                                maxtrestart_assert_illegalpkt = assert_Pulse;
                                maxtrestart_msg_tStartPing = tStartPing;
                            }
                        }
                    }

                    //Validation for vrect_max,
                    List<QIMsg> end = null;
                    // Inside this loop i + 1 is always below Count, so end is always the next
                    // valid sequence.
                    if (i + 1 < validSequences.Count)
                        end = validSequences[i + 1];

                    if (end == null || assert_Pulse == null) continue;

                    // Finds a valid ping in the next sequence relative to the pulse start time;
                    // without one, VRECT is not measured for this sequence.
                    QIMsg nextillegal = ObjComm.objhelper.GetValidNextPing(end, assert_Pulse.dStartTime);

                    if (nextillegal == null) continue;

                    // The reference point becomes the first illegal or user-defined packet in the
                    // next sequence that starts after that ping.
                    nextillegal = end.Find(x => (x.msgType == illegalPktType || x.msgType == MsgType.PmaPtxConfig_UserDefWpc) && x.dStartTime > nextillegal.dStartTime);

                    //vrect_max
                    if (ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, vrect, nextillegal, out double value1, assert_Pulse,illegalPktType, testCase.m_MeasurementObj, true))
                    {
                        // Only values confirmed by VerifyVrectMax are listed; as with restart
                        // time, the strict comparison keeps the first of equal maxima.
                        perturbationtimevalues.Add(value1);
                        if (value1 > maxperturbationtimevalue)
                        {
                            maxperturbationtimevalue = value1;
                            maxperturbationtime_QITestResult = vrect;
                            maxperturbationtime_assert_illegalpkt = assert_Pulse;
                            maxperturbationtime_msg_nextillegalpkt = nextillegal;
                        }
                    }
                }

                // Summary lines go on the parent result with three decimals, e.g. values 120.5 and
                // 230.25 give max 230.250ms and min 120.500ms.
                if (trestart_after_illegalvalues.Count > 0)
                {
                    qITest.UpdateTestDesc($"Max recorded trestart_after_illegal is {trestart_after_illegalvalues.Max():F3}ms [Limit ≤ 500ms]", -1);
                    qITest.UpdateTestDesc($"Min recorded trestart_after_illegal is {trestart_after_illegalvalues.Min():F3}ms [Limit ≤ 500ms]", -1);
                    if (maxtrestart_QITestResult != null && maxtrestart_assert_illegalpkt != null && maxtrestart_msg_tStartPing != null)
                    {
                        // The kept result is tied to the pulse's global packet index, with timing
                        // from the pulse start to the ping start.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(maxtrestart_QITestResult, maxtrestart_assert_illegalpkt.GlobalPktIndex, maxtrestart_assert_illegalpkt.dStartTime, maxtrestart_msg_tStartPing.dStartTime);
                        qITest.AddTest(maxtrestart_QITestResult, true);
                    }
                }
                else
                {
                    // Failing here does not stop the VRECT summary below; both parts are always
                    // reported.
                    qITest.UpdateTestResult(TestResult.FAIL);

                    qITest.UpdateTestDesc("Unable to measure trestart_after_illegal since no valid packet after shutdown was found", -1);
                }

                if (perturbationtimevalues.Count > 0)
                {
                    qITest.UpdateTestDesc($"Max recorded VRECT is {perturbationtimevalues.Max():F3}V [Limit ≤ 19V]", -1);

                    qITest.UpdateTestDesc($"Min recorded VRECT is {perturbationtimevalues.Min():F3}V [Limit ≤ 19V]", -1);

                    if (maxperturbationtime_QITestResult != null && maxperturbationtime_assert_illegalpkt != null && maxperturbationtime_msg_nextillegalpkt != null)
                    {
                        // Timing runs from the pulse stop time to 0.011 before the next packet's
                        // start, e.g. a packet starting at 5.200 gives 5.189.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(maxperturbationtime_QITestResult, maxperturbationtime_msg_nextillegalpkt.GlobalPktIndex, maxperturbationtime_assert_illegalpkt.dStopTime, maxperturbationtime_msg_nextillegalpkt.dStartTime - 0.011);
                        qITest.AddTest(maxperturbationtime_QITestResult, true);
                    }
                }
                else
                {
                    // No VRECT value was recorded for any sequence, so the parent fails.
                    qITest.UpdateTestResult(TestResult.FAIL);

                    qITest.UpdateTestDesc("Unable to measure VRECT since no valid packet after shutdown was found", -1);
                }


            }
            catch (Exception ex)
            {
                // Exceptions are logged and the result is marked failed, so any failure part-way
                // through leaves testSuccess false and keeps whatever sub-results were already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ToFile, MethodBase.GetCurrentMethod().Name, ex);
                // Sub-results attached before an exception stay on qITest.
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc($"Unable to complete validation: {ex.Message}", -1);
            }
            // Returns false on every path; pass or fail is carried by qITest and its sub-results.
            return testSuccess;
        }

        #region Status Messages implementation
        /// <summary>
        /// Builds the single status entry that waitforvalidMsgs watches for: the illegal packet
        /// type, any decoding, and text using either "Reserved" or the type's description.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusreq = new List<StatusMessageElement>();
            
            string id=string.IsNullOrEmpty(reservedPacketName) ? $"Tester sent {EnumHelper.GetEnumDescription(illegalPktType)} packet." : $"Tester sent {reservedPacketName} packet.";
            StatusMessageElement m = new StatusMessageElement(illegalPktType, false, msgDecodedEnum: MsgDecodedEnum.ANY);
            m.strReceivedExpData = id;
            // The waiting text is made from the received text, e.g. "Tester sent X packet."
            // becomes "Tester yet to send X packet.".
            m.strNotreceivedExpData = id.Replace("sent","yet to send");
            statusreq.Add(m);
            return new StatusMessage(statusreq);
        }
        #endregion
        

        #endregion
        #region Illegal Packet

        /// <summary>
        /// Maps the sub-test number to the bytes the tester sends and sets the shared fields read
        /// during status waiting and validation. An unmatched number yields an empty list and
        /// leaves illegalPktType at its default.
        /// </summary>
        private List<byte> illegalPacketConfigurationBasedOnEnum(int testCaseID)
        {
            // Fields are reset first so values from an earlier call do not carry over into a case
            // that does not set them.
            iData = -1;
            decodedEnum = MsgDecodedEnum.ANY;
            reservedPacketName = String.Empty;
            illegalPktType = default;
            List<byte> configuration = new List<byte>();
            try
            {
                switch (testCaseID)
                {
                    // Cases of this form send one header byte followed by random payload bytes
                    // from getrandomData; the count passed grows from 1 to 7 across the header
                    // groups.
                    case 1:
                        configuration.Add(((byte)MsgType.Wpc87_5Hz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 2:
                        // Cases of this form set the expected data and decoding kind and take a
                        // predefined byte sequence from EnumDecodeV_1_3.
                        iData = 99;
                        decodedEnum = MsgDecodedEnum.ReceiveInvalidID;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._99_ID_Invalid_ind_tid_iddummy_17_times_V2);
                        break;
                    case 3:
                        iData = 82;
                        decodedEnum = MsgDecodedEnum.ReceiveUserData;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ReservedUserDatain12thByte_UsrDefDataRqPkt_0x52V2, -1);
                        break;
                    case 4:
                        iData = 10;
                        decodedEnum = MsgDecodedEnum.TX_EPT11;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EndPowerTransfer_ReservedInvalidReasonCode_0x0AV2);
                        break;
                    case 5:
                        iData = 49;
                        decodedEnum = MsgDecodedEnum.ReceiveInvalidDataLength;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._31_PingMessageDataLengthBasedOnID_InvalidDataLength_NotMachingWithExpectedLength_48V2);
                        break;
                    case 6:
                        iData = 0;
                        decodedEnum = MsgDecodedEnum.nReceivePrCommand;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ReservedPrCommand_0x900V2);
                        break;
                    case 7:
                        iData = 255;
                        decodedEnum = MsgDecodedEnum.ReceivePrCommand;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RegularPrCommand_255_precount_3_ModulationConfigPacket16_0x15f);
                        break;
                    case 8:
                        configuration.Add(((byte)MsgType.Wpc31MHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 9:
                        configuration.Add(((byte)MsgType.Wpc32MHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 10:
                        configuration.Add(((byte)MsgType.Wpc33MHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 11:
                        configuration.Add(((byte)MsgType.Wpc33P5MHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 12:
                        iData = 1;
                        decodedEnum = MsgDecodedEnum.ReceivePrCommand;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RegularPrCommand_1_precount_3_startofnegotiationphaseV2);
                        break;
                    case 13:
                        iData = 57;
                        decodedEnum = MsgDecodedEnum.ReceiveInvalidEnDataLength;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._49_EndPowerTransfer_Invalid_DataLength_17ByteV2);
                        break;
                    case 14:
                        iData = 2;
                        decodedEnum = MsgDecodedEnum.ReceivePrCommand;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RegularPrCommand_2_precount_3_startofnegotiationphaseV2);
                        break;
                    case 15:
                        configuration.Add(((byte)MsgType.Wpc42d5kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 16:
                        configuration.Add(((byte)MsgType.Wpc43kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 17:
                        configuration.Add(((byte)MsgType.Wpc43k5Hz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 18:
                        configuration.Add(((byte)MsgType.Wpc44kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 19:
                        iData = 29795;
                        decodedEnum = MsgDecodedEnum.ReceiveInvalidID;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._135_InvalidReservedFSK_2_tid_laid_count3_V2);                        
                        // Returns early so illegalPktType stays P9Wpt instead of being taken from
                        // the first configuration byte.
                        illegalPktType = MsgType.P9Wpt;
                        return configuration;
                    case 20:
                        configuration.Add(((byte)MsgType.Wpc55kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;
                    case 21:
                        configuration.Add(((byte)MsgType.Wpc55k5Hz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;
                    case 22:
                        configuration.Add(((byte)MsgType.Wpc56kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;
                    case 23:
                        configuration.Add(((byte)MsgType.Wpc70kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 24:
                        configuration.Add(((byte)MsgType.Wpc70k5Hz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 25:
                        configuration.Add(((byte)MsgType.Wpc71kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 26:
                        iData = 0;
                        decodedEnum = MsgDecodedEnum.ReceiveNegotiationFailure;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DataRequestPacketIn16thByte_NegFailureRspPktReserved5_V2, 5);
                        break;
                    case 27:
                        iData = 2330273;
                        decodedEnum = MsgDecodedEnum.ReceiveInvalidCCLength;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._55_CC_Invalid_Length_More_than_7BytesV2);
                        break;
                    case 28:
                        iData = 2330273;
                        decodedEnum = MsgDecodedEnum.ReceiveInvalidCCLength;
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._55_CC_Invalid_Length_Less_than_7BytesV2);
                        break;
                    case 29:
                        configuration.Add(((byte)MsgType.WpcE61kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;
                    case 30:
                        configuration.Add(((byte)MsgType.WpcE61k5Hz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;
                    case 31:
                        configuration.Add(((byte)MsgType.WpcE62kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;
                    case 32:
                        configuration.Add(((byte)MsgType.WpcE66kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;
                    case 33:
                        configuration.Add(((byte)MsgType.WpcE66k5Hz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;
                    case 34:
                        configuration.Add(((byte)MsgType.WpcE67kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;
                    case 35:
                        iData = 3;
                        decodedEnum = MsgDecodedEnum.ReceiveInvalidID;
                        // Builds header, ID byte, then a 16-bit random value high byte first and
                        // low byte second, then four random bytes; e.g. 0x1234 gives 0x12, 0x34.
                        configuration.Add(((byte)MsgType.CpmSrqPkt));
                        configuration.Add(((byte)ID.FodStatusResponsePacket));
                        uint randomData = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                        configuration.Add(((byte)((randomData >> 8) & 0xFF)));
                        configuration.Add(((byte)(randomData & 0xFF)));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 36:
                        configuration.Add(((byte)MsgType.WpcE71kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;
                    case 37:
                        configuration.Add(((byte)MsgType.WpcE71k5Hz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;
                    case 38:
                        configuration.Add(((byte)MsgType.WpcE72kHz_Wpt));
                        configuration.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;
                    #region Illegal Packet Alternative
                    case 39:
                        // Cases 39–43 add a payload from UpdatePayload, keyed by the same enum
                        // value cast to a byte, after the predefined header bytes.
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._015IllegalPacketStartingWithHeaderByte);
                        configuration.AddRange(ObjComm.objhelper.UpdatePayload((byte)AdditionalTestcasesEnum_V_1_3._015IllegalPacketStartingWithHeaderByte));
                        break;
                    case 40:
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._018IllegalPacketStartingWithHeaderBytePB);
                        configuration.AddRange(ObjComm.objhelper.UpdatePayload((byte)AdditionalTestcasesEnum_V_1_3._018IllegalPacketStartingWithHeaderBytePB));
                        break;
                    case 41:
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._0A4IllegalPacketStartingWithHeaderBytePB);
                        configuration.AddRange(ObjComm.objhelper.UpdatePayload((byte)AdditionalTestcasesEnum_V_1_3._0A4IllegalPacketStartingWithHeaderBytePB));
                        break;
                    case 42:
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._0C4IllegalPacketStartingWithHeaderBytePB);
                        configuration.AddRange(ObjComm.objhelper.UpdatePayload((byte)AdditionalTestcasesEnum_V_1_3._0C4IllegalPacketStartingWithHeaderBytePB));
                        break;
                    case 43:
                        configuration = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._0E2IllegalPacketStartingWithHeaderBytePB);
                        configuration.AddRange(ObjComm.objhelper.UpdatePayload((byte)AdditionalTestcasesEnum_V_1_3._0E2IllegalPacketStartingWithHeaderBytePB));
                        break;
                    #endregion

                    case 44:
                    case 45:
                    case 46:
                    case 47:
                        // Cases 44–47 share one branch that picks a random reserved packet type,
                        // sends its header and payload and returns early with the type and the
                        // name "Reserved".
                        MsgType randomenum = ObjComm.objhelper.getRandomReservedPacket().First();
                        byte headerByte = (byte)randomenum;
                        configuration.Add(headerByte);
                        configuration.AddRange(ObjComm.objhelper.UpdatePayload(headerByte));
                        decodedEnum = MsgDecodedEnum.ANY;
                        illegalPktType = randomenum;
                        reservedPacketName = "Reserved";
                        return configuration;
                }

                // Headerbyte
                if (configuration != null && configuration.Count > 0)
                {
                    // For every case that reaches here, the illegal type is the first
                    // configuration byte.
                    illegalPktType = (MsgType)configuration[0];
                }

                return configuration;
            }
            catch (Exception ex)
            {
                // On failure the error is logged and an empty configuration is returned; fields
                // set before the exception keep their values.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ToFile, MethodBase.GetCurrentMethod().Name + ex.Message);
                return new List<byte>();
            }

        }

        #endregion
    }

}
