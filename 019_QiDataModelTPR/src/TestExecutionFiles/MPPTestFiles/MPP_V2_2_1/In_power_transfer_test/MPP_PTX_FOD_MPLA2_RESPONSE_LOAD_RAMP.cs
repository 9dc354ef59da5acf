/*
 * Runs the load-ramp variant of the MPP PLA_2 response test. After prompting the operator, and
 * only when the reply is OK, it starts MPP 25W test case 15 on the TPR_FO_X coil in the
 * power-transfer phase. It waits for messages and stores them in a QIvalidationhelper. Grading is
 * delegated to MPP_PTX_FOD_MPLA2_RESPONSE_LOAD_RAMP_Helper, which is given the communication
 * object, the captured data, the test case and the result object before it runs.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.In_power_transfer_test;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_RESPONSE_LOAD_RAMP : TCExecutionAbstract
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
            bool result = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TPR_FO_X;
               

                FWAppObj.FWHost.ShowMessage(" With its surface empty, power on the PTxDUT.");
                WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Click Ok then, Mate the PTxDUT and the TPR.");
                // Any other reply skips the capture, so ValidateTest later finds no helper and
                // reports INCONCLUSIVE.
                if (reply.ResponseButton == ResponseButton.OK)
                {
                    ObjComm.startTestCase_MPP_25W(15, coilType, MPP_TestCase_Phase_25W.Power_Transfer);
                    ObjComm.Pol_UserInteractions(TestAction.Response, CoilType.NONE);
                    ObjComm.Pol_UserInteractions(TestAction.Mated, coilType);
                    // Unlike the FO-present variant, this uses the general message wait, starting
                    // from the current firmware update count.
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                }
            }
            
            // Stops the service whether or not the case was selected or the operator confirmed.
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // Only the first captured helper is graded; an empty list means the operator did not
            // confirm or nothing was captured.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {

            try
            {

                MPP_PTX_FOD_MPLA2_RESPONSE_LOAD_RAMP_Helper test1 = new MPP_PTX_FOD_MPLA2_RESPONSE_LOAD_RAMP_Helper();
                // All four fields must be set before the helper's ValidateSubTest runs.
                test1.ObjComm = this.ObjComm; test1.QiPktData = QiPktData; test1._testCase = this.testCase; test1._testobj = testobj;
                test1.ValidateSubTest();
                // Takes the helper's result object back; testobj is a by-value parameter, so this
                // only changes the local reference.
                testobj = test1._testobj;
            }
            catch (Exception e)
            {
                // Any exception is logged with the method name and message, and the method still
                // returns true.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"" +
                    $"{System.Reflection.MethodBase.GetCurrentMethod().Name} : {e.Message}");
            }
            return true;

        }


    }
}
