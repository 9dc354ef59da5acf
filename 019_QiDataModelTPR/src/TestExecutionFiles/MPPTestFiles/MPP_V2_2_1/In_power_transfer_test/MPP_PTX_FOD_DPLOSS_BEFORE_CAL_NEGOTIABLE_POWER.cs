/*
 * Runs one power-transfer test case against the transmitter under test and then judges the
 * captured messages. ExecuteTestcase prompts the operator, starts the tester with a 25 W
 * single-coil setup, detects and mates the coil, then stores one snapshot of messages in
 * qIvalidationhelpers. ValidateTest must run after it, because it reads only the first stored
 * helper. validateTR_1 needs a power-transfer phase, then checks the last message of type 16748304
 * for a negotiable power of 15.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    /// <summary>
    /// Test Case: MPP_PTx_FOD_DPLoss_Before_Cal-Negotiable_Power
    /// </summary>
    public class MPP_PTX_FOD_DPLOSS_BEFORE_CAL_NEGOTIABLE_POWER : TCExecutionAbstract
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
            bool Cancel = false;
            // Start_Service and Stop_Service wrap the whole run, so Stop_Service is reached even
            // when the test case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coiltype = CoilType.HPP_1Coil25W;

                // Both prompts appear before the tester is started: power on with a clear surface
                // first, then mate after the second OK.
                FWAppObj.FWHost.ShowMessage(string.Format("Power on the PTxDUT with the surface clear\r\n"), FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                FWAppObj.FWHost.ShowMessage(string.Format("Click Ok, then mate the TPR and PTx DUT\r\n"), FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                // The same coil type is used for the tester start, the mate step and the
                // validation helper, so the three stay consistent.
                ObjComm.startTestCase_MPP_25W(3, coiltype, MPP_TestCase_Phase_25W.Initial_Stabilization, true, true, null, 0, 0, false, false);

                ObjComm.Pol_UserInteractions(TestAction.DetectPTx, CoilType.None, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.MateCoil, coiltype, true, true, true);
           

                // The snapshot from Getupdatedmsgs is taken only after the wait returns, and it is
                // tagged as an FOD subtest for later validation.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FOD, coiltype));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return Cancel;
        }

        public override bool ValidateTest()
        {
            bool Cancel = false;

            // An empty list means no snapshot was stored, for example when the test case was not
            // selected, so the result becomes a manual certification with a rerun note.
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the object's current result after ValidateSubTest has added its
                // sub-result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Manual_Certification_Test);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return Cancel;
        }


        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The sub-result is created before validation so that the finally block can always
            // attach it, even when validation throws.
            QITestResult Vi_test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + (" : Verify Negotiable load power = 15 W  "), 1);

            try
            {
                validateTR_1(Vi_test1, QiPktData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(Vi_test1);
            }
            return false;
        }

        private void validateTR_1(QITestResult itest1, QIvalidationhelper QiPktData)
        {
            try
            {
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData);

                // Without a power-transfer phase, the packet check is skipped.
                if (qIPhase_PT_360 == null)
                    return;

                // FindLast picks the most recent message of this type, so when it was sent several
                // times only the latest one is judged.
                QIMsg qIMsg_Dynamic = QiPktData.qIMsgs.FindLast(x => (int)x.msgType == 16748304);

                if (qIMsg_Dynamic != null)
                {
                    // The decoded negotiable power field must equal 15, and the helper writes the
                    // outcome into itest1.
                    this.ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest1, qIMsg_Dynamic, MsgDecodedEnum.DynamicCapabilities_NegotiablePower, 15, ComparisonType.Equal);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("PTx failed to send ECAP data packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

    }
}
