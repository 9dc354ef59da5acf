/*
 * Drives one EPT test against a CPX coil and then grades the captured traffic. ExecuteTestcase
 * queues a single packet built with the PT_HDR_EXT_ADDR header and the payload byte 0x0D. It
 * starts the test, prompts for coil placement and reset, waits for the status messages from
 * AddStatusMsgs and stores the capture as one QIvalidationhelper. ValidateTest later reads that
 * capture and adds up to three subtests to the result object of testCase: the decoded code of the
 * first RX packet, the timing of consecutive RX packets, and T-terminate. testCase must be
 * assigned before either method runs, and ExecuteTestcase must run first, or validation reports a
 * capture failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_012 :iTestCase
    {
        #region Members
        /// <summary>
        /// Supplies TestId and TestResultObject; it stays null until assigned, and both
        /// ExecuteTestcase and ValidateTest dereference it without a check.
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
        /// Filled by ExecuteTestcase with at most one entry per run; ValidateTest reads only index
        /// 0, so an entry appended by a second run on the same instance is never graded.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;       
        List<QIvalidationhelper> _qivalidation = null;
       
        #endregion
        #region Constructor
        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_012()
        {
            // Obtained from the static factory at construction; every tester, helper and
            // measurement call in this class goes through this object.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Always returns false, so the outcome is known only through ValidateTest and the result
        /// object. Stop_Service is reached whether or not the test is selected, closing the service
        /// opened at the start on every normal exit.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // An unselected test skips packet setup and capture, leaving qIvalidationhelpers empty
            // so ValidateTest reports a capture failure.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lpkts = new List<QiPacket>();
                QiPacket tp_prot = new QiPacket(5, 0x00, (int)ePacketHeader.PT_HDR_EXT_ADDR, 0x00, false, false);
                // This byte is the value ValidateTest expects in the decoded error-code element of
                // the first RX packet; changing one without the other makes the primary subtest
                // fail.
                tp_prot.payload = new List<byte> { 0x0D };
                tp_prot.PreambleCount = 0;
                lpkts.Add(tp_prot);
                // Earlier test state is cleared and the one-packet list is loaded with NO_REPEAT,
                // both before the test is started and the coil prompts are shown.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.NO_REPEAT, lpkts);
                ObjComm.StartTestCase_V_1_3(4, CoilType.CPX, SectionID.POL_SEC_PMC, false, false, null, false, -1, true, 0, false, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_CPX_COIL_PMC, CoilType.CPX, true, true, false);//cpx coil colcating
                ObjComm.Pol_UserInteractions(TestAction.RESET_CPX_COIL_PMC, CoilType.CPX, true, true, false);//cpx coil colcating
                // Waits using the one-minute timing parameter and the status list from
                // AddStatusMsgs; the next line stores whatever Getupdatedmsgs returns, however the
                // wait ends.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CPX));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <summary>
        /// Grades only the first stored capture. With nothing captured, it fails the whole test
        /// with a setup message instead of calling the detailed overload.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                 // Re-applies the result object's current TestResult through UpdateTestResult
                 // after the subtests have been added.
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
         /// Returns false on every path. An exception is only logged, so subtests already added to
         /// qITest stay and the overall result is not changed in the catch.
         /// </summary>
         public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
                QITestResult qITestPrimary = new QITestResult("TD_8_4_4 : Verify EPT/nfc packet", (int)ComplianceSubtestEnum.QI_1_2_1);
                QITestResult qITestSecondary = new QITestResult("TD_8_4_4 : Verify T-terminate", (int)ComplianceSubtestEnum.QI_1_2_2);
                QITestResult qITestTiming = new QITestResult("TD_8_4_4 : Measure timing of EPT/nfc packet", (int)ComplianceSubtestEnum.QI_1_2_3);
                // apply power signal 
                QIPhaseControl PowerSignal = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_POWER_TRANSFER, 0, 5, MsgType.RX);// changed the QI phase to 5 here 
                // Without a power-transfer phase that matches the lookup arguments, only the
                // primary subtest is added, marked failed.
                if (PowerSignal != null)
                {
                    // A Tx_Type packet must exist in that phase before any RX packet is examined;
                    // otherwise the same primary failure is recorded.
                    QIMsg tp_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerSignal, MsgType.Tx_Type, 1);
                    if (tp_pkt != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerSignal, MsgType.RX, 0);// get's first rx packet.
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement EPTvalue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.MSG_DEC_ILL_PKT_ERR_CODE);// get qi decodec value
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPrimary, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // The decoded value must equal the 0x0D queued in ExecuteTestcase. For
                            // example, a decoded 0x0C gives FAIL, with the packet's formatted
                            // start time in the description.
                            if (EPTvalue.ParamValue== 0x0D) // we knw this value bcs we setted it to EPT response
                            {
                                qITestPrimary.UpdateTestResult(TestResult.PASS);// since we got expected packet
                                qITestPrimary.UpdateTestDesc("Tester sent EPT/nfc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.TIME_MS));// since we got expected packet
                            }
                            else
                            {
                                qITestPrimary.UpdateTestResult(TestResult.FAIL);
                                qITestPrimary.UpdateTestDesc("Tester unable to send EPT/nfc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.TIME_MS));
                            }                      
                            // The primary subtest is added before the timing and T-terminate
                            // steps, so it stays on qITest even if a later step throws.
                            qITest.AddTest(qITestPrimary, true);                                               
                            //for timing part we have to need the EPT message. as per QI
                            List<QIMsg> EPTMessages = PowerSignal.qIMsgs.FindAll(x => x.msgType == MsgType.RX);
                            // FindAll collects every RX message in the phase, including the one
                            // checked above. Illegal_pkt is rebound to the last of them, so the
                            // later CFG and detach lookups search only after that last packet.
                            if (EPTMessages.Count > 0)
                                Illegal_pkt = EPTMessages.Last<QIMsg>();
                            else
                                Illegal_pkt = null;
                            // The count covers all RX messages in the phase; three gives "Tester
                            // sent 3 consecutive EPT packets."
                            qITestTiming.UpdateTestDesc("Tester sent " + EPTMessages.Count + " consecutive EPT packets.");
                            //to  measure the timing of EPT/nfc packet
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestTiming, EPTMessages, 5000, 3000);                          
                            // The timing helper receives the RX list together with 5000 and 3000
                            // and sets the timing subtest before it is added here.
                            qITest.AddTest(qITestTiming, true);
                            // removing the coil and applying the power   
                            QIPhaseControl PTxpoweroffpeakenable = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_POST_POWER_TRANSFER, PowerSignal.index, 1, MsgType.NONE);                             
                            // The post-power-transfer phase is looked up from the power phase's
                            // index onward; when it is absent, T-terminate fails with a
                            // power-signal message.
                            if (PTxpoweroffpeakenable != null)
                            {
                                // List.Find yields the first configuration packet starting after
                                // the last RX packet, or null if none does.
                                QIMsg cfg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MSG_RX_CFG && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg tempassesionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.ASSR_UNPOWERED_TO_DETACH && x.dStartTime > Illegal_pkt.dStartTime);
                                // A detach assertion after the last RX packet takes priority, and
                                // T-terminate is then taken from the coil voltage; otherwise it is
                                // measured against cfg, which may be null.
                                if (tempassesionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestSecondary, tempassesionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(qITestSecondary, cfg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                // Without a configuration packet no earlier protocol start is
                                // looked up.
                                QIMsg pkt = cfg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.START_WPC_PROT, MsgCategory.IDTE, 0, cfg.iMsgInd);
                                // Lifted subtraction gives null if cfg or pkt is null, and null
                                // compares false against 60, so no failure is added in that case.
                                // For example, cfg at 75 and pkt at 10 give 65, which fails.
                                double? T_Terminate = cfg?.dStartTime - pkt?.dStartTime;
                                if (T_Terminate > 60)
                                {
                                    qITestSecondary.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITestSecondary.UpdateTestResult(TestResult.FAIL);
                                    // Index and timing are mapped only when the protocol start was
                                    // found; pkt is non-null only when cfg is.
                                    if (pkt != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSecondary, cfg.GlobalPktIndex, cfg.dStartTime, pkt.dStartTime);
                                }
                                // Added whether or not the 60 check fired, keeping whatever result
                                // the helper call above set otherwise.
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
                            // Reached when the phase has a Tx_Type packet but no RX packet; the
                            // timing and T-terminate subtests are not added.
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
            }
            return retval;
        }
        #endregion
        #region Local Methods

        /// <summary>
        /// Builds the two status expectations passed to waitforvalidMsgs: a Tx_Type packet-type
        /// entry for the communication link and an RX entry keyed on CFGmsgvalidationEnum.Dataflag.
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
            CfgMsg.strReceivedExpData = "Tester sent EPT/nfc data packet.";
            CfgMsg.strNotreceivedExpData = "Tester yet to send EPT/nfc, please adjust the coil!";
            Statuslist.Add(CfgMsg);
            return new StatusMessage(Statuslist, 2);
        }
        #endregion
    }
}
