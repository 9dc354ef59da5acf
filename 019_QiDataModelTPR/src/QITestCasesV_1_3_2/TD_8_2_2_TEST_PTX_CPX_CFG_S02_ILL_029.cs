using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;
using QiDataModelTPR;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Sends an illegal WPID/hi data packet during the WPID coil adjustment
    /// and measures T_terminate from the BSUT response.
    /// This packet is sent after BSUT is detected in WPID phase. 
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029 : iTestCase
    {
        #region variables
        /// <summary>
        /// Shared tester link taken from a factory; every step of the run and the validation goes
        /// through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Constructors
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029()
        {
            // The same communication object is used by ExecuteTestcase and ValidateTest, so both
            // see the capture from one run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region public Methods
        public TestCaseDetails testCase
        {
            get
            { return testObj; }
            set
            { testObj = value; }
        }
        /// <summary>
        /// This method is to configure the WPT or Communication  
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Never set to true; callers get false whatever happened, and the outcome is carried
            // in TestResultObject instead.
            bool ret = false;
            ///Setting the WPT nessesaries for the execution
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Start_Service runs even for an unselected test, so Stop_Service below must stay
            // outside this block to pair with it.
            if (testCase.TestResultObject.m_IsSelected)
            {
                /// Illegal packets were re transmit with out any change during the adjustment and Validate that BSUT any type of response is there or not.
                List<byte> msgsel = new List<byte>();
                // The byte list sent to the tester comes from the test case enum; the initial
                // empty list is replaced here.
                msgsel = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029); //TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029
                // The test case is started before the user is prompted, so the illegal packet is
                // armed when the device is placed.
                ObjComm.StartTestCase_V_1_3(2, CoilType.User_Defined, SectionID.Section_8, false, true, msgsel);
                ObjComm.Pol_UserInteractions(TestAction.Place_Device, CoilType.User_Defined, true, true);
                // Placing then removing the device gives one identification attempt; the capture
                // below covers that attempt.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.User_Defined, true, true);
                /// wait for the expected messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is ever added per run, which is why ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._Passed, CoilType.User_Defined));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // Always false, see above.
            return ret;
        }
        /// <summary>
        /// This method is to validate the Messages captured during the test case execution
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool ret = false;
            // An empty list means the test was not selected or nothing was captured, so the result
            // is INCOMPLETE rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result already accumulated by the sub-tests, so the overall
                // result follows what ValidateTest recorded.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ret;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Property to get and set the tester communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Get and set the validation message object
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Implentation of the validation logic.
        /// Validatation of the "Illegal data packet:-sent by tester and BSUT Response"
        /// </summary>
        /// <param name="qITest"> QI test result object </param>
        /// <param name="qIvalidationhelper">used for iteration possibility </param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                // Two sub-results are kept: one for whether the illegal packet went out, one for
                // the termination timing.
                QITestResult testresult = new QITestResult("TD_8_2_2 : Verify WPID packet", 1);
                QITestResult tTerminatecalc = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // Looks only in the WPID phase, since the packet is injected after the receiver is
                // detected there.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WPID, 0, 0, MsgType.Unknown);
                if (qIphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.WPID_x, 0);
                    if (Illegal_pkt != null)
                    {
                        // Ties the sub-result to the packet's capture index and times so the
                        // report can point at it.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        QIMsgElement WPIDValue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.data_bytes0_3);
                        QIMsgElement CrcValue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CRC);
                        // Both the data value and the CRC must match the expected illegal content;
                        // any other value means the tester sent something else, so the step is
                        // INCOMPLETE, not FAIL.
                        if ((WPIDValue.ParamValue == 2330273) && (CrcValue.ParamValue == 21446))
                        {
                            testresult.UpdateTestResult(TestResult.PASS);
                            testresult.UpdateTestDesc("Tester sent WPID data packet is " + WPIDValue.ParamValue + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            testresult.UpdateTestDesc("Tester sent WPID packet With CRC value " + CrcValue.ParamValue);
                            qITest.AddTest(testresult, true);
                        }
                        else
                        {
                            testresult.UpdateTestResult(TestResult.INCOMPLETE);
                            testresult.UpdateTestDesc("Tester sent WPID data packet is " + WPIDValue.ParamValue + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            testresult.UpdateTestDesc("Tester sent WPID packet With CRC value " + CrcValue.ParamValue);
                            qITest.AddTest(testresult, true);
                        }
                        //get Tterminate for the any responce from BSUT
                        //coil vtg is priority
                        AssersionMsg CoilVtgRsp = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.InhibitCoil && x.dStartTime > Illegal_pkt.dStartTime);
                        if (CoilVtgRsp != null)
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(tTerminatecalc, CoilVtgRsp, Illegal_pkt, ObjComm.m_MeasurementObj);
                        else
                        {
                            // Fallback: the first frequency detection packet after the illegal one
                            // marks the restart.
                            QIMsg fdPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.FreqDetPkt && x.dStartTime > Illegal_pkt.dStartTime);
                            if (fdPkt != null)
                                ObjComm.objhelper.GetT_terminate(tTerminatecalc, fdPkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                            else
                            {
                                // With neither response captured, the device is taken not to have
                                // stopped power and the step fails.
                                tTerminatecalc.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                tTerminatecalc.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        ///Update the test object
                        qITest.AddTest(tTerminatecalc, true);
                    }
                    else
                    {
                        testresult.UpdateTestResult(TestResult.INCOMPLETE);
                        testresult.UpdateTestDesc("Tester failed to send WPID packet,Verify the setup and rerun");
                        qITest.AddTest(testresult, true);
                    }
                }
                else
                {
                    // Without a WPID phase the helper judges termination during identification,
                    // using the packet length of this type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testresult, qIvalidationhelper, MsgType.WPID_x.GetMsgLengthfromEnum());
                    qITest.AddTest(testresult, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged; the sub-results already added stay, and the rest
                // are missing from the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// This method is to add all status messages required to test case.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgslst = new List<StatusMessageElement>();
            // Waits for one WPID_x packet; the two messages guide the user to move the coil until
            // it goes out.
            StatusMessageElement paused = new StatusMessageElement(MsgType.WPID_x, false, 1, MsgDecodedEnum.Mask, null);
            paused.strReceivedExpData = "Tester sent WPID/hi data packet.";
            paused.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            StatusMsgslst.Add(paused);
            return new StatusMessage(StatusMsgslst, 1);
        }
        #endregion
    }
}
