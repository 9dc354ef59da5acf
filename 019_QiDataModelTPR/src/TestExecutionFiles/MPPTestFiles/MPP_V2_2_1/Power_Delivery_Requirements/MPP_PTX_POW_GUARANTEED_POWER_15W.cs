/*
 * Runs MPP 25W test case 7 on the 100 W test coil, up to the phase after the power packet with the
 * contract check on, captures the resulting messages and hands their evaluation to
 * MPP_PTX_POW_GUARANTEED_POWER_15W_Helper. ExecuteTestcase stores one QIvalidationhelper per
 * selected run. ValidateTest passes the first one, with the test case's result object, to
 * ValidateSubTest. That method copies the comm object, packet data, test case and result object
 * into a new helper and calls the helper's ValidateSubTest. ValidateTest then re-applies the
 * result object's current TestResult.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.Power_Delivery_Requirements;
using QiDataResultsModel;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_15W : TCExecutionAbstract
    {

        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {

            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                {
                    CoilType coil = CoilType._100WTestCoil;
                    ObjComm.startTestCase_MPP_25W(7, coil, (int)MPP_TestCase_Phase_25W.PhaseAfterPowerPacket, _powerTransferContractCheck: true);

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
                // Sub-test results are written into TestResultObject by the helper; the boolean
                // returned here is not used.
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
            bool bRetVal = false;
            try
            {
                // A new helper is created on each call and given the comm object, captured
                // packets, test case and result object before its ValidateSubTest runs.
                MPP_PTX_POW_GUARANTEED_POWER_15W_Helper PTX_POW_GUARANTEED_POWER_15W_Helper = new MPP_PTX_POW_GUARANTEED_POWER_15W_Helper();
                PTX_POW_GUARANTEED_POWER_15W_Helper.ObjComm = ObjComm;
                PTX_POW_GUARANTEED_POWER_15W_Helper.QiPktData = QiPktData;
                PTX_POW_GUARANTEED_POWER_15W_Helper._testCase = testCase;
                PTX_POW_GUARANTEED_POWER_15W_Helper._testobj = testobj;
                PTX_POW_GUARANTEED_POWER_15W_Helper.ValidateSubTest();
                testobj = PTX_POW_GUARANTEED_POWER_15W_Helper._testobj;

            }
            catch (Exception ex)
            {
                // Any exception from the helper is logged with the method name and swallowed, so
                // ValidateTest still updates the result afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STDOUT, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            return bRetVal;
        }

    }
}
