using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_024 : iTestCase
    {
        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject; ObjComm exposes it, and all
        /// tester calls use it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// One entry per selected run of ExecuteTestcase; ValidateTest uses only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        private List<byte> payload = new List<byte>();

        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_024()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region IPTestCase Members


        public bool ExecuteTestcase()
        {
            bool retval = false;

            // Started ahead of the selection check so that Stop_Service at the end always has a
            // matching start, selected or not.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_5_Odd);
                // The first byte is the Auxiliary_Data_Transport_5_Odd type and the payload
                // follows it.
                List<Byte> senddata = new List<Byte>() { (int)MsgType.Auxiliary_Data_Transport_5_Odd };
                senddata.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(8, CoilType.MAGNET_W1, SectionID.NONE, false, true, senddata);

                // The remove prompt comes before the attach prompt, and the message wait only
                // begins after both.
                ObjComm.Pol_UserInteractions(TestAction.coilRemove, CoilType.MAGNET_W1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.coilAttached, CoilType.MAGNET_W1, true, true, false);

                // AddStatusMsgs supplies the packet the wait looks for and the texts shown to the
                // operator.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored as the capture that ValidateTest later reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FrequencyEmissionSubtest, CoilType.MAGNET_W1));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            // The list is empty if ExecuteTestcase was skipped or the case was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                // Later captures, if any, are not examined.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.PRE_MATURE_TEST_END);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return retval;
        }

        /// <summary>
        /// Result 1 covers the Auxiliary_Data_Transport_5_Odd packet and result 2 covers
        /// T_terminate. Result 2 is added only when the packet is found inside a timing phase.
        /// Without a timing phase, ValidateIllegalPacketsTermination fills result 1 on its own.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            QITestResult p2_5Result, TtermResult;
            double Tterm = 0;
            try
            {
                p2_5Result = new QITestResult("TD_8_2_8 : Verify ADT/5o packet", 1);
                TtermResult = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
                // null here means the capture has no Timing phase.
                QIPhaseControl TestStateControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Timing, 0, 1, MsgType.NA);
                if (TestStateControl != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(TestStateControl, MsgType.Auxiliary_Data_Transport_5_Odd, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(p2_5Result, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        p2_5Result.UpdateTestResult(TestResult.PASS);
                        p2_5Result.UpdateTestDesc("Tester sent ADT/5o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Microseconds_us), -1);
                        qITest.AddTest(p2_5Result);
                        // Uses the earliest VS_5 pulse assertion that starts strictly after the
                        // packet; Find yields null when none exists.
                        AssersionMsg DetachVtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VS_5___Pulse_Magnet_Test_W1 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (DetachVtg != null)
                        {
                            // A coil-voltage assertion is preferred over the detach status
                            // message.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TtermResult, DetachVtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only as a fallback: the first COIL_DETACHED_STATUS_RESP that
                            // starts after the packet.
                            QIMsg detached = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COIL_DETACHED_STATUS_RESP && x.dStartTime > Illegal_pkt.dStartTime);
                            if (detached != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TtermResult, detached, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // With no detach evidence of either kind, the T_terminate
                                // sub-result fails directly.
                                TtermResult.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                TtermResult.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Added on all three detach outcomes.
                        qITest.AddTest(TtermResult);
                    }
                    else
                    {
                        // The packet check ends as PRE_MATURE_TEST_END, and no T_terminate result
                        // is added.
                        p2_5Result.UpdateTestResult(TestResult.PRE_MATURE_TEST_END);
                        p2_5Result.UpdateTestDesc("Tester unable to send ADT/5o packet,Verify the setup and rerun", -1);
                        qITest.AddTest(p2_5Result);
                    }
                }
                else
                {
                    // Passes the Auxiliary_Data_Transport_5_Odd message length so termination can
                    // be judged without a phase.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(p2_5Result, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_5_Odd));
                    qITest.AddTest(p2_5Result);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id and swallowed, and earlier sub-results
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e); ;
            }
            return retval;
        }
        #endregion
        #region public members

        /// <summary>
        /// Read by both ExecuteTestcase and ValidateTest for TestId and TestResultObject, so it
        /// must be set first.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgfilter = new List<StatusMessageElement>();

            // The filter holds only the Auxiliary_Data_Transport_5_Odd packet, with
            // TESTER_DATA_WAVE decoding.
            StatusMessageElement msg1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Odd, false, 1, MsgDecodedEnum.TESTER_DATA_WAVE);
            msg1.strReceivedExpData = "Tester sent ADT/5o data packet.";
            msg1.strNotreceivedExpData = "Tester yet to send ADT/5o data packet, please adjust the coil!";
            msgfilter.Add(msg1);
            StatusMessage strMsg = new StatusMessage(msgfilter, (int)QisCoilType.MAGNET_W1);
            return strMsg;

        }
        #endregion
    }
}
