/*
 * Runs and scores one MPP power-delivery test. The load starts at 50 mA, a 12 V regulation point
 * is confirmed, and the load then steps to 500 mA. ExecuteTestcase drives the tester and stores
 * the captured firmware messages in qIvalidationhelpers, so it must run before ValidateTest.
 * ValidateTest reads only the first capture. ValidateSubtest walks nested checks in a fixed order,
 * each needing the message or measurement found by the one before. It adds numbered subtests to
 * the shared result object, ending with an XCE packet count after the step and a before/after
 * comparison of the averaged primary voltage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using QiDataModelTPR;
using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    public class TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_1 : iTestCase
    {
        #region --Variables --

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion --Variables --

        #region -- Constructor --
        /// <summary>
        /// Starts with an empty capture list, so ValidateTest on an instance that never executed
        /// reports INCONCLUSIVE.
        /// </summary>
        public TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
           
        }
        #endregion

        #region -- TestCase Execution --
        /// <summary>
        /// Start_Service and Stop_Service run even when the test is not selected, but only a
        /// selected test touches the loads and adds a capture. The outcome is decided later by
        /// ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
           
            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected)
            {
				CoilType transferCoilType = CoilType.MPP_M0;
                // The 50 and 500 set here are the CC-mode currents that ValidateSubtest searches
                // for in the load assertions, so a change here needs the matching change there.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, 50);
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, 500);

                ObjComm.startTestCase_MPP(2, transferCoilType, MPP_TestCase_Phase.ReceivedPowerAdjusmentPhase_AND_PowerTransferPhase, false,
                    true, null, 4, 0.0, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Device_On_Testing_Platform, CoilType.QiAPRef, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place_Device_On_Charging_Spot, transferCoilType, true, true);

                m_ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Each run appends a new helper, but validation reads only index 0, so a repeated
                // run on the same instance does not change the judged data.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Executionphase, transferCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId, null);

            return retVal;
        }
        #endregion -- TestCase Execution --

        #region -- Validate Testcase --
        /// <summary>
        /// MPP test case validation
        /// </summary>
        public bool ValidateTest()
        {
            bool iRetVal = false;

            // The list is filled only by a selected ExecuteTestcase run. When it is empty, the
            // whole test is INCONCLUSIVE and no subtest is added.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return iRetVal;
        }

        /// <summary>
        /// Steps 2 to 7 form a chain. A step is checked only after the one before it passed, and
        /// the first step that cannot be checked is added as INCONCLUSIVE and ends the chain. Step
        /// 1 is added only when the phase is missing. Each subtest is added as soon as its result
        /// is set, so the report lists steps in the order reached.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool iRetVal = false;
        
            QITestResult expectedpower = new QITestResult("TD_1_8_2 : Establish Communication with BSUT", 1);
            QITestResult curFlowinitload = new QITestResult("TD_1_8_2 : Verify Initial condition(12V, 50mA)", 2);
            QITestResult curxcecount = new QITestResult("TD_1_8_2 : verify 5 XCE Packet value <= 3 ", 3);
            QITestResult curvrecttpr = new QITestResult("TD_1_8_2 : Measure Vrect_Rx", 4);
            QITestResult curloadweigh500 = new QITestResult("TD_1_8_2 : Verify New Condition(12V, 500mA)", 5);
            QITestResult curNxceconverginge = new QITestResult("TD_1_8_2 : Verify Nxce_count", 6);
            QITestResult curVrecttpr_DeltaVoltageDifferenceuncontrolloop = new QITestResult("TD_1_8_2 : Verify Vrect_delta", 7);
            
            try
            {
                // The XCE packets used for step 3 come only from the received power adjustment
                // phase found here.
                QIPhaseControl expectedflow = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ReceivedPowerAdjustmentPhase, 0, 0, MsgType.Extended_Control_Error, 0);
                if (expectedflow != null)
                {
                    // This 50 mA assertion is only tested for null; nothing else is read from it.
                    AssersionMsg msg_TX_PT_Startup = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 50, EloadMode.CC_Mode, -1, 0); //Expected Value

                    // The first power control limit assertion at 12000 mV, which is 12 V, supplies
                    // the time shown in the step 2 description.
                    AssersionMsg lessthan12msg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ReceivedPowercontrolLimit && x.voltRegulationVal_mV == 12000);//Get infromation about 12v
                    if (lessthan12msg != null && msg_TX_PT_Startup != null)
                    {
                        curFlowinitload.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(curFlowinitload, lessthan12msg, "Initial condition Vrect_TPR was regulated to 12V, Measured at " + StaticHelpers.FormatTime(lessthan12msg.dStartTime, Units.TimeinSec));

                        testobj.AddTest(curFlowinitload);

                        //On capturing Control Error packet form this point, Verify 5 XCE Value <=3
                        List<QIMsg> XCEmsgs = expectedflow.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                        // The returned value is matched against iMsgInd below, so it serves as the
                        // packet index where the run begins, and zero or less means no run was
                        // found. On that path curxcecount is added without a result being set in
                        // this method.
                        int iStartTime = ObjComm.obj_MPPhelper.IsconsecutiveXCE(curxcecount, out _, out _, XCEmsgs, 3, 5);//Verificaion Check 1
                        if (iStartTime > 0) //returns the start time of 5 conscutive XCe packets index with value <=3
                        {
                            QIMsg XcService = expectedflow.qIMsgs.Find(x => x.iMsgInd == iStartTime);
                            curxcecount.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(curxcecount); 

                            // Averages the primary voltage over 0.01 from the start of the first
                            // packet of the run. The step 4 mapping marks the same window, and
                            // this value is the before-step reference for step 7.
                            double dMeasured_Vrect_Rx = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataItems.PrimaryVoltage_V, XcService.dStartTime, 0.01); //Verificaion Check 2. over 80 packets its too long
                            // A zero or negative average counts as no measurement, so step 4
                            // becomes INCONCLUSIVE rather than FAIL.
                            if (dMeasured_Vrect_Rx > 0)
                            {
                                curvrecttpr.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(curvrecttpr, XcService.GlobalPktIndex, XcService.dStartTime, XcService.dStartTime + 0.01, "Measured Vrect_Rx value is " + StaticHelpers.FormatVolt(dMeasured_Vrect_Rx, Units.MilliVolts));

                                testobj.AddTest(curvrecttpr);

                                //Switch Over from 50 further 500mA load with 12v load..
                                AssersionMsg msg_500mA_InitialLoad = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > iStartTime && x.eloadMode == EloadMode.CC_Mode && x.EloadValue == 500);

                                // The 500 mA assertion must have an index after the run start, so
                                // a load change recorded before the settled packets is not taken.
                                if (msg_500mA_InitialLoad != null)

                                {
                                    curloadweigh500.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(curloadweigh500, msg_500mA_InitialLoad, "Load current was switched to 500mA at " + StaticHelpers.FormatTime(msg_500mA_InitialLoad.dStartTime, Units.TimeinSec));

                                    testobj.AddTest(curloadweigh500);
                                    // The first VRECT_TPR assertion after the load switch closes
                                    // the counting window.
                                    AssersionMsg XcMsgIdeaal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_500mA_InitialLoad.iMsgInd && x.msgType == MsgType.VRECT_TPR); //Ideal
                                    if (XcMsgIdeaal != null)
                                    {
                                        // Unlike step 3, this scans every captured packet, not
                                        // only the phase messages, and both window bounds are
                                        // exclusive.
                                        List<QIMsg> xcMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > msg_500mA_InitialLoad.iMsgInd && x.iMsgInd < XcMsgIdeaal.iMsgInd && x.msgType == MsgType.Extended_Control_Error); //Get XCE Count FOr Concern during initial and final step

                                        if (xcMsgs.Count > 0)
                                        {
                                            // For example, 31 packets gives FAIL, while any count
                                            // from 1 to 30 passes.
                                            if (xcMsgs.Count > 30) 
                                            curNxceconverginge.UpdateTestResult(TestResult.FAIL); //Concer Statement
                                        else
                                            curNxceconverginge.UpdateTestResult(TestResult.PASS); //worst case scenaio

                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(curNxceconverginge, xcMsgs.First().GlobalPktIndex, xcMsgs.First().dStartTime, xcMsgs.Last().dStopTime, string.Format("Nxce_count until XCEV <=3 is: {0}", xcMsgs.Count));
                                            testobj.AddTest(curNxceconverginge);

                                            double minValue, maxValue;
                                            // The after-step value averages 2 of data starting at
                                            // the last counted packet.
                                            double dVrecttpr_finalStep = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataItems.PrimaryVoltage_V, xcMsgs.Last().dStartTime, 2, out minValue, out maxValue); //Avg Of 2 second data
                                            // Positive when the voltage fell. For example, 12.3
                                            // before and 12.0 after gives 0.3, which passes.
                                            double Vrect_Delta = dMeasured_Vrect_Rx - dVrecttpr_finalStep;
                                            // Both bounds are strict: 12.5 before and 12.0 after
                                            // gives exactly 0.5 and fails.
                                            if (Vrect_Delta < 0.5 && Vrect_Delta > -0.5)
                                                curVrecttpr_DeltaVoltageDifferenceuncontrolloop.UpdateTestResult(TestResult.PASS);
                                            else
                                                curVrecttpr_DeltaVoltageDifferenceuncontrolloop.UpdateTestResult(TestResult.FAIL);

                                            // Showing the absolute value makes a rise and a fall
                                            // of the same size read alike.
                                            curVrecttpr_DeltaVoltageDifferenceuncontrolloop.UpdateTestDesc( string.Format("measured VRectDelta value is {0}", Math.Abs(Vrect_Delta)));//Measured delta
                                            testobj.AddTest(curVrecttpr_DeltaVoltageDifferenceuncontrolloop);
                                        }
                                        else
                                        {
                                            curNxceconverginge.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            curNxceconverginge.UpdateTestDesc("Sufficent extended control Error packets not found, Verify setup and rerun");
                                            testobj.AddTest(curNxceconverginge);
                                        }
                                    }
                                    else
                                    {
                                        // The step 5 object, already added as PASS, is set to
                                        // INCONCLUSIVE and added again, and steps 6 and 7 are not
                                        // reported.
                                        curloadweigh500.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        curloadweigh500.UpdateTestDesc("power transfer not stablizied, Verify setup and rerun");
                                        testobj.AddTest(curloadweigh500);
                                    }
                                }
                                else
                                {
                                    curloadweigh500.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    curloadweigh500.UpdateTestDesc("New condition(12V, 500mA) configuration was failed, Verify setup and rerun");
                                    testobj.AddTest(curloadweigh500);
                                }
                            }
                            else
                            {
                                curvrecttpr.UpdateTestResult(TestResult.INCONCLUSIVE);
                                curvrecttpr.UpdateTestDesc("Vrect_Rx unable to mesaure , verify & rerun");
                                testobj.AddTest(curvrecttpr);
                            }
                        }
                        else testobj.AddTest(curxcecount);//Note : Failure to check 5 XCE Packets makes continuity of test steps not meet for rest of the steps. hence listing it for completeion case
                    }
                    else
                    {
                        // Either the 50 mA assertion or the 12 V limit assertion was missing; the
                        // description does not say which.
                        curFlowinitload.UpdateTestResult(TestResult.INCONCLUSIVE);
                        curFlowinitload.UpdateTestDesc("Initial condition(12V, 50mA) configuration was failed, Verify setup and rerun");
                        testobj.AddTest(curFlowinitload);
                    }

                }
                else
                {
                    // This is the only path on which step 1 appears in the report.
                    expectedpower.UpdateTestResult(TestResult.INCONCLUSIVE);
                    expectedpower.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun");
                    testobj.AddTest(expectedpower);                    
                }
            }
            catch(Exception ex)
            {
                // Any exception ends validation, is logged and marks the overall result
                // INCONCLUSIVE; subtests added before the throw stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                testobj.UpdateTestDesc("Validation could not be completed, Verify setup and rerun");
            }

            return iRetVal;
        }


        #endregion
    }
}
