/*
 * Runs one illegal-packet test in the configuration phase, then grades the captured traffic.
 * ExecuteTestcase captures messages only when the test is selected and stores them as a single
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest later hands the first stored entry to
 * ValidateSubTest. ValidateSubTest builds two result steps: one checks that the RP8 packet carried
 * the expected payload, and one times how soon the session ends after that packet. AddStatusMsgs
 * supplies the prompt used while the capture waits for the RP8 packet.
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
    /// ObjComm, testCase and qIvalidationhelpers are not declared here, so they come from
    /// TCExecutionAbstract. ExecuteTestcase must run before ValidateTest, or there is nothing to
    /// grade.
    /// </summary>
    class TEST_PTX_CPX_CFG_S04_ILL_004 : TCExecutionAbstract
    {
        

        public override bool ExecuteTestcase()
        {
            bool _retVal = false;
            
            // The service starts before the selection check, with Sensing_I as the measurement
            // type. It is paired with Stop_Service at the end, so both calls run even when the
            // test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, ((int)MeasureType.Sensing_I));
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                // Write Pre-execute commands here
                List<byte> _addConfig = new List<byte>();
                // The three flag values are ORed as long and cast back. The single enum value then
                // carries this test's own setting plus the BPP_S07_ILL_Super and BPP_S08_ILL_Super
                // settings. EnumDecodeV_1_3 turns it into bytes, which replace the empty list
                // created above.
                _addConfig = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)((long)AdditionalTestcasesEnum_V_1_3.CFG_S04_ILL_004 | (long)AdditionalTestcasesEnum_V_1_3.BPP_S07_ILL_Super | (long)AdditionalTestcasesEnum_V_1_3.BPP_S08_ILL_Super), Decoder_3_3_3.General_Base_t.STANDARD_CONFIG_OFF);
                
                // The decoded bytes reach the run only through this call, so it has to follow
                // EnumDecodeV_1_3 and come before the user prompts.
                ObjComm.StartTestCase_V_1_3(Time_Delay_ms_Active, CoilType.Primary, SectionID.DEFAULT, false, true, _addConfig, false, -1, true, 0, false, false, -1);
                
                // user interactions
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StopTest, CoilType.Primary, true, true, false);

                // Collect the messages from FW and comps
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is added per run, with subtest DEFAULT. ValidateTest reads only
                // index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT));

                

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return _retVal;
        }



        /// <summary>
        /// Returns whatever ValidateSubTest returns, or false when no capture was stored.
        /// </summary>
        public override bool ValidateTest()
        {

            bool retVal = false;

            // The list is empty when ExecuteTestcase skipped capture, for example because the test
            // was not selected. That case is reported as Info, not FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result object's current TestResult after ValidateSubTest has
                // added its steps to it.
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
        /// Adds up to two steps to qITest. If the phase and packet are both found, both steps are
        /// added. If the packet is missing, only an Info step 1 is added. If the phase is missing,
        /// the generic termination check fills step 1 alone.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool _retVal = false;

            QITestResult ComplianceStep1 = null;
            QITestResult ComplianceStep2 = null;

            // Any exception is logged and swallowed. Steps already added to qITest stay there, and
            // the method still returns normally.
            try
            {

                ComplianceStep1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP8 packet", 1);
                ComplianceStep2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);

                double totalduration = 0;
                // Step 1: 
                // - get CPM-S04 upto Q0 or Q1 phase.
                // - find RP8 , with payload of iilegal value
                // - record the index of packet as testpoint
                // - confirm BSUT ends the session within 28ms  -> TPR_CP01
                QIPhaseControl _expIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.GetConfiguration_Phase, 0);
                // When no configuration phase is found in the capture, grading falls to
                // ValidateIllegalPacketsTermination at the end.
                if (_expIPhase != null)
                {
                    // Illegal_pkt anchors everything below: its index and timing are stamped on
                    // step 1, and its start time bounds both searches for the session end.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_expIPhase, MsgType._8_bit_Received_Power,1);
                    if (Illegal_pkt != null)
                    {
                        var _enumPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Optimal_Coil_Current);
                        // Index and timing are recorded before the payload check, so step 1
                        // carries the packet's location whether it ends as PASS or Info.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ComplianceStep1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Only a ParamValue of exactly 99 passes. Any other value is still
                        // reported, as Info rather than FAIL, and its hex form appears in the
                        // text; for example, 99 prints as 0x63.
                        if (_enumPayload.ParamValue == 99)
                        {
                            ComplianceStep1.UpdateTestResult(TestResult.PASS);
                            ComplianceStep1.UpdateTestDesc("Tester sent RP8 data packet with payload as 0x" + _enumPayload.ParamValue.ToString("X") + " at " + Illegal_pkt.dStartTime.FormatTime(Units.uS));

                        }
                        else
                        {
                            ComplianceStep1.UpdateTestResult(TestResult.Info);
                            ComplianceStep1.UpdateTestDesc("Tester sent RP8 data packet with payload as 0x" + _enumPayload.ParamValue.ToString("X") + " at " + Illegal_pkt.dStartTime.FormatTime(Units.uS));
                        }
                        qITest.AddTest(ComplianceStep1);
                        
                        // List.Find returns the first match in list order, so this is the earliest
                        // CoilVoltageCaptureStart only if FWassersionMsgs is in time order. The
                        // strict > skips a message starting at the same instant as the packet.
                        var _nextCoilvtg = qIvalidationhelper.FWassersionMsgs
                            .Find(x => x.msgType == MsgType.CoilVoltageCaptureStart && x.dStartTime > Illegal_pkt.dStartTime);

                        if (_nextCoilvtg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(ComplianceStep2, _nextCoilvtg, Illegal_pkt, testCase.m_MeasurementObj);

                        }
                        else
                        {
                            // This is the fallback when no coil-voltage marker follows the packet:
                            // the first End_Power_Transfer packet after it becomes the end point.
                            var _nextEndPkt = qIvalidationhelper.qIMsgs
                            .Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);

                            if (_nextEndPkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(ComplianceStep2, _nextEndPkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither marker after the packet, step 2 fails outright and
                                // no timing is computed.
                                ComplianceStep2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                ComplianceStep2.UpdateTestResult(TestResult.FAIL);

                            }
                        }
                     
                        // Step 2 is added on every path where the packet was found, including the
                        // FAIL path.
                        qITest.AddTest(ComplianceStep2);
                    }
                    else
                    {
                        // A missing packet yields Info, not FAIL, and step 2 is never created in
                        // the results.
                        ComplianceStep1.UpdateTestResult(TestResult.Info);
                        ComplianceStep1.UpdateTestDesc("Tester unable to send RP8 packet,Verify the setup and rerun");
                        qITest.AddTest(ComplianceStep1);
                    }

                }
                else
                {
                    // The RP8 message length is the only packet-specific input passed to this
                    // generic check.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(ComplianceStep1, qIvalidationhelper, MsgType._8_bit_Received_Power.GetMsgLengthfromEnum());
                    qITest.AddTest(ComplianceStep1);

                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ELog, testCase.TestId + " --> ValidateTest()" + ex); }
            return _retVal;

        }

        /// <summary>
        /// Builds the StatusMessage handed to waitforvalidMsgs during execution. It holds one
        /// element for the RP8 packet type, with text for when it has and has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _stats = new List<StatusMessageElement>()
            {
                // STAT1
                new StatusMessageElement(MsgType._8_bit_Received_Power,false,1,MsgDecodedEnum.Any_MsgByte_0)
                {
                    strReceivedExpData="Tester sent RP8 data packet.",
                    strNotreceivedExpData="Tester yet to send RP8 data packet, please adjust the coil!"
                },
 

            };

            StatusMessage _testreport = new StatusMessage(_stats , 1);

            return _testreport;
        }
    }
}
