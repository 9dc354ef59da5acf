/*
 * Checks the end of power transfer at 87–93 kHz. In the power-transfer phase it finds the
 * Com_Control_Error assertion, then the first EPTR packet that starts after that assertion stops,
 * then the first EPT packet that starts after the EPTR stops. It produces two sub-results: whether
 * the decoded EPT code equals 16, and whether the EPT starts within 1000 ms of the EPTR start. If
 * any anchor is missing, both sub-results become NA and validation stops. ExecuteTestcase captures
 * tester messages, and ValidateTest validates only the first capture.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Transfer_Phase
{
    public class MPP_PRX_CPX_POW_EPTR : TCExecutionAbstract
    {
        private readonly string eptrShortName = string.Empty;
        /// <summary>
        /// "/pmc" is appended, so every title and description using this name shows the combined
        /// label.
        /// </summary>
        private readonly string eptShortName = string.Empty;
        /// <summary>
        /// Code the decoded EPTC element must equal exactly for the first sub-result to pass.
        /// </summary>
        private int expectedEPTValue = 0;
        /// <summary>
        /// Upper bound in milliseconds for the EPTR-to-EPT start gap; the bound is inclusive.
        /// </summary>
        private int timeout = 0;
        public MPP_PRX_CPX_POW_EPTR()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();

            // Registers power-transfer-phase sequence parameters without an expected packet list,
            // unlike the ping-phase tests.
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.OpFreq_87_to_93_kHz, Phase_Type.PS_TransferPhase);

            this.eptrShortName = EnumHelper.GetPacketShortForm(MsgType.End_Power_Transfer_Request);
            this.eptShortName = EnumHelper.GetPacketShortForm(MsgType.End_Power_Transfer) + "/pmc";

            this.expectedEPTValue = 16;
            this.timeout = 1000;
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool rtValue = false;

            ObjComm.Start_Service(testCase.TestId);
            // The wait scales with the number of selected test cases, using the 10-minute delay
            // parameter.
            int iTimeToKeepLooping = ObjComm.QITimingParameters._10_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PTPhase_Test_Initialization, false);

            // Wait for test Messages
            ObjComm.waitforvalidMsgs((int)MPP_Coil_Type.MCPD_Coil, iTimeToKeepLooping, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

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
            // Only the first capture is used. An empty list gives NA with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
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

            QITestResult iTestTR1 = new QITestResult("Verify " + this.eptShortName + " data packet");
            // The title embeds the formatted timeout, so changing the timeout field also changes
            // this text.
            QITestResult iTestTR2 = new QITestResult("Verify t_eptc ≤ " + UnitFormatter.FormatValue(this.timeout, Measurement_Unit.MilliSec));

            List<QITestResult> testResultsList = new List<QITestResult>() { iTestTR1, iTestTR2 };
            try
            {
                // A failed ping-phase validation returns at once; the finally block still merges
                // both sub-results.
                status = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(testResultsList, QiPktData, OperatingFrequency.OpFreq_87_to_93_kHz);
                if (!status)
                    return status;

                // A null phase means the capture has no power-transfer phase, so both checks are
                // NA.
                QIPhaseControl dataTransferPhase = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.Power_transfer_Phase, OperatingFrequency.OpFreq_87_to_93_kHz);
                if (dataTransferPhase == null)
                {
                    string sResultDesc = "TPT failed to log power transfer phase";
                    foreach (var iTestTR in testResultsList)
                    {
                        iTestTR.UpdateTestResult(TestResult.NA);
                        iTestTR.UpdateTestDesc(sResultDesc);
                    }
                    return status;
                }

                // The stop time of this assertion is the earliest point at which the EPTR packet
                // is accepted.
                AssersionMsg controlStabilize = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(dataTransferPhase.assertMsgs, MsgType.Com_Control_Error, isAssertRespKnownMsg: false);
                if (controlStabilize == null)
                {
                    foreach (var iTestTR in testResultsList)
                    {
                        iTestTR.UpdateTestResult(TestResult.NA);
                        ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR, dataTransferPhase, "Control did not stabilize");
                    }
                    return status;
                }

                // List.Find returns the first match in capture order, and the start time must be
                // strictly after the assertion stop time.
                QIMsg eptrPacket = dataTransferPhase.qIMsgs.Find(x => x.msgType == (MsgType.End_Power_Transfer_Request) && x.dStartTime > controlStabilize.dStopTime);
                if (eptrPacket == null)
                {
                    foreach (var iTestTR in testResultsList)
                    {
                        iTestTR.UpdateTestResult(TestResult.NA);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR, controlStabilize, "TPT failed to respond with " + this.eptrShortName + " packet");
                    }
                    return status;
                }

                // The EPT packet must start after the EPTR packet stops, so packets that overlap
                // it or come before it are ignored.
                QIMsg eptPacket = dataTransferPhase.qIMsgs.Find(x => x.msgType == (MsgType.End_Power_Transfer) && x.dStartTime > eptrPacket.dStopTime);
                if (eptPacket == null)
                {
                    foreach (var iTestTR in testResultsList)
                    {
                        iTestTR.UpdateTestResult(TestResult.NA);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR, eptrPacket, "TPT failed to log " + this.eptShortName + " packet");
                    }
                    return status;
                }

                // Both verdicts are reached only after all three anchors have been found.
                TestResult1(iTestTR1, eptPacket);
                TestResult2(iTestTR2, eptrPacket, eptPacket);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Current, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, testResultsList);
            }

            return status;
        }

        private void TestResult1(QITestResult iTestTR1, QIMsg eptPacket)
        {
            // The decoded double is cast to int, which truncates it; 16.0 passes, while 15.9
            // becomes 15 and fails.
            int sourceFinalEPTValue = (int)ObjComm.obj_MPPhelper_2_2.GetQIdecodedElement(eptPacket.iMsgElements, MsgDecodedEnum.MsgDecodedElement_EPTC).DecodedVal;
            if (sourceFinalEPTValue == this.expectedEPTValue)
            {
                iTestTR1.UpdateTestResult(TestResult.PASS);
                iTestTR1.UpdateTestDesc("TPT logged " + this.eptShortName + " data packet");
            }
            else
            {
                iTestTR1.UpdateTestResult(TestResult.FAIL);
                iTestTR1.UpdateTestDesc("TPT failed to log " + this.eptShortName + " data packet");
            }
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR1, eptPacket);

            // Records the decoded EPT code as a measurement stamped with the EPT start time.
            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.EPT_set_EPTValue, eptPacket.dStartTime, (double)sourceFinalEPTValue));
        }

        private void TestResult2(QITestResult iTestTR2, QIMsg eptrPacket, QIMsg eptPacket)
        {
            // Start times are in seconds, so the difference is scaled to milliseconds. With an
            // EPTR start of 12.300 and an EPT start of 12.950, the gap is 650 ms, which passes. A
            // 1.2 s gap gives 1200 ms, which fails.
            double timeDiff = (eptPacket.dStartTime - eptrPacket.dStartTime) * 1000;
            // Inclusive bound, so a gap of exactly 1000 ms passes.
            if (timeDiff <= this.timeout)
                iTestTR2.UpdateTestResult(TestResult.PASS);
            else
                iTestTR2.UpdateTestResult(TestResult.FAIL);

            iTestTR2.UpdateTestDesc("Measured t_eptc: " + UnitFormatter.FormatValue(timeDiff, Measurement_Unit.MilliSec));
            // Maps the sub-result to the EPTR packet index and both start times, which bound the
            // measured interval.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR2, eptrPacket.GlobalPktIndex, eptrPacket.dStartTime, eptPacket.dStartTime);

            // The value is already in milliseconds, which is why the unit is Second with the milli
            // prefix.
            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.EPT_TimeToSendMainPkt, eptrPacket.dStartTime, timeDiff, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
        }
    }
}
