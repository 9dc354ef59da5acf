/*
 * Runs section 8 test 18, in which an ADC authentication packet appears in the RP phase, and
 * grades the captured traffic. ExecuteTestcase starts the list from a different enum code followed
 * by 0x10 and 0x10, prompts the user to place and then remove the device, waits for a
 * configuration packet and an ADC packet, and stores the capture. ValidateTest then adds up to
 * three sub-results to testCase.TestResultObject: the ADC packet and its position after the
 * configuration packet, T_terminate, and the configuration packet. ExecuteTestcase must run first
 * because the capture is the only state passed between the two.
 */
using System;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase; testCase must be assigned before ExecuteTestcase or the parameterless
    /// ValidateTest, both of which dereference it directly.
    /// </summary>
    class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_026:iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get; set; } = null;
        public QI_TesterCommCfg ObjComm { get; set; } = null;
        /// <summary>
        /// Holds at most one capture per run; ValidateTest reads only index 0 and reports
        /// INCONCLUSIVE when the list is empty.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get; set; } = null;
        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_026()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            ObjComm.Start_Service(testCase.TestId, null,false,223);
            // When the test is not selected, no capture is stored, so validation later ends
            // INCONCLUSIVE even though the service was started and stopped.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> qi_Enum_list = new List<byte>();
                // Unlike the RP cases, two bytes, 0x10 and 0x10, follow the enum code's bytes
                // before the list starts test 18.
                qi_Enum_list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTx_DIC_Not_Mgnd_Frq_Point_0x125, -1);
                qi_Enum_list.Add(0x10);
                qi_Enum_list.Add(0x10);
                ObjComm.StartTestCase_V_1_3(18, CoilType.PHONE_IN_COIL
                , SectionID.SECTION_8, false, true, qi_Enum_list, false, -1, true, 0);

                #region User Interaction 
                ObjComm.Pol_UserInteractions(TestAction.PLACE_RESTING_ON_CHARGER, CoilType.PHONE_IN_COIL);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_RESTING_FROM_CHARGER, CoilType.PHONE_IN_COIL);

                #endregion

                // The capture read just below only contains what arrived during this wait for the
                // AddStatusMsgs packets, bounded by the one-minute delay.
                ObjComm.waitforvalidMsgs(10,
                         ObjComm.QITimingParameters._1_MinutesDelay,
                         ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_Selection_For_Compliance, CoilType.PHONE_IN_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId,null,false);
            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bReturn;
        }

        /// <summary>
        /// Each lookup is gated on the one before: the RP phase, the ADC packet in it, the
        /// identification and configuration phase found from the RP phase's index, and the
        /// configuration packet there. A failed lookup adds only its own INCONCLUSIVE sub-result.
        /// </summary>
        public bool ValidateTest(QITestResult qITest , QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;

            try
            {
                QITestResult primResult = new QITestResult("TD_8_2_18 : Verify ADC/auth packet", 1);
                QITestResult terresult = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                QITestResult CFGresult = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);
                double refTime = 0.0;

                QIPhaseControl expected_rp_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.RPP, 0, 1, MsgType.NONE);
                if (expected_rp_phase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expected_rp_phase, MsgType.ADC_Authentication, 1);
                    if (Illegal_pkt != null)
                    {
                        // Finding the ADC packet is enough for PASS here; no payload check
                        // follows, so only the adjacency test below can change primResult.
                        primResult.UpdateTestResult(TestResult.PASS);

                        //Verify configuration
                        QIPhaseControl Expected_CFGphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, expected_rp_phase.index);
                        if (Expected_CFGphase != null)
                        {
                            QIMsg ExpectedCFG = ObjComm.objhelper.GetExpectedPacketfromPhase(Expected_CFGphase, MsgType.CFG_RP_CFG, 1);
                            if (ExpectedCFG != null)
                            {

                                // verifying the ADC packet is sent next immediate to CFG
                                QIMsg immedateRP = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, ExpectedCFG, true, MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode);
                                // A null immedateRP leaves the left side null, which never
                                // matches, so the INCONCLUSIVE branch also covers a missing
                                // follower.
                                if (immedateRP?.msgType == Illegal_pkt.msgType)
                                {
                                    primResult.UpdateTestResult(TestResult.PASS);
                                    // FormatTime with Units.MILLI puts the ADC packet's start time
                                    // in milliseconds into the description; no packet index or
                                    // timing mapping is recorded.
                                    primResult.UpdateTestDesc("ADC packet is sent next after to CFG packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                                    qITest.AddTest(primResult);
                                }
                                else
                                {
                                    primResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    primResult.UpdateTestDesc("ADC packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(primResult);
                                }

                                //verifying the T_terminate is less than 28ms
                                AssersionMsg coilVol = (qIvalidationhelper.FWassersionMsgs).Find(x => (int)x.msgType == (int)MsgType.AVR_COIL_VOLTAGE && x.dStartTime > Illegal_pkt.dStartTime);
                                if (coilVol != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(terresult, coilVol, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    QIMsg Avr_detached = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.AVR_DETACHED && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (Avr_detached != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(terresult, Avr_detached, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        terresult.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        terresult.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                qITest.AddTest(terresult);

                                // This call passes an extra argument, 1, to
                                // VerifyConfigurationPacket.
                                ObjComm.objhelper.VerifyConfigurationPacket(CFGresult, ExpectedCFG, 1);
                                qITest.AddTest(CFGresult);
                            }
                            else
                            {
                                CFGresult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                CFGresult.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(CFGresult);
                            }
                        }
                        else
                        {
                            CFGresult.UpdateTestResult(TestResult.INCONCLUSIVE);
                            CFGresult.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(CFGresult);
                        }
                    }
                    else
                    {
                        primResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        primResult.UpdateTestDesc("Tester unable to send ADC/auth data packet");
                        qITest.AddTest(primResult);
                    }
                }
                else
                {
                    // With no RP phase, primResult is judged over the whole capture using the
                    // message length for ADC_Authentication.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(primResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ADC_Authentication));
                    qITest.AddTest(primResult);
                }
            }
            catch (Exception ex)
            {
                // Only logged with the test ID; sub-results already in qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR,
                                            testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bReturn;
        }

        /// <summary>
        /// Lists the configuration packet as entry 1 and the ADC authentication packet as entry 2,
        /// both matched on the common response opcode; the 2 given to StatusMessage equals the list
        /// size.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> smg_elements = new List<StatusMessageElement>();
            StatusMessageElement ele = new StatusMessageElement(AppFrameWork.MsgType.CFG_RP_CFG, false, 1, MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode);
            ele.strReceivedExpData = "Tester sent Configuration packet.";
            ele.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            smg_elements.Add(ele);

            StatusMessageElement ele1 = new StatusMessageElement(AppFrameWork.MsgType.ADC_Authentication, false, 2, MsgDecodedEnum.P_PTU_RESPONSE_COMMON_OpCode);
            ele1.strReceivedExpData = "Tester sent ADC data packet.";
            ele1.strNotreceivedExpData = "Tester yet to send ADC data packet, please adjust the coil!";
            smg_elements.Add(ele1);

            StatusMessage stsmsg = new StatusMessage(smg_elements, 2);

            return stsmsg;
        }
    }
}
