/*
 * Runs the TD_1_11_15 illegal packet check with Simultaneous_Auxilory_Data_Control as the injected
 * packet type. ExecuteTestcase runs one tester session and stores its trace. ValidateTest then
 * grades the first stored trace, or reports NA if no trace was stored. Here, one lookup of the
 * negotiation phase, keyed on the illegal packet type, serves as both the negotiation check and
 * the packet check. After that, the first PRU_Static message is timed and a following analog ping
 * is required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// testCase must be assigned before either ExecuteTestcase or ValidateTest runs, because each
    /// reads its TestId or TestResultObject.
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_006 : iTestCase
    {
        /// <summary>
        /// A single constant keys both the negotiation phase lookup and the packet lookup, so
        /// changing it changes both searches.
        /// </summary>
        private const MsgType Illegal_Pkt_MsgType = MsgType.Simultaneous_Auxilory_Data_Control;

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds the captured trace here, and ValidateTest checks the count and
        /// grades element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// This TestCase determines complineace of the PTx to comply with Illegal packet NE 
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_006()
        {
            // Tester access for the whole class comes from GetTesterCommCfgObject.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bResult = false;
            // Start_Service and Stop_Service run even for an unselected test, but no trace is
            // stored in that case, so validation then reports NA.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType currentcoil = CoilType.PRIMARY_COIL;
                // This byte pair is handed unchanged to startTestCase_MPP.
                List<byte> config_Array_Target = new List<byte>()
                {
                    0x48,
                    0x00
                };
                ObjComm.startTestCase_MPP((int)FullLoadFlag.PTX_Full_Load, currentcoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, config_Array_Target);
                // The serial coil is set up before the primary coil is started.
                ObjComm.Pol_UserInteractions(TestAction.SETUP, CoilType.SERIAL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.START, currentcoil, true, true);
                // The messages are read only after this wait call.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Bundles the trace with TD_1_11_15 and the coil, giving ValidateSubtest its
                // QIPhaseControl and qIMsgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TABLE_1_11_15, currentcoil));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;

            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bResult;
        }

        /// <summary>
        /// This function determines the compliance of Test case MPP_PTX_CPX_NEG_ILLEGAL_PACKET_006 
        /// Subtest 2 : "Verify illegal packet";
        /// Subtest 3 : "Verify timing of voltage drop from Illegal to shutdown packet" ;
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QIPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bResult = false;
            try
            {
                // No negotiation subtest is created here; only subtests 2 and 3 can reach testobj.
                QITestResult testlet_Ill_Pkt = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);
                QITestResult testlet_shut_Check = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 3);

                // Passes the illegal packet type instead of PTx_Digital_Ping, so the phase is
                // found only if it carries that packet.
                QIPhaseControl Phase_neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, Illegal_Pkt_MsgType);

                // Check for Negotiation;

                if (Phase_neg != null)
                {
                    // The packet is taken from the same negotiation phase, not from a separate
                    // phase lookup.
                    QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Phase_neg, Illegal_Pkt_MsgType, 1);

                    testlet_Ill_Pkt.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testlet_Ill_Pkt, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime));
                    testobj.AddTest(testlet_Ill_Pkt);

                    /* Check Detach or End Power Transfer Sent here */
                    /* If you do not find a change in voltage within time, also confirm if shutdown packet was sent, if yes report fail */
                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => (x.iMsgInd > Illegal_Pkt.iMsgInd) && (x.msgType == MsgType.PRU_Static));
                    if (MsgShutdown != null)
                    {
                        // The gap runs from the packet stop to the shutdown start; 3.100 to 3.125
                        // gives 0.025.
                        double Del_t = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;

                        /* Check if that should be Continued further : Meaning there is NO matching end and detach phase  */
                        QIPhaseControl Phase_End = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.End, 0, 0, MsgType.End_Power_Transfer);

                        if (Phase_End == null)
                        {
                            // if message is detach, it should be follwed by REPing as per FW generated messages
                            if (MsgShutdown.msgType == MsgType.PRU_Static)
                            {
                                QIMsg MsgDett = QIPktData.qIMsgs.Find(x => (x.iMsgInd > MsgShutdown.iMsgInd) && (x.msgType == MsgType.PTx_Analog_Ping));

                                // A gap of 0.025 with a later analog ping passes. The same gap
                                // without a ping fails with the re-ping text. A gap at or below 0,
                                // or above 28e-3, fails with no description.
                                if (Del_t > 0 && Del_t <= 28e-3 && MsgDett != null)
                                {
                                    testlet_shut_Check.UpdateTestResult(TestResult.PASS);
                                }
                                else if (Del_t > 0 && Del_t <= 28e-3 && MsgDett == null)
                                {
                                    testlet_shut_Check.UpdateTestResult(TestResult.FAIL);
                                    testlet_shut_Check.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");
                                }
                                else
                                    testlet_shut_Check.UpdateTestResult(TestResult.FAIL);

                                // The gap is mapped for both outcomes.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testlet_shut_Check, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime,
                                    "Measured T_terminate is " + StaticHelpers.FormatTime(Del_t, Units.NANO_SECONDS));
                            }
                            else
                            {
                                testlet_shut_Check.UpdateTestResult(TestResult.FAIL);
                                testlet_shut_Check.UpdateTestDesc("BSUT failed to remove Power Signal");

                            }
                            testobj.AddTest(testlet_shut_Check);
                        }
                        else
                        {
                            testlet_shut_Check.UpdateTestResult(TestResult.NA);
                            testlet_shut_Check.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testlet_shut_Check, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime,
                                "Measured T_terminate is " + StaticHelpers.FormatTime(Del_t, Units.NANO_SECONDS));

                            testobj.AddTest(testlet_shut_Check);
                        }

                    }
                    else
                    {
                        // When no PRU_Static message follows the packet, subtest 3 is set to NA.
                        testlet_shut_Check.UpdateTestResult(TestResult.NA);
                        testlet_shut_Check.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                        testobj.AddTest(testlet_shut_Check);
                    }
                }
                else
                {
                    // A missing phase is reported as a missing illegal packet on subtest 2.
                    testlet_Ill_Pkt.UpdateTestResult(TestResult.NA);
                    testlet_Ill_Pkt.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                    testobj.AddTest(testlet_Ill_Pkt);
                }

            }
            catch (Exception gex)
            {
                // The exception is logged and swallowed, and the subtests added before it remain
                // in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + gex);
            }

            return bResult;
        }
    }
}
