/*
 * Runs a negative power-transfer case in which the tester should send an EPT packet with command
 * value 1, then grades what was captured. ExecuteTestcase drives the tester and stores one capture
 * in qIvalidationhelpers. ValidateTest() must run afterwards and grades only the first stored
 * capture into the case's result object. Grading adds up to three subtests: the EPT command value,
 * the timing of consecutive EPT packets, and T-terminate, which is measured from the last EPT
 * packet until a later detach message.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase starts null, so the caller must assign it before ExecuteTestcase or ValidateTest,
    /// because both read its TestId and TestResultObject.
    /// </summary>
    internal class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_002 : iTestCase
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
        /// Takes the tester link from QI_TesterCommCfg.GetTesterCommCfgObject and starts an empty
        /// capture list. If ExecuteTestcase adds nothing, ValidateTest() then reports a setup
        /// failure.
        /// </summary>
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool dRetVal = false;
            // The service is started even when the case is not selected. Stop_Service below runs
            // on both paths, so each Start is paired with a Stop unless a call in between throws.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            //Start the test case..
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Enums in Mask 2 Set
                List<byte> mask2List = new List<byte>();
                // The mask is built from TAS_Qrect_N; for this mask, ValidateTest expects command
                // value 1 in the EPT packet.
                mask2List = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TAS_Qrect_N, -1);
                //Test Case Start
                ObjComm.StartTestCase_V_1_3(3, CoilType.SimulatedActiveCoil, SectionID.Active_Area_Section_AA1, false, true, mask2List);
                //Validation Based User Interactions
                ObjComm.Pol_UserInteractions(TestAction.PowerInterrupt, CoilType.SimulatedOpenCoil, true, true);
                // Order matters: the power interrupt with the simulated open coil comes first, and
                // then the simulated active coil is placed again, so the messages waited for below
                // follow that placement.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.SimulatedActiveCoil, true, true);

                //wait for valid F/W msgs to validate further.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Update the all the phases with Updated QI & F/W Specific Msgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.VerifyDetachMandatoryResponse, CoilType.SimulatedActiveCoil));
            }
            // At most one capture is stored per run, tagged VerifyDetachMandatoryResponse for the
            // simulated active coil.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // No verdict is returned here; grading happens later in ValidateTest from the stored
            // capture.
            return dRetVal;
        }

        public bool ValidateTest()
        {
            bool dRetVal = false;
            // An empty list means the case was not selected or nothing was stored, and that is
            // reported as SetupValidationFailed rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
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
        /// Subtests are added to qITest in the order 1, 3, 2. An exception is only logged and ends
        /// grading, so subtests added before it stay in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool dRetVal = false;
            QITestResult m_QITestCase_8_3_3_EPT_cc, m_QITestCase_8_3_3_Tterminate, m_QITestCase_8_3_3_consEPTpkts;
            QIMsgElement iElement;
            List<QIMsg> EPTpkts;
            AssersionMsg assersion;
            QIMsg QiPowerLoss;

            try
            {
                //create the re-used object once
                m_QITestCase_8_3_3_EPT_cc = new QITestResult("TD_8_3_3 : Verify EPT/cc packet", 1);
                m_QITestCase_8_3_3_Tterminate = new QITestResult("TD_8_3_3 : Verify T-terminate", 2);
                m_QITestCase_8_3_3_consEPTpkts = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", 3);

                // If a MandatoryResponsesStage phase exists, the DigitalPingStage phase before its
                // index is used; otherwise the DigitalPingStage lookup with 1 is used. Either way,
                // qip is the ping phase where the EPT packets are expected.
                QIPhaseControl qip = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.MandatoryResponsesStage);
                if(qip==null)
                    qip = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.DigitalPingStage, 1);
                else
                    qip = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.DigitalPingStage, qip.index);
                if (qip != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qip, MsgType.QiPMU_Packet);
                    if (Illegal_pkt != null)
                    {
                        iElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.QI_Command);
                        // Index and timing are mapped before the verdict, so subtest 1 carries
                        // them whether it ends as PASS or as SetupValidationFailed.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(m_QITestCase_8_3_3_EPT_cc, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // A wrong command value means the tester did not send the intended EPT, so
                        // it counts as a setup failure, not a FAIL.
                        if (iElement.ParamValue == 1) //EPT/cc is '1'
                        {
                            m_QITestCase_8_3_3_EPT_cc.UpdateTestResult(TestResult.PASS);
                            m_QITestCase_8_3_3_EPT_cc.UpdateTestDesc("Tester sent EPT/cc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            m_QITestCase_8_3_3_EPT_cc.UpdateTestResult(TestResult.SetupValidationFailed);
                            m_QITestCase_8_3_3_EPT_cc.UpdateTestDesc("Tester unable to send EPT/cc data packet.");
                        }
                        qITest.AddTest(m_QITestCase_8_3_3_EPT_cc);

                        // The last PMU packet in the phase replaces the graded one, so T-terminate
                        // is measured from the final EPT sent. With packets starting at 1.00 s,
                        // 1.06 s and 1.12 s, only messages after 1.12 s are searched.
                        EPTpkts = qip.qIMsgs.FindAll(x => x.msgType == MsgType.QiPMU_Packet);
                        if (EPTpkts.Count > 0)
                            Illegal_pkt = EPTpkts.Last();
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(m_QITestCase_8_3_3_consEPTpkts, EPTpkts);
                        // 60.0 and 20 are passed to the helper as given; together with the
                        // description call, this sets the whole of subtest 3.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(m_QITestCase_8_3_3_consEPTpkts, EPTpkts, 60.0, 20);
                        qITest.AddTest(m_QITestCase_8_3_3_consEPTpkts);

                        // Firmware assertions of type 4105 that start after the last packet take
                        // precedence; if one is found, T-terminate comes from
                        // GetT_terminatefromCoilVtg with the measurement object.
                        assersion = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assersion != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(m_QITestCase_8_3_3_Tterminate, assersion, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback: the first QI message of type 4066 after the last packet.
                            // If neither message is found, subtest 2 is a FAIL.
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
                        // Phase found but no PMU packet: only subtest 1 is added, as a setup
                        // failure, and subtests 2 and 3 are skipped.
                        m_QITestCase_8_3_3_EPT_cc.UpdateTestResult(TestResult.SetupValidationFailed);
                        m_QITestCase_8_3_3_EPT_cc.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                        qITest.AddTest(m_QITestCase_8_3_3_EPT_cc);
                    }
                }
                else
                {
                    // No ping phase at all is handled the same way, with only subtest 1 added.
                    m_QITestCase_8_3_3_EPT_cc.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    m_QITestCase_8_3_3_EPT_cc.UpdateTestResult(TestResult.SetupValidationFailed);
                    qITest.AddTest(m_QITestCase_8_3_3_EPT_cc);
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
        /// Builds the single condition that waitforvalidMsgs watches for: a QiPMU_Packet decoded
        /// with QI_EPT_Code. The two strings are shown once the packet is seen or while it is still
        /// missing.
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
