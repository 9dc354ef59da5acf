/*
 * Runs a 25W gain-sweep capture on the DigitalPing_88mm coil, then picks which of three positions
 * gave the highest rectified voltage. ExecuteTestcase stores one capture in qIvalidationhelpers,
 * and ValidateTest hands it to ValidateSubTest. ValidateSubTest calls sortPingPhase to find the
 * first Service_Request after each ping-end marker and splits the capture into three index windows
 * at those requests. For each window, Validate_Vrect returns the peak voltage sampled there. The
 * index of the highest peak goes to QIHelper.MaximumGainPosition_25W, which stays -1 whenever the
 * sweep cannot be measured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_OVP_25W
{
    public class MPP_PTX_25W_POW_MAX_GAIN_SWEEP_25W : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Starts the gain-sweep phase and switches the stimulus on before powering the PTx. It
        /// then waits for messages and stores one capture. The service is stopped even when the
        /// test is not selected. bRes is never changed, so the return is always false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRes = false;

            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {

                int iCnt = 1;
                CoilType currentStim = CoilType.DigitalPing_88mm;

                ObjComm.startTestCase_MPP_25W(iCnt, currentStim, MPP_TestCase_Phase_25W.GainSweepPhase, true, true, null, 0, 0, false, false);

                ObjComm.Pol_UserInteractions(TestAction.StimulusON, CoilType.None, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PTX_PowerON, currentStim, true, true);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PingPTx, currentStim));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bRes;
        }

        /// <summary>
        /// Only the first capture is validated, and with none the result is MethodError. bTestPass
        /// is never set, so the verdict lives only in TestResultObject.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bTestPass = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MethodError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun");
            }

            return bTestPass;
        }

        /// <summary>
        /// Pairs each ping-end assertion, either a Ping_End message or a PingPhaseComplete action,
        /// with the first Service_Request in list order whose index is greater. With fewer than
        /// three assertions the list is empty. An assertion with no later request adds nothing, and
        /// two assertions before the same request add it twice, so the caller checks the count
        /// again.
        /// </summary>
        public List<QIMsg> sortPingPhase(QIvalidationhelper qiData)
        {
            List<AssersionMsg> ackAssertions = qiData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.Ping_End || x.testAction == TestAction.PingPhaseComplete);
            List<QIMsg> serviceReq = qiData.qIMsgs.FindAll(x => x.msgType == MsgType.Service_Request);

            List<QIMsg> PingResponses = new List<QIMsg>();
            if (ackAssertions.Count >= 3)
            {
                foreach (AssersionMsg assertion in ackAssertions)
                {
                    QIMsg qiPing = serviceReq.Find(x => x.iMsgInd > assertion.iMsgInd && x.msgType == MsgType.Service_Request);
                    if (qiPing != null) PingResponses.Add(qiPing);
                }
            }
            return PingResponses;
        }

        /// <summary>
        /// All three subtests are added to testobj before any verdict, so each one's own PASS or
        /// MethodError stays visible even when the whole sweep fails. Always returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qiData)
        {
            // Reset first, so every path that does not reach the maximum search, including a
            // caught exception, leaves -1 behind.
            QIHelper.MaximumGainPosition_25W = -1;
            bool bTestPass = false;

            QITestResult subTest_1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Vrect_ref_0", 1);
            QITestResult subTest_2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Vrect_ref_1", 2);
            QITestResult subTest_3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Vrect_ref_2", 3);
            try
            {
                List<QIMsg> pingResponse = sortPingPhase(qiData);
                if (pingResponse.Count >= 3)
                {
                    List<double> avgVrectForAllPingResponses = new List<double>();
                    // The windows are half-open index ranges: response 0 up to response 1,
                    // response 1 up to response 2, and response 2 up to the last captured message.
                    // That last message itself falls outside, because Validate_Vrect uses a strict
                    // upper bound.
                    avgVrectForAllPingResponses.Add(Validate_Vrect(qiData, subTest_1, pingResponse[0].iMsgInd,
                        pingResponse[1].iMsgInd));
                    avgVrectForAllPingResponses.Add(Validate_Vrect(qiData, subTest_2, pingResponse[1].iMsgInd,
                        pingResponse[2].iMsgInd));
                    avgVrectForAllPingResponses.Add(Validate_Vrect(qiData, subTest_3, pingResponse[2].iMsgInd,
                        qiData.qIMsgs[qiData.qIMsgs.Count - 1].iMsgInd));

                    testobj.AddTest(new List<QITestResult>() { subTest_1, subTest_2, subTest_3 });

                    // Validate_Vrect gives -1 on failure and 0 or less when its best reading was
                    // not positive, so any value at or below 0 marks an unmeasured position.
                    if (avgVrectForAllPingResponses.Any(v => v <= 0))
                    {
                        // Set directly: a PASS folded in from another window would keep PASS.
                        testobj.TestResult = TestResult.MethodError;
                        testobj.UpdateTestDesc("Unable to measure Vrect at every position. Verify setup and rerun.");
                        return bTestPass;
                    }

                    double VrectMax = avgVrectForAllPingResponses.Max();
                    int maxIndex = 0;

                    // Takes the first index holding the maximum, so ties go to the lower position.
                    // For example, peaks 5.1, 5.4, 5.4 give maxIndex 1. Exact equality finds a
                    // match because VrectMax comes from the same list.
                    for (int i = 0; i < avgVrectForAllPingResponses.Count; i++)
                    {
                        if (avgVrectForAllPingResponses[i] == VrectMax)
                        {
                            maxIndex = i;
                            break; // exit loop after first match
                        }
                    }

                    QIHelper.MaximumGainPosition_25W = maxIndex;


                    testobj.UpdateTestResult(TestResult.PASS);
                    testobj.UpdateTestDesc($"Position at which maximum Vrect_ref achieved is at Vrect_ref_{maxIndex} at Zmax_gain {maxIndex}mm.");
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.MethodError);
                    testobj.UpdateTestDesc($"Expected number of data packet not found. Verify setup and rerun");
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + exp);
            }

            return bTestPass;
        }

        /// <summary>
        /// Returns the highest rectified-voltage average read before the Service_Request packets
        /// whose index lies in [startIndex, endIndex). It returns -1 with fewer than five such
        /// packets, with no valid reading, or after a caught exception. On success the subtest is
        /// marked PASS and mapped to the packet that gave the peak.
        /// </summary>
        public double Validate_Vrect(QIvalidationhelper qiData, QITestResult testobj, int startIndex, int endIndex)
        {
            try
            {
                string format = "##.##0";

                double vrectMaxOverall = -1;
                QIMsg maxVrectRespUsed = null;

                List<QIMsg> PingRespMsgByIter = qiData.qIMsgs.FindAll(x => x.msgType == MsgType.Service_Request && x.iMsgInd >= startIndex && x.iMsgInd < endIndex);
                if (PingRespMsgByIter.Count > 4)
                {
                    double vrect = 0;
                    int loopCnt = 0;

                    // Walks backwards from the newest packet, averaging a span of 0.002 that
                    // starts 0.011 before each packet's dStartTime. Readings of -1 are skipped,
                    // and the loop stops after five counted readings. For example, newest-first
                    // readings 5.1, -1, 5.3, 5.2, 5.0, 4.9 count five values and keep 5.3.
                    for (int index = PingRespMsgByIter.Count - 1; index >= 0; index--)
                    {
                        vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, PingRespMsgByIter[index].dStartTime - 0.011, 0.002);
                        if (vrect != -1)
                        {
                            loopCnt++;
                            if (vrect > vrectMaxOverall)
                            {
                                vrectMaxOverall = vrect;
                                maxVrectRespUsed = PingRespMsgByIter[index];

                            }
                            if (loopCnt == 5)
                            {
                                break;
                            }
                        }
                    }
                    if ((vrectMaxOverall > 0) & maxVrectRespUsed!=null)
                    {
                        vrectMaxOverall = Math.Round(vrectMaxOverall, 3);
                        // Rebuilds the same span that was averaged, so the mapping points at the
                        // interval that produced the peak.
                        double dStartTime = maxVrectRespUsed.dStartTime - 0.011;
                        double dEndTime = maxVrectRespUsed.dStartTime - 0.011 + 0.002;

                        //update vrect_max and update test result
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, maxVrectRespUsed.GlobalPktIndex
                           , dStartTime, dEndTime, $"Measured maximum VRECT is {vrectMaxOverall.ToString(format)}V at {StaticHelpers.FormatTime(dStartTime)}.");
                        testobj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.MethodError);
                        testobj.UpdateTestDesc("Unable to measure Vrect. Verify setup and rerun.");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.MethodError);
                    testobj.UpdateTestDesc("Sufficient data packets are not found. Verify setup and rerun.");
                }
                return vrectMaxOverall;
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + exp);
                return -1;
            }
        }
    }
}
