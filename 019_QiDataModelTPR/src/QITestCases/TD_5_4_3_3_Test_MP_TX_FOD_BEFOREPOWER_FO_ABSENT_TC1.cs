/*
 * Runs one EPP-only check in which a tester coil is placed on the base station with no foreign
 * object, then checks that the base station answers the tester's FOD status packet with ACK.
 * ExecuteTestcase configures the tester, prompts the operator, waits for traffic and stores the
 * captured messages as a QIvalidationhelper in qIvalidationhelpers. ValidateTest runs afterwards
 * and passes only the first stored capture to ValidateSubtest1. ValidateSubtest1 finds the power
 * transfer phase, the negotiation phase before it, and the reply to the FOD status packet inside
 * that negotiation. Verdicts go into testCase.TestResultObject, and every bool method here returns
 * false.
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
    public class TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_ABSENT_TC1 : iTestCase
    {
        #region Data members

        #region Declarations

        /// <summary>
        /// Comm object fetched in the constructor. Every tester call, operator prompt and phase
        /// lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, with one appended per selected run. ValidateTest reads only index
        /// 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public members
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, because both read its TestId and
        /// TestResultObject without a null check.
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
        /// -TPT_TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_ABSENT_TC1
        /// -No.of.TestResults - 3
        /// <Remarks>Verify TX BPP to send ACK response to FOD status packet</Remarks>
        ///</summary>
        #region Constructor

        public TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_ABSENT_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            //--Instantiate the qi validate helper class;
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region ExecuteTestcase Method

        /// <summary>
        /// Returns false on every path, so the outcome is carried only by the result object. For a
        /// non-EPP profile nothing is sent to the tester and the case is marked N_Tested, which
        /// ValidateTest later leaves in place.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                #region Subtest 1
                // The service is started before the selection check and stopped after it, so it
                // runs even when the result is not selected.
                ObjComm.Start_Service(testCase.TestId);
                CoilType coilType = CoilType.TPR_7;

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Static flag read outside this class. It is set here and nothing in this
                    // class resets it.
                    QIHelper.isFODWithNoLoadRamp = true;

                    // The operator removes the coil before the tester is reconfigured, and the
                    // later prompt brings it back, so the capture starts from a fresh placement.
                    m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                    // Setup runs in this order: clear the previous case, select the coil, set the
                    // reference Q factor, start tester case 31, then apply the received power
                    // offset.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);
                    ObjComm.StartTestCase(31, 1, coilType, true, false, false);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(true, 115, true, 0);

                    // Short pause after setup, before the operator is asked to place the coil.
                    ObjComm.WaitFor(500);
                    m_ObjComm.ShowMessage_Place_and_remove("Place TPR#7 Coil without FOD from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // Blocks until the SIG_STRNGTH condition from AddStatusMsgs is met or the
                    // two-minute delay elapses. Getupdatedmsgs is read and stored unconditionally
                    // afterwards, so a timed-out wait still adds a capture.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.MP_BC_FOD_11_Large));
                }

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

        #region ValidateTest Method
        public bool ValidateTest()
        {
            bool retVal = false;

            try
            {

                // An empty list means nothing was captured: either the case was not selected, or
                // the profile was not EPP. The N_Tested check keeps the non-EPP verdict, and any
                // other state becomes UnExpectedOutput.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult test = testCase.TestResultObject;
                    // An aborted run is reported as TIMEOUT, and its capture is not validated, so
                    // no subtests are added.
                    if (test.TestResult == TestResult.Aborted)
                    {
                        test.TestResult = TestResult.TIMEOUT;
                        return retVal;
                    }
                    else
                        ValidateSubtest1(test, qIvalidationhelpers[0]);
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
                // Exceptions are only logged with the test id. Subtests added before the throw
                // stay in the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> " + "ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// The three subtests form a chain, and each is recorded only if every earlier one passed.
        /// Example: if a power transfer phase exists but no negotiation phase precedes it, the
        /// result holds subtest 1 PASS and subtest 2 UnExpectedOutput, and subtest 3 is never
        /// added.
        /// </summary>
        public bool ValidateSubtest1(QITestResult qitest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            QITestResult subtest1 = new QITestResult("TD_5_4_3_3 : Verify Power transfer phase", 1);
            QITestResult subtest2 = new QITestResult("TD_5_4_3_3 : Verify Negotiation phase", 2);
            QITestResult subtest3 = new QITestResult("TD_5_4_3_3 : Response for FOD Status packet", 3);

            QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
            if (PowerTransferPhase != null)
            {
                subtest1.UpdateTestResult(TestResult.PASS);
                qitest.AddTest(subtest1);
                // The search runs backwards from the power transfer phase's index, so the phase
                // found is the negotiation that led into this power transfer.
                QIPhaseControl NegotiationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PowerTransferPhase.index);
                if (NegotiationPhase != null)
                {
                    subtest2.UpdateTestResult(TestResult.PASS);
                    qitest.AddTest(subtest2);
                    // A missing FOD status packet is reported on subtest 3 as a tester-side
                    // failure, not as a base station reply fault.
                    QIMsg FODStatus2 = ObjComm.objhelper.GetExpectedPacketfromPhase(NegotiationPhase, MsgType.FOD_Status, 1);
                    if (FODStatus2 != null)
                    {

                        // The reply is looked up only among the negotiation phase's messages. Its
                        // packet index and start and stop times are attached to subtest 3 before
                        // the reply type is judged.
                        QIMsg ResponsefromBSUT = ObjComm.objhelper.GetQImessageResponse(NegotiationPhase.qIMsgs, FODStatus2, MsgDecodedEnum.OFFSET_MTP3);
                        if (ResponsefromBSUT != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(subtest3, ResponsefromBSUT.GlobalPktIndex, ResponsefromBSUT.dStartTime, ResponsefromBSUT.dStopTime);

                            // Only ACK passes. Any other reply type is named in the description
                            // and marked UnExpectedOutput.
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
        /// Builds the wait condition for waitforvalidMsgs. It has one SIG_STRNGTH element with
        /// texts for the received and not-yet-received states, and the count passed to
        /// StatusMessage is 1, equal to the number of elements.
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
        #endregion

    }
}
