/*
 * Runs an MPP test in which the tester injects a Charge_Status packet, then grades whether the
 * transmitter shuts down in time and pings again. ExecuteTestcase sends a two-byte payload with an
 * extra argument of 1 to startTestCase_MPP, prompts the operator, waits and stores one snapshot
 * for ValidateTest. ValidateSubtest checks that a FREQ_SEL Specific_Request in the ping phase
 * carries a PREFERRED_FREQ value of 1. It then finds a further phase from the ping phase's index
 * and a Calibration_Phase containing Charge_Status after that. Finally it times the first
 * End_Power_Transfer after that packet against a 0.028 limit.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_015 : iTestCase
    {
        /// <summary>
        /// Used for the tester calls here and for every obj_MPPhelper lookup during grading.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        /// <summary>
        /// Empty until a selected run of ExecuteTestcase adds its snapshot.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_015()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool fTestResult = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // An unselected test still starts and stops the service but records no snapshot, so
            // ValidateTest reports TestNotSupported.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType U0 = CoilType.E;
                // Only two bytes are sent here, and startTestCase_MPP also gets a trailing
                // argument of 1; the values are passed through as listed.
                List<byte> senddata = new List<byte>();
                senddata.Add(0x05);
                senddata.Add(0x10);

                ObjComm.startTestCase_MPP((ushort)TDEnum.TD_1_13_5_AC_PTX_DUT_TERM_005, CoilType.E, MPP_TestCase_Phase.ExecutionNoControl, true, true, senddata, 1);
                ObjComm.Pol_UserInteractions(TestAction.TuneInDUT, CoilType.A);
                ObjComm.Pol_UserInteractions(TestAction.ConfirmPowerSignal, U0);
                // The snapshot below is built only after this wait returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return fTestResult;
        }
        /// <summary>
        /// Reads only qIvalidationhelpers[0]. After ValidateSubtest, the parent's TestResult is fed
        /// back through UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool fTestResult = false;
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestNotSupported);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return fTestResult;
        }
        /// <summary>
        /// Four sub-results are prepared, and each failing stage adds one TestNotSupported entry.
        /// Sub1 covers three failures: no ping phase, no FREQ_SEL request, or a preferred-frequency
        /// value other than 1. Sub2 covers the missing follow-on phase, Sub3 the Charge_Status
        /// phase lookup, and Sub4 the shutdown timing. A run that reaches timing reports Sub3 and
        /// Sub4 only.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool fTestResult = false;
            try
            {
                QITestResult TD_1_11_15_Sub1 = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
                QITestResult TD_1_11_15_Sub2 = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
                QITestResult TD_1_11_15_Sub3 = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);
                QITestResult TD_1_11_15_Sub4 = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);

                QIPhaseControl PingPhaseObject = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase);
                if (PingPhaseObject != null)
                {
                    // Looks for a FREQ_SEL Specific_Request among the ping phase's own messages
                    // only, passing 240 unchanged. A null result means no such request was found
                    // and ends grading at Sub1.
                    QIMsg SRQ_FreqMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PingPhaseObject.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.FREQ_SEL, 240);
                    if (SRQ_FreqMsg != null)
                    {
                        // PREFERRED_FREQ is read from that message's decoded elements, and its
                        // ParamValue decides whether grading continues.
                        QIMsgElement PreferredFreqMsgElement = SRQ_FreqMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.PREFERRED_FREQ);

                        // Only a value of 1 continues; the failure text below ties that value to a
                        // 360 kHz request, and any other value ends at Sub1.
                        if (PreferredFreqMsgElement.ParamValue == 1)
                        {

                            // Looked up as Phase_Type.Ping_Phase with the first ping phase's index
                            // passed in; the index of the phase it returns in turn anchors the
                            // calibration search.
                            QIPhaseControl Neg_360_Khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, PingPhaseObject.index);
                            if (Neg_360_Khz != null)
                            {
                                // The phase must contain a Charge_Status message, the packet type
                                // treated below as the illegal one.
                                QIPhaseControl Calibration = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Calibration_Phase, Neg_360_Khz.index, 0, MsgType.Charge_Status);
                                if (Calibration != null)
                                {
                                    QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Calibration, MsgType.Charge_Status);
                                    // Sub3 passes as soon as the phase is found, and the mapping
                                    // records the packet's start in milliseconds.
                                    TD_1_11_15_Sub3.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_11_15_Sub3, Illegal_Pkt, "Tester Initiated Illegal packet at " + Illegal_Pkt.dStartTime.FormatTime(Units.MILLI));
                                    testobj.AddTest(TD_1_11_15_Sub3);


                                    // First End_Power_Transfer whose iMsgInd is greater than the
                                    // illegal packet's, or null if the capture has none after it.
                                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.End_Power_Transfer);
                                    if (MsgShutdown != null)
                                    {
                                        // Gap from the illegal packet's end to the shutdown's
                                        // start. Example: 0.800 and 0.825 give 0.025, under the
                                        // 0.028 limit, so with a later digital ping Sub4 passes
                                        // with a re-ping description; 0.800 and 0.830 give 0.030,
                                        // and Sub4 fails.
                                        double Ttermination_time = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;
                                        // An analog-ping phase anywhere in the capture makes Sub4
                                        // TestNotSupported, though the measured gap is still
                                        // mapped.
                                        QIPhaseControl Analogping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.AnalogPing);// We should not have Analog ping
                                        if (Analogping == null)
                                        {
                                            if (MsgShutdown.msgType == MsgType.End_Power_Transfer)
                                            {
                                                // Only a Digital_Ping after the shutdown message
                                                // counts toward the pass.
                                                QIMsg MsgPowerReduction = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.Digital_Ping);
                                                // The range is open at zero and closed at 0.028. An
                                                // out-of-range gap fails with no description, while
                                                // an in-range gap without a later ping fails with
                                                // the re-ping message.
                                                if ((Ttermination_time > 0) && (Ttermination_time <= 0.028) && MsgPowerReduction != null)
                                                {
                                                    TD_1_11_15_Sub4.UpdateTestDesc("PTX reinitiated Re_Ping after Detach");
                                                    TD_1_11_15_Sub4.UpdateTestResult(TestResult.PASS);
                                                }
                                                else if ((Ttermination_time > 0) && (Ttermination_time <= 0.028) && MsgPowerReduction == null)
                                                {
                                                    TD_1_11_15_Sub4.UpdateTestResult(TestResult.FAIL);
                                                    TD_1_11_15_Sub4.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");
                                                }
                                                else
                                                    TD_1_11_15_Sub4.UpdateTestResult(TestResult.FAIL);
                                                // Attached for every outcome of the timing check,
                                                // linking the packet's global index and both
                                                // timestamps.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_11_15_Sub4, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + Ttermination_time.FormatTime());
                                            }
                                            else
                                            {
                                                TD_1_11_15_Sub4.UpdateTestResult(TestResult.FAIL);
                                                TD_1_11_15_Sub4.UpdateTestDesc("BSUT failed to remove Power Signal");
                                            }
                                            testobj.AddTest(TD_1_11_15_Sub4);
                                        }
                                        else
                                        {
                                            TD_1_11_15_Sub4.UpdateTestResult(TestResult.TestNotSupported);
                                            TD_1_11_15_Sub4.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TD_1_11_15_Sub4, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + Ttermination_time.FormatTime());
                                            testobj.AddTest(TD_1_11_15_Sub4);
                                        }

                                    }
                                    else
                                    {
                                        TD_1_11_15_Sub4.UpdateTestResult(TestResult.TestNotSupported);
                                        TD_1_11_15_Sub4.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                                        testobj.AddTest(TD_1_11_15_Sub4);
                                    }

                                }
                                else
                                {
                                    TD_1_11_15_Sub3.UpdateTestResult(TestResult.TestNotSupported);
                                    TD_1_11_15_Sub3.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                                    testobj.AddTest(TD_1_11_15_Sub3);
                                }
                            }
                            else
                            {
                                TD_1_11_15_Sub2.UpdateTestResult(TestResult.TestNotSupported);
                                TD_1_11_15_Sub2.UpdateTestDesc("BSUT failed to enter 360KHZ Negotiation Phase");
                                testobj.AddTest(TD_1_11_15_Sub2);
                            }
                        }
                        else
                        {
                            TD_1_11_15_Sub1.UpdateTestResult(TestResult.TestNotSupported);
                            TD_1_11_15_Sub1.UpdateTestDesc("Preferred frequeency not set to 360 in SRQ/Freq_sel packet");
                            testobj.AddTest(TD_1_11_15_Sub1);
                        }

                    }
                    else
                    {
                        TD_1_11_15_Sub1.UpdateTestResult(TestResult.TestNotSupported);
                        TD_1_11_15_Sub1.UpdateTestDesc("SRQ/Freq_sel packet not found, verify & rerun");
                        testobj.AddTest(TD_1_11_15_Sub1);
                    }

                }
                else
                {
                    TD_1_11_15_Sub1.UpdateTestResult(TestResult.TestNotSupported);
                    TD_1_11_15_Sub1.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(TD_1_11_15_Sub1);
                }
            }

            catch (Exception ex)
            {
                // Logs the test ID and the exception; earlier sub-results stay on testobj, and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (testCase.TestId + " --> ValidateSubtest()" + ex));
            }
            return fTestResult;
        }
    }


}
