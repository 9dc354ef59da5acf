/*
 * Runs and checks a cloak entry with a 500 ms cloak delay on an MPP tight coil. ExecuteTestcase
 * sends an SRQ information list naming the subtest and a strong signal, walks the tester through
 * the cloak and PTx-absent steps, and stores the captured traffic; ValidateTest then validates
 * that first capture. ValidateSubtest first checks that the CPX cloak phase holds an SRQ with a
 * 0.5 s cloak delay. It then checks that a control phase holds an EOP with the end-of-charge
 * reason. Finally, for each control phase carrying a PT EOP that a later control phase follows, it
 * measures tTerminate and tCloak, adding a QITestResult for each check it reaches.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using static System.String;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_03 : iTestCase
    {
        #region Member Data
        /// <summary>
        /// Shared tester object fetched in the constructor; all service, tester and MPP helper
        /// calls here go through ObjComm.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;//Singleton
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase only for selected tests; ValidateTest reads index 0 alone.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Properties
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Constructor
        public TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_03()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion
        #region Public member functions
        public bool ExecuteTestcase()
        {
            // The boolean return carries no outcome; results live on the QITestResult objects
            // built in ValidateSubtest.
            bool Result = false;
            // Started before the selection check; Stop_Service below runs whether or not the test
            // is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType Coil = CoilType.MPP_TIGHT;
                // Two bytes in this order, the subtest id and then the signal strength, are handed
                // to startTestCase_MPP as the SRQ information.
                List<byte> SRQ_Information = new List<byte>();
                SRQ_Information.Add((byte)MppSubtest.PTx_CLOK_EXIT_MPP_TIGHT);
                SRQ_Information.Add((byte)SigstrengthCheck.StrongSignal);
                ObjComm.startTestCase_MPP(1, Coil, MPP_TestCase_Phase.PTx_CPX_Cloak_EXIT_1_11, true, true, SRQ_Information, 0, 0);
                ObjComm.Pol_UserInteractions(TestAction.PTX_CPX_Cloak, CoilType.DEFAULT_COIL, true, true);
                //2. PTx absent (Ind. orange)
                ObjComm.Pol_UserInteractions(TestAction.PTX_Absent, Coil, true, true);
                //3. PTx present (Ind. green)
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Snapshot of the captured messages that ValidateTest will read; without it, the
                // list stays empty and ValidateTest's indexing throws.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    default(ComplianceSubtestEnum), Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Only the first stored capture is validated; this method has no catch, so an empty
            // list surfaces as ArgumentOutOfRangeException to the caller.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return Result;
        }
        #endregion
        #region Private Member Functions
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Result = false;
            // Five results are prepared, and each is added to testobj only on the branch that
            // decides it; the two timing results are replaced with fresh objects for each cloak
            // cycle in the loop below.
            QITestResult mpp1_TP12_1_SRC_Cloakl_Delay_OBJ = new QITestResult("TD_1_12_1: Verify SRQ/cloakl delay", (int)MPP1_TPfncts.mpp1_TP12_1_SRC_Cloakl_Delay);
            QITestResult mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ = new QITestResult("TD_1_12_1: Verify EOP packet with Cloak: End of Charge", (int)MPP1_TPfncts.mpp1_TP12_1_EOP_Cloak_EndOf_Charge);
            QITestResult mpp1_TP12_1_remove_Power_signal_OBJ = new QITestResult("TD_1_12_1: Verify PTx removes power signal after EOP/cloak", (int)MPP1_TPfncts.mpp1_TP12_1_remove_Power_signal);
            QITestResult mpp1_TP12_1_tTerminate_OBJ = new QITestResult("TD_1_12_1: Verify tTerminate", (int)MPP1_TPfncts.mpp1_TP12_1_tTerminate_EOP_End_Time_To_TestSetup_Detach);
            QITestResult mpp1_TP12_1_tCloak_OBJ = new QITestResult("TD_1_12_1: Verify tCloak", (int)MPP1_TPfncts.mpp1_TP12_1_tCloak_EOP_End_Time_To_EOP_Start_Time);
            try
            {
                // First gate: the CPX cloak phase, matched with the 660 kHz message type; if no
                // such phase is found, the SRQ delay check fails.
                QIPhaseControl qIphase_CPX_Cloak = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Phase_CPX_Cloak, 0, 0, MsgType.MPP_BINARY_660KHZ, 1);
                if (qIphase_CPX_Cloak != null)
                {
                    // Takes the last matching SRQ in that phase, so a repeated SRQ is judged by
                    // its final copy.
                    QIMsg msg_SRQ_cloakl = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIphase_CPX_Cloak.qIMsgs, MsgType.MPP_BINARY_SRQ, MsgDecodedEnum.SRQ_REQUEST, 245, -1);
                    if (msg_SRQ_cloakl != null)
                    {
                        QIMsgElement msg_SRQ_cloakl_REQ_CLAOK_DELAY = msg_SRQ_cloakl.iMsgElements.GetMsgElement(MsgDecodedEnum.REQ_CLAOK_DELAY);
                        // A missing delay field fails the same way as a missing SRQ packet;
                        // otherwise the decoded delay, in seconds, must equal 0.5 exactly (500 ms)
                        // to pass, and any other value takes the low-value failure branch.
                        if (msg_SRQ_cloakl_REQ_CLAOK_DELAY == null)
                        {
                            mpp1_TP12_1_SRC_Cloakl_Delay_OBJ.UpdateTestResult(TestResult.Failt);
                            mpp1_TP12_1_SRC_Cloakl_Delay_OBJ.UpdateTestDesc("SRQ/cloak packet was not found, Verify setup and rerun", -1);
                            testobj.AddTest(mpp1_TP12_1_SRC_Cloakl_Delay_OBJ);
                        }
                        else if (msg_SRQ_cloakl_REQ_CLAOK_DELAY.DecodedVal == 0.5)
                        {
                            mpp1_TP12_1_SRC_Cloakl_Delay_OBJ.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mpp1_TP12_1_SRC_Cloakl_Delay_OBJ, msg_SRQ_cloakl, "SRQ/Cloakl packet with 500ms delay configuration was found at " + StaticHelpers.FormatTime(msg_SRQ_cloakl.dStartTime));
                            testobj.AddTest(mpp1_TP12_1_SRC_Cloakl_Delay_OBJ);
                            // Second gate: a control phase matched with the 660 kHz message type;
                            // if it is absent, the end-of-charge check fails.
                            QIPhaseControl qIphase_Cloak = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Phase_Control_Phase, 0, 0, MsgType.MPP_BINARY_660KHZ, 0);
                            if (qIphase_Cloak != null)
                            {
                                // Picks a PT EOP in that phase filtered on its end-power-transfer
                                // reason field; the reason value itself is compared just below.
                                QIMsg msg_Cloak_EOP = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIphase_Cloak.qIMsgs, MsgType.MPP_BINARY_PT_EOP, MsgDecodedEnum.ENDPOWERTRANSFER_REASON, -1);
                                if (msg_Cloak_EOP != null)
                                {
                                    QIMsgElement msg_Cloak_EOP_REASON_FIELD = msg_Cloak_EOP.iMsgElements.GetMsgElement(MsgDecodedEnum.ENDPOWERTRANSFER_REASON);
                                    // A missing reason field and a reason other than end of charge
                                    // both fail the same check, with text pointing at this EOP's
                                    // start time.
                                    if (msg_Cloak_EOP_REASON_FIELD != null && (int)msg_Cloak_EOP_REASON_FIELD.ParamValue == (int)End_Power_Transfer_Reason.EOP_REASON_END_OF_CHARGE)
                                    {
                                        int i;

                                        mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ, msg_Cloak_EOP, "EOP with Cloak:End of Charge was found at " + StaticHelpers.FormatTime(msg_Cloak_EOP.dStartTime));
                                        testobj.AddTest(mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ);

                                        // Collects every control phase that contains a PT EOP, in
                                        // capture order, so each cloak cycle can be timed on its
                                        // own.
                                        List<QIPhaseControl> qIPhase_CloakPhase_list = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.PT_Phase_Control_Phase && x.qIMsgs.Find(y => (int)y.msgType == (int)MsgType.MPP_BINARY_PT_EOP) != null);
                                        QIMsg msg_Cloak_New_EOP = null;
                                        QIMsg msg_Cloak_New_EOP_REASON_FIELD = null;
                                        if (qIPhase_CloakPhase_list != null)
                                        {
                                            for (i = 0; i < qIPhase_CloakPhase_list.Count; i++)
                                            {
                                                // New objects on each pass give every cycle its own
                                                // pair of timing entries; these titles drop the
                                                // TD_1_12_1 prefix used before the loop.
                                                mpp1_TP12_1_tTerminate_OBJ = new QITestResult("Verify tTerminate", (int)MPP1_TPfncts.mpp1_TP12_1_tTerminate_EOP_End_Time_To_TestSetup_Detach);
                                                mpp1_TP12_1_tCloak_OBJ = new QITestResult("Verify tCloak", (int)MPP1_TPfncts.mpp1_TP12_1_tCloak_EOP_End_Time_To_EOP_Start_Time);
                                                if (qIPhase_CloakPhase_list[i].qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MPP_BINARY_PT_EOP) != null)
                                                {
                                                    msg_Cloak_New_EOP = qIPhase_CloakPhase_list[i].qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MPP_BINARY_PT_EOP);

                                                    // Asks the helper for the message answering this EOP
                                                    // that carries FODL_STATE; when one exists, both
                                                    // timings start from its stop time, otherwise tCloak
                                                    // starts from the EOP's own stop time.
                                                    msg_Cloak_New_EOP_REASON_FIELD = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_CloakPhase_list[i].qIMsgs, msg_Cloak_New_EOP, MsgDecodedEnum.FODL_STATE);
                                                    // The next control phase after this one bounds the
                                                    // search for the following ping; with no later
                                                    // control phase the loop stops, so the last cycle in
                                                    // the capture gets no timing results.
                                                    QIPhaseControl nextEOPPhase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.PT_Phase_Control_Phase && x.index > qIPhase_CloakPhase_list[i].index);
                                                    if (nextEOPPhase != null)
                                                    {
                                                        // Last ping phase whose index lies before that next
                                                        // control phase; if none exists the loop stops.
                                                        QIPhaseControl prevEOPrCloakPhase = QiPktData.QIPhaseControl.FindLast(x => (x.PhaseType == Phase_Type.PT_Phase_Ping && x.index < nextEOPPhase.index));
                                                        if (prevEOPrCloakPhase != null)
                                                        {
                                                            // Its first plain EOP, not a PT EOP, supplies the
                                                            // start time for tCloak; a ping phase without one
                                                            // leaves prevEOP null, the time reads below then
                                                            // throw into the catch and the remaining cycles go
                                                            // unchecked.
                                                            QIMsg prevEOP = prevEOPrCloakPhase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MPP_BINARY_EOP);
                                                            double TimeDifference_EOP_OR_EOP_Cloak = -1;
                                                            if (msg_Cloak_New_EOP_REASON_FIELD != null)
                                                            {
                                                                // Looks for the 660 kHz power transfer phase after
                                                                // this control phase's index that holds an SS
                                                                // packet.
                                                                QIPhaseControl qIphase_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Phase_660, qIPhase_CloakPhase_list[i].index, 0, MsgType.MPP_BINARY_SS, 0);
                                                                if (qIphase_PT != null)
                                                                {
                                                                    QIMsg msg_PT_SS = qIphase_PT.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MPP_BINARY_SS);
                                                                    // tTerminate runs from the response's stop time to
                                                                    // the SS start: a stop at 12.300 s and SS at 12.320
                                                                    // s gives 0.020 s, within the 0.028 s limit, so it
                                                                    // passes, while SS at 12.330 s gives 0.030 s and
                                                                    // fails.
                                                                    double TimeDifference = msg_PT_SS.dStartTime - msg_Cloak_New_EOP_REASON_FIELD.dStopTime;//re attach
                                                                    if (TimeDifference <= 0.028)
                                                                        mpp1_TP12_1_tTerminate_OBJ.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                        mpp1_TP12_1_tTerminate_OBJ.UpdateTestResult(TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mpp1_TP12_1_tTerminate_OBJ, msg_PT_SS.GlobalPktIndex, msg_Cloak_New_EOP_REASON_FIELD.dStopTime, msg_PT_SS.dStartTime,
                                                                        "Measured tTerminate at " + StaticHelpers.FormatTime(msg_PT_SS.dStartTime) +
                                    " is " + StaticHelpers.FormatTime(TimeDifference));
                                                                    testobj.AddTest(mpp1_TP12_1_tTerminate_OBJ);
                                                                }
                                                                else
                                                                {
                                                                    // Without that SS phase only tTerminate fails;
                                                                    // tCloak is still measured below.
                                                                    mpp1_TP12_1_tTerminate_OBJ.UpdateTestResult(TestResult.Failt);
                                                                    mpp1_TP12_1_tTerminate_OBJ.UpdateTestDesc("Detach after EOP/cloak was not found, Verify setup and rerun", -1);
                                                                    testobj.AddTest(mpp1_TP12_1_tTerminate_OBJ);
                                                                }
                                                                /*****tCloak check*****/
                                                                TimeDifference_EOP_OR_EOP_Cloak = prevEOP.dStartTime - msg_Cloak_New_EOP_REASON_FIELD.dStopTime;

                                                                // tCloak passes within 0.500 s plus or minus 0.025
                                                                // s: a response ending at 20.000 s and a ping EOP
                                                                // starting at 20.510 s gives 0.510 s, a pass, while
                                                                // 20.530 s gives 0.530 s, a fail.
                                                                if (TimeDifference_EOP_OR_EOP_Cloak >= 0.475 && TimeDifference_EOP_OR_EOP_Cloak <= 0.525)
                                                                    mpp1_TP12_1_tCloak_OBJ.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    mpp1_TP12_1_tCloak_OBJ.UpdateTestResult(TestResult.FAIL);
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mpp1_TP12_1_tCloak_OBJ, prevEOP,
                                                                    "Measured tCloak between EOP end time " + StaticHelpers.FormatTime(msg_Cloak_New_EOP_REASON_FIELD.dStopTime) +
                                                                    " and next EOP start time " + StaticHelpers.FormatTime(prevEOP.dStartTime) + " is " + StaticHelpers.FormatTime(TimeDifference_EOP_OR_EOP_Cloak));
                                                                testobj.AddTest(mpp1_TP12_1_tCloak_OBJ);
                                                            }
                                                            else
                                                            {
                                                                // Without a response message the interval is
                                                                // measured from the PT EOP's own stop time, and
                                                                // tTerminate is not checked for this cycle.
                                                                TimeDifference_EOP_OR_EOP_Cloak = prevEOP.dStartTime - msg_Cloak_New_EOP.dStopTime;
                                                                // In this branch the bounds are the same 0.475 to
                                                                // 0.525 second window used in the branch above.
                                                                if (TimeDifference_EOP_OR_EOP_Cloak >= 0.475 && TimeDifference_EOP_OR_EOP_Cloak <= 0.525)
                                                                    mpp1_TP12_1_tCloak_OBJ.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    mpp1_TP12_1_tCloak_OBJ.UpdateTestResult(TestResult.FAIL);
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mpp1_TP12_1_tCloak_OBJ, prevEOP.GlobalPktIndex, prevEOP.dStartTime, msg_Cloak_New_EOP.dStopTime,
                                                                    "Measured tCloak between EOP end time " + StaticHelpers.FormatTime(msg_Cloak_New_EOP.dStopTime) +
                                                                    " and next EOP start time " + StaticHelpers.FormatTime(prevEOP.dStartTime) + " is " + StaticHelpers.FormatTime(TimeDifference_EOP_OR_EOP_Cloak));
                                                                testobj.AddTest(mpp1_TP12_1_tCloak_OBJ);
                                                            }
                                                        }
                                                        else
                                                            break;
                                                    }
                                                    else
                                                        break;
                                                }
                                                else
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ.UpdateTestResult(TestResult.Failt);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ, msg_Cloak_EOP,
                                                "Cloak phase EOP packets with expected count not found, verify setup and rerun");
                                            testobj.AddTest(mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ);
                                        }
                                    }
                                    else
                                    {
                                        mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ.UpdateTestResult(TestResult.Failt);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ, msg_Cloak_EOP,
                                            "EOP packet doesn't contains Cloak:End of Charge " + StaticHelpers.FormatTime(msg_Cloak_EOP.dStartTime) + " ");
                                        testobj.AddTest(mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ);
                                    }

                                }
                                else
                                {
                                    mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ.UpdateTestResult(TestResult.Failt);
                                    mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ.UpdateTestDesc("EOP with Cloak/End of Charge was not found, verify setup and rerun", -1);
                                    testobj.AddTest(mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ);
                                }
                            }
                            else
                            {
                                mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ.UpdateTestResult(TestResult.Failt);
                                mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ.UpdateTestDesc("Cloak phase packets was not found, verify setup and rerun", -1);
                                testobj.AddTest(mpp1_TP12_1_EOP_Cloak_EndOf_Charge_OBJ);
                            }
                        }
                        else
                        {
                            // Reached when the delay field exists but its decoded value is not
                            // exactly 0.5.
                            mpp1_TP12_1_SRC_Cloakl_Delay_OBJ.UpdateTestResult(TestResult.Failt);
                            mpp1_TP12_1_SRC_Cloakl_Delay_OBJ.UpdateTestDesc("cloak delay low value was not set to 500ms, Verify setup and rerun", -1);
                            testobj.AddTest(mpp1_TP12_1_SRC_Cloakl_Delay_OBJ);
                        }
                    }
                    else
                    {
                        mpp1_TP12_1_SRC_Cloakl_Delay_OBJ.UpdateTestResult(TestResult.Failt);
                        mpp1_TP12_1_SRC_Cloakl_Delay_OBJ.UpdateTestDesc("SRQ/cloak packet was not found, Verify setup and rerun", -1);
                        testobj.AddTest(mpp1_TP12_1_SRC_Cloakl_Delay_OBJ);
                    }
                }
                else
                {
                    mpp1_TP12_1_SRC_Cloakl_Delay_OBJ.UpdateTestResult(TestResult.Failt);
                    mpp1_TP12_1_SRC_Cloakl_Delay_OBJ.UpdateTestDesc("Expected message sequence was not found, Verify setup and rerun", -1);
                    testobj.AddTest(mpp1_TP12_1_SRC_Cloakl_Delay_OBJ);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a null message read in the timing loop, is logged and
                // swallowed; results already added to testobj remain and the remaining cycles are
                // not checked.
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.Error,
                        "TD_1_8_5_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK --> ValidateSubtest()" + e);
            }
            return Result;
        }
        #endregion
    }
}
