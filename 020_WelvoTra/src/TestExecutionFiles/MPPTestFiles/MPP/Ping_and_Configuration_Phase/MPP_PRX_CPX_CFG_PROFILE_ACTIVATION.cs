/*
 * Runs and judges a test of MPP profile activation, in which a tester-side device is driven
 * through ping and configuration at 128 kHz and then, if it continues, at 360 kHz. ExecuteTestcase
 * captures the message stream into one validation helper. ValidateTest then hands that helper to
 * ValidateSubTest. ValidateSubTest finds the 128 kHz and 360 kHz assertions and reads bit 7 of
 * byte 1 of the XID packet. It then checks either the full-mode flow (CFG, pattern, SRQ/freqsel,
 * SRQ/en, EPT/rep, then negotiation at 360 kHz) or the restricted-mode flow (power removal,
 * reping, then CE and RP8 packets). The two assertion fields are set in ValidateSubTest and read
 * later by the mode checks, so those checks only work after it has run.
 */
using AppFrameWork;
using CalibLibrary;
using TelroTra;
using JSONMapperEngine;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
{
    class MPP_PRX_CPX_CFG_PROFILE_ACTIVATION : TCExecutionAbstract
    {
        /// <summary>
        /// Assertion for the 128 kHz phase, copied from the helper's test parameters in
        /// ValidateSubTest. It stays null until ValidateSubTest runs.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        /// <summary>
        /// Assertion for the 360 kHz reping. Both mode checks treat null as "TPT did not reping at
        /// 360kHz".
        /// </summary>
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Packet label placed in the summary text of both mode verdicts.
        /// </summary>
        public string XidPktDescrption = "MPP-XID";
        /// <summary>
        /// Sets up the tester for this case. It registers the ID packet as the expected packet of
        /// the ID/configuration phase, and it starts the phase sequence at 128 kHz in the detection
        /// phase.
        /// </summary>
        public MPP_PRX_CPX_CFG_PROFILE_ACTIVATION()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            qIvalidationhelpers = new List<QIvalidationhelper>();
            List<PacketDataModel> expPktList = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.F357_ID);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.f128kHz, Phase_Type.F357_DETECTION, expPktList);
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId);
            // The capture timeout grows with the number of selected test cases. For example, three
            // selected cases wait three times the per-case constant.
            int maxTimeInSecondsForSubtest = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // Capture runs only for a selected case. Otherwise qIvalidationhelpers stays empty,
            // and ValidateTest reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {

                ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_PROFILE_ACTIVATION);
                ObjComm.waitforvalidMsgs(10, maxTimeInSecondsForSubtest, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // This is the only helper added here, and ValidateTest reads just index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }

            // The service is stopped whether or not the case was selected, which matches the
            // unconditional Start_Service above.
            ObjComm.Stop_Service(testCase.TestId);

            // Always returns false. The outcome is carried in testCase.TestResultObject and not in
            // the return value.
            return result;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Validates only the first captured helper and re-applies the result that ValidateSubTest
        /// left on the test object. The return value is always false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {

                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }
            return result;
        }

        /// <summary>
        /// Builds two report entries: itest1_1 for the ID packet check and itest2 for the mode
        /// check. Because they are attached in the finally block, both reach the main result even
        /// on an early return or an exception. The return value is always false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {


            bool result = false;
            QITestResult itest1_1 = new QITestResult("Verify ID packet at 128kHz",1);
            QITestResult itest2 = new QITestResult("", 2);

            try
            {
                // Message indices define the search windows. The 128 kHz window runs from StInd to
                // _360StInd, and the 360 kHz window runs from _360StInd to SpInd. Both upper
                // bounds start at the capture's stop index.
                int StInd = 0;
                int _360StInd = QiPktData.tcParams.TestStopInd;
                int SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool expAssertion = false;
                // StInd is passed by ref, so the 128 kHz assertion check can move the start of the
                // 128 kHz window before the XID search.
                expAssertion = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1_1, _128kHzAssertion, ref StInd, "128kHz");

                // Without a 128 kHz assertion nothing else is checked. itest2 is still reported,
                // with an empty name.
                if (!expAssertion)
                {
                    return result;
                }
                // The result of this check is not used to branch. Its effect here is the ref
                // update of _360StInd, which can narrow the 128 kHz window and set the start of
                // the 360 kHz window.
                expAssertion = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1_1, _360kHzAssertion, ref _360StInd, "360kHz", false);
                bool XIDPktFound = false;
                // The return value is the restricted-mode flag, meaning B1/b7 == 1. XIDPktFound
                // separately says whether an XID was seen at all. With no XID, neither mode check
                // runs.
                bool bRestrcitedMode = VerifyXIDPkt(QiPktData.allmgs, itest1_1, StInd, _360StInd, out XIDPktFound);
             
                if (XIDPktFound)
                {
                    if (bRestrcitedMode)
                    {
                        VerifyRestrictedMode(QiPktData, itest2, StInd, _360StInd, SpInd);
                    }
                    else
                    {
                        VerifyFullMode(QiPktData, itest2, StInd, _360StInd, SpInd);
                    }
                }


            }
            catch (Exception ex)
            {
                // Errors are only logged. The finally block still attaches whatever the
                // sub-results hold at that point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1_1,itest2});
            }

            return result;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// Full-mode check. The 128 kHz sequence must pass first, and only then is the 360 kHz
        /// reping and negotiation examined. The verdict on itest2 is PASS only when both the 128
        /// kHz packets and the negotiation check succeed.
        /// </summary>
        private void VerifyFullMode(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, int _360StInd, int SpInd)
        {
            bool result = false;

            itest2.TestName = "Verify MPP full mode";

            bool bIs128KHzexpectedPktsrec = Verify128FreqModeExpPkts(QiPktData.allmgs, itest2, StInd, _360StInd);

            QITestResult itest2_1 = new QITestResult("Verify TPT repings at 360kHz", 2);
            // The reping counts as passed only if a 360 kHz assertion exists and the 128 kHz
            // sequence was complete. Otherwise the negotiation step is skipped and result stays
            // false.
            if ((_360kHzAssertion != null)  && bIs128KHzexpectedPktsrec)
            {
                itest2_1.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2_1, _360kHzAssertion, "TPT repings at 360kHz at " + StaticHelpers.FormatTime(_360kHzAssertion.dStartTime, Units.MilliSec));
                itest2.AddTest(itest2_1, true);
               
                QITestResult itest2_2 = new QITestResult("Verify MPP negotiation packets", 2);

                result = Verify360kHzPktForFullMode(QiPktData, itest2_2, _360StInd, SpInd);
                itest2.AddTest(itest2_2, true);
            }
            else
            {
                itest2_1.UpdateTestResult(TestResult.Error);
                itest2_1.UpdateTestDesc("TPT failed to reping at 360kHz");
                itest2.AddTest(itest2_1, true);
            }

            if (bIs128KHzexpectedPktsrec & result)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                itest2.UpdateTestDesc("MPP proceeds full mode as advertised by "+XidPktDescrption);
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("MPP failed to proceed full mode as advertised by " + XidPktDescrption);
            }
        }

        /// <summary>
        /// Looks for a CFG packet in the 360 kHz window and then examines only the packets strictly
        /// after it, up to spInd. The check passes when three conditions hold: the negotiation flow
        /// check accepts those packets, a negotiation-phase assertion starts after the first of
        /// them, and an SRQ with decoded value 0 follows that assertion.
        /// </summary>
        private bool Verify360kHzPktForFullMode(QIvalidationhelper QiPktData, QITestResult itest2_2,int _360StInd, int spInd)
        {
            bool result = false;
            QIMsg CFgPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.F357_CONFIGURATION, _360StInd, spInd);
            if (CFgPkt != null)
            {
                // Moving the start to the CFG index keeps packets from before CFG out of the
                // negotiation checks.
                _360StInd = CFgPkt.iMsgInd;
                QITestResult qITestResult = new QITestResult();
                var _360PktLst = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > _360StInd) && (x.iMsgInd < spInd));
                // If _360PktLst is empty, FirstOrDefault()?.dStartTime is null and every
                // comparison with it is false. In that case no assertion matches, and the check
                // fails.
                var NegPhaseAsser = QiPktData.FWassersionMsgs.Find(x => x.msgType == AppFrameWork.MsgType.F357_NEGOTIATION && x.phaseType == Phase_Type.F357_NEGOTIATION && x.dStartTime > _360PktLst.FirstOrDefault()?.dStartTime);
                var NegRspPkt = _360PktLst.Find(x => NegPhaseAsser != null && x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST).DecodedVal==0 && x.dStartTime>NegPhaseAsser.dStartTime);
               
                // The negotiation flow check on the 360 kHz packets, the presence of the
                // negotiation assertion and the SRQ/en packet after it are required to pass. The throwaway result object keeps
                // the flow check's own sub-results out of the report.
                if ((ObjComm.obj_MPPhelper.ValidateNegotiationflowCheck(qITestResult, _360PktLst,false)) && (NegPhaseAsser!=null) && (NegRspPkt!=null))
                {
                    result=true;
                    itest2_2.UpdateTestResult(TestResult.PASS);
                    itest2_2.UpdateTestDesc("Verified negotiation phase packets at 360kHz");
                    // The report maps the span from the start of the negotiation assertion to the
                    // end of the SRQ/en packet.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2_2, NegPhaseAsser.GlobalPktIndex,NegPhaseAsser.dStartTime,NegRspPkt.dStopTime);

                }
                else
                {
                    itest2_2.UpdateTestResult(TestResult.FAIL);
                    itest2_2.UpdateTestDesc("Couldn't capture the negotiation phase packets at 360kHz");
                }
            }
            else
            {
                itest2_2.UpdateTestResult(TestResult.FAIL);
                itest2_2.UpdateTestDesc("Couldn't capture CFG packet at 360kHz");
            }

            return result;

        }

        /// <summary>
        /// Checks the 128 kHz sequence in order. stInd is threaded by ref through each step, so
        /// each packet must appear after the previous one and before _360StInd. Each step runs only
        /// if the one before it passed, so the first missing packet decides the FAIL text on
        /// itest2_2. The caller's start index is not changed, because stInd is a copy here.
        /// </summary>
        private bool Verify128FreqModeExpPkts(List<iMsg> allmgs, QITestResult itest2, int stInd, int _360StInd)
        {
            bool result = false;
            QITestResult itest2_1 = new QITestResult("Verify MPP pattern is sent after CFG packet", 1);
           // After this call stInd points at the CFG packet, not the pattern. The SRQ search
           // therefore starts from CFG.
           bool bMpPpatternFound = VerifyMPPPattern(allmgs, itest2_1, ref stInd, _360StInd);

            if (bMpPpatternFound)
            {
                itest2.AddTest(itest2_1, true);
                QITestResult itest2_2 = new QITestResult("Verify SRQ/freqsel, SRQ/en and EPT/rep packets", 1);
                // SRQ/freqsel is matched by a SPECIFIC_REQUEST decoded value of 240.
                result = VerifyExpectedPktsWithRes(allmgs, itest2_2, ref stInd, _360StInd, MsgType.Specific_Request, MsgDecodedEnum.SPECIFIC_REQUEST, 240, "SRQ/freqsel");

                if(result)
                    result = VerifyExpectedPktsWithRes(allmgs, itest2_2, ref stInd, _360StInd, MsgType.Specific_Request, MsgDecodedEnum.SPECIFIC_REQUEST, 0, "SRQ/en");
                if (result)
                    result = VerifyEptPkt(allmgs, itest2_2, ref stInd, _360StInd, MsgType.End_Power_Transfer, MsgDecodedEnum.END_POWER_TRANSFER, 12, "EPT/rep");
                itest2.AddTest(itest2_2,true);
            }
            else
            {
                itest2.AddTest(itest2_1, true);
            }
            return result;
        }

        /// <summary>
        /// Finds the first packet of msgType whose decoded field equals expVal in the window, and
        /// then requires an ACK after it. On success stInd advances to the ACK. For example,
        /// SRQ/freqsel at index 40 and its ACK at 41 leave stInd at 41 for the SRQ/en search. When
        /// the ACK is missing, stInd still sits on the request.
        /// </summary>
        private bool VerifyExpectedPktsWithRes(List<iMsg> allmgs, QITestResult itest2, ref int stInd, int _360StInd, MsgType msgType, MsgDecodedEnum decodeEnum, double expVal, string desc)
        {
            bool result = false;
          
            var res = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, msgType, decodeEnum, expVal, out var qiMsgElement, stInd, _360StInd, true);
            if (res != null)
            {
                stInd = res.iMsgInd;

                var nextMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.F357_ACK, stInd, _360StInd);
                if (nextMsg != null)
                {
                    result = true;
                    stInd = nextMsg.iMsgInd;
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, res, $"{desc} packet found at {StaticHelpers.FormatTime(res.dStartTime, Units.MilliSec)}");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc($"Couldn't capture ACK response for {desc} packet");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc($"Couldn't capture {desc} packet");
            }
            return result;
        }

        /// <summary>
        /// Works like VerifyExpectedPktsWithRes but does not wait for an ACK. On success stInd
        /// moves to the matched packet.
        /// </summary>
        private bool VerifyEptPkt(List<iMsg> allmgs, QITestResult itest2, ref int stInd, int _360StInd, MsgType msgType, MsgDecodedEnum decodeEnum, double expVal, string desc)
        {
            bool result = false;
            
            var res = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, msgType, decodeEnum, expVal, out var qiMsgElement, stInd, _360StInd, true);
            if (res != null)
            {
                stInd = res.iMsgInd;
                result = true;
                itest2.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, res, $"{desc} packet found at {StaticHelpers.FormatTime(res.dStartTime, Units.MilliSec)}");
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc($"Couldn't capture {desc} packet");
            }
            return result;
        }
        /// <summary>
        /// Requires a CFG packet in the window and then a pattern packet after it. stInd is left on
        /// the CFG index, not on the pattern, so callers continue searching from CFG.
        /// </summary>
        private bool VerifyMPPPattern(List<iMsg> allmgs, QITestResult itest2, ref int stInd, int _360StInd)
        {
            bool result = false;
            var res = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.F357_CONFIGURATION, stInd, _360StInd);
            if (res != null)
            {

                itest2.UpdateTestDesc("Received CFG packet");
                stInd = res.iMsgInd;
                var res2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.F357_PATTERN, stInd, _360StInd);
                if (res2 != null)
                {
                    result = true;
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, res2, $"MPP-pattern found at {StaticHelpers.FormatTime(res2.dStartTime, Units.MilliSec)}");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc($"Couldn't capture MPP-Pattern after CFG");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("Couldn't capture CFG packet");
            }
            return result;
        }

        /// <summary>
        /// Restricted-mode check. TPT must remove its 128 kHz power signal, reping at 360 kHz, and
        /// the CE and RP8 packets must then follow a 360 kHz CFG packet. The verdict is PASS only
        /// when power removal and the CE/RP8 check both succeed.
        /// </summary>
        private void VerifyRestrictedMode(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, int _360StInd, int SpInd)
        {

            itest2.TestName="Verify MPP restricted mode";

            QITestResult itest2_1 = new QITestResult("Verify TPT removes power signal", 1);

            var bTpt128kHzPwrSignalRemved = VerifyPowerSignalRemoved(QiPktData.allmgs, itest2_1, StInd, _360StInd);
            QITestResult itest2_2 = new QITestResult("Verify TPT repings at 360kHz", 2);
            // This stays false when the reping or the power removal is missing, which forces the
            // restricted-mode verdict to FAIL.
            bool bCEandRP8Pkts = false;
            if ((_360kHzAssertion != null) && bTpt128kHzPwrSignalRemved)
            {
                itest2_2.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2_2, _360kHzAssertion, "TPT repings at 360kHz at " + StaticHelpers.FormatTime(_360kHzAssertion.dStartTime, Units.MilliSec));
                itest2.AddTest(itest2_1, true);
                itest2.AddTest(itest2_2, true);
                QITestResult itest2_3 = new QITestResult("Verify CE and RP8 packets received", 3);

                bCEandRP8Pkts = VerifyCEAndRP8PktRec(QiPktData.allmgs, itest2_3, _360StInd, SpInd);

                itest2.AddTest(itest2_3, true);


            }
            else
            {
                // On this path only itest2_1 is attached. Its power-removal result is replaced by
                // Error with the reping text, and itest2_2 is not reported.
                itest2_1.UpdateTestResult(TestResult.Error);
                itest2_1.UpdateTestDesc("TPT failed to reping at 360kHz");
                itest2.AddTest(itest2_1, true);
            }

            if (bTpt128kHzPwrSignalRemved && bCEandRP8Pkts)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                itest2.UpdateTestDesc("MPP proceeds restricted mode as advertised by "+ XidPktDescrption);
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("MPP failed to proceed restricted mode as advertised by " + XidPktDescrption);
            }
        }
        /// <summary>
        /// Finds a CFG packet in the 360 kHz window. It then searches for CE and RP8 packets from
        /// that CFG index to spInd, and it needs both. The two searches record into the same itest2
        /// entry.
        /// </summary>
        private bool VerifyCEAndRP8PktRec(List<iMsg> allmgs, QITestResult itest2, int _360StInd, int spInd)
        {
            bool result = false;

            QIMsg CFgPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.F357_CONFIGURATION, _360StInd, spInd);

            if (CFgPkt != null)
            {
                _360StInd = CFgPkt.iMsgInd;

                bool bFoundCEpkt = VerifyPktsPresent(allmgs, itest2, _360StInd, spInd, MsgType.Control_Error, MsgDecodedEnum.CONTROL_ERROR);

                bool bFoundRP8pkt = VerifyPktsPresent(allmgs, itest2, _360StInd, spInd, MsgType.RECEIVED_POWER_8BIT, MsgDecodedEnum.RECEIVED_POWER_8BIT);

                if (bFoundCEpkt && bFoundRP8pkt)
                    result = true;
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("Couldn't capture CFG packet at 360kHz");
            }

            return result;
        }
        /// <summary>
        /// Passes if any packet of msgType that carries the given decoded field lies between stInd
        /// and spInd. No value is compared here.
        /// </summary>
        private bool VerifyPktsPresent(List<iMsg> allmgs, QITestResult itest2, int stInd, int spInd, MsgType msgType, MsgDecodedEnum decodeEnum)
        {
            bool result = false;
            var res = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, msgType, decodeEnum, out var msgElement, stInd, spInd);
            if (res != null)
            {
                result = true;
                itest2.UpdateTestResult(TestResult.PASS);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, res, $"CE packet found at {StaticHelpers.FormatTime(res.dStartTime, Units.MilliSec)}");
            }
            else
            {
                result = false;
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc($"Couldn't capture {msgType} packet");
            }
            return result;
        }

        /// <summary>
        /// Looks for a STOP_TRANSFER_FSK assertion in the 128 kHz window. Finding none is reported
        /// as Error rather than FAIL.
        /// </summary>
        private bool VerifyPowerSignalRemoved(List<iMsg> allmgs, QITestResult itest2_1, int stInd, int _360StInd)
        {
            bool result = false;
        
            var res = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(allmgs, MsgType.STOP_TRANSFER_FSK, stInd, _360StInd, true);
            if (res != null)
            {
                result = true;
                itest2_1.UpdateTestResult(TestResult.PASS);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2_1, res, $"TPT removes power signal at 128kHz at {StaticHelpers.FormatTime(res.dStartTime, Units.MilliSec)}");
            }
            else
            {
                itest2_1.UpdateTestResult(TestResult.Error);
                itest2_1.UpdateTestDesc($"TPT failed to remove power signal at 128kHz");
            }
            return result;
        }
        /// <summary>
        /// The ID check passes whenever an XID packet with the B1/b7 field lies in the 128 kHz
        /// window, whatever the field's value. The return value selects the mode: B1/b7 == 1
        /// returns true and leads to the restricted-mode check, and any other value returns false
        /// and leads to the full-mode check.
        /// </summary>
        private bool VerifyXIDPkt(List<iMsg> pktList, QITestResult itest1, int StInd, int SpInd, out bool PktFnd)
        {

            PktFnd = false;
            bool retVal = false;
            var xidPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(pktList, MsgType.F357_ID, MsgDecodedEnum.F357_XID_B1_b7, out var msgElement, StInd, SpInd);
            if (xidPkt != null)
            {
                PktFnd = true;
                itest1.UpdateTestResult(TestResult.PASS);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, xidPkt, "XID Packet found at " + StaticHelpers.FormatTime(xidPkt.dStartTime, Units.MilliSec) + $" with B1/b7 = {msgElement.ParamValue}");
                

                if (msgElement.ParamValue == 1)
                {
                    retVal= true;
                }
                // The B1/b7 value is recorded as a unitless measurement at the XID start time,
                // whichever mode it selects.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ExtendedID_B1_b7, xidPkt.dStartTime, msgElement.ParamValue, Measurement_Unit.Nounits, Measurement_Unit_Prefix.None));
            }
            else
            {
                // With no XID, PktFnd stays false, so ValidateSubTest skips both mode checks and
                // itest2 is reported without a name.
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("Extended identification packet is not found, verify setup and rerun");
            }

            return retVal;
        }
    }
}
