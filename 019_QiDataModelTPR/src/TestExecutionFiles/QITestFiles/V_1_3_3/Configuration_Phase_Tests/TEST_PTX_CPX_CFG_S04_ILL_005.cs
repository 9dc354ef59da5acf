/*
 * Runs one illegal-packet test on the CHS packet in the configuration phase, then grades what was
 * captured. ExecuteTestcase configures and starts the run, prompts the operator, and waits for
 * messages. It then stores them as one QIvalidationhelper, which ValidateTest passes to
 * ValidateSubTest. ValidateSubTest records a payload step for the CHS packet and a
 * termination-timing step measured from that packet's start time. AddStatusMsgs defines the prompt
 * used while the capture waits for a CHS packet.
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
    /// Relies on inherited state (ObjComm, testCase, qIvalidationhelpers). ValidateTest only has
    /// data after ExecuteTestcase has stored a capture.
    /// </summary>
    class TEST_PTX_CPX_CFG_S04_ILL_005 : TCExecutionAbstract
    {


        public override bool ExecuteTestcase()
        {
            bool _retVal = false;
           

            // Started before the m_IsSelected check and stopped after it, so an unselected test
            // still opens and closes the service but captures nothing.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, ((int)MeasureType.Sensing_I));
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Write Pre-execute commands here
                List<byte> _addConfig = new List<byte>();
                // ORing the three enum values as long builds one combined flag value: this test's
                // CFG_S04_ILL_005 setting plus the two BPP_ILL_Super settings. EnumDecodeV_1_3
                // decodes that value into the configuration bytes.
                _addConfig = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)((long)AdditionalTestcasesEnum_V_1_3.CFG_S04_ILL_005 | (long)AdditionalTestcasesEnum_V_1_3.BPP_S07_ILL_Super | (long)AdditionalTestcasesEnum_V_1_3.BPP_S08_ILL_Super), Decoder_3_3_3.General_Base_t.STANDARD_CONFIG_OFF);
                
                // The byte list built above is passed in here, so it must be ready before this
                // call starts the run.
                ObjComm.StartTestCase_V_1_3(Time_Delay_ms_Active, CoilType.Primary, SectionID.DEFAULT, false, true, _addConfig, false, -1, true, 0, false, false, -1);
                
                // user interactions
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StopTest, CoilType.Primary, true, true, false);

                // Collect the messages from FW and comps
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is appended per selected run, and ValidateTest only ever
                // reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT));

                

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return _retVal;
        }



        public override bool ValidateTest()
        {

            bool retVal = false;

            // No stored capture means nothing can be graded. The whole test becomes Info with a
            // setup hint instead of a failure.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult once ValidateSubTest has attached
                // its steps.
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
        /// Returns the local flag, which no branch here changes. The outcome is carried by the
        /// steps added to qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool _retVal = false;

            QITestResult ComplianceStep1 = null;
            QITestResult ComplianceStep2 = null;

            // Exceptions are only logged. A step added before the throw remains in qITest, and a
            // step not yet added is lost.
            try
            {

                ComplianceStep1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Charge status packet", 1);
                ComplianceStep2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

                double totalduration = 0;
                // Step 1: 
                // - get CPM-S04 upto Q0 or Q1 phase.
                // - find CHS , with payload of iilegal value
                // - record the index of packet as testpoint
                // - confirm BSUT ends the session within 28ms  -> TPR_CP01

                QIPhaseControl _expIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.GetConfiguration_Phase, 0);
                // A null phase means no configuration phase was matched. Grading then skips the
                // packet search and uses ValidateIllegalPacketsTermination with the CHS message
                // length.
                if (_expIPhase != null)
                {
                    // Illegal_pkt is the reference for step 1's index and timing and for the
                    // time-ordered searches below.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_expIPhase, MsgType.Charge_Status, 1);
                    if (Illegal_pkt != null)
                    {
                        // The payload is read from the Power_Class element of the decoded packet.
                        var _enumPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Power_Class);
                        // Mapping happens before the verdict, so PASS and Info results both carry
                        // the packet's index and start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ComplianceStep1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // PASS requires DecodedVal to equal 82; any other value gives Info, never
                        // FAIL. The text shows ParamValue in hex either way.
                        if (_enumPayload.DecodedVal == 82)
                        {
                            ComplianceStep1.UpdateTestResult(TestResult.PASS);
                            ComplianceStep1.UpdateTestDesc("Tester sent CHS data packet with payload as 0x" + _enumPayload.ParamValue.ToString("X") + "at " + Illegal_pkt.dStartTime.FormatTime(Units.uS));

                        }
                        else
                        {
                            ComplianceStep1.UpdateTestResult(TestResult.Info);
                            ComplianceStep1.UpdateTestDesc("Tester sent CHS data packet with payload as 0x" + _enumPayload.ParamValue.ToString("X") + "at " + Illegal_pkt.dStartTime.FormatTime(Units.uS));
                        }
                        qITest.AddTest(ComplianceStep1);

                        // Find takes the first CoilVoltageCaptureStart in list order whose start
                        // is strictly later than the packet's. That marker is preferred over an
                        // End_Power_Transfer packet as the end point.
                        var _nextCoilvtg = qIvalidationhelper.FWassersionMsgs
                            .Find(x => x.msgType == MsgType.CoilVoltageCaptureStart && x.dStartTime > Illegal_pkt.dStartTime);

                        if (_nextCoilvtg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(ComplianceStep2, _nextCoilvtg, Illegal_pkt, testCase.m_MeasurementObj);

                        }
                        else
                        {
                            // Reached only when no coil-voltage marker follows the packet. The
                            // first later End_Power_Transfer in qIMsgs is used instead.
                            var _nextEndPkt = qIvalidationhelper.qIMsgs
                            .Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);

                            if (_nextEndPkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(ComplianceStep2, _nextEndPkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No end point after the packet at all is graded as FAIL for step
                                // 2.
                                ComplianceStep2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                ComplianceStep2.UpdateTestResult(TestResult.FAIL);

                            }
                        }

                        // Step 2 is appended whenever the packet was found, whichever end point,
                        // or none, was used.
                        qITest.AddTest(ComplianceStep2);
                    }
                    else
                    {
                        // Without a CHS packet only step 1 is reported, as Info, pointing at the
                        // setup rather than the device.
                        ComplianceStep1.UpdateTestResult(TestResult.Info);
                        ComplianceStep1.UpdateTestDesc("Tester unable to send CHS packet,Verify the setup and rerun");
                        qITest.AddTest(ComplianceStep1);
                    }

                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(ComplianceStep1, qIvalidationhelper, MsgType.Charge_Status.GetMsgLengthfromEnum());
                    qITest.AddTest(ComplianceStep1);

                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ELog, testCase.TestId + " --> ValidateTest()" + ex); }
            return _retVal;

        }

        /// <summary>
        /// Builds the single-element StatusMessage that waitforvalidMsgs receives. The CHS element
        /// carries the texts for when the packet has and has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _stats = new List<StatusMessageElement>()
            {
                // STAT1
                new StatusMessageElement(MsgType.Charge_Status,false,1,MsgDecodedEnum.Any_MsgByte_0)
                {
                    strReceivedExpData="Tester sent CHS data packet.",
                    strNotreceivedExpData="Tester yet to send CHS data packet, please adjust the coil!"
                },


            };

            StatusMessage _testreport = new StatusMessage(_stats, 1);

            return _testreport;
        }
    }
}
