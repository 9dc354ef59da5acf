/*
 * Runs one Section 8 PTx test in which the tester sends an Extended Identification (XID) packet,
 * then measures how the system under test terminates after it. ExecuteTestcase builds the payload
 * from EnumDecodeV_1_3 and UpdatePayload, starts setup, prompts the operator, waits for the packet
 * named in AddStatusMsgs and appends the capture to qIvalidationhelpers. ValidateTest must follow
 * on the same instance and reads the first capture. The detailed overload records the packet's
 * presence in the Test_Sequence phase, then the T_terminate time to the next coil-voltage or phase
 * event.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_030 : iTestCase
    {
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
        /// Initialize the test case to interact with QIController.
        /// </summary>
        public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_030()
        {
            // The communication object comes from GetTesterCommCfgObject; the capture list starts
            // empty until ExecuteTestcase fills it.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the test case steps.
        /// Preparation and Post-processing for Illegal command packet validations.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _bretValue = false;
            // Start_Service and Stop_Service bracket the run with the test id, and Stop_Service
            // runs even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // An unselected test captures nothing, which ValidateTest later reports as Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> _payload = new List<byte>();
                // The payload begins with the bytes EnumDecodeV_1_3 returns for
                // ExtendedIdentification_CFG. UpdatePayload's bytes for
                // EXTENDED_IDENTIFICATION_CFG are appended after them.
                _payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ExtendedIdentification_CFG, -1);
                _payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.EXTENDED_IDENTIFICATION_CFG));
                // Setup receives the payload before the operator is asked to insert and present
                // the PTx coil.
                ObjComm.StartTestCase_V_1_3((int)SectionID.Sec_8, CoilType.PTx, SectionID.Sec_8, false, true, _payload, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Insert, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.Present, CoilType.PTx);
                // Waits for the XID packet described by AddStatusMsgs, then appends the capture.
                // Only the first entry is ever validated.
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

            // No capture means the whole test is marked Invalid with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                _bretValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult through UpdateTestResult after the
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
        /// Adds up to two subtests to qITest from one capture: the XID packet and, if it is found,
        /// T_terminate after it.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _bretValue = false;
            try
            {
                QITestResult _subtestResults_SubTest1 = new QITestResult("TD_8_2_8 : Verify Extended Identification packet", 1);
                QITestResult _subtestResults_SubTest2 = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
                double _iExTermin_Duration = 0;
                // The phase is looked up by EXTENDED_IDENTIFICATION_CFG in Test_Sequence at field
                // index 0, rather than by POLLING as in the other packet cases.
                var _objPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Test_Sequence, 0, 0, MsgType.EXTENDED_IDENTIFICATION_CFG);
                if (_objPhase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(_objPhase, MsgType.EXTENDED_IDENTIFICATION_CFG);
                    if (Illegal_pkt != null)
                    {
                        // The packet's index and timing are mapped onto subtest 1, and its start
                        // time anchors the later message searches.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_subtestResults_SubTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Subtest 1 passes on presence alone; the XID contents are not checked
                        // here.
                        _subtestResults_SubTest1.UpdateTestResult(TestResult.PASS);
                        _subtestResults_SubTest1.UpdateTestDesc("Tester sent XID data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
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
                        // Subtest 2 is recorded only on this found-packet branch.
                        qITest.AddTest(_subtestResults_SubTest2);
                    }
                else
                    {
                        // Phase found but no XID packet in it: subtest 1 is Invalid and no timing
                        // subtest is added.
                        _subtestResults_SubTest1.UpdateTestResult(TestResult.Invalid);
                        _subtestResults_SubTest1.UpdateTestDesc("Tester unable to send Extended identification packet");
                        qITest.AddTest(_subtestResults_SubTest1);
                    }
                }
                else
                {
                    // No matching phase: ValidateIllegalPacketsTermination judges subtest 1 from
                    // the whole capture using the EXTENDED_IDENTIFICATION_CFG message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(_subtestResults_SubTest1, qIvalidationhelper,
                    EnumHelper.GetMsgLengthfromEnum(MsgType.EXTENDED_IDENTIFICATION_CFG)); ;
                    qITest.AddTest(_subtestResults_SubTest1);
                }


            }
            catch (Exception ex)
            {
                // An exception is only logged with the test id, so earlier subtests remain and the
                // method returns normally.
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
            // messages for when the XID packet has or has not been seen.
            List<StatusMessageElement> tcStatusList = new List<StatusMessageElement>();
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.EXTENDED_IDENTIFICATION_CFG, false, 1, MsgDecodedEnum.Any);
            sme1.strReceivedExpData = "Tester sent XID data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send XID data packet, please adjust the coil!";
            tcStatusList.Add(sme1);
            return new StatusMessage(tcStatusList, (int)MessgControl.ExactSequenceNonSequential);
        }

    }
}
