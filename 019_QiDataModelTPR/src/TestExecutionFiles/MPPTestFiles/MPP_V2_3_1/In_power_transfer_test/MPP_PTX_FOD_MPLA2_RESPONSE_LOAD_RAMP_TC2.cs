/*
 * Runs an operator-guided power transfer capture, this time at load-ramp settings, and hands the
 * captured packets to a separate response helper for judgement. ExecuteTestcase starts the service
 * and asks the operator to power and then mate the DUT. If the second prompt is answered with OK,
 * it starts the test, mates, enters power transfer, waits for messages and stores one validation
 * helper. ValidateTest checks only the first stored helper, and it marks the case FAIL when no
 * capture was stored.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using System.Windows.Forms;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.In_power_transfer_test;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_RESPONSE_LOAD_RAMP_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The service is stopped in every case, including when the case is not selected and when
        /// the operator does not answer OK.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isExecuted_DuringExecution = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.CoilDesignName150; //2325G3201-01

                // The first prompt uses the short overload and its reply is ignored. Only the
                // reply to the second prompt decides whether capture runs.
                FWAppObj.FWHost.ShowMessage(" With its surface empty, power on the PTxDUT.");
                WebUIMessageReply resp = FWAppObj.FWHost.ShowMessage("Click Ok then, Mate the PTxDUT and the TPR.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Capture only starts when the reply is OK. Any other reply skips data
                // collection, and ValidateTest then fails the case as not captured.
                if (resp.ResponseButton == ResponseButton.OK)
                {
                    // This starts the Power_Transfer phase with 15 as the first argument, where
                    // the calibration case used Power_Transfer_Only with 10. The captured packets
                    // are cleared here before mating.
                    ObjComm.startTestCase_MPP_25W(15, coilType, MPP_TestCase_Phase_25W.Power_Transfer, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                    // Mating passes the EPP coil type, while power transfer and the stored helper
                    // use the design 150 coil type.
                    ObjComm.Pol_UserInteractions(TestAction.MateTest, CoilType.EPP_Coil, true, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.PowerTranfer, coilType, true, true, true);
                    // wait for valid qi packets (rep == 0, not last pkt) to be captured for time out of 20 sec, this guarantee that data selector is in valid window. A (min/min) should be negotiated
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>(), 0));//wait 120s for valid identification message
                                                                                                                                                                  // Update data collection
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, coilType));
                }
            }
            ObjComm.Stop_Service(testCase.TestId);

            return isExecuted_DuringExecution;
        }

        /// <summary>
        /// If the operator cancelled, no helper was stored and this branch fails the case with a
        /// setup message.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isBestSubtestErrorCode = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");// Pre/post validation error
            }

            return isBestSubtestErrorCode;
        }

        /// <summary>
        /// Unlike the calibration case, this helper is run with no flag. Any exception is logged to
        /// the debug file and the method still returns true, so ValidateTest records the result
        /// object as it stands.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            try
            {

                MPP_PTX_FOD_MPLA2_RESPONSE_LOAD_RAMP_Helper helper = new MPP_PTX_FOD_MPLA2_RESPONSE_LOAD_RAMP_Helper()
                {
                    ObjComm = ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };

                helper.ValidateSubTest();
                testobj = helper._testobj;


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ToFile, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);


            }

            return true;
        }

    }
}
