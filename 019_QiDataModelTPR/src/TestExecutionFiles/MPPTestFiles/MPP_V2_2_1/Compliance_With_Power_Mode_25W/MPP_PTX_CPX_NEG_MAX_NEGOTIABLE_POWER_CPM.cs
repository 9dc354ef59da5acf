/*
 * Runs one compliance case in two stages. ExecuteTestcase starts the service and, for a selected
 * case, starts the 25W SPEC2_NEG360_POWER_MODE session. It then has the coils swapped, waits for
 * messages and stores the capture as one QIvalidationhelper in qIvalidationhelpers. ValidateTest
 * passes that first entry to ValidateSubTest, which runs three helper checks against ModeXCapID48
 * data and hands the Plim value found by the first check to the second. ExecuteTestcase must run
 * before ValidateTest; otherwise the list is empty and the case is marked NOT_EXECUTED.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using PowerModeHelper = QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.PowerModeHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_Power_Mode_25W
{
    public class MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER_CPM : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            
        }
        public override bool PreValidationCheck()
        {
            bool bpreValidcheck = true;
            return bpreValidcheck;
        }
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

         

            ObjComm.Start_Service(testCase.TestId);
            // Every step up to the Add call sits inside this block despite the indentation, so an
            // unselected case captures nothing and ValidateTest later reports NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType RefCoil = CoilType.HCA1;
                ObjComm.startTestCase_MPP_25W(4,RefCoil, MPP_TestCase_Phase_25W.SPEC2_NEG360_POWER_MODE);

            // PCA1 is inserted before the HCA1 reference coil is removed; RefCoil is also stored
            // with the captured messages below.
            ObjComm.Pol_UserInteractions(TestAction.Insert, CoilType.PCA1);
            ObjComm.Pol_UserInteractions(TestAction.Remove, RefCoil);


            ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), RefCoil));
            }

            // Runs whether or not the case was selected, closing the Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId);

            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured entry is validated; its sub-results land in
                // TestResultObject, whose own TestResult is then written back through
                // UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return retVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx MODEXCAP parameters", 1);
            QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Prect range", 2);
            QITestResult itest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx Potential and Negotiable Load Power", 3);

            // Filled through ref by the first check and read by the second; if the first check
            // throws, the later checks are skipped and Plim stays 0.
            double Plim = 0;

            try
            {
                //Validate MODEXCAP ID 48 parameters
                PowerModeHelper.MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER_Helper.TR1_Validate_ModeXcapParam(ObjComm, itest1, QiPktData, MsgDecodedEnum.ModeXCapID48, ref Plim);

                //Validate Prect range
                PowerModeHelper.MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER_Helper.TR2_Validate_Plim(ObjComm, itest2, QiPktData, Plim);

                // Validate Potential and negotiable Prect
                PowerModeHelper.MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER_Helper.TR3_Validate_Ecap(ObjComm, itest3, QiPktData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateSubTest: " + ex);
            }
            finally
            {
                // Runs even after an exception, so testobj always receives all three sub-results,
                // including any that were never evaluated.
                testobj.AddTest(new List<QITestResult> { itest1, itest2, itest3 }, true);
            }

            return false;
        }
    }
}
