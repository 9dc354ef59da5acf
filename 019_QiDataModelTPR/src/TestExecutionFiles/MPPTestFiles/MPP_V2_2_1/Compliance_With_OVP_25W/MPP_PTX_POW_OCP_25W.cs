/*
 * Measures the transmitter's peak coil current while the TPR shorts its rectified output, and
 * passes the case when the measured peak is below 6.7A. ExecuteTestcase needs the short fixture.
 * It lets the user stop on a firmware mismatch, then requires the maximum gain position from the
 * sweep dependency unless the case is for another coil position. When those conditions hold, it
 * runs the power transfer sequence and stores the captured messages. ValidateTest and
 * ValidateSubTest re-check the same dependency through the shared isOtherPositionTestcase flag and
 * then grade the first stored capture. verifyPeakCurrent_TR1 walks the firmware assertion messages
 * in order: stable XCE, short command, peak measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_OVP_25W
{
    public class MPP_PTX_POW_OCP_25W : TCExecutionAbstract
    {
        #region User Defined Functions
        public override void PreExecutionCheck()
        {
            //Nothing found to support this method
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Set by ExecuteTestcase and read by both validation methods. If ExecuteTestcase skips
        /// past the point where it is assigned, because the fixture is missing or the user chose
        /// OK, validation sees the value already held.
        /// </summary>
        private bool isOtherPositionTestcase = false;
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Without the short fixture nothing is run or captured, so later validation ends in
            // NA.
            if (FWAppObj.FWHost.IsShortFixtureConnected)
            {
                // Starting at Cancel means matching firmware versions proceed with no prompt. Only
                // a mismatch asks the user, where OK aborts and Cancel continues.
                DialogResult dialogResult = DialogResult.Cancel;

                if (FWAppObj.FWHost.ReadShortcircuitBoardFWVersion != FWAppObj.FWHost.ExpectedShortFixtureFWVersion)
                {
                    dialogResult = FWAppObj.FWHost.ShowMessage(
                            $"Read Short Fixture firmware version v{FWAppObj.FWHost.ReadShortcircuitBoardFWVersion} " +
                            $"is not matching with supported version v{FWAppObj.FWHost.ExpectedShortFixtureFWVersion}.\n" +
                            "Please click OK to cancel test case and update firmware, click Cancel to proceed", $"{FWAppObj.FWHost.AppDisplayName}",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                }

                if (dialogResult == DialogResult.Cancel)
                {
                    // True for every coil position other than Position1; those cases skip the
                    // maximum gain requirement and the placement prompt.
                    isOtherPositionTestcase = !EnumHelper.GetCoilPositionFromEnum(testCase.TestCaseEnum).Equals(EnumHelper.GetEnumDescription(CoilPositionField.Position1));
                    // Refreshes QIHelper.MaximumGainPosition_25W from the dependency test. The
                    // value -1 means no position is available.
                    ObjComm.obj_MPPhelper.CheckIfDependencyTestCaseExecutedAndUpdateValue(TestDependencyFields.MAX_GAIN_POSITION);
                    if (QIHelper.MaximumGainPosition_25W != -1 || isOtherPositionTestcase)
                    {
                        // The placement prompt only applies to Position1, which relies on the
                        // sweep result.
                        if (!isOtherPositionTestcase)
                            FWAppObj.FWHost.ShowMessage("Place the power transmitter product on TPR in the maximum gain position Zmax_gain " + QIHelper.MaximumGainPosition_25W + " mm derived from MPP.PTX.POW.MAX_GAIN_SWEEP test.");
                        ObjComm.Start_Service(testCase.TestId, null, false, 223);
                        if (testCase.TestResultObject.m_IsSelected)
                        {
                            CoilType expectedCoilType = CoilType.MPP;
                            // The call uses the power transfer phase and the MPP coil. The
                            // captured messages must later contain a power transfer phase for
                            // ValidateSubTest to find.
                            ObjComm.startTestCase_MPP_25W(3, expectedCoilType, MPP_TestCase_Phase_25W.PowerTransferPhase);
                            ObjComm.Pol_UserInteractions(TestAction.PTX_Click_Takeback_Button, CoilType.MPP_ReedSwitchCoil);
                            ObjComm.Pol_UserInteractions(TestAction.PTX_Remove_TakeBackButton, expectedCoilType);
                            ObjComm.waitforvalidMsgs();
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, expectedCoilType));
                        }
                        // Stop_Service runs whether or not the case was selected, so the service
                        // started above is always closed on this branch.
                        ObjComm.Stop_Service(testCase.TestId, null);
                    }
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Please run MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE before " + testCase.DisplayName);
                        // Returns before the Vrect compensation flag is reset, so that flag is
                        // only cleared after an actual run.
                        return false;
                    }
                    // Clears the host's OCP Vrect compensation flag once the run finishes.
                    FWAppObj.FWHost.RTDataManager.enable_Vrect_comp_OCP_Test = false;
                }
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("The short circuit board was not connected and trying to run OCP test cases, Please connect the short circuit board as per the user guide provided in the Help folder and re-run the OCP test cases.");
            }
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // Same dependency rule as ExecuteTestcase. It is checked first so that a missing sweep
            // gives its own message instead of the generic capture failure.
            if (QIHelper.MaximumGainPosition_25W == -1 && !isOtherPositionTestcase)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Please run MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE before " + testCase.DisplayName);
            }
            else if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds the peak current result to TestResultObject. The next line
                // pushes the resulting overall TestResult back through UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            // Single sub-result, index 1. It is added to testobj in the finally block, so it is
            // recorded even when an exception is caught.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Peak Current ", 1);
            try
            {
                if (QIHelper.MaximumGainPosition_25W == -1 && !isOtherPositionTestcase)
                {
                    itest1.UpdateTestResult(TestResult.NA);
                    itest1.UpdateTestDesc("MPP.PTX.POW.MAX_GAIN_SWEEP test case not executed, please execute and re-run this test case");
                }
                else
                {
                    // Selects the power transfer phase that expects a digital ping response. Its
                    // first message's start time is the lower time bound for the search in
                    // verifyPeakCurrent_TR1.
                    QIPhaseControl PTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.DigitalPingResponse);
                    if (PTPhase == null)
                    { itest1.UpdateTestResult(TestResult.NA); itest1.UpdateTestDesc("Power transfer phase not found, please verify setup and rerun"); }
                    else
                    {
                        verifyPeakCurrent_TR1(QiPktData.FWassersionMsgs, result, itest1, PTPhase);

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here, and itest1 keeps whatever result it held at
                // that point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMsg, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            finally
            {
                testobj.AddTest(new List<QITestResult>() { itest1 }, true);
            }
            return result;
        }

        /// <summary>
        /// Each later search uses the index of the message before it, so the three messages must
        /// appear in this order: stable XCE, then short command, then peak current. The first
        /// missing link decides which NA text is written.
        /// </summary>
        private void verifyPeakCurrent_TR1(List<AssersionMsg> FWassersionMsgs, bool retValue, QITestResult itest1, QIPhaseControl PTPhase)
        {
            // Stays null when no stable XCE is found, and the null checks after the search block
            // rely on that.
            AssersionMsg msgShrtCntrl = null;
            AssersionMsg PeakCurVal = null;

            //Locate xce ideal before peak current measure 
            AssersionMsg xceIdeal = FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_NegoPhase_EOLXCE && x.dStartTime > PTPhase.qIMsgs.FirstOrDefault().dStartTime);

            // Without a stable XCE neither later search is attempted, and the first branch of the
            // chain below reports it.
            if (xceIdeal != null)
            {
                //locate short circuit controleer to verify if TPR fixture short controller message sent to ac1 and 2 nodes
                msgShrtCntrl = FWassersionMsgs.Find(x => x.pheripheralSet == HW_PheripheralSet.TPR_Short_Ctrl_Board && x.iMsgInd > xceIdeal.iMsgInd);

                // Only short-control messages after the stable XCE count, so a short command sent
                // before stabilization is ignored.
                if (msgShrtCntrl != null)
                {
                    // The null-conditional yields null when the decoded element is absent. Null
                    // also differs from 2, so a missing value takes the NA path too.
                    var shortChipCntrl = msgShrtCntrl.assertionMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.FixtureShortCntrlChipValue)?.ParamValue;
                    // Any chip value other than 2 ends the check here with NA, and no peak current
                    // message is looked up.
                    if (shortChipCntrl != 2)
                    {
                        itest1.UpdateTestResult(TestResult.NA);
                        itest1.UpdateTestDesc("TPR rectified load current was not shorted");
                        // The early return skips the null chain below, so the NA text written here
                        // is not overwritten.
                        return;
                    }
                    //locate the packet with Peak Current measured on FWAPP
                    PeakCurVal = FWassersionMsgs.Find(x => x.msgType == MsgType.TPR_PeakCurrentMeasured && x.iMsgInd > msgShrtCntrl.iMsgInd);
                }

            }
            // The checks run in search order, so exactly one NA reason is given, naming the
            // earliest step that failed.
            if (xceIdeal == null)
            {
                itest1.UpdateTestResult(TestResult.NA);
                itest1.UpdateTestDesc("Extended Control Error not stabilized");
            }
            else if (msgShrtCntrl == null)
            {
                itest1.UpdateTestResult(TestResult.NA);
                itest1.UpdateTestDesc("TPR failed to short AC1 and AC2 Nodes");
            }
            else if (PeakCurVal == null)
            {
                itest1.UpdateTestResult(TestResult.NA);
                itest1.UpdateTestDesc("TPR fail to measure Peak current, please check setup and rerun");
            }
            else
            {
                AssertionMsgElement assersionElement = PeakCurVal.assertionMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.TPR_Measured_PeakCurrent);
                // A peak-current message that lacks the decoded current element is reported as NA,
                // not as FAIL.
                if (assersionElement != null)
                {
                    double PeakCurrent = assersionElement.DecodedVal;
                    // The comparison is strict. For example, 6.5A passes, while exactly 6.7A fails
                    // even though the fail text says greater than 6.7A.
                    if (PeakCurrent < 6.7)
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        // The result text is tied to the peak-current message through the helper's
                        // mapping.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PeakCurVal, $"The peak current measured {PeakCurrent}A on the TPR coil is <6.7A");
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PeakCurVal, $"The peak current measured {PeakCurrent}A on the TPR coil is >6.7A");
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.NA);
                    itest1.UpdateTestDesc("TPR failed to measure TPR Coil AC current, Verify setup and rerun");
                }
            }


        }
        #endregion
    }
}
