/*
 * Runs one Qi transmitter-side test against the BSUT and then grades the captured traffic into
 * three subtests. ExecuteTestcase loops a single tester packet whose payload is 0x31, walks the
 * user through coil and power steps, and waits for traffic. It then stores the captured messages
 * as one QIvalidationhelper in qIvalidationhelpers. ValidateTest reads that stored helper, so it
 * must run after ExecuteTestcase. It looks for a Control Error packet in the Monitoring phase,
 * then a General Request in the following PTx phase, then the power termination after the last
 * such request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_003 : iTestCase
    {
        //Object to the main test case
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled with one helper per selected run by ExecuteTestcase and read by ValidateTest,
        /// which takes only the first entry; while it is empty, ValidateTest records a FAIL instead
        /// of grading.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_003()
        {
            // The communication object comes from GetTesterCommCfgObject rather than from a
            // caller, and the ObjComm setter can replace it before a run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Drives the capture only; grading happens in ValidateTest. When the test case is not
        /// selected, the service is still started and stopped but nothing is added to
        /// qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;

            // Start_Service runs before the selection check, so the Stop_Service call at the end
            // pairs with it on both paths.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstpkt = new List<QiPacket>();
                // The loop list holds exactly one packet; ValidateTest later expects the decoded
                // request field to equal 0x31, the same byte as this payload.
                QiPacket pkt1 = new QiPacket(Convert.ToDouble(5), 0, 0x07);
                pkt1.payload = new List<byte>() { 0x31 };
                pkt1.PreambleCount = 0;
                lstpkt.Add(pkt1);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.QMode, lstpkt);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Primary, SectionID.Transmitter);


                // The coil adjustment prompt comes before the power signal prompt, matching the
                // order the user must act in.
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.Primary, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerSignal, CoilType.Primary, true);

                // AddStatusMsgs supplies the Pulse and General_Request entries used during this
                // wait, together with the three-minute delay value from QITimingParameters.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Got all the messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Available, CoilType.Primary));
            }
            // Reached whether or not the case was selected, unless an earlier call throws.
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        /// <summary>
        /// Entry point for grading. It delegates to the two-argument overload with the overall
        /// result object and the first captured helper.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The overall result is passed back into UpdateTestResult after the subtests have
                // been added by the overload.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This path is taken when ExecuteTestcase added nothing, for example when the case
                // was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
           

            return status;
        }
        /// <summary>
        /// Builds a chain of checks in which each step runs only if the one before found its
        /// packet. A missing Monitoring phase or Control Error packet adds only subtest 1 as FAIL.
        /// Otherwise subtest 1 passes, and subtests 2 and 3 follow on the General Request path;
        /// without that request or its PTx phase, only subtest 3 is graded, through a fallback.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                // Subtests are created up front but added to qITest only on the branch that
                // reaches them, so a report can hold one, two or three entries.
                QITestResult qITest_CTRLerror = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult qITest_GRQ = new QITestResult("TD_8_4_5 : Verify General Request packet", 2);
                QITestResult qITest_Tdetatch = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                double dTimingSpec = 0;
                var elem = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Monitoring, 0, 20);
                if (elem != null)
                {
                    // The Control Error packet passes on presence alone. Its start time is the
                    // reference for the General Request window below.
                    var eleprop = ObjComm.objhelper.GetExpectedPacketfromPhase(elem, MsgType.Control_Error, 1);
                    if (eleprop != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CTRLerror, eleprop.GlobalPktIndex, eleprop.dStartTime, eleprop.dStartTime);
                        qITest_CTRLerror.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qITest_CTRLerror, true);

                        // The PTx phase lookup is given the Monitoring phase's index, so it is
                        // tied to the phase found above.
                        var elem1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Phase, elem.index, 1);
                        if (elem1 != null)
                        {
                            var eleprop1 = ObjComm.objhelper.GetExpectedPacketfromPhase(elem1, MsgType.General_Request, 1);
                            if (eleprop1 != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ, eleprop1.GlobalPktIndex, eleprop1.dStartTime, eleprop1.dStartTime);
                                // Both bounds are strict. With a Control Error at 10, a request at
                                // 12.5 passes, while one at exactly 12 or 18 fails.
                                if (eleprop1.dStartTime < (eleprop.dStartTime + 8) && eleprop1.dStartTime > (eleprop.dStartTime + 2))
                                    qITest_GRQ.UpdateTestResult(TestResult.PASS);
                                else
                                    qITest_GRQ.UpdateTestResult(TestResult.FAIL);
                                qITest_GRQ.UpdateTestDesc("General Request packet is observed at " + StaticHelpers.FormatTime(eleprop1.dStartTime) + " Limits[ " + StaticHelpers.FormatTime((eleprop.dStartTime + 2)) + "~" + StaticHelpers.FormatTime((eleprop.dStartTime + 8)) + " ]");

                                List<QIMsg> qIMsgs = new List<QIMsg>();
                                // Collects General Request packets that start after the Control
                                // Error. It stops at the first PowerTransferMode message after
                                // that point, so requests sent after power transfer begins are not
                                // counted.
                                foreach (var msg in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (msg.dStartTime > eleprop.dStartTime)
                                    {
                                        if (msg.msgType == MsgType.PowerTransferMode)
                                            break;
                                        else if (msg.msgType == eleprop1.msgType)
                                            qIMsgs.Add(msg);
                                    }
                                }
                                // If none are found, the request from the PTx phase is kept.
                                eleprop1 = qIMsgs.Count > 0 ? qIMsgs.Last() : eleprop1;
                                qITest_GRQ.UpdateTestDesc("Tester sent " + qIMsgs.Count + " consecutive GRQ packets.");
                                // Checks the spacing between the collected requests using the
                                // values 5000 and 3000. The subtest's description already reports
                                // how many were found.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(qITest_GRQ, qIMsgs, 5000, 3000);

                                // Reads the decoded request field from eleprop1, which may now be
                                // the last collected request rather than the one found in the PTx
                                // phase.
                                var elemintial = ObjComm.objhelper.GetQIdecodedElement(eleprop1.iMsgElements, MsgDecodedEnum.SRQgpPacket);

                                // A payload match keeps a timing failure set from the 2 to 8
                                // window, as a FAIL is not replaced by a later PASS.
                                if (elemintial.ParamValue == 0x31)
                                {
                                    qITest_GRQ.UpdateTestResult(TestResult.PASS);
                                    qITest_GRQ.UpdateTestDesc("Tester sent General Request data packet as 0x" + elemintial.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    qITest_GRQ.UpdateTestResult(TestResult.FAIL);
                                    qITest_GRQ.UpdateTestDesc("Tester sent General Request data packet as 0x" + elemintial.ParamValue.ToString("X"));
                                }
                                qITest.AddTest(qITest_GRQ, true);

                                //checking for power termination
                                var tmnt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerTransferMode && x.dStartTime > eleprop1.dStartTime);
                                // Both searches take the first matching message after the chosen
                                // request; the coil voltage one reads FWassersionMsgs rather than
                                // qIMsgs.
                                var mestrmnt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltage && x.dStartTime > eleprop1.dStartTime);
                                // Subtest 3 needs a PowerTransferMode message after the request.
                                // When one exists, a later coil voltage reading takes precedence
                                // over it for the T-terminate measurement.
                                if (tmnt != null)
                                {
                                    if (mestrmnt != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest_Tdetatch, mestrmnt, eleprop1, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        ObjComm.objhelper.GetT_terminate(qITest_Tdetatch, tmnt, eleprop1, ObjComm.m_MeasurementObj);
                                    }
                                    // Looks up a ConfigurationMode message relative to the
                                    // termination message's index. The gap from that message to
                                    // tmnt is then checked against 60, which the failure text
                                    // calls one minute.
                                    var ParentTemination = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.ConfigurationMode, MsgCategory.Main, 0, tmnt.iMsgInd);
                                    double dTstart = tmnt.dStartTime;
                                    double? dTstartprev = ParentTemination?.dStartTime;
                                    // When no ConfigurationMode message is found, deviation is
                                    // null, and a null compared with the limit is false in C#, so
                                    // this check adds no FAIL.
                                    double? deviation = dTstart - dTstartprev;
                                    double limit = 60;
                                    // For example, a configuration message at 10 and a termination
                                    // at 75 gives a deviation of 65, which is over 60 and fails. A
                                    // termination at 65 gives 55 and leaves the T-terminate result
                                    // as set above.
                                    if (deviation > limit)
                                    {
                                        qITest_Tdetatch.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        qITest_Tdetatch.UpdateTestResult(TestResult.FAIL);
                                        if ((ParentTemination != null))
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Tdetatch, tmnt.GlobalPktIndex, tmnt.dStartTime, ParentTemination.dStartTime); //setting detach time

                                    }

                                    qITest.AddTest(qITest_Tdetatch, true);
                                }
                                else
                                {
                                    // No PowerTransferMode message follows the request, so subtest
                                    // 3 fails.
                                    qITest_Tdetatch.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITest_Tdetatch.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qITest_Tdetatch, true);
                                }
                            }
                            else
                            {
                                // Fallback when the PTx phase holds no General Request. Last()
                                // throws on an empty Monitoring phase list, and the catch below
                                // then logs the error without adding subtest 3.
                                var lastPhaseMsg = elem.qIMsgs.Last();
                                var elemPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CommunicationsandControlAnalog, elem.index, 1);
                                if (elemPT != null)
                                {
                                    var elepropPT = ObjComm.objhelper.GetExpectedPacketfromPhase(elemPT, MsgType.PowerTransferMode, 1);
                                    // The General Request message length is passed so the helper
                                    // can grade termination against that packet type.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest_Tdetatch, lastPhaseMsg, elepropPT, MsgType.General_Request.GetMsgLengthfromEnum());
                                }
                                else
                                {
                                    qITest_Tdetatch.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITest_Tdetatch.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(qITest_Tdetatch, true);
                            }

                        }
                        else
                        {
                            // Fallback when no PTx phase follows the Monitoring phase. Termination
                            // is measured from the last Monitoring message to the
                            // PowerTransferMode packet of the next analog phase.
                            var lastMsg = elem.qIMsgs.Last();
                            var elem2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CommunicationsandControlAnalog, elem.index, 1);
                            if (elem2 != null)
                            {
                                var eleprop2 = ObjComm.objhelper.GetExpectedPacketfromPhase(elem2, MsgType.PowerTransferMode, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest_Tdetatch, lastMsg, eleprop2, MsgType.General_Request.GetMsgLengthfromEnum());

                            }
                            else
                            {
                                qITest_Tdetatch.UpdateTestDesc("BSUT didn't removed power signal");
                                qITest_Tdetatch.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(qITest_Tdetatch, true);
                        }

                    }
                    else
                    {
                        // A Monitoring phase was found but held no Control Error, so only subtest
                        // 1 is added, as FAIL.
                        qITest_CTRLerror.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qITest_CTRLerror.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qITest_CTRLerror, true);
                    }
                }
                else
                {
                    // No Monitoring phase was found, so grading stops after subtest 1.
                    qITest_CTRLerror.UpdateTestDesc("BSUT could not enter into Power Transfer phase with GRQ/Cap packet,Verify the setup and re run");
                    qITest_CTRLerror.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITest_CTRLerror, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged with the test id. Subtests added before the throw remain
                // in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return status;
        }

        /// <summary>
        /// Lists the packets that the wait in ExecuteTestcase watches for: a Pulse first, then a
        /// General Request. Each entry has texts shown when the packet is or is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> e = new List<StatusMessageElement>();
            StatusMessageElement mse = new StatusMessageElement(AppFrameWork.MsgType.Pulse, false, 1, MsgDecodedEnum.MsgTypeInt);
            mse.strReceivedExpData = "Tester establishes Communication with BSUT.";
            mse.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            e.Add(mse);
            StatusMessageElement msf = new StatusMessageElement(AppFrameWork.MsgType.General_Request, false, 2, MsgDecodedEnum.MsgTypeInt);
            msf.strReceivedExpData = "Tester sent GRQ data packet.";
            msf.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!";
            e.Add(msf);
            // The 2 passed here equals the number of entries in the list.
            return new StatusMessage(e, 2);
        }
    }
}
