/*
 * Drives a tester through an in-power-transfer load-ramp run with operator prompts, stores what it
 * captured, and then grades that capture as a chain of numbered sub-results. ExecuteTestcase
 * appends one QIvalidationhelper built from the tester's updated messages, and ValidateTest hands
 * the first entry of that list to NewValidateSubtest, so execution has to run before validation.
 * Both validation methods walk the capture in a fixed order: entry into the power transfer phase,
 * a 450 mA load with a rectified-voltage check, stabilization, a 550 mA ramp and a second
 * stabilization, a Prect comparison, a 50 mA ramp, NAK responses to Power_Loss_Accounting packets,
 * a monitoring span and a Fod phase check. Up to the 50 mA ramp each stage needs the one before
 * it, so a missing phase, load, ramp-end or stabilization result adds an INCOMPLETE entry and
 * skips the rest. The tester object from the constructor is shared by execution and by every
 * lookup made through its obj_MPPhelper.
 */
namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using static QiDataModelTPR.ModuleHelperTPR;

    /// <summary>
    /// Instances keep per-run state: the validation list grows with each selected ExecuteTestcase
    /// call and is never cleared in this class, while ValidateTest always reads its index 0.
    /// </summary>
    public class TD_1_12_2_4_MPP_PTX_FOD_RESPONSE_LOAD_RAMP : iTestCase
    {
        /// <summary>
        /// Tester communication object from the constructor; ExecuteTestcase sends commands through
        /// it, and both validation methods use its obj_MPPhelper for every phase, message and
        /// measurement lookup.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Supplies TestId for service start, stop and logging, TestCaseEnum for the coil position
        /// text and TestResultObject, which receives the sub-results; it has to be set before
        /// ExecuteTestcase or ValidateTest, since both dereference it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase, one entry per selected run; only index 0 is ever read, by
        /// ValidateTest.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #region public variables
        /// <summary>
        /// Property name: testcase
        /// Property description: Getset property for the test case details.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Property name: qIvalidationhelpers
        /// Property description: Getset property for the validation helper list.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        #endregion
        /// <summary>
        /// Constructor name: TD_1_12_2_4_MPP_PTX_FOD_RESPONSE_LOAD_RAMP
        /// Constructor description: constructor used to initilize the variables in the class
        /// </summary>
        public TD_1_12_2_4_MPP_PTX_FOD_RESPONSE_LOAD_RAMP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty, so calling ValidateTest before a selected ExecuteTestcase run
            // finds no element at index 0, and List indexing throws ArgumentOutOfRangeException.
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Method name: ValidateTest()
        /// Method description: calls the NewValidateSubtest() to validate the captured data
        /// </summary>
        public bool ValidateTest()
        {
            bool blnResult = false;
            // NewValidateSubtest does the grading; ValidateSubtest in this class is not called
            // from here. With a second run appended to the list, this still validates the first
            // capture.
            NewValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // blnResult is never changed, so the return is false whatever the sub-results say; the
            // verdicts are carried by the QITestResult entries added to TestResultObject.
            return blnResult;
        }
        /// <summary>
        /// Method name: ExecuteTestcase()
        /// Method description: Following the sequence execute the test procedere
        /// </summary>
        public bool ExecuteTestcase()

        {
            bool blnResult = false;
            // Start_Service and Stop_Service bracket the run with the same TestId, and
            // Stop_Service runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);
            // When m_IsSelected is false nothing is captured and no helper is appended, which
            // leaves the list empty for ValidateTest on a first run.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The coil type is fixed; the same value is passed to startTestCase_MPP, to both
                // Pol_UserInteractions calls and to the stored QIvalidationhelper.
                CoilType coil = CoilType.COIL_WPC;
                // This flag lives on the shared RTDataManager and is set here without being reset
                // later in this method.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                // The position text comes from TestCaseEnum and is used only in the second
                // operator prompt.
                string position = AppFrameWork.EnumHelper.GetCoilPositionFromEnum(testCase.TestCaseEnum);
                // The two prompts split the run: this one comes before the tester is started, the
                // second after the ping and Exit_MPP commands, just before messages are awaited.
                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", (FWAppObj.FWHost.AppDisplayName));
                // Starts the tester with phase InPowerTransfer for the fixed coil; the numeric and
                // boolean arguments are passed as they stand.
                ObjComm.startTestCase_MPP(4, coil, MPP_TestCase_Phase.InPowerTransfer, true, true);
                // Enable_Popup is a static flag: its current value is saved, cleared for the two
                // commands below and restored afterwards, so the setting seen by other code is
                // unchanged once this block ends.
                var temp_chKpopup7 = CommonHelper.Enable_Popup; CommonHelper.Enable_Popup = false; //send ping 
                // SendPing is issued before Exit_MPP; both use the same coil and flag arguments.
                ObjComm.Pol_UserInteractions(TestAction.SendPing, coil, false, true);
                ObjComm.Pol_UserInteractions(TestAction.Exit_MPP, coil, false, true);
                CommonHelper.Enable_Popup = temp_chKpopup7;
                FWAppObj.FWHost.ShowMessage("Place the PTx on the TPR at position " + position + " and click OK", (FWAppObj.FWHost.AppDisplayName));
                // Getupdatedmsgs on the next line runs only after this call returns, and
                // iFWmsupdateCount is read at the moment of the call and passed in together with a
                // StatusMessage holding no elements.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Appends rather than replaces, so repeated runs accumulate entries; the QA
                // subtest value and the coil travel with the captured messages into validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QA, coil));

            }
            ObjComm.Stop_Service(testCase.TestId);
            // Returns false on every path; the capture itself is handed on through
            // qIvalidationhelpers.
            return blnResult;
        }
        /// <summary>
        /// Method name: ValidateSubtest()
        /// Method description: Validates subtest.
        /// </summary>
        /// <param name="testobj">The testobj.</param>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool blnResult = false;
            // The ten results carry the numbers 1 to 10 as their second constructor argument; each
            // is added to testobj only when its stage is reached, so a run that stops early
            // reports fewer entries.
            QITestResult ComVar = new QITestResult("TD_1_12_2_4 : Establish Communication with BSUT", 1);
            QITestResult QIVar = new QITestResult("TD_1_12_2_4 : Verify Initial condition(12V, 450mA)", 2);
            QITestResult XCEVar = new QITestResult("TD_1_12_2_4 : verify 5 consecutive XCE Packet ", 3);
            QITestResult LoadVar550mA = new QITestResult("TD_1_12_2_4 : verify LoadRamp 550mA", 4);
            QITestResult XCEVar_VerifyLoadRamp_L550mA = new QITestResult("TD_1_12_2_4 : verify 5 consecutive XCE Packet after LoadRamp to 550mA", 5);
            QITestResult LoadRamp_50mA = new QITestResult("TD_1_12_2_4 : verify LoadRamp 50mA", 6);
            QITestResult Prect_CalcVar = new QITestResult("TD_1_12_2_4 : verify PLA response", 7);
            QITestResult AckVar = new QITestResult("TD_1_12_2_4 : verify PTx does not remove power signal", 8);
            QITestResult Prect_Comparison = new QITestResult("TD_1_12_2_4 : Verify Prect1 is less than Prect2", 9);
            QITestResult Monitorpla_min_1_after_PT = new QITestResult("TD_1_12_2_4 : Monitor PLA responses for atleast 1 minute", 10);
            // Holds the return of IsconsecutiveXCE; a positive value is used as a message index
            // (iMsgInd) to pick the stabilized packet, and the second such value also becomes the
            // lower index bound in the 50 mA load search.
            int isconsecutive = 0;

            try
            {
                QIPhaseControl PTPhase = null;
                // Looks up the power transfer phase in the captured phase control with SPOquery as
                // the expected message type; with null, only ComVar is reported.
                PTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.SPOquery);
                if (PTPhase != null)
                {
                    // The 450 mA INT load assertion anchors the whole chain: the ramp end is
                    // searched after its start time and the 550 mA load after its index.
                    AssersionMsg msg_450mA_InitialLoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 450, EloadMode.INT, -1);
                    if (msg_450mA_InitialLoad != null)
                    {
                        // List.Find returns the first match in list order, so this is the first
                        // Load_Ramp_End assertion whose start time is later than the 450 mA
                        // message.
                        AssersionMsg LoadRampEnd_450mA = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msg_450mA_InitialLoad.dStartTime && x.msgType == MsgType.Load_Ramp_End);
                        // This branch and the next one return false at once, so only QIVar is
                        // reported and no later stage runs.
                        if (LoadRampEnd_450mA == null)
                        {
                            QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                            QIVar.UpdateTestDesc($"Load ramp to 450mA failed, Verify setup and rerun");
                            testobj.AddTest(QIVar, true);
                            return false;
                        }
                        // The start time of this first Extended_Control_Error assertion after the
                        // ramp end is the cut-off for the SPOquery packets used for the voltage
                        // reading and the first stabilization check.
                        AssersionMsg XCE_Ideal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > LoadRampEnd_450mA.dStartTime && x.msgType == MsgType.Extended_Control_Error);
                        if (XCE_Ideal == null)
                        {
                            QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                            QIVar.UpdateTestDesc($"Control not stabilized after Load ramp to 450mA, Verify setup and rerun");
                            testobj.AddTest(QIVar, true);
                            return false;
                        }
                        // FindAll keeps list order and LastOrDefault takes the final element,
                        // giving the last SPOquery before the cut-off; an empty match yields null
                        // and the "unable to send XCE packets" result.
                        QIMsg gotLastXCE = PTPhase.qIMsgs.FindAll(x => x.msgType == MsgType.SPOquery && x.dStartTime < XCE_Ideal.dStartTime).LastOrDefault();
                        if (gotLastXCE != null)
                        {
                            double vrect = 0, iRect = 0, prect1 = 0, vout = 0, iout = 0;
                            // Reads the stable values at gotLastXCE's start time; this method uses
                            // vrect for the 12 V check and prect1 for the later comparison.
                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(gotLastXCE.dStartTime, out vrect, out iRect, out prect1, out vout, out iout);
                            // Rounding to three decimals happens before the limit check, so a
                            // reading within 0.0005 of a limit is compared as if it sat on that
                            // limit; for example 12.60049 becomes 12.6.
                            vrect = Math.Round(vrect, 3);
                            double LowerLimit = 0.0, HigherLimit = 0.0;
                            // The limits come back through out parameters for the value 12, and
                            // the range check below includes both limits, so a reading exactly
                            // equal to LowerLimit or HigherLimit passes.
                            ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(12, out LowerLimit, out HigherLimit);
                            if (vrect >= LowerLimit && vrect <= HigherLimit)
                            {
                                QIVar.UpdateTestResult(TestResult.PASS);
                                // The "##.###" format drops trailing zeros and rounds to three
                                // places: 12.000 prints as "12" and 12.3456 as "12.346".
                                QIVar.UpdateTestDesc($"Load ramp to 450mA, 12V is achieved, Measured Vrect voltage is {vrect.ToString("##.###")}V", -1);
                                // The same time, gotLastXCE start minus 0.008, is passed as both
                                // start and end, so the result is tied to one instant before that
                                // packet.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QIVar, gotLastXCE.GlobalPktIndex, gotLastXCE.dStartTime - 0.008, gotLastXCE.dStartTime - 0.008);
                                testobj.AddTest(QIVar, true);

                                //intial 5 consecutive XCE before
                                List<QIMsg> xceBeforeLoadRamp = PTPhase.qIMsgs.FindAll(x => x.msgType == MsgType.SPOquery && x.dStartTime < XCE_Ideal.dStartTime);
                                // Searches the same SPOquery set that gotLastXCE came from; XCEVar
                                // is handed over as well, and the out messages are not used
                                // afterwards in this method.
                                isconsecutive = ObjComm.obj_MPPhelper.IsconsecutiveXCE(XCEVar, out QIMsg msgbeforeXCEStabilize, out QIMsg msgAfterXCEStabilize, xceBeforeLoadRamp, 1, 5);
                                if (isconsecutive > 0)
                                {
                                    // PrectXCE1 is the phase message whose iMsgInd equals the
                                    // returned value; its start and stop times bound the Prect
                                    // comparison and the NAK mapping below.
                                    QIMsg PrectXCE1 = PTPhase.qIMsgs.Find(x => x.iMsgInd == isconsecutive);
                                    XCEVar.UpdateTestResult(TestResult.PASS);
                                    XCEVar.UpdateTestDesc($"Control stabilized", -1);
                                    // Here XCEVar is mapped to gotLastXCE, not to the PrectXCE1
                                    // packet found above.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(XCEVar, gotLastXCE.GlobalPktIndex, gotLastXCE.dStartTime, gotLastXCE.dStopTime);
                                    testobj.AddTest(XCEVar, true);
                                    //Apply Load ramp to 550mA
                                    AssersionMsg msg_550mA_InitialLoad = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_450mA_InitialLoad.iMsgInd && x.msgCategory == MsgCategory.Load && x.eloadMode == EloadMode.INT && x.EloadValue == 550);
                                    if (msg_550mA_InitialLoad != null)
                                    {
                                        // The candidate list is rebuilt as SPOquery packets after
                                        // the 550 mA message by both index and start time, and the
                                        // out messages of the first check are overwritten by the
                                        // second.
                                        xceBeforeLoadRamp = PTPhase.qIMsgs.FindAll(x => x.iMsgInd > msg_550mA_InitialLoad.iMsgInd && x.msgType == MsgType.SPOquery && x.dStartTime > msg_550mA_InitialLoad.dStartTime);
                                        isconsecutive = ObjComm.obj_MPPhelper.IsconsecutiveXCE(XCEVar_VerifyLoadRamp_L550mA, out msgbeforeXCEStabilize, out msgAfterXCEStabilize, xceBeforeLoadRamp, 1, 5);
                                        if (isconsecutive > 0)
                                        {
                                            // PrectXCE2 is picked the same way as PrectXCE1, by
                                            // iMsgInd equal to the second IsconsecutiveXCE return.
                                            QIMsg PrectXCE2 = PTPhase.qIMsgs.Find(x => x.iMsgInd == isconsecutive);
                                            double vrect_550 = 0, iRect_550 = 0, prect2 = 0, vout_550 = 0, iout_550 = 0;
                                            // Only prect2 from this call is used below; it is the
                                            // stable rectified power at PrectXCE2's start time.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(PrectXCE2.dStartTime, out vrect_550, out iRect_550, out prect2, out vout, out iout);

                                            XCEVar_VerifyLoadRamp_L550mA.UpdateTestResult(TestResult.PASS);
                                            XCEVar_VerifyLoadRamp_L550mA.UpdateTestDesc($"Control stabilized after Load ramp 550mA", -1);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(XCEVar_VerifyLoadRamp_L550mA, PrectXCE2.GlobalPktIndex, PrectXCE2.dStartTime, PrectXCE2.dStopTime);
                                            testobj.AddTest(XCEVar_VerifyLoadRamp_L550mA, true);


                                            Prect_Comparison.UpdateTestDesc($"Recorded Prect1: {StaticHelpers.FormatPower(prect1, Units.WATT)} \n Recorded Prect2: {StaticHelpers.FormatPower(prect2, Units.WATT)}", -1);
                                            // The comparison is strict: Prect1 5.2 W against
                                            // Prect2 6.1 W passes, while equal values such as 6.0
                                            // W and 6.0 W fail.
                                            if (prect1 < prect2)
                                                Prect_Comparison.UpdateTestResult(TestResult.PASS);
                                            else
                                                Prect_Comparison.UpdateTestResult(TestResult.FAIL);
                                            // The mapped span runs from PrectXCE1 start to
                                            // PrectXCE2 start, each shifted back by 0.008.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Prect_Comparison, PrectXCE1.GlobalPktIndex, PrectXCE1.dStartTime - 0.008, PrectXCE2.dStartTime - 0.008);
                                            testobj.AddTest(Prect_Comparison, true);


                                            // The lower bound is isconsecutive, the index returned
                                            // for the 550 mA stabilization, rather than the 550 mA
                                            // message's own iMsgInd.
                                            AssersionMsg msg_50mA_InitialLoad = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > isconsecutive && x.msgCategory == MsgCategory.Load && x.eloadMode == EloadMode.INT && x.EloadValue == 50);
                                            if (msg_50mA_InitialLoad != null)
                                            {
                                                LoadRamp_50mA.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(LoadRamp_50mA, msg_50mA_InitialLoad, $"LoadRamp configured to 50mA");
                                                testobj.AddTest(LoadRamp_50mA, true);

                                                // Window for monitoring: Power_Loss_Accounting
                                                // packets after the 50 mA message by index whose
                                                // stop time is at most 60 past that message's stop
                                                // time; with a 50 mA stop of 100.0, a packet
                                                // stopping at 160.0 is in and one at 160.1 is out.
                                                List<QIMsg> plaAfterLoadRamp50mA = PTPhase.qIMsgs.FindAll(x => x.iMsgInd > msg_50mA_InitialLoad.iMsgInd && x.dStopTime <= msg_50mA_InitialLoad.dStopTime + 60 && x.msgType == MsgType.Power_Loss_Accounting);
                                                // The NAK check set has no upper time bound, so it
                                                // covers every Power_Loss_Accounting packet after
                                                // the 550 mA message start to the end of the phase
                                                // list.
                                                List<QIMsg> plaAfterLL_550 = PTPhase.qIMsgs.FindAll(x => x.dStartTime > msg_550mA_InitialLoad.dStartTime && x.msgType == MsgType.Power_Loss_Accounting);
                                                foreach (QIMsg pla in plaAfterLL_550)
                                                {
                                                    // Packets with no response found are skipped, so a
                                                    // missing response never fails this result.
                                                    QIMsg getQIMsg_response = ObjComm.obj_MPPhelper.GetQImessageResponse(PTPhase.qIMsgs, pla, MsgDecodedEnum.PackageContentIdFrom51);
                                                    if (getQIMsg_response != null)
                                                    {
                                                        // The first NAK fails Prect_CalcVar and break stops
                                                        // the loop, so later packets are not inspected; FAIL
                                                        // is set after the mapping calls, making it the
                                                        // result left by this branch.
                                                        if (getQIMsg_response.msgType == MsgType.NAK)
                                                        {
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Prect_CalcVar, getQIMsg_response, $" NAK response for PLA packet was found");
                                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Prect_CalcVar, pla.GlobalPktIndex, PrectXCE1.dStartTime, PrectXCE2.dStopTime);
                                                            Prect_CalcVar.UpdateTestResult(TestResult.FAIL);
                                                            break;
                                                        }
                                                    }
                                                }


                                                // The monitoring check runs only when the 50 mA
                                                // window holds packets; otherwise
                                                // Monitorpla_min_1_after_PT is never added and
                                                // Prect_CalcVar is marked INCOMPLETE instead.
                                                if (plaAfterLoadRamp50mA.Count > 0)
                                                {
                                                    // Collects every phase message of any type, not only
                                                    // Power_Loss_Accounting, that starts after the first
                                                    // packet in the window.
                                                    List<QIMsg> plagreaterthan1min = PTPhase.qIMsgs.FindAll(x => x.dStartTime > plaAfterLoadRamp50mA.First().dStartTime);
                                                    if (plagreaterthan1min.Count > 0)
                                                    {
                                                        // Span from the first collected start to the last
                                                        // collected stop, both in list order: first start
                                                        // 10.0 and last stop 65.5 give 55.5, below 60, so
                                                        // INCOMPLETE; a last stop of 75.0 gives 65 and a
                                                        // PASS.
                                                        if (Math.Abs((plagreaterthan1min.Last().dStopTime) - plagreaterthan1min.First().dStartTime) < 60)
                                                        {
                                                            Monitorpla_min_1_after_PT.UpdateTestResult(TestResult.INCOMPLETE);
                                                            Monitorpla_min_1_after_PT.UpdateTestDesc($"TPR unable to monitor PLA packets for at least 1 minute after stabilizing.", -1);
                                                            // The mapping covers the window from its first
                                                            // packet's start to its last packet's stop.
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Monitorpla_min_1_after_PT, plaAfterLoadRamp50mA.First().GlobalPktIndex, plaAfterLoadRamp50mA.First().dStartTime, plaAfterLoadRamp50mA.Last().dStopTime);
                                                        }
                                                        else
                                                        {
                                                            Monitorpla_min_1_after_PT.UpdateTestResult(TestResult.PASS);
                                                            Monitorpla_min_1_after_PT.UpdateTestDesc($"TPR monitored after every PLA packets for at least 1 minute after stabilizing.", -1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Monitorpla_min_1_after_PT.UpdateTestResult(TestResult.INCOMPLETE);
                                                        Monitorpla_min_1_after_PT.UpdateTestDesc($"TPR unable to send PLA packets after load ramp.", -1);
                                                    }
                                                    testobj.AddTest(Monitorpla_min_1_after_PT, true);

                                                }
                                                else
                                                {
                                                    // This runs after the NAK loop, so when the window
                                                    // is empty it is the last update to Prect_CalcVar,
                                                    // also after a NAK was found.
                                                    Prect_CalcVar.UpdateTestResult(TestResult.INCOMPLETE);
                                                    Prect_CalcVar.UpdateTestDesc("No sufficient PLA packets sent", -1);
                                                }
                                                // PASS is only set when neither the NAK loop nor the
                                                // empty-window branch set a result, that is, with no
                                                // NAK response and a non-empty window.
                                                if (Prect_CalcVar.TestResult != TestResult.FAIL && Prect_CalcVar.TestResult != TestResult.INCOMPLETE)
                                                {
                                                    Prect_CalcVar.UpdateTestDesc("NAK response was not found for PLA packets", -1);
                                                    Prect_CalcVar.UpdateTestResult(TestResult.PASS);
                                                }
                                                testobj.AddTest(Prect_CalcVar, true);


                                                //Fod message verification
                                                QIPhaseControl fod = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Fod, PTPhase.index, 0, MsgType.GPP);
                                                if (fod != null)
                                                {
                                                    // FindLast with a non-null test gives the last
                                                    // packet in the window; for an empty window it
                                                    // returns null, the lifted comparison with a null
                                                    // double? is false, and gppFod ends up null.
                                                    QIMsg gppFod = fod.qIMsgs.Find(x => x.msgType == MsgType.GPP && x.dStartTime < plaAfterLoadRamp50mA.FindLast(y => y != null)?.dStartTime);
                                                    // AckVar fails whenever a Fod phase is found after
                                                    // the power transfer phase, whether or not a GPP
                                                    // message matched; gppFod only feeds the mapping.
                                                    AckVar.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AckVar, gppFod, $"PTx removed power signal before Power Transfer stabilized");
                                                    testobj.AddTest(AckVar, true);
                                                }
                                                else
                                                {
                                                    // PASS needs no Fod phase at all after the power
                                                    // transfer phase.
                                                    AckVar.UpdateTestResult(TestResult.PASS);
                                                    AckVar.UpdateTestDesc($"BSUT didn't removed power signal", -1);
                                                    testobj.AddTest(AckVar, true);
                                                }
                                            }
                                            else
                                            {
                                                // Without an INT 50 mA load message past the second
                                                // stabilization index, no NAK, monitoring or Fod
                                                // check is reported.
                                                LoadRamp_50mA.UpdateTestResult(TestResult.INCOMPLETE);
                                                LoadRamp_50mA.UpdateTestDesc($" LoadRamp 50mA configuration was failed, Verify setup and rerun", -1);
                                                testobj.AddTest(LoadRamp_50mA, true);
                                            }
                                        }
                                        else
                                        {
                                            // A failed second stabilization ends the chain before
                                            // the Prect comparison, so Prect_Comparison is never
                                            // added.
                                            XCEVar_VerifyLoadRamp_L550mA.UpdateTestResult(TestResult.INCOMPLETE);
                                            XCEVar_VerifyLoadRamp_L550mA.UpdateTestDesc($"Control is not stabilized", -1);
                                            testobj.AddTest(XCEVar_VerifyLoadRamp_L550mA, true);
                                        }
                                    }
                                    else
                                    {
                                        // LoadVar550mA is reported only in this branch, when no
                                        // matching 550 mA assertion follows the 450 mA one.
                                        LoadVar550mA.UpdateTestResult(TestResult.INCOMPLETE);
                                        LoadVar550mA.UpdateTestDesc($"Load Ramp 550mA configuration was failed, Verify setup and rerun", -1);
                                        testobj.AddTest(LoadVar550mA, true);
                                    }
                                }
                                else
                                {
                                    XCEVar.UpdateTestResult(TestResult.INCOMPLETE);
                                    XCEVar.UpdateTestDesc($"Control is not stabilized, after Load ramp to 450ma and 12V", -1);
                                    // Mapped to gotLastXCE, the last SPOquery packet before the
                                    // cut-off, since no stabilized packet index exists.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(XCEVar, gotLastXCE.GlobalPktIndex, gotLastXCE.dStartTime, gotLastXCE.dStopTime);
                                    testobj.AddTest(XCEVar, true);
                                }
                            }
                            else
                            {
                                QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                                // The measured value is shown with the same "##.###" format as in
                                // the PASS text.
                                QIVar.UpdateTestDesc($"Initial condition(12V) configuration was failed, Measured {vrect.ToString("##.###")}V, Verify setup and rerun", -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QIVar, gotLastXCE.GlobalPktIndex, gotLastXCE.dStartTime - 0.008, gotLastXCE.dStartTime - 0.008);
                                testobj.AddTest(QIVar, true);
                            }
                        }
                        else
                        {
                            QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                            // Reached when no SPOquery packet starts before the
                            // Extended_Control_Error cut-off, so no voltage can be read.
                            QIVar.UpdateTestDesc($"Tester unable to send XCE packets, Verify the setup and rerun", -1);
                            testobj.AddTest(QIVar, true);
                        }
                    }
                    else
                    {
                        QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                        // Without a 450 mA INT load assertion nothing else in the capture is
                        // examined.
                        QIVar.UpdateTestDesc($"Initial condition(450mA) configuration was failed, Verify setup and rerun", -1);
                        testobj.AddTest(QIVar, true);
                    }
                }
                else
                {
                    ComVar.UpdateTestResult(TestResult.INCOMPLETE);
                    // ComVar is reported only here, when the power transfer phase lookup returns
                    // null.
                    ComVar.UpdateTestDesc($"BSUT failed to enter 360KHz Power Transfer Phase, Verify setup and rerun", -1);
                    testobj.AddTest(ComVar, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the chain is written to the debug logger under the
                // ValidateTest() label, sub-results already added stay in testobj, and the method
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> ValidateTest(){ex}");
            }
            return blnResult;
        }
        /// <summary>
        /// Called by ValidateTest. Runs the same stage chain as ValidateSubtest, but Prect1 and
        /// Prect2 are taken from the Rectified_Power_Value of the first Power_Loss_Accounting
        /// packet after each stabilized packet, and XCEVar is mapped to PrectXCE1 instead of
        /// gotLastXCE.
        /// </summary>
        public bool NewValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool blnResult = false;
            QITestResult ComVar = new QITestResult("TD_1_12_2_4 : Establish Communication with BSUT", 1);
            QITestResult QIVar = new QITestResult("TD_1_12_2_4 : Verify Initial condition(12V, 450mA)", 2);
            QITestResult XCEVar = new QITestResult("TD_1_12_2_4 : verify 5 consecutive XCE Packet ", 3);
            QITestResult LoadVar550mA = new QITestResult("TD_1_12_2_4 : verify LoadRamp 550mA", 4);
            QITestResult XCEVar_VerifyLoadRamp_L550mA = new QITestResult("TD_1_12_2_4 : verify 5 consecutive XCE Packet after LoadRamp to 550mA", 5);
            QITestResult LoadRamp_50mA = new QITestResult("TD_1_12_2_4 : verify LoadRamp 50mA", 6);
            QITestResult Prect_CalcVar = new QITestResult("TD_1_12_2_4 : verify PLA response", 7);
            QITestResult AckVar = new QITestResult("TD_1_12_2_4 : verify PTx does not remove power signal", 8);
            QITestResult Prect_Comparison = new QITestResult("TD_1_12_2_4 : Verify Prect1 is less than Prect2", 9);
            QITestResult Monitorpla_min_1_after_PT = new QITestResult("TD_1_12_2_4 : Monitor PLA responses for atleast 1 minute", 10);
            // A positive return from IsconsecutiveXCE is treated as an iMsgInd; the value from the
            // 550 mA check also sets the lower index bound for the 50 mA load search.
            int isconsecutive = 0;

            try
            {
                QIPhaseControl PTPhase = null;
                // A null phase skips every other stage and reports only ComVar.
                PTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.SPOquery);
                if (PTPhase != null)
                {
                    // The 450 mA INT assertion anchors the later searches: the ramp end by start
                    // time, the 550 mA load by index.
                    AssersionMsg msg_450mA_InitialLoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 450, EloadMode.INT, -1);
                    if (msg_450mA_InitialLoad != null)
                    {
                        // First Load_Ramp_End in list order that starts after the 450 mA message;
                        // when none exists, the method returns false right away with QIVar as the
                        // only result.
                        AssersionMsg LoadRampEnd_450mA = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msg_450mA_InitialLoad.dStartTime && x.msgType == MsgType.Load_Ramp_End);
                        if (LoadRampEnd_450mA == null)
                        {
                            QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                            QIVar.UpdateTestDesc($"Load ramp to 450mA failed, Verify setup and rerun");
                            testobj.AddTest(QIVar, true);
                            return false;
                        }
                        // The first Extended_Control_Error assertion after the ramp end sets the
                        // time cut-off for the SPOquery packets used by the voltage reading and
                        // the first stabilization check.
                        AssersionMsg XCE_Ideal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > LoadRampEnd_450mA.dStartTime && x.msgType == MsgType.Extended_Control_Error);
                        if (XCE_Ideal == null)
                        {
                            QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                            QIVar.UpdateTestDesc($"Control not stabilized after Load ramp to 450mA, Verify setup and rerun");
                            testobj.AddTest(QIVar, true);
                            return false;
                        }
                        // Last SPOquery before the cut-off in list order; LastOrDefault gives null
                        // for no match, which leads to the XCE packet failure branch.
                        QIMsg gotLastXCE = PTPhase.qIMsgs.FindAll(x => x.msgType == MsgType.SPOquery && x.dStartTime < XCE_Ideal.dStartTime).LastOrDefault();
                        if (gotLastXCE != null)
                        {
                            double vrect = 0, iRect = 0, prect = 0, vout = 0, iout = 0;
                            // prect read here is only a fallback: it is replaced by the first
                            // Power_Loss_Accounting packet after PrectXCE1 when one exists.
                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(gotLastXCE.dStartTime, out vrect, out iRect, out prect, out vout, out iout);
                            // Rounded before the inclusive limit check, so 11.99951 becomes 12.0
                            // and is compared as that.
                            vrect = Math.Round(vrect, 3);
                            double LowerLimit = 0.0, HigherLimit = 0.0;
                            // Limits requested for 12 through out parameters; both ends count as
                            // inside the range.
                            ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(12, out LowerLimit, out HigherLimit);
                            if (vrect >= LowerLimit && vrect <= HigherLimit)
                            {
                                QIVar.UpdateTestResult(TestResult.PASS);
                                QIVar.UpdateTestDesc($"Load ramp to 450mA, 12V is achieved, Measured Vrect voltage is {vrect.ToString("##.###")}V", -1);
                                // A single instant, gotLastXCE start minus 0.008, is passed as
                                // both start and end of the mapping.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QIVar, gotLastXCE.GlobalPktIndex, gotLastXCE.dStartTime - 0.008, gotLastXCE.dStartTime - 0.008);
                                testobj.AddTest(QIVar, true);

                                //intial 5 consecutive XCE before
                                List<QIMsg> xceBeforeLoadRamp = PTPhase.qIMsgs.FindAll(x => x.msgType == MsgType.SPOquery && x.dStartTime < XCE_Ideal.dStartTime);
                                // The candidates are all SPOquery packets before the
                                // Extended_Control_Error cut-off, the same set gotLastXCE came
                                // from.
                                isconsecutive = ObjComm.obj_MPPhelper.IsconsecutiveXCE(XCEVar, out QIMsg msgbeforeXCEStabilize, out QIMsg msgAfterXCEStabilize, xceBeforeLoadRamp, 1, 5);
                                if (isconsecutive > 0)
                                {
                                    // The stabilized packet is found by iMsgInd equal to the
                                    // returned value; its start time is the lower bound for the
                                    // Prect1 packet search.
                                    QIMsg PrectXCE1 = PTPhase.qIMsgs.Find(x => x.iMsgInd == isconsecutive);
                                    XCEVar.UpdateTestResult(TestResult.PASS);
                                    XCEVar.UpdateTestDesc($"Control stabilized", -1);
                                    // XCEVar is tied to the stabilized packet's own index and time
                                    // span.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(XCEVar, PrectXCE1.GlobalPktIndex, PrectXCE1.dStartTime, PrectXCE1.dStopTime);
                                    testobj.AddTest(XCEVar, true);
                                    //Apply Load ramp to 550mA
                                    AssersionMsg msg_550mA_InitialLoad = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_450mA_InitialLoad.iMsgInd && x.msgCategory == MsgCategory.Load && x.eloadMode == EloadMode.INT && x.EloadValue == 550);
                                    if (msg_550mA_InitialLoad != null)
                                    {
                                        // Packets must follow the 550 mA message in both index and
                                        // start time; the out messages from the first check are
                                        // overwritten.
                                        xceBeforeLoadRamp = PTPhase.qIMsgs.FindAll(x => x.iMsgInd > msg_550mA_InitialLoad.iMsgInd && x.msgType == MsgType.SPOquery && x.dStartTime > msg_550mA_InitialLoad.dStartTime);
                                        isconsecutive = ObjComm.obj_MPPhelper.IsconsecutiveXCE(XCEVar_VerifyLoadRamp_L550mA, out msgbeforeXCEStabilize, out msgAfterXCEStabilize, xceBeforeLoadRamp, 1, 5);
                                        if (isconsecutive > 0)
                                        {
                                            QIMsg PrectXCE2 = PTPhase.qIMsgs.Find(x => x.iMsgInd == isconsecutive);
                                            double vrect_550 = 0, iRect_550 = 0, prect2 = 0, vout_550 = 0, iout_550 = 0;
                                            // prect2 starts as the stable rectified power at
                                            // PrectXCE2's start and is replaced below when a
                                            // Power_Loss_Accounting packet follows PrectXCE2.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(PrectXCE2.dStartTime, out vrect_550, out iRect_550, out prect2, out vout, out iout);

                                            XCEVar_VerifyLoadRamp_L550mA.UpdateTestResult(TestResult.PASS);
                                            XCEVar_VerifyLoadRamp_L550mA.UpdateTestDesc($"Control stabilized after Load ramp 550mA", -1);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(XCEVar_VerifyLoadRamp_L550mA, PrectXCE2.GlobalPktIndex, PrectXCE2.dStartTime, PrectXCE2.dStopTime);
                                            testobj.AddTest(XCEVar_VerifyLoadRamp_L550mA, true);

                                            // First Power_Loss_Accounting packet in list order
                                            // starting after PrectXCE1; the search has no upper
                                            // bound, so with none before the 550 mA ramp it picks
                                            // a later one.
                                            QIMsg PLAPrect1 = PTPhase.qIMsgs.Find(x => x.msgType == MsgType.Power_Loss_Accounting && x.dStartTime > PrectXCE1.dStartTime);
                                            // DecodedVal of the Rectified_Power_Value element
                                            // replaces the reading taken at gotLastXCE.
                                            if (PLAPrect1 != null)
                                                prect = PLAPrect1.iMsgElements.GetMsgElement(MsgDecodedEnum.Rectified_Power_Value).DecodedVal;
                                            else
                                            {
                                                // With no packet found, prect keeps the value read
                                                // at gotLastXCE and the description names the 450 mA
                                                // step.
                                                Prect_Comparison.UpdateTestResult(TestResult.INCOMPLETE);
                                                Prect_Comparison.UpdateTestDesc($"Tester unable to send PLA packet after applying 450mA", -1);
                                            }
                                                
                                            // Same lookup as for Prect1, anchored at PrectXCE2's
                                            // start time.
                                            QIMsg PLAPrect2 = PTPhase.qIMsgs.Find(x => x.msgType == MsgType.Power_Loss_Accounting && x.dStartTime > PrectXCE2.dStartTime);
                                            if (PLAPrect2 != null)
                                                prect2 = PLAPrect2.iMsgElements.GetMsgElement(MsgDecodedEnum.Rectified_Power_Value).DecodedVal;
                                            else
                                            {
                                                // With no packet found, prect2 keeps the value read
                                                // at PrectXCE2's start time.
                                                Prect_Comparison.UpdateTestResult(TestResult.INCOMPLETE);
                                                Prect_Comparison.UpdateTestDesc($"Tester unable to send PLA packet after applying 550mA", -1);
                                            }

                                                
                                            Prect_Comparison.UpdateTestDesc($"Recorded Prect1: {StaticHelpers.FormatPower(prect, Units.WATT)} \n Recorded Prect2: {StaticHelpers.FormatPower(prect2, Units.WATT)}", -1);
                                            // Strict less-than: Prect1 4.8 W and Prect2 5.5 W
                                            // pass, equal readings fail.
                                            if (prect < prect2)
                                                Prect_Comparison.UpdateTestResult(TestResult.PASS);
                                            else
                                                Prect_Comparison.UpdateTestResult(TestResult.FAIL);
                                            // The span runs from PrectXCE1 start to PrectXCE2
                                            // start, both shifted back by 0.008.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Prect_Comparison, PrectXCE1.GlobalPktIndex, PrectXCE1.dStartTime-0.008, PrectXCE2.dStartTime-0.008);
                                            testobj.AddTest(Prect_Comparison, true);


                                            // The index bound is the second IsconsecutiveXCE
                                            // return, not the 550 mA assertion's iMsgInd.
                                            AssersionMsg msg_50mA_InitialLoad = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > isconsecutive && x.msgCategory == MsgCategory.Load && x.eloadMode == EloadMode.INT && x.EloadValue == 50);
                                            if (msg_50mA_InitialLoad != null)
                                            {
                                                LoadRamp_50mA.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(LoadRamp_50mA, msg_50mA_InitialLoad, $"LoadRamp configured to 50mA");
                                                testobj.AddTest(LoadRamp_50mA, true);

                                                // Window packets follow the 50 mA message by index
                                                // and stop no later than 60 after its stop time; a
                                                // 50 mA stop of 40.0 admits packets stopping up to
                                                // 100.0.
                                                List<QIMsg> plaAfterLoadRamp50mA = PTPhase.qIMsgs.FindAll(x => x.iMsgInd > msg_50mA_InitialLoad.iMsgInd && x.dStopTime <= msg_50mA_InitialLoad.dStopTime + 60 && x.msgType == MsgType.Power_Loss_Accounting);
                                                // No upper bound here: every Power_Loss_Accounting
                                                // packet after the 550 mA message start is checked
                                                // for a NAK.
                                                List<QIMsg> plaAfterLL_550 = PTPhase.qIMsgs.FindAll(x => x.dStartTime > msg_550mA_InitialLoad.dStartTime && x.msgType == MsgType.Power_Loss_Accounting);
                                                foreach (QIMsg pla in plaAfterLL_550)
                                                {
                                                    // Packets without a response found are passed over
                                                    // and never fail the result.
                                                    QIMsg getQIMsg_response = ObjComm.obj_MPPhelper.GetQImessageResponse(PTPhase.qIMsgs, pla, MsgDecodedEnum.PackageContentIdFrom51);
                                                    if (getQIMsg_response != null)
                                                    {
                                                        // The first NAK sets FAIL after the two mapping
                                                        // calls and ends the loop, so later packets are not
                                                        // examined.
                                                        if (getQIMsg_response.msgType == MsgType.NAK)
                                                        {
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Prect_CalcVar, getQIMsg_response, $" NAK response for PLA packet was found");
                                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Prect_CalcVar, pla.GlobalPktIndex, PrectXCE1.dStartTime,PrectXCE2.dStopTime);
                                                            Prect_CalcVar.UpdateTestResult(TestResult.FAIL);
                                                            break;
                                                        }
                                                    }
                                                }


                                                // An empty window skips the monitoring result
                                                // entirely and marks Prect_CalcVar INCOMPLETE below.
                                                if (plaAfterLoadRamp50mA.Count > 0)
                                                {
                                                    // Includes phase messages of every type that start
                                                    // after the first window packet, not only
                                                    // Power_Loss_Accounting ones.
                                                    List<QIMsg> plagreaterthan1min = PTPhase.qIMsgs.FindAll(x => x.dStartTime > plaAfterLoadRamp50mA.First().dStartTime);
                                                    if (plagreaterthan1min.Count > 0)
                                                    {
                                                        // The span uses the first element's start and the
                                                        // last element's stop: 20.0 to 79.9 gives 59.9 and
                                                        // INCOMPLETE, 20.0 to 80.0 gives 60 and PASS.
                                                        if (Math.Abs((plagreaterthan1min.Last().dStopTime) - plagreaterthan1min.First().dStartTime) < 60)
                                                        {
                                                            Monitorpla_min_1_after_PT.UpdateTestResult(TestResult.INCOMPLETE);
                                                            Monitorpla_min_1_after_PT.UpdateTestDesc($"TPR unable to monitor PLA packets for at least 1 minute.", -1);
                                                            // The mapping spans the window's first start to its
                                                            // last stop, not the wider list measured above.
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Monitorpla_min_1_after_PT, plaAfterLoadRamp50mA.First().GlobalPktIndex, plaAfterLoadRamp50mA.First().dStartTime, plaAfterLoadRamp50mA.Last().dStopTime);
                                                        }
                                                        else
                                                        {
                                                            Monitorpla_min_1_after_PT.UpdateTestResult(TestResult.PASS);
                                                            Monitorpla_min_1_after_PT.UpdateTestDesc($"TPR monitored after every PLA packets for at least 1 minute after stabilizing.", -1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Monitorpla_min_1_after_PT.UpdateTestResult(TestResult.INCOMPLETE);
                                                        Monitorpla_min_1_after_PT.UpdateTestDesc($"TPR unable to send PLA packets after load ramp.", -1);
                                                    }
                                                    testobj.AddTest(Monitorpla_min_1_after_PT, true);

                                                }
                                                else
                                                {
                                                    // As the last update when the window is empty, this
                                                    // INCOMPLETE also follows a FAIL set by the NAK
                                                    // loop.
                                                    Prect_CalcVar.UpdateTestResult(TestResult.INCOMPLETE);
                                                    Prect_CalcVar.UpdateTestDesc("No sufficient PLA packets sent", -1);
                                                }
                                                // PASS is set only when no NAK was found and the 50
                                                // mA window was not empty.
                                                if (Prect_CalcVar.TestResult != TestResult.FAIL && Prect_CalcVar.TestResult != TestResult.INCOMPLETE)
                                                {
                                                    Prect_CalcVar.UpdateTestDesc("NAK response was not found for PLA packets", -1);
                                                    Prect_CalcVar.UpdateTestResult(TestResult.PASS);
                                                }
                                                testobj.AddTest(Prect_CalcVar, true);


                                                //Fod message verification
                                                QIPhaseControl fod = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Fod, PTPhase.index, 0, MsgType.GPP);
                                                if (fod != null)
                                                {
                                                    // For an empty window FindLast returns null, the
                                                    // lifted comparison with null is false, and gppFod
                                                    // is null.
                                                    QIMsg gppFod = fod.qIMsgs.Find(x => x.msgType == MsgType.GPP && x.dStartTime < plaAfterLoadRamp50mA.FindLast(y => y != null)?.dStartTime);
                                                    // The result fails as soon as a Fod phase exists;
                                                    // gppFod is only used for the mapping.
                                                    AckVar.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AckVar, gppFod, $"PTx removed power signal before Power Transfer stabilized");
                                                    testobj.AddTest(AckVar, true);
                                                }
                                                else
                                                {
                                                    // PASS only when no Fod phase follows the power
                                                    // transfer phase.
                                                    AckVar.UpdateTestResult(TestResult.PASS);
                                                    AckVar.UpdateTestDesc($"BSUT didn't removed power signal", -1);
                                                    testobj.AddTest(AckVar, true);
                                                }
                                            }
                                            else
                                            {
                                                // Without the 50 mA load message the NAK, monitoring
                                                // and Fod checks are not reported.
                                                LoadRamp_50mA.UpdateTestResult(TestResult.INCOMPLETE);
                                                LoadRamp_50mA.UpdateTestDesc($" LoadRamp 50mA configuration was failed, Verify setup and rerun", -1);
                                                testobj.AddTest(LoadRamp_50mA, true);
                                            }
                                        }
                                        else
                                        {
                                            // No second stabilized packet means no Prect values
                                            // and no Prect_Comparison entry.
                                            XCEVar_VerifyLoadRamp_L550mA.UpdateTestResult(TestResult.INCOMPLETE);
                                            XCEVar_VerifyLoadRamp_L550mA.UpdateTestDesc($"Control is not stabilized, After applying 550mA", -1);
                                            testobj.AddTest(XCEVar_VerifyLoadRamp_L550mA, true);
                                        }
                                    }
                                    else
                                    {
                                        // Only reached when no INT 550 mA assertion follows the
                                        // 450 mA one by index.
                                        LoadVar550mA.UpdateTestResult(TestResult.INCOMPLETE);
                                        LoadVar550mA.UpdateTestDesc($"Load Ramp 550mA configuration was failed, Verify setup and rerun", -1);
                                        testobj.AddTest(LoadVar550mA, true);
                                    }
                                }
                                else
                                {
                                    XCEVar.UpdateTestResult(TestResult.INCOMPLETE);
                                    XCEVar.UpdateTestDesc($"Control is not stabilized, after Load ramp to 450ma and 12V", -1);
                                    // Mapped to gotLastXCE, because no stabilized packet index is
                                    // available.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(XCEVar, gotLastXCE.GlobalPktIndex, gotLastXCE.dStartTime, gotLastXCE.dStopTime);
                                    testobj.AddTest(XCEVar, true);
                                }
                            }
                            else
                            {
                                QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                                // Shows the rounded reading in the same "##.###" format used in
                                // the PASS text.
                                QIVar.UpdateTestDesc($"Initial condition(12V) configuration was failed, Measured {vrect.ToString("##.###")}V, Verify setup and rerun", -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QIVar, gotLastXCE.GlobalPktIndex, gotLastXCE.dStartTime - 0.008, gotLastXCE.dStartTime - 0.008);
                                testobj.AddTest(QIVar, true);
                            }
                        }
                        else
                        {
                            QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                            // Reached when no SPOquery packet starts before the
                            // Extended_Control_Error cut-off.
                            QIVar.UpdateTestDesc($"Tester unable to send XCE packets, Verify the setup and rerun", -1);
                            testobj.AddTest(QIVar, true);
                        }
                    }
                    else
                    {
                        QIVar.UpdateTestResult(TestResult.INCOMPLETE);
                        // No further checks run without the 450 mA INT load assertion.
                        QIVar.UpdateTestDesc($"Initial condition(450mA) configuration was failed, Verify setup and rerun", -1);
                        testobj.AddTest(QIVar, true);
                    }
                }
                else
                {
                    ComVar.UpdateTestResult(TestResult.INCOMPLETE);
                    // The only branch in this method that reports ComVar.
                    ComVar.UpdateTestDesc($"BSUT failed to enter 360KHz Power Transfer Phase, Verify setup and rerun", -1);
                    testobj.AddTest(ComVar, true);
                }
            }
            catch (Exception ex)
            {
                // Logs under the ValidateTest() label whatever method failed; results added before
                // the exception remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} --> ValidateTest(){ex}");
            }
            // Always false; the outcome is read from the sub-results in testobj.
            return blnResult;
        }

    }
}
