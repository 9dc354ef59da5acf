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
    /// Transmits only one byte of Configuration packet during the WPID coil adjustment
    /// and measures T_terminate from the BSUT response.
    /// This packet is sent after BSUT is detected in WPID phase.
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028 : iTestCase
    {
        #region variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Constructors
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028()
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
            // Start_Service runs regardless, so Stop_Service stays outside this block.
            if (testCase.TestResultObject.m_IsSelected)///check the test case is selected  
            {
                /// Will start the testcase
                /// Illegal packets were re transmit during the adjustment and Validate that BSUT responces for the Re transmited packets based on index
                List<byte> msgsel = new List<byte>();
                msgsel = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028); //TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028 
                // Started before the prompts so the packet is armed for the placement.
                ObjComm.StartTestCase_V_1_3(2, CoilType.User_Defined, SectionID.Section_8, false, true, msgsel);
                ObjComm.Pol_UserInteractions(TestAction.Place_Device, CoilType.User_Defined, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.User_Defined, true, true);
                // wait for the expected messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper per run; ValidateTest reads index 0.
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
        /// Implentation of the validation logic
        /// </summary>
        /// <param name="qITest"> QI test result object </param>
        /// <param name="qIvalidationhelper">used for iteration possibility </param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                QITestResult testresult = new QITestResult("TD_8_2_2 : Verify Configuration packet", 1);
                QITestResult tTerminatecalc = new QITestResult("TD_8_2_2 : Measure T_terminate");
                // Uses the negotiation feedback phase with index argument 1, unlike the
                // Proprietary/4 case, which passes 0.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.NegPhaseFBPkts, 1, 0, MsgType.Unknown);
                if (qIphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.Configuration, 0);
                    if (Illegal_pkt != null)
                    {
                        // No content check here: finding a Config packet in that phase is enough
                        // for PASS.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testresult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        testresult.UpdateTestResult(TestResult.PASS);
                        testresult.UpdateTestDesc("Tester sent CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        qITest.AddTest(testresult, true);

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
                        testresult.UpdateTestDesc("Tester failed to send Configuration packet,Verify the setup and rerun");
                        qITest.AddTest(testresult, true);
                    }
                }
                else
                {
                    // Without that phase, termination is judged in identification using the Config
                    // length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testresult, qIvalidationhelper, MsgType.Configuration.GetMsgLengthfromEnum());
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
            // Waits for one Config packet while the user adjusts the coil.
            StatusMessageElement paused = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Mask, null);
            paused.strReceivedExpData = "Tester sent CFG data packet.";
            paused.strNotreceivedExpData = "Tester yet to send CFG data packet, please adjust the coil!";
            StatusMsgslst.Add(paused);
            return new StatusMessage(StatusMsgslst, 1);
        }
        #endregion
    }
}
