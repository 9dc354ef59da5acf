/*
 * Runs a Qi tester scenario on a PTx coil and grades whether the tester sends a Configuration
 * packet followed by RP8 packets. ExecuteTestcase starts the service. For a selected case it then
 * starts the test, prompts the operator, waits for the packets listed by AddStatusMsgs and appends
 * the capture to qIvalidationhelpers before stopping the service. ValidateTest takes the first
 * capture and passes it to the overload with parameters, which adds up to three sub-results to the
 * test's result object: second RP8 packet, Configuration packet, and first RP8 after
 * Configuration. With nothing captured, the case is marked NotTested instead.
 */
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_2_TEST_PTX_CPX_NEG_S07_QUASALIA_002 : iTestCase
    {
        #region Properties

        /// <summary>
        /// Tester communication object taken in the constructor; all tester and helper calls go
        /// through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;

        /// <summary>
        /// One captured message set is appended per selected run; validation reads only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
        #endregion  
        #region Functions
        /// <summary>
        /// Constuctor for TD_8_3_2_TEST_PTX_CPX_NEG_S07_QUASALIA_002 module to get Communication object
        /// </summary>
        public TD_8_3_2_TEST_PTX_CPX_NEG_S07_QUASALIA_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// This function starts the Service indicator, enable Slpt if testcase is selected, disable Slpt after testcase execution
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // When the case is not selected, only the service start and stop run and no capture is
            // appended.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start Testcase
                ObjComm.StartTestCase_V_1_3(2, CoilType.PTx_Coil, SectionID.V_Section, false, true, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.MessageDisplay, CoilType.CPx_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PTx_Coil);
                // Waits for the three packets from AddStatusMsgs within the two-minute delay; the
                // result of the wait is not checked, and Getupdatedmsgs reads whatever was
                // captured.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return flag;
        }
        /// <summary>
        /// This function validates the testcase
        /// </summary>
        public bool ValidateTest()
        {
            bool flag = false;
            // With a capture present, sub-results are added and the current overall result is
            // pushed back through UpdateTestResult. With no capture, the result is overwritten
            // with NotTested whatever it was before.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
                return flag;
        }
        /// <summary>
        /// This function validates the testcase
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Grades the capture into sub-results on qITest; flag is never assigned, so the return
            // value stays false. Exceptions are caught and logged to the debug file, leaving any
            // sub-results already added in place.
            bool flag = false;
            try
            {
                QITestResult SecondRP8result = new QITestResult("TD_8_3_2 : Verify Second RP packet", 1),
                    configresult = new QITestResult("TD_8_3_2 : Verify Configuration packet", 2),
                    FirstRP8result = new QITestResult("TD_8_3_2 : Verify First RP packet", 3);
                QIPhaseControl QphasewithmodulationFlag = null;
                // Picks the phase to grade by counting baserp_8 messages in each phase. A later
                // match overwrites an earlier one, so the last phase with more than one wins; for
                // example, with phases holding 0, 3 and 2 RP8 packets, the third phase is chosen.
                foreach (QIPhaseControl qc in qIvalidationhelper.QIPhaseControl)
                {
                    if (qc.qIMsgs.FindAll(x => x.msgType == MsgType.baserp_8).Count > 1)
                        QphasewithmodulationFlag = qc;
                }
                if (QphasewithmodulationFlag != null)
                {
                    List<QIMsg> RP8_pkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QphasewithmodulationFlag.qIMsgs, MsgType.baserp_8);
                    // Index 1 is the second RP8; its start time goes into the description, and its
                    // packet index and timing are mapped to the result. Fewer than two gives FAIL,
                    // with the first packet's timing mapped when there is one.
                    if (RP8_pkts.Count >= 2)
                    {
                        SecondRP8result.UpdateTestResult(TestResult.PASS);
                        SecondRP8result.UpdateTestDesc("Second RP packet is observed at " + RP8_pkts[1].dStartTime.FormatTime(Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SecondRP8result, RP8_pkts[1].GlobalPktIndex, RP8_pkts[1].dStartTime, RP8_pkts[1].dStopTime);
                    }
                    else
                    {
                        SecondRP8result.UpdateTestResult(TestResult.FAIL);
                        if (RP8_pkts.Count > 0)
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SecondRP8result, RP8_pkts.First().GlobalPktIndex,
                        RP8_pkts.First().dStartTime, RP8_pkts.First().dStopTime);
                        SecondRP8result.UpdateTestDesc("Tester unable to send second RP packet,Verify the setup and rerun");
                    }

                    qITest.AddTest(SecondRP8result, true);

                    // The Configuration packet is looked for in the identification and
                    // configuration phase before the chosen phase. When that phase is missing,
                    // only a NotTested configuration result is added and neither the NEG flag nor
                    // the first RP8 is graded.
                    QIPhaseControl ID_Config_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, QphasewithmodulationFlag.index);
                    if (ID_Config_Phase != null)
                    {
                        QIMsg cfg_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ID_Config_Phase, MsgType.Configuration, 1);
                        if (cfg_Pkt != null)
                        {
                            QIMsgElement eleNEGflag = ObjComm.objhelper.GetQIdecodedElement(cfg_Pkt.iMsgElements, MsgDecodedEnum.NegotiatedPowerSupport);
                            // A NEG flag of 1 passes and anything else is NotTested; the value
                            // seen is written into the description.
                            if (eleNEGflag.ParamValue == 1)
                                configresult.UpdateTestResult(TestResult.PASS);
                            else
                                configresult.UpdateTestResult(TestResult.NotTested);
                            configresult.UpdateTestDesc("Tester send configuration packet with NEG bit as " + eleNEGflag.ParamValue.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(configresult, cfg_Pkt.GlobalPktIndex, cfg_Pkt.dStartTime, cfg_Pkt.dStopTime);
                            qITest.AddTest(configresult, true);

                            #region rp8 packet
                            // Reads two packets from the full capture, starting at the
                            // Configuration packet's message index, to check what comes directly
                            // after it.
                            List<QIMsg> qImsgList = ObjComm.objhelper.GetListofPacketsFromaIndex(qIvalidationhelper.qIMsgs, cfg_Pkt.iMsgInd, 2);

                            // The second entry must exist and be an RP8 packet for a PASS; the
                            // null-conditional keeps a null entry from throwing. The timing mapped
                            // is that of the first entry of the list.
                            if (qImsgList.Count > 1 && qImsgList[1]?.msgType == MsgType.baserp_8)
                            {
                                FirstRP8result.UpdateTestDesc("RP8 packet is sent after CFG packet");
                                FirstRP8result.UpdateTestResult(TestResult.PASS);
                                if (qImsgList.Count > 0)
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(FirstRP8result, qImsgList.First().GlobalPktIndex,
                                qImsgList.First().dStartTime, qImsgList.First().dStopTime);
                            }
                            else
                            {
                                // Any other packet, or too few packets, after the Configuration
                                // packet fails this check; the first RP8 result is only added when
                                // a Configuration packet was found.
                                FirstRP8result.UpdateTestDesc("RP8 packet is not sent immediately after CFG packet, Verify the setup and rerun");
                                FirstRP8result.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(FirstRP8result, true);
                            #endregion
                        }
                        else
                        {
                            configresult.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun");
                            configresult.UpdateTestResult(TestResult.NotTested);
                            qITest.AddTest(configresult, true);
                        }
                    }
                    else
                    {
                        configresult.UpdateTestDesc("BSUT could not enter into Identification and configuration Phase,Verify the setup and rerun");
                        configresult.UpdateTestResult(TestResult.NotTested);
                        qITest.AddTest(configresult, true);
                    }
                }
                else
                {
                    // No phase had two RP8 packets, so a power transfer phase holding an RP8
                    // packet is searched. Finding one means FAIL for lacking the second packet;
                    // finding none means NotTested. Only the second RP8 result is added on this
                    // path.
                    QphasewithmodulationFlag = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.baserp_8);
                    if (QphasewithmodulationFlag != null)
                    {
                        SecondRP8result.UpdateTestResult(TestResult.FAIL);
                        SecondRP8result.UpdateTestDesc("Tester entered PT phase and unable to send atleast 2 RP8 packets.");
                    }
                    else
                    {
                        SecondRP8result.UpdateTestResult(TestResult.NotTested);
                        SecondRP8result.UpdateTestDesc("Tester unable to send first RP8 packet.");
                    }
                    qITest.AddTest(SecondRP8result, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, $"{testCase.TestCaseEnum.ToString()} --> ValidateTest()" + ex);
            }
            return flag;
        }
        /// <summary>
        /// This function create status messages based on decoded enum
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Lists the three packets the operator prompt tracks, in positions 1 to 3:
            // Configuration, Identification (shown as communication established), and the 8-bit
            // received power packet.
            List<StatusMessageElement> lstMsglistout = new List<StatusMessageElement>();

            StatusMessageElement CFGMsgReceive = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.NotReceived);
            CFGMsgReceive.strReceivedExpData = "Tester sent CFG data packet.";
            CFGMsgReceive.strNotreceivedExpData = "Tester yet to send CFG data packet, please adjust the coil!";
            lstMsglistout.Add(CFGMsgReceive);

            StatusMessageElement PWRStatusMsgReceive = new StatusMessageElement(MsgType.Identification, false, 2, MsgDecodedEnum.NotReceived);
            PWRStatusMsgReceive.strReceivedExpData = "Tester established Communication with BSUT.";
            PWRStatusMsgReceive.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstMsglistout.Add(PWRStatusMsgReceive);


            StatusMessageElement RP8MsgReceive = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 3, MsgDecodedEnum.NotReceived);
            RP8MsgReceive.strReceivedExpData = "Tester sent RP8 data packet.";
            RP8MsgReceive.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            lstMsglistout.Add(RP8MsgReceive);

            // The count 3 matches the number of elements added above.
            StatusMessage objstatusmsg = new StatusMessage(lstMsglistout, 3);
            return objstatusmsg;
        }
        #endregion
    }
}
