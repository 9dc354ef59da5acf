/*
 * Runs an illegal-packet test in the negotiation phase. ExecuteTestcase starts MPP test case 11 in
 * the negotiation phase with a two-byte message list, prompts the operator to place and then
 * remove the receiver, and stores the capture. ValidateSubtest checks several things in order. A
 * Terminate phase must hold an Initiate message, and its last SRQ/Freq-sel packet must prefer 360
 * kHz. A second Terminate search (index 1) must be followed by a 360 kHz phase with a
 * Fixed_Identification packet, which is treated as the illegal packet. Finally, the time from the
 * end of that packet to the next shutdown message is measured against a 28 ms limit. ValidateTest
 * reports Error when nothing was captured.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Net.Mime.MediaTypeNames;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_025 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_025()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var _retVal = false;
            // Starts capture with a subsample argument of 223; Stop_Service runs after the
            // selection check whether or not the test ran.
            ObjComm.Start_Service(testCase.TestId, isubsample: 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> iMSGtonMON = new List<byte>();
                // The bytes 1 and 9 are passed unchanged to startTestCase_MPP as its message list,
                // along with a final argument of 1.
                iMSGtonMON.Add(1); iMSGtonMON.Add(9);

                CoilType _CoilType = CoilType.LowerPower;
                ObjComm.startTestCase_MPP(11, _CoilType, MPP_TestCase_Phase.Negotiation_Phase, true, true, iMSGtonMON, 1);
                ObjComm.Pol_UserInteractions(TestAction.Plcae, CoilType.Upper, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove, _CoilType, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSelection, _CoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // Always returns false; the result is held in testCase.TestResultObject.
            return _retVal;
        }
        public bool ValidateTest()
        {
            var _retVal = false;
            //Validate test results  
            if(_qivalidation.Count>0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            // Always returns false.
            return _retVal;

        }//Validate step

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            var _retVal = false;
            // Exceptions are logged at Info level and swallowed; sub-tests added before the throw
            // remain in testobj.
            try
            {
                //Define all the individual tests with appropriate names

                QITestResult SRQ_Freq_test = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
                QITestResult TerminatePhase_test = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
                QITestResult Illegalpkt_test = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);
                QITestResult Tterminate_test = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);
                //Start validation here
                var Phase_TerminatePhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Terminate, ExpectedmsginPhase: MsgType.Initiate);

                if (Phase_TerminatePhase != null)
                {
                    // Takes the last SRQ/Freq-sel packet in that phase, so an earlier request with
                    // another preference does not count.
                    var msgSRQ_freqSel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Phase_TerminatePhase.qIMsgs, msgType: MsgType.SRQFreqSel);

                    if (msgSRQ_freqSel != null)
                    {
                        var PreferdFreqValue = msgSRQ_freqSel.iMsgElements.GetMsgElement(MsgDecodedEnum.PreferredFrequency_0);
                        if (PreferdFreqValue.ParamValue == 1)//360khz BIT-1
                        {
                            // Repeats the Terminate/Initiate search with index 1; its index then
                            // anchors the 360 kHz phase search.
                            var TerminatePhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Terminate, ExpectedmsginPhase: MsgType.Initiate, index: 1);
                            if (TerminatePhase != null)
                            {
                                // Searches, from the second Terminate phase's index, for a 360 kHz
                                // phase containing a Fixed_Identification packet.
                                var Phase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type._360Khz, TerminatePhase.index, ExpectedmsginPhase: MsgType.Fixed_Identification);

                                if (Phase360 != null)
                                {
                                    //Verify Illegal Packet from BSUT
                                    var Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Phase360, MsgType.Fixed_Identification);

                                    Illegalpkt_test.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Illegalpkt_test, Illegal_Pkt,  $"Tester Initiated Illegal packet at {StaticHelpers.FormatTime(Illegal_Pkt.dStartTime)}");
                                    testobj.AddTest(Illegalpkt_test);

                                    //Verify BSUT detach after Illegal Packet
                                    var MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.BC_LD_Shutdown);
                                    if (MsgShutdown != null)
                                    {
                                        // Times are in seconds, matching the 0.028 limit below.
                                        // For example, an illegal packet ending at 1.200 s with
                                        // shutdown starting at 1.221 s gives 0.021 s, which is
                                        // within the limit.
                                        double Tterminate = (MsgShutdown.dStartTime - Illegal_Pkt.dStopTime);
                                        // Any null phase containing a Control_Error makes this
                                        // sub-test Error rather than a timing check.
                                        var TerminatePhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Null, ExpectedmsginPhase: MsgType.Control_Error);
                                        if (TerminatePhase1 == null) //means there is no null phase before & after illegal packet
                                        {
                                            //Tterminate needs to be 28ms
                                            if (MsgShutdown != null && MsgShutdown.msgType == MsgType.BC_LD_Shutdown)
                                            {
                                                // Looks for a re-initiate message after the
                                                // shutdown, showing that the transmitter pinged
                                                // again after detaching.
                                                var MsgReping = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.BC_LD_ReInititate);

                                                // PASS needs 0 < Tterminate ≤ 0.028 plus a re-ping.
                                                // Exactly 28 ms passes, while 0 or a negative value
                                                // fails.
                                                if (Tterminate > 0 && Tterminate <= 0.028 && MsgReping != null)
                                                {
                                                    Tterminate_test.UpdateTestDesc($"PTX reinitiated Re_Ping after Detach");
                                                    Tterminate_test.UpdateTestResult(TestResult.PASS);
                                                }
                                                else if (Tterminate > 0 && Tterminate <= 0.028 && MsgReping == null)
                                                {

                                                    Tterminate_test.UpdateTestResult(TestResult.FAIL);
                                                    Tterminate_test.UpdateTestDesc($"PTX failed to reinitiate Re_Ping after Detach");
                                                }
                                                else
                                                {
                                                    // When the timing is out of range, FAIL is set with
                                                    // no description; the mapping below adds the
                                                    // measured value.
                                                    Tterminate_test.UpdateTestResult(TestResult.FAIL);
                                                }


                                                // Maps the result to the illegal packet's global
                                                // index and to the interval from its stop time to
                                                // the shutdown start, with the measured time in
                                                // milliseconds.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tterminate_test, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime,
                                                $"Measured T_terminate is {StaticHelpers.FormatTime(Tterminate, Units.MILLI)}");

                                            }
                                            else
                                            {
                                                Tterminate_test.UpdateTestResult(TestResult.FAIL);
                                                Tterminate_test.UpdateTestDesc($"BSUT failed to remove Power Signal");
                                                testobj.AddTest(Tterminate_test);

                                            }
                                            testobj.AddTest(Tterminate_test);
                                        }
                                        else
                                        {
                                            // Even on Error, the measured interval is still mapped
                                            // so that it appears in the results.
                                            Tterminate_test.UpdateTestResult(TestResult.Error);
                                            Tterminate_test.UpdateTestDesc($"Shutdown message not observed immediate after illegal packet");
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tterminate_test, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime,
                                           $"Measured T_terminate is {StaticHelpers.FormatTime(Tterminate, Units.MILLI)}");
                                            testobj.AddTest(Tterminate_test);
                                        }

                                    }
                                    else
                                    {
                                        // No shutdown message followed the illegal packet.
                                        Tterminate_test.UpdateTestResult(TestResult.Error);
                                        Tterminate_test.UpdateTestDesc($"Detach not observed after Illegal packet, verify & rerun");
                                        testobj.AddTest(Tterminate_test);
                                    }

                                }
                                else
                                {
                                    // No 360 kHz phase with Fixed_Identification was found after
                                    // the second Terminate phase.
                                    Illegalpkt_test.UpdateTestResult(TestResult.Error);
                                    Illegalpkt_test.UpdateTestDesc($"Illegal data packet was not found, verify & rerun");
                                    testobj.AddTest(Illegalpkt_test);
                                }
                            }
                            else
                            {
                                // The second Terminate/Initiate phase was not found; this is
                                // reported against sub-test 2.
                                TerminatePhase_test.UpdateTestResult(TestResult.Error);
                                TerminatePhase_test.UpdateTestDesc($"BSUT failed to enter 360KHZ Negotiation Phase");
                                testobj.AddTest(TerminatePhase_test);
                            }
                        }
                        else
                        {
                            // The preferred-frequency element was present but not 1.
                            SRQ_Freq_test.UpdateTestResult(TestResult.Error);
                            SRQ_Freq_test.UpdateTestDesc($"Preferred frequeency not set to 360 in SRQ/Freq_sel packet");
                            testobj.AddTest(SRQ_Freq_test);
                        }

                    }
                    else
                    {
                        // The Terminate phase held no SRQ/Freq-sel packet.
                        SRQ_Freq_test.UpdateTestResult(TestResult.Error);
                        SRQ_Freq_test.UpdateTestDesc($"SRQ/Freq_sel packet not found, verify & rerun");
                        testobj.AddTest(SRQ_Freq_test);
                    }
                }

                else
                {
                    // No Terminate phase containing an Initiate message was found; this is
                    // reported against sub-test 1.
                    SRQ_Freq_test.UpdateTestResult(TestResult.Error);
                    SRQ_Freq_test.UpdateTestDesc($"Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(SRQ_Freq_test);

                }

            }

            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex); }
            // Always returns false.
            return _retVal;

        }//ValidateSubtest
    }// TD_1_11_15_MPP_PTX_CPX_NEG_ILL_025 class

}//namespace
