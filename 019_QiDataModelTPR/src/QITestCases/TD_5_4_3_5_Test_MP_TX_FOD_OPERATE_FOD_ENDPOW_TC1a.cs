/*
 * Runs and judges one EPP-only test in which the tester, on a TPR#MP3 coil, reaches power
 * transfer, sends RP/4 and an EPT data packet, and the base station is expected to answer and go
 * back to digital ping. ExecuteTestcase configures the tester and guides the operator through
 * placing the coil. It then waits for the packets listed by AddStatusMsgs and stores the captured
 * messages as a QIvalidationhelper in qIvalidationhelpers. ValidateTest takes the first stored
 * helper and, unless the result is already FAIL, hands it to ValidateSubtest, which adds up to
 * five subresults to the test's QITestResult. ExecuteTestcase must therefore run before
 * ValidateTest, and both share m_ObjComm and the helper list.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest runs, as both read it without a
    /// null check.
    /// </summary>
    public class TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_ENDPOW_TC1a : iTestCase
    {
        #region Contructor
        public TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_ENDPOW_TC1a()
        {
            // Fetches the tester communication object; ObjComm and m_ObjComm name this same field,
            // so every tester call below goes through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty; ExecuteTestcase appends one helper per completed capture, ValidateTest
            // uses only the entry at index 0 and treats an empty list as a missing capture.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion


        #region Private Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<double> itempvalues = new List<double>();
        #endregion

        #region Public properties
        /// <summary>
        /// object for the current test cases.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Gets and sets the common configuration settings
        /// </summary>
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion
        #region Private Members
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion


        #region Public Methods
        /// <summary>
        /// Excutes the test case.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Returns false on every path, because ret is never assigned; outcomes are carried by
        /// testObj.TestResultObject and by the helper appended to qIvalidationhelpers. If the
        /// profile is EPP but the case is not selected, nothing is run or recorded.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            if (QIHelper._dutProfile == DutProfile.EPP) //To check whether given QI bsut is EPP or BPP
            {
                if (testCase.TestResultObject.m_IsSelected) //To check whether test case is selected to run
                {
                    // Opens the capture service for this test id before any tester configuration;
                    // Stop_Service below closes it once messages are collected.
                    ObjComm.Start_Service(testObj.TestId, null, false, 223);
                    CoilType LocCoil = CoilType.TPRMP3Coil;
                    
                    // Clears what the previous case left on the tester, then selects the MP3 coil,
                    // sets the reference Q factor and forces RPP mode with argument 4;
                    // ForceRPPMode(false, 4) at the end releases that mode.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                    // Static flags shared with helper code are set here for this run and are not
                    // reset anywhere in this class.
                    QIHelper.isFODWithNoLoadRamp = true;
                    CommonHelper.IsSkip_testCase = false;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(LocCoil, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(true, 4);

                    ObjComm.StartTestCase(33, 8, CoilType.TPRMP3Coil, true);
                    // The operator confirms placement of the coil with the spacer; the removal
                    // prompt, the short wait and the placement prompt that follow take the coil
                    // off and put it back before messages are awaited.
                    m_ObjComm.ShowMessage_Place_and_remove("Place TPR#MP3 Coil along with 1.5mm spacer without FOD on the base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                    ObjComm.Pol_UserInteractions(TestAction.Removal, CoilType.Coil_NA, false);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.TPRMP3Coil, true);


                    // The RP offset depends on the potential power: above 10 all three ranges get
                    // -45, otherwise -30, so a potential power of 15 selects -45 while exactly 10
                    // selects -30.
                    if (CommonHelper.PotentialPowerValue > 10)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { -45, -45, -45 }, new List<double>() { 0, 0, 0 });
                    else
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { -30, -30, -30 }, new List<double>() { 0, 0, 0 });
                     // Asks the tester to negotiate guaranteed power based on the potential power,
                     // which subresult 5 later checks in the negotiation phase.
                     ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);
                    // Waits for the packets described by AddStatusMsgs, bounded by the
                    // three-minute timing parameter; its return value is not checked, so the
                    // messages gathered so far are stored either way.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    
                    // Stores the capture tagged as the Normal subtest for the MP3 coil, for
                    // ValidateTest to read back.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.TPRMP3Coil));
                    ObjComm.Stop_Service(testCase.TestId);
                    // Releases the forced RPP mode only after the service has been stopped.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(false, 4);

                }

            }
            else //Update the test result message if the bsut is not epp
            {
                // Non-EPP base stations get NA; ValidateTest keeps NA when no capture exists
                // instead of turning it into SKIPPED.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }

            return ret;
        }

        /// <summary>
        /// Validates the test
        /// </summary>
        public bool ValidateTest()
        {
            // ret is never changed, so the method returns false; the verdict lives in
            // testCase.TestResultObject.
            bool ret = false;

            // Any exception during validation is logged with the test id and swallowed, leaving
            // the result as far as it had been updated.
            try
            {
                //Call the validation function for the test.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult qITest = testCase.TestResultObject;
                    // A result already marked FAIL during execution is reported as SKIPPED, and no
                    // subtests are evaluated.
                    if (qITest.TestResult == TestResult.FAIL)
                        qITest.TestResult = TestResult.SKIPPED;
                    else
                        ValidateSubtest(qITest, qIvalidationhelpers[0]);
                }
                else
                {
                    // An empty list means no capture was stored; any result other than NA then
                    // becomes SKIPPED with a setup hint.
                    if (testCase.TestResultObject.TestResult != TestResult.NA)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex); }

            //Return the intended result.
            return ret;
        }
        /// <summary>
        /// Validates all the subtests(expected phase and corresponding packets) for the test.
        /// </summary>
        /// <param name="qITest">Final Qi test holder to add all the subtest results.</param>
        /// <param name="qIvalidationhelper">Database validation help for all the subtests.</param>
        /// <returns>Returns true if the validation is successfull, else false.</returns>
        public bool ValidateSubtest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // result is never set, so the method returns false; pass or fail is reported only
            // through the subresults added to qITest.
            bool result = false;
            // The five subresults are numbered 1 to 5; each path below adds any given subresult at
            // most once, and when no matching power transfer phase exists only subresult 1 is
            // added.
            QITestResult qITestResult1 = new QITestResult("TD_5_4_3_5 : Verify Power Transfer Phase", 1);
            QITestResult qITestResult2 = new QITestResult("TD_5_4_3_5 : Verify Responce of RP/4", 2);
            QITestResult qITestResult3 = new QITestResult("TD_5_4_3_5 : Verify EPT data packet", 3);            
            QITestResult qITestResult4 = new QITestResult("TD_5_4_3_5 : Verify Digital Ping after sending EPT data packet", 4);
            QITestResult qITestResult5 = new QITestResult("TD_5_4_3_5 : Verify Guaranteed Power is negotiated to potential power", 5);
           
            // Collects every power transfer phase in list order as candidates for the EPT search.
            List<QIPhaseControl> Power_Transfer = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
            //Identify the power transfer phase with EPT packet
            QIPhaseControl Power_Transfer_phase = null;
            if (Power_Transfer.Count > 0)//To sit tight with EPT Packet stop bit set, check for all power transfer phases
            {
                foreach (QIPhaseControl PT in Power_Transfer)
                {

                    // Each pass calls the helper with the whole list, asking for a power transfer
                    // phase holding a BSUT message whose decoded command is 11 (0x0B, the EPT
                    // value named in subresult 3); the loop stops at the first non-null answer.
                    Power_Transfer_phase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(Power_Transfer, Phase_Type.Power_transfer_Phase, MsgType.Bsut, 11, MsgDecodedEnum.TPRBSUTCOMMAND);
                    if (Power_Transfer_phase != null)
                        break;
                }
            }

            if (Power_Transfer_phase != null)
            {
                qITestResult1.UpdateTestResult(TestResult.PASS);
                qITestResult1.UpdateTestDesc("BSUT entered into Power Transfer Phase");
                qITest.AddTest(qITestResult1, true);
                // Candidates come from TPRDataPacket4 messages, and only those whose decoded
                // packet type is 4 count as RP/4.
                List<QIMsg> allRP4packetsinPT = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(Power_Transfer_phase.qIMsgs, MsgType.TPRDataPacket4);

                List<QIMsg> RP4packetPassed = new List<QIMsg>();
                foreach (QIMsg locMsg in allRP4packetsinPT)
                {
                    QIMsgElement RPPacket = m_ObjComm.objhelper.GetQIdecodedElement(locMsg.iMsgElements, MsgDecodedEnum.TPRPACKETTYPE);
                    if (RPPacket?.DecodedVal == 4)
                    {
                        RP4packetPassed.Add(locMsg);
                        // The first RP/4 that has an ACK/NAK data-packet response passes subresult
                        // 2 and ends the search, so later RP/4 packets are not examined.
                        QIMsg BSUTtprResponce = m_ObjComm.objhelper.GetQImessageResponse(Power_Transfer_phase.qIMsgs, locMsg, MsgDecodedEnum.TPRACKNAKDataPktResp);
                        if (BSUTtprResponce != null)
                        {
                            qITestResult2.UpdateTestResult(TestResult.PASS);
                            qITestResult2.UpdateTestDesc("BSUT sent response for RP4 data packet at " + StaticHelpers.FormatTime(locMsg.dStartTime, Units.mSec));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, BSUTtprResponce.GlobalPktIndex, BSUTtprResponce.dStartTime, BSUTtprResponce.dStopTime);
                            qITest.AddTest(qITestResult2, true);
                            break;
                        }
                    }
                }
                // RP4packetPassed is never null here; a non-empty list without a response means
                // FAIL, while an empty list means no RP/4 was sent and the check is SKIPPED.
                if (RP4packetPassed != null && RP4packetPassed.Count > 0)
                {
                    if (qITestResult2.TestResult != TestResult.PASS)
                    {
                        qITestResult2.UpdateTestResult(TestResult.FAIL);
                        qITestResult2.UpdateTestDesc("BSUT didnot sent any response for RP4 data packets.");
                        qITest.AddTest(qITestResult2, true);
                    }
                }
                else
                {
                    qITestResult2.UpdateTestResult(TestResult.SKIPPED);
                    qITestResult2.UpdateTestDesc("Tester failed to send RP4 data packets");
                    qITest.AddTest(qITestResult2, true);
                }

                //Checking EPTpacket Data packet
                QIMsg EPTpacket = Power_Transfer_phase.qIMsgs.Find(x => x.msgType == MsgType.Bsut);
                // The EPT packet is the first BSUT-type message in the phase; its time is measured
                // from the first RP3 data packet in the same phase.
                if (EPTpacket != null)
                {
                    QIMsg RP3Packet = m_ObjComm.objhelper.GetExpectedPacketfromPhase(Power_Transfer_phase, MsgType.TPRDataPacket3, 1);
                    // Example: RP3 starting at 1000 and EPT at 1080 give EPT_Tx 80, above 60, so
                    // PASS; a gap of 50 gives FAIL.
                    double EPT_Tx = EPTpacket.dStartTime - RP3Packet.dStartTime;
                    if (EPT_Tx > 60)
                        qITestResult3.UpdateTestResult(TestResult.PASS);
                    else
                        qITestResult3.UpdateTestResult(TestResult.FAIL);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, EPTpacket.GlobalPktIndex, EPTpacket.dStartTime, RP3Packet.dStartTime);
                    qITestResult3.UpdateTestDesc("Tester sent EPT packet at " + StaticHelpers.FormatTime(EPT_Tx, Units.mSec) + " after entering into Power Transfer phase.");
                    // Both descriptions are added, one with the gap from the RP3 packet and one
                    // with the absolute EPT start time.
                    qITestResult3.UpdateTestDesc("Tester sent EPT packet at " + StaticHelpers.FormatTime(EPTpacket.dStartTime, Units.mSec));

                    // The command check below calls UpdateTestResult on subresult 3 again, after
                    // the timing check above has already set it.
                    QIMsgElement EPT_PACKETResult = m_ObjComm.objhelper.GetQIdecodedElement(EPTpacket.iMsgElements, MsgDecodedEnum.TPRBSUTCOMMAND);

                    if (EPT_PACKETResult?.DecodedVal == 11)
                    {
                        qITestResult3.UpdateTestResult(TestResult.PASS);
                        qITestResult3.UpdateTestDesc("Tester sent EPT packet with 0x0B.");

                        qITest.AddTest(qITestResult3, true);
                    }
                    else
                    {
                        qITestResult3.UpdateTestResult(TestResult.FAIL);
                        qITestResult3.UpdateTestDesc("Tester failed to send EPT packet with 0x0B.");

                        qITest.AddTest(qITestResult3, true);
                    }
                }
                else
                {
                    qITestResult3.UpdateTestResult(TestResult.SKIPPED);
                    qITestResult3.UpdateTestDesc("Tester failed to send EPT data packets");
                    qITest.AddTest(qITestResult3, true);
                }


                // The digital ping phase is looked up relative to Power_Transfer_phase.index; the
                // response time runs from the EPT packet start to the first EDpReceived packet in
                // that phase.
                QIPhaseControl DigitalPingPhase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Digital_Ping_Phase, Power_Transfer_phase.index ,0);
                if(DigitalPingPhase != null)
                {
                    QIMsg EDPpacket = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase, MsgType.EDpReceived, 1);
                    double BSUTresponHandlingTime = EDPpacket.dStartTime - EPTpacket.dStartTime ;

                    // Example: EPT at 12.0 and the ping at 12.3 give 0.3, under 0.5, so PASS; a
                    // gap of 0.7 yields OptionalNotPassed rather than FAIL.
                    if(BSUTresponHandlingTime<0.5)
                        qITestResult4.UpdateTestResult(TestResult.PASS);
                    else
                        qITestResult4.UpdateTestResult(TestResult.OptionalNotPassed);
                    qITestResult4.UpdateTestDesc("BSUT took " + StaticHelpers.FormatTime(BSUTresponHandlingTime, Units.mSec) + " for responding to digital ping");
                    // Records T_Response with the ping start time as the first value and the
                    // measured gap as the second, both as default ToString text.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_Response", EDPpacket.dStartTime.ToString(), BSUTresponHandlingTime.ToString(), Measurement_Unit.MilliSec, "None"));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult4, EPTpacket.GlobalPktIndex, EDPpacket.dStartTime, EPTpacket.dStartTime);

                    qITest.AddTest(qITestResult4, true);
                }
                else
                {
                    qITestResult4.UpdateTestResult(TestResult.SKIPPED);
                    qITestResult4.UpdateTestDesc("BSUT failed to respond for Digital pings");

                    qITest.AddTest(qITestResult4, true);
                }

                // Looks back from the power transfer phase for an identification and configuration
                // phase; the guaranteed-power check is delegated to the helper, which fills
                // subresult 5.
                QIPhaseControl Negophase = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Power_Transfer_phase.index);
                if(Negophase!=null)
                {
                    m_ObjComm.objhelper.ValidateGuarenteedPowerNegotiatedtoPotentialPower(qITestResult5, Negophase);
                    qITest.AddTest(qITestResult5, true);
                }
                else
                {
                    qITestResult5.UpdateTestResult(TestResult.SKIPPED);
                    qITestResult5.UpdateTestDesc("BSUT failed to enter into Negotiataion phase, verify the setup and rerun.");
                    qITest.AddTest(qITestResult5, true);
                }

            }
            else
            {
                // Without a power transfer phase holding the EPT command, only subresult 1 is
                // added, as FAIL.
                qITestResult1.UpdateTestResult(TestResult.FAIL);
                qITestResult1.UpdateTestDesc("Tester unable to send EPT data packet.");
                qITest.AddTest(qITestResult1, true);
            }
            
            return result;
        }
        #endregion

        #region Add Msgs to activate update monitoring module
        /// <summary>
        /// Builds the packets that waitforvalidMsgs watches during capture: first an RP3 data
        /// packet answered with ACK/NAK, then a BSUT message, each with an operator text for the
        /// seen and the not-yet-seen state. StatusMessage receives the list and the value 2, equal
        /// to its element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> AddStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement StatMsg1 = new StatusMessageElement(AppFrameWork.MsgType.TPRDataPacket3, false, 1, MsgDecodedEnum.TPRACKNAKDataPktResp);
            StatMsg1.strReceivedExpData = "Tester established Communication with BSUT.";
            StatMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            AddStatusMsgs.Add(StatMsg1);
            StatusMessageElement StatMsg2 = new StatusMessageElement(AppFrameWork.MsgType.Bsut, false, 2, MsgDecodedEnum.TPRACKNAKDataPktResp);
            StatMsg2.strReceivedExpData = "Tester sent RP packet.";
            StatMsg2.strNotreceivedExpData = "Tester yet to send RP packet, please adjust the coil";
            AddStatusMsgs.Add(StatMsg2);
            return new StatusMessage(AddStatusMsgs, 2);
        }
        #endregion

    }
}
