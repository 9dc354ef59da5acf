/*
 * Runs an EPP-only FOD calibration check with a multi-coil tester and spacer placed on the base
 * station. ExecuteTestcase configures the tester, has the operator swap coils, sets received power
 * offsets according to potential power, and stores one capture. ValidateTest hands the first
 * capture to Run_5_4_3_4, which locates the FOD calibration phase. That method times from the
 * received power packet before the first mode 2 packet to the base station's reply to that mode 2
 * packet. It also checks the guaranteed power negotiation. Verdicts go to
 * testCase.TestResultObject, and one timing measurement goes to testCase.m_MeasurementObj.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Linq;
using System.Windows;
using TelroTra;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_4_Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a : iTestCase
    {
        #region Data members

        #region Declarations

        /// <summary>
        /// Comm object fetched in the constructor. All tester, prompt and phase helper calls go
        /// through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Appended once per selected run. Only element 0 is validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public members
        /// <summary>
        /// Must be set before running. Its result object and measurement list receive all output
        /// from this class.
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

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }


        #endregion

        #endregion

        ///<summary>
        /// -TPT_TD_5_4_3_4_Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a
        /// -No.of.TestResults - 3
        /// <Remarks>Verify TX BPP measures received power at start of calibration phase</Remarks>
        ///</summary>
        #region Constructor

        public TD_5_4_3_4_Test_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            //--Instantiate the qi validate helper class;
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        /// <summary>
        /// Start_Service and Stop_Service both sit inside the selection check, so an unselected
        /// case never starts the service. Returns false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {

                if (testCase.TestResultObject.m_IsSelected)
                {
                    #region Subtest 1
                    ObjComm.Start_Service(testCase.TestId);

                    // Static flag read outside this class. It is set here and never reset.
                    QIHelper.isFODWithNoLoadRamp = true;

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MP_A11_LOAD_RAMP_FOD, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);
                    // Starts tester case 32 with the same coil type that was given to
                    // CoilSelection.
                    ObjComm.StartTestCase(32, 2, CoilType.MP_A11_LOAD_RAMP_FOD, true, false, false);

                    m_ObjComm.ShowMessage_Place_and_remove("Place TPR#MP3 Coil along with 1.5mm spacer on the base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                    // After the placement prompt, a remove of MP_BC_FOD_11_Large, a pause and a
                    // place of MP_A11_LOAD_RAMP_FOD follow, so traffic is captured from a fresh
                    // placement.
                    ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.MP_BC_FOD_11_Large);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.MP_A11_LOAD_RAMP_FOD, true);

                    // The offset list is chosen by potential power with a strict comparison. A
                    // potential power of 15 selects the 705 list, while exactly 10 selects the 470
                    // list. Each list has three equal entries paired with three zero values.
                    if (CommonHelper.PotentialPowerValue > 10)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 705, 705, 705 }, new List<double> { 0, 0, 0 });
                    else
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 470, 470, 470 }, new List<double> { 0, 0, 0 });
                    // Set after placement and before the wait. Subtest 3 later checks the
                    // negotiation recorded in this capture.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);
                    // Waits up to five minutes for both status elements from AddStatusMsgs. The
                    // capture is stored afterwards whether or not they were seen.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.MP_A11_LOAD_RAMP_FOD));

                    ObjComm.Stop_Service(testCase.TestId);
                    #endregion
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.N_Tested);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            #region Return Block
            return retVal;
            #endregion
        }

        public bool ValidateTest()
        {
            bool retVal = false;

            try
            {

                // No capture means either the case was not selected or the profile was not EPP.
                // The N_Tested verdict of a non-EPP run is kept, and any other state becomes
                // UnExpectedOutput.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult test = testCase.TestResultObject;
                    // An aborted run is reported as TIMEOUT, and Run_5_4_3_4 is never called for
                    // it.
                    if (test.TestResult == TestResult.Aborted)
                    {
                        test.TestResult = TestResult.TIMEOUT;
                        return retVal;
                    }

                    else
                        Run_5_4_3_4(test, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.N_Tested)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.UnExpectedOutput);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only. Subtests and measurements added before the throw
                // stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> " + "ValidateTest()" + ex);
            }
            return retVal;
        }


        /// <summary>
        /// Subtest 1 requires a calibration phase. Once that phase exists, subtests 2 and 3 are
        /// each evaluated and recorded independently of one another. The local named
        /// PowerTransferPhase holds the FOD_CALIBRATION phase found below.
        /// </summary>
        public bool Run_5_4_3_4(QITestResult qITest, QIvalidationhelper qIvalidationhelpers)
        {
            bool retval = false;

            #region TestCase1
            QITestResult subtest1 = new QITestResult("TD_5_4_3_4 : Verify Power Transfer phase", 1);
            QITestResult subtest2 = new QITestResult("TD_5_4_3_4 : Verify timing between RP/1 packet and response of next RP/2 packet", 2);
            QITestResult subtest3 = new QITestResult("TD_5_4_3_4 : Verify Guaranteed Power is negotiated to potential power", 3);

            QIPhaseControl PowerTransferPhase = new QIPhaseControl();
            // First searches for a power transfer phase with message type
            // Power_Transmitter_Data_Not_Available. If one is found, it takes the FOD_CALIBRATION
            // phase preceding it. Otherwise it searches for a FOD_CALIBRATION phase directly with
            // the same message type.
            QIPhaseControl Calibe_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Power_Transmitter_Data_Not_Available);
            if (Calibe_Phase != null)
                PowerTransferPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers.QIPhaseControl, Phase_Type.FOD_CALIBRATION, Calibe_Phase.index);
            else
                PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers.QIPhaseControl, Phase_Type.FOD_CALIBRATION, 0, 0, MsgType.Power_Transmitter_Data_Not_Available);


            if (PowerTransferPhase != null)
            {
                subtest1.UpdateTestResult(TestResult.PASS);
                qITest.AddTest(subtest1);

                List<QIMsg> RP1_Mode = new List<QIMsg>();
                List<QIMsg> RP2_Mode = new List<QIMsg>();

                // Collects each RP2_8PP packet that is immediately followed by an ACK. The bound
                // Count - 1 keeps i + 1 in range, and an empty phase runs the loop zero times.
                // RP1_Mode gets the RP packets, and RP2_Mode gets the ACKs at matching indexes.
                for (int i = 0; i < PowerTransferPhase.qIMsgs.Count - 1; i++)
                {
                    if (PowerTransferPhase.qIMsgs[i].msgType == MsgType.RP2_8PP && PowerTransferPhase.qIMsgs[i + 1].msgType == MsgType.ACK)
                    {
                        RP1_Mode.Add(PowerTransferPhase.qIMsgs[i]);
                        RP2_Mode.Add(PowerTransferPhase.qIMsgs[i + 1]);
                    }
                }

                QIMsg firstmsgpkt_RPP2 = null;
                QIMsg Received_Msgpkt_to_RPP2 = null;
                double Timing = 0;

                // Scans every acknowledged RP packet and keeps the first one with RP mode 2 whose
                // predecessor is not mode 2. Its predecessor is taken as the mode 1 packet. A mode 2
                // packet at index 0 is skipped, because it has no earlier packet to time from.
                for (int i = 0; i < RP1_Mode.Count; i++)
                {
                    // Example: acknowledged RP packets with modes 1, 1, 2, 2 match at i = 2. The
                    // packet at index 1 becomes the start and the packet at index 2 is the one
                    // whose reply is timed. At i = 3 the start is already set, so nothing changes.
                    // A missing RP_MODE element yields null, which never equals 2.
                    QIMsgElement RP_Mode = ObjComm.objhelper.GetQIdecodedElement(RP1_Mode[i].iMsgElements, MsgDecodedEnum.RP_MODE);
                    if (RP_Mode?.DecodedVal == 2)
                    {
                        if (!(i - 1 < 0) && firstmsgpkt_RPP2 == null && ObjComm.objhelper.GetQIdecodedElement(RP1_Mode[i - 1].iMsgElements, MsgDecodedEnum.RP_MODE)?.DecodedVal != 2)
                        {
                            firstmsgpkt_RPP2 = RP1_Mode[i - 1];
                            Received_Msgpkt_to_RPP2 = RP1_Mode[i];

                        }
                    }

                }

                // Both packets are assigned together. Their absence means no change into mode 2
                // was captured, and it is reported as the tester failing to send calibration
                // loads.
                if (Received_Msgpkt_to_RPP2 != null && firstmsgpkt_RPP2 != null)
                {
                    // The reply to the mode 2 packet is looked up among the calibration phase's
                    // messages.
                    QIMsg Msgpkt_Offset_mtp3 = ObjComm.objhelper.GetQImessageResponse(PowerTransferPhase.qIMsgs, Received_Msgpkt_to_RPP2, MsgDecodedEnum.OFFSET_MTP3);
                    if (Msgpkt_Offset_mtp3 != null)
                    {
                        // Timing runs from the end of the preceding packet to the start of the
                        // reply. Example: a stop of 3.2 and a reply start of 7.0 give 3.8, which
                        // passes. A stop of 1.5 and a reply start of 12.0 give 10.5, which fails.
                        Timing = (Msgpkt_Offset_mtp3.dStartTime - firstmsgpkt_RPP2.dStopTime);
                        // Recorded as a T_limit timing measurement, with the reply start time and
                        // the computed timing converted to strings.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_limit", Msgpkt_Offset_mtp3.dStartTime.ToString(), Timing.ToString(), Measurement_Unit.TIMING));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(subtest2, Msgpkt_Offset_mtp3.GlobalPktIndex, firstmsgpkt_RPP2.dStopTime, Msgpkt_Offset_mtp3.dStartTime);
                        // The limit is strict, so a timing of exactly 10 fails.
                        if (Timing < 10)
                        {
                            subtest2.UpdateTestDesc("Response time from RPP with mode 1 to responnse of RPP with mode 2 is " + StaticHelpers.FormatTime(Timing, Units.SECONDS) + "Secs");
                            subtest2.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(subtest2);
                        }
                        else
                        {
                            subtest2.UpdateTestDesc("Response time from RPP with mode 1 to responnse of RPP with mode 2 is " + StaticHelpers.FormatTime(Timing, Units.SECONDS) + "Secs");
                            subtest2.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(subtest2);
                        }
                    }
                    else
                    {
                        subtest2.UpdateTestDesc("No response observed for RP packet with mode 2");
                        subtest2.UpdateTestResult(TestResult.UnExpectedOutput);
                        qITest.AddTest(subtest2);
                    }
                }
                else
                {
                    subtest2.UpdateTestResult(TestResult.UnExpectedOutput);
                    subtest2.UpdateTestDesc("Tester failed to send calibration phase loads, verify the setup and rerun.");
                    qITest.AddTest(subtest2);
                }


                // Negotiation is searched backwards from the calibration phase's index.
                QIPhaseControl NegotiationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers.QIPhaseControl, Phase_Type.Negotiation_phase, PowerTransferPhase.index);
                if (NegotiationPhase != null)
                {
                    // The helper writes subtest 3's verdict from the negotiation phase that was
                    // found.
                    ObjComm.objhelper.ValidateGuarenteedPowerNegotiatedtoPotentialPower(subtest3, NegotiationPhase, false);
                    qITest.AddTest(subtest3);
                }
                else
                {
                    subtest3.UpdateTestResult(TestResult.UnExpectedOutput);
                    subtest3.UpdateTestDesc("BSUT failed to enter into Negotiataion phase, verify the setup and rerun.");
                    qITest.AddTest(subtest3);
                }

            }
            else
            {
                subtest1.UpdateTestDesc("BSUT couldnot enter into power transfer phase,Verify the setup and re-run again.");
                subtest1.UpdateTestResult(TestResult.UnExpectedOutput);
                qITest.AddTest(subtest1);
            }
            #endregion
            return retval;
        }
        /// <summary>
        /// Two elements make up the wait condition: SIG_STRNGTH marks communication, and RP2_8PP
        /// marks that the tester has sent an RP packet. The count passed to StatusMessage is 2,
        /// equal to the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Messages = new List<StatusMessageElement>();

            StatusMessageElement pg1element2 = new StatusMessageElement(MsgType.SIG_STRNGTH, false, 1, MsgDecodedEnum.OFFSET_MTP3, null)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            Messages.Add(pg1element2);

            StatusMessageElement element3 = new StatusMessageElement(MsgType.RP2_8PP, false, 2, MsgDecodedEnum.OFFSET_MTP3, null)
            {
                strReceivedExpData = "Tester sent RP packet.",
                strNotreceivedExpData = "Tester yet to send RP packet, please adjust the coil"
            };
            Messages.Add(element3);

            StatusMessage StatusMsg = new StatusMessage(Messages, 2);
            return StatusMsg;
        }
    }
}
