/*
 * Checks that the receiver follows the expected 360kHz negotiation flow and sends a
 * Power_Loss_Accounting_Parameters_Extended packet. ExecuteTestcase captures messages into one
 * validation helper. ValidateSubTest then requires the 128kHz and 360kHz assertions stored in
 * tcParams before it examines the messages between them and the test stop index. Results go out as
 * two sub-results: itest1 for the flow and itest2 for the PLAP packet.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PRX_CPX_NEG_SEQ_SEND_RX_PLAP : TCExecutionAbstract
    {
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        public MPP_PRX_CPX_NEG_SEQ_SEND_RX_PLAP()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.FreqNot360kHz, Phase_Type.QINegotiationPhase);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget is the per-test constant times the number of selected test cases.
            int _st = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType primaryType = CoilType.First_Primary_Coil;

                ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Negotiation_Phase);

                ObjComm.waitforvalidMsgs(10, _st,  ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                QIvalidationhelper qIvalidationhelper = new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE_VERIF_DP_PX, primaryType);
                qIvalidationhelpers.Add(qIvalidationhelper);
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qiData)
        {
            // Both sub-results are created on each call, so every validation starts from fresh
            // results.
            QITestResult itest1 = new QITestResult("Verify 360kHz negotiation flow", 1);
            QITestResult itest2 = new QITestResult("Verify PRx sends PLAP", 1);

            bool bRetVal = false;
            bool bRes;
            try
            {
                int StInd = 0;
                // StInd starts at 0 and is moved by each assertion check; SpInd starts at the
                // stored test stop index.
                int SpInd = qiData.tcParams.TestStopInd;
                _128kHzAssertion = qiData.tcParams._128kHzAssertion;
                _360kHzAssertion = qiData.tcParams._360kHzAssertion;
                bRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                // Returning here still runs the finally block, so both results are reported with
                // whatever the assertion check wrote.
                if (bRes == false) return bRetVal;

                bRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
                if (bRes == false) return bRetVal;

                // Both bounds are exclusive, so messages at StInd or SpInd themselves are left
                // out.
                List<QIMsg> expMsgs = qiData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd);
                ObjComm.obj_MPPhelper.ValidateNegotiationflowCheck(itest1, expMsgs, false, false);

                //Verify SRQ/en in 360kHz
                var rx_plap = expMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd
                    && (x.msgType == MsgType.Extended_Control_Error || x.msgType == MsgType.Power_Loss_Accounting));
                // The first XCE or PLA message ends the PLAP search window; without one, the
                // window runs to the test stop index.
                if (rx_plap != null)
                    SpInd = rx_plap.iMsgInd;
                // The search runs over allmgs rather than expMsgs, and passes the test case's
                // measurement list with the PLAP measurement type.
                ObjComm.obj_MPPhelper.ValForNegSeqSRQ_en(itest2, qiData.allmgs, StInd, SpInd, MsgType.Power_Loss_Accounting_Parameters_Extended, MsgDecodedEnum.Type, -1, MsgCategory.PRx, testCase.m_MeasurementObj, MeasurementType_TPT.Measurements_val_PLAP);

            }
            catch (Exception ex)
            {
                // The exception is only logged, and results written before it are still reported
                // from the finally block.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> " + "ValidateTest()" + ex.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2 });
            }
            return bRetVal;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
