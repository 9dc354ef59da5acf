/*
 * Checks that during the 128kHz to 360kHz power transfer flow the PRx follows the expected
 * negotiation flow and sends a GET request whose MSG_DE_NEGOTIATED_V field is 0x3. The constructor
 * sets the phase on the shared comm object, and ExecuteTestcase captures one message group.
 * ValidateTest then passes the first group to ValidateSubTest, which fills two sub-results and
 * always merges them into the main result.
 */
using System;
using System.Collections.Generic;
using WelvoTra.MPP_Development;
using TelroTra;
using DorvoNor;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PRX_CPX_NEG_SEQ_GET_TX_PLAP : TCExecutionAbstract
    {
        /// <summary>
        /// Assertions for the two frequencies, copied from the captured group's test parameters
        /// each time ValidateSubTest runs.
        /// </summary>
        private AppFrameWork.AssersionMsg _128kHzAssertion = null;
        private AppFrameWork.AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_CPX_NEG_SEQ_GET_TX_PLAP()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(AppFrameWork.OperatingFrequency.MPP_128_To_360_kHz, AppFrameWork.Phase_Type.POWER_TRANSFERING);
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool status = false;
           
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget is the per-case constant times the number of selected test cases.
            int TestCaseWaitTime=WelvoTra.MPP_Development.Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC*MPP_Helper.noOfTestCaseSel;

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType AsscoiatedCoil = CoilType.MPP_Name_06_Coil;
               
                ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PRx_RXCE, true);
                // some delay
                ObjComm.waitforvalidMsgs(10, TestCaseWaitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                QIvalidationhelper grpMsg = new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, AsscoiatedCoil);
                qIvalidationhelpers.Add(grpMsg);
            }

            ObjComm.Stop_Service(testCase.TestId);

            // status is never set, so this always returns false; the result is carried by the
            // captured group.
            return status;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Comm Error validation
                testCase.TestResultObject.UpdateTestResult(TestResult.ResultNotFound);
                // No captured group is reported as ResultNotFound rather than FAIL.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qiData)
        {
            bool status = false;

            QITestResult mpp_comm_0 = new QITestResult("Verify 360kHz negotiation flow", 1);
            QITestResult mpp_comm_1 = new QITestResult("Verify PRx sends a GET request B1:b4-b0=3 (Tx's PLAP)", 2);

            try
            {
                // The window starts at 0 and is passed by reference to both assertion checks, so
                // whatever index they leave becomes the lower bound; the upper bound starts at the
                // test's stop index.
                int StInd = 0;
                int SpInd = qiData.tcParams.TestStopInd;
                _128kHzAssertion = qiData.tcParams._128kHzAssertion;
                _360kHzAssertion = qiData.tcParams._360kHzAssertion;

                // check assertion status
                bool isAssertionFound = ObjComm.obj_MPPhelper.CheckForAssertionStatus(mpp_comm_0, _128kHzAssertion, ref StInd, "128kHz");
                // A missing assertion ends validation early. The finally block still merges both
                // sub-results, with mpp_comm_1 left untouched.
                if (!isAssertionFound) return status;
                isAssertionFound = ObjComm.obj_MPPhelper.CheckForAssertionStatus(mpp_comm_0, _360kHzAssertion, ref StInd, "360kHz");
                if (!isAssertionFound) return status;

                // Both bounds are exclusive, so the messages at StInd and SpInd themselves are
                // left out.
                List<QIMsg> lstpktids = qiData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd);

                ObjComm.obj_MPPhelper.ValidateNegotiationflowCheck(mpp_comm_0, lstpktids);

                // The first reconfiguration or RPP config message ends the negotiation window, so
                // the GET search below stops there instead of at TestStopInd.
                QIMsg mpp_val = lstpktids.Find((x) => ((x.msgType == MsgType.MPP_RECFG) || x.msgType == MsgType.MSG_TYPE_RPP_CONFIG));
                if (mpp_val != null)
                {
                    SpInd = mpp_val.iMsgInd;
                }

                // Searches allmgs rather than only qIMsgs for a GET request carrying 0x3 in the
                // negotiated field inside the window, and records it under measurement _46.
                ObjComm.obj_MPPhelper.ValForNegSeqSRQ_en(mpp_comm_1, qiData.allmgs, StInd, SpInd, MsgType.Get_Request, MsgDecodedEnum.MSG_DE_NEGOTIATED_V, 0x3, MsgCategory.MSG_CAT_GET, testCase.m_MeasurementObj, MeasurementType_TPT._46);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            finally
            {
                // Runs on every path, including the early returns and exceptions, so both
                // sub-results always reach testobj.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { mpp_comm_0, mpp_comm_1 });
            }
            return status;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
          
        }
    }
}
