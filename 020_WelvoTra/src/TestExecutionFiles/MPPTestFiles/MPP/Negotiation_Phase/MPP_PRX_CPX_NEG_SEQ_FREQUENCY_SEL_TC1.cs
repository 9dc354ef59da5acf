/*
 * Checks that during a 128 kHz negotiation the receiver sends an SRQ/freqsel packet whose
 * power-rating mode is 1 before its SRQ/en packet with a 0 W power rating. The constructor loads
 * the 128 kHz negotiation packet list into ObjComm's MPP helper, and ExecuteTestcase captures one
 * session. ValidateSubTest then bounds the search with the 128 kHz and 360 kHz assertions stored
 * in the capture's tcParams, and ValPRxSel360kHz judges the packets.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using WelvoTra.MPP_Development;
using AppFrameWork;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Read from tcParams in ValidateSubTest; the 128 kHz assertion sets the start index and
        /// the 360 kHz assertion may set the stop index.
        /// </summary>
        AppFrameWork.AssersionMsg _128kHzAssertion = null;
        AppFrameWork.AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_CPX_NEG_SEQ_FREQUENCY_SEL_TC1()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            List<PacketDataModel> NegPacketList = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForNegPhase_128kHz();
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.fc_128kHz, Phase_Type.Negotiation_phase, NegPacketList);
        }

        public override void PreExecutionCheck()
        { }

        public override bool ExecuteTestcase()
        {
            bool isTestCompleted = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            int waitTime = MPP_Development.Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // An unselected test still starts and stops the service but adds no capture, so
            // ValidateTest reports incomplete data.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.CX;
                ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.TPT_TEST_CASE_COMMUNICATIONS_PHASE);
                ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CompSubtestNotSpecified, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return isTestCompleted;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool flag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Data_Incomplete_DCP_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return flag;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;

            QITestResult itest1 = new QITestResult("Verify PRx sets SRQ/freqsel to 360kHz", 1);

            try
            {
                int StInd = 0;
                // The stop index defaults to TestStopInd from tcParams; the 360 kHz check below
                // may replace it.
                int SpInd = QiPktData.tcParams.TestStopInd;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool result = false;
                // A missing or failed 128 kHz assertion ends validation early, and the finally
                // block still posts itest1.
                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (!result)
                {
                    return flag;
                }

                // The result of this check is not used, so validation continues whether or not
                // SpInd was moved.
                ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref SpInd, "360kHz");

                ValPRxSel360kHz(QiPktData.allmgs, itest1, StInd, SpInd);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logger, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                List<QITestResult> testResults = new List<QITestResult>();
                testResults.Add(itest1);

                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, testResults);
            }
            return flag;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        { }

        /// <summary>
        /// SpInd is a value parameter, so narrowing it here does not reach the caller. The 0 W
        /// SRQ/en packet, if present, becomes the end of the window, so the variable SRQ/freqsel
        /// packet must come before it. For example, with the 0 W packet at 30 the search runs
        /// StInd..30; without it the full window is used.
        /// </summary>
        private void ValPRxSel360kHz(List<iMsg> ExpPktList, QITestResult itest1, int StInd, int SpInd)
        {
            // Checking 360kHz selcted B1:b1-b0=0
            QIMsg msg;
            QIMsgElement SRQNegSeqElmnt;
            msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ExpPktList, MsgType.SRQ_EN, MsgDecodedEnum.POWER_RATING, VALUE.VALUE_0W, out SRQNegSeqElmnt, StInd, SpInd);

            if (msg != null)
            {
                SpInd = msg.iMsgInd;
            }

            // Checking 360kHz selcted B1:b1-b0=1
            QIMsg msg1;
            QIMsgElement SRQNegSeqElmnt1;
            msg1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ExpPktList, MsgType.SRQ_EN, MsgDecodedEnum.POWER_RATING, VALUE.VALUE_VARIABLE, out SRQNegSeqElmnt1, StInd, SpInd);

            if (msg1 != null)
            {
                // The mode element drives both the verdict and the qfc_PTR_EffPower measurement,
                // which is recorded with the mode value whether the check passes or fails.
                AppFrameWork.QIMsgElement en = msg1.iMsgElements.GetMsgElement(MsgDecodedEnum.POWER_RATING_MODE);
                // Only mode 1 passes, and any other value in the packet gives FAIL.
                if (en.ParamValue == 1)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, msg1, "PRx sent SRQ/freqsel set to 360kHz B1:b1-b0=1 before the end of negotiation sequence at " + StaticHelpers.FormatTime(msg1.dStartTime));
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("[FAIL]:PRx failed to send SRQ/freqsel B1:b1-b0=1 before the end of negotiation sequence");
                }

                // Updating Measurement .
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.qfc_PTR_EffPower, msg1.dStartTime, en.ParamValue));
            }
            else
            {
                // Here a missing SRQ/freqsel packet is FAIL, not incomplete data.
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("[FAIL]:PRx failed to send SRQ/freqsel packet");
            }
        }
    }
}
