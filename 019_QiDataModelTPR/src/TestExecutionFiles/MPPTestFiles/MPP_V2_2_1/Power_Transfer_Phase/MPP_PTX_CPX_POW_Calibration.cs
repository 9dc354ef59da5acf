/*
 * Holds two calibration test cases for the power transfer phase. Each captures messages through
 * the shared flow, finds the POW phase that contains CAL_ENTER_REQ and passes it to
 * CalibrationHelper. The helper checks CAL_CAPTURE_RSP, CAL_OP_RSP and both parts of
 * CAL_ENTER_RSP. TC3 first reads MODECAP from the negotiation phase and runs the calibration
 * checks only when CPM support does not decode to 1; it searches for the POW phase starting from
 * the negotiation phase index. TC3 prompts the operator through the 25W CTS popups, and passes
 * true where TC1 passes false for the two CAL_ENTER_RSP checks.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.PowerTransferHelper;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Transfer_Phase

{
 //TC1 : Cal_capture_rsp coil 2 and Cal_op_rsp with Reported Coil 1
    public class MPP_PTX_CPX_POW_Calibration_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bres = false;

            ObjComm.Start_Service(testCase.TestId);
            //Test Selected
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType nCoilIndexToTest = CoilType.CTS600342_r2_5_31uH_with_20h_cable_ITECOM_000101_05___Spiral_6;
                // The first argument is 8 for TC1 and 5 for TC3; the rest of the setup is the
                // same.
                ObjComm.startTestCase_MPP_25W(8, nCoilIndexToTest, MPP_TestCase_Phase_25W.Power_Transfer);
                ObjComm.Pol_UserInteractions(TestAction.POWER_ON, CoilType.CTS600442_r1_5_61uH_with_18h_cable_ITECOM_000101_05___Spiral_3);
                ObjComm.Pol_UserInteractions(TestAction.PLACE, nCoilIndexToTest);
                // Waits for the capture, then stores the messages under this subtest's enum and
                // coil for ValidateTest, which reads index 0.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()
                    , ComplianceSubtestEnum.MPP_PTX_CPX_POW_Calibration_TC1, nCoilIndexToTest));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bres;
        }
        public override bool ValidateTest()
        {
            bool bres = false;
            // Only the first capture is validated; if nothing was captured, the case is marked
            // Error with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bres;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // All four sub-results are created before the try block so that finally can report
            // them, even if a lookup throws.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_CAPTURE_RSP", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_OP_RSP", 1);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_ENTER_RSP[ParameterA, ParameterB]", 1);
            QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_ENTER_RSP[Response]", 1);
            try
            {

                // Searches the captured phases for a POW phase that contains CAL_ENTER_REQ,
                // starting from index 0; a null result means no such phase was captured.
                QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.POW, 0, 0, MsgType.MSG_ID_CAL_ENTER_REQ, 0);
                // Without the phase none of the four checks can run, so each one gets the same
                // Error text and is still reported by finally.
                if (MPP_PT_Phase == null)
                {
                    string str = "Power transfer phase not found, verify setup and rerun";
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Error, str);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Error, str);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Error, str);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Error, str);
                }
                else
                {
                    // The helper shares ObjComm and the captured packets. The false passed below
                    // to the capture-response and both CAL_ENTER_RSP checks is the TC1 setting;
                    // TC3 passes true to the two CAL_ENTER_RSP checks.
                    CalibrationHelper CalHelp = new CalibrationHelper()
                    {
                        ObjComm = ObjComm,
                        QiPktData = QiPktData
                    };

                    //itest1 Verify CAL_CApture RSP
                    CalHelp.verify_CAL_CAp_RSP_Status(itest1, MPP_PT_Phase, false);

                    //itest2 Verify CAL_OP_RSP
                    CalHelp.Validate__Delta_Ploss_CAL_Commit(MPP_PT_Phase, itest2);

                    //itest3 Verify CAL_ENTER_RSP[ParameterA, ParameterB]
                    CalHelp.valdaite__CAl_Enter_RSP_ParamValue(itest3, MPP_PT_Phase, false);

                    //itest4  Verify CAL_ENTER_RSP[Response]
                    CalHelp.validate_CAL_Enter_RSP(QiPktData, itest4, MPP_PT_Phase, false);


                }

            }
            catch (Exception)
            {
                // Only the method name is logged, not the exception; any checks that already ran
                // keep their results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                // All four sub-results are added in every case, including the case where the power
                // transfer phase was missing.
                testobj.AddTest(new List<QITestResult> { itest1, itest2, itest3, itest4 }, true);

            }
            // The return value is always false; the results live in testobj.
            return false;
        }


    }

    /// <summary>
    /// Reports either the single MODECAP sub-result or the four calibration sub-results, never
    /// both; which set is reported depends on the MODECAP outcome.
    /// </summary>
    public class MPP_PTX_CPX_POW_Calibration_TC3 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bres = false;

            ObjComm.Start_Service(testCase.TestId);
            //Test Selected
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType nCoilIndexToTest = CoilType.CTS600342_r2_5_31uH_with_20h_cable_ITECOM_000101_05___Spiral_6;
                // The first argument is 5 here, against 8 in TC1.
                ObjComm.startTestCase_MPP_25W(5, nCoilIndexToTest, MPP_TestCase_Phase_25W.Power_Transfer);

                // Power-on and coil placement are prompted through the 25W CTS popups rather than
                // Pol_UserInteractions.
                ObjComm._25wCTSPowerOnPTX_Popup();
                ObjComm._25wCTSPlaceCoilPTX_Popup(nCoilIndexToTest);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()
                    , ComplianceSubtestEnum.MPP_PTX_CPX_POW_Calibration_TC3, nCoilIndexToTest));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bres;
        }
        public override bool ValidateTest()
        {
            bool bres = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bres;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // itest1 covers only MODECAP; itest2 to itest5 repeat the four TC1 checks.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MODECAP", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_CAPTURE_RSP", 1);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_OP_RSP", 1);
            QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_ENTER_RSP[ParameterA, ParameterB]", 1);
            QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_ENTER_RSP[Response]", 1);
            // Declared outside the try block so that finally can choose what to report. If
            // verify_CPM_Support throws before assigning negoPhase, it stays null and only itest1
            // is reported.
            QIPhaseControl negoPhase = null;
            bool ncpm = false;
            try
            {
                // Returns true only when CPM support decodes to 1, and sets negoPhase to the
                // negotiation phase lookup result.
                ncpm = verify_CPM_Support(QiPktData, itest1, out negoPhase);

                // If negoPhase is found but has no MODECAP packet, ncpm stays false, so the
                // calibration checks still run and itest1's Error is not reported.
                if (!ncpm && negoPhase != null)
                {
                    // This runs only when the negotiation phase was found, so negoPhase is set
                    // here.
                    QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.POW, negoPhase.index, 0, MsgType.MSG_ID_CAL_ENTER_REQ, 0);
                    // On a missing POW phase, the four calibration sub-results get Error and the
                    // method returns early; finally still reports them, because ncpm is false and
                    // negoPhase is set.
                    if (MPP_PT_Phase == null)
                    {
                        string str = "Power transfer phase not found, verify setup and rerun";
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Error, str);
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Error, str);
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Error, str);
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest5, TestResult.Error, str);
                        return false;

                    }

                    // The last argument of the two CAL_ENTER_RSP checks below is true, where TC1
                    // passes false; the other two calls match TC1.
                    CalibrationHelper CalHelp = new CalibrationHelper()
                    {
                        ObjComm = ObjComm,
                        QiPktData = QiPktData
                    };

                    //itest2 Verify CAL_CApture RSP
                    CalHelp.verify_CAL_CAp_RSP_Status(itest2, MPP_PT_Phase, false);

                    //itest3 Verify CAL_OP_RSP
                    CalHelp.Validate__Delta_Ploss_CAL_Commit(MPP_PT_Phase, itest3);

                    //itest4 Verify CAL_ENTER_RSP[ParameterA, ParameterB]
                    CalHelp.valdaite__CAl_Enter_RSP_ParamValue(itest4, MPP_PT_Phase, true);

                    //itest5  Verify CAL_ENTER_RSP[Response]
                    CalHelp.validate_CAL_Enter_RSP(QiPktData, itest5, MPP_PT_Phase, true);


                }

            }
            catch (Exception)
            {
                // Logs only the method name; finally still decides which sub-results are reported.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                // ncpm is true only when MODECAP reports CPM support as ONE; in that case, or when
                // the negotiation phase is missing, itest1 alone is reported.
                if (ncpm || negoPhase == null)
                    testobj.AddTest(itest1, true);
                else
                    testobj.AddTest(new List<QITestResult> { itest2, itest3, itest4, itest5 }, true);

            }
            // Always returns false; the results are carried by testobj.
            return false;
        }

        /// <summary>
        /// negoPhase is assigned before anything else so that the caller can tell a missing phase
        /// apart. itest1 becomes Error when the phase or the MODECAP packet is missing, and NA in
        /// both decoded cases. The method returns true only when CPM support decodes to 1.
        /// </summary>
        private bool verify_CPM_Support(QIvalidationhelper QiPktData, QITestResult itest1, out QIPhaseControl negoPhase)
        {
            bool bRes = false;
            negoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MSG_ID_MODECAP, 0);
            if (negoPhase == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Error, "negotiation phase not found, verify setup and rerun");
            else
            {
                // Takes the first MODECAP in the negotiation phase; any later MODECAP packets are
                // ignored.
                QIMsg MyQIMsg = negoPhase.qIMsgs.Find(x => x.msgType == MsgType.MSG_ID_MODECAP);
                if (MyQIMsg == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Error, "MODECAP packet not found in negotiation phase");
                else
                {
                    // Only a decoded value of 1 counts as support; any other value is reported as
                    // ZERO and the calibration checks go ahead.
                    if (MyQIMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.CPM_Support).DecodedVal == 1)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NA, " PTxDUT MODECAP[CPM support= ONE]");
                        bRes = true;
                    }
                    else
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NA, " PTxDUT MODECAP[CPM support= ZERO]");
                }
            }

            return bRes;
        }
    }
}
