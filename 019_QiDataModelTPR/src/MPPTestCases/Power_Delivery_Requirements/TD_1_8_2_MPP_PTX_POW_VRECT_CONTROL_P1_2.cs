/*
 * Runs one Vrect regulation check on an MPP power-transfer session with the p_2_132_175 coil,
 * starting from a 625 load and stepping down to 50, then grades the capture as a chain of numbered
 * steps. ExecuteTestcase drives the tester and stores a QIvalidationhelper from the updated
 * messages. ValidateTest depends on that capture and grades only the first stored helper.
 * ValidateSubtest checks, in order: a 12000 mV regulation response with a 625 mA load, a
 * qualifying run of Extended_TPP_Rx_Status packets, a Vrect sample, a switch to a 50 CCM load, the
 * packet count up to the next Extended_TPP message, and the Vrect drift. The first missing
 * precondition ends the chain with a NOT_PERFORMED step.
 */
using AppFrameWork;
using QiDataResultsModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// The tester link, the case details and the captured data are kept in the backing fields
    /// below, so the same instance must be used for execution and validation.
    /// </summary>
    public class TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P1_2 : iTestCase
    {
        /// <summary>
        /// Filled in by the constructor from GetTesterCommCfgObject(false); the setter allows
        /// replacing it before ExecuteTestcase.
        /// </summary>
        private QiDataModelTPR.QI_TesterCommCfg m_ObjComm = null;
        public QiDataModelTPR.QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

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
        /// <summary>
        /// ExecuteTestcase appends here, and ValidateTest reads only the first entry, so repeated
        /// runs do not change what is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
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
        public TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P1_2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting with an empty list means ValidateTest reports NOT_PERFORMED until a capture
            // has been stored.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// tests execution API that control the whole execution sequence of the test case body in it.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool b_bool = false;
            // Start_Service is called whether or not the case is selected, and Stop_Service
            // follows both branches, keeping the pair balanced.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected case skips the hardware steps and stores no capture.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.p_2_132_175;
                // The 625 and 50 passed here are the load values the validation looks for: 625 in
                // the initial condition, then 50 after the XCE run.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, 625);
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, 50);
                // Opens the MPP session in the power-transfer phase with the chosen coil; the
                // operator prompts below come after this call.
                ObjComm.startTestCase_MPP(2, coilType, MPP_TestCase_Phase.Power_Transfer_Phase, false, true, null, 1, 0, false);
                // Removing and then placing the coil makes the capture begin from a new placement.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.NONE, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PUT, coilType, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The helper is tagged with the Vrect regulation subtest and the coil type, and is
                // the sole input to ValidateSubtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.Vrect_regulation_algorithm,
                     coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return b_bool;
        }

        public bool ValidateTest()
        {
            bool b_bool = false;
            // No helper means nothing was captured, for instance when the case was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_PERFORMED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return b_bool;
        }

        /// <summary>
        /// Checks build on one another: a passing check adds its step and allows the next, and the
        /// first miss adds a NOT_PERFORMED or FAIL step and stops. Steps already added stay in
        /// testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b_bool = false;
            // The seven steps are numbered in report order; step 1 appears only when the
            // power-delivery phase cannot be found.
            QITestResult packetValueAtt = new QITestResult("TD_1_8_2 : Establish Communication with BSUT", 1);

            QITestResult verify_init_VrectTPR = new QITestResult("TD_1_8_2 : Verify Initial condition(12V, 625mA)", 2);
            QITestResult verify_Consec5_XCE = new QITestResult("TD_1_8_2 : verify 5 XCE Packet value <= 3 ", 3);
            QITestResult measure_Vrect_Rx = new QITestResult("TD_1_8_2 : Measure Vrect_Rx", 4);
            QITestResult verify_newVrectTPR = new QITestResult("TD_1_8_2 : Verify New Condition(12V, 50mA)", 5);
            QITestResult verify_init_exce = new QITestResult("TD_1_8_2 : Verify Nxce_count", 6);
            QITestResult verify_vrectDelta = new QITestResult("TD_1_8_2 : Verify Vrect_delta", 7);

            try
            {
                // Finds the power-delivery phase with Extended_TPP_Rx_Status packets; the XCE run
                // is searched only within it.
                QIPhaseControl xcePhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                    Phase_Type.Power_Delivery
                    , 0,
                    0, MsgType.Extended_TPP_Rx_Status);
                if (xcePhase != null)
                {
                    // The 625 mA load message and a TPP_Support_Response set to exactly 12000 mV
                    // must both be present; a value of 12050 would not match. The searches do not
                    // check which of the two came first.
                    var msg625mA = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(
                        QiPktData.FWassersionMsgs,
                        625);
                    var initVrectMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.TPP_Support_Response &&
                    x.voltRegulationVal_mV == 12000);

                    if (initVrectMsg != null && (msg625mA != null))
                    {

                        verify_init_VrectTPR.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_init_VrectTPR, initVrectMsg,
                            "Initial condition Vrect_TPR was regulated to 12V, " +
                            "Measured at " + StaticHelpers.FormatTime(initVrectMsg.dStartTime, Units.MilliSeconds));

                        testobj.AddTest(verify_init_VrectTPR);

                        // IsconsecutiveXCE receives only Extended_TPP_Rx_Status packets, so other
                        // message types cannot break or extend a run.
                        var qIMsgs = xcePhase.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_TPP_Rx_Status);
                        int iConsecutiveIndex = ObjComm.obj_MPPhelper.IsconsecutiveXCE(verify_Consec5_XCE, out _, out _, qIMsgs, 3, 5);
                        // A positive value is treated as an iMsgInd for the packet to sample. Zero
                        // or less adds verify_Consec5_XCE with whatever IsconsecutiveXCE recorded
                        // on it, since no result is set here on that path.
                        if (iConsecutiveIndex > 0)
                        {
                            QIMsg rxQmsg = xcePhase.qIMsgs.Find(x => x.iMsgInd == iConsecutiveIndex);
                            verify_Consec5_XCE.UpdateTestResult(TestResult.PASS);

                            testobj.AddTest(verify_Consec5_XCE);
                            // The 0.01 passed here is the same value the report maps as the span
                            // from dStartTime to dStartTime + 0.01.
                            double dVrectRx = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, rxQmsg.dStartTime, 0.01);

                            // Zero or a negative reading is taken as no measurement, ending the
                            // chain at step 4.
                            if ((dVrectRx > 0))
                            {
                                measure_Vrect_Rx.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(measure_Vrect_Rx,
                                    rxQmsg.GlobalPktIndex,
                                    rxQmsg.dStartTime, rxQmsg.dStartTime + 0.01,
                                    "Measured Vrect_Rx value is " + StaticHelpers.FormatVolt(dVrectRx, Units.MilliVolts, 3));
                                testobj.AddTest(measure_Vrect_Rx);
                                // Only a CCM load of exactly 50 with iMsgInd above the XCE packet
                                // is accepted, so an earlier load change is skipped. This search
                                // compares iMsgInd between the assertion list and the QI list.
                                AssersionMsg msg50mA = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > iConsecutiveIndex &&
                                x.eloadMode == EloadMode.CCM && x.EloadValue == 50);
                                if (msg50mA != null)
                                {
                                    verify_newVrectTPR.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_newVrectTPR, msg50mA,
                                        "Load current was switched to 50mA at " + StaticHelpers.FormatTime(msg50mA.dStartTime, Units.MilliSeconds));

                                    testobj.AddTest(verify_newVrectTPR);
                                    // The first Extended_TPP message after the load change marks
                                    // the end of the counting window.
                                    AssersionMsg xIdealEnd = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg50mA.iMsgInd &&
                                        x.msgType == MsgType.Extended_TPP);
                                    if (xIdealEnd != null)
                                    {
                                        // The strict bounds leave out both the load message and
                                        // the closing message.
                                        var qiPkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > msg50mA.iMsgInd && x.iMsgInd < xIdealEnd.iMsgInd &&
                                        x.msgType == MsgType.Extended_TPP_Rx_Status);
                                        if (qiPkts.Count > 0)
                                        {
                                            // A count of 30 still passes and 31 fails. With 8
                                            // packets in the window, for example, the step passes
                                            // and reports 8.
                                            if (qiPkts.Count > 30)
                                                verify_init_exce.UpdateTestResult(TestResult.FAIL);
                                            else
                                                verify_init_exce.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(verify_init_exce,
                                            qiPkts.First().GlobalPktIndex,
                                            qiPkts.First().dStartTime, qiPkts.Last().dStopTime,
                                            string.Format("Nxce_count until XCEV <=3 is: {0}", qiPkts.Count));

                                            testobj.AddTest(verify_init_exce);

                                            // A second average starts at the last counted packet,
                                            // passing 2 in the place where the first sample passed
                                            // 0.01.
                                            double dVrectAfterSettling = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qiPkts.Last().dStartTime, 2,
                                                out double dMinVrect, out double dMaxVrect);
                                            // Only a delta strictly inside -0.5 to 0.5, in the
                                            // unit GetAverageValue returns, passes. For example,
                                            // 11.9 before and 12.3 after gives -0.4 and passes,
                                            // while -0.5 fails. The description prints the
                                            // absolute value.
                                            Double dVrectDelta = dVrectRx - dVrectAfterSettling;
                                            if (dVrectDelta < 0.5 && dVrectDelta > -0.5)
                                                verify_vrectDelta.UpdateTestResult(TestResult.PASS);
                                            else verify_vrectDelta.UpdateTestResult(TestResult.FAIL);
                                            verify_vrectDelta.UpdateTestDesc(string.Format("measured VRectDelta value is {0}", Math.Abs(dVrectDelta)
                                                ), -1);
                                            testobj.AddTest(verify_vrectDelta);
                                        }
                                        else
                                        {
                                            // Taken when no Extended_TPP_Rx_Status packet lies
                                            // between the two bounds.
                                            verify_init_exce.UpdateTestResult(TestResult.NOT_PERFORMED);
                                            verify_init_exce.UpdateTestDesc("Sufficent extended control Error packets not found, Verify setup and rerun", -1);
                                            testobj.AddTest(verify_init_exce);
                                        }
                                    }
                                    else
                                    {
                                        // The missing closing message is reported on the step 5
                                        // object, which was already added above as PASS.
                                        verify_newVrectTPR.UpdateTestResult(TestResult.NOT_PERFORMED);
                                        verify_newVrectTPR.UpdateTestDesc("power transfer not stablizied, Verify setup and rerun", -1);
                                        testobj.AddTest(verify_newVrectTPR);
                                    }
                                }
                                else
                                {
                                    verify_newVrectTPR.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    verify_newVrectTPR.UpdateTestDesc("New condition(12V, 50mA) configuration was failed, Verify setup and rerun", -1);
                                    testobj.AddTest(verify_newVrectTPR);
                                }
                            }
                            else
                            {
                                measure_Vrect_Rx.UpdateTestResult(TestResult.NOT_PERFORMED);
                                measure_Vrect_Rx.UpdateTestDesc("Vrect_Rx unable to mesaure , verify & rerun", -1);
                                testobj.AddTest(measure_Vrect_Rx);
                            }
                        }
                        else
                            testobj.AddTest(verify_Consec5_XCE);
                    }
                    else
                    {
                        // Either the 12000 mV response or the 625 mA load was not found, and the
                        // description does not distinguish the two.
                        verify_init_VrectTPR.UpdateTestResult(TestResult.NOT_PERFORMED);
                        verify_init_VrectTPR.UpdateTestDesc("Initial condition(12V, 625mA) configuration was failed, Verify setup and rerun", -1);
                        testobj.AddTest(verify_init_VrectTPR);
                    }
                }
                else
                {
                    // When the phase is not found, the later steps are never attempted.
                    packetValueAtt.UpdateTestResult(TestResult.NOT_PERFORMED);
                    packetValueAtt.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun", -1);
                    testobj.AddTest(packetValueAtt);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as a step that was not performed; the steps
                // that were already added stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
                QITestResult validationError = new QITestResult("TD_1_8_2 : Validation", 8);
                validationError.UpdateTestResult(TestResult.NOT_PERFORMED);
                validationError.UpdateTestDesc("Validation could not be completed, Verify setup and rerun", -1);
                testobj.AddTest(validationError);
            }
            return b_bool;
        }
    }
}
