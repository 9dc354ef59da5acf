/*
 * Runs and scores a variant of the same MPP Vrect control test in which the load starts at 625 mA
 * and then drops to 400 mA, with the 12 V regulation point checked first. ExecuteTestcase
 * configures the loads, starts the MPP sequence and, after the device is placed and valid messages
 * arrive, stores one capture. ValidateTest later hands the first capture to ValidateSubtest.
 * ValidateSubtest locates the power adjustment phase, finds a settled run of XCE packets and
 * measures the voltage there. It then finds the load change, counts XCE packets until the next
 * VRECT_TPR assertion and compares the voltage after the change with the earlier reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using QiDataModelTPR;
using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    public class TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_2 : iTestCase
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

        /// <summary>
        /// Filled only by ExecuteTestcase; validation looks at the first entry alone.
        /// </summary>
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
        /// An instance that is validated without executing has an empty list and ends INCONCLUSIVE.
        /// </summary>
        public TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region -- TestCase Execution --
        public bool ExecuteTestcase()
        {
            bool retVal = false;
           

            // The service is started and stopped around the run whether or not the test is
            // selected.
            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected)
            {
				CoilType transferCoilType = CoilType.MPP_M0;
                // These two currents, 625 and 400, must match the values ValidateSubtest searches
                // for in the CC-mode load assertions.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, 625);
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, 400);

                // The phase set requested here must include the received power adjustment phase,
                // which validation looks up by type.
                ObjComm.startTestCase_MPP(2, transferCoilType, MPP_TestCase_Phase.ReceivedPowerAdjusmentPhase_AND_PowerTransferPhase, false, 
                    true, null, 5, 0.0, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Device_On_Testing_Platform, CoilType.QiAPRef, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place_Device_On_Charging_Spot, transferCoilType, true, true);

                // The capture is read right after this wait, so messages arriving later are not
                // validated.
                m_ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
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

            // With no capture the test is INCONCLUSIVE and no subtests are listed.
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
        /// Steps 2 to 7 are nested, so a later step is evaluated only when every earlier one
        /// passed. The first step that cannot be evaluated is added as INCONCLUSIVE and nothing
        /// after it is reported. Any exception is caught below and marks the overall result
        /// INCONCLUSIVE.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool iRetVal = false;

            // Step 1 is added only on the path where the phase lookup returns null.
            QITestResult expectedpower = new QITestResult("TD_1_8_2 : Establish Communication with BSUT", 1);
            QITestResult curFlowinitload = new QITestResult("TD_1_8_2 : Verify Initial condition(12V, 625mA)", 2);
            QITestResult curxcecount = new QITestResult("TD_1_8_2 : verify 5 XCE Packet value <= 3 ", 3);
            QITestResult curvrecttpr = new QITestResult("TD_1_8_2 : Measure Vrect_Rx", 4);
            QITestResult curloadweigh400 = new QITestResult("TD_1_8_2 : Verify New Condition(12V, 400mA)", 5);
            QITestResult curNxceconverginge = new QITestResult("TD_1_8_2 : Verify Nxce_count", 6);
            QITestResult curVrecttpr_DeltaVoltageDifferenceuncontrolloop = new QITestResult("TD_1_8_2 : Verify Vrect_delta", 7);

            try
            {
                QIPhaseControl expectedflow = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ReceivedPowerAdjustmentPhase, 0, 0, MsgType.Extended_Control_Error, 0);
                if (expectedflow != null)
                {
                    // Only the presence of this 625 mA CC-mode assertion matters; its contents are
                    // not read.
                    AssersionMsg msg_TX_PT_Startup = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 625, EloadMode.CC_Mode, -1, 0); //Expected Value

                    // 12000 mV is the 12 V point; only the first matching limit assertion is used.
                    AssersionMsg lessthan12msg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ReceivedPowercontrolLimit && x.voltRegulationVal_mV == 12000);//Get infromation about 12v
                    if (lessthan12msg != null && msg_TX_PT_Startup != null)
                    {
                        curFlowinitload.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(curFlowinitload, lessthan12msg, "Initial condition Vrect_TPR was regulated to 12V, Measured at " + StaticHelpers.FormatTime(lessthan12msg.dStartTime, Units.TimeinSec));

                        testobj.AddTest(curFlowinitload);

                        //On capturing Control Error packet form this point, Verify 5 XCE Value <=3
                        List<QIMsg> XCEmsgs = expectedflow.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                        // The packets searched come only from the phase found above. The result is
                        // used as an iMsgInd, and a value of zero or less takes the else path,
                        // which adds curxcecount without setting its result here.
                        int iStartTime = ObjComm.obj_MPPhelper.IsconsecutiveXCE(curxcecount, out _, out _, XCEmsgs, 3, 5);
                        if (iStartTime > 0) //returns the start time of 5 conscutive XCe packets index with value <=3
                        {
                            // The first packet of the run fixes the time at which the reference
                            // voltage is taken.
                            QIMsg XcService = expectedflow.qIMsgs.Find(x => x.iMsgInd == iStartTime);
                            curxcecount.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(curxcecount);

                            // Averages the primary voltage over 0.01 from that packet's start.
                            // This reference is reused as the before value of the delta in step 7.
                            double dMeasured_Vrect_Rx = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataItems.PrimaryVoltage_V, XcService.dStartTime, 0.01);
                            // A zero or negative average is treated as no reading and makes step 4
                            // INCONCLUSIVE.
                            if (dMeasured_Vrect_Rx > 0)
                            {
                                curvrecttpr.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(curvrecttpr, XcService.GlobalPktIndex, XcService.dStartTime, XcService.dStartTime + 0.01, "Measured Vrect_Rx value is " + StaticHelpers.FormatVolt(dMeasured_Vrect_Rx, Units.MilliVolts));

                                testobj.AddTest(curvrecttpr);

                                //Switch Over from 625 further 400mA load with 12v load..
                                AssersionMsg msg_400mA_InitialLoad = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > iStartTime && x.eloadMode == EloadMode.CC_Mode && x.EloadValue == 400);

                                // The 400 mA assertion must have an index after the run start
                                // found in step 3, so an earlier load change is not taken.
                                if (msg_400mA_InitialLoad != null)
                                {
                                    curloadweigh400.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(curloadweigh400, msg_400mA_InitialLoad, "Load current was switched to 400mA at " + StaticHelpers.FormatTime(msg_400mA_InitialLoad.dStartTime, Units.TimeinSec));

                                    testobj.AddTest(curloadweigh400);
                                    // The first VRECT_TPR assertion after the load change marks
                                    // the end of the counting window.
                                    AssersionMsg XcMsgIdeaal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_400mA_InitialLoad.iMsgInd && x.msgType == MsgType.VRECT_TPR); //Ideal
                                    if (XcMsgIdeaal != null)
                                    {
                                        // This searches the whole capture rather than only the
                                        // phase, and excludes the two boundary messages
                                        // themselves.
                                        List<QIMsg> xcMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > msg_400mA_InitialLoad.iMsgInd && x.iMsgInd < XcMsgIdeaal.iMsgInd && x.msgType == MsgType.Extended_Control_Error); //Get XCE Count between initial and final step

                                        if (xcMsgs.Count > 0)
                                        {
                                            // The count passes from 1 to 30 and fails above that.
                                            // For example, 30 passes and 31 fails.
                                            if (xcMsgs.Count > 30)
                                                curNxceconverginge.UpdateTestResult(TestResult.FAIL);
                                            else
                                                curNxceconverginge.UpdateTestResult(TestResult.PASS);

                                            // Maps the window from the start of the first counted
                                            // packet to the stop of the last one.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(curNxceconverginge, xcMsgs.First().GlobalPktIndex, xcMsgs.First().dStartTime, xcMsgs.Last().dStopTime, string.Format("Nxce_count until XCEV <=3 is: {0}", xcMsgs.Count));
                                            testobj.AddTest(curNxceconverginge);

                                            double minValue, maxValue;
                                            // Averages 2 of primary voltage data beginning at the
                                            // last counted packet to get the settled value.
                                            double dVrecttpr_finalStep = FWAppObj.FWHost.RTDataManager.GetAverageValue(RTDataItems.PrimaryVoltage_V, xcMsgs.Last().dStartTime, 2, out minValue, out maxValue); //Avg Of 2 second data
                                            // Before minus after, so a rise after the lighter load
                                            // gives a negative value. For example, 12.0 before and
                                            // 12.4 after gives -0.4, which passes.
                                            double Vrect_Delta = dMeasured_Vrect_Rx - dVrecttpr_finalStep;
                                            // The open interval means 12.0 before and 12.5 after,
                                            // a delta of -0.5, fails.
                                            if (Vrect_Delta < 0.5 && Vrect_Delta > -0.5)
                                                curVrecttpr_DeltaVoltageDifferenceuncontrolloop.UpdateTestResult(TestResult.PASS);
                                            else
                                                curVrecttpr_DeltaVoltageDifferenceuncontrolloop.UpdateTestResult(TestResult.FAIL);

                                            // Only the magnitude is reported, so the description
                                            // does not show whether the voltage rose or fell.
                                            curVrecttpr_DeltaVoltageDifferenceuncontrolloop.UpdateTestDesc(string.Format("measured VRectDelta value is {0}", Math.Abs(Vrect_Delta)));//Measured delta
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
                                        // The step 5 entry, already added as PASS, is switched to
                                        // INCONCLUSIVE and added a second time, and no XCE count
                                        // or delta is reported.
                                        curloadweigh400.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        curloadweigh400.UpdateTestDesc("power transfer not stablizied, Verify setup and rerun");
                                        testobj.AddTest(curloadweigh400);
                                    }
                                }
                                else
                                {
                                    // No 400 mA assertion after the XCE run, so the chain stops
                                    // before steps 6 and 7.
                                    curloadweigh400.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    curloadweigh400.UpdateTestDesc("New condition(12V, 400mA) configuration was failed, Verify setup and rerun");
                                    testobj.AddTest(curloadweigh400);
                                }
                            }
                            else
                            {
                                // Steps 5 to 7 are skipped when no reference voltage could be
                                // taken.
                                curvrecttpr.UpdateTestResult(TestResult.INCONCLUSIVE);
                                curvrecttpr.UpdateTestDesc("Vrect_Rx unable to mesaure , verify & rerun");
                                testobj.AddTest(curvrecttpr);
                            }
                        }
                        else testobj.AddTest(curxcecount);//Failure to check 5 XCE Packets breaks continuity of the remaining steps, hence listing it for completion
                    }
                    else
                    {
                        // Reached when either the 625 mA assertion or the 12 V limit assertion is
                        // missing.
                        curFlowinitload.UpdateTestResult(TestResult.INCONCLUSIVE);
                        curFlowinitload.UpdateTestDesc("Initial condition(12V, 625mA) configuration was failed, Verify setup and rerun");
                        testobj.AddTest(curFlowinitload);
                    }
                }
                else
                {
                    expectedpower.UpdateTestResult(TestResult.INCONCLUSIVE);
                    expectedpower.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun");
                    testobj.AddTest(expectedpower);
                }
            }
            catch (Exception ex)
            {
                // Logged and marks the overall result INCONCLUSIVE; the subtests added before the
                // exception remain in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                // Overrides whatever results the already added subtests gave, leaving the overall
                // result INCONCLUSIVE.
                testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                testobj.UpdateTestDesc("Validation could not be completed, Verify setup and rerun");
            }

            return iRetVal;
        }


        #endregion
    }
}
