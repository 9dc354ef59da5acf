/*
 * Runs a negative power-transfer case in which the tester is configured from the TAS_Vrect_Max_W
 * mask, and grading expects EPT command value 2. ExecuteTestcase starts the service, replays a
 * power interrupt and a coil placement, waits for an EPT packet and stores the capture.
 * ValidateTest() then grades the first stored capture. It selects the ping phase, checks the EPT
 * command value, checks the spacing of consecutive EPT packets and measures T-terminate after the
 * last one. Results go into the case's TestResultObject as subtests.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The three properties wrap private fields; testCase must be set by the caller before either
    /// entry point runs.
    /// </summary>
    internal class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_003 : iTestCase
    {
        public TestCaseDetails testCase
        { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers
        { get { return _qivalidation; } set { _qivalidation = value; } }
        /***********************Private Data***************************/
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// The capture list starts empty, so grading without a prior ExecuteTestcase ends in
        /// SetupValidationFailed.
        /// </summary>
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool dRetVal = false;
            // Start_Service runs whether or not the case is selected, and Stop_Service is reached
            // on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Enums in Mask 2 Set
                List<byte> mask2List = new List<byte>();
                // TAS_Vrect_Max_W sets the mask; ValidateTest expects command value 2 for this
                // case.
                mask2List = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TAS_Vrect_Max_W, -1);
                //Test Case Start
                ObjComm.StartTestCase_V_1_3(3, CoilType.SimulatedActiveCoil, SectionID.Active_Area_Section_AA1, false, true, mask2List);
                //Validation Based UserInteractions
                ObjComm.Pol_UserInteractions(TestAction.PowerInterrupt, CoilType.SimulatedOpenCoil, true, true);
                // The coil is first replaced by a simulated open coil with a power interrupt and
                // then placed again as the active coil; the wait below depends on this sequence.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.SimulatedActiveCoil, true, true);

                //wait for valid F/W msgs to validate further.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Update the all the phases with Updated QI & F/W Specific Msgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.VerifyDetachMandatoryResponse, CoilType.SimulatedActiveCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // The return value is not used as the verdict; the verdict is built in ValidateTest.
            return dRetVal;
        }

        public bool ValidateTest()
        {
            bool dRetVal = false;
            // Nothing captured is treated as a setup problem, with a rerun hint in the
            // description.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only index 0 is graded, even if the list holds more than one capture.
                dRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SetupValidationFailed);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return dRetVal;
        }

        /// <summary>
        /// Grades one capture. Subtest 1 is the command value, 3 is the consecutive-packet timing
        /// and 2 is T-terminate, added in that order. Exceptions are logged with the test id, and
        /// any subtests already added remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool dRetVal = false;
            QITestResult m_QITestCase_8_3_3_EPT_if, m_QITestCase_8_3_3_Tterminate, m_QITestCase_8_3_3_consEPTpkts;
            QIMsgElement iElement;
            List<QIMsg> EPTpkts;
            AssersionMsg assersion;
            QIMsg QiPowerLoss;
            try
            {
                //create the re-used object once
                m_QITestCase_8_3_3_EPT_if = new QITestResult("TD_8_3_3 : Verify EPT/if packet", 1);
                m_QITestCase_8_3_3_Tterminate = new QITestResult("TD_8_3_3 : Verify T-terminate", 2);
                m_QITestCase_8_3_3_consEPTpkts = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", 3);

                // Phase choice: the DigitalPingStage phase before the first
                // MandatoryResponsesStage phase, or the DigitalPingStage lookup with 1 when no
                // such stage is found.
                QIPhaseControl qip = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.MandatoryResponsesStage);
                if (qip == null)
                    qip = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.DigitalPingStage, 1);
                else
                    qip = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.DigitalPingStage, qip.index);
                if (qip != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qip, MsgType.QiPMU_Packet);
                    if (Illegal_pkt != null)
                    {
                        iElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.QI_Command);
                        // The packet's index and start and stop times are mapped before the
                        // verdict is set.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(m_QITestCase_8_3_3_EPT_if, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // A command value other than 2 is reported as SetupValidationFailed,
                        // because the tester sent the wrong EPT.
                        if (iElement.ParamValue == 2) //EPT/if is '2'
                        {
                            m_QITestCase_8_3_3_EPT_if.UpdateTestResult(TestResult.PASS);
                            m_QITestCase_8_3_3_EPT_if.UpdateTestDesc("Tester sent EPT/if data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            m_QITestCase_8_3_3_EPT_if.UpdateTestResult(TestResult.SetupValidationFailed);
                            m_QITestCase_8_3_3_EPT_if.UpdateTestDesc("Tester unable to send EPT/if data packet.");
                        }
                        qITest.AddTest(m_QITestCase_8_3_3_EPT_if);

                        // Switches to the last PMU packet in the phase, so the later searches look
                        // only at messages starting after the final EPT.
                        EPTpkts = qip.qIMsgs.FindAll(x => x.msgType == MsgType.QiPMU_Packet);
                        if (EPTpkts.Count > 0)
                            Illegal_pkt = EPTpkts.Last();
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(m_QITestCase_8_3_3_consEPTpkts, EPTpkts);
                        // The consecutive-packet check receives 60.0 and 20 unchanged and writes
                        // its verdict into subtest 3.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(m_QITestCase_8_3_3_consEPTpkts, EPTpkts, 60.0, 20);
                        qITest.AddTest(m_QITestCase_8_3_3_consEPTpkts);

                        // First choice for T-terminate is a firmware assertion of type 4105 after
                        // the last packet, evaluated against the coil voltage measurement.
                        assersion = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assersion != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(m_QITestCase_8_3_3_Tterminate, assersion, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // If there is no assertion, the first QI message of type 4066 after
                            // that packet is used; with neither message, subtest 2 fails with the
                            // detach text.
                            QiPowerLoss = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QiPowerLoss != null)
                            {
                                ObjComm.objhelper.GetT_terminate(m_QITestCase_8_3_3_Tterminate, QiPowerLoss, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                m_QITestCase_8_3_3_Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                m_QITestCase_8_3_3_Tterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(m_QITestCase_8_3_3_Tterminate);
                    }
                    else
                    {
                        // With no PMU packet in the phase, subtest 1 alone records the setup
                        // failure.
                        m_QITestCase_8_3_3_EPT_if.UpdateTestResult(TestResult.SetupValidationFailed);
                        m_QITestCase_8_3_3_EPT_if.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                        qITest.AddTest(m_QITestCase_8_3_3_EPT_if);
                    }
                }
                else
                {
                    // A missing ping phase gives the same single setup-failure subtest.
                    m_QITestCase_8_3_3_EPT_if.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    m_QITestCase_8_3_3_EPT_if.UpdateTestResult(TestResult.SetupValidationFailed);
                    qITest.AddTest(m_QITestCase_8_3_3_EPT_if);
                }

            }
            catch (Exception ex)
            {
                //ErrorLog
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }
            return dRetVal;
        }



        /// <summary>
        /// Returns one watch condition for waitforvalidMsgs: a QiPMU_Packet decoded as QI_EPT_Code,
        /// with status texts for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> QI_StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement QI_EPT = new StatusMessageElement(MsgType.QiPMU_Packet, false, 1, MsgDecodedEnum.QI_EPT_Code);
            //updating the respective objects with the custom message
            QI_EPT.strReceivedExpData = "Tester sent EPT data packet.";
            QI_EPT.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            //Adding to the list which is passed to the respective (matching msgtype) phase index.

            QI_StatusMsgs.Add(QI_EPT);

            StatusMessage Status_QImsgs = new StatusMessage(QI_StatusMsgs, 1);
            return Status_QImsgs;
        }

    }
}
