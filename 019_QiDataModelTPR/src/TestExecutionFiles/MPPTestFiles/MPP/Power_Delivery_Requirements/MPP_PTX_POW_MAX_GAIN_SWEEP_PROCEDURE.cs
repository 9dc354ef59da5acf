/*
 * Runs a ping-phase capture and picks which of three receiver positions gives the highest averaged
 * Vrect. ExecuteTestcase starts the service, prompts the operator to take off and then place the
 * receiver, waits for messages and stores one QIvalidationhelper. ValidateTest hands the first
 * helper to ValidateSubTest. ValidateSubTest uses sortPingPhase to split the capture into three
 * windows and calls Validate_Vrect on each one. The index of the highest reading goes into
 * QIHelper.MaximumGainPosition and into the MPP_Max_Gain_Sweep_Procedure_50KHZ dependency field,
 * which the load-dump test reads before it runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE : TCExecutionAbstract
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
            bool res = false;
            {
                ObjComm.Start_Service(testCase.TestId);
                // Capture only happens for a selected test, but Stop_Service still runs so that it
                // pairs with Start_Service.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    CoilType SelectedCoiltype = CoilType.CoilTypeA11;
                    ObjComm.startTestCase_MPP(3, SelectedCoiltype, MPP_TestCase_Phase.Ping, true, true, null, 0, 0, false, false, -1);

                    ObjComm.Pol_UserInteractions_maxSweepGain(TestAction.Take_OFF_Reciever, CoilType._Others, true, true, false);
                    ObjComm.Pol_UserInteractions_maxSweepGain(TestAction.Place_Reciever_on_TPR, SelectedCoiltype, true, true, true);
                    // The current iFWmsupdateCount is passed as the baseline, so the wait counts
                    // only messages that arrive after the operator places the receiver.
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // ValidateTest only reads element 0, so the snapshot stored here is the one
                    // that gets validated.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Pass, SelectedCoiltype));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }

            return res;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            // The list is empty when the test was not selected, so the result is INCOMPLETE rather
            // than a failure.
            if(qIvalidationhelpers.Count>0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun", -1);
            }
            return res;
        }
        /// <summary>
        /// For each ABS_GAIN_UPDATE or Move_Reciever_to_Next_Position assertion, this takes the
        /// first PING_START whose message index is later and returns these in assertion order. For
        /// example, assertions at 10, 50 and 90 with ping starts at 12, 55 and 95 give [12, 55,
        /// 95]. If two assertions come before the same ping, that packet appears twice. With fewer
        /// than three assertions the list is empty.
        /// </summary>
        public List<QIMsg> sortPingPhase(QIvalidationhelper qiData) {
            // msgType is compared as an integer because the assertion's type field is cast before
            // it is compared to MsgType.
            List<AssersionMsg> idleMessages = qiData.FWassersionMsgs.FindAll(x => (int)x.msgType == (int)MsgType.ABS_GAIN_UPDATE || x.testAction == TestAction.Move_Reciever_to_Next_Position);
            List<QIMsg> pingStartPkts = qiData.qIMsgs.FindAll(x => x.msgType == MsgType.PING_START);
            List<QIMsg> allPingPhasePackets = new List<QIMsg>();
            if (idleMessages.Count >= 3) {
                foreach (var assertion in idleMessages)
                {
                    QIMsg m = pingStartPkts.Find(x => x.iMsgInd > assertion.iMsgInd && x.msgType == MsgType.PING_START);
                    if (m != null)
                        allPingPhasePackets.Add(m);
                }
            }
                
            return allPingPhasePackets;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qiData)
        {
            // The position is reset first so that an incomplete run does not leave an older
            // position for dependent tests to read.
            QIHelper.MaximumGainPosition = -1;
            bool res = false;
            try
            {
                var test1Obj = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Vrect_ref_0", 1);
                var test2Obj = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Vrect_ref_1", 2);
                var test3Obj = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Vrect_ref_2", 3);
                List<QIMsg> pingPktMsgs = sortPingPhase(qiData);
                Dictionary<int, string> vRectTimestampsMap = new Dictionary<int, string>();
                // Three start packets define the windows [p0, p1), [p1, p2) and [p2, last
                // message).
                if (pingPktMsgs.Count >= 3)
                {
                    List<double> collectedVRects = new List<double>();
                    collectedVRects.Add(Validate_Vrect(qiData, test1Obj, pingPktMsgs[0].iMsgInd, pingPktMsgs[1].iMsgInd, 1, vRectTimestampsMap, 0));
                    testobj.AddTest(test1Obj, true);

                    collectedVRects.Add(Validate_Vrect(qiData, test2Obj, pingPktMsgs[1].iMsgInd, pingPktMsgs[2].iMsgInd, 2, vRectTimestampsMap, 1));
                    testobj.AddTest(test2Obj, true);

                    // The last window ends at the final message's index. Validate_Vrect uses a
                    // strict upper bound, so that final message itself is left out.
                    collectedVRects.Add(Validate_Vrect(qiData, test3Obj, pingPktMsgs[2].iMsgInd, qiData.qIMsgs[qiData.qIMsgs.Count-1].iMsgInd, 3, vRectTimestampsMap, 2));
                    testobj.AddTest(test3Obj, true);
                    // Validate_Vrect returns -1 for a failed position. If all three failed, no
                    // position is published and the test is left incomplete.
                    double highestVRect = collectedVRects.Max();
                    if (highestVRect <= 0)
                    {
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);
                        testobj.UpdateTestDesc("Unable to measure Vrect at any position. Verify setup and rerun.", -1);
                        return res;
                    }
                    // The first index holding the maximum wins a tie. For example, readings {4.1,
                    // 4.3, 4.3} give kIndex 1.
                    int kIndex = 0;
                    for (int i = 0; i < collectedVRects.Count; i++)
                    {
                        if (collectedVRects[i] == highestVRect)
                        {
                            kIndex = i;
                            break;
                        }
                    }
                   QIHelper.MaximumGainPosition = kIndex;
                    testCase.AddtestDependencyFields(TestDependencyFields.MPP_Max_Gain_Sweep_Procedure_50KHZ.ToString(), QIHelper.MaximumGainPosition);
                    testobj.UpdateTestResult(TestResult.PASS);
                    testobj.UpdateTestDesc($"Position at which maximum Vrect_ref achieved is at Vrect_ref_{kIndex} at Zmax_gain {kIndex}mm.", -1);

                    // The timestamp is the start of the averaging window that Validate_Vrect
                    // stored under this position.
                    string vrectTimestamp = vRectTimestampsMap.ContainsKey(kIndex) ? vRectTimestampsMap[kIndex] : string.Empty;
                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Max_Vrect_Reference, vrectTimestamp, kIndex, Measurement_Unit.NA, Measurement_Unit_Prefix.NA));
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc("Expected number of data packet was not found. Verify setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, and any subtests already added keep their results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return res;
        }

        /// <summary>
        /// Takes the PING_START packets with index in [startIndex, endIndex) and requires at least
        /// five of them. It walks back from the newest, averaging Vrect per packet, and keeps the
        /// largest of the first five valid readings. It returns that value rounded to three
        /// decimals, or -1 when nothing valid is found or an exception is thrown. seq (1 to 3)
        /// selects the measurement type, and position is the key in the timestamp map.
        /// </summary>
        public double Validate_Vrect(QIvalidationhelper qiData, QITestResult testobj, int startIndex, int endIndex, in byte seq, Dictionary<int, string> vRectTimestamps, int position)
        {
            double resulvRectVolatge;
            try
            {
                string timeformat = "##.##0";
                double maxVrect = -1;
                QIMsg vRectStableMsg = null;
                var pingPhase_statusPackets = qiData.qIMsgs.FindAll(x => x.msgType == MsgType.PING_START && x.iMsgInd >= startIndex && x.iMsgInd < endIndex);
                if (pingPhase_statusPackets.Count > 4)
                {
                    int validCounter = 0;
                    for (int i = pingPhase_statusPackets.Count - 1; i >= 0; i--)
                    {
                        //  VRECT is averaged over a 2ms window starting 11ms before the start of the packet
                        double val = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ADCChannel.VRect, pingPhase_statusPackets[i].dStartTime - 11 / (double)1000, 2 / (double)1000, "");
                        // A return of -1 means no data for that window, so the packet is skipped
                        // and not counted.
                        if (val != -1)
                        {
                            validCounter++;
                            if (val > maxVrect)
                            {
                                maxVrect = val;
                                vRectStableMsg = pingPhase_statusPackets[i];
                            }
                            // Stopping at five valid readings means only the latest five usable
                            // packets in the window count. For example, newest-first readings of
                            // -1, 4.2, 4.5, 4.4, 4.3, 4.1 stop at 4.1 with a maximum of 4.5.
                            if (validCounter == 5)
                                break;
                        }
                    }
                    if (maxVrect > 0 && vRectStableMsg != null)
                    {
                        // The value is rounded before it is returned, so ValidateSubTest compares
                        // positions on three-decimal values and close readings can tie.
                        maxVrect = Math.Round(maxVrect, 3);
                        double timeSInSeconds = vRectStableMsg.dStartTime - 11 / (double)1000;
                        double timeEndInSeconds = vRectStableMsg.dStartTime - 11 / (double)1000 + 2 / (double)1000;
                        // The timestamp is stored per position so that ValidateSubTest can tag the
                        // winning position's measurement.
                        vRectTimestamps[position] = timeSInSeconds.ToString();
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, vRectStableMsg.GlobalPktIndex, timeSInSeconds, timeEndInSeconds, $"Measured maximum VRECT is {maxVrect.ToString(timeformat)}V at {StaticHelpers.FormatTime(timeSInSeconds)}.");
                        testobj.UpdateTestResult(TestResult.PASS);
                        
                        var measureType = GetVrectEnumFromTestName(seq);
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(measureType, timeSInSeconds.ToString(), maxVrect,Measurement_Unit.Volt, Measurement_Unit_Prefix.NA));
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);
                        testobj.UpdateTestDesc("Unable to measure Vrect. Verify setup and rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc("Sufficient data packets are not found. Verify setup and rerun.", -1);
                }
                // When no reading was valid, this returns the initial -1, which ValidateSubTest
                // treats as a failed position.
                resulvRectVolatge = maxVrect;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                resulvRectVolatge = -1;
            }
            return resulvRectVolatge;
        }

	    /// <summary>
	    /// Maps seq 1, 2 and 3 to Vrect_ref_0, Vrect_ref_1 and Vrect_ref_2, so seq is the position
	    /// plus one. Any other value gives TBD.
	    /// </summary>
	    private MeasurmentType GetVrectEnumFromTestName(byte seq)
	    {
            MeasurmentType measurmentResult = MeasurmentType.TBD;
            switch (seq)
            {
	            case 1:
                    measurmentResult = MeasurmentType.Vrect_ref_0;
                    break;
	            case 2:
                    measurmentResult = MeasurmentType.Vrect_ref_1;
                    break;
	            case 3:
                    measurmentResult = MeasurmentType.Vrect_ref_2;
                    break;
	            default:
	                break;
            }
            return measurmentResult;
        }
    }
}
