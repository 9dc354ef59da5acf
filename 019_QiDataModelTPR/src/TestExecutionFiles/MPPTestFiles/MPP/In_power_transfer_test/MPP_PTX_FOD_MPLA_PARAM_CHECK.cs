/*
 * Runs a three-condition power-loss accounting test of a PTx placed on the TPR, then grades what
 * was captured. ExecuteTestcase walks the operator through conditions A, B and C. Each time it
 * restarts the PTx, selects the coil, waits for messages and appends the capture to
 * qIvalidationhelpers, and it stops early when a condition is skipped. ValidateTest then passes
 * entries 0, 1 and 2 to ValidateConditionA, B and C in that order and finishes with
 * ValidateMaintest. Condition A stores the PLAPX parameters in QIHelper for B and C to compare
 * against. Each condition stores its offset in a PPR_offset field, and ValidateMaintest compares
 * those fields.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using LordeLix;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    /// <summary>
    /// ExecuteTestcase has to run before ValidateTest, because validation reads only the captures
    /// that ExecuteTestcase appended to qIvalidationhelpers. The three PPR_offset fields start at
    /// -1 and only the condition validators assign them. Nothing in this class sets them back to
    /// -1, so a value recorded once is kept for the life of the instance.
    /// </summary>
    public class MPP_PTX_FOD_MPLA_PARAM_CHECK : TCExecutionAbstract
    {
        #region<<PreExecutionCheck>>
        /// <summary>
        /// PreExecutionCheck Method
        /// <para>(Only if we have Pre- Execution Items to be done) </para>
        /// </summary>
        public override void PreExecutionCheck() { }
        #endregion
        #region<<PreValidationCheck>>
        /// <summary>
        /// Always returns true, so no precondition is checked before execution starts.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        #endregion
        #region<<ExecuteTestcase>>
        /// <summary>
        /// ExecuteTestcase Method
        /// <para> testcase execution code part goes here </para>
        /// <para> (Runs conditions A, B and C in turn, asking the user to restart and place the PTx before each one)</para>
        /// </summary> 
        public override bool ExecuteTestcase()
        {
            // Nothing in this method sets this to true, so ExecuteTestcase returns false on every
            // path.
            bool IsInterrupted = false;
            // The coil type is the global skip index cast to CoilType. The same value is used for
            // every coil selection, every startTestCase_MPP call and every stored capture helper
            // below.
            CoilType coiltype = (CoilType)GlobalConstants.Skip_Global_setIndex;
            // Paired with Stop_Service at the end of the method. Both run whether or not the test
            // is selected, so the service is started and stopped even when nothing is captured.
            ObjComm.Start_Service(testCase.TestId);

            // Only a selected test goes through the prompts and captures. An unselected one just
            // starts and stops the service and leaves qIvalidationhelpers untouched.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Both prompts come before startTestCase_MPP, so each condition begins with the
                // PTx powered on and its surface clear of the TPR. The PTx is placed on the coil
                // only later, after the coil has been selected.
                FWAppObj.FWHost.ShowMessage("Please Power-OFF the PTx and remove PTx from TPR and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Condition A passes no commandid, while B and C pass commandid 1 and 2. The first
                // argument, the coil type and the FP_CommonTestStaring phase are the same for all
                // three conditions.
                ObjComm.startTestCase_MPP(1, coiltype, MPP_TestCase_Phase.FP_CommonTestStaring, true);
                // The popup setting is saved once, before condition A. It is written back after
                // each condition's coil interactions, so all three conditions restore this same
                // original value rather than one left by a previous condition.
                bool bEnable_Popup = CommonHelper.Enable_Popup;
                // Popups stay off across the stop-movement and select-coil interactions and the
                // placement prompt. They are switched back before the wait, so any popup raised
                // while waiting follows the saved setting.
                CommonHelper.Enable_Popup = false;
                // Movement is stopped, naming CoilA9, before the configured coil type is selected.
                // The three trailing true arguments are identical in every Pol_UserInteractions
                // call of this method.
                ObjComm.Pol_UserInteractions(TestAction.StopCoilMovement, CoilType.CoilA9, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.SelectCoil, coiltype, true, true, true);
                // The placement text takes the position name from the description of
                // CoilPositionField.OnCoil. The operator clicks OK before placing the PTx, and the
                // wait below starts right after.
                FWAppObj.FWHost.ShowMessage(string.Format("Please click OK and Place the PTx on the TPR at Position {0} to start condition A", EnumHelper.GetEnumDescription(CoilPositionField.OnCoil, true)), FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                CommonHelper.Enable_Popup = bEnable_Popup;
                // Waits for condition A's messages, tagged "A", with 600, the current update count
                // and an empty status message as arguments. Once it returns, Getupdatedmsgs
                // supplies the capture, and IsSkip_testCase tells whether the condition was
                // skipped.
                ObjComm.waitforvalidMsgs_1_12_2_1(testCase.TestResultObject, 600, ObjComm.iFWmsupdateCount, "A", new StatusMessage(new List<StatusMessageElement>(), 0));
                // A skip marks the whole test SKIPPED and writes a description indexed 1 that
                // names condition A. No capture is stored, and conditions B and C are never
                // prompted.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at condition A", 1);
                }
                else
                {
                    // If the result list already holds a row whose name contains "15W ± 5%", no
                    // capture is stored and B and C are not run. ValidateTest checks the same text
                    // and then grades nothing.
                    if (!testCase.TestResultObject.TestList.Any(x => x.TestName.Contains("15W ± 5%")))
                    {
                        // Captures are appended in run order, so after a full run entries 0, 1 and
                        // 2 belong to A, B and C. ValidateTest reads them by exactly those
                        // indices.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Assertion, coiltype));
                        // Called right after Add so that Last() inside MergeRenegintoPTphase is
                        // the capture of the condition that has just finished.
                        MergeRenegintoPTphase(qIvalidationhelpers);

                        FWAppObj.FWHost.ShowMessage("Please Power-OFF the PTx and remove PTx from TPR and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Condition B repeats A's restart with commandid 1. Popups are switched
                        // off again for B's coil interactions and restored afterwards to the value
                        // saved before A.
                        ObjComm.startTestCase_MPP(1, coiltype, MPP_TestCase_Phase.FP_CommonTestStaring, true, commandid: 1);
                        CommonHelper.Enable_Popup = false;
                        ObjComm.Pol_UserInteractions(TestAction.StopCoilMovement, CoilType.CoilA9, true, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.SelectCoil, coiltype, true, true, true);
                        FWAppObj.FWHost.ShowMessage(string.Format("Please click OK and Place the PTx on the TPR at Position {0} to start condition B", EnumHelper.GetEnumDescription(CoilPositionField.OnCoil, true)), FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        CommonHelper.Enable_Popup = bEnable_Popup;
                        // The same wait as condition A, tagged "B". A skip here keeps A's capture
                        // in the list but stops before condition C is prompted.
                        ObjComm.waitforvalidMsgs_1_12_2_1(testCase.TestResultObject, 600, ObjComm.iFWmsupdateCount, "B", new StatusMessage(new List<StatusMessageElement>(), 0));
                        if (CommonHelper.IsSkip_testCase)
                        {
                            // Marks the whole test SKIPPED, with the description indexed 2 and
                            // naming condition B.
                            testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at condition B", 2);
                        }
                        else
                        {
                            if (!testCase.TestResultObject.TestList.Any(x => x.TestName.Contains("15W ± 5%")))
                            {
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Assertion, coiltype));
                                MergeRenegintoPTphase(qIvalidationhelpers);

                                FWAppObj.FWHost.ShowMessage("Please Power-OFF the PTx and remove PTx from TPR and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                FWAppObj.FWHost.ShowMessage("Power on PTx with its surface clear from TPR or RFO#MPP and click OK", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                // Condition C restarts the same way, with commandid 2.
                                ObjComm.startTestCase_MPP(1, coiltype, MPP_TestCase_Phase.FP_CommonTestStaring, true, commandid: 2);
                                CommonHelper.Enable_Popup = false;
                                ObjComm.Pol_UserInteractions(TestAction.StopCoilMovement, CoilType.CoilA9, true, true, true);
                                ObjComm.Pol_UserInteractions(TestAction.SelectCoil, coiltype, true, true, true);
                                FWAppObj.FWHost.ShowMessage(string.Format("Please click OK and Place the PTx on the TPR at Position {0} to start condition C", EnumHelper.GetEnumDescription(CoilPositionField.OnCoil, true)), FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                CommonHelper.Enable_Popup = bEnable_Popup;
                                // The same wait, tagged "C". After this, a full run has three
                                // captures in the list.
                                ObjComm.waitforvalidMsgs_1_12_2_1(testCase.TestResultObject, 600, ObjComm.iFWmsupdateCount, "C", new StatusMessage(new List<StatusMessageElement>(), 0));
                                if (CommonHelper.IsSkip_testCase)
                                {
                                    // A skip at C leaves only the A and B captures, which
                                    // ValidateTest later treats as an incomplete capture.
                                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped at condition C", 3);
                                }
                                else
                                {
                                    if (!testCase.TestResultObject.TestList.Any(x => x.TestName.Contains("15W ± 5%")))
                                    {
                                        // The third and last capture. The renegotiation merge
                                        // again applies to this newest entry only.
                                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Assertion, coiltype));
                                        MergeRenegintoPTphase(qIvalidationhelpers);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Runs after every branch, including skips, the "15W ± 5%" short cut and the
            // unselected case.
            ObjComm.Stop_Service(testCase.TestId);
            return IsInterrupted;
        }
        #endregion
        #region<<ValidateTest>>
        /// <summary>
        /// Returns false on every path, and the outcome is written into TestResultObject. Each
        /// condition is graded only if the one before it did not report notrun, so B and C are not
        /// graded when A's power or ping phase was not found.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            // Mirrors the check in ExecuteTestcase. When a "15W ± 5%" row is present no capture
            // was stored, so this branch adds nothing.
            if (testCase.TestResultObject.TestList.Any(x => x.TestName.Contains("15W ± 5%")))
            {
            }
            else
            {
                // Needs at least three captures. For example, a run skipped at condition C stores
                // two captures and ends in the FAIL branch below.
                if(qIvalidationhelpers.Count>2)
                {
                    // A must run first because it writes QIHelper.alphaFM, alphaFM_DC and
                    // g_Coil_tx, which B and C compare against. notrun is true only when A's power
                    // or ping phase was not found. An exception inside A leaves notrun false, so B
                    // still runs.
                    ValidateConditionA(testCase.TestResultObject, qIvalidationhelpers[0], out bool notrun);
                    if (!notrun)
                    {
                        ValidateConditionB(testCase.TestResultObject, qIvalidationhelpers[1], out bool notrun1);
                        if (!notrun1)
                        {
                            // ValidateConditionC has no notrun output, so ValidateMaintest always
                            // follows it. ValidateMaintest needs all three PPR_offset fields to be
                            // set.
                            ValidateConditionC(testCase.TestResultObject, qIvalidationhelpers[2]);
                            ValidateMaintest(testCase.TestResultObject);
                        }
                    }
                }
                else
                {
                    // Fewer than three captures skips every condition and fails the whole test
                    // with a setup message.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bRetVal;
        }
        #endregion
        #region<< ValidateSubTest>>
        /// <summary>
        /// This test does not use it. All grading goes through ValidateTest, and this override
        /// always returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            return false;
        }
        #endregion
        /// <summary>
        /// -1 means an offset has not been recorded. The condition validators overwrite these from
        /// the offset assertion, and ValidateMaintest treats any -1 still present as a failure to
        /// track the offsets.
        /// </summary>
        private int PPR_offset_A = -1;
        private int PPR_offset_B = -1;
        private int PPR_offset_C = -1;
        /// <summary>
        /// These four strings are labels used only in row names and descriptions. The packet values
        /// themselves are read by MsgDecodedEnum.
        /// </summary>
        private string AlphaFM = "αFM";
        private string AlphaFM_DC = "αFM_DC";
        private string gcoil_t = "gCoil_t";
        private string gcoil_r = "gCoil_r";
        /// <summary>
        /// Grades condition A and records values for the later conditions: the PLAPX parameters go
        /// into QIHelper and the offset goes into PPR_offset_A. It finds the power phase and the
        /// ping phase before it. It then checks the PLAPX request and response, control
        /// stabilization, Vrect, 15 W regulation and the PLA reply with its offset. The Condition A
        /// row is added to testobj only at the end of the try block. Returns false on every path.
        /// </summary>
        public bool ValidateConditionA(QITestResult testobj, QIvalidationhelper QIPktData, out bool notrun)
        {
            notrun = false;
            bool bRetVal = false;
            try
            {
                // The second constructor argument is each row's order number. All rows are built
                // up front, but only the ones a path reaches are added under Condition A.
                QITestResult ConditionA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Condition A", 0);
                QITestResult Necommunication = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with PTx", 1);
                QITestResult AlphaFMPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Record TPR's PLAPX packet_" + AlphaFM, 2);
                QITestResult AlphaFMDCPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Record TPR's PLAPX packet_" + AlphaFM_DC, 3);
                QITestResult gcoil_tPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Record TPR's PLAPX packet_" + gcoil_t, 4);
                QITestResult gcoil_rPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Record PTx " + gcoil_r, 5);
                QITestResult Verify15w = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTphase 15W power", 6);
                QITestResult PPR_offsetA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Record PPR_Offset_A", 7);
                QITestResult verifynak = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NAK response for PLAX packet", 8);
                QITestResult verifystablecontrol = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Stabilized", 9);
                // The order numbers differ from B and C for several rows. Here gcoil_r is 5, 15 W
                // is 6, the offset is 7 and NAK is 8, while B and C use 6, 5, 8 and 7 for those
                // rows.
                QITestResult Vrect14v = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vrect 14V", 10);

                // The power phase is the FC_PPm phase that GetMaxPhaseMsgs picks for CPP messages.
                // If none is found, notrun is set and only the communication row is reported.
                QIPhaseControl phaseControl = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.FC_PPm, MsgType.CPP);
                if (phaseControl != null)
                {
                    // The ping phase is the FC_Idnp phase before the power phase's index. The
                    // PLAPX request and response are looked up there, not in the power phase.
                    QIPhaseControl prev_ping_phase_control = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.FC_Idnp, phaseControl.index);
                    if (prev_ping_phase_control != null)
                    {

                        #region PLAPX packet
                        // Takes the first PLAPX request in the ping phase, which the failure text
                        // treats as sent by the tester. Any later PLAPX request in that phase is
                        // ignored.
                        QIMsg msgPLAPX_packet = prev_ping_phase_control.qIMsgs.Find((x) => (int)(x.msgType) == (int)MsgType.PLAPX && x.msgCategory == MsgCategory.REQ);
                        if (msgPLAPX_packet != null)
                        {
                            // Each of the three elements is looked up by its decoded enum. Any of
                            // them may be null, and each is graded on its own below.
                            QIMsgElement ME_alphaFM = msgPLAPX_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketalphafm_APlappacketfactorfMinMixedEncoding);
                            QIMsgElement ME_alphaFM_DC = msgPLAPX_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketalphafmDC_APlappacketfactorfMinDCEncoding);
                            QIMsgElement ME_gcoil_t = msgPLAPX_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketcoil_APlappacketcoilNumberEncoding);
                            // Only the alpha row gets the timed mapping text. The alpha DC and
                            // gcoil_t rows are mapped to the same packet without text.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AlphaFMPLAP, msgPLAPX_packet, "TPR initiated PLAPX packet at " + StaticHelpers.FormatTime(msgPLAPX_packet.dStartTime, Units.MICRO));
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AlphaFMDCPLAP, msgPLAPX_packet);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gcoil_tPLAP, msgPLAPX_packet);
                            // Each parameter is written into QIHelper before its -1 check, so a -1
                            // reading is still stored and B and C then compare against -1. When
                            // the element is null, QIHelper keeps whatever value it already held.
                            if (ME_alphaFM != null)
                            {
                                QIHelper.alphaFM = ME_alphaFM.ParamValue;

                                if (QIHelper.alphaFM != -1)
                                {
                                    AlphaFMPLAP.UpdateTestResult(TestResult.Info);
                                    // The description shows the decoded parameter next to
                                    // EcoSystemParameterAlphaFMDC_GcoilRxTx's rendering of it for
                                    // the same encoding.
                                    AlphaFMPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} (decoded raw data value : {2})", AlphaFM, ME_alphaFM.ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(ME_alphaFM.ParamValue, MsgDecodedEnum.APlappacketalphafm_APlappacketfactorfMinMixedEncoding)));
                                }
                                else
                                {
                                    AlphaFMPLAP.UpdateTestResult(TestResult.FAIL);
                                    AlphaFMPLAP.UpdateTestDesc(AlphaFM + " data not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                AlphaFMPLAP.UpdateTestResult(TestResult.FAIL);
                                AlphaFMPLAP.UpdateTestDesc(AlphaFM + " data not found, verify setup and rerun");
                            }
                            // In condition A each row is added right after it is graded. B and C
                            // instead add their three PLAPX rows together, after all three are
                            // graded.
                            ConditionA.AddTest(AlphaFMPLAP);
                            if (ME_alphaFM_DC != null)
                            {
                                QIHelper.alphaFM_DC = ME_alphaFM_DC.ParamValue;

                                if (QIHelper.alphaFM_DC != -1)
                                {
                                    AlphaFMDCPLAP.UpdateTestResult(TestResult.Info);
                                    AlphaFMDCPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} (decoded raw data value : {2})", AlphaFM_DC, ME_alphaFM_DC.ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(ME_alphaFM_DC.ParamValue, MsgDecodedEnum.APlappacketalphafmDC_APlappacketfactorfMinDCEncoding)));
                                }
                                else
                                {
                                    AlphaFMDCPLAP.UpdateTestResult(TestResult.FAIL);
                                    AlphaFMDCPLAP.UpdateTestDesc(AlphaFM_DC + " data not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                AlphaFMDCPLAP.UpdateTestResult(TestResult.FAIL);
                                AlphaFMDCPLAP.UpdateTestDesc(AlphaFM_DC + " data not found, verify setup and rerun");
                            }
                            ConditionA.AddTest(AlphaFMDCPLAP);
                            if (ME_gcoil_t != null)
                            {
                                // The g_Coil_tx stored here is compared directly in condition C.
                                // In condition B it is first passed through
                                // getCoilValueInPLAPPacket.
                                QIHelper.g_Coil_tx = ME_gcoil_t.ParamValue;

                                if (QIHelper.g_Coil_tx != -1)
                                {
                                    gcoil_tPLAP.UpdateTestResult(TestResult.Info);
                                    gcoil_tPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1}  (decoded raw data value :  {2} )", gcoil_t, ME_gcoil_t.ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(ME_gcoil_t.ParamValue, MsgDecodedEnum.APlappacketcoil_APlappacketcoilNumberEncoding)));
                                }
                                else
                                {
                                    gcoil_tPLAP.UpdateTestResult(TestResult.FAIL);
                                    gcoil_tPLAP.UpdateTestDesc(gcoil_t + " data not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                gcoil_tPLAP.UpdateTestResult(TestResult.FAIL);
                                gcoil_tPLAP.UpdateTestDesc(gcoil_t + " data not found, verify setup and rerun");
                            }
                            ConditionA.AddTest(gcoil_tPLAP);
                        }
                        else
                        {
                            // With no PLAPX request, only the alpha row is reported. The alpha DC
                            // and gcoil_t rows are never added, and QIHelper keeps its earlier
                            // values.
                            AlphaFMPLAP.UpdateTestResult(TestResult.FAIL);
                            AlphaFMPLAP.UpdateTestDesc("Tester unable to send PLAPX packet, verify setup and rerun");
                            ConditionA.AddTest(AlphaFMPLAP);
                        }
                        #endregion

                        #region PLAPX  respose
                        // Takes the first PLAPX response in the ping phase, which the failure text
                        // treats as coming from the PTx.
                        QIMsg msgPLAPX_response = prev_ping_phase_control.qIMsgs.Find((x) => (int)(x.msgType) == (int)MsgType.PLAPX && x.msgCategory == MsgCategory.RESP);
                        if (msgPLAPX_response != null)
                        {
                            int responsecode = (int)msgPLAPX_response.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding).DecodedVal;
                            // A decoded value of exactly 10000 grades the row Info. Any other
                            // value grades it NONE, never FAIL.
                            gcoil_rPLAP.UpdateTestResult(responsecode == 10000 ? TestResult.Info : TestResult.NONE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gcoil_rPLAP, msgPLAPX_response, "Received PLAPX at " + StaticHelpers.FormatTime(msgPLAPX_response.dStartTime, Units.MICRO));
                            // The text states an expected value of 1 beside the recorded and
                            // rendered values. The grade itself comes only from the 10000 check
                            // above.
                            gcoil_rPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} (decoded raw data value : {2}, Expected value : 1)", gcoil_r, msgPLAPX_response.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding).ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(msgPLAPX_response.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding).ParamValue, MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding)));
                            ConditionA.AddTest(gcoil_rPLAP);
                        }
                        else
                        {
                            gcoil_rPLAP.UpdateTestResult(TestResult.FAIL);
                            gcoil_rPLAP.UpdateTestDesc("Couldn't capture PTx PLAPX packet");
                            ConditionA.AddTest(gcoil_rPLAP);
                        }
                        // Collects every PLA packet of the power phase, in list order. An empty
                        // list reports that the tester sent none, and the Count check keeps
                        // First() below from running on an empty sequence.
                        List<QIMsg> msgPLAPackets = phaseControl.qIMsgs.FindAll((x) => (int)(x.msgType) == (int)MsgType.Power_Loss_Accounting);
                        if (msgPLAPackets.Count > 0)
                        {
                            // Stabilization is the first MPPXceIdeal assertion, in list order,
                            // that starts after the first PLA packet. Assertions that start before
                            // that packet are not considered.
                            AssersionMsg mppXceIdeal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgPLAPackets.First().dStartTime && x.msgType == MsgType.MPPXceIdeal);
                            if (mppXceIdeal != null)
                            {
                                verifystablecontrol.UpdateTestResult(TestResult.Info);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifystablecontrol, mppXceIdeal, "Control Stabilized at " + StaticHelpers.FormatTime(mppXceIdeal.dStartTime, Units.MICRO));
                                ConditionA.AddTest(verifystablecontrol);

                                // The XCE packet that Get_XCEpkt_before_xcevIdealAssertion picks
                                // relative to the stabilization assertion sets the time at which
                                // the rectified values are sampled.
                                QIMsg msgGet = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(phaseControl.qIMsgs, mppXceIdeal);
                                if (msgGet != null)
                                {
                                    gcoil_tPLAP.UpdateTestResult(TestResult.Info);
                                    double VRead = -1, IRead = -1, VRect = -1, IRect = -1, VOut = -1;
                                    // All readings start at -1. Only VRead is compared with the
                                    // limits, and IRect and VOut feed the mapping call below.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgGet.dStartTime, out VRead, out IRead, out VRect, out IRect, out VOut);
                                    double min = -1, max = -1;
                                    // The limits for the 14 V target come from
                                    // getMinAndMaxVoltageLimit. Both bounds are inclusive, so a
                                    // reading equal to min or max grades Info.
                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(14, out min, out max);
                                    if (VRead >= min && VRead <= max) Vrect14v.UpdateTestResult(TestResult.Info);
                                    else Vrect14v.UpdateTestResult(TestResult.FAIL);
                                    // The "##.###" format keeps at most three decimals and drops
                                    // trailing zeros. For example, 14.0503 prints as "14.05" and
                                    // 0.5 prints as ".5".
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrect14v, msgGet.GlobalPktIndex, IRect, IRect + VOut, " Measured Vrect is " + VRead.ToString("##.###") + "V");
                                }
                                else
                                {
                                    Vrect14v.UpdateTestResult(TestResult.FAIL);
                                    Vrect14v.UpdateTestDesc("XCE packet not found at power transfer stabilizing");
                                }
                                ConditionA.AddTest(Vrect14v);
                                // Regulation counts as met by the first PLA packet whose desired
                                // rectified power decodes above 14.25, which is 15 × 0.95. In
                                // condition A any PLA packet of the phase counts, while B and C
                                // accept only packets after stabilization.
                                QIMsg GetData = msgPLAPackets.Find(x => x.iMsgElements.GetMsgElement(MsgDecodedEnum.PLAPowerControlHoldoffPacketdesiredRectifiedPower_SSPSSPpowerValueMajorMinorEncoding).DecodedVal > 14.25);
                                if (GetData == null)
                                {
                                    Verify15w.UpdateTestResult(TestResult.FAIL);
                                    Verify15w.UpdateTestDesc("PTx failed to regulate to 15W, verify setup and rerun");
                                    ConditionA.AddTest(Verify15w);
                                }
                                else
                                {
                                    Verify15w.UpdateTestResult(TestResult.Info);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verify15w, GetData, "Regulated to 15W at " + StaticHelpers.FormatTime(GetData.dStartTime, Units.MICRO));
                                    ConditionA.AddTest(Verify15w);

                                    // Walks the PLA packets that start after stabilization and
                                    // stops at the first one answered with a PLAReply. Packets
                                    // with no response, or with a response of another type, just
                                    // move the loop on.
                                    foreach (var item in msgPLAPackets)
                                    {
                                        if (item.dStartTime > mppXceIdeal.dStartTime)
                                        {
                                            // The response is looked up within the power phase's
                                            // messages, keyed by PLASSPMode360Param.
                                            QIMsg msgRespPLA = ObjComm.obj_MPPhelper.GetQImessageResponse(phaseControl.qIMsgs, item, MsgDecodedEnum.PLASSPMode360Param);
                                            if (msgRespPLA != null)
                                            {
                                                if (msgRespPLA.msgType == MsgType.PLAReply)
                                                {
                                                    // The offset comes from the latest
                                                    // MPPPpDynamicOffsetA assertion, in list order, that
                                                    // starts before the reply. For example, with
                                                    // assertions carrying 300 and then 250 before the
                                                    // reply, 250 is recorded.
                                                    List<AssersionMsg> asserversionMsgs = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgRespPLA.dStartTime && x.msgType == MsgType.MPPPpDynamicOffsetA);
                                                    if (asserversionMsgs.Count > 0)
                                                    {
                                                        AssersionMsg item1 = asserversionMsgs.Last();
                                                        // ParamValue is cast to int, and the row text
                                                        // reports it in mW.
                                                        PPR_offset_A = (int)item1.assertionMsgElements.GetMsgElement(MsgDecodedEnum.MPPtparampprOffsetLimitpprOffsetLimitMppDynamicOffsetAEncoding).ParamValue;
                                                        PPR_offsetA.TestResult = TestResult.Info;
                                                        PPR_offsetA.UpdateTestDesc(string.Format("Recorded PPR_offset_A : {0}mW", PPR_offset_A));

                                                    }
                                                    else
                                                    {
                                                        PPR_offsetA.TestResult = TestResult.FAIL;
                                                        PPR_offsetA.UpdateTestDesc("TPR unable to apply offsets");

                                                    }
                                                    ConditionA.AddTest(PPR_offsetA);

                                                    // verifynak is set to Info here but is added to the
                                                    // condition only after the loop, by whichever branch
                                                    // follows.
                                                    verifynak.TestResult = TestResult.Info;
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifynak, msgRespPLA, string.Format("{0} Response message found at {1}", msgRespPLA.msgType, StaticHelpers.FormatTime(msgRespPLA.dStartTime, Units.MICRO)));
                                                    // The break ends the search at the first PLAReply,
                                                    // so later replies and their offsets are ignored.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // This is the fallback when the loop recorded nothing. The NAK
                                    // row is added here too, failed when no PLA reply was found. It
                                    // searches up to the last message of the FC_PTEs phase that
                                    // follows this power phase, and it adds the offset row only if
                                    // an assertion is found there.
                                    if (PPR_offset_A == -1)
                                    {
                                        if (verifynak.TestResult != TestResult.Info)
                                        {
                                            verifynak.TestResult = TestResult.FAIL;
                                            verifynak.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ConditionA.AddTest(verifynak);
                                        var endPhase = ObjComm.objhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FC_PTEs, phaseControl.index, 0);
                                        if (endPhase != null)
                                        {
                                            var asserversionMsgs = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < endPhase.qIMsgs.Last().dStartTime && x.msgType == MsgType.MPPPpDynamicOffsetA);
                                            if (asserversionMsgs.Count > 0)
                                            {
                                                // Takes the latest matching assertion, the same
                                                // choice as inside the loop. If none is found, the
                                                // offset stays -1 and the NOT_RUN check below
                                                // reports the row.
                                                PPR_offset_A = (int)asserversionMsgs.Last().assertionMsgElements.GetMsgElement(MsgDecodedEnum.MPPtparampprOffsetLimitpprOffsetLimitMppDynamicOffsetAEncoding).ParamValue;
                                                PPR_offsetA.TestResult = TestResult.Info;
                                                PPR_offsetA.UpdateTestDesc(string.Format("Recorded PPR_offset_A : {0}mW", PPR_offset_A));
                                                ConditionA.AddTest(PPR_offsetA);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // On this branch the offset was recorded in the loop,
                                        // which also set verifynak to Info. The NOT_RUN test only
                                        // covers a row that no path has touched.
                                        if (verifynak.TestResult == TestResult.NOT_RUN)
                                        {
                                            verifynak.TestResult = TestResult.FAIL;
                                            verifynak.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ConditionA.AddTest(verifynak);
                                    }
                                    // A row still at NOT_RUN was not graded by any path above. It
                                    // is reported as NONE, not FAIL, with a not-received text.
                                    if (PPR_offsetA.TestResult == TestResult.NOT_RUN)
                                    {
                                        PPR_offsetA.TestResult = TestResult.NONE;
                                        PPR_offsetA.UpdateTestDesc("coefficient for condition A is not received");
                                        ConditionA.AddTest(PPR_offsetA);
                                    }
                                }
                            }
                            else
                            {
                                // Without stabilization, none of the Vrect, 15 W, NAK or offset
                                // rows are added, and PPR_offset_A stays as it was.
                                verifystablecontrol.UpdateTestResult(TestResult.FAIL);
                                verifystablecontrol.UpdateTestDesc("Control Not stabilized");
                                ConditionA.AddTest(verifystablecontrol);
                            }
                        }
                        else
                        {
                            // When the power phase has no PLA packets, only the NAK row is
                            // reported, as a tester send failure.
                            verifynak.UpdateTestResult(TestResult.FAIL);
                            verifynak.UpdateTestDesc("Tester unable to send PLA packets, verify setup and rerun");
                            ConditionA.AddTest(verifynak);
                        }
                        #endregion
                    }
                    else
                    {
                        // Setting notrun stops ValidateTest from running B and C. The missing ping
                        // phase is reported on the communication row.
                        notrun = true;
                        Necommunication.UpdateTestResult(TestResult.FAIL);
                        Necommunication.UpdateTestDesc("PTx failed to enter 360kHz Negotiation phase");
                        ConditionA.AddTest(Necommunication);
                    }
                }
                else
                {
                    // Setting notrun here also stops B and C, this time because no CPP power phase
                    // was found.
                    notrun = true;
                    Necommunication.UpdateTestResult(TestResult.FAIL);
                    Necommunication.UpdateTestDesc("PTx failed to enter 360kHz Power transfer phase");
                    ConditionA.AddTest(Necommunication);
                }
                testobj.AddTest(ConditionA);
            }
            catch (Exception Ex)
            {
                // An exception is only logged with the test id. The Condition A row has not been
                // added yet, so it is absent from testobj, and notrun keeps the value it had when
                // the exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + Ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Grades condition B the same way as A, but checks the PLAPX parameters against the values
        /// A stored in QIHelper instead of recording them, and stores its offset in PPR_offset_B.
        /// notrun2 is set only when the power or ping phase is not found. An exception leaves it
        /// false and the Condition B row is not added.
        /// </summary>
        public bool ValidateConditionB(QITestResult testobj, QIvalidationhelper QIPktData, out bool notrun2)
        {
            notrun2 = false;
            bool bRetVal = false;
            try
            {
                QITestResult ConditionB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Condition B", 0);
                QITestResult Necommunication = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with PTx", 1);
                QITestResult AlphaFMPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR's PLAPX packet_" + AlphaFM, 2);
                QITestResult AlphaFMDCPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR's PLAPX packet_" + AlphaFM_DC, 3);
                QITestResult gcoil_tPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR's PLAPX packet_" + gcoil_t, 4);
                QITestResult Verify15w = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTphase 15W power", 5);
                QITestResult gcoil_rPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx " + gcoil_r, 6);
                QITestResult verifynak = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NAK response for PLAX packet", 7);
                QITestResult PPR_offsetB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Record PPR_Offset_B", 8);
                QITestResult verifystablecontrol = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Stabilized", 9);
                QITestResult Vrect14v = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vrect 14V", 10);

                // The same phase lookup as condition A, applied to B's capture.
                QIPhaseControl phaseControl = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.FC_PPm, MsgType.CPP);
                if (phaseControl != null)
                {
                    QIPhaseControl prev_ping_phase_control = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.FC_Idnp, phaseControl.index);
                    if (prev_ping_phase_control != null)
                    {

                        #region PLAPX packet
                        QIMsg msgPLAPX_packet = prev_ping_phase_control.qIMsgs.Find((x) => (int)(x.msgType) == (int)MsgType.PLAPX && x.msgCategory == MsgCategory.REQ);
                        if (msgPLAPX_packet != null)
                        {
                            QIMsgElement ME_alphaFM = msgPLAPX_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketalphafm_APlappacketfactorfMinMixedEncoding);
                            QIMsgElement ME_alphaFM_DC = msgPLAPX_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketalphafmDC_APlappacketfactorfMinDCEncoding);
                            QIMsgElement ME_gcoil_t = msgPLAPX_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketcoil_APlappacketcoilNumberEncoding);
                            // Unlike A, none of the three rows gets timed text from the mapping
                            // call.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AlphaFMPLAP, msgPLAPX_packet);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AlphaFMDCPLAP, msgPLAPX_packet);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gcoil_tPLAP, msgPLAPX_packet);
                            if (ME_alphaFM != null)
                            {
                                // Requires an exact match with the alphaFM that A recorded. The
                                // failure text adds the expected value only when A's value is not
                                // -1.
                                if (ME_alphaFM.ParamValue == QIHelper.alphaFM)
                                {
                                    AlphaFMPLAP.UpdateTestResult(TestResult.Info);
                                    AlphaFMPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} (decoded raw data value : {2})", AlphaFM, ME_alphaFM.ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(ME_alphaFM.ParamValue, MsgDecodedEnum.APlappacketalphafm_APlappacketfactorfMinMixedEncoding)));
                                }
                                else
                                {
                                    AlphaFMPLAP.UpdateTestResult(TestResult.FAIL);
                                    // For example, a reading of 5 against a stored -1 prints
                                    // "Recorded αFM data is (5) " with no expected part.
                                    AlphaFMPLAP.UpdateTestDesc(string.Format("Recorded {0} data is ({1}) {2}", AlphaFM, ME_alphaFM.ParamValue, QIHelper.alphaFM != -1 ? string.Format(" , expected value {0}", QIHelper.alphaFM) : ""));
                                }
                            }
                            else
                            {
                                AlphaFMPLAP.UpdateTestResult(TestResult.FAIL);
                                AlphaFMPLAP.UpdateTestDesc(AlphaFM + " data not found, verify setup and rerun");
                            }
                            if (ME_alphaFM_DC != null)
                            {
                                // The same rule applies to alphaFM_DC against A's stored value.
                                if (ME_alphaFM_DC.ParamValue == QIHelper.alphaFM_DC)
                                {
                                    AlphaFMDCPLAP.UpdateTestResult(TestResult.Info);
                                    AlphaFMDCPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1}  (decoded raw data value : {2})", AlphaFM_DC, ME_alphaFM_DC.ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(ME_alphaFM_DC.ParamValue, MsgDecodedEnum.APlappacketalphafmDC_APlappacketfactorfMinDCEncoding)));
                                }
                                else
                                {
                                    AlphaFMDCPLAP.UpdateTestResult(TestResult.FAIL);
                                    AlphaFMDCPLAP.UpdateTestDesc(string.Format("Recorded {0} data is ({1}) {2}", AlphaFM_DC, ME_alphaFM_DC.ParamValue, QIHelper.alphaFM_DC != -1 ? string.Format(" , expected value {0}", QIHelper.alphaFM_DC) : ""));
                                }
                            }
                            else
                            {
                                AlphaFMDCPLAP.UpdateTestResult(TestResult.FAIL);
                                AlphaFMDCPLAP.UpdateTestDesc(AlphaFM_DC + " data not found, verify setup and rerun");
                            }
                            if (ME_gcoil_t != null)
                            {

                                // Here the expected gcoil_t is A's g_Coil_tx passed through
                                // getCoilValueInPLAPPacket, while alphaFM and alphaFM_DC are
                                // compared unchanged.
                                int gcoil_t_value = ObjComm.obj_MPPhelper.getCoilValueInPLAPPacket(QIHelper.g_Coil_tx);
                                if (ME_gcoil_t.ParamValue == gcoil_t_value)
                                {
                                    gcoil_tPLAP.UpdateTestResult(TestResult.Info);
                                    gcoil_tPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} (decoded raw data value : {2})", gcoil_t, ME_gcoil_t.ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(ME_gcoil_t.ParamValue, MsgDecodedEnum.APlappacketcoil_APlappacketcoilNumberEncoding)));
                                }
                                else
                                {
                                    gcoil_tPLAP.UpdateTestResult(TestResult.FAIL);
                                    gcoil_tPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} , expected value ( {2})", gcoil_t, ME_gcoil_t.ParamValue, gcoil_t_value));
                                }
                            }
                            else
                            {
                                gcoil_tPLAP.UpdateTestResult(TestResult.FAIL);
                                gcoil_tPLAP.UpdateTestDesc(gcoil_t + " data not found, verify setup and rerun");
                            }
                            // All three rows are added together, after grading, in the same order
                            // as in A.
                            ConditionB.AddTest(AlphaFMPLAP);
                            ConditionB.AddTest(AlphaFMDCPLAP);
                            ConditionB.AddTest(gcoil_tPLAP);

                        }
                        else
                        {
                            // When the PLAPX request is not found, only the alpha row is added,
                            // with a not-found text.
                            AlphaFMPLAP.UpdateTestResult(TestResult.FAIL);
                            AlphaFMPLAP.UpdateTestDesc("PLAPX packet not found, verify setup and rerun");
                            ConditionB.AddTest(AlphaFMPLAP);
                        }
                        #endregion

                        #region PLAPX response
                        QIMsg msgPLAPX_response = prev_ping_phase_control.qIMsgs.Find((x) => (int)(x.msgType) == (int)MsgType.PLAPX && x.msgCategory == MsgCategory.RESP);
                        if (msgPLAPX_response != null)
                        {
                            int responsecode = (int)msgPLAPX_response.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding).DecodedVal;
                            // The same 10000 rule as condition A: Info on a match, NONE otherwise.
                            gcoil_rPLAP.UpdateTestResult(responsecode == 10000 ? TestResult.Info : TestResult.NONE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gcoil_rPLAP, msgPLAPX_response, "Received PLAPX at " + StaticHelpers.FormatTime(msgPLAPX_response.dStartTime, Units.MICRO));
                            gcoil_rPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} (decoded raw data value : {2}, Expected value : 1)", gcoil_r, msgPLAPX_response.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding).ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(msgPLAPX_response.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding).ParamValue, MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding)));
                            ConditionB.AddTest(gcoil_rPLAP);
                        }
                        else
                        {
                            gcoil_rPLAP.UpdateTestResult(TestResult.FAIL);
                            gcoil_rPLAP.UpdateTestDesc("Couldn't capture PTx PLAPX packet");
                            ConditionB.AddTest(gcoil_rPLAP);
                        }
                        #endregion

                        List<QIMsg> msgPLAPackets = phaseControl.qIMsgs.FindAll((x) => (int)(x.msgType) == (int)MsgType.Power_Loss_Accounting);
                        if (msgPLAPackets.Count > 0)
                        {
                            // Stabilization is found the same way as in A, as the first
                            // MPPXceIdeal assertion after the first PLA packet.
                            AssersionMsg mppXceIdeal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgPLAPackets.First().dStartTime && x.msgType == MsgType.MPPXceIdeal);
                            if (mppXceIdeal != null)
                            {
                                verifystablecontrol.UpdateTestResult(TestResult.Info);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifystablecontrol, mppXceIdeal, "Control Stabilized at " + StaticHelpers.FormatTime(mppXceIdeal.dStartTime, Units.MICRO));
                                ConditionB.AddTest(verifystablecontrol);

                                QIMsg msgGet = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(phaseControl.qIMsgs, mppXceIdeal);
                                if (msgGet != null)
                                {
                                    gcoil_tPLAP.UpdateTestResult(TestResult.Info);
                                    double VRead = -1, IRead = -1, VRect = -1, IRect = -1, VOut = -1;
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgGet.dStartTime, out VRead, out IRead, out VRect, out IRect, out VOut);
                                    double min = -1, max = -1;
                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(14, out min, out max);
                                    // The Vrect check uses the same inclusive 14 V limits as
                                    // condition A.
                                    if (VRead >= min && VRead <= max) Vrect14v.UpdateTestResult(TestResult.Info);
                                    else Vrect14v.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrect14v, msgGet.GlobalPktIndex, IRect, IRect + VOut, " Measured Vrect is " + VRead.ToString("##.###") + "V");

                                }
                                else
                                {
                                    Vrect14v.UpdateTestResult(TestResult.FAIL);
                                    Vrect14v.UpdateTestDesc("XCE packet not found at power transfer stabilizing");
                                }
                                ConditionB.AddTest(Vrect14v);
                                // Unlike A, only PLA packets after stabilization can satisfy the
                                // 15 W check. A packet above 14.25 sent earlier does not count.
                                QIMsg GetData = msgPLAPackets.Find(x => x.dStartTime > mppXceIdeal.dStartTime && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PLAPowerControlHoldoffPacketdesiredRectifiedPower_SSPSSPpowerValueMajorMinorEncoding).DecodedVal > 14.25);
                                if (GetData == null)
                                {
                                    Verify15w.UpdateTestResult(TestResult.FAIL);
                                    Verify15w.UpdateTestDesc("PTx failed to regulate to 15W, verify setup and rerun");
                                    ConditionB.AddTest(Verify15w);
                                }
                                else
                                {
                                    Verify15w.UpdateTestResult(TestResult.Info);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verify15w, GetData, "Regulated to 15W at " + StaticHelpers.FormatTime(GetData.dStartTime, Units.MICRO));
                                    ConditionB.AddTest(Verify15w);

                                    // The same search as in A: the first PLAReply after
                                    // stabilization, with the loop ending at the break.
                                    foreach (var item in msgPLAPackets)
                                    {
                                        if (item.dStartTime > mppXceIdeal.dStartTime)
                                        {
                                            QIMsg msgRespPLA = ObjComm.obj_MPPhelper.GetQImessageResponse(phaseControl.qIMsgs, item, MsgDecodedEnum.PLASSPMode360Param);
                                            if (msgRespPLA != null)
                                            {
                                                if (msgRespPLA.msgType == MsgType.PLAReply)
                                                {
                                                    // Uses the same MPPPpDynamicOffsetA assertion type
                                                    // and element as condition A, but the value is
                                                    // written to PPR_offset_B.
                                                    var asserversionMsgs = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgRespPLA.dStartTime && x.msgType == MsgType.MPPPpDynamicOffsetA);
                                                    if (asserversionMsgs.Count > 0)
                                                    {
                                                        var item1 = asserversionMsgs.Last();
                                                        PPR_offset_B = (int)item1.assertionMsgElements.GetMsgElement(MsgDecodedEnum.MPPtparampprOffsetLimitpprOffsetLimitMppDynamicOffsetAEncoding).ParamValue;
                                                        PPR_offsetB.TestResult = TestResult.Info;
                                                        PPR_offsetB.UpdateTestDesc(string.Format("Recorded PPR_offset_B : {0}mW", PPR_offset_B));
                                                    }
                                                    else
                                                    {
                                                        PPR_offsetB.TestResult = TestResult.FAIL;
                                                        PPR_offsetB.UpdateTestDesc("TPR unable to apply offsets");
                                                    }
                                                    ConditionB.AddTest(PPR_offsetB);

                                                    verifynak.TestResult = TestResult.Info;
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifynak, msgRespPLA, string.Format("{0} Response message found at {1}", msgRespPLA.msgType, StaticHelpers.FormatTime(msgRespPLA.dStartTime, Units.MICRO)));
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // The same fallback as in condition A, filling PPR_offset_B
                                    // from assertions before the end of the FC_PTEs phase.
                                    if (PPR_offset_B == -1)
                                    {
                                        if (verifynak.TestResult != TestResult.Info)
                                        {
                                            verifynak.TestResult = TestResult.FAIL;
                                            verifynak.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ConditionB.AddTest(verifynak);
                                        var endPhase = ObjComm.objhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FC_PTEs, phaseControl.index, 0);
                                        if (endPhase != null)
                                        {
                                            var asserversionMsgs = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < endPhase.qIMsgs.Last().dStartTime && x.msgType == MsgType.MPPPpDynamicOffsetA);
                                            if (asserversionMsgs.Count > 0)
                                            {
                                                PPR_offset_B = (int)asserversionMsgs.Last().assertionMsgElements.GetMsgElement(MsgDecodedEnum.MPPtparampprOffsetLimitpprOffsetLimitMppDynamicOffsetAEncoding).ParamValue;
                                                PPR_offsetB.TestResult = TestResult.Info;
                                                PPR_offsetB.UpdateTestDesc(string.Format("Recorded PPR_offset_B : {0}mW", PPR_offset_B));
                                                ConditionB.AddTest(PPR_offsetB);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (verifynak.TestResult == TestResult.NOT_RUN)
                                        {
                                            verifynak.TestResult = TestResult.FAIL;
                                            verifynak.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ConditionB.AddTest(verifynak);
                                    }
                                    // The same NOT_RUN rule as in A: an untouched offset row is
                                    // reported as NONE.
                                    if (PPR_offsetB.TestResult == TestResult.NOT_RUN)
                                    {
                                        PPR_offsetB.TestResult = TestResult.NONE;
                                        PPR_offsetB.UpdateTestDesc("coefficient for condition B is not received");
                                        ConditionB.AddTest(PPR_offsetB);
                                    }
                                }
                            }
                            else
                            {
                                verifystablecontrol.UpdateTestResult(TestResult.FAIL);
                                verifystablecontrol.UpdateTestDesc("Control Not stabilized");
                                ConditionB.AddTest(verifystablecontrol);
                            }
                        }
                        else
                        {
                            verifynak.UpdateTestResult(TestResult.FAIL);
                            verifynak.UpdateTestDesc("Tester unable to send PLA packets, verify setup and rerun");
                            ConditionB.AddTest(verifynak);
                        }
                    }
                    else
                    {
                        // Setting notrun2 stops ValidateTest before condition C.
                        notrun2 = true;
                        Necommunication.UpdateTestResult(TestResult.FAIL);
                        Necommunication.UpdateTestDesc("PTx failed to enter 360kHz Negotiation phase");
                        ConditionB.AddTest(Necommunication);
                    }
                }
                else
                {
                    notrun2 = true;
                    Necommunication.UpdateTestResult(TestResult.FAIL);
                    Necommunication.UpdateTestDesc("PTx failed to enter 360kHz Power transfer phase");
                    ConditionB.AddTest(Necommunication);
                }
                // The Condition B row is added last, carrying whichever sub-rows were reached.
                testobj.AddTest(ConditionB);
            }
            catch (Exception Ex)
            {
                // An exception is logged and the Condition B row is not added, while notrun2 keeps
                // its value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + Ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Grades condition C like B and writes PPR_offset_C. It has no notrun output, so
        /// ValidateMaintest runs after it whatever happens here.
        /// </summary>
        public bool ValidateConditionC(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bRetVal = false;
            try
            {
                QITestResult ConditionC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Condition C", 0);
                QITestResult Necommunication = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with PTx", 1);
                QITestResult AlphaFMPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR's PLAPX packet_" + AlphaFM, 2);
                QITestResult AlphaFMDCPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR's PLAPX packet_" + AlphaFM_DC, 3);
                QITestResult gcoil_tPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR's PLAPX packet_" + gcoil_t, 4);
                QITestResult Verify15w = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTphase 15W power", 5);
                QITestResult gcoil_rPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx " + gcoil_r, 6);
                QITestResult verifynak = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NAK response for PLAX packet", 7);
                QITestResult PPR_offsetC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Record PPR_Offset_C", 8);
                QITestResult verifystablecontrol = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Stabilized", 9);
                QITestResult Vrect14v = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vrect 14V", 10);

                QIPhaseControl phaseControl = ObjComm.obj_MPPhelper.GetMaxPhaseMsgs(QIPktData, Phase_Type.FC_PPm, MsgType.CPP);
                if (phaseControl != null)
                {
                    QIPhaseControl prev_ping_phase_control = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.FC_Idnp, phaseControl.index);
                    if (prev_ping_phase_control != null)
                    {

                        #region PLAPX packet
                        QIMsg msgPLAPX_packet = prev_ping_phase_control.qIMsgs.Find((x) => (int)(x.msgType) == (int)MsgType.PLAPX && x.msgCategory == MsgCategory.REQ);
                        if (msgPLAPX_packet != null)
                        {
                            QIMsgElement ME_alphaFM = msgPLAPX_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketalphafm_APlappacketfactorfMinMixedEncoding);
                            QIMsgElement ME_alphaFM_DC = msgPLAPX_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketalphafmDC_APlappacketfactorfMinDCEncoding);
                            QIMsgElement ME_gcoil_t = msgPLAPX_packet.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketcoil_APlappacketcoilNumberEncoding);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AlphaFMPLAP, msgPLAPX_packet);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AlphaFMDCPLAP, msgPLAPX_packet);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gcoil_tPLAP, msgPLAPX_packet);
                            if (ME_alphaFM != null)
                            {
                                // In C the stored alphaFM and alphaFM_DC are passed through
                                // getCoilValueInPLAPPacket before the comparison, while gcoil_t is
                                // compared directly with A's g_Coil_tx. This is the reverse of
                                // condition B.
                                int alphafm_value = ObjComm.obj_MPPhelper.getCoilValueInPLAPPacket(QIHelper.alphaFM);

                                if (ME_alphaFM.ParamValue == alphafm_value)
                                {
                                    AlphaFMPLAP.UpdateTestResult(TestResult.Info);
                                    AlphaFMPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} (decoded raw data value : {2})", AlphaFM, ME_alphaFM.ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(ME_alphaFM.ParamValue, MsgDecodedEnum.APlappacketalphafm_APlappacketfactorfMinMixedEncoding)));
                                }
                                else
                                {
                                    AlphaFMPLAP.UpdateTestResult(TestResult.FAIL);
                                    // Unlike B, this failure text always includes the expected
                                    // value, even when it came from a -1 stored by A.
                                    AlphaFMPLAP.UpdateTestDesc(string.Format("Recorded {0} data is ({1}) , expected value ({2})", AlphaFM, ME_alphaFM.ParamValue, alphafm_value));
                                }
                            }
                            else
                            {
                                AlphaFMPLAP.UpdateTestResult(TestResult.FAIL);
                                AlphaFMPLAP.UpdateTestDesc(AlphaFM + " data not found, verify setup and rerun");
                            }
                            if (ME_alphaFM_DC != null)
                            {
                                int alphafm_dc_value = ObjComm.obj_MPPhelper.getCoilValueInPLAPPacket(QIHelper.alphaFM_DC);

                                if (ME_alphaFM_DC.ParamValue == alphafm_dc_value)
                                {
                                    AlphaFMDCPLAP.UpdateTestResult(TestResult.Info);
                                    AlphaFMDCPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1}  (decoded raw data value : {2})", AlphaFM_DC, ME_alphaFM_DC.ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(ME_alphaFM_DC.ParamValue, MsgDecodedEnum.APlappacketalphafmDC_APlappacketfactorfMinDCEncoding)));
                                }
                                else
                                {
                                    AlphaFMDCPLAP.UpdateTestResult(TestResult.FAIL);
                                    AlphaFMDCPLAP.UpdateTestDesc(string.Format("Recorded {0} data is ({1}) , expected value ({2})", AlphaFM_DC, ME_alphaFM_DC.ParamValue, alphafm_dc_value));
                                }
                            }
                            else
                            {
                                AlphaFMDCPLAP.UpdateTestResult(TestResult.FAIL);
                                AlphaFMDCPLAP.UpdateTestDesc(AlphaFM_DC + " data not found, verify setup and rerun");
                            }
                            if (ME_gcoil_t != null)
                            {

                                if (ME_gcoil_t.ParamValue == QIHelper.g_Coil_tx)
                                {
                                    gcoil_tPLAP.UpdateTestResult(TestResult.Info);
                                    gcoil_tPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} (decoded raw data value : {2})", gcoil_t, ME_gcoil_t.ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(ME_gcoil_t.ParamValue, MsgDecodedEnum.APlappacketcoil_APlappacketcoilNumberEncoding)));
                                }
                                else
                                {
                                    gcoil_tPLAP.UpdateTestResult(TestResult.FAIL);
                                    // The expected part appears here only when A's g_Coil_tx is
                                    // not -1.
                                    gcoil_tPLAP.UpdateTestDesc(string.Format("Recorded {0} data is  {1} {2}", gcoil_t, ME_gcoil_t.ParamValue, QIHelper.g_Coil_tx != -1 ? string.Format(" , expected value {0}", QIHelper.g_Coil_tx) : ""));
                                }
                            }
                            else
                            {
                                gcoil_tPLAP.UpdateTestResult(TestResult.FAIL);
                                gcoil_tPLAP.UpdateTestDesc(gcoil_t + " data not found, verify setup and rerun");
                            }
                            ConditionC.AddTest(AlphaFMPLAP);
                            ConditionC.AddTest(AlphaFMDCPLAP);
                            ConditionC.AddTest(gcoil_tPLAP);

                        }
                        else
                        {
                            AlphaFMPLAP.UpdateTestResult(TestResult.FAIL);
                            AlphaFMPLAP.UpdateTestDesc("PLAPX packet not found, verify setup and rerun");
                            ConditionC.AddTest(AlphaFMPLAP);
                        }
                        #endregion

                        #region PLAPX response
                        QIMsg msgPLAPX_response = prev_ping_phase_control.qIMsgs.Find((x) => (int)(x.msgType) == (int)MsgType.PLAPX && x.msgCategory == MsgCategory.RESP);
                        if (msgPLAPX_response != null)
                        {
                            int responsecode = (int)msgPLAPX_response.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding).DecodedVal;
                            gcoil_rPLAP.UpdateTestResult(responsecode == 10000 ? TestResult.Info : TestResult.NONE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gcoil_rPLAP, msgPLAPX_response, "Received PLAPX at " + StaticHelpers.FormatTime(msgPLAPX_response.dStartTime, Units.MICRO));
                            gcoil_rPLAP.UpdateTestDesc(string.Format("Recorded {0} data is {1} (decoded raw data value : {2}, Expected value : 1)", gcoil_r, msgPLAPX_response.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding).ParamValue, ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(msgPLAPX_response.iMsgElements.GetMsgElement(MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding).ParamValue, MsgDecodedEnum.APlappacketoffset_APlappacketResponseEncoding)));
                            ConditionC.AddTest(gcoil_rPLAP);
                        }
                        else
                        {
                            gcoil_rPLAP.UpdateTestResult(TestResult.FAIL);
                            gcoil_rPLAP.UpdateTestDesc("Couldn't capture PTx PLAPX packet");
                            ConditionC.AddTest(gcoil_rPLAP);
                        }
                        #endregion
                        List<QIMsg> msgPLAPackets = phaseControl.qIMsgs.FindAll((x) => (int)(x.msgType) == (int)MsgType.Power_Loss_Accounting);
                        if (msgPLAPackets.Count > 0)
                        {

                            // Stabilization is taken from C's capture in the same way as in A and
                            // B.
                            AssersionMsg mppXceIdeal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgPLAPackets.First().dStartTime && x.msgType == MsgType.MPPXceIdeal);
                            if (mppXceIdeal != null)
                            {
                                verifystablecontrol.UpdateTestResult(TestResult.Info);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifystablecontrol, mppXceIdeal, "Control Stabilized at " + StaticHelpers.FormatTime(mppXceIdeal.dStartTime, Units.MICRO));
                                ConditionC.AddTest(verifystablecontrol);

                                QIMsg msgGet = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(phaseControl.qIMsgs, mppXceIdeal);
                                if (msgGet != null)
                                {
                                    gcoil_tPLAP.UpdateTestResult(TestResult.Info);
                                    double VRead = -1, IRead = -1, VRect = -1, IRect = -1, VOut = -1;
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgGet.dStartTime, out VRead, out IRead, out VRect, out IRect, out VOut);
                                    double min = -1, max = -1;
                                    ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(14, out min, out max);
                                    if (VRead >= min && VRead <= max) Vrect14v.UpdateTestResult(TestResult.Info);
                                    else Vrect14v.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrect14v, msgGet.GlobalPktIndex, IRect, IRect + VOut, " Measured Vrect is " + VRead.ToString("##.###") + "V");

                                }
                                else
                                {
                                    Vrect14v.UpdateTestResult(TestResult.FAIL);
                                    Vrect14v.UpdateTestDesc("XCE packet not found at power transfer stabilizing");
                                }
                                ConditionC.AddTest(Vrect14v);
                                // As in B, only PLA packets after stabilization count for the 15 W
                                // check.
                                QIMsg GetData = msgPLAPackets.Find(x => x.dStartTime > mppXceIdeal.dStartTime && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PLAPowerControlHoldoffPacketdesiredRectifiedPower_SSPSSPpowerValueMajorMinorEncoding).DecodedVal > 14.25);
                                if (GetData == null)
                                {
                                    Verify15w.UpdateTestResult(TestResult.FAIL);
                                    Verify15w.UpdateTestDesc("PTx failed to regulate to 15W, verify setup and rerun");
                                    ConditionC.AddTest(Verify15w);
                                }
                                else
                                {
                                    Verify15w.UpdateTestResult(TestResult.Info);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Verify15w, GetData, "Regulated to 15W at " + StaticHelpers.FormatTime(GetData.dStartTime, Units.MICRO));
                                    ConditionC.AddTest(Verify15w);

                                    foreach (var item in msgPLAPackets)
                                    {
                                        if (item.dStartTime > mppXceIdeal.dStartTime)
                                        {
                                            QIMsg msgRespPLA = ObjComm.obj_MPPhelper.GetQImessageResponse(phaseControl.qIMsgs, item, MsgDecodedEnum.PLASSPMode360Param);
                                            if (msgRespPLA != null)
                                            {
                                                if (msgRespPLA.msgType == MsgType.PLAReply)
                                                {
                                                    // Again uses the MPPPpDynamicOffsetA assertion, this
                                                    // time filling PPR_offset_C.
                                                    var asserversionMsgs = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < msgRespPLA.dStartTime && x.msgType == MsgType.MPPPpDynamicOffsetA);
                                                    if (asserversionMsgs.Count > 0)
                                                    {
                                                        var item1 = asserversionMsgs.Last();
                                                        PPR_offset_C = (int)item1.assertionMsgElements.GetMsgElement(MsgDecodedEnum.MPPtparampprOffsetLimitpprOffsetLimitMppDynamicOffsetAEncoding).ParamValue;
                                                        PPR_offsetC.UpdateTestResult(TestResult.Info);
                                                        PPR_offsetC.UpdateTestDesc(string.Format("Recorded PPR_offset_C : {0}mW", PPR_offset_C));
                                                    }
                                                    else
                                                    {
                                                        PPR_offsetC.UpdateTestResult(TestResult.FAIL);
                                                        PPR_offsetC.UpdateTestDesc("TPR unable to apply offsets");
                                                    }
                                                    ConditionC.AddTest(PPR_offsetC);

                                                    verifynak.TestResult = TestResult.Info;
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verifynak, msgRespPLA, string.Format("{0} Response message found at {1}", msgRespPLA.msgType, StaticHelpers.FormatTime(msgRespPLA.dStartTime, Units.MICRO)));
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // The same fallback as in condition A, filling PPR_offset_C.
                                    if (PPR_offset_C == -1)
                                    {
                                        if (verifynak.TestResult != TestResult.Info)
                                        {
                                            verifynak.TestResult = TestResult.FAIL;
                                            verifynak.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ConditionC.AddTest(verifynak);
                                        var endPhase = ObjComm.objhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FC_PTEs, phaseControl.index, 0);
                                        if (endPhase != null)
                                        {
                                            var asserversionMsgs = QIPktData.FWassersionMsgs.FindAll(x => x.dStartTime < endPhase.qIMsgs.Last().dStartTime && x.msgType == MsgType.MPPPpDynamicOffsetA);
                                            if (asserversionMsgs.Count > 0)
                                            {
                                                PPR_offset_C = (int)asserversionMsgs.Last().assertionMsgElements.GetMsgElement(MsgDecodedEnum.MPPtparampprOffsetLimitpprOffsetLimitMppDynamicOffsetAEncoding).ParamValue;
                                                PPR_offsetC.TestResult = TestResult.Info;
                                                PPR_offsetC.UpdateTestDesc(string.Format("Recorded PPR_offset_C : {0}mW", PPR_offset_C));
                                                ConditionC.AddTest(PPR_offsetC);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (verifynak.TestResult == TestResult.NOT_RUN)
                                        {
                                            verifynak.TestResult = TestResult.FAIL;
                                            verifynak.UpdateTestDesc("NAK response is not observed for PLA packets");
                                        }
                                        ConditionC.AddTest(verifynak);
                                    }
                                    if (PPR_offsetC.TestResult == TestResult.NOT_RUN)
                                    {
                                        PPR_offsetC.TestResult = TestResult.NONE;
                                        PPR_offsetC.UpdateTestDesc("coefficient for condition C is not received");
                                        ConditionC.AddTest(PPR_offsetC);
                                    }
                                }
                            }
                            else
                            {
                                verifystablecontrol.UpdateTestResult(TestResult.FAIL);
                                verifystablecontrol.UpdateTestDesc("Control Not stabilized");
                                ConditionC.AddTest(verifystablecontrol);
                            }
                        }
                        else
                        {
                            verifynak.UpdateTestResult(TestResult.FAIL);
                            verifynak.UpdateTestDesc("Tester unable to send PLA packets, verify setup and rerun");
                            ConditionC.AddTest(verifynak);
                        }

                    }
                    else
                    {
                        // The missing phase is reported, but nothing stops ValidateMaintest. It
                        // then fails unless PPR_offset_C already holds a value other than -1.
                        Necommunication.UpdateTestResult(TestResult.FAIL);
                        Necommunication.UpdateTestDesc("PTx failed to enter 360kHz Negotiation phase");
                        ConditionC.AddTest(Necommunication);
                    }
                }
                else
                {
                    Necommunication.UpdateTestResult(TestResult.FAIL);
                    Necommunication.UpdateTestDesc("PTx failed to enter 360kHz Power transfer phase");
                    ConditionC.AddTest(Necommunication);
                }
                testobj.AddTest(ConditionC);
            }
            catch (Exception Ex)
            {
                // An exception is logged and the Condition C row is not added. ValidateTest still
                // calls ValidateMaintest afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + Ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Compares the B and C offsets with A's, adding two rows to the parent result only when
        /// all three offsets were recorded. An offset lower than A's gives Info, otherwise NONE.
        /// For example, A = 500, B = 300 and C = 500 grade B Info and C NONE, because equal values
        /// take the else branch.
        /// </summary>
        public void ValidateMaintest(QITestResult testobj)
        {
            QITestResult ConditionAandB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Compare PPR_offset A and B", 1);
            QITestResult ConditionAandC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Compare PPR_offset A and C", 2);
            if (!(PPR_offset_A == -1 || PPR_offset_B == -1 || PPR_offset_C == -1))
            {
                if (PPR_offset_B < PPR_offset_A)
                {
                    ConditionAandB.UpdateTestResult(TestResult.Info);
                    ConditionAandB.UpdateTestDesc("PPR_offset_B < PPR_offset_A");
                }
                else
                {
                    ConditionAandB.UpdateTestResult(TestResult.NONE);
                    ConditionAandB.UpdateTestDesc("PPR_offset_B > PPR_offset_A");
                }
                if (PPR_offset_C < PPR_offset_A)
                {
                    ConditionAandC.UpdateTestResult(TestResult.Info);
                    ConditionAandC.UpdateTestDesc("PPR_offset_C < PPR_offset_A");
                }
                else
                {
                    ConditionAandC.UpdateTestResult(TestResult.NONE);
                    ConditionAandC.UpdateTestDesc("PPR_offset_C > PPR_offset_A");
                }
                testobj.AddTest(ConditionAandB);
                testobj.AddTest(ConditionAandC);
            }
            else
            {
                // If any offset is still -1, no comparison rows are added and the parent result
                // itself is failed with a tracking message.
                testobj.UpdateTestDesc("TPR unable to track the offsets");
                testobj.UpdateTestResult(TestResult.FAIL);
            }
        }
        /// <summary>
        /// Works on the last capture in the list, which ExecuteTestcase has just added. When
        /// isRenegotiateObserved finds a renegotiation in that capture's phase list,
        /// mergeRenegoPhaseWithPTphase merges it with the power transfer phase before ValidateTest
        /// grades the capture. Every call follows an Add, so the list is never empty here.
        /// </summary>
        void MergeRenegintoPTphase(List<QIvalidationhelper> filteredPackets)
        {
            if (ObjComm.obj_MPPhelper.isRenegotiateObserved(filteredPackets.Last().QIPhaseControl))
                ObjComm.obj_MPPhelper.mergeRenegoPhaseWithPTphase(filteredPackets.Last().QIPhaseControl);
        }
    }
}
