/*
 * Runs a timing test for an extended data stream, but only on a receiver that supports device
 * authentication, and then judges the packets it captured. ExecuteTestcase starts the service and
 * the test case phase, waits for messages and stores them in one QIvalidationhelper. ValidateTest
 * passes the first helper to ValidateSubTest. ValidateSubTest checks the 128kHz and 360kHz
 * assertions, validates the EDS, and checks that DSR/POLL answers ATN, all over a shared message
 * index window. verify_stream_window then measures the gaps between consecutive SADC and SADT
 * packets against a 5 second limit, and PktTimimgStatus keeps the minimum, maximum and count of
 * gaps for each kind of packet pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;
using System.Security.Cryptography;
using WelvoTra.MPP_Development;
using static WelvoTra.MPP_Development.Constants_MPP_TPT;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    public class MPP_PRX_CPX_XDATAS_DTS_TIMING : TCExecutionAbstract
    {
        /// <summary>
        /// Set once in the constructor from the SDF support for DEVICE_AUTHENTICATION. When it is
        /// false, ExecuteTestcase and ValidateTest skip all work and return false.
        /// </summary>
        public bool IS_AUTH_SUPPORTED= false;
        public MPP_PRX_CPX_XDATAS_DTS_TIMING() // constructor
        {
            //Started test case execution, now get new ObjComm object for that test case execution
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Filled by ExecuteTestcase; ValidateTest reads only the first entry.
            qIvalidationhelpers = new List<QIvalidationhelper>();
            IS_AUTH_SUPPORTED = this.ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.DEVICE_AUTHENTICATION);
        }
        public override void PreExecutionCheck()
        {
           
        }
        public override bool ExecuteTestcase()
        {
            bool isRetry = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId,isubsample: 223);
                // The wait scales with the number of selected test cases, so selecting three test
                // cases triples the wait.
                int wait_time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.TC_EXECUTION);
                // The captured messages are then read with Getupdatedmsgs and wrapped into the
                // single helper that validation uses.
                ObjComm.waitforvalidMsgs(10, wait_time, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UNSPECIFIED, testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(testCase.TestId);
            }
            // Stays false, so this test never asks for a retry.
            return isRetry;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool isRetry = false;
            if (IS_AUTH_SUPPORTED)
            {
                // The list is empty when execution was skipped or added nothing, and that case
                // marks the test NA rather than FAIL.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return isRetry;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isRetryReqd = false;
            QITestResult Test1 = new QITestResult("Verify PRx responded with DSR/POLL for PTx ATN", 1);
            QITestResult Test2 = new QITestResult("Verify data transport stream window(t_dts)", 2);
            try
            {
                // get Start and Stop indexes
                int start_index = 0;
                // The later checks look at message indexes after start_index, up to and including
                // stop_index.
                int stop_index = QiPktData.tcParams.TestStopInd;
                // verify if we got 128kHz and 360kHz
                AssersionMsg _360kHz_Assert = QiPktData.tcParams._360kHzAssertion;
                AssersionMsg _128kHz_Assert = QiPktData.tcParams._128kHzAssertion;
                // Each assertion check gets start_index by reference, as ValidateEDS does below,
                // so it can move the window start forward before the ATN and t_dts checks. A
                // failed check returns early, but the finally block still merges Test1 and Test2.
                if (!ObjComm.obj_MPPhelper.CheckForAssertionStatus(Test1, _128kHz_Assert, ref start_index, "128kHz"))
                    return isRetryReqd;
                if (!ObjComm.obj_MPPhelper.CheckForAssertionStatus(Test1, _360kHz_Assert, ref start_index, "360kHz"))
                    return isRetryReqd;

                // Now verify EDS
                ObjComm.obj_MPPhelper.ValidateEDS(testobj, QiPktData, ref start_index, stop_index);

                // Verify ATN and DSR/POLL
                ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, Test1, start_index, stop_index, new List<MsgType> { MsgType.PROP_DSR_POLL_Q_18_0 });

                // verify t_dts
                verify_stream_window(QiPktData, Test2, start_index, stop_index);
            }
            catch(Exception e)
            {
                // The exception is only logged; the sub-test results gathered so far are still
                // merged in finally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + e);
            }
            finally
            {
                // This runs after a normal end, an early return or a caught exception, so both
                // sub-results are folded into testobj on each of these paths.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { Test1, Test2 });
            }
            return isRetryReqd;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }

        private void verify_stream_window(QIvalidationhelper QiPktData, QITestResult testobj, int start_index, int stop_index)
        {
            try
            {
                double stream_number = 1;
                // Keeps interleaved-sequence SADC extended packets and SADTMessagesList packets on
                // stream 1 inside the index window, plus any Intlv_SADT_2_0_0 packet, which the
                // grouping below treats as a boundary.
                List<QIMsg> qiPktsAll = QiPktData.qIMsgs.FindAll(x =>
                    x.iMsgInd > start_index &&
                    x.iMsgInd <= stop_index &&
                    x.msgCategory == MsgCategory.INTERLEAVEDSEQUENCE &&
                    ((x.msgType == MsgType.SADC_2_0_6_Extended && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Stream_Number).DecodedVal == stream_number) || (Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Stream_Number).DecodedVal == stream_number)) || (x.msgType == MsgType.Intlv_SADT_2_0_0));
                //Verify vali t_dts packets is present or not
                List<QIMsg> t_dts_packets = new List<QIMsg>();

                // Buffers the packets seen since the last group boundary. Packets after the final
                // closing SADC are never copied into t_dts_packets.
                List<QIMsg> tempPacketsList = new List<QIMsg>();
                foreach (QIMsg packet in qiPktsAll)
                {
                    tempPacketsList.Add(packet);

                    // An SADC packet with XPMessageID 3 closes a group. The buffered group is kept
                    // only if it holds no Intlv_SADT_2_0_0, and the buffer restarts either way.
                    // For example, SADC (ID 4), then a list SADT other than Intlv_SADT_2_0_0, then
                    // SADC (ID 3) yields one group of three packets.
                    if (packet.msgType == MsgType.SADC_2_0_6_Extended && ObjComm.obj_MPPhelper.GetQIdecodedElement(packet.iMsgElements, MsgDecodedEnum.XPMessageID).DecodedVal == 3)
                    {
                        // Iterate through backward to check if SADC packet is in valid window or not(SADT is not present between SADC and last SADT)
                        bool valid_SADT_present = tempPacketsList.Any(x => x.msgType == MsgType.Intlv_SADT_2_0_0);
                        if (!valid_SADT_present)
                        {
                            t_dts_packets.AddRange(tempPacketsList);
                        }
                        tempPacketsList.Clear();
                    }
                    else if (packet.msgType == MsgType.Intlv_SADT_2_0_0)
                    {
                        // An Intlv_SADT_2_0_0 discards everything buffered so far, so the next
                        // group only starts after it.
                        tempPacketsList.Clear();
                    }
                }

                // One gap needs at least two packets; with fewer, the sub-test fails with no
                // timing measured.
                if (t_dts_packets.Count > 1)
                {
                    // Verify valid window between packets found
                    Dictionary<int, PktTimimgStatus> mapTestIdVsResults = new Dictionary<int, PktTimimgStatus>();
                    mapTestIdVsResults.Add(1, new PktTimimgStatus("SADC and SADT"));
                    mapTestIdVsResults.Add(2, new PktTimimgStatus("SADT and SADT"));
                    mapTestIdVsResults.Add(3, new PktTimimgStatus("SADT and SADC"));
                    mapTestIdVsResults.Add(4, new PktTimimgStatus("SADC and SADC"));

                    for (int i = 0; i < t_dts_packets.Count - 1; i++)
                    {
                        QIMsg first_packet = t_dts_packets[i];
                        QIMsg second_packet = t_dts_packets[i + 1];
                        // Start times are in seconds. For example, packets at 1.200 s and 3.450 s
                        // give 2.25, which is below the 5 second limit and is recorded as 2250 ms.
                        double current_tdts = second_packet.dStartTime - first_packet.dStartTime;
                        //SADC and SADT
                        if(first_packet.msgType==MsgType.SADC_2_0_6_Extended && Constants_MPP_TPT.SADTMessagesList.Contains(second_packet.msgType))
                        {
                            var pktTimingStatus = mapTestIdVsResults[1];
                            UpdateTesRes(testobj, current_tdts, first_packet, second_packet, ref pktTimingStatus);
                        }//SADT and SADT
                        else if (Constants_MPP_TPT.SADTMessagesList.Contains(first_packet.msgType) && Constants_MPP_TPT.SADTMessagesList.Contains(second_packet.msgType))
                        {
                            var pktTimingStatus = mapTestIdVsResults[2];
                            UpdateTesRes(testobj, current_tdts, first_packet, second_packet, ref pktTimingStatus);
                        }//SADT and SADC
                        else if (Constants_MPP_TPT.SADTMessagesList.Contains(first_packet.msgType) && second_packet.msgType == MsgType.SADC_2_0_6_Extended)
                        {
                            var pktTimingStatus = mapTestIdVsResults[3];
                            UpdateTesRes(testobj, current_tdts, first_packet, second_packet, ref pktTimingStatus);
                        }//SADC
                        else if (first_packet.msgType == MsgType.SADC_2_0_6_Extended && second_packet.msgType == MsgType.SADC_2_0_6_Extended)
                        {
                            // An SADC to SADC pair is judged only when the first has XPMessageID 4
                            // and the second has 2 or 3; other SADC pairs are measured but not
                            // judged.
                            var msgTypes = ObjComm.obj_MPPhelper.GetQIdecodedElement(first_packet.iMsgElements, MsgDecodedEnum.XPMessageID).DecodedVal;
                            var msgTypes1 = ObjComm.obj_MPPhelper.GetQIdecodedElement(second_packet.iMsgElements, MsgDecodedEnum.XPMessageID).DecodedVal;
                            if (msgTypes == 4 
                                &&((msgTypes1 == 2) || (msgTypes1 == 3)))
                            {
                                var pktTimingStatus = mapTestIdVsResults[4];
                                UpdateTesRes(testobj, current_tdts, first_packet, second_packet, ref pktTimingStatus);
                            }
                        }

                        // Records every consecutive gap in milliseconds, whether or not the pair
                        // matched a bucket. Nothing is recorded when m_MeasurementObj is null.
                        testCase.m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tdts, first_packet.dStartTime, current_tdts * 1000, Measurement_Unit.Millisecond, Measurement_Unit_Prefix.Milli));
                    }
                    testobj.UpdateTestDesc("Limit: tdts ≤ 5000ms");
                    //display message for packetwise time diff
                    foreach (var result in mapTestIdVsResults)
                    {
                        var stat = result.Value;
                        // A bucket with no matched pair prints nothing, one pair prints a single
                        // value, and more pairs print the minimum and maximum. The format turns
                        // 0.0123456 s into "12.346ms".
                        if (stat.totaloccurence == 1)
                        {
                            string desc = "Measured tdts: " + string.Format("{0:#0.###}ms ", 1000 * stat.minTimeDiff) +
                            string.Format("between {0}.Total occurence:{1}", stat.Desc, stat.totaloccurence * 1);

                            testobj.UpdateTestDesc(desc);
                        }
                        else if (stat.totaloccurence > 1)
                        {
                            string desc = "Measured tdts min: " + string.Format("{0:#0.###}ms ", 1000 * stat.minTimeDiff) +
                            "max: " + string.Format("{0:#0.###}ms ", 1000 * stat.maxTimeDiff) +
                            string.Format("between {0}.Total occurence:{1}", stat.Desc, stat.totaloccurence);

                            testobj.UpdateTestDesc(desc);
                        }
                    }
                }
                else
                {
                    // Too few grouped packets means no gap could be judged, so the timing sub-test
                    // fails.
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("[FAIL]:Insufficient SADC and SADT packet was found, verify setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
        }

        /// <summary>
        /// Adds one gap to the statistics for its pair kind, then sets the sub-test to PASS when
        /// the gap is under 5 seconds and FAIL otherwise, and logs the packet types and times
        /// involved.
        /// </summary>
        private void UpdateTesRes(QITestResult testobj, double tdts, QIMsg currentPkt, QIMsg nextPkt, ref PktTimimgStatus pktTimingStatus)
        {
            try
            {
                pktTimingStatus.currentMsgPkt = currentPkt;
                pktTimingStatus.nextMsgPkt = nextPkt;
                // Because of the starting extremes set in PktTimimgStatus, the first gap becomes
                // both the minimum and the maximum.
                pktTimingStatus.minTimeDiff = Math.Min(pktTimingStatus.minTimeDiff, tdts);
                pktTimingStatus.maxTimeDiff = Math.Max(pktTimingStatus.maxTimeDiff, tdts);
                pktTimingStatus.totaloccurence += 1;
                string desc = "";
                if (tdts < 5)
                {
                    testobj.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    desc = "[FAIL]:";
                    testobj.UpdateTestResult(TestResult.FAIL);
                }
                // Links the result just set to the second packet of the pair.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, nextPkt);
                string message = desc + "Measured Tdts is " + StaticHelpers.FormatTime(tdts,Units.SECONDS) + " "+
                        string.Format("from {0} {1} to {2} ", currentPkt.msgType, StaticHelpers.FormatTime(currentPkt.dStartTime, Units.SECONDS), nextPkt.msgType) +
                        StaticHelpers.FormatTime(nextPkt.dStartTime, Units.SECONDS) + ", Limit: tdts ≤ 5000ms ";
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, message);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
        }


        /// <summary>
        /// Measures the gap between two packets' start times and appends it to interval_values. A
        /// gap over 5 seconds, or a null packet, fails testobj, adds a description and sets check
        /// to false.
        /// </summary>
        private void verify_t_dts(QITestResult testobj, QIMsg start_packet, QIMsg stop_packet, ref bool check, ref List<double> interval_values)
        {
            if (start_packet != null && stop_packet != null)
            {
                double start_entry_time = start_packet.dStartTime;
                double stop_entry_time = stop_packet.dStartTime;
                double _TdtsTime = stop_entry_time - start_entry_time;
                interval_values.Add(_TdtsTime);
                // A gap of exactly 5 seconds does not fail here.
                if (_TdtsTime > 5)
                {
                    testobj.UpdateTestDesc($"{start_packet.msgType} received at {StaticHelpers.FormatTime(start_packet.dStartTime)}," + "\n" +
                        $"{stop_packet.msgType} received at {StaticHelpers.FormatTime(stop_packet.dStartTime)}," + "\n" +
                        "Time interval is " + StaticHelpers.FormatTime(_TdtsTime));

                    testobj.UpdateTestResult(TestResult.FAIL);
                    check = false;
                }
            }
            else
            {
                testobj.UpdateTestDesc($"Packets not found");
                testobj.UpdateTestResult(TestResult.FAIL);
                check = false;
            }

        }
    }

    /// <summary>
    /// Holds the statistics for one pair kind: the last pair judged, the smallest and largest gap
    /// in seconds, and how many pairs were counted.
    /// </summary>
    public class PktTimimgStatus
    {
        public QIMsg currentMsgPkt;
        public QIMsg nextMsgPkt;
        public string Desc = "";
        public double minTimeDiff;
        public double maxTimeDiff;
        /// <summary>
        /// Zero means no pair of this kind was judged, and verify_stream_window then prints no
        /// summary for it.
        /// </summary>
        public int totaloccurence;
        public PktTimimgStatus(string desc)
        {
            currentMsgPkt = null;
            nextMsgPkt = null;
            // These start at the extremes so that the first Math.Min and Math.Max in UpdateTesRes
            // take the first gap as both bounds.
            minTimeDiff = Double.MaxValue;
            maxTimeDiff = Double.MinValue;
            totaloccurence = 0;
            Desc = desc;
        }
    }
}
