/*
 * Runs and validates a three-condition MPP power-transfer check. For each condition the operator
 * is prompted to place the PTx at position (0,0), and the tester captures one message trace.
 * ExecuteTestcase drives the hardware through ObjComm and appends each captured trace to
 * qIvalidationhelpers. It moves on to the next condition only when the previous one was neither
 * skipped nor marked by a TestList entry containing "15W ± 5%". ValidateTest then reads the first
 * three traces in order. Condition A stores its PLAPX parameters in static QIHelper fields and its
 * offset in PPR_offset_A, conditions B and C compare against those stored values and record their
 * own offsets, and ValidateMaintest compares the three offsets. ExecuteTestcase and ValidateTest
 * must run in that order on the same instance, because the second reads only what the first
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using static QiDataResultsModel.CommonHelper;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    /// <summary>
    /// Test case for TD_1_12_2_1 that implements iTestCase. Its state lives in the comm object, the
    /// list of captured traces and the three PPR offset fields. ValidateTest therefore sees only
    /// what an earlier ExecuteTestcase on this same instance stored, plus the static QIHelper
    /// values written during validation.
    /// </summary>
    public class TD_1_12_2_1_MPP_PTX_FOD_MPLA_PARAM_CHECK : iTestCase
    {
        #region[Private Variables]

        /// <summary>
        /// _objComm holds the communication object. This object is thread specific to the individual test cases.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;


        /// <summary>
        /// _testObj holds the test data structure for holding test data and the results.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one QIvalidationhelper per finished condition, appended in the order A, B, C by
        /// ExecuteTestcase. ValidateTest reads entries 0, 1 and 2 by position, so the list index is
        /// the only link between a trace and its condition.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Offset recorded by ValidateConditionA as the negated offsetApplied of a type 0x1001
        /// assertion message; for example, an applied 120 becomes -120. The value -1 means not
        /// recorded, and ValidateMaintest compares nothing unless all three offset fields differ
        /// from -1. Nothing in this class resets the field after construction.
        /// </summary>
        private int PPR_offset_A = -1;
        /// <summary>
        /// Same rule for condition B, written only by ValidateConditionB. ValidateMaintest passes
        /// its first comparison when this value is strictly less than PPR_offset_A.
        /// </summary>
        private int PPR_offset_B = -1;
        /// <summary>
        /// Same rule for condition C, written only by ValidateConditionC. It is compared against
        /// PPR_offset_A only, never against PPR_offset_B.
        /// </summary>
        private int PPR_offset_C = -1;
        #endregion

        #region[Public Variables]
        /// <summary>
        /// TestCase - This is the wrapper for QiDataResultsModel.TestCaseDetails class which has the final test
        /// results. Each test case needs a separate instance of TestCaseDetails.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// ObjComm - This is the wrapper for QI_TesterCommCfg class which has the required functions to
        /// communicate to TPR hardware.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Traces shared between ExecuteTestcase, which appends to this list, and ValidateTest,
        /// which reads it by index. Replacing the list through the setter between the two calls
        /// changes which traces get validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        /// <summary>
        /// Default constructor for the TD_1_12_2_1_MPP_PTX_FOD_MPLA_PARAM_CHECK test case. This constructor is used when
        /// compliance tests are executed.
        /// </summary>
        public TD_1_12_2_1_MPP_PTX_FOD_MPLA_PARAM_CHECK()
        {
            // The comm object is fetched at construction, and every method below talks to the
            // hardware and the MPP helpers through it. The ObjComm setter can swap it before
            // ExecuteTestcase runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Because the list starts empty, the count check in ValidateTest reflects only traces
            // captured by this instance.
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// Runs up to three capture rounds. Each round prompts the operator to power-cycle and
        /// clear the PTx, starts the MPP run, resets and then sets the tester load, asks for
        /// placement at (0,0), waits for that condition's messages and stores the trace. A round
        /// runs only if the round before it stored a trace, so the list ends with zero to three new
        /// entries. The method always returns false; the outcome is carried in
        /// testCase.TestResultObject and in the list.
        /// </summary>
        public bool ExecuteTestcase()
        {
            // Never set to true, so both exits of the method return false.
            bool bReturn = false;          
            // This one coil type is used for the SET interaction, for every startTestCase_MPP call
            // and for every stored trace.
            CoilType coilType = CoilType.MPP_XCE_MidPower;
            // The service is started before the selection check, so the early return below has a
            // service to stop. Each path out of this method calls Stop_Service exactly once.
            ObjComm.Start_Service(testCase.TestId, null, false, 1000);

            // An unselected test stops the service and returns without any prompt or capture,
            // which leaves qIvalidationhelpers empty.
            if (testCase.TestResultObject.m_IsSelected == false)
            {
                ObjComm.Stop_Service(testCase.TestId, null, false);
                return bReturn;
            }

            // These two prompts ask for a power-off and removal, then a power-on with a clear
            // surface. They come before startTestCase_MPP so the run begins from that state, and
            // the same pair opens rounds B and C.
            FWAppObj.FWHost.ShowMessage("Please Power-OFF the PTx and remove PTx from TPR and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            // Starts round A's run. The three rounds pass identical arguments except the seventh,
            // which is 0 here, 1 for round B and 2 for round C.
            ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_ExecuteTestcase, true, true, null, 0, 0, false, true);

            //Start PLA validation for condition A
            bool popup = CommonHelper.Enable_Popup;
            // The current popup flag is saved and switched off for the load reset, the load set
            // and the placement prompt, then switched on again before the wait. Only round C puts
            // back the saved value instead of forcing true.
            CommonHelper.Enable_Popup = false;
            // The reset with CoilType.NoLoad comes before the SET with coilType. Rounds B and C
            // repeat the same pair in the same order.
            ObjComm.Pol_UserInteractions(TestAction.STAT_RESET, CoilType.NoLoad, true, true, true);
            ObjComm.Pol_UserInteractions(TestAction.SET, coilType, true, true, true);
            FWAppObj.FWHost.ShowMessage("Please click OK and Place the PTx on the TPR at Position (0,0) to start condition A", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            CommonHelper.Enable_Popup = true;
            // Waits for round A's messages, passing 600 and the current iFWmsupdateCount. The
            // label "A" names the condition, and each round supplies a new, empty StatusMessage.
            ObjComm.waitforvalidMsgs_1_12_2_1(testCase.TestResultObject, 600, ObjComm.iFWmsupdateCount, "A", new StatusMessage(new List<StatusMessageElement>(), 0));
            // CommonHelper.IsSkip_testCase is read only after the wait returns. When it is set,
            // the overall result is marked SKIPPED with a condition A description, no trace is
            // stored and no later round runs.
            if (CommonHelper.IsSkip_testCase)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at condition A", 1);
            }
            else if (!testCase.TestResultObject.TestList.Any(x => x.TestName.Contains("15W ± 5%")))
            {
                // Reached only when no TestList entry name contains "15W ± 5%". Such an entry
                // after any wait ends the sequence, and ValidateTest checks the same text and
                // returns at once. The trace returned by Getupdatedmsgs becomes entry 0, the one
                // ValidateConditionA reads.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));

                //Start PLA validation for condition B
                FWAppObj.FWHost.ShowMessage("Please Power-OFF the PTx and remove PTx from TPR and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                // The seventh argument is 1 here; every other argument matches round A's call.
                ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_ExecuteTestcase, true, true, null, 1, 0, false, true);
                CommonHelper.Enable_Popup = false;
                ObjComm.Pol_UserInteractions(TestAction.STAT_RESET, CoilType.NoLoad, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.SET, coilType, true, true, true);
                FWAppObj.FWHost.ShowMessage("Please click OK and Place the PTx on the TPR at Position (0,0) to start condition B", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                CommonHelper.Enable_Popup = true;
                // Same wait as in round A, labelled "B". A skip at this point marks the result
                // SKIPPED with a condition B description and stops before round C.
                ObjComm.waitforvalidMsgs_1_12_2_1(testCase.TestResultObject, 600, ObjComm.iFWmsupdateCount, "B", new StatusMessage(new List<StatusMessageElement>(), 0));
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at condition B", 2);
                }
                else if (!testCase.TestResultObject.TestList.Any(x => x.TestName.Contains("15W ± 5%")))
                {
                    // Stored as entry 1, which ValidateConditionB reads.
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));

                    //Start PLA validation for condition C
                    FWAppObj.FWHost.ShowMessage("Please Power-OFF the PTx and remove PTx from TPR and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    // The seventh argument is 2 for round C; every other argument is unchanged.
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_ExecuteTestcase, true, true, null, 2, 0, false, true);
                    CommonHelper.Enable_Popup = false;
                    ObjComm.Pol_UserInteractions(TestAction.STAT_RESET, CoilType.NoLoad, true, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.SET, coilType, true, true, true);
                    FWAppObj.FWHost.ShowMessage("Please click OK and Place the PTx on the TPR at Position (0,0) to start condition C", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    // Round C restores the flag value saved before round A rather than forcing
                    // true.
                    CommonHelper.Enable_Popup = popup;
                    // Last wait, labelled "C". A skip here leaves only two traces, which is fewer
                    // than the count check in ValidateTest needs.
                    ObjComm.waitforvalidMsgs_1_12_2_1(testCase.TestResultObject, 600, ObjComm.iFWmsupdateCount, "C", new StatusMessage(new List<StatusMessageElement>(), 0));
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at condition C", 3);
                    }
                    else if (!testCase.TestResultObject.TestList.Any(x => x.TestName.Contains("15W ± 5%")))
                    {
                        // Stored as entry 2, which ValidateConditionC reads. Only this path
                        // produces the three entries that ValidateTest needs for a full
                        // validation.
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
                    }
                }
            }
            // Runs on every path past the selection check, whether all three rounds stored traces
            // or an earlier round was skipped.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bReturn;
        }

        /// <summary>
        /// Validates the stored traces. It returns at once, adding no result, when any TestList
        /// entry name contains "15W ± 5%". With three or more traces it validates conditions A, B
        /// and C from entries 0, 1 and 2, then compares their offsets. With fewer traces it marks
        /// the whole result ValidationFail. It always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool bReturn = false;
            if (testCase.TestResultObject.TestList.Any(x => x.TestName.Contains("15W ± 5%"))) return bReturn;
            // The count must be at least 3, and traces beyond the third are ignored. With two
            // traces, as after a skip at condition C, the else branch runs.
            if (qIvalidationhelpers.Count > 2)
            {
                // The call order matters. ValidateConditionA writes QIHelper.alphaFM, alphaFM_DC
                // and g_Coil_tx as well as PPR_offset_A, and ValidateConditionB,
                // ValidateConditionC and ValidateMaintest all read them. Calling B or C first
                // would compare against whatever those static fields held before.
                this.ValidateConditionA(testCase.TestResultObject, qIvalidationhelpers[0]);
                this.ValidateConditionB(testCase.TestResultObject, qIvalidationhelpers[1]);
                this.ValidateConditionC(testCase.TestResultObject, qIvalidationhelpers[2]);
                // Runs after all three conditions, so each PPR offset field has had its chance to
                // be written. Any field still at -1 makes this step fail the overall result.
                this.ValidateMaintest(testCase.TestResultObject);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ValidationFail);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bReturn;
        }

        /// <summary>
        /// Validates condition A's trace and records the reference values. It takes the
        /// power-transfer phase from GetMaxPhaseMsgs and the negotiation phase before it, then
        /// checks the BSUT-category and PTX-category 0xFF7800 packets in that negotiation phase. In
        /// the power-transfer phase it checks control stabilization, the rectified voltage, the
        /// 14.25 VRECT threshold and the 0xAAE8 response used to capture PPR_offset_A. Every child
        /// result goes under a "Condition A" parent added to testobj. The method returns false on
        /// every path.
        /// </summary>
        public bool ValidateConditionA(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bReturn = false;
            QITestResult ParentTest = null;
            QITestResult EstablishComm = null;
            QITestResult PLA_Packet_alphaFM = null;
            QITestResult PLA_Packet_alphaFM_DC = null;
            QITestResult PLA_Packet_g_Coil_tx = null;
            QITestResult gCoil_Rx_packet = null;
            QITestResult PtPhase_Power14W = null;
            QITestResult MPPRecord_offset_A = null;
            QITestResult NAK_Response_PLA = null;
            //Added to validate general validations as there is no special validation
            QITestResult CtrlTestIdeal = null;
            QITestResult Vrect_Iout_Assertions = null;
            // The parent has ten possible children. Each child is added to ParentTest only on the
            // branches that touch it, so a trace that fails early yields a parent with a single
            // child such as EstablishComm.
            ParentTest = new QITestResult("TD_1_12_2_1 : Condition A", 0);
            EstablishComm = new QITestResult("TD_1_12_2_1 : Establish communication with BSUT", 1);
            PLA_Packet_alphaFM = new QITestResult("TD_1_12_2_1 : Record TPR's PLAPX packet_alphaFM", 2);
            PLA_Packet_alphaFM_DC = new QITestResult("TD_1_12_2_1 : Record TPR's PLAPX packet_alphaFM_DC", 3);
            PLA_Packet_g_Coil_tx = new QITestResult("TD_1_12_2_1 : Record TPR's PLAPX packet_g_Coil_tx", 4);
            gCoil_Rx_packet = new QITestResult("TD_1_12_2_1 : Record PTx gCoil_Rx", 5);
            // Despite its variable name, this result holds the check for a 0xFF5801 packet with a
            // VRECT value above 14.25, under the 15W power title.
            PtPhase_Power14W = new QITestResult("TD_1_12_2_1 : Verify PTphase 15W power", 6);
            MPPRecord_offset_A = new QITestResult("TD_1_12_2_1 : Record PPR_Offset_A", 7);
            NAK_Response_PLA = new QITestResult("TD_1_12_2_1 : Verify NAK response for PLAX packet", 8);

            //Added to validate general validations as there is no special validation
            CtrlTestIdeal = new QITestResult("TD_1_12_2_1 : Verify Control Stabilized", 9);
            Vrect_Iout_Assertions = new QITestResult("TD_1_12_2_1 : Verify Vrect 14V", 10);

            // Receives an out value from GetStableRectifiedValues_during_XCE that nothing reads
            // afterwards.
            double temp1;
            // Any exception in the body is logged and swallowed. ParentTest is then never added to
            // testobj, so condition A leaves no results at all, although QIHelper fields written
            // before the throw keep their new values.
            try
            {
                // The power-transfer phase is picked by GetMaxPhaseMsgs with MsgType.CEP. Its
                // index anchors both the negotiation-phase lookup and the Stabilized_Hold fallback
                // further down. A null phase fails EstablishComm with the power-transfer message.
                var ptPhase = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.Power_transfer_Phase, MsgType.CEP);
                if (ptPhase != null)
                {
                    // The negotiation phase preceding the power-transfer phase by index. The PLAPX
                    // packets are searched for only within this phase.
                    var negotiationPhase = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ptPhase.index);
                    if (negotiationPhase != null)
                    {
                        //1.validate PLAPX packet
                        QIMsg PLA_packet_A = negotiationPhase.qIMsgs.Find(x => (int)x.msgType == 0xFF7800 && x.msgCategory == MsgCategory.BSUT);
                        // The packet just searched for is the first 0xFF7800 message of category
                        // BSUT in the negotiation phase. If it is absent, only the alphaFM result
                        // is added, as a failure. The QIHelper fields then keep whatever values
                        // they already held, and conditions B and C compare against those.
                        if (PLA_packet_A != null)
                        {
                            QIMsgElement alphaFM = PLA_packet_A.iMsgElements.GetMsgElement(MsgDecodedEnum.Alpha_FM);
                            QIMsgElement alphaFM_DC = PLA_packet_A.iMsgElements.GetMsgElement(MsgDecodedEnum.alphaFMDC);
                            QIMsgElement g_Coil_Tx = PLA_packet_A.iMsgElements.GetMsgElement(MsgDecodedEnum.gCoilTx);
                            // All three parameter results are mapped to the same packet. Only the
                            // alphaFM result carries timestamp text, formatted in milliseconds.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA_Packet_alphaFM, PLA_packet_A, "TPR initiated PLAPX packet at " + StaticHelpers.FormatTime(PLA_packet_A.dStartTime, Units.MILLI));
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA_Packet_alphaFM_DC, PLA_packet_A);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA_Packet_g_Coil_tx, PLA_packet_A);

                            if (alphaFM != null)
                            {                           
                                // The value is stored in a static QIHelper field before the -1
                                // check. Conditions B and C therefore compare against it even when
                                // this result fails.
                                QIHelper.alphaFM = alphaFM.ParamValue;
                                // A ParamValue of -1 is treated as not found. On a pass, the
                                // description shows the raw ParamValue and the value that
                                // EcoSystemParameterAlphaFMDC_GcoilRxTx derives from it for
                                // Alpha_FM.
                                if (QIHelper.alphaFM != -1)
                                {
                                    PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationPass);
                                    PLA_Packet_alphaFM.UpdateTestDesc(String.Format("Recorded AlphaFM data is {0} (decoded raw data value : {1})",
                                        alphaFM.ParamValue,
                                        ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(alphaFM.ParamValue, MsgDecodedEnum.Alpha_FM)));
                                }
                                else
                                {
                                    PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationFail);
                                    PLA_Packet_alphaFM.UpdateTestDesc("AlphaFM data not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                // With no Alpha_FM element, QIHelper.alphaFM is left unchanged
                                // rather than set to -1.
                                PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationFail);
                                PLA_Packet_alphaFM.UpdateTestDesc("AlphaFM data not found, verify setup and rerun");
                            }
                            ParentTest.AddTest(PLA_Packet_alphaFM);
                            // Same pattern for alphaFM_DC, which is stored into
                            // QIHelper.alphaFM_DC for the later conditions. A missing element
                            // leaves that field unchanged.
                            if (alphaFM_DC != null)
                            {
                                QIHelper.alphaFM_DC = alphaFM_DC.ParamValue;
                                if (QIHelper.alphaFM_DC != -1)
                                {
                                    PLA_Packet_alphaFM_DC.UpdateTestResult(TestResult.ValidationPass);
                                    PLA_Packet_alphaFM_DC.UpdateTestDesc(String.Format("Recorded AlphaFM_DC data is {0} (decoded raw data value : {1})",
                                        alphaFM_DC.ParamValue,
                                        ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(alphaFM_DC.ParamValue, MsgDecodedEnum.alphaFMDC)));
                                }
                                else
                                {
                                    PLA_Packet_alphaFM_DC.UpdateTestResult(TestResult.ValidationFail);
                                    PLA_Packet_alphaFM_DC.UpdateTestDesc("AlphaFM_DC data not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                PLA_Packet_alphaFM_DC.UpdateTestResult(TestResult.ValidationFail);
                                PLA_Packet_alphaFM_DC.UpdateTestDesc("AlphaFM_DC data not found, verify setup and rerun");
                            }
                            ParentTest.AddTest(PLA_Packet_alphaFM_DC);
                            // Same pattern for g_Coil_Tx. Condition B derives its expected value
                            // from this stored value through getCoilValueInPLAPPacket, while
                            // condition C compares against the stored value unchanged.
                            if (g_Coil_Tx != null)
                            {
                                QIHelper.g_Coil_tx = g_Coil_Tx.ParamValue;
                                if (QIHelper.g_Coil_tx != -1)
                                {
                                    PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationPass);
                                    PLA_Packet_g_Coil_tx.UpdateTestDesc(String.Format("Recorded g_Coil_tx data is {0}  (decoded raw data value :  {1} )",
                                   g_Coil_Tx.ParamValue,
                                   ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(g_Coil_Tx.ParamValue, MsgDecodedEnum.gCoilTx)));
                                }
                                else
                                {
                                    PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationFail);
                                    PLA_Packet_g_Coil_tx.UpdateTestDesc("g_Coil_tx data not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationFail);
                                PLA_Packet_g_Coil_tx.UpdateTestDesc("g_Coil_Tx data not found, verify setup and rerun");
                            }
                            ParentTest.AddTest(PLA_Packet_g_Coil_tx);

                        }
                        else
                        {
                            // Without the BSUT packet, only the alphaFM failure is reported. The
                            // alphaFM_DC and g_Coil_tx results are never added to the tree on this
                            // path.
                            PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationFail);
                            PLA_Packet_alphaFM.UpdateTestDesc("Tester unable to send PLAPX packet, verify setup and rerun");
                            ParentTest.AddTest(PLA_Packet_alphaFM);
                        }
                        //2.verify gCoil_Rx matches the PLAPX packet
                        QIMsg PLA_packet_A1 = negotiationPhase.qIMsgs.Find(x => (int)x.msgType == 0xFF7800 && x.msgCategory == MsgCategory.PTX);

                        // The search above is for the first 0xFF7800 message of category PTX in
                        // the same negotiation phase. Its presence alone passes the result; its
                        // gCoilRx value is only reported, never compared with anything.
                        if (PLA_packet_A1 != null)
                        {
                            gCoil_Rx_packet.UpdateTestResult(TestResult.ValidationPass);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gCoil_Rx_packet, PLA_packet_A1, "Received PLAPX at " + StaticHelpers.FormatTime(PLA_packet_A1.dStartTime, Units.MILLI));
                            // The description pairs the raw gCoilRx ParamValue with the value
                            // EcoSystemParameterAlphaFMDC_GcoilRxTx derives from it.
                            gCoil_Rx_packet.UpdateTestDesc(String.Format("Recorded gCoil_Rx data is {0} (decoded raw data value : {1})",
                                PLA_packet_A1.iMsgElements.GetMsgElement(MsgDecodedEnum.gCoilRx).ParamValue,
                                ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(PLA_packet_A1.iMsgElements.GetMsgElement(MsgDecodedEnum.gCoilRx).ParamValue, MsgDecodedEnum.gCoilRx)));
                            ParentTest.AddTest(gCoil_Rx_packet);
                        }
                        else
                        {
                            gCoil_Rx_packet.UpdateTestResult(TestResult.ValidationFail);
                            gCoil_Rx_packet.UpdateTestDesc("Couldn't capture PTx PLAPX packet");
                            ParentTest.AddTest(gCoil_Rx_packet);
                        }

                        //3.Get a defenite control phase, Verify if setpoint is reached or not
                        var msgPLAPackets = ptPhase.qIMsgs.FindAll(x => (int)x.msgType == 0xFF5801);
                        // msgPLAPackets holds every 0xFF5801 message of the power-transfer phase,
                        // in list order. If there are none, the NAK result fails with a
                        // tester-side message and all remaining checks are skipped.
                        if (msgPLAPackets.Count > 0)
                        {
                            //Pick XCE Ideal control state
                            AssersionMsg mppXceIdeal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgPLAPackets.First().dStartTime && (int)x.msgType == 0x1002);
                            // mppXceIdeal is the first assertion message, in list order, of type
                            // 0x1002 whose start time is strictly after the first 0xFF5801
                            // packet's start time. Every later step anchors on its start time.
                            if (mppXceIdeal != null)
                            {
                                CtrlTestIdeal.UpdateTestResult(TestResult.ValidationPass);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CtrlTestIdeal, mppXceIdeal, "Control Stabilized at " + StaticHelpers.FormatTime(mppXceIdeal.dStartTime, Units.MILLI));
                                ParentTest.AddTest(CtrlTestIdeal);

                                //Vrect assertion
                                var PtIdealMsgs = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(ptPhase.qIMsgs, mppXceIdeal);
                                // PtIdealMsgs comes from Get_XCEpkt_before_xcevIdealAssertion for
                                // the stabilization assertion. Its start time drives the
                                // rectified-value lookup, and its GlobalPktIndex is used for the
                                // result mapping.
                                if (PtIdealMsgs != null)
                                {
                                    // The g_Coil_tx entry is set to pass when this packet exists,
                                    // unless the parameter packet check above failed it.
                                    if (PLA_Packet_g_Coil_tx.TestResult != TestResult.ValidationFail) PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationPass);
                                    double temp2 = -1, dVrect = -1, dPwrStart = -1, dPwrDuration = -1;
                                    // Of the five outputs, the first is the rectified voltage
                                    // checked below. dPwrStart and dPwrDuration give the window
                                    // the result is mapped to, from dPwrStart to dPwrStart plus
                                    // dPwrDuration.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(PtIdealMsgs.dStartTime, out dVrect, out temp2, out temp1, out dPwrStart, out dPwrDuration);

                                    double dVminRect = -1, dVmaxRect = -1;
                                    // The limits come from getMinAndMaxVoltageLimit for 14, and
                                    // the check below is inclusive at both ends.
                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(14, out dVminRect, out dVmaxRect);

                                    if (dVrect >= dVminRect && dVrect <= dVmaxRect) Vrect_Iout_Assertions.UpdateTestResult(TestResult.ValidationPass);
                                    else Vrect_Iout_Assertions.UpdateTestResult(TestResult.ValidationFail);
                                    // The measured value uses the format "##.###", so 14.1234 is
                                    // shown as "14.123".
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrect_Iout_Assertions, PtIdealMsgs.GlobalPktIndex, dPwrStart, dPwrStart + dPwrDuration, " Measured Vrect is " + dVrect.ToString("##.###") + "V");
                                }
                                else
                                {
                                    // A missing XCE packet fails the Vrect result. The result is
                                    // added to the tree on either branch.
                                    Vrect_Iout_Assertions.UpdateTestResult(TestResult.ValidationFail);
                                    Vrect_Iout_Assertions.UpdateTestDesc("XCE packet not found at power transfer stabilizing");
                                }
                                ParentTest.AddTest(Vrect_Iout_Assertions);

                                //Check for 14V
                                QIMsg mppPLA_14w = msgPLAPackets.Find(x => x.iMsgElements.GetMsgElement(MsgDecodedEnum.VRECT).DecodedVal > 14.25);
                                // The search above finds the first 0xFF5801 packet anywhere in the
                                // list whose VRECT decoded value exceeds 14.25; conditions B and C
                                // also require it to start after mppXceIdeal. A value of exactly
                                // 14.25 does not count. Failing here skips the whole offset
                                // capture, which leaves PPR_offset_A at -1.
                                if (mppPLA_14w == null)
                                {
                                    PtPhase_Power14W.UpdateTestResult(TestResult.ValidationFail);
                                    PtPhase_Power14W.UpdateTestDesc("BSUT failed to regulate to 15W, verify setup and rerun");
                                    ParentTest.AddTest(PtPhase_Power14W);

                                }
                                else
                                {
                                    PtPhase_Power14W.UpdateTestResult(TestResult.ValidationPass);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PtPhase_Power14W, mppPLA_14w, "Regulated to 15W at " + StaticHelpers.FormatTime(mppPLA_14w.dStartTime, Units.MILLI));
                                    ParentTest.AddTest(PtPhase_Power14W);

                                    //Assuming this is a valid PLA packet!
                                    foreach (var PLA1 in msgPLAPackets)
                                    {
                                        // The loop scans 0xFF5801 packets that start after
                                        // mppXceIdeal, in list order. It stops at the first one
                                        // whose GetQImessageResponse lookup with control_error
                                        // returns a message of type 0xAAE8, so later responses are
                                        // never examined.
                                        if (PLA1.dStartTime > mppXceIdeal.dStartTime)
                                        {
                                            var msgRespPLA = ObjComm.obj_MPPhelper.GetQImessageResponse(ptPhase.qIMsgs, PLA1, MsgDecodedEnum.control_error);
                                            if (msgRespPLA != null)
                                            {
                                                if ((int)msgRespPLA.msgType == 0xAAE8)
                                                {
                                                    //Capture Offsets here
                                                    var offsets = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgRespPLA.dStartTime && (int)x.msgType == 0x1001);
                                                    // offsets holds every type 0x1001 assertion message
                                                    // that starts before the response, and the last one
                                                    // in list order supplies the value. For example,
                                                    // offsetApplied 300 gives PPR_offset_A = -300 and
                                                    // the text "Recorded PPR_offset_A : -300mW".
                                                    if (offsets.Count > 0)
                                                    {
                                                        var lastoffset = offsets.Last();
                                                        PPR_offset_A = lastoffset.offsetApplied * -1;
                                                        MPPRecord_offset_A.TestResult = TestResult.ValidationPass;
                                                        MPPRecord_offset_A.UpdateTestDesc("Recorded PPR_offset_A : " + PPR_offset_A + "mW");
                                                    }
                                                    else
                                                    {
                                                        // With no earlier 0x1001 message, PPR_offset_A stays
                                                        // at -1, so the Stabilized_Hold fallback below still
                                                        // runs.
                                                        MPPRecord_offset_A.TestResult = TestResult.ValidationFail;
                                                        MPPRecord_offset_A.UpdateTestDesc("TPR unable to apply offsets");
                                                    }
                                                    ParentTest.AddTest(MPPRecord_offset_A);

                                                    // Finding the 0xAAE8 response is what passes the NAK
                                                    // result, whether or not an offset was found. The
                                                    // description prints the msgType and its time in
                                                    // milliseconds.
                                                    NAK_Response_PLA.TestResult = TestResult.ValidationPass;
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NAK_Response_PLA, msgRespPLA,
                                                        String.Format("{0} Response message found at {1}", msgRespPLA.msgType, StaticHelpers.FormatTime(msgRespPLA.dStartTime, Units.MILLI)));
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    //Find offset from final phase
                                    if (PPR_offset_A == -1)
                                    {
                                        // This fallback runs when the scan recorded no offset. The
                                        // NAK result fails only if the scan never passed it, and
                                        // it is added to the tree here.
                                        if (NAK_Response_PLA.TestResult != TestResult.ValidationPass)
                                        {
                                            NAK_Response_PLA.TestResult = TestResult.ValidationFail;
                                            NAK_Response_PLA.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ParentTest.AddTest(NAK_Response_PLA);
                                        // The fallback finds the Stabilized_Hold phase through
                                        // GetExpectedQIphase, starting from the power-transfer
                                        // index. It takes the last 0x1001 assertion message that
                                        // starts before that phase's final message. If either the
                                        // phase or such a message is missing, the offset stays at
                                        // -1.
                                        var expectedQIphase = ObjComm.objhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Stabilized_Hold, ptPhase.index);
                                        if (expectedQIphase != null)
                                        {
                                            var offsets = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < expectedQIphase.qIMsgs.Last().dStartTime && (int)x.msgType == 0x1001);
                                            if (offsets.Count > 0)
                                            {
                                                PPR_offset_A = offsets.Last().offsetApplied * -1;
                                                MPPRecord_offset_A.TestResult = TestResult.ValidationPass;
                                                MPPRecord_offset_A.UpdateTestDesc("Recorded PPR_offset_A : " + PPR_offset_A + "mW");
                                                ParentTest.AddTest(MPPRecord_offset_A);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When the offset was already set on entry, the NAK result
                                        // fails only if it was never touched, and FieldNA marks an
                                        // untouched result here.
                                        if (NAK_Response_PLA.TestResult == TestResult.FieldNA)
                                        {
                                            NAK_Response_PLA.TestResult = TestResult.ValidationFail;
                                            NAK_Response_PLA.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ParentTest.AddTest(NAK_Response_PLA);
                                    }

                                    // FieldNA still on the offset result means neither the scan
                                    // nor the fallback wrote it. It is then set to
                                    // default(TestResult), the enum's zero value, with a "not
                                    // received" description, rather than to ValidationFail.
                                    if (MPPRecord_offset_A.TestResult == TestResult.FieldNA)
                                    {
                                        MPPRecord_offset_A.TestResult = default(TestResult);
                                        MPPRecord_offset_A.UpdateTestDesc("coefficient for condition A is not received");
                                        ParentTest.AddTest(MPPRecord_offset_A);
                                    }
                                }
                            }
                            else
                            {
                                // No stabilization assertion was found after the first 0xFF5801
                                // packet. The Vrect, 15W, offset and NAK checks are all skipped,
                                // so PPR_offset_A stays at -1.
                                CtrlTestIdeal.UpdateTestResult(TestResult.ValidationFail);
                                CtrlTestIdeal.UpdateTestDesc("Control Not stabilized");
                                ParentTest.AddTest(CtrlTestIdeal);
                            }
                        }
                        else
                        {
                            // With no 0xFF5801 packets at all, this failure is the only result
                            // added after the negotiation checks.
                            NAK_Response_PLA.UpdateTestResult(TestResult.ValidationFail);
                            NAK_Response_PLA.UpdateTestDesc("Tester unable to send PLA packets, verify setup and rerun");
                            ParentTest.AddTest(NAK_Response_PLA);
                        }
                    }
                    else
                    {
                        // No negotiation phase precedes the power-transfer phase, so no packet
                        // check runs and the QIHelper fields keep their previous values.
                        EstablishComm.UpdateTestResult(TestResult.ValidationFail);
                        EstablishComm.UpdateTestDesc("BSUT failed to enter 360KHz Negotiation phase");
                        ParentTest.AddTest(EstablishComm);
                    }
                }
                else
                {
                    EstablishComm.UpdateTestResult(TestResult.ValidationFail);
                    EstablishComm.UpdateTestDesc("BSUT failed to enter 360KHz Power transfer phase");
                    ParentTest.AddTest(EstablishComm);
                }
                // Reached on every path that throws no exception, so the parent is attached once
                // per call.
                testobj.AddTest(ParentTest);
            }
            catch (Exception ex)
            {
                // The log entry carries the test id and the text ValidateSubtest(). The method
                // still returns false, and ValidateTest goes on to the next condition.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bReturn;
        }

        /// <summary>
        /// Validates condition B against condition A's stored values. The flow matches
        /// ValidateConditionA with three differences in the BSUT packet check. alphaFM and
        /// alphaFM_DC must equal QIHelper.alphaFM and QIHelper.alphaFM_DC exactly, and g_Coil_Tx
        /// must equal the value getCoilValueInPLAPPacket derives from QIHelper.g_Coil_tx. This
        /// method writes PPR_offset_B and never changes the QIHelper fields.
        /// </summary>
        public bool ValidateConditionB(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bReturn = false;
            QITestResult ParentTest = null;
            QITestResult EstablishComm = null;
            QITestResult PLA_Packet_alphaFM = null;
            QITestResult PLA_Packet_alphaFM_DC = null;
            QITestResult PLA_Packet_g_Coil_tx = null;
            QITestResult gCoil_Rx_packet = null;
            QITestResult PtPhase_Power14W = null;
            QITestResult NAK_Response_PLA = null;
            QITestResult MPPRecord_offset_B = null;
            //Added to validate general validations as there is no special validation
            QITestResult CtrlTestIdeal = null;
            QITestResult Vrect_Iout_Assertions = null;
            ParentTest = new QITestResult("TD_1_12_2_1 : Condition B", 0);
            EstablishComm = new QITestResult("TD_1_12_2_1 : Establish communication with BSUT", 1);

            PLA_Packet_alphaFM = new QITestResult("TD_1_12_2_1 : Verify TPR's PLAPX packet_alphaFM", 2);
            PLA_Packet_alphaFM_DC = new QITestResult("TD_1_12_2_1 : Verify TPR's PLAPX packet_alphaFM_DC", 3);
            PLA_Packet_g_Coil_tx = new QITestResult("TD_1_12_2_1 : Verify TPR's PLAPX packet_g_Coil_tx", 4);
            // The names and titles here are crossed relative to condition A. gCoil_Rx_packet
            // carries the "PTphase 15W power" result and PtPhase_Power14W the "PTx gCoil_Rx"
            // result, and the code below uses each one for what its title says.
            gCoil_Rx_packet = new QITestResult("TD_1_12_2_1 : Verify PTphase 15W power", 5);
            PtPhase_Power14W = new QITestResult("TD_1_12_2_1 : Verify PTx gCoil_Rx", 6);
            NAK_Response_PLA = new QITestResult("TD_1_12_2_1 : Verify NAK response for PLAX packet", 7);
            MPPRecord_offset_B = new QITestResult("TD_1_12_2_1 : Record PPR_Offset_B", 8);
            //Added to validate general validations as there is no special validation
            CtrlTestIdeal = new QITestResult("TD_1_12_2_1 : Verify Control Stabilized", 9);
            Vrect_Iout_Assertions = new QITestResult("TD_1_12_2_1 : Verify Vrect 14V", 10);

            // Receives an out value that nothing reads afterwards, as in condition A.
            double temp1;
            try
            {
                // Phase lookups work as in condition A, and the same null cases fail
                // EstablishComm.
                var ptPhase = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.Power_transfer_Phase, MsgType.CEP);
                if (ptPhase != null)
                {
                    var negotiationPhase = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ptPhase.index);
                    if (negotiationPhase != null)
                    {
                        //1.validate PLAPX packet
                        QIMsg PLA_packet_A = negotiationPhase.qIMsgs.Find(x => (int)x.msgType == 0xFF7800 && x.msgCategory == MsgCategory.BSUT);
                        // Refers to the first BSUT-category 0xFF7800 packet of the negotiation
                        // phase. Here all three results are evaluated first and added together
                        // afterwards, and their mappings carry no timestamp text.
                        if (PLA_packet_A != null)
                        {
                            QIMsgElement alphaFM = PLA_packet_A.iMsgElements.GetMsgElement(MsgDecodedEnum.Alpha_FM);
                            QIMsgElement alphaFM_DC = PLA_packet_A.iMsgElements.GetMsgElement(MsgDecodedEnum.alphaFMDC);
                            QIMsgElement gCoil_Tx = PLA_packet_A.iMsgElements.GetMsgElement(MsgDecodedEnum.gCoilTx);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA_Packet_alphaFM, PLA_packet_A);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA_Packet_alphaFM_DC, PLA_packet_A);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA_Packet_g_Coil_tx, PLA_packet_A);
                            if (alphaFM != null)
                            {
                                // Requires exact equality with the value condition A stored in
                                // QIHelper.alphaFM. The failure text shows both the recorded and
                                // the expected value.
                                if (alphaFM.ParamValue == QIHelper.alphaFM)
                                {
                                    PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationPass);
                                    PLA_Packet_alphaFM.UpdateTestDesc(String.Format("Recorded AlphaFM data is {0} (decoded raw data value : {1})",
                                    alphaFM.ParamValue,
                                    ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(alphaFM.ParamValue, MsgDecodedEnum.Alpha_FM)));
                                }
                                else
                                {
                                    PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationFail);
                                    PLA_Packet_alphaFM.UpdateTestDesc(String.Format("Recored AlphaFM data is ({0}) , expected value ({1})", alphaFM.ParamValue, QIHelper.alphaFM));
                                }                            
                            }
                            else
                            {
                                PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationFail);
                                PLA_Packet_alphaFM.UpdateTestDesc("AlphaFM data not found, verify setup and rerun");
                            }
                            if (alphaFM_DC != null)
                            {
                                // Same exact comparison for alphaFM_DC against
                                // QIHelper.alphaFM_DC.
                                if (alphaFM_DC.ParamValue == QIHelper.alphaFM_DC)
                                {
                                    PLA_Packet_alphaFM_DC.UpdateTestResult(TestResult.ValidationPass);
                                    PLA_Packet_alphaFM_DC.UpdateTestDesc(String.Format("Recorded AlphaFM_DC data is {0}  (decoded raw data value : {1})",
                                   alphaFM_DC.ParamValue,
                                   ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(alphaFM_DC.ParamValue, MsgDecodedEnum.alphaFMDC)));
                                }
                                else
                                {
                                    PLA_Packet_alphaFM_DC.UpdateTestResult(TestResult.ValidationFail);
                                    PLA_Packet_alphaFM_DC.UpdateTestDesc(String.Format("Recored AlphaFM_DC data is ({0}) , expected value ({1})", alphaFM_DC.ParamValue, QIHelper.alphaFM_DC));
                                }                            
                            }
                            else
                            {
                                PLA_Packet_alphaFM_DC.UpdateTestResult(TestResult.ValidationFail);
                                PLA_Packet_alphaFM_DC.UpdateTestDesc("AlphaFM_DC data not found, verify setup and rerun");
                            }
                            if (gCoil_Tx != null)
                            {
                                // The expected value is not the stored g_Coil_tx itself but the
                                // result getCoilValueInPLAPPacket gives for it. The failure text
                                // prints that derived value.
                                int gCoilTx_8bit = ObjComm.obj_MPPhelper.getCoilValueInPLAPPacket(QIHelper.g_Coil_tx);
                                if (gCoil_Tx.ParamValue == gCoilTx_8bit)
                                {
                                    PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationPass);
                                    PLA_Packet_g_Coil_tx.UpdateTestDesc(String.Format("Recorded g_Coil_tx data is {0} (decoded raw data value : {1})",
                               gCoil_Tx.ParamValue,
                               ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(gCoil_Tx.ParamValue, MsgDecodedEnum.gCoilTx)));
                                }
                                else
                                {
                                    PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationFail);
                                    PLA_Packet_g_Coil_tx.UpdateTestDesc(String.Format("Recored g_Coil_Tx data is {0} , expected value ( {1})", gCoil_Tx.ParamValue, gCoilTx_8bit));
                                }
                            }
                            else
                            {
                                PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationFail);
                                PLA_Packet_g_Coil_tx.UpdateTestDesc("g_Coil_Tx data not found, verify setup and rerun");
                            }

                            ParentTest.AddTest(PLA_Packet_alphaFM);
                            ParentTest.AddTest(PLA_Packet_alphaFM_DC);
                            ParentTest.AddTest(PLA_Packet_g_Coil_tx);
                        }
                        else
                        {
                            // Without the BSUT packet, only the alphaFM failure is added, and the
                            // alphaFM_DC and g_Coil_tx results stay out of the tree.
                            PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationFail);
                            PLA_Packet_alphaFM.UpdateTestDesc("PLAPX packet not found, verify setup and rerun");
                            ParentTest.AddTest(PLA_Packet_alphaFM);
                        }
                        //2.verify gCoil_Rx matches the PLAPX packet
                        QIMsg PLA_packet_B = negotiationPhase.qIMsgs.Find(x => (int)x.msgType == 0xFF7800 && x.msgCategory == MsgCategory.PTX);
                        // Refers to the first PTX-category 0xFF7800 packet. Its presence passes
                        // the gCoil_Rx result, which is held here in PtPhase_Power14W, and its
                        // gCoilRx value is only reported.
                        if (PLA_packet_B != null)
                        {
                            PtPhase_Power14W.UpdateTestResult(TestResult.ValidationPass);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PtPhase_Power14W, PLA_packet_B, "Received PLAPX at " + StaticHelpers.FormatTime(PLA_packet_B.dStartTime, Units.MILLI));
                            PtPhase_Power14W.UpdateTestDesc(String.Format("Recorded gCoil_Rx data is {0} (decoded raw data value : {1})",
                                PLA_packet_B.iMsgElements.GetMsgElement(MsgDecodedEnum.gCoilRx).ParamValue,
                                ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(PLA_packet_B.iMsgElements.GetMsgElement(MsgDecodedEnum.gCoilRx).ParamValue, MsgDecodedEnum.gCoilRx)));
                            ParentTest.AddTest(PtPhase_Power14W);
                        }
                        else
                        {
                            PtPhase_Power14W.UpdateTestResult(TestResult.ValidationFail);
                            PtPhase_Power14W.UpdateTestDesc("Couldn't capture PTx PLAPX packet");
                            ParentTest.AddTest(PtPhase_Power14W);
                        }
                        //3.Get a defenite control phase, Verify if setpoint is reached or not
                        var msgPLAPackets = ptPhase.qIMsgs.FindAll(x => (int)x.msgType == 0xFF5801);
                        // As in condition A, having no 0xFF5801 packets fails the NAK result and
                        // ends the checks.
                        if (msgPLAPackets.Count > 0)
                        {
                            //Pick XCE Ideal control state
                            AssersionMsg mppXceIdeal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgPLAPackets.First().dStartTime && (int)x.msgType == 0x1002);
                            // The first 0x1002 assertion after the first 0xFF5801 packet, chosen
                            // exactly as in condition A.
                            if (mppXceIdeal != null)
                            {
                                CtrlTestIdeal.UpdateTestResult(TestResult.ValidationPass);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CtrlTestIdeal, mppXceIdeal, "Control Stabilized at " + StaticHelpers.FormatTime(mppXceIdeal.dStartTime, Units.MILLI));
                                ParentTest.AddTest(CtrlTestIdeal);

                                //Vrect assertion
                                var PtIdealMsgs = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(ptPhase.qIMsgs, mppXceIdeal);
                                // The Vrect check works as in condition A. The first output is
                                // held in temp3 and checked against the same inclusive limits from
                                // getMinAndMaxVoltageLimit(14).
                                if (PtIdealMsgs != null)
                                {
                                    // As in condition A, this only upgrades a g_Coil_tx result
                                    // that has not already failed.
                                    if (PLA_Packet_g_Coil_tx.TestResult != TestResult.ValidationFail) PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationPass);
                                    double temp2 = -1, temp3 = -1, dPwrStart = -1, dPwrDuration = -1;
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(PtIdealMsgs.dStartTime, out temp3, out temp2, out temp1, out dPwrStart, out dPwrDuration);

                                    double dVminRect = -1, dVmaxRect = -1;
                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(14, out dVminRect, out dVmaxRect);

                                    if (temp3 >= dVminRect && temp3 <= dVmaxRect) Vrect_Iout_Assertions.UpdateTestResult(TestResult.ValidationPass);
                                    else Vrect_Iout_Assertions.UpdateTestResult(TestResult.ValidationFail);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrect_Iout_Assertions, PtIdealMsgs.GlobalPktIndex, dPwrStart, dPwrStart + dPwrDuration, " Measured Vrect is " + temp3.ToString("##.###") + "V");
                                }
                                else
                                {
                                    Vrect_Iout_Assertions.UpdateTestResult(TestResult.ValidationFail);
                                    Vrect_Iout_Assertions.UpdateTestDesc("XCE packet not found at power transfer stabilizing");
                                }
                                ParentTest.AddTest(Vrect_Iout_Assertions);

                                //Check for 14V
                                var PLAP_14W = msgPLAPackets.Find(x => x.dStartTime > mppXceIdeal.dStartTime && x.iMsgElements.GetMsgElement(MsgDecodedEnum.VRECT).DecodedVal > 14.25);
                                // Unlike condition A, the 15W packet must start after mppXceIdeal
                                // as well as carry a VRECT decoded value above 14.25. The result
                                // is stored in the variable gCoil_Rx_packet.
                                if (PLAP_14W == null)
                                {
                                    gCoil_Rx_packet.UpdateTestResult(TestResult.ValidationFail);
                                    gCoil_Rx_packet.UpdateTestDesc("BSUT failed to regulate to 15W, verify setup and rerun");
                                    ParentTest.AddTest(gCoil_Rx_packet);
                                }
                                else
                                {
                                    gCoil_Rx_packet.UpdateTestResult(TestResult.ValidationPass);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gCoil_Rx_packet, PLAP_14W, "Regulated to 15W at " + StaticHelpers.FormatTime(PLAP_14W.dStartTime, Units.MILLI));
                                    ParentTest.AddTest(gCoil_Rx_packet);

                                    //Assuming this is a valid PLA packet!
                                    foreach (var PLA1 in msgPLAPackets)
                                    {
                                        // Uses the same first-match scan for a 0xAAE8 response to
                                        // a 0xFF5801 packet after mppXceIdeal. The last earlier
                                        // 0x1001 assertion's offsetApplied, negated, becomes
                                        // PPR_offset_B.
                                        if (PLA1.dStartTime > mppXceIdeal.dStartTime)
                                        {
                                            var msgRespPLA = ObjComm.obj_MPPhelper.GetQImessageResponse(ptPhase.qIMsgs, PLA1, MsgDecodedEnum.control_error);
                                            if (msgRespPLA != null)
                                            {
                                                if ((int)msgRespPLA.msgType == 0xAAE8)
                                                {
                                                    //Capture Offsets here
                                                    var offsets = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgRespPLA.dStartTime && (int)x.msgType == 0x1001);
                                                    // For example, offsetApplied 450 gives PPR_offset_B
                                                    // = -450, which passes ValidateMaintest's first
                                                    // comparison against a PPR_offset_A of -300.
                                                    if (offsets.Count > 0)
                                                    {
                                                        var lastoffset = offsets.Last();
                                                        PPR_offset_B = lastoffset.offsetApplied * -1;
                                                        MPPRecord_offset_B.TestResult = TestResult.ValidationPass;
                                                        MPPRecord_offset_B.UpdateTestDesc("Recorded PPR_offset_B : " + PPR_offset_B + "mW");
                                                    }
                                                    else
                                                    {
                                                        MPPRecord_offset_B.TestResult = TestResult.ValidationFail;
                                                        MPPRecord_offset_B.UpdateTestDesc("TPR unable to apply offsets");
                                                    }
                                                    ParentTest.AddTest(MPPRecord_offset_B);

                                                    NAK_Response_PLA.TestResult = TestResult.ValidationPass;
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NAK_Response_PLA, msgRespPLA,
                                                        String.Format("{0} Response message found at {1}", msgRespPLA.msgType, StaticHelpers.FormatTime(msgRespPLA.dStartTime, Units.MILLI)));
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // Uses the same fallback as condition A. If the scan found no
                                    // offset, the last 0x1001 assertion before the Stabilized_Hold
                                    // phase's final message is used, and the NAK result fails
                                    // unless the scan passed it.
                                    if (PPR_offset_B == -1)
                                    {
                                        if (NAK_Response_PLA.TestResult != TestResult.ValidationPass)
                                        {
                                            NAK_Response_PLA.TestResult = TestResult.ValidationFail;
                                            NAK_Response_PLA.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ParentTest.AddTest(NAK_Response_PLA);
                                        var expectedQIphase = ObjComm.objhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Stabilized_Hold, ptPhase.index);
                                        if (expectedQIphase != null)
                                        {
                                            var offsets = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < expectedQIphase.qIMsgs.Last().dStartTime && (int)x.msgType == 0x1001);
                                            if (offsets.Count > 0)
                                            {
                                                PPR_offset_B = offsets.Last().offsetApplied * -1;
                                                MPPRecord_offset_B.TestResult = TestResult.ValidationPass;
                                                MPPRecord_offset_B.UpdateTestDesc("Recorded PPR_offset_B : " + PPR_offset_B + "mW");
                                                ParentTest.AddTest(MPPRecord_offset_B);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When the offset was set before the fallback, an
                                        // untouched NAK result is turned into a failure.
                                        if (NAK_Response_PLA.TestResult == TestResult.FieldNA)
                                        {
                                            NAK_Response_PLA.TestResult = TestResult.ValidationFail;
                                            NAK_Response_PLA.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ParentTest.AddTest(NAK_Response_PLA);
                                    }
                                    // An untouched offset result gets default(TestResult) and a
                                    // "not received" description for condition B.
                                    if (MPPRecord_offset_B.TestResult == TestResult.FieldNA)
                                    {
                                        MPPRecord_offset_B.TestResult = default(TestResult);
                                        MPPRecord_offset_B.UpdateTestDesc("coefficient for condition B is not received");
                                        ParentTest.AddTest(MPPRecord_offset_B);
                                    }
                                }
                            }
                            else
                            {
                                // Control never stabilized, so no offset is captured and
                                // PPR_offset_B stays at -1.
                                CtrlTestIdeal.UpdateTestResult(TestResult.ValidationFail);
                                CtrlTestIdeal.UpdateTestDesc("Control Not stabilized");
                                ParentTest.AddTest(CtrlTestIdeal);
                            }
                        }
                        else
                        {
                            // With no 0xFF5801 packets, this failure is the only result added
                            // after the negotiation checks.
                            NAK_Response_PLA.UpdateTestResult(TestResult.ValidationFail);
                            NAK_Response_PLA.UpdateTestDesc("Tester unable to send PLA packets, verify setup and rerun");
                            ParentTest.AddTest(NAK_Response_PLA);
                        }
                    }
                    else
                    {
                        // No negotiation phase before the power-transfer phase, so no parameter
                        // comparison runs.
                        EstablishComm.UpdateTestResult(TestResult.ValidationFail);
                        EstablishComm.UpdateTestDesc("BSUT failed to enter 360KHz Negotiation phase");
                        ParentTest.AddTest(EstablishComm);
                    }
                }
                else
                {
                    EstablishComm.UpdateTestResult(TestResult.ValidationFail);
                    EstablishComm.UpdateTestDesc("BSUT failed to enter 360KHz Power transfer phase");
                    ParentTest.AddTest(EstablishComm);
                }
                // Attaches the condition B parent on every path that throws no exception.
                testobj.AddTest(ParentTest);
            }
            catch (Exception ex)
            {
                // The log text is the same as in condition A, so only the stack trace in the
                // logged exception tells which condition threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bReturn;
        }

        /// <summary>
        /// Validates condition C against condition A's stored values, with the expected forms
        /// swapped relative to condition B. alphaFM and alphaFM_DC must equal the result
        /// getCoilValueInPLAPPacket gives for QIHelper.alphaFM and QIHelper.alphaFM_DC, while
        /// g_Coil_Tx must equal QIHelper.g_Coil_tx exactly. The rest of the flow matches
        /// ValidateConditionB and writes PPR_offset_C.
        /// </summary>
        public bool ValidateConditionC(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bReturn = false;
            QITestResult ParentTest = null;
            QITestResult EstablishComm = null;
            QITestResult PLA_Packet_alphaFM = null;
            QITestResult PLA_Packet_alphaFM_DC = null;
            QITestResult PLA_Packet_g_Coil_tx = null;
            QITestResult gCoil_Rx_packet = null;
            QITestResult PtPhase_Power14W = null;
            QITestResult NAK_Response_PLA = null;
            QITestResult MPPRecord_offset_C = null;
            //Added to validate general validations as there is no special validation
            QITestResult CtrlTestIdeal = null;
            QITestResult Vrect_Iout_Assertions = null;
            ParentTest = new QITestResult("TD_1_12_2_1 : Condition C", 0);
            EstablishComm = new QITestResult("TD_1_12_2_1 : Establish communication with BSUT", 1);

            PLA_Packet_alphaFM = new QITestResult("TD_1_12_2_1 : Verify TPR's PLAPX packet_alphaFM", 2);
            PLA_Packet_alphaFM_DC = new QITestResult("TD_1_12_2_1 : Verify TPR's PLAPX packet_alphaFM_DC", 3);
            PLA_Packet_g_Coil_tx = new QITestResult("TD_1_12_2_1 : Verify TPR's PLAPX packet_g_Coil_tx", 4);
            // As in condition B, gCoil_Rx_packet carries the 15W result and PtPhase_Power14W the
            // gCoil_Rx result, each matching its title.
            gCoil_Rx_packet = new QITestResult("TD_1_12_2_1 : Verify PTphase 15W power", 5);
            PtPhase_Power14W = new QITestResult("TD_1_12_2_1 : Verify PTx gCoil_Rx", 6);
            NAK_Response_PLA = new QITestResult("TD_1_12_2_1 : Verify NAK response for PLAX packet", 7);
            MPPRecord_offset_C = new QITestResult("TD_1_12_2_1 : Record PPR_Offset_C", 8);
            //Added to validate general validations as there is no special validation
            CtrlTestIdeal = new QITestResult("TD_1_12_2_1 : Verify Control Stabilized", 9);
            Vrect_Iout_Assertions = new QITestResult("TD_1_12_2_1 : Verify Vrect 14V", 10);

            // Receives an out value that nothing reads afterwards.
            double temp1;
            try
            {
                // Phase lookups work as in conditions A and B.
                var ptPhase = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.Power_transfer_Phase, MsgType.CEP);
                if (ptPhase != null)
                {
                    var negotiationPhase = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ptPhase.index);
                    if (negotiationPhase != null)
                    {
                        //1.validate PLAPX packet
                        QIMsg PLA_packet_A = negotiationPhase.qIMsgs.Find(x => (int)x.msgType == 0xFF7800 && x.msgCategory == MsgCategory.BSUT);
                        // Refers to the first BSUT-category 0xFF7800 packet of the negotiation
                        // phase. The three results are evaluated first and added together at the
                        // end of this block.
                        if (PLA_packet_A != null)
                        {
                            QIMsgElement alphaFM = PLA_packet_A.iMsgElements.GetMsgElement(MsgDecodedEnum.Alpha_FM);
                            QIMsgElement alphaFM_DC = PLA_packet_A.iMsgElements.GetMsgElement(MsgDecodedEnum.alphaFMDC);
                            QIMsgElement g_Coil_Tx = PLA_packet_A.iMsgElements.GetMsgElement(MsgDecodedEnum.gCoilTx);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA_Packet_alphaFM, PLA_packet_A);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA_Packet_alphaFM_DC, PLA_packet_A);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA_Packet_g_Coil_tx, PLA_packet_A);
                            if (alphaFM != null)
                            {
                                // coilvalue is derived from the stored alphaFM through
                                // getCoilValueInPLAPPacket, and both the comparison and the
                                // failure text use it.
                                var coilvalue = ObjComm.obj_MPPhelper.getCoilValueInPLAPPacket(QIHelper.alphaFM);
                                if (alphaFM.ParamValue == (coilvalue))
                                {
                                    PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationPass);
                                    PLA_Packet_alphaFM.UpdateTestDesc(String.Format("Recorded AlphaFM data is {0} (decoded raw data value : {1})",
                                    alphaFM.ParamValue,
                                    ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(alphaFM.ParamValue, MsgDecodedEnum.Alpha_FM)));
                                }
                                else
                                {
                                    PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationFail);
                                    PLA_Packet_alphaFM.UpdateTestDesc(String.Format("Recored AlphaFM data is ({0}) , expected value ({1})", alphaFM.ParamValue, coilvalue), -1);
                                }                            
                            }
                            else
                            {
                                PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationFail);
                                PLA_Packet_alphaFM.UpdateTestDesc("AlphaFM data not found, verify setup and rerun");
                            }
                            if (alphaFM_DC != null)
                            {
                                // Same derivation for alphaFM_DC, using a separate coilvalue local
                                // scoped to this block.
                                var coilvalue = ObjComm.obj_MPPhelper.getCoilValueInPLAPPacket(QIHelper.alphaFM_DC);
                                if (alphaFM_DC.ParamValue == coilvalue)
                                {
                                    PLA_Packet_alphaFM_DC.UpdateTestResult(TestResult.ValidationPass);
                                    PLA_Packet_alphaFM_DC.UpdateTestDesc(String.Format("Recorded AlphaFM_DC data is {0}  (decoded raw data value : {1})",
                                   alphaFM_DC.ParamValue,
                                   ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(alphaFM_DC.ParamValue, MsgDecodedEnum.alphaFMDC)));
                                }
                                else
                                {
                                    PLA_Packet_alphaFM_DC.UpdateTestResult(TestResult.ValidationFail);
                                    PLA_Packet_alphaFM_DC.UpdateTestDesc(String.Format("Recored AlphaFM_DC data is ({0}) , expected value ({1})", alphaFM_DC.ParamValue, coilvalue));
                                }                           
                            }
                            else
                            {
                                PLA_Packet_alphaFM_DC.UpdateTestResult(TestResult.ValidationFail);
                                PLA_Packet_alphaFM_DC.UpdateTestDesc("AlphaFM_DC data not found, verify setup and rerun");
                            }
                            if (g_Coil_Tx != null)
                            {
                                // Requires exact equality with the stored g_Coil_tx, with no
                                // derivation step, which is the reverse of condition B's
                                // treatment.
                                if (g_Coil_Tx.ParamValue == QIHelper.g_Coil_tx)
                                {
                                    PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationPass);
                                    PLA_Packet_g_Coil_tx.UpdateTestDesc(String.Format("Recorded g_Coil_tx data is {0} (decoded raw data value : {1})",
                               g_Coil_Tx.ParamValue,
                               ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(g_Coil_Tx.ParamValue, MsgDecodedEnum.gCoilTx)));
                                }
                                else
                                {
                                    PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationFail);
                                    PLA_Packet_g_Coil_tx.UpdateTestDesc(String.Format("Recored g_Coil_tx data is  {0} expected value ({1})", g_Coil_Tx.ParamValue, QIHelper.g_Coil_tx));
                                }                            
                            }
                            else
                            {
                                PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationFail);
                                PLA_Packet_g_Coil_tx.UpdateTestDesc("g_Coil_Tx data not found, verify setup and rerun");
                            }

                            ParentTest.AddTest(PLA_Packet_alphaFM);
                            ParentTest.AddTest(PLA_Packet_alphaFM_DC);
                            ParentTest.AddTest(PLA_Packet_g_Coil_tx);
                        }
                        else
                        {
                            PLA_Packet_alphaFM.UpdateTestResult(TestResult.ValidationFail);
                            PLA_Packet_alphaFM.UpdateTestDesc("PLAPX packet not found, verify setup and rerun");
                            ParentTest.AddTest(PLA_Packet_alphaFM);
                        }
                        //2.verify gCoil_Rx matches the PLAPX packet
                        QIMsg PLA_packet_C = negotiationPhase.qIMsgs.Find(x => (int)x.msgType == 0xFF7800 && x.msgCategory == MsgCategory.PTX);
                        // Refers to the first PTX-category 0xFF7800 packet. Its presence passes
                        // the gCoil_Rx result held in PtPhase_Power14W, and its value is only
                        // reported.
                        if (PLA_packet_C != null)
                        {
                            PtPhase_Power14W.UpdateTestResult(TestResult.ValidationPass);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PtPhase_Power14W, PLA_packet_C, "Received PLAPX at " + StaticHelpers.FormatTime(PLA_packet_C.dStartTime, Units.MILLI));
                            PtPhase_Power14W.UpdateTestDesc(String.Format("Recorded gCoil_Rx data is {0} (decoded raw data value : {1})",
                                PLA_packet_C.iMsgElements.GetMsgElement(MsgDecodedEnum.gCoilRx).ParamValue,
                                ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(PLA_packet_C.iMsgElements.GetMsgElement(MsgDecodedEnum.gCoilRx).ParamValue, MsgDecodedEnum.gCoilRx)));
                            ParentTest.AddTest(PtPhase_Power14W);
                        }
                        else
                        {
                            PtPhase_Power14W.UpdateTestResult(TestResult.ValidationFail);
                            PtPhase_Power14W.UpdateTestDesc("Couldn't capture PTx PLAPX packet");
                            ParentTest.AddTest(PtPhase_Power14W);
                        }
                        //3.Get a defenite control phase, Verify if setpoint is reached or not
                        var msgPLAPackets = ptPhase.qIMsgs.FindAll(x => (int)x.msgType == 0xFF5801);
                        // With no 0xFF5801 packets, only the NAK failure is added and every later
                        // check is skipped.
                        if (msgPLAPackets.Count > 0)
                        {
                            //Pick XCE Ideal control state
                            AssersionMsg mppXceIdeal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgPLAPackets.First().dStartTime && (int)x.msgType == 0x1002);
                            // Chosen exactly as in the other conditions: the first 0x1002
                            // assertion after the first 0xFF5801 packet.
                            if (mppXceIdeal != null)
                            {
                                CtrlTestIdeal.UpdateTestResult(TestResult.ValidationPass);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CtrlTestIdeal, mppXceIdeal, "Control Stabilized at " + StaticHelpers.FormatTime(mppXceIdeal.dStartTime, Units.MILLI));
                                ParentTest.AddTest(CtrlTestIdeal);

                                //Vrect assertion
                                var PtIdealMsgs = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(ptPhase.qIMsgs, mppXceIdeal);
                                // The Vrect check uses temp3 and the same inclusive limits as
                                // condition B.
                                if (PtIdealMsgs != null)
                                {
                                    if (PLA_Packet_g_Coil_tx.TestResult != TestResult.ValidationFail) PLA_Packet_g_Coil_tx.UpdateTestResult(TestResult.ValidationPass);
                                    double temp2 = -1, temp3 = -1, dPwrStart = -1, dPwrDuration = -1;
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(PtIdealMsgs.dStartTime, out temp3, out temp2, out temp1, out dPwrStart, out dPwrDuration);

                                    double dVminRect = -1, dVmaxRect = -1;
                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(14, out dVminRect, out dVmaxRect);

                                    if (temp3 >= dVminRect && temp3 <= dVmaxRect) Vrect_Iout_Assertions.UpdateTestResult(TestResult.ValidationPass);
                                    else Vrect_Iout_Assertions.UpdateTestResult(TestResult.ValidationFail);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrect_Iout_Assertions, PtIdealMsgs.GlobalPktIndex, dPwrStart, dPwrStart + dPwrDuration, " Measured Vrect is " + temp3.ToString("##.###") + "V");
                                }
                                else
                                {
                                    Vrect_Iout_Assertions.UpdateTestResult(TestResult.ValidationFail);
                                    Vrect_Iout_Assertions.UpdateTestDesc("XCE packet not found at power transfer stabilizing");
                                }
                                ParentTest.AddTest(Vrect_Iout_Assertions);

                                //Check for 14V
                                var PLAP_14W = msgPLAPackets.Find(x => x.dStartTime > mppXceIdeal.dStartTime && x.iMsgElements.GetMsgElement(MsgDecodedEnum.VRECT).DecodedVal > 14.25);
                                // Like condition B, the 15W packet must start after mppXceIdeal
                                // and carry a VRECT value above 14.25.
                                if (PLAP_14W == null)
                                {
                                    gCoil_Rx_packet.UpdateTestResult(TestResult.ValidationFail);
                                    gCoil_Rx_packet.UpdateTestDesc("BSUT failed to regulate to 15W, verify setup and rerun");
                                    ParentTest.AddTest(gCoil_Rx_packet);
                                }
                                else
                                {
                                    gCoil_Rx_packet.UpdateTestResult(TestResult.ValidationPass);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gCoil_Rx_packet, PLAP_14W, "Regulated to 15W at " + StaticHelpers.FormatTime(PLAP_14W.dStartTime, Units.MILLI));
                                    ParentTest.AddTest(gCoil_Rx_packet);

                                    //Assuming this is a valid PLA packet!
                                    foreach (var PLA1 in msgPLAPackets)
                                    {
                                        // Uses the same first-match scan for a 0xAAE8 response.
                                        // The loop stops at the first match, even if no offset
                                        // precedes it.
                                        if (PLA1.dStartTime > mppXceIdeal.dStartTime)
                                        {
                                            var msgRespPLA = ObjComm.obj_MPPhelper.GetQImessageResponse(ptPhase.qIMsgs, PLA1, MsgDecodedEnum.control_error);
                                            if (msgRespPLA != null)
                                            {
                                                if ((int)msgRespPLA.msgType == 0xAAE8)
                                                {
                                                    //Capture Offsets here
                                                    var offsets = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgRespPLA.dStartTime && (int)x.msgType == 0x1001);
                                                    // For example, offsetApplied 200 gives PPR_offset_C
                                                    // = -200. Against a PPR_offset_A of -300, that value
                                                    // is not less, so ValidateMaintest's second
                                                    // comparison does not pass.
                                                    if (offsets.Count > 0)
                                                    {
                                                        var lastoffset = offsets.Last();
                                                        PPR_offset_C = lastoffset.offsetApplied * -1;
                                                        MPPRecord_offset_C.UpdateTestResult(TestResult.ValidationPass);
                                                        MPPRecord_offset_C.UpdateTestDesc("Recorded PPR_offset_C : " + PPR_offset_C + "mW");
                                                    }
                                                    else
                                                    {
                                                        MPPRecord_offset_C.UpdateTestResult(TestResult.ValidationFail);
                                                        MPPRecord_offset_C.UpdateTestDesc("TPR unable to apply offsets");
                                                    }
                                                    ParentTest.AddTest(MPPRecord_offset_C);

                                                    NAK_Response_PLA.TestResult = TestResult.ValidationPass;
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NAK_Response_PLA, msgRespPLA,
                                                        String.Format("{0} Response message found at {1}", msgRespPLA.msgType, StaticHelpers.FormatTime(msgRespPLA.dStartTime, Units.MILLI)));
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    //Find offset from final phase
                                    if (PPR_offset_C == -1)
                                    {
                                        // Fallback when the scan recorded no offset. The NAK
                                        // result fails unless the scan passed it, and the
                                        // Stabilized_Hold phase supplies the offset if one is
                                        // found.
                                        if (NAK_Response_PLA.TestResult != TestResult.ValidationPass)
                                        {
                                            NAK_Response_PLA.TestResult = TestResult.ValidationFail;
                                            NAK_Response_PLA.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ParentTest.AddTest(NAK_Response_PLA);
                                        var expectedQIphase = ObjComm.objhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Stabilized_Hold, ptPhase.index);
                                        if (expectedQIphase != null)
                                        {
                                            var offsets = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < expectedQIphase.qIMsgs.Last().dStartTime && (int)x.msgType == 0x1001);
                                            if (offsets.Count > 0)
                                            {
                                                PPR_offset_C = offsets.Last().offsetApplied * -1;
                                                MPPRecord_offset_C.TestResult = TestResult.ValidationPass;
                                                MPPRecord_offset_C.UpdateTestDesc("Recorded PPR_offset_C : " + PPR_offset_C + "mW");
                                                ParentTest.AddTest(MPPRecord_offset_C);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When the offset was already set, an untouched NAK result
                                        // is turned into a failure.
                                        if (NAK_Response_PLA.TestResult == TestResult.FieldNA)
                                        {
                                            NAK_Response_PLA.TestResult = TestResult.ValidationFail;
                                            NAK_Response_PLA.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ParentTest.AddTest(NAK_Response_PLA);
                                    }
                                    // An untouched offset result gets default(TestResult) and a
                                    // "not received" description for condition C.
                                    if (MPPRecord_offset_C.TestResult == TestResult.FieldNA)
                                    {
                                        MPPRecord_offset_C.TestResult = default(TestResult);
                                        MPPRecord_offset_C.UpdateTestDesc("coefficient for condition C is not received");
                                        ParentTest.AddTest(MPPRecord_offset_C);
                                    }
                                }
                            }
                            else
                            {
                                // Control never stabilized, so PPR_offset_C stays at -1 and
                                // ValidateMaintest will fail the overall result.
                                CtrlTestIdeal.UpdateTestResult(TestResult.ValidationFail);
                                CtrlTestIdeal.UpdateTestDesc("Control Not stabilized");
                                ParentTest.AddTest(CtrlTestIdeal);
                            }
                        }
                        else
                        {
                            // With no 0xFF5801 packets, this failure is the only result added
                            // after the negotiation checks.
                            NAK_Response_PLA.UpdateTestResult(TestResult.ValidationFail);
                            NAK_Response_PLA.UpdateTestDesc("Tester unable to send PLA packets, verify setup and rerun");
                            ParentTest.AddTest(NAK_Response_PLA);
                        }
                    }
                    else
                    {
                        // No negotiation phase before the power-transfer phase, so no parameter
                        // comparison runs.
                        EstablishComm.UpdateTestResult(TestResult.ValidationFail);
                        EstablishComm.UpdateTestDesc("BSUT failed to enter 360KHz Negotiation phase");
                        ParentTest.AddTest(EstablishComm);
                    }
                }
                else
                {
                    EstablishComm.UpdateTestResult(TestResult.ValidationFail);
                    EstablishComm.UpdateTestDesc("BSUT failed to enter 360KHz Power transfer phase");
                    ParentTest.AddTest(EstablishComm);
                }
                // Attaches the condition C parent on every path that throws no exception.
                testobj.AddTest(ParentTest);
            }
            catch (Exception ex)
            {
                // Uses the same log text as the other conditions.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bReturn;
        }



        /// <summary>
        /// Compares the three recorded offsets on the overall result testobj. Only when none of
        /// PPR_offset_A, B and C is -1 does it add two child results, one comparing B with A and
        /// one comparing C with A. Otherwise it sets a description and ValidationFail on testobj
        /// itself without adding any children.
        /// </summary>
        public void ValidateMaintest(QITestResult testobj)
        {
            // Despite the similar names, the first result compares B with A and the second
            // compares C with A.
            QITestResult MPPCompare_offset_A = new QITestResult("TD_1_12_2_1 : Compare PPR_offset A and B", 1);
            QITestResult MPPCompare_offset_A1 = new QITestResult("TD_1_12_2_1 : Compare PPR_offset A and C", 2);
            if (PPR_offset_A != -1 && PPR_offset_B != -1 && PPR_offset_C != -1)
            {
                // The comparison is strict. With A = -300 and B = -450 the result passes, while B
                // = -300 or B = -200 takes the else branch.
                if (PPR_offset_B < PPR_offset_A)
                {
                    MPPCompare_offset_A.UpdateTestResult(TestResult.ValidationPass);
                    MPPCompare_offset_A.UpdateTestDesc("PPR_offset_B < PPR_offset_A");
                }
                else
                {
                    // The non-pass outcome is default(TestResult), the enum's zero value, not
                    // ValidationFail. Equal offsets also land here, under the "B > A" text.
                    MPPCompare_offset_A.UpdateTestResult(default(TestResult));
                    MPPCompare_offset_A.UpdateTestDesc("PPR_offset_B > PPR_offset_A");
                }
                // Same rule for C against A; C is never compared with B.
                if (PPR_offset_C < PPR_offset_A)
                {
                    MPPCompare_offset_A1.UpdateTestResult(TestResult.ValidationPass);
                    MPPCompare_offset_A1.UpdateTestDesc("PPR_offset_C < PPR_offset_A");
                }
                else
                {
                    MPPCompare_offset_A1.UpdateTestResult(default(TestResult));
                    MPPCompare_offset_A1.UpdateTestDesc("PPR_offset_C > PPR_offset_A");
                }
                testobj.AddTest(MPPCompare_offset_A);
                testobj.AddTest(MPPCompare_offset_A1);

            }
            else
            {
                // Any offset still at -1 ends up here. Which condition failed to record is visible
                // only in that condition's own offset result.
                testobj.UpdateTestDesc("TPR unable to track the offsets");
                testobj.UpdateTestResult(TestResult.ValidationFail);
            }

        }
    }
}
