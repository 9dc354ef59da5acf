/*
 * Runs one configuration-phase compliance case and grades the captured messages in up to three
 * subtests. ExecuteTestcase starts the tester service, runs the case when it is selected, waits
 * for messages and stores the capture in qIvalidationhelpers. ValidateTest has to run after it and
 * grades only the first stored capture. ValidateSubtest picks the expected response from the case
 * enum. Validate_8_2_10 then takes the communications phase the helper returns for RP8 and
 * requires two RP8 packets in it; it looks back to the rendezvous phase for CFG and checks its EZP
 * field, the response to it and the packets logged up to the second RP8.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    internal class TD_8_2_10_PRX_CPX_CFG_S06_BPX:iTestCase
    {


        /// <summary>
        /// Shared tester object from the static factory; it drives service start and stop, message
        /// capture and the result-mapping helper objhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest reads only index 0, so a second run on the same
        /// instance appends a capture that is never graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region "Properties"        
        //Common properties
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }


        #endregion

        #region "Constructor and destructor"

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_10_PRX_CPX_CFG_S06_BPX()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Both flags are set through the helper type names, so they stay set beyond this
            // instance for any later code that reads them.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            MPP_Helper.isMultipleCondition = true;
        }


        #endregion

        #region "Methods"

        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            // Start_Service and Stop_Service bracket the run whether or not the case is selected;
            // an unselected case leaves qIvalidationhelpers empty, which ValidateTest reports as
            // FAIL.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {                                                          
                ObjComm.startTestCase_V201(SectionID_V201.COMM_TESTS, 10, MPP_Helper.subTestId,
                    CoilType.TPT_2);
                // The timeout is _2_MinutesDelay multiplied by MPP_Helper.noOfTestCaseSel, so with
                // three selected cases the wait is three times that parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Getupdatedmsgs is read only after the wait returns; the capture is tagged with
                // subtest NONE and the coil type of the result object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }

        /// <summary>
        /// An empty capture list gives FAIL with a setup hint; otherwise subtests are added through
        /// ValidateSubtest and the object's current TestResult is passed back into
        /// UpdateTestResult. Exceptions go to the debug log and are not rethrown.
        /// </summary>
        public bool ValidateTest()
        {
            bool bStatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return bStatus;
        }

        /// <summary>
        /// When the case enum has no entry the pair stays (0, "") and no subtests are added, so the
        /// result object keeps whatever state it already had.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bStatus = false;
            (MsgType responsePattern, string ResponseString) j = GetRespectiveResponsePattern();
            MsgType responsePattern = j.responsePattern;
            string ResponseString = j.ResponseString;
            if (responsePattern != 0 && ResponseString != "")
            {
                Validate_8_2_10(testobj, QiPktData, responsePattern, ResponseString);
            }
            return bStatus;
        }


        /// <summary>
        /// Maps each TD_8_2_10 variant to the response expected for CFG. ACK, NAK_1 and ND use the
        /// enum name as display text, the two EndPower variants use fixed bit strings, and any
        /// other enum value returns the defaults.
        /// </summary>
        private (MsgType responsePattern, string ResponseString) GetRespectiveResponsePattern()
        {
            MsgType responsePattern = 0;
            string ResponseString = "";
            switch (this.testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.TD_8_2_10_PRx_CPx_CFG_S06_BPx:
                    responsePattern = MsgType.ACK;
                    ResponseString = $"{responsePattern}";
                    break;
                case ComplianceTestEnum.TD_8_2_10_PRx_CPx_CFG_S06_BPx_NAK1:
                    responsePattern = MsgType.NAK_1;
                    ResponseString = $"{responsePattern}";
                    break;
                case ComplianceTestEnum.TD_8_2_10_PRx_CPx_CFG_S06_BPx_ND:
                    responsePattern = MsgType.ND;
                    ResponseString = $"{responsePattern}";
                    break;
                case ComplianceTestEnum.TD_8_2_10_PRx_CPx_CFG_S06_BPx_EPT10:
                    responsePattern = MsgType.EndPower_Extra4;
                    ResponseString = "11110000";
                    break;
                case ComplianceTestEnum.TD_8_2_10_PRx_CPx_CFG_S06_BPx_EPT01:
                    responsePattern = MsgType.EndPower_Extra2;
                    ResponseString = "00001111";
                    break;
            }
            return (responsePattern, ResponseString);
        }

        /// <summary>
        /// tObj1 grades the CFG EZP field, tObj2 the response to CFG and tObj3 the packets between
        /// CFG and the second RP8. Each later subtest runs only when the earlier packets were
        /// found; missing RP8 data is written to testobj itself instead.
        /// </summary>
        private bool Validate_8_2_10(QITestResult testobj, QIvalidationhelper QiPktData, MsgType responsePattern, string ResponseString)
        {
            bool bStatus = false;
            // Accepted packet types inside the window; the proprietary types in
            // CommonHelper.allPropMsgTypes are accepted too.
            List<MsgType> supportedPackets = new List<MsgType> { MsgType._8_bit_Received_Power, MsgType.Charge_Status, MsgType.Control_Error };
            QITestResult tObj1 = new QITestResult("TD_8_2_10 : Verify CFG/ep data packet", 1);
            QITestResult tObj2 = new QITestResult("TD_8_2_10 : Verify the " + ResponseString + " response for the CFG/ep data packet ", 2);
            QITestResult tObj3 = new QITestResult("TD_8_2_10 : Log data packets upto second RP8 data packet", 3);
            try
            {
                // The returned phase is the anchor: its RP8 packets bound the window and its index
                // is the starting point for looking back to the rendezvous phase.
                QIPhaseControl rp8 = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.QI_COMMUNICATIONS, MsgType._8_bit_Received_Power, false);
                if (rp8 != null)
                {
                    List<QIMsg> rp8Lists = rp8.qIMsgs.FindAll(x => x.msgType == MsgType._8_bit_Received_Power);
                    // Two RP8 packets are required because the second one closes the tObj3 window;
                    // with only one the whole case is failed on testobj.
                    if (rp8Lists?.Count > 1)
                    {
                        QIMsg secondRP8 = rp8Lists[1];
                        // Only the first Configuration packet of the earlier rendezvous phase is
                        // used; a missing phase and a missing CFG produce the same FAIL text.
                        QIPhaseControl neg = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.QI_RENDEZVOUS, rp8.index);
                        if (neg != null)
                        {
                            QIMsg cfg = neg.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                            if (cfg != null)
                            {
                                QIMsgElement ezp = cfg.iMsgElements.GetMsgElement(MsgDecodedEnum.EZP);
                                // An EZP of 0 is logged as CFG/bp, records tObj1 as FAIL and
                                // returns before tObj2 and tObj3 are added; any non-zero EZP is
                                // treated as CFG/ep.
                                if (ezp.DecodedVal == 0)
                                {
                                    tObj1.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(tObj1, cfg.GlobalPktIndex, cfg.dStartTime, cfg.dStopTime, "TPT logged CFG/bp packet");
                                    testobj.AddTest(tObj1);
                                    return false;
                                }
                                else
                                {
                                    tObj1.UpdateTestResult(TestResult.PASS);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(tObj1, cfg.GlobalPktIndex, cfg.dStartTime, cfg.dStopTime, "TPT logged CFG/ep packet");
                                    testobj.AddTest(tObj1);
                                    // Validate the 2nd subtest vaidation
                                    //TD_8_2_10(a): Verify PRx responds with <D_EPT10> timing to a CFG/ep data packet
                                    //TD_8_2_10(b): Verify PRx responds with<D_EPT01> timing to a CFG/ep data packet
                                    //TD_8_2_10(c): Verify PRx responds with ACK to a CFG/bp data packet
                                    //TD_8_2_10(d): Verify PRx responds with NAK_1 to a CFG/ep data packet
                                    //TD_8_2_10(e): Verify PRx responds with No response to a CFG/ep data packet
                                    QIMsg sr = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, cfg, MsgDecodedEnum.SRP);
                                    // With no response found, tObj2 is added as NA and tObj3 is
                                    // never added.
                                    if (sr != null)
                                    {
                                        // Both branches pass only when the response type equals
                                        // responsePattern; they differ only in the logged text,
                                        // which is the received type here and the expected display
                                        // string below.
                                        if (responsePattern == MsgType.ACK || responsePattern == MsgType.NAK_1 ||
                                            responsePattern == MsgType.ND)
                                        {
                                            tObj2.UpdateTestResult(sr.msgType == responsePattern ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(tObj2, sr, $"TPT transmitted {sr.msgType} as response for CFG/ep data packet");
                                        }
                                        else
                                        {
                                            if (sr.msgType == responsePattern)
                                            {
                                                tObj2.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                tObj2.UpdateTestResult(TestResult.FAIL);
                                            }
                                            ObjComm.objhelper.UpdateTestResultswithMapping(tObj2, sr, "TPT transmitted " + ResponseString + " as response for CFG/ep data packet");
                                        }
                                        testobj.AddTest(tObj2);

                                        //TD_8_2_10 (f) Verify second RP8 sent by the TPx after CFG/ep.
                                        //Send <CFG/ep> data packet.
                                        //Upon receiving the packet, PRx send the responses <SRQ>, <RP8>..
                                        //Verify the second RP8 data packet received after CFG/ep is one of <RP8>, <CHS.> and <CE>
                                        //If an end power transfer response is sent by the PRx, repeat the subtest twice..
                                        //In the second iteration verify that PRx will receive an END POWER TRANSFER response from TPx.
                                        List<QIMsg> powertransfer = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.PacketForComm &&
                                        x.dStartTime > cfg.dStartTime && x.dStartTime < secondRP8.dStopTime);
                                        // The window holds communication packets starting strictly
                                        // after CFG starts and before the second RP8 stops, e.g.
                                        // with CFG at 1.000 and that RP8 stopping at 1.200, a
                                        // packet at 1.150 is in and one at 1.200 is out; an empty
                                        // window fails tObj3.
                                        if (powertransfer.Count > 0)
                                        {   
                                            int rp8Counter = 0;
                                            foreach (QIMsg dp in powertransfer)
                                            {
                                                // The counter is tested before it is incremented, so
                                                // for RP8, CE, RP8, X the loop checks the first
                                                // three packets and stops at X without checking it.
                                                if (rp8Counter > 1)
                                                    break;
                                                else
                                                {
                                                    if (dp.msgType == MsgType._8_bit_Received_Power)
                                                        rp8Counter++;
                                                }
                                                // The first packet outside both accepted sets sets
                                                // tObj3 to NA, adds it with that packet's position
                                                // and ends the loop; accepted packets only set PASS.
                                                if (supportedPackets.Contains(dp.msgType) == false && CommonHelper.allPropMsgTypes.Contains(dp.msgType) == false)
                                                {       
                                                    tObj3.UpdateTestResult(TestResult.NA);
                                                    ObjComm.objhelper.UpdateTestResultswithMapping(tObj3, dp.GlobalPktIndex, dp.dStartTime, dp.dStopTime, $"TPT logged {dp.msgType} at {StaticHelpers.FormatTime(dp.dStartTime)}");
                                                    testobj.AddTest(tObj3);
                                                    break;
                                                }
                                                else
                                                    tObj3.UpdateTestResult(TestResult.PASS);
                                            }
                                            // Only PASS is added here because the NA case was
                                            // already added inside the loop; the mapping spans
                                            // from CFG stop to the second RP8 start.
                                            if (tObj3.TestResult == TestResult.PASS)
                                            {
                                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(tObj3, cfg.dStopTime, secondRP8.dStartTime, "TPT logged data packets in power transfer phase are in set of {CE, RP8, CHS, PROP}");
                                                testobj.AddTest(tObj3);
                                            }
                                        }
                                        else
                                        {
                                            tObj3.UpdateTestResult(TestResult.FAIL);
                                            tObj3.UpdateTestDesc("TPT didn't logged packets after CFG/ep data packet", -1);
                                            testobj.AddTest(tObj3);
                                        }
                                    }
                                    else
                                    {
                                        tObj2.UpdateTestResult(TestResult.NA);
                                        tObj2.UpdateTestDesc("TPT unable to send " + ResponseString + " response for CFG/ep data packet", -1);
                                        testobj.AddTest(tObj2);
                                    }
                                }
                            }
                            else
                            {
                                tObj1.UpdateTestDesc("TPT didn't logged CFG packet", -1);
                                tObj1.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(tObj1);
                            }
                        }
                        else
                        {
                            tObj1.UpdateTestDesc("TPT didn't logged CFG packet", -1);
                            tObj1.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(tObj1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT didn't logged 2nd RP packet", -1);
                        testobj.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("TPT didn't logged RP8 packet", -1);
                    testobj.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                // Subtests added before an exception stay in testobj; the error is only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return bStatus;
        }
        #endregion
    }
}
