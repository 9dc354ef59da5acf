/*
 * Runs and grades a shorter MPP power-transfer scenario on the reference coil, using the same
 * capture and validation flow as TD_1_11_23_1 with three sub-results instead of five.
 * ExecuteTestcase prompts for removing and placing the receiver and stores the capture.
 * ValidateTest grades the first stored capture through ValidateSubtest. The walk covers a
 * restricted phase, the adjacent analog ping, an identification phase, a second restricted phase
 * holding a hold-off packet, and the control-error run in the power transfer phase. The EPT/RST
 * and re-ping timing checks are not part of this case. The ID and XID lookups in the first phase
 * pass expected values 2 and 254, and the second restricted phase is keyed on the hold-off packet.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.PowerTransferPhase
{
    /// <summary>
    /// Both public methods dereference testCase, so it has to be assigned before either of them
    /// runs.
    /// </summary>
    public class TD_1_11_24_MPP_PTX_CPX_POW_ADVERISE_MPP_SUPPORT : iTestCase
    {
        #region Private Variables

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected ExecuteTestcase run appends one capture here, and ValidateTest grades only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region iTestCasePublicVariables
        /// <summary>
        /// This structure contains test information for test launch
        /// </summary>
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




        #endregion
        /// <summary>
        /// The capture list starts empty, so ValidateTest reports Error unless a selected
        /// ExecuteTestcase run came first.
        /// </summary>
        public TD_1_11_24_MPP_PTX_CPX_POW_ADVERISE_MPP_SUPPORT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        #region PublicMethods
        /// <summary>
        /// The service is started and stopped whether or not the test is selected. The returned
        /// status is left unchanged, and results travel through the result objects.
        /// </summary>
        public Boolean ExecuteTestcase()
        {
            Boolean status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType lstrReferenceCoil = CoilType.RefMPP_PTX_Coil;
                // The run starts on the reference coil in the power transfer phase, before the
                // user prompts that follow.
                ObjComm.startTestCase_MPP((uint)12, lstrReferenceCoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null);
                // The removal prompt comes before the placement prompt, and both happen before the
                // message wait begins.
                ObjComm.Pol_UserInteractions(TestAction.RemovePRU, CoilType.MPP_PRX_Coil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PlacePRU, lstrReferenceCoil, true, true);
                // Messages are collected from the current iFWmsupdateCount onward. Getupdatedmsgs
                // then hands them to the capture entry stored below.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, lstrReferenceCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return status;
        }
        /// <summary>
        /// Once the sub-results are added, the result object's current TestResult is written back
        /// through UpdateTestResult. An empty capture list gives Error instead.
        /// </summary>
        public Boolean ValidateTest()
        {
            Boolean status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return status;
        }
        /// <summary>
        /// Each lookup starts from a phase index found earlier, so the capture must contain these
        /// phases in order. An exception ends the walk and is logged, while sub-results already
        /// added stay on testobj.
        /// </summary>
        public Boolean ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            Boolean status = false;
            // Only three sub-results exist here, and each is added only if the walk reaches it.
            QITestResult TestRes1 = new QITestResult("TD_1_11_24 : Verify Restricted mode at 128kHz", 1);
            QITestResult TestRes2 = new QITestResult("TD_1_11_24 : Verify Reping at 360kHz", 2);
            QITestResult TestRes3 = new QITestResult("TD_1_11_24 : Verify PTphase MPP_ACK response", 3);
            try
            {
                // The first restricted phase is located by an Extended_Identification packet
                // rather than by Configuration_16, with the search starting at index 0.
                QIPhaseControl PT_Hold_Off_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_Restricted, 0, 0, MsgType.Extended_Identification);
                if (PT_Hold_Off_phase != null)
                {
                    // Unlike TD_1_11_23_1, the lookup passes 2 as the expected Device_Type value.
                    QIMsg IDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PT_Hold_Off_phase.qIMsgs, MsgType.Identification_1, MsgDecodedEnum.Device_Type, 2);
                    if (IDPkt != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(TestRes1, IDPkt, 2, 0, -1, 1, -1, -1);
                        // The XID packet is located with 254 as the expected major version. It is
                        // not passed to Verify_MPP_ExtendedIdentificationPacket before TestRes1 is
                        // marked PASS.
                        QIMsg XIDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PT_Hold_Off_phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_Protocol_Major_Version, 254);
                        if (XIDPkt != null)
                        {
                            TestRes1.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(TestRes1);
                            // The AnalogPing must be the very next phase. For example, a
                            // restricted phase at 6 needs a ping at 7, otherwise the branch at 529
                            // is taken.
                            QIPhaseControl ReversePower_phase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.AnalogPing && x.index == PT_Hold_Off_phase.index + 1);
                            if (ReversePower_phase != null)
                            {
                                // The identification phase is searched from the ping's index
                                // onward.
                                QIPhaseControl IDCFG_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_Identification, ReversePower_phase.index, 0, MsgType.Configuration_16);
                                if (IDCFG_phase != null)
                                {
                                    // TestRes2 is marked PASS as soon as the identification phase
                                    // exists. Later steps can overwrite it with Error.
                                    TestRes2.UpdateTestResult(TestResult.PASS);
                                    // Searches from the re-ping identification phase's index for a
                                    // restricted phase that holds a hold-off packet.
                                    QIPhaseControl MPP_PT_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_Restricted, IDCFG_phase.index, 0, MsgType.Power_Control_Hold_off_6);
                                    if (MPP_PT_phase != null)
                                    {
                                        QIMsg IDPkt2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_PT_phase.qIMsgs, MsgType.Identification_1, MsgDecodedEnum.Device_Type, -1);
                                        if (IDPkt2 != null)
                                        {
                                            // The second ID packet's checks are written into
                                            // TestRes2.
                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(TestRes2, IDPkt2, 2, 0, -1, 1, -1, -1);
                                            TestRes2.UpdateTestResult(TestResult.PASS);
                                            QIMsg XIDPkt2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_PT_phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_Protocol_Major_Version, -1);
                                            if (XIDPkt2 != null)
                                            {
                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(TestRes2, XIDPkt2, 254, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                                TestRes2.UpdateTestResult(TestResult.PASS);
                                                // The iMsgInd of this hold-off packet is the lower
                                                // bound of the CE window used at 473.
                                                QIMsg PowerControlHoldoff_1 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(MPP_PT_phase, MsgType.Power_Control_Hold_off_6, 1);
                                                if (PowerControlHoldoff_1 != null)
                                                {
                                                    var PowerControlHoldOff_value = PowerControlHoldoff_1.iMsgElements.GetMsgElement(MsgDecodedEnum.PH_Count);
                                                    // The hold-off count must decode to exactly 20,
                                                    // otherwise Error is recorded. The value is added to
                                                    // the description in milliseconds either way.
                                                    if (PowerControlHoldOff_value.DecodedVal == 20)
                                                        TestRes2.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        TestRes2.UpdateTestResult(TestResult.Error);
                                                    TestRes2.UpdateTestDesc(" PRX PowerControlHoldoff value" + StaticHelpers.FormatTime(PowerControlHoldOff_value.DecodedVal, Units.MILLI), -1);
                                                    testobj.AddTest(TestRes2);
                                                    // This power transfer phase is searched from index
                                                    // 0, not from the restricted phase found above.
                                                    QIPhaseControl PT_AckPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Configuration_16);
                                                    if (PT_AckPhase != null)
                                                    {
                                                        // This picks the first CE_3 packet whose control
                                                        // error lies between -3 and 3 inclusive. For
                                                        // example, with values 10, -5, -2, the packet
                                                        // carrying -2 is chosen.
                                                        QIMsg LastCEV_Packet = PT_AckPhase.qIMsgs.Find(x => x.msgType == MsgType.CE_3 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE).DecodedVal <= 3 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE).DecodedVal >= -3);
                                                        if (LastCEV_Packet != null)
                                                        {
                                                            // The window covers CE_3 packets strictly after the
                                                            // hold-off packet and up to and including the chosen
                                                            // one. For example, with the hold-off at 30 and the
                                                            // chosen packet at 44, packets 31 to 44 are
                                                            // included.
                                                            List<QIMsg> listofCEPackets = PT_AckPhase.qIMsgs.FindAll(x => x.msgType == MsgType.CE_3 && x.iMsgInd > PowerControlHoldoff_1.iMsgInd && x.iMsgInd <= LastCEV_Packet.iMsgInd);
                                                            if (listofCEPackets != null)
                                                            {
                                                                // Verify_All_CE_Response writes its checks of these
                                                                // packets into TestRes3.
                                                                ObjComm.obj_MPPhelper.Verify_All_CE_Response(PT_AckPhase.qIMsgs, listofCEPackets, TestRes3);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            TestRes3.UpdateTestResult(TestResult.Error);
                                                            TestRes3.UpdateTestDesc("CEV ezxecution not up to + or - 1 value");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        TestRes3.UpdateTestResult(TestResult.Error);
                                                        TestRes3.UpdateTestDesc("nter-Power Transfer Phase is missing, verify & rerun");
                                                    }
                                                    // Unlike TD_1_11_23_1, TestRes3 is added here
                                                    // whichever CE branch ran, so any run that reaches
                                                    // the hold-off packet always reports it.
                                                    testobj.AddTest(TestRes3);
                                                }
                                                else
                                                {
                                                    TestRes2.UpdateTestResult(TestResult.Error);
                                                    TestRes2.UpdateTestDesc("Power_Control_Hold_off packet was not found, verify setup and rerun");
                                                    testobj.AddTest(TestRes2);
                                                }
                                            }
                                            else
                                            {
                                                TestRes2.UpdateTestResult(TestResult.Error);
                                                TestRes2.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun");
                                                testobj.AddTest(TestRes2);
                                            }
                                        }
                                        else
                                        {
                                            TestRes2.UpdateTestResult(TestResult.Error);
                                            TestRes2.UpdateTestDesc("360KHZ Identification packet is missing, verify setup and rerun");
                                            testobj.AddTest(TestRes2);
                                        }
                                    }
                                    else
                                    {
                                        TestRes2.UpdateTestResult(TestResult.Error);
                                        TestRes2.UpdateTestDesc("360KHZ Identification phase is missing , verify setup and rerun");
                                        testobj.AddTest(TestRes2);
                                    }
                                }
                                else
                                {
                                    TestRes2.UpdateTestResult(TestResult.Error);
                                    TestRes2.UpdateTestDesc("PTX failed to Re-ping,after removing power signal");
                                    testobj.AddTest(TestRes2);
                                }
                            }
                            else
                            {
                                TestRes2.UpdateTestResult(TestResult.Error);
                                TestRes2.UpdateTestDesc("PTx failed to remove power signal, verify setup and rerun");
                                testobj.AddTest(TestRes2);
                            }



                        }
                        else
                        {
                            TestRes1.UpdateTestResult(TestResult.Error);
                            TestRes1.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun");
                            testobj.AddTest(TestRes1);
                        }
                    }
                    else
                    {
                        TestRes1.UpdateTestResult(TestResult.Error);
                        TestRes1.UpdateTestDesc("Identification phase is missing, verify setup and rerun");
                        testobj.AddTest(TestRes1);
                    }
                }
                else
                {
                    TestRes1.UpdateTestResult(TestResult.Error);
                    TestRes1.UpdateTestDesc("Identification phase is missing, verify setup and rerun");
                    testobj.AddTest(TestRes1);
                }
            }
            catch (Exception ex)
            {
                // The log entry carries the test id and the method name together with the
                // exception text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return status;
        }
        #endregion
    }
}
