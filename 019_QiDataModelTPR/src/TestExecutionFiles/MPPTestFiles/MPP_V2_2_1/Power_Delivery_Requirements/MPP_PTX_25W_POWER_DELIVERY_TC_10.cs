/*
 * Runs MPP 25W test case 10 on the 25 W hybrid test coil, up to the phase after the power packet
 * with the power transfer contract check on, and keeps the captured messages for later validation.
 * ExecuteTestcase drives the TPR through reduce-power-and-idle and mate position set 1, waits for
 * messages, then stores a snapshot of the updated messages in qIvalidationhelpers. ValidateTest
 * reads only the first stored helper; when none was stored, for example because the case was not
 * selected, the result becomes Not_Evaluated.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Delivery_Requirements
{
    public class MPP_PTX_25W_POWER_DELIVERY_TC_10 : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // The service is started before the selection check and stopped after it, so
            // Stop_Service runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                {
                    CoilType coil = CoilType._25wHybridTestCoil; 
                    ObjComm.startTestCase_MPP_25W(10, coil, (int)MPP_TestCase_Phase_25W.PhaseAfterPowerPacket,_powerTransferContractCheck:true);

                    ObjComm.Pol_UserInteractions(TestAction.ReducePowerAndIdle, coil);
                    ObjComm.Pol_UserInteractions(TestAction.MatePosSet1, coil);
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage());

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, coil));
                }
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count>0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Not_Evaluated);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {


            return false;
        }
    }
}
