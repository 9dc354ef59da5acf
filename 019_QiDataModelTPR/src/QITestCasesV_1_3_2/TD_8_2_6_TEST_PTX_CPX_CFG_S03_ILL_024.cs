/*
 * Runs a scenario with payload byte 56 and message type PROPI_PKTS_RESPECTIVE. ExecuteTestcase
 * starts the tester service, starts configuration section 6 on the PowerTX coil, prompts a coil
 * move closer and then away, waits for the status message built by AddStatusMsgs, and stores the
 * capture. Unlike the ADT cases, ValidateTest looks for the packet directly inside a PTxInitAXI
 * phase; if that phase is missing, it hands judging to ValidateIllegalPacketsTermination. Up to
 * three sub-results are added: the packet, the Ext bit field and T_terminate.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_024 : iTestCase
    {

        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Appended to once per selected run; validation reads only the first entry.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }



        #region TC Specific
        List<Byte> payload = new List<Byte>();
        #endregion


        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_024()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            #region Start Service
            // Started unconditionally and stopped at the end, whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            #endregion

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The sent payload is byte 56 followed by UpdatePayload(56)'s bytes; for example
                // {56, a, b} when UpdatePayload returns {a, b}.
                payload = ObjComm.objhelper.UpdatePayload(56);

                List<Byte> payload1 = new List<byte> { 56 };
                payload1.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(6, CoilType.PowerTX, SectionID.Configuration_Phase,false, true, payload1,false,-1,true);

                ObjComm.Pol_UserInteractions(TestAction.MoveCloser, CoilType.PowerTX);

                ObjComm.Pol_UserInteractions(TestAction.MoveAway, CoilType.PowerTX);

                // The awaited packet named in the status message is PROPI_PKTS_RESPECTIVE.
                ObjComm.waitforvalidMsgs(10,ObjComm.QITimingParameters._1_MinutesDelay,ObjComm.iFWmsupdateCount, this.AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            #region Stop Service
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            #endregion

            // Always false; the outcome is held in the result object.
            return bRetVal;
        }

        public bool ValidateTest()
        {
            bool bRetVal = false;
            // No capture means the test was not selected or the run did not complete, and this is
            // reported as a wait timeout.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UserInputWaitTimeout);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run" ,-1);
            }

            return bRetVal;
        }

        /// <summary>
        /// Looks for the packet in the PTxInitAXI phase itself, with no configuration-phase step.
        /// Each outcome is written to qITest; the bool returned is false on every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;

            try
            {
                #region Verify Proprietary Data 3 


                QITestResult QITestPktsRetransmission = new QITestResult("TD_8_2_6 : Verify Prop/3 packet", 1);

                QITestResult TQITestPktsRetransmission = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);

                QITestResult Tterminate = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                double dfTStart = 0;

                // The fourth argument here is 2, while the ADT cases pass 1.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTxInitAXI, 0, 2, MsgType.NONE);


                // A null phase goes straight to ValidateIllegalPacketsTermination, so this case
                // has no "unable to enter configuration phase" result.
                if (phase != null)
                {
                    // Takes the first PROPI_PKTS_RESPECTIVE packet in that phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.PROPI_PKTS_RESPECTIVE, 1);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestPktsRetransmission, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        QITestPktsRetransmission.UpdateTestResult(TestResult.PASS);

                        QITestPktsRetransmission.UpdateTestDesc("Tester sent Prop/3 data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);

                        qITest.AddTest(QITestPktsRetransmission, true);


                        // The PTIA packet is taken from the same phase that held the Prop/3
                        // packet.
                        QIMsg msg = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.PTIA, 1);

                        ObjComm.objhelper.VerifyIdentificationPacket(TQITestPktsRetransmission, msg, 1, -1, -1, 0); // Ext =1 

                        qITest.AddTest(TQITestPktsRetransmission, true);

                        // Among assertions starting after the packet, the first 0x1009 entry in
                        // list order is used.
                        AssersionMsg illegalVtgpkt = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > (Illegal_pkt.dStartTime));

                        if (illegalVtgpkt != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, illegalVtgpkt, Illegal_pkt,ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Reached only without such an assertion; the first 0xFE2 message
                            // after the packet is used instead.
                            QIMsg detachpkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0xFE2 && x.dStartTime > (Illegal_pkt.dStartTime));

                            if (detachpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Tterminate, detachpkt, Illegal_pkt,ObjComm.m_MeasurementObj);
                            }

                            else
                            {
                                // No end event followed the packet, so T_terminate is marked FAIL.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        qITest.AddTest(Tterminate, true);


                    }

                    else
                    {
                        // The phase exists but the packet is not in it; only sub-result 1 is
                        // added, as a wait timeout.
                        QITestPktsRetransmission.UpdateTestResult(TestResult.UserInputWaitTimeout);

                        QITestPktsRetransmission.UpdateTestDesc("Tester unable to send Prop/3 packet, Verify the setup and rerun", -1);

                        qITest.AddTest(QITestPktsRetransmission, true);
                    }

                }


                else
                {
                    // The expected length of PROPI_PKTS_RESPECTIVE is passed so
                    // ValidateIllegalPacketsTermination can judge the capture without a phase.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(QITestPktsRetransmission, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.PROPI_PKTS_RESPECTIVE));

                    qITest.AddTest(QITestPktsRetransmission, true);


                }

                #endregion





            }
            catch (Exception e)
            {
                // Logged and swallowed; earlier sub-results stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }

            return bRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusmsg = new List<StatusMessageElement>();

            // The one awaited packet is PROPI_PKTS_RESPECTIVE on the PowerTX coil; the prompt
            // texts are set below.
            StatusMessageElement statusElement = new StatusMessageElement(MsgType.PROPI_PKTS_RESPECTIVE, false, Convert.ToInt32(CoilType.PowerTX), MsgDecodedEnum._1155);

            statusElement.strReceivedExpData = "Tester sent Prop/3 data packet.";
            statusElement.strNotreceivedExpData = "Tester yet to send Prop/3 data packet, please adjust the coil!";
            lstStatusmsg.Add(statusElement);
         
            StatusMessage statusMsg = new StatusMessage(lstStatusmsg, Convert.ToInt32(CoilType.PowerTX));

            return statusMsg;
        }
    }
}
