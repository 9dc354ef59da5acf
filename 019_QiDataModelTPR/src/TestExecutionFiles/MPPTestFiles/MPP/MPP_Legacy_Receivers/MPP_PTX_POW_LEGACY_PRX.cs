/*
 * Runs and judges a compliance test for an MPP legacy power receiver. ExecuteTestcase drives the
 * tester through a coil place/remove sequence, waits for traffic and stores the captured messages
 * in qIvalidationhelpers, and ValidateTest then passes the first stored helper to ValidateSubTest.
 * ValidateSubTest works through the captured data in order: identification packet, XID packet, the
 * initial 50 mA condition, the 440 mA load step, power after the ramp, averaged RP8 values and
 * operating frequency. It adds one QITestResult per check, and because the checks are nested, the
 * first missing packet or assertion records a failing subtest and no later subtest is reported.
 * ExecuteTestcase must run before ValidateTest, since validation reads only what capture left in
 * the shared helper list.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.MPP_Legacy_Receivers
{
    /// <summary>
    /// Concrete test case in the TCExecutionAbstract lifecycle; it declares no fields of its own
    /// and shares state with the base only through ObjComm, testCase and qIvalidationhelpers.
    /// </summary>
    public class MPP_PTX_POW_LEGACY_PRX : TCExecutionAbstract
    {
        /// <summary>
        /// No precondition is checked before execution; the method returns at once.
        /// </summary>
        public override void PreExecutionCheck()
        {
            return;
        }
        /// <summary>
        /// Always reports that validation may proceed, so no pre-check blocks this test.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Capture stage. The service is started and stopped whether or not the test is selected,
        /// but coils are handled and messages collected only when it is selected; an unselected run
        /// adds nothing to qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnRetVal = false;

            //1. Start test case
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The coil type is held in cc because the same value is used to start the case, to
                // remove coils and to tag the captured helper.
                CoilType cc = CoilType.MPP_Legacy_PRx;
                ObjComm.startTestCase_MPP(1, cc, MPP_TestCase_Phase.TestCase, true, true, null, 0, 0, false, true, -1);
                // The user is first prompted to place an RP0_PRU coil, which is a different type
                // from cc, and then to remove the cc coil; both prompts finish before the wait for
                // messages.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoils, CoilType.RP0_PRU, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoils, cc);
                // The wait must come before Getupdatedmsgs on the next line, which builds the
                // helper from the messages ObjComm holds once this call returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The helper is tagged with the missing-TX-identification compliance subtest and
                // cc; ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mpp_TX_Identification_Missing, cc));
            }
            //4. Stop service
            ObjComm.Stop_Service(testCase.TestId);

            return blnRetVal;
        }
        public override bool ValidateTest()
        {
            bool test = false;
            // With at least one captured helper, only the first is validated and the result
            // object's own TestResult is then written back through UpdateTestResult; with none,
            // the whole test fails with a setup message.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return test;

        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {


            bool test = false;
            try
            {
                // Eight subtest records are created up front, each prefixed with the test ID. Each
                // one is added to testobj only when the nested flow reaches its check or fails on
                // it, so a run can report fewer than eight.
                QITestResult QITest_Estcomm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish Communication with PTx", 1);  //SynId:58167
                QITestResult QITest_initialCondition = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify initial condition (15V,50mA)", 2);
                QITestResult QITest_LoadCurrent = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Load current 440mA", 3);
                QITestResult QITest_PowerTransfered_after_loadramp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power after Load ramp to 440mA", 4);
                QITestResult QITest_observedRP8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP8 average power", 6);
                QITestResult QITest_Fop = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify frequency Fop", 5);
                QITestResult QITest_Idtpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification Packet", 7);   //SynId:56572
                QITestResult QITest_XID_chk = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID Packet", 8);   //SynId:56575

                // The identification phase is located by looking for an MPP extended
                // identification packet; a null result means nothing below can be checked, and
                // only the identification subtest is reported as failed.
                QIPhaseControl objIdentificationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Identification, 0, 0, MsgType.MPP_EXT_IDNFCN_PKT, 0);
                if (objIdentificationPhase != null)
                {
                    // Within that phase, the ID packet is picked by its message type and ID
                    // header; every check below runs only when this packet exists.
                    QIMsg id_packet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(objIdentificationPhase.qIMsgs, MsgType.MPP_IDENT_PKT, MsgDecodedEnum.MPP_IDENT_HEADER, 90);
                    if (id_packet != null)
                    {
                        #region ID Packet Check for receiver

                        //MSG0001 for legcay PRx
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(QITest_Idtpkt, id_packet, 1, 2, 90);   //SynId:190713
                        // The ID subtest is added before the XID lookup, so its outcome stays
                        // recorded even if a later step throws into the catch block.
                        testobj.AddTest(QITest_Idtpkt, true);

                        //verify for XID packet 
                        QIMsg xid_packet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(objIdentificationPhase.qIMsgs, MsgType.MPP_EXT_IDNFCN_PKT, MsgDecodedEnum.MPP_XID_HEADER, 254);
                        if (xid_packet != null)
                        {
                            // PSM50-378: verify Mfg rsvd field is set to 1.
                            //XID_Value checking Byte2 Bits 7:2 Mfg Rsvd
                            QIMsgElement msgElement_LegacyValue = xid_packet.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.QI_XID_MFG_RSVD && x.ByteIndex == ByteInd.B2);
                            if (msgElement_LegacyValue != null)
                            {
                                // Bits 7:2 of byte 2 are taken by shifting right two places, and
                                // the byte cast keeps the low eight bits of the result. Example:
                                // ParamValue 5 (binary 101) gives 1 and matches, while 8 gives 2
                                // and fails.
                                byte mfgRsvd = (byte)(msgElement_LegacyValue.ParamValue >> 2);
                                if (mfgRsvd == 1)
                                {
                                    // A match only sets the description; the subtest's result is
                                    // left to the extended identification check that follows.
                                    QITest_XID_chk.UpdateTestDesc("Mfg Rsvd field value in Byte2: " + mfgRsvd + ", expected : 1");
                                }
                                else
                                {
                                    QITest_XID_chk.UpdateTestResult(TestResult.FAIL);
                                    QITest_XID_chk.UpdateTestDesc("Mfg Rsvd field Byte2 was not set to : 1");
                                }
                            }
                            else
                            {
                                QITest_XID_chk.UpdateTestDesc("Expected Mfg Rsvd field was not found in Byte 2");
                                QITest_XID_chk.UpdateTestResult(TestResult.FAIL);
                            }
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(QITest_XID_chk, xid_packet, 254, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 16);
                        }
                        else
                        {
                            QITest_XID_chk.UpdateTestDesc("XID packet was not found in Identification phase, Verify setup and rerun");
                            QITest_XID_chk.UpdateTestResult(TestResult.FAIL);
                        }
                        testobj.AddTest(QITest_XID_chk, true);

                        // The negotiation phase is found by its control error packets, and every
                        // power and frequency check reads messages from this phase. If it is
                        // absent, the communication subtest fails and is the only one added after
                        // ID and XID.
                        QIPhaseControl objConfigPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_NegotiationPhase, 0, 0, MsgType.MPP_CONTROL_ERROR_PKT, 0);
                        if (objConfigPhase != null)
                        {
                            // The initial condition requires a firmware assertion of
                            // constant-current mode at 50; without it the initial-condition
                            // subtest fails with a load message.
                            AssersionMsg xcv_ideal_vol = QiPktData.FWassersionMsgs.Find(x => x.eloadMode == EloadMode.CC_Mode && x.EloadValue == 50);
                            if (xcv_ideal_vol != null)
                            {
                                // Collects the ideal-XCE and ideal-regulated-negotiation
                                // assertions in list order. Index 0 is used for the initial
                                // condition and index 1 for the condition after the load ramp.
                                List<AssersionMsg> msgXCEideal = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.MPP_IDEAL_XCE || x.msgType == MsgType.MPP_IDEAL_REGULATED_NEG);
                                // The first such assertion must be an ideal-XCE one. If the list
                                // is empty or starts with a regulated-negotiation assertion, the
                                // initial condition is reported as not stabilized. The Count test
                                // comes first, so indexing never runs on an empty list.
                                if (msgXCEideal.Count > 0 && msgXCEideal[0].msgType != MsgType.MPP_IDEAL_REGULATED_NEG)
                                {


                                    // Takes the CE packet that comes before the first ideal-XCE
                                    // assertion; its start time anchors the stable rectified
                                    // readings.
                                    QIMsg xce_packet = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(objConfigPhase.qIMsgs, msgXCEideal[0]);
                                    if (xce_packet != null)
                                    {
                                        double avgCurrent = 0;
                                        double avgVoltage = 0;
                                        double averageRectPower = 0;
                                        double peakCurrent = 0;
                                        double peakVoltage = 0;
                                        double Case_startTime = 14.824;
                                        double Case_stopTime = 15.175;
                                        // All five values are out parameters filled from the
                                        // stable window that starts at the CE packet's start time,
                                        // so the zero initialisers above are always overwritten.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_packet.dStartTime, out avgCurrent, out avgVoltage, out peakCurrent, out peakVoltage, out averageRectPower);
                                        if (avgCurrent >= Case_startTime && avgCurrent <= Case_stopTime)
                                        {
                                            QITest_initialCondition.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest_initialCondition, xce_packet.GlobalPktIndex, peakVoltage, peakVoltage + averageRectPower, "Voltage regulated to 15V at " + StaticHelpers.FormatTime(peakVoltage, Units.mS));
                                            testobj.AddTest(QITest_initialCondition, true);


                                            // The 440 load assertion must follow the first
                                            // ideal-XCE assertion by message index, so a 440 load
                                            // applied earlier in the capture is ignored.
                                            AssersionMsg msgLoad_440mA = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgXCEideal[0].iMsgInd && x.eloadMode == EloadMode.CC_Mode && x.EloadValue == 440);
                                            if (msgLoad_440mA != null)
                                            {
                                                QITest_LoadCurrent.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest_LoadCurrent, msgLoad_440mA, "Tester applied load current 440mA at " + StaticHelpers.FormatTime(msgLoad_440mA.dStartTime, Units.mS));
                                                testobj.AddTest(QITest_LoadCurrent, true);


                                                // Power after the ramp needs a second ideal-XCE
                                                // assertion. If it is missing, or if index 1 holds a
                                                // regulated-negotiation assertion, the power subtest
                                                // fails with the same message used when a CE packet
                                                // is missing.
                                                if (msgXCEideal.Count > 1 && msgXCEideal[1].msgType == MsgType.MPP_IDEAL_XCE)
                                                {

                                                    // As with the initial condition, the CE packet
                                                    // before this second assertion supplies the start
                                                    // time of the stable window.
                                                    QIMsg xce_packet_1 = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(objConfigPhase.qIMsgs, msgXCEideal[1]);

                                                    if (xce_packet_1 != null)
                                                    {
                                                        //Observed power
                                                        double avgCurrent_1 = 0;
                                                        double avgVoltage_1 = 0;


                                                        double peakCurrent_1 = 0;
                                                        double peakVoltage_1 = 0;
                                                        double avgRectPower_1 = 0;

                                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_packet_1.dStartTime, out avgCurrent_1, out avgVoltage_1, out peakCurrent_1,
                                                            out peakVoltage_1, out avgRectPower_1);

                                                        // A peakCurrent_1 of 4.5 or more passes, so exactly
                                                        // 4.5 passes. The RP8 average below must strictly
                                                        // exceed 4.5. Any lower value is FAIL here rather
                                                        // than NotCompleted.
                                                        QITest_PowerTransfered_after_loadramp.UpdateTestResult(peakCurrent_1 >= 4.5 ? TestResult.PASS : TestResult.FAIL);

                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest_PowerTransfered_after_loadramp,
                                                            xce_packet_1.GlobalPktIndex, peakVoltage_1, peakVoltage_1 + avgRectPower_1,
                                                            "Obtained power " + StaticHelpers.FormatPower(peakCurrent_1, Units.WATT) + " after load ramp to 440mA at " + StaticHelpers.FormatTime(peakVoltage_1, Units.mS));//mapping

                                                        testobj.AddTest(QITest_PowerTransfered_after_loadramp, true);
                                                        // Control error packets after the 440 load assertion
                                                        // gate the RP8 and frequency checks. When there are
                                                        // none, only the RP8 subtest is added, as failed,
                                                        // and frequency is not reported.
                                                        List<QIMsg> msgControlerror = objConfigPhase.qIMsgs.FindAll(x => x.msgType == MsgType.MPP_CONTROL_ERROR_PKT && x.iMsgInd > msgLoad_440mA.iMsgInd);
                                                        if (msgControlerror.Count > 0)
                                                        {

                                                            //RP8
                                                            double average = 0;
                                                            // RP8 packets are taken from after the second CE
                                                            // packet, up to 2 units past its stop time, judged
                                                            // by each packet's start time.
                                                            List<QIMsg> msgRP8 = objConfigPhase.qIMsgs.FindAll(x => x.msgType == MsgType.MPP_PROP_RCVD_PWR_PKT && x.iMsgInd > xce_packet_1.iMsgInd && x.dStartTime < xce_packet_1.dStopTime + 2);

                                                            if (msgRP8.Count > 0)
                                                            {
                                                                // Every RP8 value is summed. A packet without a
                                                                // decoded RP8 element marks the subtest failed and
                                                                // maps that packet, but the loop goes on, so each
                                                                // such packet is recorded.
                                                                foreach (QIMsg item in msgRP8)
                                                                {
                                                                    QIMsgElement rpValue = item.iMsgElements.GetMsgElement(MsgDecodedEnum.RP8);
                                                                    if (rpValue != null)
                                                                        average += rpValue.DecodedVal;
                                                                    else
                                                                    {
                                                                        QITest_observedRP8.UpdateTestResult(TestResult.FAIL);
                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest_observedRP8, item, "Estimated received power value was not found at " + StaticHelpers.FormatTime(item.dStartTime, Units.mS));
                                                                    }
                                                                }

                                                                // The average is computed only when no packet lacked
                                                                // a value; otherwise the failures mapped in the loop
                                                                // stand and no measurement is stored.
                                                                if (QITest_observedRP8.TestResult != TestResult.FAIL)
                                                                {
                                                                    // Divides by the number of RP8 packets found; on
                                                                    // this path every one of them contributed a value.
                                                                    // Example: 4.6, 4.8 and 5.0 sum to 14.4 and average
                                                                    // 4.8, which passes.
                                                                    average = average / msgRP8.Count;
                                                                    // An average of 4.5 or less gives NotCompleted
                                                                    // rather than FAIL; exactly 4.5 does not pass.
                                                                    QITest_observedRP8.UpdateTestResult(average > 4.5 ? TestResult.PASS : TestResult.NotCompleted);

                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest_observedRP8, msgRP8.First().GlobalPktIndex, msgRP8.First().dStartTime, msgRP8.First().dStartTime + 2,
                                                                        "Observed RP8 average value is " + StaticHelpers.FormatPower(average, Units.WATT) + " from " + StaticHelpers.FormatTime(msgRP8[0].dStartTime, Units.mS) + " to " + StaticHelpers.FormatTime(msgRP8[0].dStartTime + 2, Units.mS) + ", limit [RP8average > 4.5W]");
                                                                    // The RP8 average is also stored as a measurement,
                                                                    // keyed by the first RP8 packet's start time.
                                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.RP8_Ave, msgRP8.First().dStartTime.ToString(), average, Measurement_Unit.Watt));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                QITest_observedRP8.UpdateTestResult(TestResult.FAIL);
                                                                QITest_observedRP8.UpdateTestDesc("RP8 packet was not found, after Power stabilize, Verify setup and rerun");
                                                            }

                                                            testobj.AddTest(QITest_observedRP8, true);

                                                            // Frequency
                                                            AssersionMsg msgFrequency = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_ASSERT_FREQ_VALUES && msgRP8.Count > 0 && x.iMsgInd > msgRP8.First().iMsgInd && x.iMsgInd < objConfigPhase.qIMsgs.Last().iMsgInd);
                                                            if (msgFrequency != null)
                                                            {
                                                                // Rounded to two decimals before the comparison, so
                                                                // 360.004 becomes 360.00.
                                                                double freqValue = Math.Round(msgFrequency.F_operatingFreq_kHz, 2);
                                                                // The pass band is 360 kHz plus or minus 0.54 kHz,
                                                                // exclusive at both ends. 360.00 passes, while
                                                                // 359.46 or 360.60 gives NotCompleted rather than
                                                                // FAIL.
                                                                QITest_Fop.UpdateTestResult((freqValue > 359.46 && freqValue < 360.54) ? TestResult.PASS : TestResult.NotCompleted);
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest_Fop, msgFrequency, String.Format("Measured frequency {0}kHz, limit [359.46kHz ~ 360.54kHz]", freqValue));
                                                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Frequency_During_Power_Transfer_MHz, msgFrequency.dStartTime.ToString(), freqValue, Measurement_Unit.kHz, Measurement_Unit_Prefix.k));
                                                            }
                                                            else
                                                            {
                                                                QITest_Fop.UpdateTestResult(TestResult.FAIL);
                                                                QITest_Fop.UpdateTestDesc("Frequency value was not found, verify setup and rerun");
                                                            }
                                                            testobj.AddTest(QITest_Fop, true);
                                                        }
                                                        else
                                                        {
                                                            QITest_observedRP8.UpdateTestResult(TestResult.FAIL);
                                                            QITest_observedRP8.UpdateTestDesc("Control Error value less than 3 was not found after applying 440mA load, Verify setup and rerun");
                                                            testobj.AddTest(QITest_observedRP8, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached when no CE packet comes before the second
                                                        // ideal-XCE assertion.
                                                        QITest_PowerTransfered_after_loadramp.UpdateTestResult(TestResult.FAIL);
                                                        QITest_PowerTransfered_after_loadramp.UpdateTestDesc("Power not stabilized for 440mA configuartion");
                                                        testobj.AddTest(QITest_PowerTransfered_after_loadramp, true);
                                                    }
                                                }
                                                else
                                                {
                                                    QITest_PowerTransfered_after_loadramp.UpdateTestResult(TestResult.FAIL);
                                                    QITest_PowerTransfered_after_loadramp.UpdateTestDesc("Power not stabilized for 440mA configuartion");
                                                    testobj.AddTest(QITest_PowerTransfered_after_loadramp, true);
                                                }
                                            }
                                            else
                                            {
                                                // Without a later 440 load assertion, the chain
                                                // stops after the initial condition and only the
                                                // failed load subtest is added.
                                                QITest_LoadCurrent.UpdateTestResult(TestResult.FAIL);
                                                QITest_LoadCurrent.UpdateTestDesc("Tester failed to apply 440mA load current");
                                                testobj.AddTest(QITest_LoadCurrent, true);
                                            }
                                        }
                                        else
                                        {
                                            // When the initial condition falls outside the window,
                                            // it fails here, and the mapping uses the same
                                            // arguments as the passing branch.
                                            QITest_initialCondition.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest_initialCondition, xce_packet.GlobalPktIndex, peakVoltage, peakVoltage + averageRectPower, "Voltage not regulated to 15V at " + StaticHelpers.FormatTime(peakVoltage, Units.mS));
                                            testobj.AddTest(QITest_initialCondition, true);
                                        }
                                    }
                                    else
                                    {
                                        QITest_initialCondition.UpdateTestResult(TestResult.FAIL);
                                        QITest_initialCondition.UpdateTestDesc("Power not stabilized for initial condition (15V,50mA)");
                                        testobj.AddTest(QITest_initialCondition, true);
                                    }
                                }
                                else
                                {
                                    QITest_initialCondition.UpdateTestResult(TestResult.FAIL);
                                    QITest_initialCondition.UpdateTestDesc("Power not stabilized for initial condition (15V,50mA)");
                                    testobj.AddTest(QITest_initialCondition, true);
                                }
                            }
                            else
                            {
                                QITest_initialCondition.UpdateTestResult(TestResult.FAIL);
                                QITest_initialCondition.UpdateTestDesc("Tester failed to apply 50mA load current");
                                testobj.AddTest(QITest_initialCondition, true);
                            }
                        }
                        else
                        {
                            QITest_Estcomm.UpdateTestResult(TestResult.FAIL);
                            QITest_Estcomm.UpdateTestDesc("Tester could not establish communication with PTx");
                            testobj.AddTest(QITest_Estcomm, true);
                        }
                        #endregion
                    }
                    else
                    {
                        // The ID packet is missing, so only the ID subtest is reported, and XID
                        // and everything after it are skipped.
                        QITest_Idtpkt.UpdateTestDesc("Identification packet was not found, Verify setup and rerun");
                        QITest_Idtpkt.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(QITest_Idtpkt, true);
                    }
                }
                else
                {
                    // No identification phase was found, so the ID subtest is the only result
                    // added for this run.
                    QITest_Idtpkt.UpdateTestDesc("Identification phase was not found, Verify setup and rerun");
                    QITest_Idtpkt.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(QITest_Idtpkt, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the nested checks is logged with the test ID. Subtests already
                // added to testobj remain, and nothing further is added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return test;
        }
    }
}
