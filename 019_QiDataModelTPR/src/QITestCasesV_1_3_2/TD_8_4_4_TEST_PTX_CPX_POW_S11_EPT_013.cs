/*
 * Drives one EPT test against a CPX coil with a random payload byte and then grades the captured
 * traffic. ExecuteTestcase draws the byte, keeps it in eptRandom and queues it as the single
 * PT_HDR_EXT_ADDR packet. It then starts the test, prompts for coil placement and reset, waits for
 * status messages and stores the capture as one QIvalidationhelper. ValidateTest compares the
 * decoded code of the first RX packet against the kept byte, measures repeat timing of the RX
 * packets and evaluates T-terminate. Both methods must run on the same instance, ExecuteTestcase
 * first, with testCase already assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_013 :iTestCase
    {
        #region Members
        /// <summary>
        /// Supplies TestId and TestResultObject; it is null until assigned, and both public flows
        /// dereference it without a check.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get {return testObj;}
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// ExecuteTestcase appends at most one capture per run; only index 0 is ever graded.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;       
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the payload byte drawn in ExecuteTestcase. ValidateTest compares against it, so on
        /// a fresh instance, or if validation runs before execution, the comparison uses the
        /// initial 0.
        /// </summary>
        Byte eptRandom=0;

        #endregion
        #region Constructor
        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_013()
        {
            // Obtained from the static factory at construction; all tester, helper and measurement
            // access in this class goes through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Always returns false; the outcome is reported only through ValidateTest. Stop_Service is
        /// reached whether or not the test is selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // When unselected, no byte is drawn and nothing is captured, so ValidateTest later
            // fails the test with its capture message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // A new byte is drawn on each selected run and used both as the packet payload
                // and, through eptRandom, as the value expected during grading.
                eptRandom= ObjComm.objhelper.getEPTRandomPayload();
                List<QiPacket> lpkts = new List<QiPacket>();
                QiPacket tp_prot = new QiPacket(5, 0x00, (int)ePacketHeader.PT_HDR_EXT_ADDR, 0x00, false, false);
                tp_prot.payload = new List<byte> { eptRandom };
                tp_prot.PreambleCount = 0;
                lpkts.Add(tp_prot);
                // Earlier test state is cleared and the one-packet list is loaded with NO_REPEAT,
                // before the test starts and the coil prompts appear.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.NO_REPEAT, lpkts);
                ObjComm.StartTestCase_V_1_3(4, CoilType.CPX, SectionID.POL_SEC_PMC, false, false, null, false, -1, true, 0, false, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_CPX_COIL_PMC, CoilType.CPX, true, true, false);//cpx coil colcating
                ObjComm.Pol_UserInteractions(TestAction.RESET_CPX_COIL_PMC, CoilType.CPX, true, true, false);//cpx coil colcating
                // Waits using the one-minute timing parameter and the status list from
                // AddStatusMsgs; the next line stores what Getupdatedmsgs returns, however the
                // wait ends.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CPX));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <summary>
        /// Grades only the first stored capture; with none, it fails the whole test with a setup
        /// message instead of calling the detailed overload.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                 // Re-applies the result object's current TestResult through UpdateTestResult once
                 // the subtests are in place.
                 testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

         /// <summary>
         /// Builds three subtests: packet code, repeat timing and T-terminate. Any exception is
         /// logged and marks the overall result failed, keeping the subtests added so far.
         /// Returns false on every path.
         /// </summary>
         public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
                QITestResult qITestPrimary = new QITestResult("TD_8_4_4 : Verify EPT/reserved packet", (int)ComplianceSubtestEnum.QI_1_2_1);
                QITestResult qITestSecondary = new QITestResult("TD_8_4_4 : Verify T-terminate", (int)ComplianceSubtestEnum.QI_1_2_2);
                QITestResult qITestTiming = new QITestResult("TD_8_4_4 : Measure timing of EPT/reserved packet", (int)ComplianceSubtestEnum.QI_1_2_3);
                // apply power signal 
                QIPhaseControl PowerSignal = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_POWER_TRANSFER, 0, 5, MsgType.RX);// changed the QI phase to 5 here 
                // With no power-transfer phase matching the lookup, only the primary subtest is
                // added, as a failure.
                if (PowerSignal != null)
                {
                    QIMsg tp_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerSignal, MsgType.Tx_Type, 1);
                    // The phase must contain a Tx_Type packet before the RX packet is examined;
                    // otherwise the primary subtest fails.
                    if (tp_pkt != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerSignal, MsgType.RX, 0);// get's first rx packet.
                        if (Illegal_pkt!=null)
                        {
                            // Index and timing of the first RX packet are mapped onto the primary
                            // subtest before its code is decoded.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPrimary, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            QIMsgElement EPTvalue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.MSG_DEC_ILL_PKT_ERR_CODE);// get qi decodec value
                            // Passes only when the decoded error code equals the byte drawn in
                            // ExecuteTestcase. For example, a drawn 0x21 with a decoded 0x21 gives
                            // PASS, and any other decoded value gives FAIL.
                            if(EPTvalue.ParamValue== eptRandom) // we knw this value bcs we setted it to EPT response
                            {
                                qITestPrimary.UpdateTestResult(TestResult.PASS);// since we got expected packet
                                qITestPrimary.UpdateTestDesc("Tester sent EPT/resreved data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.TIME_MS));// since we got expected packet
                            }
                            else
                            {
                                qITestPrimary.UpdateTestResult(TestResult.FAIL);
                                qITestPrimary.UpdateTestDesc("Tester unable to send EPT/resreved data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.TIME_MS));
                            }
                           // Added before the timing and T-terminate steps, so the primary result
                           // stays even if a later step throws.
                           qITest.AddTest(qITestPrimary, true);                           
                            //for timing part we have to need the EPT message. as per QI
                            List<QIMsg> EPTMessages = PowerSignal.qIMsgs.FindAll(x => x.msgType == MsgType.RX);
                            // Every RX message in the phase is collected, the first one included.
                            // Illegal_pkt is rebound to the last of them, which moves the anchor
                            // for the CFG and detach searches below to that packet.
                            if (EPTMessages.Count > 0)
                                Illegal_pkt = EPTMessages.Last<QIMsg>();
                            else
                                Illegal_pkt = null;
                            // The count covers all collected RX messages; two gives "Tester sent 2
                            // consecutive EPT packets."
                            qITestTiming.UpdateTestDesc("Tester sent " + EPTMessages.Count + " consecutive EPT packets.");
                            //to  measure the timing of EPT/reserved packet
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestTiming, EPTMessages, 5000, 3000);                          
                            // The timing helper has already set the timing subtest from the RX
                            // list and the values 5000 and 3000 before it is added here.
                            qITest.AddTest(qITestTiming, true);
                            // removing the coil and applying the power   
                            QIPhaseControl PTxpoweroffpeakenable = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_POST_POWER_TRANSFER, PowerSignal.index, 1, MsgType.NONE);                             
                            // The post-power-transfer phase is searched from the power phase's
                            // index; if it is absent, T-terminate fails with a power-signal
                            // message.
                            if (PTxpoweroffpeakenable != null)
                            {
                                // First configuration packet starting after the last RX packet, or
                                // null when none follows.
                                QIMsg cfg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_RX_CFG && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg tempassesionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.ASSR_UNPOWERED_TO_DETACH && x.dStartTime > Illegal_pkt.dStartTime);
                                // A detach assertion after the last RX packet selects the
                                // coil-voltage measurement; otherwise T-terminate is measured
                                // against cfg, which may be null.
                                if (tempassesionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestSecondary, tempassesionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(qITestSecondary, cfg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                // If no configuration packet followed, cfg is null here and the
                                // previous-message lookup is skipped.
                                QIMsg pkt = cfg != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.START_WPC_PROT, MsgCategory.IDTE, 0, cfg.iMsgInd) : null;
                                // Null when either message is missing, and a null never exceeds
                                // 60, so no failure is set then. For example, cfg at 80 and pkt at
                                // 15 give 65, which marks the subtest failed.
                                double? T_Terminate = cfg?.dStartTime - pkt?.dStartTime;
                                if (T_Terminate > 60)
                                {
                                    qITestSecondary.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITestSecondary.UpdateTestResult(TestResult.FAIL);
                                    // Timing is mapped only when the protocol start was found; pkt
                                    // can be non-null only when cfg is.
                                    if (pkt != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSecondary, cfg.GlobalPktIndex, cfg.dStartTime, pkt.dStartTime);
                                }
                                // Added on both outcomes of the 60 check, carrying the helper's
                                // result when the check did not fire.
                                qITest.AddTest(qITestSecondary, true);
                            }
                            else
                            {
                                qITestSecondary.UpdateTestDesc("BSUT didn't removed power signal");
                                qITestSecondary.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestSecondary, true);
                            }

                        }
                        else
                        {
                            // Reached when the phase has a Tx_Type packet but no RX packet; no
                            // timing or T-terminate subtest is added.
                            qITestPrimary.UpdateTestResult(TestResult.FAIL);
                            qITestPrimary.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(qITestPrimary, true);
                        }                        
                    }
                    else
                    {
                        qITestPrimary.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        qITestPrimary.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qITestPrimary, true);
                    }
                }
                else
                {
                    qITestPrimary.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    qITestPrimary.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestPrimary, true);
                }
            }
            catch (Exception excp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_EXCPT, testCase.TestId + " --> ValidateTest()" + excp);
                qITest.UpdateTestResult(TestResult.FAIL);
            }
            return retval;
        }
        #endregion
        #region Local Methods

        /// <summary>
        /// Builds the two status expectations used by waitforvalidMsgs: a Tx_Type packet-type entry
        /// for establishing communication and an RX entry keyed on CFGmsgvalidationEnum.Dataflag.
        /// Each entry carries a message for received and one for not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Statuslist = new List<StatusMessageElement>();
            // Add Analog ping response
            StatusMessageElement Reqanaping = new StatusMessageElement(MsgType.Tx_Type, false, (int)AnaPingMsgvalidationEnum.Coilgotదetected, MsgDecodedEnum.MSG_DEC_PKT_TYPE);
            Reqanaping.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Reqanaping.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            Statuslist.Add(Reqanaping);

            // Add next statusmessgae
            StatusMessageElement CfgMsg = new StatusMessageElement(MsgType.RX, false, (int)CFGmsgvalidationEnum.Dataflag, MsgDecodedEnum.MSG_DEC_PKT_TYPE);
            CfgMsg.strReceivedExpData = "Tester sent EPT/null data packet.";
            CfgMsg.strNotreceivedExpData = "Tester yet to send EPT/null, please adjust the coil!";
            Statuslist.Add(CfgMsg);
            return new StatusMessage(Statuslist, 2);
        }
        #endregion
    }
}
