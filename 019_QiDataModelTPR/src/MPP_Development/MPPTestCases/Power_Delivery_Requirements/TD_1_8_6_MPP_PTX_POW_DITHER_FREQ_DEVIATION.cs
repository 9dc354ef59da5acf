/*
 * Runs an MPP tester sequence on an EPP19 transmitter coil, captures the message stream, and
 * checks that after a 14000 mV rectifier target and a matching load assertion, the power-transfer
 * phase holds a run of consecutive Extended_Control_Error packets. ExecuteTestcase fills
 * qIvalidationhelpers between Start_Service and Stop_Service. ValidateTest must come afterwards
 * and grades only the first helper through ValidateSubtest. Each check in ValidateSubtest depends
 * on the one before it, and the first missing item adds a single Error subtest.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Runtime.CompilerServices;
using System.Security;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// Implements iTestCase; the public properties only wrap the private fields, so assigning them
    /// replaces what the methods use.
    /// </summary>
    public class TD_1_8_6_MPP_PTX_POW_DITHER_FREQ_DEVIATION : iTestCase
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
        /// ValidateTest reports Error until a capture exists.
        /// </summary>
        public TD_1_8_6_MPP_PTX_POW_DITHER_FREQ_DEVIATION()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Capture runs only for a selected test, while Stop_Service always runs. Unlike the
        /// load-line test, no loadLineCheck call is made before startTestCase_MPP. Returns false in
        /// every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ynReturnValue = false;

            //TC Start
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {                
                CoilType PTxCoil=CoilType.EPP19;
                ObjComm.startTestCase_MPP(6, PTxCoil, MPP_TestCase_Phase.TL, true, true, null, 0, 0);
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
        /// An empty helper list marks the test Error with a rerun hint. Otherwise the first helper
        /// is graded and the current TestResult is re-applied.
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
        /// At most one subtest is added per call: ResTest1, ResTest2 or ResTest3, depending on how
        /// far the lookups get. Exceptions are logged with the test id and swallowed.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ynResult = false;
            try
            {
                QITestResult ResTest1 = new QITestResult("TD_1_8_6 : Verify Power Transfer Phase", 1);
                QITestResult ResTest2 = new QITestResult("TD_1_8_6 : Verify Load & voltagelevel", 2);
                QITestResult ResTest3 = new QITestResult("TD_1_8_6 : Verify 5 consecutive XCE packets after power stabilized at 14.75V", 3);
                QIPhaseControl EPTメ = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerTransfer_Begins,0,0,MsgType.Extended_Control_Error);
                if (EPTメ != null)
                {
                    // Takes the first target-value assertion whose voltRegulationVal_mV is exactly
                    // 14000; any other value leaves ResTest2 as Error.
                    AssersionMsg msgVoltReg_1 = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_TARGETVALUE && x.voltRegulationVal_mV == 14000);
                    if (msgVoltReg_1 != null)
                    {
                        // The load assertion for 50 in Actual_load mode only gates the next step;
                        // its contents are not read.
                        AssersionMsg msg250 = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 50, EloadMode.Actual_load, -1, 0);                        
                        if (msg250 != null)
                        {
                            // Takes every Extended_Control_Error packet in the phase, not just
                            // those after the target assertion.
                            List<QIMsg> QImsg1 = EPTメ.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);

                            // Only a positive index from IsconsecutiveXCE sets PASS. Otherwise
                            // ResTest3 is added as it stands after that call, which also received
                            // it.
                            int Consecutive_Index = ObjComm.obj_MPPhelper.IsconsecutiveXCE(ResTest3, QImsg1,3);
                            if (Consecutive_Index > 0)
                            {
                                ResTest3.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(ResTest3);  
                            }
                            else
                            {
                                testobj.AddTest(ResTest3);
                            }                            
                            
                        }
                        else
                        {
                            ResTest2.UpdateTestResult(TestResult.Error);
                            ResTest2.UpdateTestDesc("Unable to measure the currrent ,verify & rerun the testcase");
                            testobj.AddTest(ResTest2);
                        }                        
                    }
                    else
                    {
                        ResTest2.UpdateTestResult(TestResult.Error);
                        ResTest2.UpdateTestDesc("Rectifier voltage was not regulated to 14V");
                        testobj.AddTest(ResTest2);
                    }            
                }
                else
                {
                    // Reached when no PowerTransfer_Begins phase keyed by Extended_Control_Error
                    // is found, so none of the later checks run.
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
