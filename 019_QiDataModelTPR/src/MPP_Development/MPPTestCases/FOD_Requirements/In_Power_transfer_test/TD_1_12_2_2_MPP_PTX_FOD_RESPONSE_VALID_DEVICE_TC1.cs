/*
 * Runs and grades an MPP foreign-object-detection check in which a PTx stays in 360 kHz power
 * transfer on the tester while the tester applies a received-power offset. ExecuteTestcase prompts
 * the operator, sets the tester load to a percentage of potential power taken from the test-case
 * enum, records the session and stores the captured messages in qIvalidationhelpers. ValidateTest
 * then passes the first stored capture to ValidateSubtest. ValidateSubtest walks that capture's
 * phases and firmware assertions and adds pass, fail or time-out results to the test case.
 * percentOfPP is written during execution and read during validation, so ExecuteTestcase must run
 * first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
 

namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    /// <summary>
    /// Exposes its test case, tester link and captured data through the three properties below,
    /// each backed by a private field that the constructor or ExecuteTestcase fills.
    /// </summary>
    public class TD_1_12_2_2_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC1 : iTestCase
    {
		/// <summary>
		/// Tester connection fetched in the constructor; the ObjComm property reads and replaces
		/// this same field, and every tester and helper call goes through it.
		/// </summary>
		private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test case under run; its TestId, TestCaseEnum and TestResultObject drive both execution
        /// and validation.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, one added per run of ExecuteTestcase; ValidateTest reads only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
		public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
 
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Load level in percent of potential power, taken from the enum's sub-test ID in
        /// ExecuteTestcase. ValidateSubtest uses it to pick the margin and the Prect threshold, and
        /// 0 makes the Prect check pass without measuring.
        /// </summary>
        int percentOfPP = 0;
        /// <summary>
        /// TD_1_12_2_2
        /// </summary>
        public TD_1_12_2_2_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty, so ValidateTest indexing element 0 throws unless
            // ExecuteTestcase has added a capture first.
            _qivalidation = new List<QIvalidationhelper>();

        }
        
        /// <summary>
        /// Drives the physical sequence and captures messages. The service is started before the
        /// selection check and stopped after it, so an unselected test only opens and closes the
        /// service and adds no capture.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool reqStatus = false;
            // Paired with Stop_Service at the end of the method; both calls use the same TestId.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                // The same coil value goes to the load set-up, the placement step and the
                // validation helper, so all three refer to one coil.
                CoilType PTXCoil = CoilType.PRIMARY_COIL_BEI_EXTENSION_2;
                // The position text is used only in the operator prompt below.
                string position = EnumHelper.GetCoilPositionFromEnum(testCase.TestCaseEnum);
                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                // The enum's sub-test ID serves as the load percentage; it is kept in the field
                // because ValidateSubtest reads it later.
                percentOfPP = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);

                // The load is set before the MPP test case is started in its init phase.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(percentOfPP);
                ObjComm.startTestCase_MPP(2, PTXCoil, AppFrameWork.MPP_TestCase_Phase.PTX_FOD_REQTEST_INIT); 
                // The record step on the tester comes before the PTx placement step.
                ObjComm.Pol_UserInteractions(TestAction.Record, CoilType.TESTER, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place, PTXCoil, true, true, true);
                
                FWAppObj.FWHost.ShowMessage("Please click OK and place the PTx on the TPR at position " + position, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

                // Waits on the tester for valid messages, starting from the current update count,
                // before the snapshot below is taken.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The snapshot of updated messages is paired with the 360 kHz valid-Q subtest tag
                // and the coil; ValidateTest later reads it as element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.tp360KHzNFValidQ,PTXCoil));


            }
            // Runs whether or not the test was selected and closes the service opened at the
            // start.
            ObjComm.Stop_Service(testCase.TestId);
            return reqStatus;
        }

        /// <summary>
        /// Results reach the caller as entries that ValidateSubtest adds to
        /// testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
           
                // Throws ArgumentOutOfRangeException if qIvalidationhelpers is empty, for example
                // when ExecuteTestcase skipped an unselected test.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            
            return status;
        }

        /// <summary>
        /// Walks one capture as a chain of gates: a power-transfer phase, a preceding negotiation
        /// phase with an RRP, no later ping, load-init and control-stabilized assertions, the Prect
        /// level, then the applied offset and the PLA responses. A failed gate records a result and
        /// usually ends the chain. Any exception is logged and swallowed, and results already added
        /// stay in place.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;

            try
            {
                double frequency_error = 0.01;
                double loadUPS_25 = 0.05;
                
                // Margin by load level, minus the 0.01 frequency error; for example, 50 gives
                // 0.625 - 0.01 = 0.615. Any other percentage keeps 0.05.
                switch (percentOfPP)
                {
                    case 25:
                        {
                            loadUPS_25 = 0.312 - frequency_error;
                            break;
                        }
                    case 50:
                        {
                            loadUPS_25 = 0.625 - frequency_error;
                            break;
                        }
                    case 75:
                        {
                            loadUPS_25 = 0.803 - frequency_error;
                            break;
                        }
                    case 100:
                        {
                            loadUPS_25 = 1.071 - frequency_error;
                            break;
                        }
                    case 0:
                        {
                            loadUPS_25 = 0.05 - frequency_error;
                            break;
                        }

                }
                // Seven result objects, numbered 1 to 7. Each is added to testobj only on the path
                // that sets it, so a run lists just the checks it reached.
                QITestResult Check360kHzTPhaseInit = new QITestResult("TD_1_12_2_2 : Establish communication with BSUT", 1);
                QITestResult verifyControlStabilized = new QITestResult("TD_1_12_2_2 : Verify Control Stabilized", 2); 
                QITestResult verifyPowerSignalMaintained = new QITestResult("TD_1_12_2_2 : Verify power signal maintained", 3);
                QITestResult verifyPLAResponse = new QITestResult("TD_1_12_2_2 : Verify PLA response", 4);
                QITestResult verifyPRECT = new QITestResult("TD_1_12_2_2 : Verify PRECT", 5);
                QITestResult verifyPCHECEIVEDAftrCSAPP = new QITestResult("TD_1_12_2_2 : Verify Preceived application after Control is stabilized", 6);
                QITestResult verifynMinutesOfPLAPackets = new QITestResult("TD_1_12_2_2 : Monitor PLA responses for atleast 1 minute", 7);
                
                // Check for TPhaseInit
                QIPhaseControl TPhaseinitPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_Transfer_FSK, 0, 0, MsgType.XPP, 0);
                if (TPhaseinitPhase != null)
                {

                    // Looks back from the power-transfer phase for the negotiation phase, where
                    // the RRP with the proposed potential power is expected.
                    QIPhaseControl loadrampPhase = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.NEGOTIATION_OPERATING, TPhaseinitPhase.index);

                    if (loadrampPhase != null)
                    {
                        QIMsg RRPmsg = loadrampPhase.qIMsgs.Find(x => x.msgType.Equals(MsgType.RRP));

                        if (RRPmsg != null)
                        {
                            // The proposed potential power from the RRP is the base for the Prect
                            // threshold below.
                            double proposedPotentialPower = RRPmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.sPW_PROPOSED_POTENTIAL_POWER).DecodedVal;

                            // A ping phase with a Signal_Strength message after power transfer
                            // began means the PTx dropped the power signal; finding none is the
                            // pass condition.
                            QIPhaseControl ECapReceievdPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, TPhaseinitPhase.index, 0, MsgType.Signal_Strength, 0);

                            if (ECapReceievdPhase == null)
                            {
                                verifyPowerSignalMaintained.UpdateTestResult(TestResult.PASS);
                                verifyPowerSignalMaintained.UpdateTestDesc("PTx does not remove the power signal", -1);

                                testobj.AddTest(verifyPowerSignalMaintained,true);

                                // The load-init assertion bounds the later searches, which look
                                // only after its start time.
                                AssersionMsg msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)AssersionsMessageType.MPPFOD_LOAD_INIT);
                                if(msgLOadEnd != null)
                                {
                                    QIMsg fodStatusPkt = null;
                                    // First control-stabilized (XCE) assertion after load init.
                                    // Without it, the step times out and validation stops.
                                    AssersionMsg msgControlStabilized = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLOadEnd.dStartTime && x.msgType == (MsgType)AssersionsMessageType.Assertions_XCE);
                                    if (msgControlStabilized == null)
                                    {
                                        verifyControlStabilized.UpdateTestResult(TestResult.TIME_OUT);
                                        verifyControlStabilized.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun", -1);
                                        testobj.AddTest(verifyControlStabilized, true);
                                        return false;
                                    }
                                    else
                                    {
                                        verifyControlStabilized.UpdateTestResult(TestResult.PASS);
                                        // The XCE packet just before the stabilizing assertion
                                        // supplies the packet index and the time used to map this
                                        // result and to sample the rectified values.
                                        fodStatusPkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(TPhaseinitPhase.qIMsgs, msgControlStabilized);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyControlStabilized, fodStatusPkt.GlobalPktIndex, fodStatusPkt.dStartTime, fodStatusPkt.dStopTime, "Control Stabilized at " + StaticHelpers.FormatTime(fodStatusPkt.dStartTime));
                                        testobj.AddTest(verifyControlStabilized, true);

                                        double PRect = 0,  PIPT = 0, PRECTRT = 0, PIPTRT = 0, decRcvdPwr = 0;
                                        //calculate stable P2RECT
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(fodStatusPkt.dStartTime, out PIPT, out PIPTRT, out PRect, out PRECTRT, out decRcvdPwr);
                                        // Expected power is the proposed potential power times
                                        // percentOfPP / 100, with a 5% tolerance. For example, 10
                                        // W at 50 gives 5 W, so Prect must be at least 4.75 W. At
                                        // 0 the check passes and is not added to the results.
                                        if (percentOfPP != 0)
                                        {
                                           double decRcvdPwrFloat = proposedPotentialPower * percentOfPP / 100;
                                            if (PRect >= decRcvdPwrFloat - (decRcvdPwrFloat * 0.05))
                                            {
                                                verifyPRECT.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                verifyPRECT.UpdateTestResult(TestResult.TIME_OUT);
                                            }
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyPRECT, fodStatusPkt.GlobalPktIndex, PRECTRT, PRECTRT + decRcvdPwr, " Measured Prect is " + PRect.ToString("##.###") + "W");
                                            testobj.AddTest(verifyPRECT, true);
                                        }
                                        else
                                        {
                                            verifyPRECT.UpdateTestResult(TestResult.PASS);
                                        }
                                        
                                        // The offset and PLA stages run only when Prect passed;
                                        // otherwise validation ends with the Prect result
                                        // recorded.
                                        if (verifyPRECT.TestResult == TestResult.PASS)
                                        {
                                            List<QIMsg> msgPLAPackets = new List<QIMsg>();
                                            // First offset-application assertion after the
                                            // stabilized XCE packet; PLA packets are considered
                                            // only after it.
                                            AssersionMsg MPP_FOD = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > fodStatusPkt.dStartTime && x.msgType == (MsgType)AssersionsMessageType.MPP_FOD_APPLY_OFFSET);
                                            if(MPP_FOD == null)
                                            {
                                                verifyPCHECEIVEDAftrCSAPP.UpdateTestResult(TestResult.TIME_OUT);
                                                verifyPCHECEIVEDAftrCSAPP.UpdateTestDesc("Tester unable to apply offsets", -1);
                                                testobj.AddTest(verifyPCHECEIVEDAftrCSAPP, true);
                                                return false;
                                            }

                                            // Only PLA packets in the power-transfer phase that
                                            // start after the offset was applied are checked.
                                            msgPLAPackets = TPhaseinitPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Power_Loss_Accounting && x.dStartTime > MPP_FOD.dStartTime);

                                            QIMsg expectedPktD4 = null;
                                            List<AssersionMsg> MppFod = new List<AssersionMsg>();
                                            // -1 marks values not yet sampled; the out calls below
                                            // overwrite them for each packet that has a response.
                                            double fPLA_Volt_before_P2 = -1;
                                            double dPlaVoltBefore_P2 = -1;
                                            double dstableUVStartT_before_P2 = -1;
                                            double fPLA_Volt = -1;
                                            double dPlaVolt = -1;
                                            double dstableUVStartT = -1;

                                            // Checks each PLA packet in time order and stops at
                                            // the first wrong response or throttle.
                                            for (int i = 0; i < msgPLAPackets.Count; i++)
                                            {

                                                // While this check is untested, MppFod is rebuilt on
                                                // each pass, so afterwards it holds the offset
                                                // assertions that precede the last packet examined.
                                                if (verifyPCHECEIVEDAftrCSAPP.TestResult == TestResult.NotTested)
                                                {
                                                    MppFod = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgPLAPackets[i].dStartTime && x.msgType == (MsgType)AssersionsMessageType.MPP_FOD_APPLY_OFFSET);
                                                    if (MppFod.Count == 0)
                                                    {
                                                        verifyPCHECEIVEDAftrCSAPP.UpdateTestResult(TestResult.TIME_OUT);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyPCHECEIVEDAftrCSAPP, msgPLAPackets[i], "TPR unable to apply offset");
                                                    }
                                                }
                                                // Response to this PLA packet; packets without a
                                                // response are skipped and give no result.
                                                expectedPktD4 = ObjComm.obj_MPPhelper.GetQImessageResponse(TPhaseinitPhase.qIMsgs, msgPLAPackets[i], MsgDecodedEnum.UINT16_VALUE);
                                                // The voltage after the PLA packet is sampled with
                                                // the arguments 0.047 and 0.003. An ACK gets a
                                                // second sample with 0.024 and 0.003, and the two
                                                // samples are compared.
                                                if (expectedPktD4 != null)
                                                {
                                                    // PLA_Volte & stableUVStartT
                                                    ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(msgPLAPackets[i].dStopTime, 0.047, 0.003,
                                                                                            out dPlaVolt, out fPLA_Volt, out dstableUVStartT);

                                                    // For an ACK the two samples are compared; any other
                                                    // response fails the check at once.
                                                    if (expectedPktD4.msgType == MsgType.ACK)
                                                    {
                                                        // PLA_V_P2 and stableUVStartT_before_P2
                                                        ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(msgPLAPackets[i].dStopTime, 0.024, 0.003,
                                                                                            out dPlaVoltBefore_P2, out fPLA_Volt_before_P2, out dstableUVStartT_before_P2);

                                                        // The voltage comparison runs only when
                                                        // verifyTimingsBeforeShutdown accepts the packet
                                                        // timing with 0.052; otherwise the packet passes
                                                        // without a result.
                                                        if (ObjComm.obj_MPPhelper.verifyTimingsBeforeShutdown(TPhaseinitPhase.qIMsgs, msgPLAPackets[i], 0.052))
                                                        {
                                                            //if PLA_V_P2 >= PLA_Volt + delta
                                                            if (dPlaVoltBefore_P2 >= dPlaVolt + 0.04)
                                                            {
                                                                // Fails when the 0.024 sample exceeds the 0.047
                                                                // sample by at least 0.04. For example, 5.10 against
                                                                // 5.05 gives 5.10 >= 5.09, which fails and is mapped
                                                                // between those two sample points.
                                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informational, "Pla Volt " + dPlaVoltBefore_P2.ToString("0.####") + "V, Pla_P2 Volt " + dPlaVolt.ToString("0.####") + "V,");
                                                                verifyPLAResponse.UpdateTestResult(TestResult.FAIL);

                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyPLAResponse, expectedPktD4.GlobalPktIndex, msgPLAPackets[i].dStopTime + 0.024
                                                                            , msgPLAPackets[i].dStopTime + 0.047, "Throttle happened while sending ACK to PLA packet");
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A non-ACK response fails at once, and the message
                                                        // names the response type found.
                                                        verifyPLAResponse.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyPLAResponse, expectedPktD4.GlobalPktIndex, expectedPktD4.dStartTime, expectedPktD4.dStopTime, $"{expectedPktD4.msgType} response is found for PLA packet at {StaticHelpers.FormatTime(expectedPktD4.dStartTime)}, Expected response : ACK");
                                                        break;
                                                    }
                                                }
                                            }
                                            // The monitoring span runs from the first PLA start to
                                            // the last PLA stop; a span under 60 is reported as
                                            // shorter than one minute. For example, 12.0 to 70.5
                                            // spans 58.5 and times out.
                                            if(msgPLAPackets.Count > 0)
                                            {
                                                if(Math.Abs(msgPLAPackets.Last().dStopTime -msgPLAPackets.First().dStartTime) < 60)
                                                {
                                                    verifynMinutesOfPLAPackets.UpdateTestResult(TestResult.TIME_OUT);
                                                    verifynMinutesOfPLAPackets.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute after stabilizing.", -1);
                                                    // Maps to the last examined response when there is
                                                    // one, otherwise to the last PLA packet.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifynMinutesOfPLAPackets, expectedPktD4 != null ? expectedPktD4.GlobalPktIndex : msgPLAPackets.Last().GlobalPktIndex, msgPLAPackets.First().dStartTime, msgPLAPackets.Last().dStopTime, "");
                                                }
                                                else
                                                {
                                                    verifynMinutesOfPLAPackets.UpdateTestResult(TestResult.PASS);
                                                    ModuleHelperTPR.Map_TestResult_Timing(verifynMinutesOfPLAPackets, msgPLAPackets.First().dStartTime, msgPLAPackets.Last().dStopTime);
                                                    verifynMinutesOfPLAPackets.UpdateTestDesc("TPR monitored PLA packets for at least 1 minute after stabilizing.", -1);
                                                }
                                            }
                                            else
                                            {
                                                verifynMinutesOfPLAPackets.UpdateTestResult(TestResult.TIME_OUT);
                                                verifynMinutesOfPLAPackets.UpdateTestDesc("TPR unable to monitor PLA packets for at least 1 minute.", -1);
                                            }
                                           
                                             // PASS is set only if no packet failed; with no PLA
                                             // packets the check times out instead.
                                             if(verifyPLAResponse.TestResult != TestResult.TIME_OUT && verifyPLAResponse.TestResult != TestResult.FAIL)
                                            {
                                                if(msgPLAPackets.Count > 0)
                                                {
                                                    verifyPLAResponse.UpdateTestResult(TestResult.PASS);
                                                    verifyPLAResponse.UpdateTestDesc("PTx responded with ACK for PLA packets without Throtteling", -1);
                                                }
                                                else
                                                {
                                                    verifyPLAResponse.UpdateTestResult(TestResult.TIME_OUT);
                                                    verifyPLAResponse.UpdateTestDesc("PLA packet not found after applying offset", -1);
                                                }
                                            }
                                            
                                            // Expected offset, compared by exact equality with the
                                            // offset reported in the last assertion gathered in
                                            // MppFod.
                                            double pOffset = -101;

                                            // With an empty MppFod, the check keeps its earlier
                                            // state.
                                            if (verifyPCHECEIVEDAftrCSAPP.TestResult != TestResult.TIME_OUT)
                                            {
                                                if(MppFod.Count > 0)
                                                {
                                                    verifyPCHECEIVEDAftrCSAPP.UpdateTestResult(MppFod.Last().offsetApplied == pOffset ? TestResult.PASS : TestResult.FAIL);
                                                    // Maps the result to the first PLA packet whose
                                                    // message index follows the last offset assertion,
                                                    // if there is one.
                                                    QIMsg lastPLA = QIPktData.qIMsgs.Find(x => x.iMsgInd > MppFod.Last().iMsgInd && x.msgType == MsgType.Power_Loss_Accounting);
                                                    if(lastPLA != null)
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyPCHECEIVEDAftrCSAPP, lastPLA, "");
                                                    verifyPCHECEIVEDAftrCSAPP.UpdateTestDesc($"TPR sent PLA Received power {MppFod[0].offsetApplied}mw offset, Expected offset {pOffset}mw", -1);
                                                    
                                                }
                                            }
                                            // Results are added in a fixed order: offset, then the
                                            // monitoring span when it was set, then the PLA
                                            // response.
                                            testobj.AddTest(verifyPCHECEIVEDAftrCSAPP, true);
                                            if (verifynMinutesOfPLAPackets.TestResult != TestResult.NotTested)
                                                testobj.AddTest(verifynMinutesOfPLAPackets, true);
                                            testobj.AddTest(verifyPLAResponse, true);
                                            
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached when the load-init assertion is missing; the chain
                                    // ends with a time-out.
                                    verifyControlStabilized.UpdateTestResult(TestResult.TIME_OUT);
                                    verifyControlStabilized.UpdateTestDesc("Load ramp was not complete, verify setup and rerun", -1);
                                    testobj.AddTest(verifyControlStabilized, true);
                                }
                            }
                            else
                            {
                                // Power removed: the result is mapped to the first message of the
                                // ping phase.
                                verifyPowerSignalMaintained.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifyPowerSignalMaintained, ECapReceievdPhase.qIMsgs.First(), "DUT removed the power signal at " + StaticHelpers.FormatTime(ECapReceievdPhase.qIMsgs.First().dStartTime));
                                testobj.AddTest(verifyPowerSignalMaintained, true);
                            }

                        }
                        else
                        {
                            // No RRP was found in the negotiation phase, so no proposed power is
                            // available for the Prect check.
                            verifyPRECT.UpdateTestResult(TestResult.TIME_OUT);
                            verifyPRECT.UpdateTestDesc("BSUT failed to send ECAP packet", -1);
                            testobj.AddTest(verifyPRECT, true);
                        }
                    }
                    else
                    {
                        // No negotiation phase was found before the power-transfer phase.
                        verifyPRECT.UpdateTestResult(TestResult.TIME_OUT);
                        verifyPRECT.UpdateTestDesc("BSUT failed to enter 360KHz Negotiation phase", -1);
                        testobj.AddTest(verifyPRECT, true);
                    }
                }
                else
                {
                    // No power-transfer phase with an XPP message was found, so no other check
                    // runs.
                    Check360kHzTPhaseInit.UpdateTestResult(TestResult.TIME_OUT);
                    Check360kHzTPhaseInit.UpdateTestDesc("BSUT failed to enter 360KHz Power transfer phase", -1);
                    testobj.AddTest(Check360kHzTPhaseInit, true);
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions end validation; results already added stay in testobj, and the error
                // is logged with the test ID.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informational, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            return status;
        }


    }
}
