/*
 * Checks that a receiver reaches power transfer after configuration, grading the captured messages
 * in three numbered result rows. The constructor sets the shared MPP_Helper.isMultipleCondition
 * flag. ExecuteTestcase snapshots the memory bank, starts the test on the tester with a fixed wait
 * of 180, stores the messages in one helper and stops the service. ValidateSubTest requires both
 * frequency assertions, then leaves the three rows to Phy_TC_ValidateStep3_191_192.
 */
using WelvoTra.MPP_Development;
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Windows.Forms;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    class MPP_PRX_PHY_FSK_CYCLE_TOL : TCExecutionAbstract
    {
        public MPP_PRX_PHY_FSK_CYCLE_TOL()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // isMultipleCondition is static on MPP_Helper, so setting it here affects every later
            // reader of that flag, not just this instance.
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

            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            ObjComm.startTestCase_MPP(0X07, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_PHASE_PWR_XFER);

            // Unlike the ASK tests, the wait value is a fixed 180 and does not scale with
            // noOfTestCaseSel.
            ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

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

            // Only the first stored helper is validated. With none, the test is marked INCOMPLETE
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

            // The three rows are numbered 1 to 3 and are always reported together in the finally
            // block, even after an early return.
            QITestResult clksrcsel = new QITestResult("Verify Receiver Product proceeds to  MPP power transfer phase", 1);
            QITestResult PxtReady = new QITestResult("Verify power transfer phase", 2);
            QITestResult tpt_80agc = new QITestResult("Verify power control stabilize", 3);

            try
            {
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                bool res = false;

                #region Check Assertion

                // Assertion failures are recorded on PxtReady. The 360 kHz check continues from
                // the StInd left by the 128 kHz check, through the ref argument.
                res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(PxtReady, _128kHzAssertion, ref StInd, "128kHz");
                if (!res)
                    return result;

                res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(PxtReady, _360kHzAssertion, ref StInd, "360kHz");

                if (!res)
                    return result;
                #endregion
                //PRx shall proceed to power transfer after the initial configure state
                ObjComm.obj_MPPhelper.Phy_TC_ValidateStep3_191_192(StInd, SpInd, QiPktData, clksrcsel, PxtReady, tpt_80agc);
            }
            catch (Exception EX)
            {
                // Exceptions are logged and swallowed, so the rows keep whatever results were set
                // before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + EX?.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { clksrcsel, PxtReady, tpt_80agc });
            }
            return result;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
