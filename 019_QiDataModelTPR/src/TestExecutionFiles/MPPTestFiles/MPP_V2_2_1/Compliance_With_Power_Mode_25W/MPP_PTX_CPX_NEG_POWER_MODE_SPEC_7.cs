/*
 * Runs the 25W normal-operation sequence with count 8 on the DigitalPing_88mm coil, then checks
 * one subtest: whether the PTx's MODEXCAP reply in the negotiation phase carries a power value of
 * 25.0. ExecuteTestcase stores the capture, and ValidateTest passes it to ValidateSubTest, which
 * delegates the check to validate_TR1_verify_support_25wMode. The subtest is added to testobj in a
 * finally block, so it is recorded even when the check throws.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_Power_Mode_25W
{
    public class MPP_PTX_CPX_NEG_POWER_MODE_SPEC_7 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The stimulus comes on before PTx power. The service is always stopped, and the return is
        /// always false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRes = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                int iCnt = 8;
                CoilType currentStim = CoilType.DigitalPing_88mm;
                ObjComm.startTestCase_MPP_25W(iCnt, currentStim, MPP_TestCase_Phase_25W.Normal_Operation);

                ObjComm.Pol_UserInteractions(TestAction.StimulusON, CoilType.None, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PTX_PowerON, currentStim, true, true);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PingPTx, currentStim));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bRes;
        }

        /// <summary>
        /// Only the first capture is validated. With none the result is MethodError, and the return
        /// is false either way.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bTestPass = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0
                    ]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.
                    TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.
                    MethodError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bTestPass;
        }

        /// <summary>
        /// An exception is logged with the method name and message, and the subtest keeps whatever
        /// result it had when the throw happened. Always returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult subTest_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transmitter advertises atleast 25W in MODEXCAP packet", 1);
            try
            {
                validate_TR1_verify_support_25wMode(subTest_1, QiPktData);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + exp.Message);
            }
            finally
            {
                //update final results to list of QITestResults
                testobj.AddTest(subTest_1);
            }
            return false;
        }

        /// <summary>
        /// The checks run in a fixed order, and the first missing piece decides the outcome. A
        /// missing negotiation phase or missing Get_ModeXcap request gives MethodError, while a
        /// missing PTx reply gives FAIL. The reply's power values are read only when all three
        /// exist.
        /// </summary>
        private void validate_TR1_verify_support_25wMode(QITestResult itest, QIvalidationhelper QiPktData)
        {
            QIMsg intialResponse = null;
            QIMsg respMsgTemplate = null;
            //get NegotiationPhase 
            int iRes = 0;
            // A null NegPhase skips both packet lookups, which leaves them null, so the chain
            // below reports the phase as the cause.
            QIPhaseControl NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, iRes, 0, MsgType.DigitalSpecificData_Control, 0);
            if (NegPhase != null)
            {
                // Check for PTX response with ModeXcap data packet
                intialResponse = ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(itest, NegPhase.qIMsgs, MsgType.Get_ModeXcap_Request, MsgDecodedEnum.Descriptive_name_Field, 10, false);
                respMsgTemplate = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest, NegPhase.qIMsgs, MsgType.Get_ModeXcap_Request,
                    MsgDecodedEnum.Descriptive_name_Field, 11, MsgType.DigitalSpecificData_Control, true, true);
            }

            if (NegPhase == null)
            {
                itest.UpdateTestResult(TestResult.MethodError);
                itest.UpdateTestDesc("TPR didn't enter 360kHz negotiation phase");
            }
            else if (intialResponse == null)
            {
                itest.UpdateTestResult(TestResult.MethodError);
                itest.UpdateTestDesc("TPR not initiated Get_ModeXcap request packet");
            }
            else if (respMsgTemplate == null)
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("PTx failed to respond with MODEXCAP packet");
            }
            else
            {
                itest.ResetTestResults();

                // If any of these lookups yields null, reading DecodedVal throws, and the
                // exception ends in ValidateSubTest's catch.
                QIMsgElement cpm = respMsgTemplate.iMsgElements.GetMsgElement(MsgDecodedEnum.CPM_MXC_Spec_Value);
                QIMsgElement lpm = respMsgTemplate.iMsgElements.GetMsgElement(MsgDecodedEnum.LPM_MXC_Spec_Value);
                QIMsgElement npm = respMsgTemplate.iMsgElements.GetMsgElement(MsgDecodedEnum.NPM_MXC_Spec_Value);
                QIMsgElement hpm = respMsgTemplate.iMsgElements.GetMsgElement(MsgDecodedEnum.HPM_MXC_Spec_Value);

                List<(double, string)> wattsInMsg = new List<(double, string)>() { (cpm.DecodedVal,"CPM"), (lpm.DecodedVal, "LPM"), (npm.DecodedVal, "NPM"), (hpm.DecodedVal, "HPM") };
                (double, string) usablePower = wattsInMsg.Find(x => x.Item1 == 25.0);

                itest.UpdateTestResult(usablePower.Item1 == 25.0 ? TestResult.PASS : TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, respMsgTemplate);
                itest.UpdateTestDesc(usablePower.Item1 == 25.0 ? $"PTx advertises 25W support in {usablePower.Item2} power mode in the MODEXCAP packet" :
                    $"PTx does not advertise at least 25W in any of the supported power modes in the MODEXCAP packet");
            }
        }
    }
}
