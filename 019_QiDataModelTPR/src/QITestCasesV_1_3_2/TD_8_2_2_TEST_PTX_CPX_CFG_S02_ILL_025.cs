namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using QiDataResultsModel;
    using AppFrameWork;
    using LordeLix;

    /// <summary>
    /// This Test case verifies Illegal ADT_4^even packet on configuration A coil
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_025:iTestCase
    {
        //mesage variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private List<byte> payload = new List<byte>();

        /// <summary>
        /// Parameterlesss constructor
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_025()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Test case details of this test
        /// </summary>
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

        /// <summary>
        /// Tester communication configuration object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// Get maintain a list of qIvalidationhelpers to allow multiple subtests in a test
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Actual test case execution
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Status = false;
            // Start_Service and Stop_Service always run as a pair around the body, even when the
            // test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            //start the execution
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is built for the ADT/4 even header byte, and that header is then put
                // in front of it.
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.ADT_4_even_section_id);

                List<byte> bMsg = new List<byte>() { (byte)MsgType.ADT_4_even_section_id };
                bMsg.AddRange(payload);

                //start the algorithm with first packet being illegal
                ObjComm.StartTestCase_V_1_3(2, CoilType.BigAssTyre, SectionID.A_Coil, false, true,
                    bMsg, false, -1, true, 0, false, false, -1);

                //do not respond with a pol, let the timeout happen
                ObjComm.Pol_UserInteractions(TestAction.IgnoreContinue, CoilType.BigAssTyre, true, true, false);

                //move the coil to propper position to decompose into d mode as per the spec under test
                //except
                //[0] Disable the self-response of the TPR DUT
                ObjComm.Pol_UserInteractions(TestAction.Ignore, CoilType.BigAssTyre, true, true, false);

                //wait for max 10 seconds to recive all the packets, so that the iFW & Qi receives these all packets
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //set the status into the list
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, CoilType.BigAssTyre));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // Status is never set to true here; the outcome lives in the test result object.
            return Status;
        }

        /// <summary>
        /// Overloaded parameterised call with single qival helper
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool Status = false;
            // Only the first helper is validated; an empty list gives INC because nothing was
            // captured.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload always returns false; the verdict is carried by TestResultObject.
                Status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //set the final test result based on the rollup logic
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return Status;
        }

        /// <summary>
        /// Validates the test scenario on TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_025
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool Status = false;
            try
            {
                //Define test resukts for this TestCase
                QITestResult overAllADT_4Illegl_Pkt = new QITestResult("TD_8_2_2 : Verify ADT 4 Even packet", 1);
                QITestResult T_Terminate = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double _Pkt_latency = 0;

                //variables
                QIPhaseControl qexp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PhaseG_1);
                // A null phase falls back to an id based search over the capture, using the packet
                // length for this type.
                if (qexp != null)
                {
                    //get the illegal packet
                    //Update the pkt_Index,start,stop timing

                    QIMsg Illegal_pkt= ObjComm.objhelper.GetExpectedPacketfromPhase(qexp, MsgType.ADT_4_even_section_id,0);
                    // PASS here only confirms the tester sent the packet, not that the transmitter
                    // reacted.
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(overAllADT_4Illegl_Pkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        overAllADT_4Illegl_Pkt.UpdateTestResult(TestResult.PASS);
                        overAllADT_4Illegl_Pkt.UpdateTestDesc("Tester sent ADT/4e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));

                        qITest.AddTest(overAllADT_4Illegl_Pkt, true);
                        //assessions and in FW messages
                        AssersionMsg _tmpADT_4_even = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.assertionMsg_id && x.dStartTime > Illegal_pkt.dStartTime);
                        if (_tmpADT_4_even != null)//if tpr triggered successfully
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(T_Terminate, _tmpADT_4_even, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else//tpr may have automaticall gone to safe mode
                        {
                            // Fallback reference for T_terminate is the first decoded message
                            // after the illegal packet.
                            QIMsg _temp = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.BrivatraDecodedMsgs_id && x.dStartTime > Illegal_pkt.dStartTime);
                            if (_temp != null)
                            {
                                ObjComm.objhelper.GetT_terminate(T_Terminate, _temp, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                //fail it as this test can even fail if the system automatically goes into safe mode after illegal packets irrespective of the TPR detaching or not.
                                T_Terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                // No reaction was seen at all, so T_terminate cannot be measured
                                // and the sub result is marked FAIL.
                                T_Terminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(T_Terminate, true);
                    }
                    else
                    {
                        // Tester side failure is INC, not FAIL, since the transmitter never
                        // received the packet.
                        overAllADT_4Illegl_Pkt.UpdateTestResult(TestResult.INCOMPLETE);
                        overAllADT_4Illegl_Pkt.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(overAllADT_4Illegl_Pkt, true);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(overAllADT_4Illegl_Pkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ADT_4_even_section_id));
                    //  Add to parent
                    qITest.AddTest(overAllADT_4Illegl_Pkt, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub results added so far stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return Status;
        }

        #region helper methods        
        /// <summary>
        /// status messages to be added
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // One expected element for the ADT/4 even packet; its texts guide the operator while
            // waiting.
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.ADT_4_even_section_id, false, 1, MsgDecodedEnum.BrivatraDecodedMsgs_id);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/4e data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/4e data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);

            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion helper methods

    }
}
