/*
 * Checks that the PTx DUT reports CalibrationControl as 1 in its Extended_Identification message
 * during the negotiation phase, using a Cpx coil. ExecuteTestcase always starts and stops the
 * service. Only when the case is selected does it run the 25W case setup and the platform and
 * mating steps, wait for traffic, and add one QIvalidationhelper to qIvalidationhelpers.
 * ValidateTest has to run after that: it checks the first stored helper through ValidateSubTest,
 * or marks the case QiFail when nothing was captured. ValidateSubTest attaches its single
 * sub-result in a finally block, so the sub-result is reported even when the lookup throws.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Negotiation_Phase
{
    /// <summary>
    /// Class responsible for execution and validation of test cases MPP_PTX_CPX_NEG_ECAP_CAL
    /// </summary>
    public class MPP_PTX_CPX_NEG_ECAP_CAL : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Method to execute test
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Nothing in this method changes this flag, so the method always returns false.
            bool isdisposeRequired = false;
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case captures nothing, so ValidateTest later takes its QiFail branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Cpx;
                ObjComm.startTestCase_MPP_25W(11, coilType, MPP_TestCase_Phase_25W.QiDefault, true, true, null, 0, 0, false, true, -1, false);
                // The platform is set to the CPPlatformGood FOD coil before the DUT is mated with
                // the Cpx coil type.
                ObjComm.Pol_UserInteractions(TestAction.SetPlatformFODCoil, CoilType.CPPlatformGood, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RestPlatform_Mate_DUT, coilType, true, true);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The messages read after the wait become the only input to validation and are
                // tagged ComplianceSubtestEnum.Default.
                var stabilityMessage = ObjComm.Getupdatedmsgs();
                qIvalidationhelpers.Add(new QIvalidationhelper(stabilityMessage, ComplianceSubtestEnum.Default, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return isdisposeRequired;
        }

        /// <summary>
        /// Method to validate test
        /// </summary>
        public override bool ValidateTest()
        {
            bool isValid = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result left on TestResultObject by the sub-test is applied again through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.QiFail);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            // isValid is never set, so the method returns false; the verdict is carried by
            // TestResultObject.
            return isValid;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ECAP[CAL= ONE(Supported)]");

            try
            {
                // A null return means the helper found no Extended_Identification entry in the
                // negotiation phase, and the failure text below reports this.
                QIPhaseControl qIPhaseControl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Extended_Identification, 0);
                if (qIPhaseControl == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.QiFail, "PTx-DUT did not send ECAP[CAL= ONE(Supported)] in negotiation phase. Verify setup and rerun.");
                else
                {
                    // The CalibrationControl element of the Extended_Identification message is
                    // expected to decode to 1; the bracketed text labels the outcome.
                    ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(itest1, qIPhaseControl.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.CalibrationControl, 1, true, "[CAL =ONE(Supported)]");
                }

            }
            catch (Exception ex)
            {
                // The exception is only logged, and the finally block still attaches itest1 with
                // whatever result it holds at that point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally { testobj.AddTest(itest1); }

            return false;
        }
    }
}
