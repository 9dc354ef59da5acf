/*
 * Runs and judges the TD_8_2_6 case on the HPP coil. The tester injects a packet made of the
 * PCH_TYPE_C header byte and one random byte. Validation checks, in order, for an identification
 * phase with control error messages, a power transfer phase holding the injected packet, and the
 * Ext bit in the identification packet. It then measures T_terminate from the first later event of
 * message type 4105, or failing that 4066. If no matching power transfer phase exists,
 * ValidateIllegalPacketsTermination judges the run instead. ExecuteTestcase must run before
 * ValidateTest so that a captured helper exists.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_001 : iTestCase
    {
        #region"Local variables"
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region"Constructor"
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion
        #region"ExecuteTestcase"

        /// <summary>
        /// Replaced on each ExecuteTestcase with fresh random bytes, so every run injects a
        /// different value.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public bool ExecuteTestcase()
        {
            bool blnSucess = false;
            m_ObjComm.Start_Service(testCase.TestId.ToString(),null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = m_ObjComm.objhelper.getrandomData(1);
                // The header byte goes first and the random data follows, so getrandomData(1)
                // gives a two-byte list: header, random byte.
                List<byte> custompayload = new List<byte>() { (byte)MsgType.PCH_TYPE_C };
                custompayload.AddRange(payload);

                // 6 is the case number within section 8.2, and custompayload is the packet the
                // tester injects.
                m_ObjComm.StartTestCase_V_1_3(6,
                        CoilType.HPP, SectionID._8_2, false, true,
                        custompayload,
                        false, -1, true,
                        0, false, false, -1);

                m_ObjComm.Pol_UserInteractions(TestAction.MovetoValidPosition, CoilType.HPP, true, true, false);
                m_ObjComm.Pol_UserInteractions(TestAction.AlertSystem, CoilType.HPP, true, true, false);
                // This case waits up to one minute for the PCH_TYPE_C status element, half the
                // wait of the 8.2.12 case.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._1_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.EXEC, CoilType.HPP));
                
            }

            m_ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return blnSucess;
        }
        #endregion
        #region "Validating Test"

        public bool ValidateTest()
        {
            bool blnSucess = false;

            if (qIvalidationhelpers.Count > 0)
            {
                 // Only the first stored helper is validated. The result the overload leaves on
                 // TestResultObject is then re-applied.
                 blnSucess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NO_RESULTCODE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return blnSucess;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnSucess = false;
            try
            {
                //Verify the Identification phase

                QITestResult Ctrl_error = new QITestResult("TD_8_2_6 : Verify Control error packet", 1);
                QITestResult Ext = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult Ioff_start = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                //1.Get the identification phase

                QIPhaseControl qiphase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, 
                                                                Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.PCH_CE);
                
                
                // qiphase is the identification and configuration phase that holds PCH_CE
                // messages. Without it nothing further is checked and Ctrl_error is NO_RESULTCODE.
                if(qiphase!=null)
                {
                    //3.Get the configuration phase
                QIPhaseControl config_phase = m_ObjComm.objhelper.GetExpectedQIphase(
                                              qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1, 
                                              MsgType.PCH_TYPE_C);

                // config_phase is the power transfer phase holding PCH_TYPE_C. When it is missing,
                // the else branch below hands the whole verdict to
                // ValidateIllegalPacketsTermination.
                if (config_phase != null)
                {
                    //2.1 Find the Control error Message after the sent message 
                    QIMsg Illegal_pkt = m_ObjComm.objhelper.GetExpectedPacketfromPhase(config_phase, MsgType.PCH_TYPE_C,1);

                    // Illegal_pkt is the first PCH_TYPE_C packet of that phase. Its start time is
                    // the reference for every later timing search.
                    if (Illegal_pkt != null)
                    {
                        // Ties the sub-result to the packet's global index and its start and stop
                        // times so the report can point at it.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Ctrl_error, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Ctrl_error.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(Ctrl_error, true);

                        //2.2 Find the Identification the ext bit on Control error Message
                        QIMsg extphase = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase, MsgType.PRU_EID,1);
                        // The Ext bit is read from the first PRU_EID packet of the identification
                        // phase, not from the injected packet.
                        m_ObjComm.objhelper.VerifyIdentificationPacket(Ext, extphase,1);
                        qITest.AddTest(Ext, true);


                        // Find returns the earliest assertion message of type 4105 that starts
                        // after the injected packet. Messages at or before its start time are
                        // ignored.
                        AssersionMsg timing_coilpower = qIvalidationhelper.FWassersionMsgs.Find(
                                               x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);

                        // The primary path measures T_terminate from the coil-voltage assertion.
                        // The fallback below uses the first type-4066 message in qIMsgs after the
                        // packet.
                        if (timing_coilpower != null)
                        {
                            //3.Measure the Tterminate
                            m_ObjComm.objhelper.GetT_terminatefromCoilVtg(Ioff_start, timing_coilpower, Illegal_pkt, m_ObjComm.m_MeasurementObj);

                        }
                        else
                        {
                            QIMsg timingchange_iFClk = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);

                            if (timingchange_iFClk != null)
                            {
                                m_ObjComm.objhelper.GetT_terminate(Ioff_start, timingchange_iFClk, Illegal_pkt, m_ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither event after the injected packet, the receiver is
                                // judged not to have detached, and the result is FAIL.
                                Ioff_start.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                Ioff_start.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        // Ioff_start is added on every path inside this branch, whichever timing
                        // source was used.
                        qITest.AddTest(Ioff_start, true);

                    }//End of illegal Function

                    else
                    {
                        Ctrl_error.UpdateTestResult(TestResult.NO_RESULTCODE);
                        Ctrl_error.UpdateTestDesc("Tester unable to send CE packet, Verify the setup and rerun", -1);
                        qITest.AddTest(Ctrl_error, true);
                    }

                }//End of the configuration illegal loop

                    else
                    {
                        // The expected length of PCH_TYPE_C is taken from the enum, so the helper
                        // can judge termination without a matched power transfer phase.
                        m_ObjComm.objhelper.ValidateIllegalPacketsTermination(Ctrl_error, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.PCH_TYPE_C));
                        qITest.AddTest(Ctrl_error, true);

                    }

                }
                
              else
            {
                Ctrl_error.UpdateTestResult(TestResult.NO_RESULTCODE);
                Ctrl_error.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                qITest.AddTest(Ctrl_error, true);
            }
            }

            catch (Exception ex)
            {
                // The exception is logged with the test id; blnSucess keeps its initial false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnSucess;
        }
 
        /// <summary>
        /// One status element waits for PCH_TYPE_C decoded as PCH_CE, with texts for the sent and
        /// not-yet-sent states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smerecord = new List<StatusMessageElement>();

            StatusMessageElement smr = new StatusMessageElement(MsgType.PCH_TYPE_C, false, 1, MsgDecodedEnum.PCH_CE, null);
            smr.strReceivedExpData = "Tester sent control error packet.";
            smr.strNotreceivedExpData = "Tester yet to send Control error data packet, please adjust the coil!";
            smerecord.Add(smr);

            StatusMessage sm = new StatusMessage(smerecord, 1);
            return sm;
        }
    }
        #endregion


    }
