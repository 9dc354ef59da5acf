using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case that sends one randomly chosen reserved packet during the CFG phase and checks the
    /// Identification Ext bit and the termination time. The packet is picked at run time, so it can
    /// differ from one execution to the next.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_047 : iTestCase
    {
        #region Declarations
        //Object creation for the class which handles all the comms for PRx - CPx models
      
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
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set by ExecuteTestcase and read again by ValidateTest and AddStatusMsgs. Until
        /// ExecuteTestcase has run on a selected test it stays empty, and First() would then throw.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();

        #endregion
        #region Constructor
        /// <summary>
        ///Class default Constructor
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_047()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Test Methods

        /// <summary>
        /// In ExecuteTestcase() start the Monitor service.
        /// In case the test is selected:
        /// Pick a random reserved packet and build its message with payload
        /// Start the test case with that message on the PTx coil
        /// Apply continuous pulse and stop the test case
        /// Wait for the status messages
        /// Allocate memory for the validation helper
        /// Stop Monitor service
        /// </summary>
        /// <returns></returns>
        /// 
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // The monitor service is started even when the test is not selected, so Stop_Service
            // below always has a matching start.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {      
                List<byte> Message = new List<byte>();
                // Only one packet is requested, so only First() is used from here on. ValidateTest
                // must search for this same type.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                // The type byte goes first, and the payload built for that same type follows it.
                Message.Add((byte)randomPacket.First());
                Message.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx_PTU1, SectionID.Communication, false, true, Message);
                ObjComm.Pol_UserInteractions(TestAction.ContinuousPulse, CoilType.PTx_PTU1, true);
                ObjComm.Pol_UserInteractions(TestAction.TestCaseStop, CoilType.PTx_PTU1, true);
                // This blocks until the status message for the reserved packet is seen or the one
                // minute delay runs out. AddStatusMsgs reads randomPacket, so this must come after
                // it is set.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Whatever was captured is stored even if the wait timed out. Validation then
                // decides whether the capture is usable.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Illegal, CoilType.PTx_PTU1));
            }          
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // This always returns false. The outcome is carried by the test result object instead.
            return ret;
        }
        /// <summary>
        /// In ValidateTest() call the validate test function 
        /// for the first validation helper created in ExecuteTestcase function.
        /// Update the test result afterwards.
        /// If no validation helper created update test result accordingly.
        /// </summary>
        /// <returns></returns>
        /// 
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated. The helper list is never cleared here, so a
                // repeated execution appends a helper that is then ignored.
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Whatever result the step updates left on the object is written back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.InconclusiveProcedural);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ret;
        }
        /// <summary>
        /// Testcase validation method
        /// TestSteps:
        /// Get the CFG Phase from the validation helper
        /// Get the reserved packet sent by the tester from the phase
        /// Verify the Ext bit field of the Identification packet
        /// Measure T_terminate from the Collision assertion, or else from the QI Assertion message
        /// If no CFG phase is found, validate the termination from the captured messages
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        /// 
        #region Validation/Diplay related methods
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                {
                    QITestResult Steps = new QITestResult("TD_8_2_6 : Verify Reserved packet", 1);
                    QITestResult Steps1 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                    QITestResult Steps2 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                    // Looks up the CFG phase in the captured phases. When none is found, the
                    // fallback branch below judges termination from the raw captured messages.
                    QIPhaseControl Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2);
                    if (Phase != null)
                    {
                        // Searches only inside the CFG phase for the packet type that was actually
                        // sent.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, randomPacket.First(), 1);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Steps, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            Steps.UpdateTestResult(TestResult.PASS);
                            Steps.UpdateTestDesc("Tester sent Reserved data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.SECONDS));
                            qITest.AddTest(Steps);
                            //Validate Ext field of Identificaiton packet
                            QIMsg IDpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase, MsgType.Identification, 1);
                           ObjComm.objhelper.VerifyIdentificationPacket(Steps1, IDpkt);
                            qITest.AddTest(Steps1);


                            //Add AssersionMsg
                            AssersionMsg Collision_assertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == (MsgType.Collision) && x.dStartTime > Illegal_pkt.dStartTime);
                            // The coil voltage measurement from a firmware Collision assertion
                            // takes priority over the protocol Assertion message.
                            if (Collision_assertion != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(Steps2, Collision_assertion,Illegal_pkt,ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                QIMsg QI_Assertion = qIvalidationhelper.qIMsgs.Find(x => x.msgType == (MsgType.Assertion) && x.dStartTime > Illegal_pkt.dStartTime);
                                if (QI_Assertion != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(Steps2, QI_Assertion, Illegal_pkt,ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // With neither assertion found after the packet, detachment is
                                    // treated as never happening, and the step fails instead of
                                    // being left inconclusive.
                                    Steps2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    Steps2.UpdateTestResult(TestResult.FailOther);
                                }
                            }

                        
                            qITest.AddTest(Steps2);
                        }
                        else
                        {
                            Steps.UpdateTestResult(TestResult.InconclusiveProcedural);
                            Steps.UpdateTestDesc("Tester unable to send Reserved packet, Verify the setup and rerun");
                            qITest.AddTest(Steps);
                        }
                    }
                    else
                    {

                        // Without a CFG phase, only step 1 is recorded. It is given the expected
                        // length of the sent packet type so the termination can be judged from the
                        // captured messages.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(Steps, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(randomPacket.First()));      
                            qITest.AddTest(Steps);
                        }


                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }

            return ret;
        }



        #region TestStepConfigurationFunctions
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
            // The status wait looks for the same reserved type that ExecuteTestcase sent.
            StatusMessageElement Message = new StatusMessageElement(randomPacket.First(), false,1);
            Message.strReceivedExpData = "Tester sent Reserved data packet.";
            Message.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";
            messageElements.Add(Message);
            return new StatusMessage(messageElements,1);
        }
        #endregion
        #endregion
        #endregion
    }
}
