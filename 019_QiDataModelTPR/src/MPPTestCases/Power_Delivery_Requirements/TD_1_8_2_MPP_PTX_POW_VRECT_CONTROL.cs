/*
 * Runs and judges one power-delivery test in two mirrored classes that differ only in load order.
 * The first class starts at 500 mA and steps to 1071 mA, the second starts at 1071 mA and steps to
 * 500 mA; they also pass 2 and 3 as the last argument of startTestCase_MPP, and use different
 * label strings. ExecuteTestcase must run first: it drives the tester and appends one
 * QIvalidationhelper, built from the captured messages, to qIvalidationhelpers. ValidateTest then
 * hands the first stored helper to ValidateSubtest, which walks a chain of checks on the power
 * transfer phase, adds numbered sub-results to the test's result object and stops at the first
 * stage whose data is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// Variant with 500 mA as the initial load and 1071 mA as the new load. The literals 500 and
    /// 1071 in ExecuteTestcase and in ValidateSubtest must stay in step, because validation
    /// searches for exactly these load values.
    /// </summary>
    public class TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P1_3 : iTestCase
    {
        #region iTestCase Interface Implementation
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Set/Get communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        #endregion

        #region Private Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        #endregion


        /// <summary>
        /// Capture store shared by ExecuteTestcase, which appends to it, and ValidateTest, which
        /// reads only element 0. The constructor creates it empty, so calling ValidateTest before
        /// any selected run reports NotDone.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        List<QIvalidationhelper> _qivalidation = null;

        public TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P1_3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Keeps all tester work between Start_Service and Stop_Service for this test id. When the
        /// test is not selected, only the two service calls run and nothing is appended, so a later
        /// ValidateTest reports NotDone.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            //***************************************//
            ObjComm.Start_Service(testCase.TestId);
            //***************************************//
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType CoilUnderTest = CoilType.eEPP15W_TxCoil;

                // Registers two load values with the tester, 500 with true and 1071 with false.
                // Validation looks first for an exact 500 mA load message and then for a 1071 mA
                // one after the XCE run, so these values must match the literals there.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, 500);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, 1071);
                // Moving to the coil
                ObjComm.startTestCase_MPP(2, CoilUnderTest, MPP_TestCase_Phase.Power_Transfer_Phase, false, true,null,2);
                // Turns the load on, then places the product on CoilUnderTest. The same coil value
                // is recorded in the helper built below.
                ObjComm.Pol_UserInteractions(TestAction.eLoadOn, CoilType.eNone);
               ObjComm.Pol_UserInteractions(TestAction.ePlaceCorrectProduct, CoilUnderTest);
                // Runs before Getupdatedmsgs, whose result is the only data that ValidateSubtest
                // later sees.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));                //Get QI mode and Magentic Packets
                
                // Each run appends a new helper. ValidateTest uses only index 0, so repeating a
                // run on the same object without clearing the list leaves the first capture in
                // use.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.eWireless_PowerDelivery_Requirments_4,CoilUnderTest));               
            }
            //*********************************************//
            ObjComm.Stop_Service(testCase.TestId);
            //*********************************************//
            return bStatus;
        }

        /// <summary>
        /// Validates only after a capture exists. Otherwise it marks the whole test NotDone with a
        /// setup hint, and no sub-results are added.
        /// </summary>
        public bool ValidateTest()
        {
            bool bStatus = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is checked, even if several were appended.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the current overall TestResult through UpdateTestResult once all
                // sub-results have been added, so whatever that method does with the value happens
                // after the sub-tests are in.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bStatus;
        }
        /// <summary>
        /// Checks run in a fixed chain, and each stage needs the message found by the one before
        /// it. A stage whose data is missing adds its own sub-result as NotDone, and the stages
        /// after it are never added. Sub-results therefore appear in testobj in chain order.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bStatus = false;
            // The seven sub-results are numbered 1 to 7 and listed in chain order. finalRes is
            // added only when no power transfer phase is found.
            QITestResult finalRes = new QITestResult("TD_1_8_2 : Establish Communication with BSUT", 1);
            QITestResult intialResult = new QITestResult("TD_1_8_2 : Verify Initial condition(14V, 500mA)", 2);
            QITestResult consec5XCE = new QITestResult("TD_1_8_2 : verify 5 XCE Packet value <= 3 ", 3);
            QITestResult Vrect_RX = new QITestResult("TD_1_8_2 : Measure Vrect_Rx", 4);
            QITestResult NxceidealResult = new QITestResult("TD_1_8_2 : Verify New Condition(14V, 1071mA)", 5);
            QITestResult NxceidealResult1 = new QITestResult("TD_1_8_2 : Verify Nxce_count", 6);
            QITestResult VrectDelta = new QITestResult("TD_1_8_2 : Verify Vrect_delta", 7);

            try
            {
                // Narrows the capture to the power transfer phase. The first XCE search and the
                // index lookup use only this phase's messages.
                QIPhaseControl QIPhases = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (QIPhases != null)
                {
                    // Needs an exact 500 mA load message in mode eNone. Any other load value does
                    // not satisfy the initial condition.
                    AssersionMsg msg_500mA_IntialLoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 500, EloadMode.eNone);
                    // Takes the first CFPBC message regulating to 14000 mV anywhere in the
                    // assertions. It is not ordered against the load message.
                    AssersionMsg msg14V = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CFPBC && x.voltRegulationVal_mV == 14000);
                    // Both the load message and the 14000 mV message must exist. If either is
                    // missing, the initial condition becomes NotDone and every later check is
                    // skipped.
                    if (msg_500mA_IntialLoad != null && msg14V != null)
                    {
                        intialResult.UpdateTestResult(TestResult.PASS);
                        // The initial-condition mapping uses the load message's start time.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(intialResult, msg_500mA_IntialLoad, "Initial condition Vrect_TPR was regulated to 12V, Measured at " + StaticHelpers.FormatTime(msg_500mA_IntialLoad.dStartTime, Units.mSec));
                        testobj.AddTest(intialResult);
                        //get XCE After V_ctrl = 3 happend 
                        List<QIMsg> XCE = QIPhases.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                        // The helper receives consec5XCE and the phase's XCE packets, and returns
                        // an int that is used as an iMsgInd. A result of 0 or less counts as no
                        // qualifying run. The two out values are discarded.
                        int consecutiveIdeal = ObjComm.obj_MPPhelper.IsconsecutiveXCE(consec5XCE, out _, out _, XCE, 3, 5);
                        if (consecutiveIdeal > 0)
                        {
                            // Looks the packet up by iMsgInd among the phase messages, and its
                            // start time anchors the Vrect sample.
                            QIMsg MsgConsecutiveIdeal = QIPhases.qIMsgs.Find(x => x.iMsgInd == consecutiveIdeal);
                            consec5XCE.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(consec5XCE);
                            //To verify Vrect regulated to PRU_alpha

                            double RecivedVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, MsgConsecutiveIdeal.dStartTime, 0.010);
                            // Averages over 0.010 from the packet's start, which is the same span
                            // the mapping records. A reading of zero or below counts as not
                            // measured.
                            if (RecivedVrect > 0)
                            {
                                Vrect_RX.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrect_RX, MsgConsecutiveIdeal.GlobalPktIndex, MsgConsecutiveIdeal.dStartTime, MsgConsecutiveIdeal.dStartTime + 0.010, "Measured Vrect_Rx value is " + StaticHelpers.FormatVolt(RecivedVrect));
                                testobj.AddTest(Vrect_RX);

                                // Takes the first 1071 mA eNone load message whose iMsgInd lies
                                // after the XCE run, so the assertion indices and QI indices are
                                // compared as one sequence. A 1071 mA message before the run is
                                // ignored.
                                AssersionMsg msg_1071mA_InitialLoad = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > consecutiveIdeal && x.eloadMode == EloadMode.eNone && x.EloadValue == 1071);
                                if (msg_1071mA_InitialLoad != null)
                                {
                                    NxceidealResult.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NxceidealResult, msg_1071mA_InitialLoad, "Load current was switched to 1071mA at " + StaticHelpers.FormatTime(msg_1071mA_InitialLoad.dStartTime, Units.mSec));
                                    testobj.AddTest(NxceidealResult);

                                    // The first ADT assertion after the load switch closes the
                                    // window in which XCE packets are counted.
                                    AssersionMsg assersionMsg_XCeIdea = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_1071mA_InitialLoad.iMsgInd && x.msgType == MsgType.ADT);
                                    if (assersionMsg_XCeIdea != null)
                                    {
                                        // Searches the whole capture, QiPktData.qIMsgs, not just
                                        // the phase. Both bounds are strict, so packets at the
                                        // load switch or at the ADT index are not counted.
                                        List<QIMsg> XCE1 = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > msg_1071mA_InitialLoad.iMsgInd && x.iMsgInd < assersionMsg_XCeIdea.iMsgInd && x.msgType == MsgType.Extended_Control_Error);

                                        if (XCE1.Count > 0)
                                        {
                                            // More than 30 packets fails. For example, 30 packets
                                            // passes and 31 packets fails.
                                            if (XCE1.Count > 30) NxceidealResult1.UpdateTestResult(TestResult.FAIL);
                                            else
                                                NxceidealResult1.UpdateTestResult(TestResult.PASS);

                                            // The mapping spans from the first counted packet's
                                            // start to the last one's stop. First and Last are
                                            // reached only when Count is above zero.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NxceidealResult1, XCE1.First().GlobalPktIndex, XCE1.First().dStartTime, XCE1.Last().dStopTime, string.Format("Nxce_count until XCEV <=3 is: {0}", XCE1.Count));
                                            testobj.AddTest(NxceidealResult1);
                                            //verify Vrect_delta 3.14.7
                                            double MinVrect, MaxVrect;
                                            // Averages Vrect over a window of 2 starting at the
                                            // last counted XCE packet, after the load step.
                                            // MinVrect and MaxVrect are filled but not used.
                                            Double PreviousVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, XCE1.Last().dStartTime, 2, out MinVrect, out MaxVrect);
                                            // RecivedVrect was sampled at the XCE run before the
                                            // load step, and PreviousVrect after it, so the delta
                                            // is the sample before the step minus the one after.
                                            Double DeltaVrect = RecivedVrect - PreviousVrect;
                                            // Both bounds are strict. For example, 12.2 and 12.5
                                            // give -0.3 and pass, while 12.0 and 12.5 give exactly
                                            // -0.5 and fail.
                                            if (DeltaVrect < 0.5 && DeltaVrect > -0.5)
                                                VrectDelta.UpdateTestResult(TestResult.PASS);
                                            else
                                                VrectDelta.UpdateTestResult(TestResult.FAIL);
                                            // The description shows the absolute value, so a delta
                                            // of -0.3 and one of 0.3 both read 0.3.
                                            VrectDelta.UpdateTestDesc(string.Format("measured VRectDelta value is {0}", Math.Abs(DeltaVrect)));
                                            testobj.AddTest(VrectDelta);

                                        }
                                        else
                                        {
                                            NxceidealResult1.UpdateTestResult(TestResult.NotDone);
                                            NxceidealResult1.UpdateTestDesc("Sufficent extended control Error packets not found, Verify setup and rerun");
                                            testobj.AddTest(NxceidealResult1);
                                        }
                                    }
                                    else
                                    {
                                        NxceidealResult.UpdateTestResult(TestResult.NotDone);
                                        NxceidealResult.UpdateTestDesc("power transfer not stablizied, Verify setup and rerun");
                                        testobj.AddTest(NxceidealResult);
                                    }
                                }
                                else
                                {
                                    NxceidealResult.UpdateTestResult(TestResult.NotDone);
                                    NxceidealResult.UpdateTestDesc("New condition(14V, 1071mA) configuration was failed, Verify setup and rerun");
                                    testobj.AddTest(NxceidealResult);
                                }
                            }
                            else
                            {
                                Vrect_RX.UpdateTestResult(TestResult.NotDone);
                                Vrect_RX.UpdateTestDesc("Vrect_Rx unable to mesaure, verify & rerun");
                                testobj.AddTest(Vrect_RX);
                            }
                        }
                        else
                        {
                            // consec5XCE is not set here. It is added as IsconsecutiveXCE left it
                            // after receiving it.
                            testobj.AddTest(consec5XCE);
                        }
                    }
                    else
                    {
                        intialResult.UpdateTestResult(TestResult.NotDone);
                        intialResult.UpdateTestDesc("Initial condition(14V, 500mA) configuration was failed, Verify setup and rerun");
                        testobj.AddTest(intialResult);
                    }
                }
                else
                {
                    // Without a power transfer phase, only finalRes is added, marked NotDone.
                    finalRes.UpdateTestResult(TestResult.NotDone);
                    finalRes.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun");
                    testobj.AddTest(finalRes);
                }
            }
            catch (Exception e)
            {
                // An exception ends the chain. Sub-results already added stay in testobj, and the
                // exception is logged with the test id; no NotDone entry is added for the stage
                // that threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, testCase.TestId + " --> ValidateTest()" + e);
            }

            return bStatus;
        }
    }

    /// <summary>
    /// Mirror of the class above with the loads reversed: 1071 mA is the initial load and 500 mA is
    /// the new one. The chain, thresholds and sample windows are the same.
    /// </summary>
    public class TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P1_4 : iTestCase
    {
        #region iTestCase Interface Implementation
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Set/Get communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        #endregion

        #region Private Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        #endregion


        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Takes the shared tester configuration and starts with an empty capture list, the same as
        /// the first class.
        /// </summary>
        public TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P1_4()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            //***************************************//
            ObjComm.Start_Service(testCase.TestId);
            //***************************************//
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType CoilUnderTest = CoilType.eEPP15W_TxCoil;

                // Registers 1071 with true and 500 with false, in the reverse order of the first
                // class. ValidateSubtest here looks for 1071 mA first and then 500 mA.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, 1071);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, 500);
                // Moving to the coil
                ObjComm.startTestCase_MPP(2, CoilUnderTest, MPP_TestCase_Phase.Power_Transfer_Phase, false, true, null, 3);
                // Turns the load on before placing the product on CoilUnderTest, in the same order
                // as the first class.
                ObjComm.Pol_UserInteractions(TestAction.eLoadOn, CoilType.eNone);
                ObjComm.Pol_UserInteractions(TestAction.ePlaceCorrectProduct, CoilUnderTest);
                // The capture from Getupdatedmsgs after this call is the only data passed on to
                // validation.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                //Get QI mode and Magentic Packets
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.eWireless_PowerDelivery_Requirments_4, CoilUnderTest));
            }
            //*********************************************//
            ObjComm.Stop_Service(testCase.TestId);
            //*********************************************//
            return bStatus;
        }

        /// <summary>
        /// Same gating as the first class: the first helper is validated, and an empty list marks
        /// the test NotDone.
        /// </summary>
        public bool ValidateTest()
        {
            bool bStatus = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only element 0 is checked, even after repeated runs.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bStatus;
        }
        /// <summary>
        /// Same seven-stage chain as the first class. Only the load values and labels differ.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bStatus = false;
            QITestResult finalRes = new QITestResult("TD_1_8_2 : Establish Communication with BSUT", 1);
            QITestResult intialResult = new QITestResult("TD_1_8_2 : Verify Initial condition(14V, 1071mA)", 2);
            QITestResult consec5XCE = new QITestResult("TD_1_8_2 : verify 5 XCE Packet value <= 3 ", 3);
            QITestResult Vrect_RX = new QITestResult("TD_1_8_2 : Measure Vrect_Rx", 4);
            QITestResult NxceidealResult = new QITestResult("TD_1_8_2 : Verify New Condition(14V, 500mA)", 5);
            QITestResult NxceidealResult1 = new QITestResult("TD_1_8_2 : Verify Nxce_count", 6);
            QITestResult VrectDelta = new QITestResult("TD_1_8_2 : Verify Vrect_delta", 7);

            try
            {
                QIPhaseControl QIPhases = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (QIPhases != null)
                {
                    // The initial condition now needs an exact 1071 mA eNone load message,
                    // together with a 14000 mV CFPBC message.
                    AssersionMsg  msg_1071mA_IntialLoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 1071, EloadMode.eNone);
                    AssersionMsg  msg14V = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CFPBC && x.voltRegulationVal_mV == 14000);
                    if (msg_1071mA_IntialLoad != null  && msg14V != null)
                    {
                        intialResult.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(intialResult, msg_1071mA_IntialLoad, "Initial condition Vrect_TPR was regulated to 12V, Measured at " + StaticHelpers.FormatTime(msg_1071mA_IntialLoad.dStartTime,Units.mSec));
                        testobj.AddTest(intialResult);
                        //get XCE After V_ctrl = 3 happend 
                        List<QIMsg> XCE = QIPhases.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                        // Uses the same consecutive-XCE search over the phase's XCE packets as the
                        // first class. A return value of 0 or less means no qualifying run.
                        int consecutiveIdeal = ObjComm.obj_MPPhelper.IsconsecutiveXCE(consec5XCE, out _, out _, XCE, 3, 5);
                        if (consecutiveIdeal > 0)
                        {
                            QIMsg MsgConsecutiveIdeal = QIPhases.qIMsgs.Find(x => x.iMsgInd == consecutiveIdeal);
                            consec5XCE.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(consec5XCE);
                            //To verify Vrect regulated to PRU_alpha

                            double RecivedVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, MsgConsecutiveIdeal.dStartTime, 0.010);
                            // A Vrect average of zero or below stops the chain with Vrect_RX
                            // marked NotDone.
                            if (RecivedVrect > 0)
                            {
                                Vrect_RX.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Vrect_RX, MsgConsecutiveIdeal.GlobalPktIndex, MsgConsecutiveIdeal.dStartTime, MsgConsecutiveIdeal.dStartTime + 0.010, "Measured Vrect_Rx value is " + StaticHelpers.FormatVolt(RecivedVrect));
                                testobj.AddTest(Vrect_RX);

                                // Looks for the first 500 mA eNone load message after the XCE run
                                // index. The 1071 mA initial load cannot match here.
                                AssersionMsg msg_500mA_InitialLoad = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > consecutiveIdeal && x.eloadMode == EloadMode.eNone && x.EloadValue == 500);
                                if (msg_500mA_InitialLoad != null)
                                {
                                    NxceidealResult.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NxceidealResult, msg_500mA_InitialLoad, "Load current was switched to 500mA at " + StaticHelpers.FormatTime(msg_500mA_InitialLoad.dStartTime,Units.mSec));
                                    testobj.AddTest(NxceidealResult);

                                    // The first ADT after the 500 mA switch bounds the packet
                                    // count.
                                    AssersionMsg assersionMsg_XCeIdea = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_500mA_InitialLoad.iMsgInd && x.msgType == MsgType.ADT);
                                    if (assersionMsg_XCeIdea != null)
                                    {
                                        // Counts XCE packets strictly between the 500 mA switch
                                        // and that ADT, across the whole capture.
                                        List<QIMsg> XCE1 = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > msg_500mA_InitialLoad.iMsgInd && x.iMsgInd < assersionMsg_XCeIdea.iMsgInd && x.msgType == MsgType.Extended_Control_Error);

                                        if (XCE1.Count > 0)
                                        {
                                            // Uses the same limit as the first class: more than 30
                                            // packets fails and 30 or fewer passes.
                                            if (XCE1.Count > 30) NxceidealResult1.UpdateTestResult(TestResult.FAIL);
                                            else
                                                NxceidealResult1.UpdateTestResult(TestResult.PASS);

                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(NxceidealResult1, XCE1.First().GlobalPktIndex, XCE1.First().dStartTime, XCE1.Last().dStopTime, string.Format("Nxce_count until XCEV <=3 is: {0}", XCE1.Count));
                                            testobj.AddTest(NxceidealResult1);
                                            //verify Vrect_delta 3.14.7
                                            double MinVrect, MaxVrect;
                                            // Samples over a window of 2 from the last counted
                                            // packet. This sample is subtracted from the earlier
                                            // RecivedVrect reading.
                                            Double PreviousVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, XCE1.Last().dStartTime, 2, out MinVrect, out MaxVrect);
                                            Double DeltaVrect = RecivedVrect - PreviousVrect;
                                            // Passes only when the delta lies strictly within
                                            // ±0.5. For example, 11.8 and 12.1 give -0.3 and pass.
                                            if (DeltaVrect < 0.5 && DeltaVrect > -0.5)
                                                VrectDelta.UpdateTestResult(TestResult.PASS);
                                            else
                                                VrectDelta.UpdateTestResult(TestResult.FAIL);
                                            VrectDelta.UpdateTestDesc(string.Format("measured VRectDelta value is {0}", Math.Abs(DeltaVrect)));
                                            testobj.AddTest(VrectDelta);

                                        }
                                        else
                                        {
                                            NxceidealResult1.UpdateTestResult(TestResult.NotDone);
                                            NxceidealResult1.UpdateTestDesc("Sufficent extended control Error packets not found, Verify setup and rerun");
                                            testobj.AddTest(NxceidealResult1);
                                        }
                                    }
                                    else
                                    {
                                        NxceidealResult.UpdateTestResult(TestResult.NotDone);
                                        NxceidealResult.UpdateTestDesc("power transfer not stablizied, Verify setup and rerun");
                                        testobj.AddTest(NxceidealResult);
                                    }
                                }
                                else
                                {
                                    NxceidealResult.UpdateTestResult(TestResult.NotDone);
                                    NxceidealResult.UpdateTestDesc("New condition(14V, 500mA) configuration was failed, Verify setup and rerun");
                                    testobj.AddTest(NxceidealResult);
                                }
                            }
                            else
                            {
                                Vrect_RX.UpdateTestResult(TestResult.NotDone);
                                Vrect_RX.UpdateTestDesc("Vrect_Rx unable to mesaure , verify & rerun");
                                testobj.AddTest(Vrect_RX);
                            }
                        }
                        else
                        {
                            // consec5XCE is added without being set here, in whatever state the
                            // helper left it.
                            testobj.AddTest(consec5XCE);
                        }
                    }
                    else
                    {
                        intialResult.UpdateTestResult(TestResult.NotDone);
                        intialResult.UpdateTestDesc("Initial condition(14V, 1071mA) configuration was failed, Verify setup and rerun");
                        testobj.AddTest(intialResult);
                    }
                }
                else
                {
                    finalRes.UpdateTestResult(TestResult.NotDone);
                    finalRes.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun");
                    testobj.AddTest(finalRes);
                }
            }
            catch (Exception e)
            {
                // Logs the exception with the test id. Sub-results added before it remain in
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, testCase.TestId + " --> ValidateTest()" + e);
            }

            return bStatus;
        }
    }
}
