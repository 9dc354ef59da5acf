/*
 * Runs an EPP-only check that places a multi-coil tester with a spacer and no foreign object. It
 * then verifies that the base station reaches power transfer, acknowledges the FOD status packet
 * during negotiation, and negotiates guaranteed power from potential power. ExecuteTestcase
 * prepares the tester, has the operator remove and place the coil, waits for traffic and appends
 * the capture to qIvalidationhelpers. ValidateTest later hands the first capture to
 * ValidateSubtest2, which records up to four subtests on testCase.TestResultObject. Every bool
 * method returns false, so outcomes travel only through the result object.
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
    public class TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_ABSENT_TC1a : iTestCase
    {
        #region Data members

        #region Declarations

        /// <summary>
        /// Comm object fetched once in the constructor and used for all tester calls, prompts and
        /// phase helper lookups.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Capture list shared by ExecuteTestcase, which appends to it, and ValidateTest, which
        /// reads element 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public members
        /// <summary>
        /// Set by the caller before either run method. Both methods dereference it for TestId and
        /// TestResultObject without checking it.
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
        /// -TPT_TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_ABSENT_TC1a
        /// -No.of.TestResults - 4
        /// <Remarks>Verify TX BPP is able to negotiate the power capability</Remarks>
        ///</summary>
        #region Constructor

        public TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_ABSENT_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region ExecuteTestcase Method

        /// <summary>
        /// Returns false on every path. On a non-EPP profile nothing is sent to the tester, and the
        /// case is marked N_Tested with an explanation.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;


            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // Set before the selection check, so after any EPP run the static flag is true
                // whether or not the case was selected. Nothing here resets it.
                QIHelper.isFODWithNoLoadRamp = true;
                #region Subtest 2
                ObjComm.Start_Service(testCase.TestId);
                // This one coil type drives both CoilSelection and StartTestCase.
                CoilType coilType = CoilType.MP_A11_LOAD_RAMP_FOD;

                if (testCase.TestResultObject.m_IsSelected)
                {
                    m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);
                    // Starts tester case 31 with the selected coil. The received power offset and
                    // the potential power setting are applied only after this call.
                    ObjComm.StartTestCase(31, 1, coilType, true, false, false);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(true, 115, true, 0);
                    // Enabled before the coil is placed, so that the negotiation in the captured trace
                    // uses potential power. Subtest 4 depends on this.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);

                    ObjComm.WaitFor(500);
                    // Placement comes after all tester configuration, so the captured traffic
                    // reflects every setting above.
                    m_ObjComm.ShowMessage_Place_and_remove("Place TPR#MP3 Coil along with 1.5mm spacer without FOD on the base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // Waits up to two minutes for the SIG_STRNGTH condition from AddStatusMsgs.
                    // The capture is stored afterwards whether or not that condition was met.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.MP_BC_FOD_11_Large));
                }
                // Sits outside the selection block, matching the Start_Service call above it.
                ObjComm.Stop_Service(testCase.TestId);
                #endregion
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
        #endregion

        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {

                // No capture means either the case was not selected or the profile was not EPP.
                // Only the non-EPP path has set N_Tested, and that verdict is kept. The unselected
                // case becomes UnExpectedOutput.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult test = testCase.TestResultObject;
                    if (test.TestResult == TestResult.Aborted)
                    {
                        // An aborted run becomes TIMEOUT and validation is skipped, so the result
                        // gets no subtests.
                        test.TestResult = TestResult.TIMEOUT;
                        return retVal;
                    }
                    else
                        ValidateSubtest2(test, qIvalidationhelpers[0]);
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
                // Logged with the test id only. No verdict is written here, and subtests already
                // added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> " + "ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Subtests 1 to 3 form a chain that stops at the first missing phase or packet. Subtest 4
        /// is judged whenever a negotiation phase is found, whatever subtest 3's outcome. Example:
        /// with power transfer and negotiation present but no FOD status packet, subtests 1 and 2
        /// PASS, subtest 3 is UnExpectedOutput and subtest 4 is still evaluated. With no power
        /// transfer phase, only subtest 1 is recorded.
        /// </summary>
        public bool ValidateSubtest2(QITestResult qitest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            QITestResult subtest1 = new QITestResult("TD_5_4_3_3 : Verify Power transfer phase", 1);
            QITestResult subtest2 = new QITestResult("TD_5_4_3_3 : Verify Negotiation phase", 2);
            QITestResult subtest3 = new QITestResult("TD_5_4_3_3 : Response for FOD Status packet", 3);
            QITestResult subtest4 = new QITestResult("TD_5_4_3_3 : Verify Guaranteed Power is negotiated to potential power", 4);

            QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
            if (PowerTransferPhase != null)
            {
                subtest1.UpdateTestResult(TestResult.PASS);
                qitest.AddTest(subtest1);
                // The search runs backwards from the power transfer phase's index, giving the
                // negotiation that preceded this power transfer.
                QIPhaseControl NegotiationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PowerTransferPhase.index);
                if (NegotiationPhase != null)
                {
                    subtest2.UpdateTestResult(TestResult.PASS);
                    qitest.AddTest(subtest2);
                    QIMsg FODStatus2 = ObjComm.objhelper.GetExpectedPacketfromPhase(NegotiationPhase, MsgType.FOD_Status, 1);
                    if (FODStatus2 != null)
                    {

                        // The reply is looked up only among the negotiation phase's messages.
                        QIMsg ResponsefromBSUT = ObjComm.objhelper.GetQImessageResponse(NegotiationPhase.qIMsgs, FODStatus2, MsgDecodedEnum.OFFSET_MTP3);
                        if (ResponsefromBSUT != null)
                        {
                            // Packet index and timing are attached before the type check, so both
                            // passing and failing verdicts point at the reply packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(subtest3, ResponsefromBSUT.GlobalPktIndex, ResponsefromBSUT.dStartTime, ResponsefromBSUT.dStopTime);

                            if (ResponsefromBSUT.msgType == MsgType.ACK)
                            {
                                subtest3.UpdateTestDesc("Received response is ACK");
                                subtest3.UpdateTestResult(TestResult.PASS);
                                qitest.AddTest(subtest3);
                            }
                            else
                            {
                                subtest3.UpdateTestDesc("Received response is " + ResponsefromBSUT.msgType.ToString());
                                subtest3.UpdateTestResult(TestResult.UnExpectedOutput);
                                qitest.AddTest(subtest3);
                            }
                        }
                        else
                        {
                            subtest3.UpdateTestResult(TestResult.UnExpectedOutput);
                            subtest3.UpdateTestDesc("No response is observed for FOD status packet, Verify the setup and rerun.");
                            qitest.AddTest(subtest3);

                        }
                    }
                    else
                    {
                        subtest3.UpdateTestResult(TestResult.UnExpectedOutput);
                        subtest3.UpdateTestDesc("Tester failed to send FOD status packet, Verify the setup and rerun.");
                        qitest.AddTest(subtest3);

                    }

                    // The helper writes subtest 4's verdict from the negotiation phase. The
                    // subtest is then added whether subtest 3 passed or not.
                    ObjComm.objhelper.ValidateGuarenteedPowerNegotiatedtoPotentialPower(subtest4, NegotiationPhase, false);
                    qitest.AddTest(subtest4);
                }
                else
                {
                    subtest2.UpdateTestDesc("BSUT couldnot enter into Negotiaton phase, Verify the setup and rerun.");
                    subtest2.UpdateTestResult(TestResult.UnExpectedOutput);
                    qitest.AddTest(subtest2);
                }

            }
            else
            {
                subtest1.UpdateTestDesc("BSUT couldnot enter into Power transfer phase, Verify the setup and rerun.");
                subtest1.UpdateTestResult(TestResult.UnExpectedOutput);

                qitest.AddTest(subtest1);

            }
            return retVal;
        }

        /// <summary>
        /// Single-element wait condition: the tester counts as communicating once a SIG_STRNGTH
        /// packet is seen. The count of 1 passed to StatusMessage equals the number of elements.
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

            StatusMessage StatusMsg = new StatusMessage(Messages, 1);
            return StatusMsg;
        }
    }
}
