/*
 * Runs MPP 25W power-delivery test case 8, passing 8 as the case number, with the 25W headroom
 * coil. ExecuteTestcase starts the service, and for a selected case configures the run, clears and
 * places the coil, waits for messages, and stores them in one validation helper before stopping
 * the service. ValidateTest depends on that helper: it reads only index 0, and reports QiLidFod
 * when none was stored.
 */
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Delivery_Requirements
{
    public class MPP_PTX_25W_POWER_DELIVERY_TC_8 : TCExecutionAbstract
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
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);

            // Selection gates every step between the service start and stop. An unselected case
            // captures nothing.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region MPP 25W Testcase 8
                // This coil type is reused for setup, placement and the helper tag.
                CoilType Ctype = CoilType.PTx_PowerDel25Watt_Headroom;
                //To configure WPC test app execution                
                //To set 25W power for base, if coil send RX power request
                //To update testcase coil type at subtest, from Normative table
                //To update testcase msg predicate                
                
                ObjComm.startTestCase_MPP_25W(8, Ctype,MPP_TestCase_Phase_25W.calibration_xid_2,
                    true, true, null, trueExist: true);
                // Coils are removed before placement, so the placed coil is the only one on the
                // base during the wait.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoils);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, Ctype);                
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                // Getupdatedmsgs is read after the wait, so the helper holds the messages
                // collected by then.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx, Ctype));
                #endregion
            }
            
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated. ValidateSubTest leaves the result object
                // untouched, so the overall result is re-set from its current value.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //For overal testCase result                    
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // The no-capture path sets QiLidFod and a rerun hint instead of a pass or fail.
                testCase.TestResultObject.UpdateTestResult(TestResult.QiLidFod);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            
            return status;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            return status;
        }
    }
}
