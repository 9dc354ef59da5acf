/*
 * Runs a negative power-transfer case in which the TAS_Rs mask configures the tester, and grading
 * expects EPT command value 13. ExecuteTestcase performs the setup, waits for an EPT packet and
 * stores one capture. ValidateTest() then grades that capture in the same way as the other EPT
 * cases: the ping phase is found, and the command value, the consecutive EPT timing and
 * T-terminate after the last EPT packet become subtests. T-terminate is taken from a firmware
 * assertion when one follows the packet, otherwise from a QI message, and otherwise it is a FAIL.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase is null until assigned, and both entry points dereference it.
    /// </summary>
    internal class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_012 : iTestCase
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
        /// Gets the tester link and an empty capture list; an empty list later means a setup
        /// failure.
        /// </summary>
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_012()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool dRetVal = false;
            // The service starts even for an unselected case, and Stop_Service runs afterwards in
            // either case.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Enums in Mask 2 Set
                List<byte> mask2List = new List<byte>();
                // The mask comes from TAS_Rs, and the expected command value for this mask is 13.
                mask2List = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TAS_Rs, -1);
                //Test Case Start
                ObjComm.StartTestCase_V_1_3(3, CoilType.SimulatedActiveCoil, SectionID.Active_Area_Section_AA1, false, true, mask2List);
                //Validation Based User Interactions
                ObjComm.Pol_UserInteractions(TestAction.PowerInterrupt, CoilType.SimulatedOpenCoil, true, true);
                // The power interrupt with the open coil must come before the active coil is
                // placed again, so the awaited EPT follows the new placement.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.SimulatedActiveCoil, true, true);

                //wait for valid F/W msgs to validate further.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Update the all the phases with Updated QI & F/W Specific Msgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.VerifyDetachMandatoryResponse, CoilType.SimulatedActiveCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // The verdict is not returned from here; it is produced by ValidateTest.
            return dRetVal;
        }

        public bool ValidateTest()
        {
            bool dRetVal = false;
            // When nothing was captured, the whole case is marked SetupValidationFailed with a
            // rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded.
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
        /// Builds subtests 1, 3 and 2 in that order into qITest. An exception stops grading and is
        /// only logged, so partial results can remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool dRetVal = false;
            QITestResult m_QITestCase_8_3_3_EPT_nfc, m_QITestCase_8_3_3_Tterminate, m_QITestCase_8_3_3_consEPTpkts;
            QIMsgElement iElement;
            List<QIMsg> EPTpkts;
            AssersionMsg powerloss;
            QIMsg QiPowerLoss;

            try
            {
                //create the re-used object once
                m_QITestCase_8_3_3_EPT_nfc = new QITestResult("TD_8_3_3 : Verify EPT/nfc packet", 1);
                m_QITestCase_8_3_3_Tterminate = new QITestResult("TD_8_3_3 : Verify T-terminate", 2);
                m_QITestCase_8_3_3_consEPTpkts = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", 3);

                // Uses the DigitalPingStage phase before the mandatory-responses phase if that
                // phase exists, otherwise the DigitalPingStage lookup with 1.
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
                        // Any value other than 13 marks subtest 1 as a setup failure, not a FAIL.
                        if (iElement.ParamValue == 13) //EPT/nfc is '13'
                        {
                            m_QITestCase_8_3_3_EPT_nfc.UpdateTestResult(TestResult.PASS);
                            m_QITestCase_8_3_3_EPT_nfc.UpdateTestDesc("Tester sent EPT/nfc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            m_QITestCase_8_3_3_EPT_nfc.UpdateTestResult(TestResult.SetupValidationFailed);
                            m_QITestCase_8_3_3_EPT_nfc.UpdateTestDesc("Tester unable to send EPT/nfc data packet.");
                        }
                        // Here the index and timing are mapped after the verdict, but still on
                        // both branches.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(m_QITestCase_8_3_3_EPT_nfc, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(m_QITestCase_8_3_3_EPT_nfc);

                        // The last PMU packet in the phase becomes the reference, so T-terminate
                        // and the searches below start from the final EPT.
                        EPTpkts = qip.qIMsgs.FindAll(x => x.msgType == MsgType.QiPMU_Packet);
                        if (EPTpkts.Count > 0)
                            Illegal_pkt = EPTpkts.Last();
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(m_QITestCase_8_3_3_consEPTpkts, EPTpkts);
                        // 60.0 and 20 are passed through unchanged and set the verdict of subtest
                        // 3.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(m_QITestCase_8_3_3_consEPTpkts, EPTpkts, 60.0, 20);
                        qITest.AddTest(m_QITestCase_8_3_3_consEPTpkts);

                        // powerloss holds the first firmware assertion of type 4105 that starts
                        // after the reference packet; it takes precedence over the QI message
                        // fallback.
                        powerloss = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        if(powerloss != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(m_QITestCase_8_3_3_Tterminate, powerloss, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Otherwise, the first QI message of type 4066 after that packet is
                            // used; with neither message, subtest 2 is a FAIL.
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
                        // No PMU packet in the phase means only subtest 1 is added, as a setup
                        // failure.
                        m_QITestCase_8_3_3_EPT_nfc.UpdateTestResult(TestResult.SetupValidationFailed);
                        m_QITestCase_8_3_3_EPT_nfc.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                        qITest.AddTest(m_QITestCase_8_3_3_EPT_nfc);
                    }
                }
                else
                {
                    // No ping phase means the same single setup-failure subtest.
                    m_QITestCase_8_3_3_EPT_nfc.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    m_QITestCase_8_3_3_EPT_nfc.UpdateTestResult(TestResult.SetupValidationFailed);
                    qITest.AddTest(m_QITestCase_8_3_3_EPT_nfc);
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
        /// Gives waitforvalidMsgs one condition to wait for: a QiPMU_Packet decoded as QI_EPT_Code,
        /// plus the texts shown once it arrives or while it is still missing.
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
