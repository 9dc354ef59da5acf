/*
 * Runs an MPP negotiation test in which the tester is told to send an illegal packet, then
 * measures how soon a Shutdown message follows it and checks for a later Set_Power message.
 * ExecuteTestcase passes a two-byte instruction list to startTestCase_MPP, drives the connect and
 * place prompts, and stores the capture. ValidateTest, run afterwards, hands the first capture to
 * ValidateSubtest. That method finds the negotiation phase, the ping phase after it and the
 * Unknown-type packet in that phase, then grades the gap from that packet's stop time to the next
 * Shutdown message.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Numerics;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var ret = false;


            ObjComm.Start_Service(testCase.TestId);
       
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.A31;
  
                // The first byte is the MPP_TestCase_Type value Illegal_Packet_Upon_Entry and the
                // second is 0x09; the list goes to the tester unchanged.
                var Illegal_Packet = new List<byte>
                    {
                        (byte)MPP_TestCase_Type.Illegal_Packet_Upon_Entry,
                        0x09,                        
                    };

                ObjComm.startTestCase_MPP(Convert.ToByte(MPPProtocol.MPP_PTx_CPx_NEG_ILL), coilType, (MPP_TestCase_Phase)MPP_TestCase_Phase.Normal_MPP,true,true, Illegal_Packet);
                ObjComm.Pol_UserInteractions(TestAction.Connect, Config.PsType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true);                
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Only a selected run stores a capture; without one, ValidateTest reports NA.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Pos, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            if (_qivalidation.Count > 0)
            {
                // Only element 0 is validated, even if later runs appended more captures.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }
        /// <summary>
        /// START: TD_1_11_15
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
#region Variable initializing
                // Negotiation_Entry_Verification is added only when the negotiation phase is
                // missing, and then only as NA.
                var Negotiation_Entry_Verification = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 1);
                var Illegal_Packet_Verification = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);
                var T_terminate = new QITestResult("TD_1_11_15 : Tester removed Power signal and proceed to Ping Phase", 3);
                #endregion

                #region Phase extracting
                // Uses the helper's default search arguments; a null result ends validation with
                // one NA subtest.
                var Negotiation_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                #endregion
                if (Negotiation_Phase != null)
                {
                   
                    // The ping phase is looked up relative to the negotiation phase's index, and
                    // the illegal packet is taken from that ping phase.
                    var Recovery_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, Negotiation_Phase.index, 0, MsgType.Unknown, 0);
                   
                    if (Recovery_Phase != null)
                    {
                        // If no Unknown-type packet comes back here, the dereferences below throw
                        // and the catch block only logs it, so no subtest is added.
                        var Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Recovery_Phase,MsgType.Unknown,1);
                        // Illegal_Packet_Verification passes once the ping phase and the packet
                        // lookup have been reached; its contents are not inspected.
                        Illegal_Packet_Verification.UpdateTestResult(TestResult.PASS);

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Illegal_Packet_Verification, Illegal_Pkt, "Tester Initiated Illegal packet at " + Illegal_Pkt.dStartTime.FormatTime(Units.TimeMs));

                        testobj.AddTest(Illegal_Packet_Verification);

                        // List.Find returns the first Shutdown message with a larger iMsgInd than
                        // the illegal packet, or null, which reports T_terminate as NA.
                        var MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.Shutdown);
                        
                        if (MsgShutdown != null)
                        {                            
                            // Example: a packet stopping at 1.000 and a Shutdown starting at 1.020
                            // give 0.020, inside the limit checked below.
                            var Data_Tterminate = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;
                            // T_terminate is graded only when no Connection phase with a
                            // Digital_Ping message is found from index 0; otherwise it is NA,
                            // although the measured gap is still mapped.
                            var Connection_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Connection, 0, 0, MsgType.Digital_Ping, 0);

                            if (Connection_Phase == null)
                            {

                                // Looks for the first Set_Power message whose index is after the
                                // Shutdown, across the whole capture.
                                var MsgSetPower = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.Set_Power);

                                // PASS needs a gap above 0 and at most 0.028 plus a later
                                // Set_Power; the same gap without Set_Power is a FAIL with a
                                // description; a gap outside the window, such as 0.030 or a
                                // negative value, is a FAIL with no description.
                                if (Data_Tterminate > 0 && Data_Tterminate <= 0.028 && MsgSetPower != null)
                                {
                                    T_terminate.UpdateTestResult(TestResult.PASS);
                                }
                                else if (Data_Tterminate > 0 && Data_Tterminate <= 0.028 && MsgSetPower == null)
                                {
                                    T_terminate.UpdateTestResult(TestResult.FAIL);
                                    T_terminate.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");
                                }
                                else
                                    T_terminate.UpdateTestResult(TestResult.FAIL);


                                // Maps the result to the illegal packet's global index and the
                                // span from its stop time to the Shutdown start, with the gap
                                // formatted in microseconds.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(T_terminate, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + Data_Tterminate.FormatTime(Units.MICRO));
                            }
                            else
                            {
                                T_terminate.UpdateTestResult(TestResult.NA);
                                T_terminate.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");                                
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(T_terminate, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "TMeasured T_terminate is " + Data_Tterminate.FormatTime(Units.MICRO));
                            }
                            // Added after either branch, so T_terminate is reported once whenever
                            // a Shutdown follows the packet.
                            testobj.AddTest(T_terminate);

                        }
                        else
                        {
                            // No Shutdown after the packet leaves T_terminate NA without a
                            // measurement.
                            T_terminate.UpdateTestResult(TestResult.NA);
                            T_terminate.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                            testobj.AddTest(T_terminate);
                        }
                    }
                    else
                    {
                        // A missing ping phase after negotiation reports the illegal packet
                        // subtest as NA, and T_terminate is not added.
                        Illegal_Packet_Verification.UpdateTestResult(TestResult.NA);
                        Illegal_Packet_Verification.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                        testobj.AddTest(Illegal_Packet_Verification);


                    }
                }
                else
                {
                    Negotiation_Entry_Verification.UpdateTestResult(TestResult.NA);
                    Negotiation_Entry_Verification.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(Negotiation_Entry_Verification);
                }

            }

            catch (Exception ex)
            {
                // Subtests added before an exception stay in testobj, and the method still
                // returns.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return ret;
        }
    }
}
