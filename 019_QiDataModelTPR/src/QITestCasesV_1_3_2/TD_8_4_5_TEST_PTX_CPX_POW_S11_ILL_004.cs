/*
 * Runs a Qi transmitter-side test in which the tester loops a single packet with the two-byte
 * payload 0x01, 0x0C, and then grades the BSUT's response. ExecuteTestcase performs the capture
 * and appends one QIvalidationhelper. ValidateTest grades that helper afterwards, so the two must
 * be called in that order. Grading looks for a Control Error in the Monitoring phase, then a
 * Specific Request (SRQ_gp) in the PTx phase that follows, then the power removal after the last
 * request of that run. Fallback paths grade termination directly from the Monitoring phase when no
 * request or PTx phase is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_004 : iTestCase
    {
        //Object to the main test case
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one captured helper here; ValidateTest reads only index 0 and
        /// fails the case when the list is empty.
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
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_004()
        {
            // Takes the communication object from GetTesterCommCfgObject; the ObjComm setter can
            // swap it before a run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Performs the capture only. An unselected case still starts and stops the service but
        /// adds no helper, which later leads ValidateTest to report a FAIL.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstpkt = new List<QiPacket>();
                // Only this one packet is looped. ValidateTest later expects the decoded request
                // field to be 0x01, which matches the first byte of this payload.
                QiPacket pkt1 = new QiPacket(Convert.ToDouble(5), 0, 32);
                pkt1.payload = new List<byte>() { 0x01, 0x0C };
                pkt1.PreambleCount = 0;
                lstpkt.Add(pkt1);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.QMode, lstpkt);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Primary, SectionID.Transmitter);


                // The user is asked to adjust the coil first and to apply the power signal second.
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.Primary, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerSignal, CoilType.Primary, true);

                // Waits using the status entries from AddStatusMsgs (Pulse, then SRQ_gp) and the
                // three-minute delay value.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Got all the messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Available, CoilType.Primary));
            }
            // Paired with the Start_Service call above and reached on both the selected and
            // unselected paths, unless a call throws first.
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        /// <summary>
        /// Grades the first captured helper into the overall result object, or fails the case when
        /// nothing was captured.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            if(qIvalidationhelpers.Count>0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after the overload has added its subtests, passing the overall result back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase did not add a helper, as happens when the case is
                // not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
           
            return status;
        }

        /// <summary>
        /// Any exception is only logged. Subtests already added stay, and the rest are never added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                // Subtest numbers 1 to 3 are fixed here, but each subtest is added only on the
                // branch that reaches it.
                QITestResult qITest_CTRLerror = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult qITest_SRQgp = new QITestResult("TD_8_4_5 : Verify Specific Request packet", 2);
                QITestResult qITest_Tdetatch = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                double dTimingSpec = 0;
                // The Monitoring phase is the anchor for every later lookup; without it, only a
                // failed subtest 1 is added.
                var elem = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Monitoring, 0, 20);
                if (elem != null)
                {
                    var eleprop = ObjComm.objhelper.GetExpectedPacketfromPhase(elem, MsgType.Control_Error, 1);
                    if (eleprop != null)
                    {
                        // The Control Error subtest passes on presence, and its start time becomes
                        // the reference for the request window.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_CTRLerror, eleprop.GlobalPktIndex, eleprop.dStartTime, eleprop.dStartTime);
                        qITest_CTRLerror.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qITest_CTRLerror,true);

                        // The PTx phase is looked up using the Monitoring phase's index, tying it
                        // to the phase found above.
                        var elem1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Phase, elem.index, 1);
                        if (elem1 != null)
                        {
                            var eleprop1 = ObjComm.objhelper.GetExpectedPacketfromPhase(elem1, MsgType.SRQ_gp, 1);
                            if (eleprop1 != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_SRQgp, eleprop1.GlobalPktIndex, eleprop1.dStartTime, eleprop1.dStartTime);
                                // Strict bounds on both sides. With a Control Error at 20, a
                                // request at 23 passes, while 22 or 28 exactly fails.
                                if (eleprop1.dStartTime < (eleprop.dStartTime + 8) && eleprop1.dStartTime > (eleprop.dStartTime + 2))
                                    qITest_SRQgp.UpdateTestResult(TestResult.PASS);
                                else
                                    qITest_SRQgp.UpdateTestResult(TestResult.FAIL);
                                // The window check and the payload check below both update the
                                // same subtest, and the description here records the observed time
                                // and limits.
                                qITest_SRQgp.UpdateTestDesc("Tester sent Specific Request packet at " + StaticHelpers.FormatTime(eleprop1.dStartTime) + " Limits[ " + StaticHelpers.FormatTime((eleprop.dStartTime + 2)) + "~" + StaticHelpers.FormatTime((eleprop.dStartTime + 8)) + " ]");

                                List<QIMsg> qIMsgs = new List<QIMsg>();
                                // Scans the first stored helper's messages after the Control
                                // Error, keeping every SRQ_gp packet. It stops at the first
                                // PowerTransferMode message.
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
                                // From here eleprop1 is the last request in the run, not the
                                // first, and termination is measured from it. If none are found,
                                // the request from the PTx phase is kept.
                                eleprop1 = qIMsgs.Count > 0 ? qIMsgs.Last() : eleprop1;
                                qITest_SRQgp.UpdateTestDesc("Tester sent " + qIMsgs.Count + " consecutive SRQ packets.");
                                // Checks the gaps between the collected requests using the values
                                // 5000 and 3000.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(qITest_SRQgp, qIMsgs, 5000, 3000);

                                // Decoded from eleprop1, which is now the last request of the run
                                // when any were collected.
                                var elemintial = ObjComm.objhelper.GetQIdecodedElement(eleprop1.iMsgElements, MsgDecodedEnum.SRQgpPacket);

                                // The value is written in decimal in the description below, so
                                // 0x01 appears as 1.
                                if (elemintial.ParamValue == 0x01)
                                {
                                    qITest_SRQgp.UpdateTestResult(TestResult.PASS);
                                    qITest_SRQgp.UpdateTestDesc("Tester sent Specific Request data packet as " + elemintial.ParamValue);
                                }
                                else
                                {
                                    qITest_SRQgp.UpdateTestResult(TestResult.FAIL);
                                    qITest_SRQgp.UpdateTestDesc("Tester sent Specific Request data packet as " + elemintial.ParamValue);
                                }
                                qITest.AddTest(qITest_SRQgp,true);

                                //checking for power termination
                                var tmnt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerTransferMode && x.dStartTime > eleprop1.dStartTime);
                                // The first CoilVoltage message in FWassersionMsgs after the
                                // request; when present, it is used for T-terminate instead of the
                                // PowerTransferMode message.
                                var mestrmnt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltage && x.dStartTime > eleprop1.dStartTime);
                                // Subtest 3 can pass only when a PowerTransferMode message follows
                                // the last request.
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
                                    // A ConfigurationMode message looked up relative to tmnt's
                                    // index; the gap from it to tmnt is compared with 60, which
                                    // the failure text calls one minute.
                                    var ParentTemination = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.ConfigurationMode, MsgCategory.Main, 0, tmnt.iMsgInd);
                                    double dTstart = tmnt.dStartTime;
                                    double? dTstartprev = ParentTemination?.dStartTime;
                                    // The deviation stays null when no ConfigurationMode message
                                    // is found; null is not greater than 60 in C#, so that case
                                    // skips the failure below.
                                    double? deviation = dTstart - dTstartprev;
                                    double limit = 60;
                                    // For example, a configuration message at 5 and a termination
                                    // at 70 gives 65, which exceeds 60, so the subtest fails and
                                    // the detach time is mapped.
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
                                    // Power was not seen to stop after the request, so T-terminate
                                    // fails.
                                    qITest_Tdetatch.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITest_Tdetatch.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qITest_Tdetatch, true);
                                }
                            }
                            else
                            {
                                // Fallback when the PTx phase has no SRQ_gp. Last() throws on an
                                // empty Monitoring list, and the exception goes to the catch
                                // without subtest 3 being added.
                                var lastPhaseMsg = elem.qIMsgs.Last();
                                var elemPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CommunicationsandControlAnalog, elem.index, 1);
                                if (elemPT != null)
                                {
                                    var elepropPT = ObjComm.objhelper.GetExpectedPacketfromPhase(elemPT, MsgType.PowerTransferMode, 1);
                                    // The SRQ_gp message length is passed to the helper that
                                    // grades the termination.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest_Tdetatch, lastPhaseMsg, elepropPT, MsgType.SRQ_gp.GetMsgLengthfromEnum());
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
                            // Fallback when no PTx phase follows. Termination is graded from the
                            // last Monitoring message to the next analog phase's PowerTransferMode
                            // packet.
                            var lastMsg = elem.qIMsgs.Last();
                            var elem2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CommunicationsandControlAnalog, elem.index, 1);
                            if (elem2 != null)
                            {
                                var eleprop2 = ObjComm.objhelper.GetExpectedPacketfromPhase(elem2, MsgType.PowerTransferMode, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest_Tdetatch, lastMsg, eleprop2, MsgType.SRQ_gp.GetMsgLengthfromEnum());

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
                        // A Monitoring phase existed but held no Control Error, so only subtest 1
                        // is reported, as FAIL.
                        qITest_CTRLerror.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qITest_CTRLerror.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qITest_CTRLerror, true);
                    }
                }
                else
                {
                    // Without a Monitoring phase, the check ends here with subtest 1 as FAIL.
                    qITest_CTRLerror.UpdateTestDesc("BSUT could not enter into Power Transfer phase with SRQ/gp packet,Verify the setup and re run");
                    qITest_CTRLerror.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITest_CTRLerror, true);
                }
            }
            catch(Exception ex)
            {
                // The log line carries the test id so the failing case can be found.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return status;
        }

        /// <summary>
        /// Defines what the wait in ExecuteTestcase tracks: a Pulse at position 1 and an SRQ_gp at
        /// position 2, each with received and not-yet-received prompts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> e = new List<StatusMessageElement>();
            StatusMessageElement mse = new StatusMessageElement(AppFrameWork.MsgType.Pulse, false, 1, MsgDecodedEnum.MsgTypeInt);
            mse.strReceivedExpData = "Tester establishes Communication with BSUT.";
            mse.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            e.Add(mse);
            StatusMessageElement msf = new StatusMessageElement(AppFrameWork.MsgType.SRQ_gp, false, 2, MsgDecodedEnum.MsgTypeInt);
            msf.strReceivedExpData = "Tester sent SRQ/gp data packet.";
            msf.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";
            e.Add(msf);
            // The 2 passed here equals the number of entries added above.
            return new StatusMessage(e, 2);
        }
    }
}
