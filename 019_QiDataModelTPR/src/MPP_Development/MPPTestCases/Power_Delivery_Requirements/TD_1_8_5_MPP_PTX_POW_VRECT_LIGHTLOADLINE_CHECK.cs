/*
 * Runs an MPP tester sequence on an EPP19 transmitter coil with the load-line check turned on,
 * captures the message stream, and checks that the rectifier target steps through 14750, 15000 and
 * 15250 mV, with the transmitter settling after each step. ExecuteTestcase fills
 * qIvalidationhelpers between Start_Service and Stop_Service, and ValidateTest later grades only
 * the first helper through ValidateSubtest. ValidateSubtest handles the steps in order. Each step
 * needs a target-value assertion, a run of consecutive Extended_Control_Error packets, and an
 * averaged real-time reading taken at the start of that run. The three readings are then
 * differenced to give the two resolution results.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Runtime.CompilerServices;
using System.Security;
using static System.Net.Mime.MediaTypeNames;
using Newtonsoft.Json.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// Implements iTestCase; the public properties only wrap the private fields, so assigning them
    /// replaces the objects the methods use.
    /// </summary>
    public class TD_1_8_5_MPP_PTX_POW_VRECT_LIGHTLOADLINE_CHECK : iTestCase
    {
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
            get
            { return _qivalidation; }
            set
            { _qivalidation = value; }
        }

        //Local Parameters
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Gets the tester communication object and starts with an empty helper list, so
        /// ValidateTest reports Error until a capture has been added.
        /// </summary>
        public TD_1_8_5_MPP_PTX_POW_VRECT_LIGHTLOADLINE_CHECK()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// loadLineCheck(true) is sent to the tester API before startTestCase_MPP, so it is already
        /// set when the run starts. Capture happens only for a selected test, and the method
        /// returns false in every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ynReturnValue = false;

            //TC Start
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {                
                CoilType PTxCoil=CoilType.EPP19;
                ObjComm.objTester.ObjTesterAPI.loadLineCheck(true);
                ObjComm.startTestCase_MPP(5, PTxCoil, MPP_TestCase_Phase.TL, false, true, null, 0, 0);
                ObjComm.Pol_UserInteractions(TestAction.PlacePhone, CoilType.MPP_KVZ, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceUTX_PhaseRectifier, PTxCoil, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._DIGITAL_PING, PTxCoil));
            }
            //PTX Stop            
            ObjComm.Stop_Service(testCase.TestId);
            return ynReturnValue;
        }

        /// <summary>
        /// Grades only qIvalidationhelpers[0]. An empty list marks the whole test Error with a
        /// rerun hint, and otherwise the current TestResult is re-applied after the subtests are
        /// added.
        /// </summary>
        public bool ValidateTest()
        {
            bool isValidated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");                
            }
            return isValidated;
        }

        /// <summary>
        /// Each stage is nested inside the previous one. The first failed lookup adds its subtest,
        /// either as Error or as IsconsecutiveXCE left it, and no later subtests are added.
        /// ResTest1 appears only when the power-transfer phase is missing, and ResTest2 only when
        /// the 14.75 V target or the load assertion is missing. Exceptions, for example from a null
        /// message, are logged with the test id and swallowed.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ynResult = false;
            try
            {
                
                QITestResult ResTest1 = new QITestResult("TD_1_8_5 : Verify Power Transfer Phase", 1);
                QITestResult ResTest2 = new QITestResult("TD_1_8_5 : Verify Load & voltagelevel", 2);
                QITestResult ResTest3 = new QITestResult("TD_1_8_5 : Verify 5 consecutive XCE packets after power stabilized at 14.75V", 3);
                QITestResult ResTest4 = new QITestResult("TD_1_8_5 : Verify Load & voltagelevel after power stabilized at 15V ", 4);
                QITestResult ResTest5 = new QITestResult("TD_1_8_5 : Verify 5 consecutiveXCEpackets after Vrect Target to 15V ", 5);
                QITestResult ResTest6 = new QITestResult("TD_1_8_5 : Verify Load & voltagelevel after power stabilized at 15.25V", 6);
                QITestResult ResTest7 = new QITestResult("TD_1_8_5 : Verify 5 consecutive XCE packets after power stabilized at 15.25V", 7);
                QITestResult ResTest8 = new QITestResult("TD_1_8_5 : Verify Vrect_maxres1", 8);
                QITestResult ResTest9 = new QITestResult("TD_1_8_5 : Verify Vrect_maxres1", 9);
                
                // EPTメ is the PowerTransfer_Begins phase keyed by Extended_Control_Error. Its
                // qIMsgs supply every XCE search below.
                QIPhaseControl EPTメ=ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerTransfer_Begins,0,0, MsgType.Extended_Control_Error);
                if (EPTメ != null)
                {
                    // Takes the first target-value assertion whose voltRegulationVal_mV is exactly
                    // 14750; a value such as 14700 does not match.
                    AssersionMsg msgVoltReg_1 = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_TARGETVALUE && x.voltRegulationVal_mV == 14750);
                    if (msgVoltReg_1 != null)
                    {
                        // The load assertion found here only gates the rest of the method and is
                        // not read again. The argument 50 goes to Get_ExactloadMessageIn_mA in
                        // Actual_load mode.
                        AssersionMsg msg250 = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 50, EloadMode.Actual_load, -1, 0);                        
                        if (msg250 != null)
                        {
                            // Unlike the later stages, this search is not limited to packets after
                            // the 14.75 V target; it takes every XCE packet in the phase.
                            List<QIMsg> QImsg1 = EPTメ.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);

                            // IsconsecutiveXCE receives the subtest and the packet list and
                            // returns an index. Only a positive value counts as success, and that
                            // index is matched against iMsgInd to pick the packet whose start time
                            // anchors the reading.
                            int Consecutive_Index = ObjComm.obj_MPPhelper.IsconsecutiveXCE(ResTest3, QImsg1,3);
                            if (Consecutive_Index > 0)
                            {
                                ResTest3.UpdateTestResult(TestResult.PASS); 
                                QIMsg ConsecutiveMessage1 = QImsg1.Find(x => x.iMsgInd == Consecutive_Index);                                
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResTest7, ConsecutiveMessage1, "");
                                testobj.AddTest(ResTest3);
                               

                                // V_14750 is an averaged real-time value read with arguments 2 and
                                // 0.002 at that packet's start time. Each stage makes the same
                                // call, so the three readings are taken the same way.
                                double V_14750 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ConsecutiveMessage1.dStartTime,0.002);
                                AssersionMsg msgVoltReg_2 = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_TARGETVALUE && x.voltRegulationVal_mV == 15000);
                                if (msgVoltReg_2 != null)
                                {
                                    ResTest4.UpdateTestResult(TestResult.PASS);
                                    testobj.AddTest(ResTest4);
                                    // From here on, each XCE search keeps only packets whose index
                                    // follows the new target assertion, so packets from the
                                    // earlier stage are not counted again.
                                    QImsg1 = EPTメ.qIMsgs.FindAll(x => x.iMsgInd > msgVoltReg_2.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                    int Consecutive_IndexAfter15v = ObjComm.obj_MPPhelper.IsconsecutiveXCE(ResTest5, QImsg1, 3);
                                    if (Consecutive_IndexAfter15v > 0)
                                    {
                                        ResTest5.UpdateTestResult(TestResult.PASS);
                                        QIMsg ConsecutiveMessage2 = QImsg1.Find(x => x.iMsgInd == Consecutive_IndexAfter15v);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResTest7, ConsecutiveMessage2, "");
                                        testobj.AddTest(ResTest5);
                                        double V_15000 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ConsecutiveMessage2.dStartTime, 0.002);

                                        AssersionMsg msgVoltReg_3 = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_TARGETVALUE && x.voltRegulationVal_mV == 15250);
                                        if (msgVoltReg_3 != null)
                                        {
                                            ResTest6.UpdateTestResult(TestResult.PASS);
                                            testobj.AddTest(ResTest6);
                                            QImsg1 = EPTメ.qIMsgs.FindAll(x => x.iMsgInd > msgVoltReg_3.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                            int Consecutive_IndexAfter15_25v = ObjComm.obj_MPPhelper.IsconsecutiveXCE(ResTest7, QImsg1, 3);
                                            if (Consecutive_IndexAfter15_25v > 0)
                                            {
                                                ResTest7.UpdateTestResult(TestResult.PASS);
                                                QIMsg ConsecutiveMessage3 = QImsg1.Find(x => x.iMsgInd == Consecutive_IndexAfter15_25v);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResTest7, ConsecutiveMessage3, "");
                                                testobj.AddTest(ResTest7);
                                                double V_15250 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ConsecutiveMessage3.dStartTime, 0.002);
                                                // Each step is the difference of two consecutive
                                                // readings divided by 1000. For example, readings of
                                                // 14760 and 15010 give (15010 - 14760) / 1000 =
                                                // 0.25. The comparison with 250 uses the signed
                                                // value, so a negative step also passes, while the
                                                // description prints the absolute value.
                                                double VRect_level1 = (V_15000 - V_14750) / 1000;
                                                double VRect_level2 = (V_15250 - V_15000) / 1000;
                                                ResTest8.UpdateTestResult(VRect_level1 < 250 ? TestResult.PASS : TestResult.FAIL);
                                                ResTest8.UpdateTestDesc(string.Format("Vrect_maxres1 is{0}mV", Math.Abs(VRect_level1)));
                                                testobj.AddTest(ResTest8);

                                                ResTest9.UpdateTestResult(VRect_level2 < 250 ? TestResult.PASS : TestResult.FAIL);
                                                ResTest9.UpdateTestDesc(string.Format("Vrect_maxres2 is{0}mV", Math.Abs(VRect_level2)));                                                
                                                testobj.AddTest(ResTest9);
                                            }
                                            else
                                            {
                                                // ResTest7 is added as it stands after the
                                                // IsconsecutiveXCE call, and ResTest8 and ResTest9
                                                // are not added.
                                                testobj.AddTest(ResTest7);
                                            }
                                            
                                        }
                                        else
                                        {
                                            // Reached when the 15 V stage succeeded but no 15250
                                            // mV target assertion exists.
                                            ResTest6.UpdateTestResult(TestResult.Error);
                                            ResTest6.UpdateTestDesc("Rectifier voltage was not regulated to 15.25V");
                                            testobj.AddTest(ResTest6);
                                        }

                                    }
                                    else
                                    {
                                        // ResTest5 is added as IsconsecutiveXCE left it, and none
                                        // of the 15.25 V subtests follow.
                                        testobj.AddTest(ResTest5);
                                    }
                                    
                                }
                                else
                                {
                                    ResTest4.UpdateTestResult(TestResult.Error);
                                    ResTest4.UpdateTestDesc("Rectifier voltage was not regulated to 15V");
                                    testobj.AddTest(ResTest4);
                                }
                                
                            }
                            else
                            {
                                // ResTest3 is added as IsconsecutiveXCE left it, and the later
                                // stages are skipped.
                                testobj.AddTest(ResTest3);
                            }                            
                            
                        }
                        else
                        {
                            // Reached when the 14.75 V target exists but no matching load
                            // assertion does.
                            ResTest2.UpdateTestResult(TestResult.Error);
                            ResTest2.UpdateTestDesc("Unable to measure the currrent ,verify & rerun the testcase");
                            testobj.AddTest(ResTest2);
                        }                        
                    }
                    else
                    {
                        ResTest2.UpdateTestResult(TestResult.Error);
                        ResTest2.UpdateTestDesc("Rectifier voltage was not regulated to 14.75V");
                        testobj.AddTest(ResTest2);
                    }            
                }
                else
                {
                    ResTest1.UpdateTestResult(TestResult.Error);
                    ResTest1.UpdateTestDesc("Tester could not establish communication with BSUT");
                    testobj.AddTest(ResTest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }


            return ynResult;
        }
    }
}
