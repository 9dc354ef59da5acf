/*
 * Runs one Section 8 PTx test in which the tester sends an ADT/7o data packet, made of the
 * ANT_Data_Transfer_CFG_type2 type byte plus the bytes UpdatePayload returns, then measures how
 * the system under test terminates after it. ExecuteTestcase starts setup, prompts the operator,
 * waits for the packet named in AddStatusMsgs and appends the capture to qIvalidationhelpers.
 * ValidateTest must run afterwards on the same instance and reads the first capture. The detailed
 * overload records the packet's presence in the user-interaction phase and the T_terminate time to
 * the next coil-voltage or phase event.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_029 : iTestCase
    {
        //Initialize Test case properties.
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Keeps the UpdatePayload bytes from the latest run; each run replaces it. Validation does
        /// not read it.
        /// </summary>
        private List<byte> payload = new List<byte>();

        /// <summary>
        /// Initialize the test case to interact with QIController.
        /// </summary>
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_029()
        {
            // The communication object comes from GetTesterCommCfgObject, and the capture list
            // starts empty.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the test case steps.
        /// Preparation and Post-processing for Illegal command packet validations.
        /// </summary>
        public bool ExecuteTestcase()
        {
            // Initialize the return value to false.
            bool _bretValue = false;
            // Stop_Service at the end is reached for selected and unselected tests alike.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // An unselected test leaves the capture list empty, which ValidateTest reports as
            // Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The sent frame is the ANT_Data_Transfer_CFG_type2 type byte followed by the
                // UpdatePayload bytes for the same type.
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.ANT_Data_Transfer_CFG_type2);
                List<byte> _data = new List<byte> { (byte)MsgType.ANT_Data_Transfer_CFG_type2 };
                _data.AddRange(payload);
                // Setup receives the frame before the operator is asked to insert and present the
                // PTx coil.
                ObjComm.StartTestCase_V_1_3((int)SectionID.Sec_8, CoilType.PTx, SectionID.Sec_8, false, true, _data, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Insert, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.Present, CoilType.PTx);
                // Waits for the ADT/7o packet described by AddStatusMsgs, then appends the
                // capture. Later runs add entries that ValidateTest does not read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FirstPassSuccessfulCommunications, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return _bretValue;
        }

        /// <summary>
        /// Validate the test case.
        /// </summary>
        public bool ValidateTest()
        {
            bool _bretValue = false;

            // Only the first capture is validated; with none, the test becomes Invalid with a
            // setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                _bretValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult through UpdateTestResult once the
                // subtests are added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _bretValue;
        }

        /// <summary>
        /// Adds up to two subtests to qITest from one capture: the ADT/7o packet and, if found,
        /// T_terminate after it.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _bretValue = false;
            try
            {
                QITestResult _subtestResults_SubTest1 = new QITestResult("TD_8_2_8 : Verify ADT/7o packet", 1);
                QITestResult _subtestResults_SubTest2 = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
                double _iExTermin_Duration = 0;

                // Searches the User_Interaction phase at the PartA field index; a null phase leads
                // to the fallback at the end.
                var _objPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.User_Interaction, 0, (int)PhaseMessageFieldIndex.PartA, MsgType.POLLING);
                if (_objPhase != null)
                {
                    // The packet's start time found here is the reference for every later message
                    // search.
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_objPhase, MsgType.ANT_Data_Transfer_CFG_type2);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_subtestResults_SubTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Subtest 1 passes on the packet's presence alone, with no check of its
                        // contents.
                        _subtestResults_SubTest1.UpdateTestResult(TestResult.PASS);
                        _subtestResults_SubTest1.UpdateTestDesc("Tester sent ADT/7o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(_subtestResults_SubTest1);

                        // T_terminate uses the first PTU_COIL_VOLTAGE_ON firmware message, in list
                        // order, that starts after the packet.
                        var _coilvtgMsg = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)x.msgType == (int)MsgType.PTU_COIL_VOLTAGE_ON && (x.dStartTime > Illegal_pkt.dStartTime)));
                        if (_coilvtgMsg != null) ObjComm.objhelper.GetT_terminatefromCoilVtg(_subtestResults_SubTest2, _coilvtgMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        else
                        {
                            // If no coil-voltage message follows, the first later Phase_Info
                            // message is used; with neither, subtest 2 is FAIL.
                            var _qiIlegal = qIvalidationhelper.qIMsgs.Find(x => ((int)x.msgType == (int)MsgType.Phase_Info && (x.dStartTime > Illegal_pkt.dStartTime)));
                            if (_qiIlegal != null) ObjComm.objhelper.GetT_terminate(_subtestResults_SubTest2, _qiIlegal, Illegal_pkt, ObjComm.m_MeasurementObj);
                            else
                            {
                                _subtestResults_SubTest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                _subtestResults_SubTest2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // Subtest 2 is recorded only when the packet was found.
                        qITest.AddTest(_subtestResults_SubTest2);
                    }
                    else
                    {
                        // Packet missing from the phase: subtest 1 is Invalid and no timing
                        // subtest is added.
                        _subtestResults_SubTest1.UpdateTestResult(TestResult.Invalid);
                        _subtestResults_SubTest1.UpdateTestDesc("Tester unable to send ADT/7o packet,Verify the setup and rerun");
                        qITest.AddTest(_subtestResults_SubTest1);
                    }
                }
                else
                {
                    // No matching phase: ValidateIllegalPacketsTermination judges subtest 1 from
                    // the whole capture using the ANT_Data_Transfer_CFG_type2 message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(_subtestResults_SubTest1, qIvalidationhelper,
                    EnumHelper.GetMsgLengthfromEnum(MsgType.ANT_Data_Transfer_CFG_type2)); ;
                    qITest.AddTest(_subtestResults_SubTest1);
                }


            }
            catch (Exception ex)
            {
                // An exception is only logged, so subtests added before it remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _bretValue;
        }
        /// <summary>
        /// Status Messages for Instrument Control.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the single expectation that waitforvalidMsgs waits on, with the operator
            // messages for when the ADT/7o packet has or has not been seen.
            List<StatusMessageElement> tcStatusList = new List<StatusMessageElement>();
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.ANT_Data_Transfer_CFG_type2, false, 1, MsgDecodedEnum.Any);
            sme1.strReceivedExpData = "Tester sent ADT/7o data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send ADT/7o data packet, please adjust the coil!";
            tcStatusList.Add(sme1);
            return new StatusMessage(tcStatusList, (int)MessgControl.ExactSequenceNonSequential);
        }

    }
}
