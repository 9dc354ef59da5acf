/*
 * Checks T_Start, the timing from the tester's M113 packet, which the prompts call the
 * Identification packet, to its M81 Configuration packet. ExecuteTestcase starts the tester with
 * no extra packet data, steps the coil out and in, waits with prompts for both packets, and stores
 * the capture as one QIvalidationhelper. ValidateTest then reads that helper, finds both packets
 * in the Scramble phase, and records whether M81 was sent. It passes both packets to
 * validateTimingbetweenMsgs to judge T_Start. No random packet is drawn, so the helper list is the
 * only state passed from execution to validation.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test Case for TD_8_2_3 : T_Start timing between Identification and Configuration 
    /// </summary>
    class TD_8_2_3_TEST_PTX_CPX_CFG_S02_TIM_001 : iTestCase
    {
        #region Declarations
        /// <summary>
        /// m_ObjComm 
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// testObj 
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read at index 0 by ValidateTest(); an empty list leads to
        /// INTERR.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Gets current Test Case details (id, description)
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }
        /// <summary>
        /// Gets or sets the object to Testers Comm Cfg.
        /// </summary>
        /// <value>The object to Testers Comm Cfg.</value>
        public QI_TesterCommCfg ObjComm
        {
            get { return this.m_ObjComm; }
            set { this.m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return this._qivalidation; }
            set { this._qivalidation = value; }
        }
        #endregion
        /// <summary>
        /// TD_8_2_3_TEST_PTX_CPX_CFG_S02_TIM_001  Class
        /// </summary>
        public TD_8_2_3_TEST_PTX_CPX_CFG_S02_TIM_001()
        {
            // Get the Tester Communication Configuration
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so that a skipped or missing capture shows up as a zero count.
            this._qivalidation = new List<QIvalidationhelper>();
        }
        #region ITestCase Methods
        /// <summary>
        /// Executes the Test case of TD_8_2_3 : T_Start timing between Identification and Configuration.
        /// </summary>        
        /// <returns>bool</returns>
        public bool ExecuteTestcase()
        {
            // Declaration
            bool isSuccess = false;
            // Start the service 
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 223);

            // An unselected test only starts and stops the service and leaves the helper list
            // empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Passes null as the packet data, because this test sends no reserved or custom
                // packet.
                ObjComm.StartTestCase_V_1_3(3, CoilType.Primary, SectionID.C, false, true, null, false);
                ObjComm.Pol_UserInteractions(TestAction.CoilOut, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.CoilIn, CoilType.Primary, true, true, false);
                // The wait uses the M113 and M81 prompts built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The whole capture goes into a single helper, which validation reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_CPx_Comp_Main, CoilType.Primary));
            }
            // Stop the service 
            ObjComm.Stop_Service(this.testCase.TestId.ToString(), null, false);
            return isSuccess;
        }
        /// <summary>
        /// Validates the Test
        /// </summary>
        /// <returns>bool</returns>
        public bool ValidateTest()
        {
            // Declaration
            bool isSuccess = false;
            // Without a helper the result is INTERR with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                isSuccess = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results are in, the result object's own TestResult is passed back
                // through UpdateTestResult.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.INTERR);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            // Returns
            return isSuccess;
        }
        /// <summary>
        /// Adds a Configuration-packet sub-result and a T_Start sub-result to qITest. If the
        /// Scramble phase is missing, only the first is added, as FAIL. Exceptions are logged with
        /// the test id, and sub-results added before them remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            try
            {
                QITestResult IDTiming = new QITestResult("TD_8_2_3 : Verify Configuration packet", 1);
                QITestResult T_Start = new QITestResult("TD_8_2_3 : Verify T_Start", 2);
                //Get the Scramble Phase
                QIPhaseControl qiphase_Id = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Scramble, 0, 2, MsgType.Unknown);
                //Find the Id and cfg packet to verify the timing
                if (qiphase_Id != null)
                {
                    // Both packets are looked up before any null check, and only cfg_pkt is
                    // tested. Id_pkt can be null even when cfg_pkt was found, and both go to the
                    // timing check as they are.
                    QIMsg Id_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase_Id, MsgType.M113, 1);
                    QIMsg cfg_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase_Id, MsgType.M81, 1);
                    // A found M81 packet passes this sub-result and maps its index and timing into
                    // the results.
                    if (cfg_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(IDTiming, cfg_pkt.GlobalPktIndex, cfg_pkt.dStartTime, cfg_pkt.dStopTime);
                        IDTiming.UpdateTestResult(TestResult.PASS);
                        IDTiming.UpdateTestDesc("Tester send Configuration packet at " + StaticHelpers.FormatTime(cfg_pkt.dStartTime, Units.mS));
                        qITest.AddTest(IDTiming);
                    }
                    else
                    {
                        // A missing Configuration packet is a FAIL here, not INTERR as in the
                        // reserved-packet tests.
                        IDTiming.UpdateTestResult(TestResult.FAIL);
                        IDTiming.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun");
                        qITest.AddTest(IDTiming);
                    }
                    //validate the T_start timing
                    ObjComm.objhelper.validateTimingbetweenMsgs(T_Start, Id_pkt, cfg_pkt, 0.0219, true, 0.0001, false);
                    qITest.AddTest(T_Start);
                }
                else
                {
                    // Without a Scramble phase, neither packet can be located and no T_Start
                    // result is produced.
                    IDTiming.UpdateTestResult(TestResult.FAIL);
                    IDTiming.UpdateTestDesc("Tester unable to send CFG packet,Verify the setup and re run");
                    qITest.AddTest(IDTiming);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExecutionTrace, this.testCase.TestId + "--> ValidateTest()" + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Adding status messages to the Status window, displays only the important messages at that phase
        /// </summary>
        /// <returns> Returns the Phases and Receving time </returns>   
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            // Prompts for M113 and M81, numbered 1 and 2 in the order the packets are expected;
            // the count of 2 given to StatusMessage matches.
            StatusMessageElement smElement1 = new StatusMessageElement(MsgType.M113, false, 1);
            smElement1.strReceivedExpData = "Tester sent Identification data packet.";
            smElement1.strNotreceivedExpData = "Tester yet to send Identification data packet, please adjust the coil!";
            elements.Add(smElement1);
            StatusMessageElement smElement2 = new StatusMessageElement(MsgType.M81, false, 2);
            smElement2.strReceivedExpData = "Tester sent configuration data packet.";
            smElement2.strNotreceivedExpData = "Tester yet to send configuration data packet, please adjust the coil!";
            elements.Add(smElement2);

            StatusMessage statusMessage = new StatusMessage(elements, 2);

            return statusMessage;
        }
        #endregion
    }
}
