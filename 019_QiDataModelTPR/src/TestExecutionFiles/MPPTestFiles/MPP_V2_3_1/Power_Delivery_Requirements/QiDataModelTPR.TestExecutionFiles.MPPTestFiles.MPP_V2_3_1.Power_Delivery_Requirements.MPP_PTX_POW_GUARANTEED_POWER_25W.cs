/*
 * Runs one guaranteed-power compliance test and judges the messages it captures. ExecuteTestcase
 * starts the MPP 25W sequence and uses GetPRMCValues to turn the test case enum into a PRMC value,
 * which it writes to the tester. It then prompts for helper removal and coil placement, waits for
 * messages and stores them as a QIvalidationhelper in the inherited qIvalidationhelpers list.
 * ValidateTest hands the first stored entry to MPP_PTX_POW_GUARANTEED_POWER_25W_Helper, which
 * writes the verdict into the test case's result object, so ExecuteTestcase must run first for any
 * verdict to exist.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.Power_Delivery_Requirements;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_25W : TCExecutionAbstract
    {
        /// <summary>
        /// Power Delivery requirements - PTx guaranteed power (.Req.POW.1.II-624) - 2Watt
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bExecutionStatus = false;
            // The service is opened here and closed at the end whether or not the case is
            // selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected case adds nothing to qIvalidationhelpers, which sends ValidateTest to
            // its IDLE_VAL branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.HBW_VALDATION_PTU_STDONLY;
                // The subtest argument is 0 here, so the variants of this case are told apart only
                // by the PRMC value chosen next.
                ObjComm.startTestCase_MPP_25W(2, coilType, MPP_TestCase_Phase_25W.DEFAULT, true, true, null, 0, 0, false, true);
                ushort PRMC = GetPRMCValues(testCase.TestCaseEnum);
                // The PRMC is configured before the removal and placement prompts, so it is
                // already set when the messages awaited afterwards are captured.
                this.ObjComm.objTester.ObjTesterAPI.configurePRMC(PRMC);
                ObjComm.Pol_UserInteractions((AppFrameWork.TestAction)((int)TestAction.RemoveFake), CoilType.HELPER_UNPOWERED, true, true);
                ObjComm.Pol_UserInteractions((AppFrameWork.TestAction)((int)TestAction.PlaceCoil), coilType, true, true);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bExecutionStatus;
        }

        public override bool ValidateTest()
        {
            bool OverallValidationResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored capture is judged; the helper writes its verdict onto
                // TestResultObject, and the next line passes that stored result back through
                // UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored nothing, for example for an unselected case;
                // the result becomes IDLE_VAL with a hint to rerun.
                testCase.TestResultObject.UpdateTestResult(TestResult.IDLE_VAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return OverallValidationResult;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool IsComplianceTestPassed = true;
            try
            {
                MPP_PTX_POW_GUARANTEED_POWER_25W_Helper qitr = new MPP_PTX_POW_GUARANTEED_POWER_25W_Helper()
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QiPktData,
                    _testCase = this.testCase,
                    _testobj = testobj
                };
                qitr.ValidateSubTest(IsComplianceTestPassed);
                testobj = qitr._testobj;
            }
            catch (Exception ex)
            {
                // An exception from the helper is logged at Verb level and swallowed, leaving the
                // result object as the helper last set it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verb, MethodBase.GetCurrentMethod().Name + ex);
            }
            return IsComplianceTestPassed;
        }

        /// <summary>
        /// Draws from the host's shared random generator and redraws while the value is in the
        /// excluded set; Random.Next(0, 65535) yields 0 to 65534. The set holds 66, 90, 110, 142
        /// and 345, the fixed PRMC values of T2 to T5 and T7, so a random pick never repeats one of
        /// them. If a draw throws, the error is logged and the value held at that point is
        /// returned, which is 1 when the first draw fails.
        /// </summary>
        public static ushort RandomValueWithinRange()
        {
            ushort randomNumber = 1;
            var excludedValues = new HashSet<ushort>
            {
            0, 270,

            65535, 36, 66,90,110,142,345, 51914
            };

            try
            {
                do
                {
                    randomNumber = (ushort)FWAppObj.FWHost.randomWithSeed.Next(0, 65535);
                } while (excludedValues.Contains(randomNumber));  // Keep generating if the random number is in the excluded set
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verb, "Error generating random manufacturer code.",ex);
            }

            return randomNumber;
        }

        /// <summary>
        /// Maps the test case enum to a PRMC: T1 and T6 draw a random value, T2 to T5 and T7 use
        /// fixed values, so T4 yields 110. Any other enum hits default, returns 1 and leaves
        /// IsPRMCAssigned false, which writes "PRMC value is not updated" into the test
        /// description.
        /// </summary>
        private ushort GetPRMCValues(ComplianceTestEnum testEnum)
        {         
            ushort PRMC = 66; // default value
            try
            {
                bool IsPRMCAssigned = false;
                switch (testEnum)
                {
                    case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_25W_T1:
                        PRMC = RandomValueWithinRange();
                        IsPRMCAssigned = true;
                        break;

                    case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_25W_T2:
                        IsPRMCAssigned = true;
                        PRMC = 66;
                        break;

                    case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_25W_T3:
                        IsPRMCAssigned = true;
                        PRMC = 90;
                        break;

                    case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_25W_T4:
                        IsPRMCAssigned = true;
                        PRMC = 110;
                        break;

                    case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_25W_T5:
                        IsPRMCAssigned = true;
                        PRMC = 142;
                        break;

                    case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_25W_T7:
                        IsPRMCAssigned = true;
                        PRMC = 345;
                        break;

                    case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_25W_T6:
                        PRMC = RandomValueWithinRange();
                        IsPRMCAssigned = true;
                        break;

                    default:
                        PRMC = 1;
                        break;
                }

                if (!IsPRMCAssigned)
                {
                    testCase.TestResultObject.UpdateTestDesc("PRMC value is not updated");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return PRMC;
        }
    }
}
