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
    /// Sends an illegal WPID/lo data packet during the WPID coil adjustment
    /// and measures T_terminate from the BSUT response.
    /// This packet is sent after BSUT is detected in WPID phase. 
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030 : iTestCase
    {
        #region variables
        /// <summary>
        /// Shared tester link taken from a factory; every step goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Constructors
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030()
        {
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
            // Never set to true; the outcome is carried in TestResultObject.
            bool ret = false;
            ///Setting the WPT nessesaries for the execution
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Start_Service runs even when not selected, so Stop_Service must stay outside this
            // block.
            if (testCase.TestResultObject.m_IsSelected)
            {
                /// Illegal packets were re transmit with out any change during the adjustment and Validate that BSUT any type of response is there or not.
                List<byte> msgsel = new List<byte>();
                msgsel = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030); //TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030
                // Started before the prompts so the illegal packet is armed when the device is
                // placed.
                ObjComm.StartTestCase_V_1_3(2, CoilType.User_Defined, SectionID.Section_8, false, true, msgsel);
                ObjComm.Pol_UserInteractions(TestAction.Place_Device, CoilType.User_Defined, true, true);
                // Place then remove gives one identification attempt to capture.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.User_Defined, true, true);
                /// wait for the expected messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is added per run, which is why ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._Passed, CoilType.User_Defined));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return ret;
        }
        /// <summary>
        /// This method is to validate the Messages captured during the test case execution
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool ret = false;
            // An empty list gives INCOMPLETE, not FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result accumulated by the sub-tests.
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
                QITestResult testresult = new QITestResult("TD_8_2_2 : Verify WPID packet", 1);
                QITestResult tTerminatecalc = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // Searched only within the WPID phase, where the packet is injected.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WPID, 0, 0, MsgType.Unknown);
                if (qIphase != null)
                {
                    // Looks for the WPID_y packet, unlike the WPID_x variant.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.WPID_y, 0);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        QIMsgElement WPIDValue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.data_bytes0_3);
                        QIMsgElement CrcValue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CRC);
                        // Same expected data and CRC values as the WPID_x case; a mismatch leaves
                        // the step INCOMPLETE.
                        if (WPIDValue.ParamValue == 2330273 && CrcValue.ParamValue == 21446)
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
                            QIMsg fdPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.FreqDetPkt && x.dStartTime > Illegal_pkt.dStartTime);
                            if (fdPkt != null)
                                ObjComm.objhelper.GetT_terminate(tTerminatecalc, fdPkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                            else
                            {
                                // With no response captured, power is taken as not stopped and the
                                // step fails.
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
                    // Without a WPID phase, termination is judged during identification using the
                    // WPID_y length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testresult, qIvalidationhelper, MsgType.WPID_y.GetMsgLengthfromEnum());
                    qITest.AddTest(testresult, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; earlier sub-results remain.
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
            // Waits for one WPID_y packet while the user adjusts the coil.
            StatusMessageElement paused = new StatusMessageElement(MsgType.WPID_y, false, 1, MsgDecodedEnum.Mask, null);
            paused.strReceivedExpData = "Tester sent WPID/lo data packet.";
            paused.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            StatusMsgslst.Add(paused);
            return new StatusMessage(StatusMsgslst, 1);
        }
        #endregion
    }
}
