/*
 * Holds two test cases that check how a Qi transmitter in the MPP negotiation phase answers
 * SRQ/PCH and SRQ/en specific requests. Each ExecuteTestcase starts the service and starts an MPP
 * test case (12 or 13) in the fitting-and-removal phase. It then asks the operator to remove and
 * power-cycle and then place the coil for communication, waits for messages and stores them as a
 * validation helper. ValidateTest passes the first helper to ValidateSubTest, which finds the 128
 * kHz phase by its Signal Strength packet and then the following power-transfer phase that holds a
 * Specific Request. It checks the PCH response and, only if a PCH request was found, the en
 * response. The two classes differ in the test case number, the PCH value (20 or 5) and one flag
 * passed to the PCH check.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;

using System.Windows;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_PCH_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// The service stop runs even when the test case is not selected, so nothing is captured
        /// then but the service is still stopped.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bTransactionRecordingStatus = false;
            // Start the service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);


            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType selectedCoiltype = CoilType.Transmitter_Qi_Spec_Device;

                // Starts MPP test case 12 for the transmitter coil in the fitting-and-removal
                // phase.
                ObjComm.startTestCase_MPP(12, selectedCoiltype, MPP_TestCase_Phase.Fitting_and_Removal, true, true, null, 0, 0, false, true);

                // The operator steps run in this order: the receiver is parked and power-cycled,
                // then the transmitter coil is moved for communication, and only then are messages
                // awaited.
                ObjComm.Pol_UserInteractions(TestAction.Move_TCAParkedMovingCoilIC, CoilType.Receiver_Qi_Spec_Device, true, true, false);// Remove and Power Cycle
                ObjComm.Pol_UserInteractions(TestAction.Move_TCForCommsMovingCoilI, selectedCoiltype, true, true, false);
                // Waits with the values 10 and 180 as given, starting from the current firmware
                // update count.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, selectedCoiltype));
            }

            //execute Needed Step
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bTransactionRecordingStatus;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Only the first captured helper is validated; any added later are ignored.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return status;
        }
        /// <summary>
        /// Each lookup depends on the one before it: the 128 kHz phase, then the negotiation phase,
        /// then the PCH request, then the en request; a missing phase marks the top-level object
        /// NotTested.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;
            try
            {
                QITestResult responseToPch = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx DUT responds for SRQ/PCH- 20 ms with ACK ", 3);
                QITestResult responseToEn = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx DUT responds for SRQ/en with ACK. ", 3);

                // The 128 kHz phase is the contract phase that contains a Signal Strength packet;
                // its index is the starting point for the negotiation search.
                QIPhaseControl Qiphase_128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Contract_and_Foreign_Object_Detection, 0, 0, MsgType.Signal_Strength, 0);

                if (Qiphase_128 != null)
                {
                    // Searches from the 128 kHz phase index for a power-transfer phase that
                    // contains a Specific Request.
                    QIPhaseControl Qiphase_Neg_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Qiphase_128.index, 0, MsgType.Specific_Request, 0);

                    if (Qiphase_Neg_360 != null)
                    {
                        // Checks that an SRQ/PCH request is answered with STAT_TAP_PN, passing 20
                        // as this test's value; the returned request gates the en check.
                        QIMsg pchRequest = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(responseToPch, Qiphase_Neg_360.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_PCH, 20, MsgType.STAT_TAP_PN, true, true, "", "");
                        testobj.AddTest(responseToPch, true);

                        if (pchRequest != null)
                        {
                            // Only the sub-test matters here; the message this call returns is not
                            // kept.
                            ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(responseToEn, Qiphase_Neg_360.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_EN, 0, MsgType.STAT_TAP_PN, true, true, "", "");
                            testobj.AddTest(responseToEn, true);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NotTested);
                        testobj.UpdateTestDesc("PTx did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NotTested);
                    testobj.UpdateTestDesc(EnumHelper.GetEnumDescription(MsgType.Signal_Strength, true) + " packet was not found in 128KHz. Verify setup and rerun.");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-tests already added stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return status;

        }
    }

    /// <summary>
    /// Follows the TC1 flow but starts test case 13 and passes 5, not 20, to the PCH check.
    /// </summary>
    public class MPP_PTX_CPX_NEG_PCH_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool bTransactionRecordingStatus = false;
            // Start the service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);


            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType selectedCoiltype = CoilType.Transmitter_Qi_Spec_Device;

                // Starts MPP test case 13 for the transmitter coil in the fitting-and-removal
                // phase.
                ObjComm.startTestCase_MPP(13, selectedCoiltype, MPP_TestCase_Phase.Fitting_and_Removal, true, true, null, 0, 0, false, true);

                ObjComm.Pol_UserInteractions(TestAction.Move_TCAParkedMovingCoilIC, CoilType.Receiver_Qi_Spec_Device, true, true, false);// Remove and Power Cycle
                ObjComm.Pol_UserInteractions(TestAction.Move_TCForCommsMovingCoilI, selectedCoiltype, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, selectedCoiltype));
            }

            //execute Needed Step
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bTransactionRecordingStatus;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated; any added later are ignored.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return status;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;
            try
            {
                QITestResult responseToPch = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx DUT responds for SRQ/PCH- 5 ms with ACK ", 3);
                QITestResult reducedpower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx DUT responds to SRQ/ en with ACK. ", 3);

                QIPhaseControl Qiphase_128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Contract_and_Foreign_Object_Detection, 0, 0, MsgType.Signal_Strength, 0);

                if (Qiphase_128 != null)
                {
                    QIPhaseControl Qiphase_Neg_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Qiphase_128.index, 0, MsgType.Specific_Request, 0);

                    if (Qiphase_Neg_360 != null)
                    {
                        // Differs from the TC1 call in the value 5 and in passing false, not true,
                        // as the first flag after the response type.
                        QIMsg pchRequest = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(responseToPch, Qiphase_Neg_360.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_PCH, 5, MsgType.STAT_TAP_PN, false, true, "", "");
                        testobj.AddTest(responseToPch, true);

                        if (pchRequest != null)
                        {
                            ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(reducedpower, Qiphase_Neg_360.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_EN, 0, MsgType.STAT_TAP_PN, true, true, "", "");
                            testobj.AddTest(reducedpower, true);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NotTested);
                        testobj.UpdateTestDesc("PTx did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NotTested);
                    testobj.UpdateTestDesc(EnumHelper.GetEnumDescription(MsgType.Signal_Strength, true) + " packet was not found in 128KHz. Verify setup and rerun.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-tests already added stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return status;

        }


    }
}
