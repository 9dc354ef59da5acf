/*
 * Runs a compliance sub-test in which the tester sends a random reserved packet from the Service
 * group and then checks that the BSUT stops. ExecuteTestcase stores the drawn type in
 * randomPacket, sends it with its payload, steps the coil out and in, and waits using the prompts
 * from AddStatusMsgs. It then keeps the capture as one QIvalidationhelper. ValidateTest depends on
 * that helper and on randomPacket, so it must follow ExecuteTestcase. It reports whether the
 * packet appeared, then times the stop from an open-coil assertion or else the next M4066 message.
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
    /// Test Case for TD_8_2_2 : No BSUT response to Illegal packets
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_047 : iTestCase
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
        /// _qivalidation 
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set by ExecuteTestcase and read through First() by AddStatusMsgs and ValidateTest, which
        /// would throw if the list were still empty.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();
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
        /// <summary>
        /// Gets or sets the QIvalidationhelpers
        /// </summary>
        /// <value>The  QIvalidationhelpers.</value>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return this._qivalidation; }
            set { this._qivalidation = value; }
        }
        #endregion
        /// <summary>
        /// TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_047  Class
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_047()
        {
            // Get the Tester Communication Configuration
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list here is how ValidateTest() detects that no capture happened, and it
            // then reports INTERR.
            this._qivalidation = new List<QIvalidationhelper>();
        }
        #region ITestCase Methods
        /// <summary>
        /// Executes the Test case of TD_8_2_2 : No BSUT response to Illegal packets.
        /// </summary>        
        /// <returns>bool</returns>
        public bool ExecuteTestcase()
        {
            // Declaration
            bool isSuccess = false;
            // Start the service 
            ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, ModuleHelperTPR.max_test_time);//Max test timeout 5 mins

            // For an unselected test the service is only started and stopped, so the helper list
            // stays empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> data = new List<byte>();
                // Same flow as the ID-group test 046; only the reserved group passed here differs.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket((int)ReservedMsgEnum.Service);
                // The first data byte is the packet type, and UpdatePayload builds the remaining
                // bytes for that same type.
                data.Add((byte)randomPacket.First());
                data.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.C, false, true, data, false);
                // Coil-out is requested before coil-in, and the wait only starts after both.
                ObjComm.Pol_UserInteractions(TestAction.CoilOut, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.CoilIn, CoilType.Primary, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A single helper holds the capture; only index 0 is read later.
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
            // Zero helpers means the capture never ran or was skipped, reported as INTERR with a
            // setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                isSuccess = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload has run, the result object's own TestResult is fed back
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
        /// Builds a packet sub-result and a timing sub-result. A missing packet stops after the
        /// first with INTERR, and a missing Scramble phase hands the check to
        /// ValidateIllegalPacketsTermination_ID. Exceptions are logged and stop further checks
        /// without removing sub-results already added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Declaration
            bool isSuccess = false;
            try
            {
                QITestResult TD_8_2_2_Cfgpkt = new QITestResult("TD_8_2_2 : Verify Reserved packet", 1);
                QITestResult TD_8_2_2_pkt = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double Timing_T_terminate = 0;


                // The reserved packet is expected in the Scramble phase; a null result takes the
                // fallback branch at the end.
                QIPhaseControl qiphase_reservedpkt = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Scramble, 0, 0, MsgType.Unknown);
                if (qiphase_reservedpkt != null)
                {
                    // Looks up the packet type drawn earlier; the comparison relies on
                    // randomPacket still holding that entry.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphase_reservedpkt, randomPacket.First(), 0);
                    if (Illegal_pkt != null)
                    {
                        // Update Mapping, and Timing information in the resex
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_2_2_Cfgpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        TD_8_2_2_Cfgpkt.UpdateTestResult(TestResult.PASS);
                        TD_8_2_2_Cfgpkt.UpdateTestDesc("Tester sent Reserved packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.mS));
                        qITest.AddTest(TD_8_2_2_Cfgpkt);

                        // The first open-coil assertion starting after the reserved packet's start
                        // is preferred as the stop point.
                        AssersionMsg Detach = qIvalidationhelper.FWassersionMsgs.Find(f => f.msgType == MsgType.Adi_Open_Coil_Detected && f.dStartTime > Illegal_pkt.dStartTime);
                        if (Detach != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TD_8_2_2_pkt, Detach, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback stop point: the first M4066 message after the reserved
                            // packet. With neither present, the timing sub-result fails with the
                            // 28 ms text.
                            QIMsg Last_pkt = qIvalidationhelper.qIMsgs.Find(f => f.msgType == MsgType.M4066 && f.dStartTime > Illegal_pkt.dStartTime);
                            if (Last_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TD_8_2_2_pkt, Last_pkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                TD_8_2_2_pkt.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                TD_8_2_2_pkt.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Added whichever of the three timing paths ran.
                        qITest.AddTest(TD_8_2_2_pkt);
                    }
                    else
                    {
                        TD_8_2_2_Cfgpkt.UpdateTestResult(TestResult.INTERR);
                        TD_8_2_2_Cfgpkt.UpdateTestDesc("Tester unable to send Reserved packet,Verify the setup and rerun");
                        qITest.AddTest(TD_8_2_2_Cfgpkt);
                    }
                }
                else
                {
                    // The length looked up for the drawn type is passed so the helper can judge
                    // termination without a Scramble phase; only the packet sub-result is added
                    // here.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(TD_8_2_2_Cfgpkt, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(randomPacket.First()));
                    qITest.AddTest(TD_8_2_2_Cfgpkt);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id to the execution trace.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExecutionTrace, this.testCase.TestId + " --> ValidateTest()" + ex);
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
            // One prompt for the drawn packet, numbered 1, and StatusMessage is given a count of 1
            // to match.
            StatusMessageElement smElement1 = new StatusMessageElement(randomPacket.First(), false, 1);
            smElement1.strReceivedExpData = "Tester sent Reserved packet.";
            smElement1.strNotreceivedExpData = "Tester yet to send Reserved packet, please adjust the coil!";
            elements.Add(smElement1);

            StatusMessage statusMessage = new StatusMessage(elements, 1);

            return statusMessage;
        }
        #endregion
    }
}
