/*
 * Has the tester send one randomly chosen reserved packet in the configuration phase, then checks
 * how the unit under test reacts. ExecuteTestcase picks the packet type into randomPacket and
 * builds the payload from it. If the case is selected, it drives attach and detach, waits for
 * messages and stores one capture in qIvalidationhelpers; the service is started and stopped
 * either way. ValidateTest then reads the first capture and the same randomPacket, so it has to
 * run after ExecuteTestcase on the same instance.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;

using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{    
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_048 : iTestCase
    {
        #region Properties

        
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest and AddStatusMsgs; the First() calls
        /// in those methods need it to hold at least one element.
        /// </summary>
        private List<MsgType> randomPacket = new List<MsgType>();
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

     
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
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion
        #region Constructor
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_048()
        {
            // Takes the tester communication object from QI_TesterCommCfg. The capture list starts
            // empty, and ValidateTest treats an empty list as a failed capture.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Public methods

    /// <summary>
    /// Test call
    /// </summary>
    /// <returns></returns>

    public bool ExecuteTestcase()
        {
            bool bRet = false;
            // Stop_Service at the end runs whether or not the case is selected, so every call here
            // has a matching stop.
            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is the reserved packet's type byte followed directly by the bytes
                // UpdatePayload returns for that type, with no length byte between them.
                var Payload = new List<byte>();
                
                // Asks for one random reserved type; only its first element is used from here on.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                Payload.Add((byte)randomPacket.First());
                Payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));

                ObjComm.StartTestCase_V_1_3(6, CoilType.GRID_COIL, SectionID.Configuration_Phase, false, true, Payload);
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.GRID_COIL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.GRID_COIL, true, true, false);
                // Waits using the status window from AddStatusMsgs, which tells the user whether
                // the reserved packet has been seen yet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one capture is stored per run, and ValidateTest reads it at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.GRID_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bRet;
        }

    /// <summary>
    /// Validating test
    /// </summary>
    /// <returns></returns>
    public bool ValidateTest()
        {
            bool bRet = false;
            // An empty list means no capture was stored, for example because the case was not
            // selected. The overall result is then set to TEST with a re-run hint instead of being
            // validated.
            if(qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
           else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            
            return bRet;
        }

        /// <summary>
        /// Decides up to three sub-results: whether the reserved packet was sent, the
        /// Identification packet and T_terminate. Each is attached to qITest as soon as it is
        /// decided.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;

            try
            {
                var TerminateIllegal_Test = new QITestResult("TD_8_2_6 : Verify Reserved packet", 1);
                var Verify_StatusPass = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                var Terminate_Test = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                // Identify if Illegal packet sent from Tester
                var Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Interrogation, 0, 2);
                // Needs an Interrogation phase found by GetExpectedQIphase with 0 and 2. Without
                // one, the reserved-packet check falls back to ValidateIllegalPacketsTermination,
                // which is given the expected message length of the chosen type.
                if (Phase != null)
                {
                    // Searches that phase for the reserved type chosen in ExecuteTestcase. If it
                    // is not found, only the first sub-result is recorded, as TEST.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, randomPacket.First(), 1);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TerminateIllegal_Test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        TerminateIllegal_Test.UpdateTestResult(TestResult.PASS);
                        TerminateIllegal_Test.UpdateTestDesc("Tester sent Reserved data packet at " +  StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(TerminateIllegal_Test, true);

                        // Identify BSUT responds with IdentificationPacket
                        var iDpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Identification, 1);
                        // The Identification lookup result is passed on even when it is null;
                        // grading a missing packet is left to VerifyIdentificationPacket.
                        ObjComm.objhelper.VerifyIdentificationPacket(Verify_StatusPass, iDpkt, 1);
                        qITest.AddTest(Verify_StatusPass, true);

                        // IdentifyIllegal Packet Termination
                        var fw_coilVtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.WPCC_COIL && x.dStartTime > Illegal_pkt.dStartTime);
                        // T_terminate is measured from the first WPCC_COIL firmware message that
                        // starts after the reserved packet. If there is none, it uses the first
                        // CoilCurrentZero message after it. With neither message, the step fails.
                        if (fw_coilVtg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Terminate_Test, fw_coilVtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            var qi_coilzero = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CoilCurrentZero && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qi_coilzero != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Terminate_Test, qi_coilzero, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                Terminate_Test.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Terminate_Test.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest( Terminate_Test, true);


                    }
                    else
                    {
                        TerminateIllegal_Test.UpdateTestResult(TestResult.TEST);
                        TerminateIllegal_Test.UpdateTestDesc("Tester unable to send Reserved packet, Verify the setup and rerun");
                        qITest.AddTest(TerminateIllegal_Test, true);
                    }

                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TerminateIllegal_Test, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(randomPacket.First()));
                    qITest.AddTest(TerminateIllegal_Test, true);
                }
               
            }
            catch (Exception ex)
            {
                // An exception ends validation and is only logged. Sub-results already added stay
                // on qITest, and bRet is returned unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return bRet;
        }
        /// <summary>
        /// Method to add Status message window information
        /// </summary>

        public StatusMessage AddStatusMsgs()
        {
            var StatusMessages = new List<StatusMessageElement>();
            // The single status entry tracks the reserved packet, using GetEnumDescription to give
            // it a readable name in the prompts.
            var StatusMessage1 = new StatusMessageElement(randomPacket.First(), false, 1);
            StatusMessage1.strReceivedExpData = "Tester sent " + randomPacket.First().GetEnumDescription() + " data packet.";
            StatusMessage1.strNotreceivedExpData = "Tester yet to send " + randomPacket.First().GetEnumDescription() + " data packet, please adjust the coil!";
            StatusMessages.Add(StatusMessage1);

            var statusObj = new StatusMessage(StatusMessages, 1);
            return statusObj;
        }

        #endregion
    }
}
