/*
 * Runs the same flow as the demodulation check but with test id 0x02 and the D_ test case family.
 * The constructor sets the shared MPP_Helper.isMultipleCondition flag. ExecuteTestcase picks a
 * position value with GetPositionId and starts the tester with it. It waits a timeout scaled by
 * the number of selected test cases, then stores the messages in one helper. ValidateSubTest
 * requires the 128 kHz and 360 kHz assertions before Phy_TC_ValidateStep3_191_192 fills three
 * numbered rows, which the finally block always reports.
 */
using WelvoTra.MPP_Development;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    class MPP_PRX_PHY_FSK_DEMOD_DITHER : TCExecutionAbstract
    {
        public MPP_PRX_PHY_FSK_DEMOD_DITHER()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Setting this static flag changes shared MPP_Helper state for every later reader, not
            // only this test.
            MPP_Helper.isMultipleCondition = true;
        }
        public override void PreExecutionCheck()
        {
            return;
        }
        public override bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId);

            // GetPositionId runs before the start call so its value can be passed along. Test
            // cases it does not list pass 0.
            int posId = GetPositionId(testCase.TestCaseEnum);

            // Timeout grows linearly with noOfTestCaseSel, for example twice the per-case wait
            // when two cases are selected.
            int Timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // The memory bank is not serialized before this start, unlike the ASK tests.
            ObjComm.startTestCase_MPP(0x02, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_PHASE_PWR_XFER,true,posId);

            ObjComm.waitforvalidMsgs(10, Timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP128KhzSubTest, testCase.TestResultObject.TestCoilType));

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool result = false;

            // Only the first captured helper is validated. Without one, the result is INCOMPLETE
            // with a setup hint.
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
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;

            // These rows are created before the try block so that the finally block can report all
            // three even if validation stops early.
            QITestResult clksrcsel = new QITestResult("Verify Receiver Product proceeds to  MPP power transfer phase",1);
            QITestResult PxtReady = new QITestResult("Verify power transfer phase",2); 
            QITestResult CE = new QITestResult("Verify power control stabilize",3);

            try
            {
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                bool res = false;
               
                #region Check Assertion 
                // A failed assertion returns at once and leaves its outcome on PxtReady. The ref
                // StInd carries the position forward from one check to the next.
                res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(PxtReady, _128kHzAssertion, ref StInd, "128kHz");
                if(!res)
                  return result;

                res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(PxtReady, _360kHzAssertion, ref StInd, "360kHz");
                if (!res)
                    return result;
                #endregion

                //PRx shall proceed to power transfer after the initial configure state
                ObjComm.obj_MPPhelper.Phy_TC_ValidateStep3_191_192(StInd, SpInd, QiPktData, clksrcsel, PxtReady, CE);

            }
            catch(Exception EX)
            {
                // Exceptions are logged and swallowed, so the caller sees only the row results
                // already set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + EX?.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { clksrcsel, PxtReady, CE });
            }
            return result;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// Maps pairs of dither test cases to single-bit values: D_02 and D_05 give 0x01, D_03 and
        /// D_06 give 0x02, D_04 and D_07 give 0x04, D_08 and D_11 give 0x08. Any other enum returns
        /// 0.
        /// </summary>
        public int GetPositionId(ComplianceTestEnum testCaseEnum)
        {
            int posId = 0;
            switch (testCaseEnum)
            {
                case ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_FSK_DEMOD_D_02:
                case ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_FSK_DEMOD_D_05:
                posId = 0X01;
                break;

                case ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_FSK_DEMOD_D_03:
                case ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_FSK_DEMOD_D_06:
                posId = 0X02;
                break;

                case ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_FSK_DEMOD_D_04:
                case ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_FSK_DEMOD_D_07:
                posId = 0X04;
                break;

                case ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_FSK_DEMOD_D_08:
                case ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_FSK_DEMOD_D_11:
                posId = 0X08;
                break;
            }
            return posId;
        }


    }
}
