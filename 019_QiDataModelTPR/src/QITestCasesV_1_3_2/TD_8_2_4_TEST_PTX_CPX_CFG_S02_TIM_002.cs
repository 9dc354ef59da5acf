/*
 * Measures how long the BSUT takes to stop after the tester's M113 Identification packet, against
 * a 53 ms limit on T_next + T_terminate. ExecuteTestcase starts the tester with no packet data,
 * steps the coil out and back in, waits with prompts for M113 and M81, and stores the capture as
 * one QIvalidationhelper. ValidateTest reads that helper to locate the Identification packet,
 * stepping back from a Data phase when the capture contains Data messages. It then takes the stop
 * time from an open-coil assertion or an M4066 packet in the following Post phase and compares the
 * gap with 0.053.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test Case for TD_8_2_4 : Time from Identification packets to PRU zeroed ready for a new Power Transfer
    /// </summary>
    class TD_8_2_4_TEST_PTX_CPX_CFG_S02_TIM_002 : iTestCase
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
        /// Filled by ExecuteTestcase; ValidateTest() reads index 0 and reports INTERR when the list
        /// is empty.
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
        /// TD_8_2_4_TEST_PTX_CPX_CFG_S02_TIM_002  Class
        /// </summary>
        public TD_8_2_4_TEST_PTX_CPX_CFG_S02_TIM_002()
        {
            // Get the Tester Communication Configuration
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty, so a skipped capture is seen as a count of zero.
            this._qivalidation = new List<QIvalidationhelper>();
        }
        #region ITestCase Methods
        /// <summary>
        /// Executes the Test case of TD_8_2_4 : Time from Identification packets to PRU zeroed ready for a new Power Transfer.
        /// </summary>        
        /// <returns>bool</returns>
        public bool ExecuteTestcase()
        {
            // Declaration
            bool isSuccess = false;
            // Start the service 
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 223);

            // An unselected test only starts and stops the service.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Null packet data, because this test uses the tester's normal packets and sends
                // nothing extra.
                ObjComm.StartTestCase_V_1_3(4, CoilType.Primary, SectionID.C, false, true, null, false);
                ObjComm.Pol_UserInteractions(TestAction.CoilOut, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.CoilIn, CoilType.Primary, true, true, false);
                // Waits with the two prompts from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture becomes the single helper that validation reads.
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
            // No helper means no capture, so the result is INTERR with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                isSuccess = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the sub-results are added, the result object's own TestResult is passed
                // back through UpdateTestResult.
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
        /// Adds an Identification sub-result and, when that packet is found, a T_total sub-result
        /// to qITest. A missing Post phase or M4066 packet returns early with a FAIL. A missing
        /// Identification packet or phase gives INTERR and no timing result. Exceptions are logged
        /// with the test id and end validation.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            try
            {
                QITestResult qITest_IDTiming = new QITestResult("TD_8_2_4 : Verify Identification packet", 1);
                QITestResult qITest_T_total = new QITestResult("TD_8_2_4 : Measure T_next + T_terminate", 2);
                List<QIMsg> qIMsgs_TTotal = new List<QIMsg>();
                double Timing_TTOtal = 0;

                QIMsg LastMsgBeforeDetach = null;
                Phase_Type ExpPhase_Type = Phase_Type.Scramble;
                // If any Data message exists anywhere in the capture, the phase search targets a
                // Data phase instead of a Scramble phase.
                QIMsg Data = qIvalidationhelper.qIMsgs.Find(f => f.msgType == MsgType.Data);
                if (Data != null)
                    ExpPhase_Type = Phase_Type.Data;
                // A null result here means neither the Identification nor the timing sub-result
                // can be measured, which is handled in the final else.
                QIPhaseControl qiphase_Id = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, ExpPhase_Type, 0, 1, MsgType.Unknown);

                //Get the Identification packet                    
                if (qiphase_Id != null)
                {
                    // With Data present, qiphase_Id is replaced by the previous Scramble phase
                    // before that Data phase's index. This replacement is where M113 is searched,
                    // and its index is also the start point of the Post search below.
                    if (Data != null)
                        qiphase_Id = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Scramble, qiphase_Id.index);
                    QIMsg Id_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase_Id, MsgType.M113, 1);
                    if (Id_pkt != null)
                    {
                        // Update Mapping, and Timing information in the resex
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_IDTiming, Id_pkt.GlobalPktIndex, Id_pkt.dStartTime, Id_pkt.dStopTime);
                        qITest_IDTiming.UpdateTestResult(TestResult.PASS);
                        qITest_IDTiming.UpdateTestDesc("Tester sent Identification packet at " + StaticHelpers.FormatTime(Id_pkt.dStartTime, Units.mS));
                        qITest.AddTest(qITest_IDTiming);

                        // The first open-coil assertion starting after the Identification packet's
                        // start is preferred as the stop time, while the gap is measured from the
                        // packet's stop time.
                        AssersionMsg Detach = qIvalidationhelper.FWassersionMsgs.Find(f => f.msgType == MsgType.Adi_Open_Coil_Detected && f.dStartTime > Id_pkt.dStartTime);
                        if (Detach != null)
                        {
                            // Example: if Id_pkt stops at 2.100 and the assertion starts at 2.140,
                            // the gap is 0.040, which passes the 0.053 check below.
                            Timing_TTOtal = (Detach.dStartTime - Id_pkt.dStopTime);
                        }
                        else
                        {
                            // Used only without an assertion: looks for a Post phase from the
                            // Identification phase's index, and takes the M4066 packet in it as
                            // the stop time.
                            QIPhaseControl qiphase_reservedpkt = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Post, qiphase_Id.index, 1, MsgType.Unknown);
                            if (qiphase_reservedpkt != null)
                            {
                                QIMsg Reserved = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase_reservedpkt, MsgType.M4066, 1);
                                // A missing packet is reported the same way as a missing Post phase.
                                if (Reserved == null)
                                {
                                    qITest_T_total.UpdateTestResult(TestResult.FAIL);
                                    qITest_T_total.UpdateTestDesc("BSUT failed to detach, T_next + T_terminate > 53ms");
                                    qITest.AddTest(qITest_T_total);
                                    // Returning here skips the measured-time block below, so no
                                    // "Measured T_total" text is written.
                                    return isSuccess;
                                }
                                // Same subtraction as the assertion path: the M4066 start time
                                // minus the Identification packet's stop time.
                                Timing_TTOtal = (Reserved.dStartTime - Id_pkt.dStopTime);
                            }
                            else
                            {
                                qITest_T_total.UpdateTestResult(TestResult.FAIL);
                                qITest_T_total.UpdateTestDesc("BSUT failed to detach, T_next + T_terminate > 53ms");
                                qITest.AddTest(qITest_T_total);
                                return isSuccess;
                            }
                        }

                        // The limit is inclusive in seconds, shown as milliseconds: 0.053 passes
                        // and 0.0531 fails.
                        if (Timing_TTOtal <= 0.053)
                            qITest_T_total.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_T_total.UpdateTestResult(TestResult.FAIL);
                        // The measured value and limit are written for both PASS and FAIL.
                        qITest_T_total.UpdateTestDesc("Measured T_total = " + StaticHelpers.FormatTime(Timing_TTOtal, Units.mS) + " Limits <=53 mS");
                        qITest.AddTest(qITest_T_total);
                    }
                    else
                    {
                        // Without an Identification packet, nothing can be timed, so only an
                        // INTERR sub-result is added.
                        qITest_IDTiming.UpdateTestResult(TestResult.INTERR);
                        qITest_IDTiming.UpdateTestDesc("Tester failed to send Identification packet, Verify the setup and rerun");
                        qITest.AddTest(qITest_IDTiming);
                    }
                }
                else
                {
                    // Reached when the search at the top finds no phase; reported the same way as
                    // a missing packet.
                    qITest_IDTiming.UpdateTestResult(TestResult.INTERR);
                    qITest_IDTiming.UpdateTestDesc("Tester failed to send Identification packet,Verify the set and re run");
                    qITest.AddTest(qITest_IDTiming);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id, and any sub-results already added are
                // kept.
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
            // The wait in ExecuteTestcase is given prompts for both M113 and M81, numbered 1 and
            // 2, and StatusMessage gets a matching count of 2.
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
