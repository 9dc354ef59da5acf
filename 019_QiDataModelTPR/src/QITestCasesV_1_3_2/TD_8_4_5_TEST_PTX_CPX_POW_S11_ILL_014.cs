using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using Newtonsoft.Json;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// **  Power Transfer ** 
    /// *** Illegal Packet: Extended Configuration Packet  
    /// </summary>
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_014 : iTestCase
    {
        //Declaring a local variable
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        // The QI communication configuration class variable for tester interface
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        //Declaring a local variable
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// This takes the shared tester handle and gives an empty capture list, which
        /// ValidateTest() reads as no data.
        /// </summary>
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_014()
        {
            // Getting the instance of TesterCommclass
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            //Instantiate the local variable
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the Test Case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bFlag = false;
            //Start the QI Service
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Create a illegal packet to send as an interruption
                List<QiPacket> lPkt = new List<QiPacket>();
                // A single illegal packet is looped by the tester while power transfer runs.
                QiPacket pckt = new QiPacket(5, 0, (byte)MsgType.Cfg_ExtExtPacket, 0, false, false);
                pckt.payload = new List<byte>();
                pckt.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Cfg_ExtExtPacket));
                // The preamble count is zero and the payload is random on each send, so the base
                // station is fed changing illegal content.
                pckt.PreambleCount = 0;
                pckt.enableRandomPayload = true;
                lPkt.Add(pckt);
                // Before dynamically adding the packets, clear the previous packets
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                // Dynamically adding the packets
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues._5_3_2_1_Data, lPkt);

                // Set the coil to Detect  
                // to set the payload as 223, coil 1
                ObjComm.StartTestCase_V_1_3(5, CoilType.Coil1, SectionID.Default, false, false);
                //To inform User about the coil
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.Coil1);
                // to do the interaction with the user to inform about the step to attach the Bsut
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.Coil1);
                // To Analyse and validate the capture data with respect to test
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Get the capture data for validation 
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Coil1));
            }

            // Stop the QI Service
            ObjComm.Stop_Service(testCase.TestId);

            // The return value is always false, and results are carried only by TestResultObject.
            return bFlag;
        }



        /// <summary>
        /// Using to validate the current testcase using the captured data
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bflag = false;
            // Validate the test when there is test captured data 
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated, since ExecuteTestcase adds at most one.
                bflag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bflag;
        }

        


        /// <summary>
        /// Validating the Testcase based on the Received data 
        /// Create a individual subtest and validate the testcase based on captured messages timings
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bFlag = false;
            try
            {
                QITestResult tc_1 = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult tc_2 = new QITestResult("TD_8_4_5 : Verify ADT/1o packet", 2);
                QITestResult tc_3 = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                // The type is nullable because the RWM start time can be missing, and subtracting
                // from null gives null.
                double? T_termination = 0;

                // Check for any of the Valid phases
                QIPhaseControl qIPhaseObj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);

                if (qIPhaseObj != null)
                {
                    // The Control Error packet in Power Transfer is the time reference for the
                    // illegal-packet window.
                    QIMsg prevMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseObj, MsgType.Cfg_ControlError);

                    // Verify control error packet is sent
                    if (prevMsg != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tc_1, prevMsg.GlobalPktIndex, prevMsg.dStartTime, prevMsg.dStartTime);
                        tc_1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(tc_1);

                        // Check other illegal packet reception. if not get's the ping packet
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseObj, MsgType.Ext_ExtPacket);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tc_2, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // The first illegal packet must fall strictly between 2 s and 8 s
                            // after the Control Error packet. For example, a CE packet at 100 s
                            // allows 102 to 108 s exclusive.
                            if ((Illegal_pkt.dStartTime < prevMsg.dStartTime + 8) && (Illegal_pkt.dStartTime > prevMsg.dStartTime + 2))
                                tc_2.UpdateTestResult(TestResult.PASS);
                            else
                                tc_2.UpdateTestResult(TestResult.FAIL);

                            // This description is replaced by the consecutive-count text written a
                            // few lines below.
                            tc_2.UpdateTestDesc("Tester sent ADT/1o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS) +
                                                " Limits[ " + StaticHelpers.FormatTime(prevMsg.dStartTime + 2, Units.SECONDS) + "~"
                                                            + StaticHelpers.FormatTime(prevMsg.dStartTime + 8, Units.SECONDS) + " ]");
                            //  Check for more than one illegal packets, if sent then get the first and last packet for timing calculation
                            List<QIMsg> sphd_illegal = qIPhaseObj.qIMsgs.FindAll(x => x.msgType == MsgType.Ext_ExtPacket);
                            // T-terminate is measured from the last illegal packet sent, not the
                            // first.
                            if (sphd_illegal.Count > 0)
                                Illegal_pkt = sphd_illegal.Last();
                            else
                                Illegal_pkt = null;

                            tc_2.UpdateTestDesc("Tester sent " + sphd_illegal.Count.ToString() + " consecutive ADT/1o packets.");
                            //To validate the consecutive packet timings
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(tc_2, sphd_illegal, 5000, 3000);
                            // to quickly analyse add test
                            qITest.AddTest(tc_2);

                            // validate the test signal removed by BSUT
                            QIMsg sigTerminate = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Sig_SignalStrength && x.dStartTime > Illegal_pkt.dStartTime);
                            // A firmware coil-voltage stabilisation mark after the last illegal
                            // packet is preferred over the signal-strength packet for T-terminate.
                            AssersionMsg fwSigterminate = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.SigStrengthStabalizedVtg && x.dStartTime > Illegal_pkt.dStartTime);

                            if (sigTerminate != null)
                            {
                                if (fwSigterminate != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(tc_3, fwSigterminate, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(tc_3, sigTerminate, Illegal_pkt, ObjComm.m_MeasurementObj);

                                // validate the Coils Demod Vtg for Rising Edge activity
                                double endTime = sigTerminate.dStartTime;
                                double? startTime = null;
                                // verify bsut perform rwm event

                                QIMsg rwm = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.End_Power_Transfer, MsgCategory.RWM, 0, sigTerminate.iMsgInd);
                                // If no earlier RWM End Power Transfer packet exists, startTime
                                // stays null and the 60 s check below is skipped.
                                startTime = rwm?.dStartTime;

                                double limit = 60;
                                T_termination = endTime - startTime;
                                // The limit is in seconds, so 60 is one minute from RWM to the
                                // signal-strength packet. A lifted comparison with null is false,
                                // so a null value never fails here.
                                if ((T_termination > limit) && (T_termination != null))
                                {
                                    tc_3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    tc_3.UpdateTestResult(TestResult.FAIL);

                                    if (rwm != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(tc_3, sigTerminate.GlobalPktIndex, sigTerminate.dStartTime, rwm.dStartTime);

                                }
                                qITest.AddTest(tc_3);
                            }
                            else
                            {
                                tc_3.UpdateTestDesc("BSUT didn't removed power signal");
                                tc_3.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(tc_3);
                            }
                        }
                        else
                        {
                            // With no illegal packet captured, the last message of the Power
                            // Transfer phase is used as the reference for termination.
                            Illegal_pkt = qIPhaseObj.qIMsgs.Last();
                            // Looks for one Full Power phase after the Power Transfer phase,
                            // starting from its index.
                            QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Fullpower, qIPhaseObj.index, 1);
                            if (qiphase != null)
                            {
                                QIMsg sigTerminate = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, MsgType.Sig_SignalStrength);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(tc_3, Illegal_pkt, sigTerminate, EnumHelper.GetMsgLengthfromEnum(MsgType.Ext_ExtPacket));
                            }
                            else
                            {                             
                                tc_3.UpdateTestDesc("BSUT didn't removed power signal");
                                tc_3.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(tc_3);
                                                       
                        }
                    }
                    else
                    {
                        // With no Control Error packet found, the failure is recorded on sub-test
                        // 2, and sub-test 1 is never added.
                        tc_2.UpdateTestDesc("BSUT could not enter into Negotiation after Power Transfer phase,Verify the setup and re run");
                        tc_2.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(tc_2);
                    }
                }
                else
                {
                    // With no Power Transfer phase in the first 20 entries, the failure is
                    // recorded on sub-test 1 only.
                    tc_1.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                    tc_1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(tc_1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bFlag;
        }




        /// <summary>
        /// Add the Status messages for user Reference
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement statuselement1 = new StatusMessageElement(MsgType.Comm_Ping, false, 1, MsgDecodedEnum.Manufac_Code);
            statuselement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statuselement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgs.Add(statuselement1);
            // The second status waits for the illegal packet, which confirms that the looped
            // packet is actually being sent.
            StatusMessageElement statuselement2 = new StatusMessageElement(MsgType.Ext_ExtPacket, false, 2, MsgDecodedEnum.Manufac_Code);
            statuselement2.strReceivedExpData = "Tester sent ADT/1o data packet.";
            statuselement2.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            StatusMsgs.Add(statuselement2);
            return new StatusMessage(StatusMsgs, 2);
        }
    }
}
