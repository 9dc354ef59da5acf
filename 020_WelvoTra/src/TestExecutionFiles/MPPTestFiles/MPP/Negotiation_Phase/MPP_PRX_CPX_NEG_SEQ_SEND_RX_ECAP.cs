/*
 * Checks a 360 kHz negotiation: the flow of negotiation messages after the 360 kHz assertion, and
 * the receiver's SRQ packet carrying ECAP. The constructor sets ObjComm's MPP helper to 360 kHz
 * negotiation with no expected packet list, and ExecuteTestcase captures one session. After
 * confirming both assertions, ValidateSubTest passes the windowed negotiation messages to
 * ValidateNegotiationflowCheck and the full capture to ValForNegSeqSRQ_en.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using WelvoTra.MPP_Development;
using AppFrameWork;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PRX_CPX_NEG_SEQ_SEND_RX_ECAP : TCExecutionAbstract
    {
        AppFrameWork.AssersionMsg _128kHzAssertion = null;
        AppFrameWork.AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_CPX_NEG_SEQ_SEND_RX_ECAP()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();

            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.fc_360kHz, Phase_Type.Negotiation_phase, null);
        }

        public override void PreExecutionCheck()
        { }

        public override bool ExecuteTestcase()
        {
            bool isTestCompleted = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            int waitTime = MPP_Development.Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType=CoilType.CX; 
                ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.TPT_TEST_CASE_COMMUNICATIONS_PHASE);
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

            QITestResult itest1 = new QITestResult("Verify 360kHz Negotiation flow", 1);

            QITestResult itest2 = new QITestResult("Verify PRx send ECAP at 360kHz", 2);

            try
            {
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool result = false;
                // Both assertion checks move StInd by ref, so the window starts wherever the 360
                // kHz check leaves it. Either failure returns early, and the finally block still
                // posts both sub-results, with itest2 untouched.
                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (!result)
                {
                    return flag;
                }

                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                if (!result)
                {
                    return flag;
                }

                // Updating Index
                List<QIMsg> negotiationmsgs = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > StInd) && (x.iMsgInd < SpInd));

                // The window excludes both bounds: with StInd 40 and SpInd 90, qIMsgs entries 41
                // to 89 are checked, while the ECAP search below uses allmgs with the same
                // indices.
                ObjComm.obj_MPPhelper.ValidateNegotiationflowCheck(itest1, negotiationmsgs);

                // The SRQ_ECAP alias is cast to MsgType for the helper, which is also given
                // testCase.m_MeasurementObj together with qfc_Time_ECAP.
                ObjComm.obj_MPPhelper.ValForNegSeqSRQ_en(itest2, QiPktData.allmgs, StInd, SpInd, (MsgType)MsgTypeAlias.SRQ_ECAP, MsgDecodedEnum.ECAP, -1, MsgCategory.MPP, testCase.m_MeasurementObj, MeasurementType_TPT.qfc_Time_ECAP);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logger, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                List<QITestResult> testResults = new List<QITestResult>();
                testResults.Add(itest1);
                testResults.Add(itest2);

                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, testResults);
            }
            return flag;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        { }
    }
}
