/*
 * Runs one illegal-packet test on the GRQ packet, searching the capability phase rather than the
 * configuration phase. ExecuteTestcase sets up the run from combined flag values, drives the start
 * and stop prompts, and keeps the captured messages as one QIvalidationhelper. ValidateTest
 * forwards the first stored capture to ValidateSubTest. ValidateSubTest grades the GRQ payload in
 * step 1 and the session end after that packet in step 2. AddStatusMsgs describes the GRQ prompt
 * used while waiting.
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
    /// State comes from TCExecutionAbstract. ExecuteTestcase fills qIvalidationhelpers, and
    /// ValidateTest consumes it, so the two must run in that order.
    /// </summary>
    class TEST_PTX_CPX_CFG_S04_ILL_006 : TCExecutionAbstract
    {


        public override bool ExecuteTestcase()
        {
            bool _retVal = false;
            
            // Start_Service runs unconditionally with the Sensing_I measurement type, matched by
            // the unconditional Stop_Service below.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, ((int)MeasureType.Sensing_I));
            if (testCase.TestResultObject.m_IsSelected)
            {
               // Write Pre-execute commands here
                List<byte> _addConfig = new List<byte>();
                // The OR of the CFG_S04_ILL_006 value with the two BPP_ILL_Super values is done on
                // long and cast back. The combined value decodes into one byte list, which
                // replaces the empty list declared above.
                _addConfig = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)((long)AdditionalTestcasesEnum_V_1_3.CFG_S04_ILL_006 | (long)AdditionalTestcasesEnum_V_1_3.BPP_S07_ILL_Super | (long)AdditionalTestcasesEnum_V_1_3.BPP_S08_ILL_Super), Decoder_3_3_3.General_Base_t.STANDARD_CONFIG_OFF);
                
                // Starts the run with the decoded bytes. This call has to precede the prompts and
                // the wait for messages.
                ObjComm.StartTestCase_V_1_3(Time_Delay_ms_Active, CoilType.Primary, SectionID.DEFAULT, false, true, _addConfig, false, -1, true, 0, false, false, -1);
                
                // user interactions
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StopTest, CoilType.Primary, true, true, false);

                // Collect the messages from FW and comps
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper per selected run; ValidateTest reads index 0 only.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT));

                

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return _retVal;
        }



        public override bool ValidateTest()
        {

            bool retVal = false;

            // An empty list, such as after an unselected run, is graded Info with a re-run hint
            // rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Stores the result object's current TestResult again after the sub-steps have
                // been attached.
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
        /// The verdict lives in the steps added to qITest. Two steps are added when the GRQ packet
        /// is found, one Info step when it is missing, and one generic step when no capability
        /// phase exists.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool _retVal = false;

            QITestResult ComplianceStep1 = null;
            QITestResult ComplianceStep2 = null;

            // A thrown exception is logged, not rethrown, so qITest keeps only the steps added
            // before it.
            try
            {

                ComplianceStep1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify General Request packet", 1);
                ComplianceStep2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

                double totalduration = 0;
                // Step 1: 
                // - get CPM-S04 upto Q0 or Q1 phase.
                // - find GRQ , with payload of iilegal value
                // - record the index of packet as testpoint
                // - confirm BSUT ends the session within 28ms  -> TPR_CP01

                QIPhaseControl _expIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Capabilty_Phase, 0);
                // No capability phase found sends grading to ValidateIllegalPacketsTermination
                // with the GRQ message length.
                if (_expIPhase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_expIPhase, MsgType.General_Request ,1);
                    if (Illegal_pkt != null)
                    {
                        // Here the index and timing are mapped before the payload is decoded, so
                        // step 1 keeps them even if decoding throws.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ComplianceStep1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The payload is taken from the QiFunctionCode element.
                        var _enumPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.QiFunctionCode);
                        // PASS needs DecodedVal to equal 49; anything else is Info. The
                        // description prints ParamValue in hex in both cases.
                        if (_enumPayload.DecodedVal == 49)
                        {
                            ComplianceStep1.UpdateTestResult(TestResult.PASS);
                            ComplianceStep1.UpdateTestDesc("Tester sent GRQ data packet with payload as 0x" + _enumPayload.ParamValue.ToString("X") + "at " + Illegal_pkt.dStartTime.FormatTime(Units.uS));

                        }
                        else
                        {
                            ComplianceStep1.UpdateTestResult(TestResult.Info);
                            ComplianceStep1.UpdateTestDesc("Tester sent GRQ data packet with payload as 0x" + _enumPayload.ParamValue.ToString("X") + "at " + Illegal_pkt.dStartTime.FormatTime(Units.uS));
                        }
                        qITest.AddTest(ComplianceStep1);

                        // The first CoilVoltageCaptureStart in FWassersionMsgs list order with a
                        // start strictly after the GRQ packet is the preferred end point for
                        // timing.
                        var _nextCoilvtg = qIvalidationhelper.FWassersionMsgs
                            .Find(x => x.msgType == MsgType.CoilVoltageCaptureStart && x.dStartTime > Illegal_pkt.dStartTime);

                        if (_nextCoilvtg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(ComplianceStep2, _nextCoilvtg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback end point: the first later End_Power_Transfer in qIMsgs.
                            var _nextEndPkt = qIvalidationhelper.qIMsgs
                            .Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);

                            if (_nextEndPkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(ComplianceStep2, _nextEndPkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither end point exists after the packet, step 2 is FAIL
                                // with no measured time.
                                ComplianceStep2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                ComplianceStep2.UpdateTestResult(TestResult.FAIL);

                            }
                        }

                        // Step 2 is added on all three end-point paths.
                        qITest.AddTest(ComplianceStep2);
                    }
                    else
                    {
                        // A missing GRQ packet yields Info, and step 2 is never reported.
                        ComplianceStep1.UpdateTestResult(TestResult.Info);
                        ComplianceStep1.UpdateTestDesc("Tester unable to send GRQ packet,Verify the setup and rerun");
                        qITest.AddTest(ComplianceStep1);
                    }

                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(ComplianceStep1, qIvalidationhelper, MsgType.General_Request.GetMsgLengthfromEnum());
                    qITest.AddTest(ComplianceStep1);

                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ELog, testCase.TestId + " --> ValidateTest()" + ex); }
            return _retVal;

        }



        /// <summary>
        /// Builds the StatusMessage for waitforvalidMsgs. It has one General_Request element, whose
        /// texts refer to the packet as GRQ/cap.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _stats = new List<StatusMessageElement>()
            {
                // STAT1
                new StatusMessageElement(MsgType.General_Request,false,1,MsgDecodedEnum.Any_MsgByte_0)
                {
                    strReceivedExpData="Tester sent GRQ/cap data packet.",
                    strNotreceivedExpData="Tester yet to send GRQ/cap data packet, please adjust the coil!"
                },


            };

            StatusMessage _testreport = new StatusMessage(_stats, 1);

            return _testreport;
        }
    }
}
