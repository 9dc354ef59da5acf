/*
 * Runs and then judges one PTx test in which the tester injects an ADT/5o packet during the
 * identification and configuration phase. ExecuteTestcase brackets the run with Start_Service and
 * Stop_Service, sends the byte 87 followed by its payload, prompts the operator, waits for the
 * packet and stores the capture as one QIvalidationhelper. ValidateTest must be called afterwards
 * and reads only the first stored helper, adding up to three numbered QITestResult entries to the
 * case's result object. AddStatusMsgs supplies the packet list watched during the wait.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_032 : iTestCase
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
        /// Takes the comm configuration from QI_TesterCommCfg and starts an empty helper list, so
        /// ValidateTest sees Count 0 rather than null when nothing was captured; testCase is not
        /// set here and must be assigned before either public method runs, since both dereference
        /// it.
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_032()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }






        #region Test Case Execution

        /// <summary>
        /// Stop_Service runs even when the case is not selected; then no helper is added and
        /// ValidateTest later reports the whole case as NA.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool iRet = false;

            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same value 87 goes to UpdatePayload and is also placed in front of the
                // returned bytes, so data is 87 followed by the payload.
                payload = ObjComm.objhelper.UpdatePayload(87);
                List<byte> data = new List<byte> { 87 };
                data.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTX, SectionID.PTXQi, false, true, data);
                ObjComm.Pol_UserInteractions(TestAction.DetachTag, CoilType.PTX);
                ObjComm.Pol_UserInteractions(TestAction.Tag_Alignment, CoilType.PTX);
                // Waits with the count 10 and the one-minute delay from QITimingParameters for the
                // packet listed by AddStatusMsgs; the messages returned by Getupdatedmsgs
                // afterwards become the single helper ValidateTest reads.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return (iRet);
        }

        #endregion Test Case Execution

        #region Test Case Validation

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
        /// Walks the capture in order: the identification and configuration phase, then a phase
        /// holding ADT/5o, then the packet, the identification packet's extension bit field and
        /// T_terminate. A missing step ends the walk with one explaining entry; the first result is
        /// added on every path that does not throw.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool iRet = false;
            try
            {
                QITestResult IllegalPacketPass = new QITestResult("TD_8_2_6 : Verify ADT/5o packet", 1);
                QITestResult PacketfieldPass = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult Timepass = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                //Step 1 Identification phase
                 QIPhaseControl IdentificationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.Identification);
                //step2: Verify illegal pkt in setup
                if (IdentificationPhase != null)
                {
                    // Passes the found phase's index where the first lookup passed 0, so which
                    // ADT/5o phase is found depends on the identification phase just located.
                    QIPhaseControl sm_87 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, IdentificationPhase.index, 1,MsgType.Auxiliary_Data_Transport_5_Odd);
                    // Without that phase, ValidateIllegalPacketsTermination decides the first
                    // result from the capture and the ADT/5o message length taken from the enum.
                    if (sm_87 != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(sm_87, MsgType.Auxiliary_Data_Transport_5_Odd);
                        if (Illegal_pkt != null)
                        {
                            // The first result only records that the tester's packet was seen,
                            // with its global index and times, so it is marked Info rather than
                            // judged.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(IllegalPacketPass, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            IllegalPacketPass.UpdateTestResult(TestResult.Info);
                            IllegalPacketPass.UpdateTestDesc("Tester sent ADT/5o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            qITest.AddTest(IllegalPacketPass, true);
                            QIMsg Idpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IdentificationPhase, MsgType.I_PTx_CPx);
                            ObjComm.objhelper.VerifyIdentificationPacket(PacketfieldPass, Idpkt, 1);
                            qITest.AddTest(PacketfieldPass, true);
                            // T_terminate is measured against the first Ack_PTx_CPx assertion in
                            // list order that starts strictly after the packet, using coil
                            // voltage; one starting at the same instant is skipped.
                            AssersionMsg assMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Ack_PTx_CPx && x.dStartTime > Illegal_pkt.dStartTime);
                            if (assMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(Timepass, assMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Without that assertion, the first later PTx message serves as
                                // the end point.
                                QIMsg vrp = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PTx && x.dStartTime > Illegal_pkt.dStartTime);
                                if (vrp != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(Timepass, vrp, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Neither end point exists after the packet, so the timing
                                    // result fails.
                                    Timepass.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    Timepass.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            qITest.AddTest(Timepass, true);
                        }
                        else
                        {
                            IllegalPacketPass.UpdateTestResult(TestResult.NA);
                            IllegalPacketPass.UpdateTestDesc("Tester unable to send ADT/5o packet, Verify the setup and rerun");
                            qITest.AddTest(IllegalPacketPass, true);
                        }
                    }
                    else
                    {
                        //else phase terminate
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(IllegalPacketPass, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_5_Odd));
                        qITest.AddTest(IllegalPacketPass, true);
                    }

                }
                else
                {
                    // Nothing else can be located without this phase, so only the first result is
                    // added, as NA.
                    IllegalPacketPass.UpdateTestResult(TestResult.NA);
                    IllegalPacketPass.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(IllegalPacketPass, true);
                }
            }
            catch (Exception Ex)
            {
                // The exception is only logged; entries already added to qITest stay and the
                // method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + Ex);
            }
            return (iRet);
        }


        #endregion Test Case Validation

        #region Additional Methods

        /// <summary>
        /// Builds a one-element watch list for waitforvalidMsgs: the ADT/5o message with false, 1
        /// and NoDecode, plus the texts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatuselmt = new List<StatusMessageElement>();
            StatusMessageElement packet = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Odd, false, 1, MsgDecodedEnum.NoDecode);
            packet.strReceivedExpData = "Tester sent ADT/5o data packet.";
            packet.strNotreceivedExpData = "Tester yet to send ADT/5o data packet, please adjust the coil!";
            lststatuselmt.Add(packet);
            StatusMessage msg = new StatusMessage(lststatuselmt, 1);
            return msg;
        }

        #endregion
    }
}
