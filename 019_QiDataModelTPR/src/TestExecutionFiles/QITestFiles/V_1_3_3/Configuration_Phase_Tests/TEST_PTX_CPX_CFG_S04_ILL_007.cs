/*
 * Runs one illegal-packet test on the NEGO (Renegotiate) packet. The phase searched depends on a
 * profile check. ExecuteTestcase builds the configuration bytes, runs the session with operator
 * prompts, and stores the captured messages as one QIvalidationhelper for ValidateTest.
 * ValidateSubTest picks the configuration or negotiation phase, then grades the NEGO payload in
 * step 1. It times the session end after that packet in step 2. AddStatusMsgs defines the NEGO
 * prompt used while the capture waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
using PacketModuleLib;
using TelbeTix;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Uses inherited ObjComm, testCase and qIvalidationhelpers. ValidateTest depends on
    /// ExecuteTestcase having stored a capture first.
    /// </summary>
    class TEST_PTX_CPX_CFG_S04_ILL_007 : TCExecutionAbstract
    {


        public override bool ExecuteTestcase()
        {
            bool _retVal = false;
            

            // Opened before the selection check and closed after it, so the service runs even when
            // no capture happens.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, ((int)MeasureType.Sensing_I));
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                // Write Pre-execute commands here
                List<byte> _addConfig = new List<byte>();
                // One flag value combines CFG_S04_ILL_007 with the two BPP_ILL_Super values
                // through a long OR. EnumDecodeV_1_3 turns it into the bytes for
                // StartTestCase_V_1_3.
                _addConfig = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)((long)AdditionalTestcasesEnum_V_1_3.CFG_S04_ILL_007 | (long)AdditionalTestcasesEnum_V_1_3.BPP_S07_ILL_Super | (long)AdditionalTestcasesEnum_V_1_3.BPP_S08_ILL_Super), Decoder_3_3_3.General_Base_t.STANDARD_CONFIG_OFF);
                
                // The configuration bytes enter the run here, before any prompt is shown.
                ObjComm.StartTestCase_V_1_3(Time_Delay_ms_Active, CoilType.Primary, SectionID.DEFAULT, false, true, _addConfig, false, -1, true, 0, false, false, -1);
                
                // user interactions
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StopTest, CoilType.Primary, true, true, false);

                // Collect the messages from FW and comps
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A single helper is stored per selected run and read back as index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT));

                

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return _retVal;
        }



        public override bool ValidateTest()
        {

            bool retVal = false;

            // With nothing stored, the test is reported as Info with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after ValidateSubTest has run.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Info);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }



            return retVal;
        }




        /// <summary>
        /// Adds up to two steps to qITest. The phase searched depends on VerifyBPPProfileForC3TPR;
        /// everything after that follows the same packet-then-termination order.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool _retVal = false;

            QITestResult ComplianceStep1 = null;
            QITestResult ComplianceStep2 = null;

            // Exceptions are logged and swallowed, leaving any steps already added in qITest.
            try
            {

                ComplianceStep1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation packet", 1);
                ComplianceStep2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);

                double totalduration = 0;
                // Step 1: 
                // - get BPP-S04 upto Q0 or Q1 phase.
                // - find NEGO , with payload of iilegal value
                // - record the index of packet as testpoint
                // - confirm BSUT ends the session within 28ms  -> TPR_CP01

                QIPhaseControl _expIPhase = new QIPhaseControl();

                // The configuration phase is the default. If VerifyBPPProfileForC3TPR returns
                // false, Negotiation_phase is searched instead.
                var _phase = Phase_Type.GetConfiguration_Phase;
                if(!ObjComm.objhelper.VerifyBPPProfileForC3TPR())
                    _phase = Phase_Type.Negotiation_phase;

                // The freshly constructed QIPhaseControl above is replaced by this lookup result,
                // which may be null.
                _expIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, _phase, 0);
                // A null phase sends grading to ValidateIllegalPacketsTermination with the
                // Renegotiate message length.
                if (_expIPhase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_expIPhase, MsgType.Renegotiate,1);
                    if (Illegal_pkt != null)
                    {
                        // Index and timing are set before the payload check, so step 1 carries
                        // them whatever the verdict.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ComplianceStep1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        var _enumPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.QiFunctionCode);
                        // PASS only when the QiFunctionCode element decodes to 0; any other value
                        // is Info.
                        if (_enumPayload.DecodedVal == 0)
                        {
                            ComplianceStep1.UpdateTestResult(TestResult.PASS);
                            // The text prepends "0x0" to the hex ParamValue, so a value of 0
                            // prints as 0x00.
                            ComplianceStep1.UpdateTestDesc("Tester sent NEGO data packet with payload as 0x0" + _enumPayload.ParamValue.ToString("X") + "at " + Illegal_pkt.dStartTime.FormatTime(Units.uS));

                        }
                        else
                        {
                            ComplianceStep1.UpdateTestResult(TestResult.Info);
                            // Unlike the PASS text, the Info text omits the packet's start time.
                            ComplianceStep1.UpdateTestDesc("Tester sent NEGO data packet with payload as 0x0" + _enumPayload.ParamValue.ToString("X"));
                        }
                        qITest.AddTest(ComplianceStep1);

                        // The preferred end point is the first CoilVoltageCaptureStart, in list
                        // order, that starts strictly after the NEGO packet.
                        var _nextCoilvtg = qIvalidationhelper.FWassersionMsgs
                            .Find(x => x.msgType == MsgType.CoilVoltageCaptureStart && x.dStartTime > Illegal_pkt.dStartTime);

                        if (_nextCoilvtg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(ComplianceStep2, _nextCoilvtg, Illegal_pkt, testCase.m_MeasurementObj);

                        }
                        else
                        {
                            // If there is no later coil-voltage marker, the first later
                            // End_Power_Transfer packet is used instead.
                            var _nextEndPkt = qIvalidationhelper.qIMsgs
                            .Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);

                            if (_nextEndPkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(ComplianceStep2, _nextEndPkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No end point after the packet leaves step 2 as FAIL without a
                                // timing.
                                ComplianceStep2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                ComplianceStep2.UpdateTestResult(TestResult.FAIL);

                            }
                        }

                        // Step 2 is recorded whenever the NEGO packet was found.
                        qITest.AddTest(ComplianceStep2);
                    }
                    else
                    {
                        // A missing NEGO packet gives only an Info step 1, and no termination step
                        // is added.
                        ComplianceStep1.UpdateTestResult(TestResult.Info);
                        ComplianceStep1.UpdateTestDesc("Tester unable to send NEGO packet,Verify the setup and rerun");
                        qITest.AddTest(ComplianceStep1);
                    }

                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(ComplianceStep1, qIvalidationhelper, MsgType.Renegotiate.GetMsgLengthfromEnum());
                    qITest.AddTest(ComplianceStep1);

                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ELog, testCase.TestId + " --> ValidateTest()" + ex); }
            return _retVal;

        }

        /// <summary>
        /// Builds the one-element StatusMessage for waitforvalidMsgs, keyed on the Renegotiate
        /// packet type with its NEGO prompt texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _stats = new List<StatusMessageElement>()
            {
                // STAT1
                new StatusMessageElement(MsgType.Renegotiate,false,1,MsgDecodedEnum.Any_MsgByte_0)
                {
                    strReceivedExpData="Tester sent NEGO data packet.",
                    strNotreceivedExpData="Tester yet to send NEGO data packet, please adjust the coil!"
                },


            };

            StatusMessage _testreport = new StatusMessage(_stats, 1);

            return _testreport;
        }
    }
}
