/*
 * Runs and grades a power-delivery test in which the tester acts as a legacy receiver, against an
 * MPP transmitter on the MPP_L coil. ExecuteTestcase drives the tester through an MPP script,
 * waits for firmware messages and stores the captured packets, phases and assertion messages as
 * one QIvalidationhelper in the shared list. ValidateTest then passes the first stored helper to
 * ValidateSubtest. ValidateSubtest checks the identification and XID packets, then walks the power
 * transfer phase in a fixed chain: 15 V at a 50 mA load, a 440 mA load step, power of at least 4.5
 * W, the average received power from RP8 packets, and finally the operating frequency. Each step
 * runs only if the step before it found its data; otherwise the current subtest is recorded as
 * Error and the chain stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Runtime.CompilerServices;
using QiDataResultsModel;
using static AppFrameWork.ExtensionMethods;

namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest, because validation reads only what execution
    /// added to qIvalidationhelpers; with an empty list the whole test is marked Error.
    /// </summary>
    public class TD_1_8_1_MPP_PTX_POW_LEGACY_PRX : iTestCase
    {
        /// <summary>
        /// Tester communication object through which every script, wait and helper call in this
        /// class is made.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Captured message sets, one per run of the script; validation reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// The list is created empty here so that ValidateTest can check its Count even when
        /// ExecuteTestcase added nothing.
        /// </summary>
        public TD_1_8_1_MPP_PTX_POW_LEGACY_PRX()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool execStatus = false;
            // The service is started and stopped on every call, even when the test is not
            // selected; only the capture steps depend on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The script and the ping wait use MPP_L, while the FOD step below is sent for
                // MPP_S.
                CoilType currentcoil = CoilType.MPP_L;
                ////Initiate Start mpp script
                ObjComm.startTestCase_MPP(1, currentcoil, MPP_TestCase_Phase.Power_Delivery_Requirements_Recharge_Mode_PrimaryMode, true, true);
                ////Initiate FOD
                ObjComm.Pol_UserInteractions(TestAction.Ignore_FOD, CoilType.MPP_S, true, true,false);
                ////WPC idle
                ObjComm.Pol_UserInteractions(TestAction.Wait_Until_End_WPCPingDuration, currentcoil, true, true,false);
                ////Wait for update
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // default(ComplianceSubtestEnum) is the enum's zero value, so this capture is not
                // tied to a specific compliance subtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), currentcoil));
            }
            ////stop & close BSUT
            ObjComm.Stop_Service(testCase.TestId);
            // execStatus is never changed, so this method returns false.
            return execStatus;
        }

        public bool ValidateTest()
        {
            bool validationStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated; ValidateSubtest adds its subtest
                // results to TestResultObject.
                ValidateSubtest(testobj: testCase.TestResultObject, QiPktData: qIvalidationhelpers[0]);
                // Applies the result that ValidateSubtest left on the test result object back to
                // that object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase did not run or the test was not selected, so
                // nothing was captured.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return validationStatus;


        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool validationStatus = false;
            try
            {
                // All eight subtest results are created up front, but a result is added to testobj
                // only when its step is reached, so a run that stops early reports fewer subtests.
                var testcommunication = new QITestResult("TD_1_8_1 : Establish Communication with BSUT", 1);
                var testinitcondition = new QITestResult("TD_1_8_1 : Verify initial condition (15V,50mA)", 2);
                var testload440mA = new QITestResult("TD_1_8_1 : Verify Load current 440mA", 3);
                var testpower = new QITestResult("TD_1_8_1 : Verify power after Load ramp to 440mA", 4);
                var test_RP8packet = new QITestResult("TD_1_8_1 : Verify RP8 average power", 6);
                var test_operatingfreq = new QITestResult("TD_1_8_1 : Verify frequency Fop", 5);
                var test_idpacket = new QITestResult("TD_1_8_1 : Verify Identification Packet", 7);
                var test_XIDpacket = new QITestResult("TD_1_8_1 : Verify XID Packet", 8);


                // Finds the identification and configuration phase within the captured phases,
                // selected by the Xdpkt message type; a null result ends validation with an Error
                // on the identification subtest.
                QIPhaseControl IDphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Xdpkt, 0);
                if (IDphase != null)
                {

                    QIMsg Idpacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDphase.qIMsgs, MsgType.Idpkt, MsgDecodedEnum.MfgCode, 90);

                    if (Idpacket != null)
                    {

                        // The identification result is added whatever
                        // Verify_MPP_IdentificationPacket decides, and the XID and power checks
                        // continue after it.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(test_idpacket, Idpacket, 1, 2, 90);
                        testobj.AddTest(test_idpacket);

                        // The XID packet is searched in the same identification phase as the ID
                        // packet.
                        QIMsg XIDpacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDphase.qIMsgs, MsgType.Xdpkt, MsgDecodedEnum.XID_Selector, 254);

                        if (XIDpacket != null)
                        {
                            //Validate MFG manfer field 
                            var Mfgval = XIDpacket.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Modelnum && x.ByteIndex == ByteInd.B2);
                            if (Mfgval != null)
                            {
                                // Drops the two lowest bits of the Byte 2 value and keeps the
                                // rest; for example 5 (0b101) shifts to 1 and passes, while 8
                                // (0b1000) shifts to 2 and is marked Error.
                                var dmfgrsvd = (byte)(Mfgval.ParamValue >> 2);
                                if (dmfgrsvd == 1)
                                    test_XIDpacket.UpdateTestDesc("Mfg Rsvd field value in Byte2: " + dmfgrsvd + ", expected : " + 1);
                                else
                                {
                                    test_XIDpacket.UpdateTestResult(TestResult.Error);
                                    test_XIDpacket.UpdateTestDesc("Mfg Rsvd field Byte2 was not set to : " + 1);
                                }
                            }
                            else
                            {
                                test_XIDpacket.UpdateTestDesc("Expected Mfg Rsvd field was not found in Byte 2");
                                test_XIDpacket.UpdateTestResult(TestResult.Error);
                            }
                            // This helper check runs after the Byte 2 check and writes into the
                            // same test_XIDpacket result, so both checks affect the reported XID
                            // outcome.
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test_XIDpacket, XIDpacket, 0xFE, 1);
                        }
                        else
                        {
                            test_XIDpacket.UpdateTestDesc("XID packet was not found in Identification phase, Verify setup and rerun");
                            test_XIDpacket.UpdateTestResult(TestResult.Error);
                        }
                        testobj.AddTest(test_XIDpacket);

                        // Finds the power transfer phase by its XCE4 messages; if none is found,
                        // the communication subtest is the one marked Error.
                        QIPhaseControl PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.XCE4, 0);
                        if (PT_Phase != null)
                        {
                            ////Observed PTX in PT phase 
                            var evntMsg_xcevlt_15V = QiPktData.FWassersionMsgs.Find(x => x.eloadMode == EloadMode.ConstantImpedenceValue && x.EloadValue ==50);
                            if (evntMsg_xcevlt_15V != null)
                            {
                       
                                 // FindAll keeps capture order, and only these two types are
                                 // collected, so this test needs exactly two assertions with
                                 // XCE4098 first. For example, [XCE4098, XCE4098] passes, while
                                 // [XCE4160, XCE4098] or any set of three fails.
                                 List<AssersionMsg> msgXCEideal = QiPktData.FWassersionMsgs.FindAll(x =>  x.msgType == MsgType.XCE4098 || x.msgType == MsgType.XCE4160 );
                                if (msgXCEideal.Count == 2 && msgXCEideal[0].msgType != MsgType.XCE4160)
                                {
                                    // Takes the control error packet observed just before the
                                    // first ideal-condition assertion; its start time anchors the
                                    // voltage measurement below.
                                    var xce_packet_IdealconditionITX =ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase.qIMsgs, msgXCEideal[0]);
                                    if (xce_packet_IdealconditionITX !=  null)
                                    {
                                        // The window around 15 V is inclusive and is applied to
                                        // the value before the XCE state, not to AvgVout. For
                                        // example, 15.0 passes and 15.18 gives Error.
                                        double PchannelBeforexceState=0, PchannelAfterxceState = 0, AvgVout = 0, msgStartTime_Volt = 0, msgDuration = 0, minVout = 14.824, maxVout= 15.175;
                                        ////Get Rectified Voltage observed during msg duration
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_packet_IdealconditionITX.dStartTime, out PchannelBeforexceState, out PchannelAfterxceState, out AvgVout, out msgStartTime_Volt, out msgDuration);

                                        if (PchannelBeforexceState >= minVout && PchannelBeforexceState <= maxVout)
                                        {
                                            testinitcondition.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testinitcondition, xce_packet_IdealconditionITX.GlobalPktIndex, msgStartTime_Volt, msgStartTime_Volt + msgDuration, "Voltage regulated to 15V at " + StaticHelpers.FormatTime(msgStartTime_Volt));
                                            testobj.AddTest(testinitcondition);

                                            // The 440 mA load assertion must have a higher message
                                            // index than the first XCE assertion, so a 440 mA
                                            // assertion captured before it is ignored.
                                            var msgLoad_440mA = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgXCEideal[0].iMsgInd && x.eloadMode == EloadMode.ConstantImpedenceValue && x.EloadValue == 440);
                                            if (msgLoad_440mA != null)
                                            {
                                                testload440mA.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testload440mA, msgLoad_440mA, "Tester applied load current 440mA at " + StaticHelpers.FormatTime(msgLoad_440mA.dStartTime));
                                                testobj.AddTest(testload440mA);
                                                // The second assertion must also be XCE4098; if it
                                                // is XCE4160, the power subtest is recorded as
                                                // Error.
                                                if (msgXCEideal[1].msgType == MsgType.XCE4098)
                                                {
                                                    //// Get observed control error packet right before xce eventmsg
                                                    var xce_packet_1 = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase.qIMsgs, msgXCEideal[1]);
                                                    if (xce_packet_1 != null)
                                                    {

                                                        double PchannelBeforexceState1 = 0, PchannelAfterxceState1 = 0, AvgPotPowertx = 0, msgStartTimePower = 0, msgDuration1 = 0;
                                                        // Here the average out value is read as power, and
                                                        // it is the only value compared below.
                                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_packet_1.dStartTime, out PchannelBeforexceState1, out PchannelAfterxceState1, out AvgPotPowertx, out msgStartTimePower, out msgDuration1);

                                                        // The limit is inclusive and a miss gives Error, not
                                                        // FAIL: 4.5 passes and 4.49 is marked Error.
                                                        testpower.UpdateTestResult(AvgPotPowertx >= 4.5 ? TestResult.PASS : TestResult.Error);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testpower, xce_packet_1.GlobalPktIndex, msgStartTimePower, msgStartTimePower + msgDuration1, "Obtained power "+ StaticHelpers.FormatPower(AvgPotPowertx) + " after load ramp to 440mA at " + StaticHelpers.FormatTime(msgStartTimePower));
                                                        testobj.AddTest(testpower);
                                                        //// Get observed control error packets after the 440mA load was applied
                                                        var XCE_Afterload440MA = PT_Phase.qIMsgs.FindAll(x => x.msgType == MsgType.XCE4 && x.iMsgInd > msgLoad_440mA.iMsgInd);
                                                        if (XCE_Afterload440MA.Count > 0)
                                                        {

                                                            double RP8_PotPower = 0;
                                                            //// Observed RP8 messgae after power is stablized after Load ramp to 440mA (xce_packet_1 > asseration +2(time sec)).with  RP8 validation
                                                            var msgRP8 = PT_Phase.qIMsgs.FindAll(x => x.msgType == MsgType.ReceivedPowerXC && x.iMsgInd > xce_packet_1.iMsgInd && x.dStartTime < xce_packet_1.dStopTime + 2);
                                                            if (msgRP8.Count > 0)
                                                            {
                                                                foreach (QIMsg msg in msgRP8)
                                                                {
                                                                    var ErpParam = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Pot);
                                                                    // A packet without a Pot element marks Error and is
                                                                    // left out of the sum, but the loop goes on mapping
                                                                    // each remaining packet.
                                                                    if (ErpParam != null)
                                                                        RP8_PotPower = RP8_PotPower + ErpParam.DecodedVal;
                                                                    else
                                                                    {
                                                                        test_RP8packet.UpdateTestResult(TestResult.Error);
                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_RP8packet, msg, "Estimated received power value was not found at " + StaticHelpers.FormatTime(msg.dStartTime));

                                                                    }
                                                                }
                                                                // The average is skipped once any packet in the loop
                                                                // has set Error, so a partial sum is never graded.
                                                                if (test_RP8packet.TestResult != TestResult.Error)
                                                                {
                                                                    // Count is at least 1 here. For example, 4.6, 4.7
                                                                    // and 4.5 sum to 13.8 and average 4.6, which passes
                                                                    // the strict limit; an average of exactly 4.5 fails.
                                                                    var dAvgRP8 = (RP8_PotPower / msgRP8.Count);
                                                                    test_RP8packet.UpdateTestResult(dAvgRP8 > 4.5 ? TestResult.PASS : TestResult.FAIL);
                                                                    // The mapped window and message always span from the
                                                                    // first RP8 start to 2 after it, whatever times the
                                                                    // averaged packets actually have.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_RP8packet, msgRP8.First().GlobalPktIndex, msgRP8.First().dStartTime, msgRP8.First().dStartTime + 2, "Observed RP8 average value is " + StaticHelpers.FormatPower(dAvgRP8) + " from " + StaticHelpers.FormatTime(msgRP8[0].dStartTime) + " to " + StaticHelpers.FormatTime(msgRP8[0].dStartTime + 2) + ", limit [RP8average > 4.5W]");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                test_RP8packet.UpdateTestResult(TestResult.Error);
                                                                test_RP8packet.UpdateTestDesc("RP8 packet was not found, after Power stabilize, Verify setup and rerun");
                                                            }
                                                            testobj.AddTest(test_RP8packet);
                                                            //// Observed operating frequency measured by rx and validate
                                                            var evntMsg_operatingfreq = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.EnvOpMsgPKT && msgRP8.Count > 0 && x.iMsgInd > msgRP8.First().iMsgInd && x.iMsgInd < PT_Phase.qIMsgs.Last().iMsgInd);
                                                            if (evntMsg_operatingfreq != null)
                                                            {
                                                                // Rounding to two decimals happens before the strict
                                                                // comparison. For example, 359.468 rounds to 359.47
                                                                // and passes, while 360.544 rounds to 360.54 and
                                                                // fails.
                                                                var fop = Math.Round(evntMsg_operatingfreq.F_operatingFreq_kHz, 2);
                                                                if (fop > 359.46 && fop < 360.54)
                                                                    test_operatingfreq.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    test_operatingfreq.UpdateTestResult(TestResult.FAIL);
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test_operatingfreq, evntMsg_operatingfreq, $"Measured frequency {fop}KHz, limit [359.46kHz ~ 360.54kHz]");
                                                            }
                                                            else
                                                            {
                                                                test_operatingfreq.UpdateTestResult(TestResult.Error);
                                                                test_operatingfreq.UpdateTestDesc("Frequency value was not found, verify setup and rerun");
                                                            }
                                                            // Frequency is the last subtest in the chain, so a
                                                            // run reaching this line reports the ID, XID,
                                                            // initial condition, 440 mA load, power, RP8 and
                                                            // frequency results.
                                                            testobj.AddTest(test_operatingfreq);
                                                        }
                                                        else
                                                        {
                                                            test_RP8packet.UpdateTestResult(TestResult.Error);
                                                            test_RP8packet.UpdateTestDesc("Control Error value less than 3 was not found after applying 440mA load, Verify setup and rerun");
                                                            testobj.AddTest(test_RP8packet);

                                                        }
                                                    }
                                                    else
                                                    {
                                                        testpower.UpdateTestResult(TestResult.Error);
                                                        testpower.UpdateTestDesc("Power not stabilized for 440mA configuartion");
                                                        testobj.AddTest(testpower);

                                                    }

                                                }
                                                else
                                                {
                                                    testpower.UpdateTestResult(TestResult.Error);
                                                    testpower.UpdateTestDesc("Power not stabilized for 440mA configuartion");
                                                    testobj.AddTest(testpower);

                                                }
                                            }
                                            else
                                            {
                                                testload440mA.UpdateTestResult(TestResult.Error);
                                                testload440mA.UpdateTestDesc("Tester failed to apply 440mA load current");
                                                testobj.AddTest(testload440mA);

                                            }
                                        }
                                        else
                                        {
                                            testinitcondition.UpdateTestResult(TestResult.Error);
                                             // Even on a voltage miss, the measured window is
                                             // mapped so that the reported time points to where
                                             // regulation was checked.
                                             ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testinitcondition, xce_packet_IdealconditionITX.GlobalPktIndex, msgStartTime_Volt, msgStartTime_Volt + msgDuration, "Voltage not regulated to 15V at " + StaticHelpers.FormatTime(msgStartTime_Volt));
                                            testobj.AddTest(testinitcondition);

                                        }
                                    }
                                    else
                                    {
                                        // Reached when no control error packet precedes the first
                                        // ideal-condition assertion.
                                        testinitcondition.UpdateTestResult(TestResult.Error);
                                        testinitcondition.UpdateTestDesc("Power not stabilized for initial condition (15V,50mA)");
                                        testobj.AddTest(testinitcondition);
                                    }
                                }
                                else
                                {
                                    // Reached when the XCE assertion count or order does not
                                    // match, so the initial condition cannot be located.
                                    testinitcondition.UpdateTestResult(TestResult.Error);
                                    testinitcondition.UpdateTestDesc("Power not stabilized for initial condition (15V,50mA)");
                                    testobj.AddTest(testinitcondition);
                                }
                            }
                            else
                            {
                                testinitcondition.UpdateTestResult(TestResult.Error);
                                testinitcondition.UpdateTestDesc("Tester failed to apply 50mA load current");
                                testobj.AddTest(testinitcondition);
                            }
                        }
                        else
                        {
                            testcommunication.UpdateTestResult(TestResult.Error);
                            testcommunication.UpdateTestDesc("Tester could not establish communication with BSUT");
                            testobj.AddTest(testcommunication);
                        }
                    }
                    else
                    {
                        test_idpacket.UpdateTestDesc("Identification packet was not found, Verify setup and rerun");
                        test_idpacket.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(test_idpacket);
                    }
                }
                else
                {
                    test_idpacket.UpdateTestDesc("Identification phase was not found, Verify setup and rerun");
                    test_idpacket.UpdateTestResult(TestResult.Error);
                    testobj.AddTest(test_idpacket);
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString()); }
            // validationStatus is never set, so the outcome is carried only by the results added
            // to testobj.
            return validationStatus;
        }
    }
}
