/*
 * Checks how a transmitter responds to an injected illegal packet under the TD_1_11_15 table.
 * ExecuteTestcase runs a configured tester session and stores the captured trace in the helper
 * list. ValidateTest must run after it: it grades only the first stored trace, and it marks the
 * test NA when the list is empty. ValidateSubtest finds the negotiation phase, then the
 * CEPD_Temperature_Event packet in a power transfer phase, then the first PRU_Static message after
 * that packet. It grades the gap between the packet and that message, and whether an analog ping
 * follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// The caller must set testCase before calling ExecuteTestcase or ValidateTest, because both
    /// read its test id and its result object.
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_004 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase fills this list and ValidateTest reads it; an empty list means no trace
        /// was captured.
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
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_004()
        {
            // The tester object comes from GetTesterCommCfgObject rather than being constructed
            // here, and every tester call and phase lookup goes through it.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run even when the test is not selected. Only
        /// a selected test drives the session and stores a trace, so an unselected test later
        /// validates as NA.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType currentcoil = CoilType.PRIMARY_COIL;
                // These two configuration bytes are passed unchanged to startTestCase_MPP; ILL_005
                // and ILL_006 pass different pairs.
                List<byte> config_Array_Target = new List<byte>()
                {
                    0x09,
                    0x10
                };
                ObjComm.startTestCase_MPP((int)FullLoadFlag.PTX_Full_Load, currentcoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, config_Array_Target);
                // Setup is issued on the serial coil before start is issued on the primary coil.
                ObjComm.Pol_UserInteractions(TestAction.SETUP, CoilType.SERIAL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.START, currentcoil, true, true);
                // This call comes before Getupdatedmsgs, so the trace is read only after the wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the captured messages with the TD_1_11_15 id and the coil; ValidateSubtest
                // reads the wrapper's QIPhaseControl and qIMsgs.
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
                // Once the subtests are added, the result object's current TestResult is passed
                // back through UpdateTestResult.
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
        /// This function determines the compliance of Test case MPP_PTX_CPX_NEG_ILLEGAL_Ping_004 
        /// Subtest 1 : "Verify PTx entering Negotiation Phase";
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
                // All three subtests are built up front, but each is added to testobj only on its
                // own path. Subtest 1 is added only when the negotiation phase is missing, and
                // subtest 3 only once the illegal packet has been found.
                QITestResult testlet_neg_Check = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 1);
                QITestResult testlet_Ill_Pkt = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);
                QITestResult testlet_shut_Check = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 3);

                QIPhaseControl Phase_neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PTx_Digital_Ping);

                // Check for Negotiation;

                if (Phase_neg != null)
                {
                    // Passes Phase_neg.index where the negotiation lookup passed 0, so this power
                    // transfer phase is sought relative to the negotiation phase found above.
                    QIPhaseControl Illegal_Pkt_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Phase_neg.index, 0, MsgType.CEPD_Temperature_Event);
                    if (Illegal_Pkt_Phase != null)
                    {
                        QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Illegal_Pkt_Phase, MsgType.CEPD_Temperature_Event, 1);

                        testlet_Ill_Pkt.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testlet_Ill_Pkt, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime));
                        testobj.AddTest(testlet_Ill_Pkt);

                        /* Check Detach or End Power Transfer Sent here */
                        /* If you do not find a change in voltage within time, also confirm if shutdown packet was sent, if yes report fail */
                        QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => (x.iMsgInd > Illegal_Pkt.iMsgInd) && (x.msgType == MsgType.PRU_Static));
                        if(MsgShutdown != null)
                        {
                            // The gap runs from the end of the illegal packet to the start of the
                            // shutdown message; a stop of 2.500 and a start of 2.520 give 0.020.
                            double Del_t = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;

                            /* Check if that should be Continued further : Meaning there is NO matching end and detach phase  */
                            QIPhaseControl Phase_End = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.End, 0, 0, MsgType.End_Power_Transfer);

                            if (Phase_End == null)
                            {
                                // if message is detach, it should be follwed by REPing as per FW generated messages
                                if (MsgShutdown.msgType == MsgType.PRU_Static)
                                {
                                    QIMsg MsgDett = QIPktData.qIMsgs.Find(x => (x.iMsgInd > MsgShutdown.iMsgInd) && (x.msgType == MsgType.PTx_Analog_Ping));

                                    // The window is above 0 and at most 28e-3. A gap of 0.020 with
                                    // a later analog ping passes; 0.020 without one fails with the
                                    // re-ping text; 0.030 or a negative gap fails with no
                                    // description.
                                    if (Del_t > 0 && Del_t <= 28e-3 && MsgDett!=null)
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

                                    // The timing span is mapped on pass and on fail alike, so the
                                    // report shows the measured gap either way.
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
                                // When an End_Power_Transfer phase is present, subtest 3 is set to
                                // NA, but the measured gap is still mapped into it.
                                testlet_shut_Check.UpdateTestResult(TestResult.NA);
                                testlet_shut_Check.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testlet_shut_Check, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime,
                                    "Measured T_terminate is " + StaticHelpers.FormatTime(Del_t, Units.NANO_SECONDS));

                                testobj.AddTest(testlet_shut_Check);
                            }

                        }
                        else
                        {
                            testlet_shut_Check.UpdateTestResult(TestResult.NA);
                            testlet_shut_Check.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                            testobj.AddTest(testlet_shut_Check);
                        }

                    }
                    else
                    {
                        // Without the power transfer phase, subtest 2 is set to NA and subtest 3
                        // is never added.
                        testlet_Ill_Pkt.UpdateTestResult(TestResult.NA);
                        testlet_Ill_Pkt.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                        testobj.AddTest(testlet_Ill_Pkt);
                    }
                }
                else
                {
                    testlet_neg_Check.UpdateTestResult(TestResult.NA);
                    testlet_neg_Check.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(testlet_neg_Check);
                }

            }
            catch (Exception gex)
            {
                // Exceptions are logged with the test id and then swallowed, so testobj keeps only
                // the subtests added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + gex);
            }

            return bResult;
        }
    }
}
