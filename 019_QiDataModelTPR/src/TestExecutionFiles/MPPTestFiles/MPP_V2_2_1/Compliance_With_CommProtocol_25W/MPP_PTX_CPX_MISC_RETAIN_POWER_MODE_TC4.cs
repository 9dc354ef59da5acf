/*
 * Runs one 25W MPP capture, with 8 as the first sequence value, and grades two sub-results from
 * it. TR1 uses the shared helper's Vrect check, starting from the first ControlError phase. TR2 is
 * local to this class. It finds the 360 kHz power transfer phase, then the first FreeAir phase at
 * or after it, then a DigitalPing phase after the FreeAir phase that matches SignalStrenth. It
 * passes only when all three are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.Reflection;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.ProtocolHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_CommProtocol_25W
{
    /// <summary>
    /// Qi Spec V2.2.1 Version
    /// Test to retain the active power mode after Null packet response
    /// </summary>
    public class MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_TC4 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The capture runs only when the test case is selected, while Start_Service and
        /// Stop_Service run either way.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnReturnValue = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilType = CoilType.Flat_Z1;
                // Starts the 25W MPP sequence through Negotiation on Flat_Z1, with 8 as the first
                // value. The remaining arguments go to ObjComm as they are.
                ObjComm.startTestCase_MPP_25W(8, coilType, MPP_TestCase_Phase_25W.Negotiation, true, true, null, 0, 0);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.MP_A1);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOrlift_ploss, coilType);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.LOAD_STEPS, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnReturnValue;
        }

        /// <summary>
        /// Grades only the first stored capture. Without one, the test is marked Invalid with a
        /// rerun hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.");

            }
            return blnReturnValue;

        }

        /// <summary>
        /// Creates the two numbered sub-results and merges both into testobj in the finally block,
        /// even after an exception.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blnReturnValue = false;

            QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify rectified voltage (Vrect)", 1);
            QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx to remove power signal to retain power mode", 2);

            try
            {
                QIPhaseControl Neg128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ControlError);
                // The shared helper grades Vrect from Neg128, the first ControlError phase.
                MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_Helper.TR1_Validate_Vrect(ObjComm, QiPktData, itest1, Neg128);
                // TR2 has no try block of its own, so its exceptions are logged by the catch
                // below.
                TR2_Validate_RemovePowSig(QiPktData, itest2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Both sub-results are merged whether or not validation finished, so each one
                // keeps the state it reached.
                List<QITestResult> resLists = new List<QITestResult>();
                resLists.Add(itest1);
                resLists.Add(itest2);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, resLists);
            }
            return blnReturnValue;
        }

        /// <summary>
        ///To Verify the PTx is removing the power signal
        /// </summary>
        /// <param name="QiPktData">Qi packets captured by the PLA</param>
        /// <param name="itest2">test result of TR2</param>
        private void TR2_Validate_RemovePowSig(QIvalidationhelper QiPktData, QITestResult itest2)
        {
            // Finds the 360 kHz power transfer phase. verify360PTPhase also receives itest2, with
            // false as its flag.
            QIPhaseControl Neg360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest2, QiPktData, false);
            QIPhaseControl RenPhases = null;
            QIPhaseControl FreeAirPhase = null;
            // Each failed step writes its verdict and returns at once, so later steps never use a
            // null phase. A missing tester phase is Invalid, while a missing FreeAir or
            // DigitalPing phase is a FAIL.
            if (Neg360 == null)
            {
                itest2.UpdateTestResult(TestResult.Invalid);
                itest2.UpdateTestDesc($@"TPR unable to enter Negotiation phase");
                return;
            }
            // The FreeAir phase must have an index at or after the 360 kHz phase's, so an earlier
            // FreeAir phase does not count.
            FreeAirPhase = QiPktData.QIPhaseControl.Find(c => (c.index >= Neg360.index && c.PhaseType == Phase_Type.FreeAir));
            if (FreeAirPhase == null)
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("PTx DUT is expected to remove power after exceeding timeout.");
                return;
            }
            // Searches from the FreeAir phase's index for a DigitalPing phase, passing 0 and
            // SignalStrenth to narrow the match.
            RenPhases = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.DigitalPing, FreeAirPhase.index, 0, MsgType.SignalStrenth);
            if (RenPhases == null)
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("The PTx DUT is expected to do digital ping with default power mode.");
                return;
            }
            else
            {
                // The pass is mapped to the first message of the found phase. FirstOrDefault
                // yields null when that phase has no messages.
                itest2.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, RenPhases.qIMsgs.FirstOrDefault<QIMsg>(), $@"PTx DUT is expected to do digital ping with default power mode.");
            }
        }
    }
}
