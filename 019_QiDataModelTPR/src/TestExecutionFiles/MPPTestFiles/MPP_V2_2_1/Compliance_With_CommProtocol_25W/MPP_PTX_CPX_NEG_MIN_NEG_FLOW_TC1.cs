using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_CommProtocol_25W
{
    /// <summary>
    /// Summary description for MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1
    /// </summary>
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Certain Actions need to be executed before the execution all the test cases/calling the execute test case function.
        /// Certain pre-requsites can be done through this function.
        /// Ex : Explore test is renamed to In Power Transfer Phase. Therefore the PC API Register Map is written at this phase.
        /// Ensure this function is called once.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// All the validations can be done in this function.

        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        // This test case verifies that the PTx negotiation sequence proceeds as expected with a Power Receiver that only advertises the minimum negotiation flow as specified in Section 5.7. This test is applicable for MPP power level: 15W, and 25W.
        //STEP1: Configure the PTU to enter the MPP PTx Continuous power phase and internal Load = 0% of PTU power capability.
        // STEP3: Configure BPP PRU as per FOD PRU prototype1( see 8.2.3.34 )
        //STEP4: Connect the Minimum Negotiation flow PRU to the PTU when prompted
        public override bool ExecuteTestcase()
        {
            bool success = false;
            ObjComm.Start_Service(testCase.TestId, null);

            // Start the Test                        
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value is used for the test start, the ConnectCoil prompt and the
                // capture helper.
                CoilType coilType = CoilType.Coil2;

                #region Start Test Case

                // Start Actual Test
                ObjComm.startTestCase_MPP_25W((int)QIPhase_WPC_MPP_25W.MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1, coilType, MPP_TestCase_Phase_25W.TC_MPP_PTX_Cpx_MISC_IN_PT, startPingObj: true, isPollStatusEnabled: true);
                #endregion Start Test Case



                #region Give Power Loss configuration internal TPR
                // The power-loss setup prompt comes before the coil connection, so the TPR is
                // configured before the PTx sees a receiver.
                ObjComm.Pol_UserInteractions(TestAction.SetPowerLossConfiguration);
                #endregion

                #region PTU PRU Config
                ObjComm.Pol_UserInteractions(TestAction.ConnectCoil, coilType);
                #endregion



                //Wait for Packets
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));


                // Only the first helper is validated later, so each run should add exactly one
                // capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));


            }

            // Stop the service
            ObjComm.Stop_Service(testCase.TestId);
            return success;
        }

        /// <summary>
        /// Validate the Test
        /// </summary>
        /// <returns></returns>


        // This test case verifies that the PTx negotiation sequence proceeds as expected with a Power Receiver that only advertises the minimum negotiation flow as specified in Section 5.7. This test is applicable for MPP power level: 15W, and 25W.
        //STEP1: Configure the PTU to enter the MPP PTx Continuous power phase and internal Load = 0% of PTU power capability.
        // STEP3: Configure BPP PRU as per FOD PRU prototype1( see 8.2.3.34 )
        //STEP4: Connect the Minimum Negotiation flow PRU to the PTU when prompted
        public override bool ValidateTest()
        {
            bool success = false;


            // Without a capture, the result is forced to OPERATOR_ABORT with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Validate All the Test Cases at one go.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Just Print Test Cases Results as is.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.OPERATOR_ABORT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return success;
        }

        // This test case verifies that the PTx negotiation sequence proceeds as expected with a Power Receiver that only advertises the minimum negotiation flow as specified in Section 5.7. This test is applicable for MPP power level: 15W, and 25W.
        //STEP1: Configure the PTU to enter the MPP PTx Continuous power phase and internal Load = 0% of PTU power capability.
        // STEP3: Configure BPP PRU as per FOD PRU prototype1( see 8.2.3.34 )
        //STEP4: Connect the Minimum Negotiation flow PRU to the PTU when prompted
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Returns false without adding sub-results, so the overall result stays whatever it
            // was before ValidateTest.
            bool success = false; ;
            return success;
        }
    }
}
