/*
 * Runs a tester session in which the tester sends a frame led by the MsgType.QI_REQUEST_PROP byte,
 * and grades how the unit under test reacts. ExecuteTestcase starts the tester with that frame,
 * waits for the packet under the status from AddStatusMsgs and keeps the captured traffic.
 * ValidateTest, called afterwards, grades that capture. Grading looks for the packet in the
 * identification and configuration phase and passes it as sent. It then times T_terminate from the
 * first later coil-change assertion or, failing that, the first later invalid-packet message, with
 * verdicts going into testCase.TestResultObject as sub-results.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_033 : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        /// <summary>
        /// One entry per selected run; only the first is graded.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Overwritten each run with UpdatePayload's result; the type byte is prepended in a
        /// separate local list, not stored here.
        /// </summary>
        List<byte> payload = new List<byte>();
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_033()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool RetVal = false;
            // The service is started before the selection check and stopped after it, so a run is
            // bracketed by both whether or not it is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Two returned bytes, for example, give a three-byte frame whose first byte is
                // (byte)MsgType.QI_REQUEST_PROP.
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.QI_REQUEST_PROP);
                List<byte> Payload = new List<byte>() { (byte)MsgType.QI_REQUEST_PROP };
                Payload.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Mobile,SectionID.PTCx_CPCx, false, true, Payload);
                ObjComm.Pol_UserInteractions(TestAction.WaitStart, CoilType.Mobile, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ReadyStart, CoilType.Mobile, true, true);
                // Waits for the Prop/5 status from AddStatusMsgs, passing
                // QITimingParameters._1_MinutesDelay as the timing argument; the capture is stored
                // after it returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Mobile));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return RetVal;
        }

        /// <summary>
        /// Starting point for validation of Test case
        /// </summary>
        public bool ValidateTest()
        {
            bool RetVal = false;
            // Guards against an empty list, which happens when ExecuteTestcase was not run or the
            // test was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                RetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Test_Other);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return RetVal;
        }

        /// <summary>
        /// Validation of the termination after an illegal packet sent by the tester
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // RetVal stays false on every path, including the catch; verdicts are carried by the
            // sub-results added to qITest.
            bool RetVal = false;
            try
            {
                QITestResult qITest1 = new QITestResult("TD_8_2_2 : Verify Proprietary/5 packet", 1);
                QITestResult t_terminate = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // The proprietary packet is looked for in the identification and configuration
                // phase, where the tester sends it.
                QIPhaseControl _qIphasectrl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0);
                if(_qIphasectrl1 != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_qIphasectrl1, MsgType.QI_REQUEST_PROP);
                    if (Illegal_pkt != null)
                    {
                        // The packet's global index and start/stop times are mapped onto qITest1,
                        // which then passes regardless of how the termination check turns out.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest1.UpdateTestResult(TestResult.PASS);
                        qITest1.UpdateTestDesc("Tester sent Prop/5 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSeconds));
                        qITest.AddTest(qITest1, true);

                        // The strict greater-than excludes an assertion timed at the packet's own
                        // start; Find returns the first match in list order.
                        AssersionMsg CChMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_CHANGE_QI_COMPLETE && x.dStartTime > Illegal_pkt.dStartTime);
                        if (CChMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(t_terminate, CChMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Reached only without a later coil-change assertion: an
                            // invalid-packet message after the packet then becomes the reference
                            // for GetT_terminate.
                            QIMsg Illegalpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_INVALID_PACKET && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Illegalpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(t_terminate, Illegalpkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // No reference of either kind means the unit under test was not
                                // seen to end the exchange, so T_terminate is a FAIL.
                                t_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                t_terminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(t_terminate, true);
                    }
                    else
                    {
                        // Test_Other, not FAIL: the tester, not the unit under test, failed to
                        // send the packet.
                        qITest1.UpdateTestResult(TestResult.Test_Other);
                        qITest1.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(qITest1, true);
                    }
                }
                else
                {
                    // Without the identification phase, grading moves to
                    // ValidateIllegalPacketsTermination_ID with the enum's length for
                    // QI_REQUEST_PROP, and no T_terminate sub-result is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITest1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.QI_REQUEST_PROP));
                    qITest.AddTest(qITest1, true);
                }
            }
            catch (Exception ex)
            {
                // Logged only; sub-results added before the exception remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return RetVal;
        }

        /// <summary>
        /// One status element for QI_REQUEST_PROP, with Prop/5 texts shown to the operator while
        /// waiting and once it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smeLst = new List<StatusMessageElement>();

            StatusMessageElement s1 = new StatusMessageElement(MsgType.QI_REQUEST_PROP,
                false, 1, MsgDecodedEnum.Invalid);
            s1.strReceivedExpData = "Tester sent Prop/5 data packet.";
            s1.strNotreceivedExpData = "Tester yet to send Prop/5 data packet, please adjust the coil!";
            smeLst.Add(s1);

            StatusMessage sms = new StatusMessage(smeLst, 1);
            return sms;
        }
    }
}
