/*
 * Runs an MPP tester sequence on an EPP19 transmitter coil in the negotiation phase with a
 * two-byte override list, records the message stream, and grades how the transmitter reacts to an
 * ill-formed packet sent by the tester. ExecuteTestcase brackets the run between Start_Service and
 * Stop_Service and, when the test is selected, appends one QIvalidationhelper built from the
 * captured messages to qIvalidationhelpers. ValidateTest must run afterwards, because it reads
 * only the first helper in that list and passes it to ValidateSubtest, which adds the subtest
 * results to the test's result object. testCase has to be assigned before either method is called,
 * since both dereference it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using System.Runtime.CompilerServices;
using System.Security;
using System.Linq.Expressions;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Implements iTestCase; the three public properties only wrap the private fields below, so
    /// assigning them replaces the objects that ExecuteTestcase and ValidateTest work on.
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_012 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            { return _qivalidation; }
            set
            { _qivalidation = value; }
        }

        //Local Parameters
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Gets the tester communication object through GetTesterCommCfgObject(false) and starts
        /// with an empty helper list, so ValidateTest reports Error until ExecuteTestcase has added
        /// a capture.
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_012()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The capture steps run only when the result object is flagged as selected, while
        /// Stop_Service runs in either case, so an unselected test still leaves the helper list
        /// empty. Returns false in every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ynReturnValue = false;

            //TC Start
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {                
                CoilType PTxCoil=CoilType.EPP19;
                // The two override bytes are handed to startTestCase_MPP together with the coil
                // and the negotiation-phase selector.
                List<byte> OverRidePing = new List<byte>();
                OverRidePing.Add(0x19);
                OverRidePing.Add(0x09);
                ObjComm.startTestCase_MPP(11, PTxCoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, OverRidePing, 0, 0);
                // Operator prompts come in this order: the phone with coil type MPP_KVZ first,
                // then the phase-rectifier UTX with the transmitter coil.
                ObjComm.Pol_UserInteractions(TestAction.PlacePhone, CoilType.MPP_KVZ, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceUTX_PhaseRectifier, PTxCoil, true, true);
                // Waits for valid messages from the current iFWmsupdateCount with an empty status
                // message. Getupdatedmsgs on the next line then returns the messages that are
                // packed into the helper.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._DIGITAL_PING, PTxCoil));
            }
            //PTX Stop            
            ObjComm.Stop_Service(testCase.TestId);
            return ynReturnValue;
        }



        /// <summary>
        /// With an empty helper list it marks the whole test Error with a rerun hint and never
        /// calls ValidateSubtest. Otherwise, once the subtests are added, the result object's
        /// current TestResult is passed back through UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool isValidated = false;
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");                
            }
            return isValidated;
        }

        /// <summary>
        /// Works through a chain of lookups in which each step needs the one before it: negotiation
        /// phase, injected packet, the end-power-transfer message after it, and no later
        /// power-transfer phase. The first missing link adds an Error subtest and stops there.
        /// ResTest1 is added only when the negotiation phase is missing. Exceptions are logged with
        /// the test id and swallowed, so subtests already added stay on testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ynResult = false;
            try
            {
                QITestResult ResTest1 = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 1);
                QITestResult ResTest2 = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);
                QITestResult ResTest3 = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 3);
                
                // Asks the helper for the negotiation phase keyed by MSG_ILLFORMED. The zero
                // arguments are passed through unchanged.
                QIPhaseControl NegotiatioQIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase,0,0,MsgType.MSG_ILLFORMED);                
                if (NegotiatioQIPhase != null)
                {
                    // Takes the Extended_Control_Error packet from that phase, with argument 1, as
                    // the tester's illegal packet. ResTest2 passes as soon as it is read. A null
                    // packet would throw on the dereference below and end in the catch block.
                    QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(NegotiatioQIPhase,MsgType.Extended_Control_Error, 1);                    
                    ResTest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResTest2,Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime, Units.SECONDS));
                    testobj.AddTest(ResTest2);
                    // List.Find returns the first match, so this is the earliest
                    // end-power-transfer message whose index follows the illegal packet, or null
                    // when there is none.
                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.MSG_ENDPOWERTRANSFER);
                    if (MsgShutdown != null)
                    {
                        // T_terminate is the gap from the end of the illegal packet to the start
                        // of the shutdown message. For example, a stop at 2.500 and a start at
                        // 2.520 give 0.020, which is inside the (0, 0.028] window tested below.
                        var T_terminate = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;

                        // If the helper still reports a PowerTransfer_Begins phase keyed by
                        // Control_Error, ResTest3 is set to Error with the measured gap instead of
                        // being timed.
                        var shutdownQIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTransfer_Begins,0,0, MsgType.Control_Error);
                        if(shutdownQIPhase == null)
                        {
                            if (MsgShutdown.msgType == MsgType.MSG_ENDPOWERTRANSFER)
                            {
                                // A MSG_POWERCONTROLHOLD after the shutdown counts as the re-ping.
                                // A gap in (0, 0.028] passes only when this message is present;
                                // without it the same gap fails with the re-ping text. A gap of
                                // zero or less, or above 0.028, fails with no extra text, and the
                                // gap is mapped to the packet indices in all three cases.
                                var reinitiatePing = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.MSG_POWERCONTROLHOLD);
                                if (T_terminate > 0 && T_terminate <= 0.028 && reinitiatePing != null)
                                {
                                    ResTest3.UpdateTestResult(TestResult.PASS);
                                }
                                else if (T_terminate > 0 && T_terminate <= 0.028 && reinitiatePing == null)
                                {
                                    ResTest3.UpdateTestResult(TestResult.FAIL);
                                    ResTest3.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");
                                }
                                else
                                {
                                    ResTest3.UpdateTestResult(TestResult.FAIL);
                                }
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResTest3, Illegal_Pkt.GlobalPktIndex,Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(T_terminate, Units.MILLI));
                            }
                            else{
                                ResTest3.UpdateTestResult(TestResult.FAIL);
                                ResTest3.UpdateTestDesc("BSUT failed to remove Power Signal");
                            }                            
                            testobj.AddTest(ResTest3);
                        }
                        else
                        {
                            ResTest3.UpdateTestResult(TestResult.Error);
                            ResTest3.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");                            
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResTest3, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(T_terminate, Units.MILLI));
                            testobj.AddTest(ResTest3);
                        }
                    }
                    else
                    {
                        ResTest3.UpdateTestResult(TestResult.Error);
                        ResTest3.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                        testobj.AddTest(ResTest3);
                    }
                    
                }
                else
                {
                    ResTest1.UpdateTestResult(TestResult.Error);
                    ResTest1.UpdateTestDesc("Negotiation phase was not found, verify & rerun");
                    testobj.AddTest(ResTest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateSubtest()" + ex);
            }
            return ynResult;
        }
    }
}
