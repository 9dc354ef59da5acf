/*
 * Checks that the KEST coefficients packet in the negotiation phase at 100–111 kHz carries a
 * selector of zero. The constructor registers an expected packet list, built for K_est, as
 * ping-phase sequence parameters. ExecuteTestcase captures tester messages into
 * qIvalidationhelpers. ValidateTest passes the first capture to ValidateSubTest. ValidateSubTest
 * validates the ping phase and locates the negotiation phase and its KEST coefficients packet. It
 * then compares the decoded selector and records it as a measurement. On every path, including
 * early returns and exceptions, it merges its sub-result into the main test result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Negotiation_Phase
{
    public class MPP_PRX_CPX_KEST_COEFF : TCExecutionAbstract
    {
        /// <summary>
        /// Expected packet list handed to UpdatePhaseSeqParams in the constructor.
        /// </summary>
        private List<PacketDataModel> LstOfExpPkts = null;
        /// <summary>
        /// Short packet name used in the sub-result title, descriptions and mapping text.
        /// </summary>
        private readonly string KestCoeffShortName = string.Empty;
        /// <summary>
        /// Selector value the packet must carry to pass; it is compared by exact equality.
        /// </summary>
        private int expectedSelectorValue = 0;

        public MPP_PRX_CPX_KEST_COEFF()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();

            this.LstOfExpPkts = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.K_est);

            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.OpFreq_100_to_111_kHz, Phase_Type.Ping_Phase, this.LstOfExpPkts, false);

            this.KestCoeffShortName = EnumHelper.GetPacketShortForm(MsgType.KEST_Coefficients);

            this.expectedSelectorValue = 0;
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool rtValue = false;

            ObjComm.Start_Service(testCase.TestId);

            // The wait scales with the number of selected test cases; with 2 selected, it is twice
            // the 5-minute delay parameter.
            int iTimeToKeepLooping = ObjComm.QITimingParameters._5_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PhaseTestCase_Based_KEST, false);

            //Wait for test Messages
            ObjComm.waitforvalidMsgs((int)MPP_Coil_Type.MCPD_Coil, iTimeToKeepLooping, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            //Get the captured data.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return rtValue;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        public override bool ValidateTest()
        {
            bool status = false;
            // Only the first capture is validated. An empty list means nothing was captured, so
            // the test is marked NA with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result the test result object holds once ValidateSubTest has
                // run.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;

            // Single sub-result; every outcome below is written to it, and the finally block
            // merges it into testobj.
            QITestResult kestCoeffTestResult = new QITestResult("Verify " + KestCoeffShortName + " packet");
            kestCoeffTestResult.UpdateTestDesc("Expected: " + KestCoeffShortName + "[Selector=ZERO]");

            List<QITestResult> lstTestResults = new List<QITestResult>() { kestCoeffTestResult };

            try
            {
                // If the ping phase does not validate, the method returns at once, but the finally
                // block still merges the sub-result list.
                status = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(lstTestResults, QiPktData, OperatingFrequency.OpFreq_100_to_111_kHz);
                if (!status)
                    return status;

                QIPhaseControl negotiationPhase = ObjComm.obj_MPPhelper_2_2.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, OperatingFrequency.OpFreq_100_to_111_kHz, MsgType.noErr);
                // No negotiation phase in the capture means the selector cannot be judged, so the
                // result is NA rather than FAIL.
                if (negotiationPhase == null)
                {
                    kestCoeffTestResult.UpdateTestResult(TestResult.NA);
                    kestCoeffTestResult.UpdateTestDesc("TPT failed to log Negotiation phase");
                    return status;
                }

                // Looks up the KEST coefficients packet by message type together with its Selector
                // decoded element.
                QIMsg kestCoeffPacket = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.KEST_Coefficients, MsgDecodedEnum.KEST_Coeff_DecodedElement_Selector);
                if (kestCoeffPacket == null)
                {
                    kestCoeffTestResult.UpdateTestResult(TestResult.NA);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(kestCoeffTestResult, negotiationPhase, "TPT failed to log Negotiation Phase with " + KestCoeffShortName + " packet");
                    return status;
                }

                double selectorValue = ObjComm.obj_MPPhelper_2_2.GetQIdecodedElement(kestCoeffPacket.iMsgElements, MsgDecodedEnum.KEST_Coeff_DecodedElement_Selector).DecodedVal;
                // DecodedVal is a double compared exactly with the int 0. A decoded 0.0 gives
                // PASS, and 1.0 gives FAIL.
                if (selectorValue == this.expectedSelectorValue)
                    kestCoeffTestResult.UpdateTestResult(TestResult.PASS);
                else
                    kestCoeffTestResult.UpdateTestResult(TestResult.FAIL);

                // The mapping text records the measured selector value whether the check passed or
                // failed.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(kestCoeffTestResult, kestCoeffPacket, string.Format("The selector field of {0}: {1}", this.KestCoeffShortName, selectorValue));

                // Logs the selector as a measurement stamped with the packet start time.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Kest_Selector, kestCoeffPacket.dStartTime, selectorValue));

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so status keeps the last value it was
                // given.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Current, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // Runs on every path, so the sub-result is merged even after early returns or an
                // exception.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, lstTestResults);
            }
            return status;
        }
    }
}
