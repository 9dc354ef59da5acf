/*
 * Runs and judges the PTx test in which the tester injects an ADT/6e packet during identification
 * and configuration. ExecuteTestcase sends the byte 102 ahead of its payload, prompts the operator
 * to detach and realign, waits for the T_ADT_T_e message and stores the capture as one
 * QIvalidationhelper. ValidateTest, called afterwards, reads only that first helper and locates
 * the identification phase, then a phase holding the packet, before checking the extension bit
 * field and T_terminate. AddStatusMsgs defines the single packet the wait looks for.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_034 : iTestCase
    {
        #region Accessor Property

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

            get { return (m_ObjComm); }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return (_qivalidation); }
            set { _qivalidation = value; }
        }


        #endregion Accessor Property
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Gets the comm configuration and an empty helper list, so an unexecuted case validates as
        /// NA instead of failing on null; testCase must be assigned before either public method, as
        /// both read it.
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_034()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }






        #region Test Case Execution

        /// <summary>
        /// Start_Service and Stop_Service are keyed by the test id and both run even when the case
        /// is not selected, which adds no helper.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool iRet = false;

            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The value 102 feeds UpdatePayload and also leads data, which is therefore 102
                // followed by the payload bytes.
                payload = ObjComm.objhelper.UpdatePayload(102);
                List<byte> data = new List<byte> { 102 };
                data.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTX, SectionID.PTXQi, false, true, data);
                ObjComm.Pol_UserInteractions(TestAction.DetachTag, CoilType.PTX);
                ObjComm.Pol_UserInteractions(TestAction.Tag_Alignment, CoilType.PTX);
                // Waits using the count 10, the one-minute delay and the T_ADT_T_e watch list; the
                // messages from Getupdatedmsgs then become the helper validation reads.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return (iRet);
        }

        #endregion Test Case Execution

        #region Test Case Validation

        /// <summary>
        /// Validates helper 0 into the case's result object; with none, the case is NA with a
        /// prompt to verify the setup.
        /// </summary>
        public bool ValidateTest()
        {
            bool iret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                iret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return (iret);
        }

        /// <summary>
        /// Each failed lookup ends the walk with one explaining entry; the three sub-results are
        /// numbered 1 to 3 and only the first is added on every path that does not throw.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool iRet = false;
            try
            {
                QITestResult IllegalPacketPass = new QITestResult("TD_8_2_6 : Verify ADT/6e packet", 1);
                QITestResult PacketfieldPass = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult Timepass = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                //Step 1 Identification phase
                 QIPhaseControl IdentificationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.Identification);
                //step2: Verify illegal pkt in setup
                if (IdentificationPhase != null)
                {
                    // Passes the identification phase's index where the first lookup passed 0, so
                    // which T_ADT_T_e phase is found depends on that phase.
                    QIPhaseControl sm_102 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, IdentificationPhase.index, 1,MsgType.T_ADT_T_e);
                    // A missing T_ADT_T_e phase sends the first result to
                    // ValidateIllegalPacketsTermination, given the message length from the enum.
                    if (sm_102 != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(sm_102, MsgType.T_ADT_T_e);
                        if (Illegal_pkt != null)
                        {
                            // The packet's global index and times go onto the first result, marked
                            // Info since it records the tester's own packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(IllegalPacketPass, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            IllegalPacketPass.UpdateTestResult(TestResult.Info);
                            IllegalPacketPass.UpdateTestDesc("Tester sent ADT/6e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            qITest.AddTest(IllegalPacketPass, true);
                            QIMsg Idpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IdentificationPhase, MsgType.I_PTx_CPx);
                            // The identification packet comes from the first phase, not the one
                            // holding ADT/6e, and is checked with argument 1.
                            ObjComm.objhelper.VerifyIdentificationPacket(PacketfieldPass, Idpkt, 1);
                            qITest.AddTest(PacketfieldPass, true);
                            // T_terminate uses coil voltage from the first Ack_PTx_CPx assertion
                            // in list order that starts strictly after the packet.
                            AssersionMsg assMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Ack_PTx_CPx && x.dStartTime > Illegal_pkt.dStartTime);
                            if (assMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(Timepass, assMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Otherwise the first later PTx message is used as the end point.
                                QIMsg vrp = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PTx && x.dStartTime > Illegal_pkt.dStartTime);
                                if (vrp != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(Timepass, vrp, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // No later marker of either kind means the timing result
                                    // fails.
                                    Timepass.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    Timepass.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            qITest.AddTest(Timepass, true);
                        }
                        else
                        {
                            // The phase exists but holds no T_ADT_T_e packet, so the first result
                            // is NA and no further checks run.
                            IllegalPacketPass.UpdateTestResult(TestResult.NA);
                            IllegalPacketPass.UpdateTestDesc("Tester unable to send ADT/6e packet, Verify the setup and rerun");
                            qITest.AddTest(IllegalPacketPass, true);
                        }
                    }
                    else
                    {
                        //else phase terminate
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(IllegalPacketPass, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.T_ADT_T_e));
                        qITest.AddTest(IllegalPacketPass, true);
                    }

                }
                else
                {
                    // Without an identification and configuration phase only the first result is
                    // added, as NA.
                    IllegalPacketPass.UpdateTestResult(TestResult.NA);
                    IllegalPacketPass.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(IllegalPacketPass, true);
                }
            }
            catch (Exception Ex)
            {
                // Logged only; entries already added stay and the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + Ex);
            }
            return (iRet);
        }


        #endregion Test Case Validation

        #region Additional Methods

        /// <summary>
        /// One T_ADT_T_e element with false, 1 and NoDecode, holding the received and
        /// not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatuselmt = new List<StatusMessageElement>();
            StatusMessageElement packet = new StatusMessageElement(MsgType.T_ADT_T_e, false, 1, MsgDecodedEnum.NoDecode);
            packet.strReceivedExpData = "Tester sent ADT/6e data packet.";
            packet.strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!";
            lststatuselmt.Add(packet);
            StatusMessage msg = new StatusMessage(lststatuselmt, 1);
            return msg;
        }

        #endregion
    }
}
