/*
 * Runs and judges the PTx test in which the tester sends a Prop/5 packet while the device is in
 * identification and configuration. Execution sends the byte 88 followed by its payload, prompts
 * detach and realignment, waits for the packet and keeps the capture as one helper. Unlike the ADT
 * variants, validation takes the packet straight from the identification phase and, when that
 * phase is missing, hands the decision to ValidateIllegalPacketsTermination instead of reporting
 * NA. ExecuteTestcase must run before ValidateTest, which uses only the first helper.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_033 : iTestCase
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
        /// The helper list starts empty so an unexecuted case validates as NA; testCase must be
        /// assigned before use because both public methods read its TestId or result object.
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_033()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }






        #region Test Case Execution

        /// <summary>
        /// The service is stopped whether or not the case is selected; an unselected case adds no
        /// helper.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool iRet = false;

            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                // 88 is both the argument to UpdatePayload and the first byte of data, ahead of
                // the returned payload bytes.
                payload = ObjComm.objhelper.UpdatePayload(88);
                List<byte> data = new List<byte> { 88 };
                data.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTX, SectionID.PTXQi, false, true, data);
                ObjComm.Pol_UserInteractions(TestAction.DetachTag, CoilType.PTX);
                ObjComm.Pol_UserInteractions(TestAction.Tag_Alignment, CoilType.PTX);
                // Watches for the Prop/5 entry from AddStatusMsgs using the count 10 and the
                // one-minute delay; Getupdatedmsgs then yields the messages wrapped into the
                // helper.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return (iRet);
        }

        #endregion Test Case Execution

        #region Test Case Validation

        /// <summary>
        /// Only helper 0 is checked; an empty list marks the whole case NA with a re-run prompt.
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

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool iRet = false;
            try
            {
                // The phase lookup below passes 0 and 2, where the ADT variants pass 0 and 1, and
                // there is no second phase lookup: the Prop/5 packet must be in the identification
                // phase itself.
                QITestResult IllegalPacketPass = new QITestResult("TD_8_2_6 : Verify Prop/5 packet", 1);
                QITestResult PacketfieldPass = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult Timepass = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                //Step 1 Identification phase
                 QIPhaseControl IdentificationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2, MsgType.Identification);
                //step2: Verify illegal pkt in setup
                if (IdentificationPhase != null)
                {
                    // If the identification phase lacks a Prop/5 packet, the first result becomes
                    // NA and neither the bit-field check nor the timing runs.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IdentificationPhase, MsgType.Proprietary_0x58);
                    if (Illegal_pkt != null)
                    {
                        // Copies the packet's global index and start and stop times onto the first
                        // result, marked Info because it only confirms the tester sent the packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(IllegalPacketPass, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        IllegalPacketPass.UpdateTestResult(TestResult.Info);
                        IllegalPacketPass.UpdateTestDesc("Tester sent Prop/5 data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        qITest.AddTest(IllegalPacketPass, true);
                        QIMsg Idpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(IdentificationPhase, MsgType.I_PTx_CPx);
                        ObjComm.objhelper.VerifyIdentificationPacket(PacketfieldPass, Idpkt, 1);
                        qITest.AddTest(PacketfieldPass, true);
                        // The first Ack_PTx_CPx assertion in list order starting strictly after
                        // the packet gives T_terminate from coil voltage.
                        AssersionMsg assMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Ack_PTx_CPx && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Timepass, assMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback: the first PTx message after the packet is used as the end
                            // point.
                            QIMsg vrp = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PTx && x.dStartTime > Illegal_pkt.dStartTime);
                            if (vrp != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Timepass, vrp, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // With no later assertion or PTx message, the timing result fails.
                                Timepass.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Timepass.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(Timepass, true);
                    }
                    else
                    {
                        // This NA applies only when the phase exists but the packet does not.
                        IllegalPacketPass.UpdateTestResult(TestResult.NA);
                        IllegalPacketPass.UpdateTestDesc("Tester unable to send Prop/5 packet, Verify the setup and rerun");
                        qITest.AddTest(IllegalPacketPass, true);
                    }

                }
                else
                {
                    //else phase terminate
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(IllegalPacketPass, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_0x58));
                    qITest.AddTest(IllegalPacketPass, true);
                }
            }
            catch (Exception Ex)
            {
                // Logged and swallowed; results added so far remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + Ex);
            }
            return (iRet);
        }


        #endregion Test Case Validation

        #region Additional Methods

        /// <summary>
        /// One Prop/5 element built with false, 1 and NoDecode, carrying the received and
        /// not-yet-received texts for the wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatuselmt = new List<StatusMessageElement>();
            StatusMessageElement packet = new StatusMessageElement(MsgType.Proprietary_0x58, false, 1, MsgDecodedEnum.NoDecode);
            packet.strReceivedExpData = "Tester sent Prop/5 data packet.";
            packet.strNotreceivedExpData = "Tester yet to send Prop/5 data packet, please adjust the coil!";
            lststatuselmt.Add(packet);
            StatusMessage msg = new StatusMessage(lststatuselmt, 1);
            return msg;
        }

        #endregion
    }
}
