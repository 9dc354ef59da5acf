/*
 * Runs an MPP case and measures t_nopower as the gap between the ping packets of the first two
 * ping phases in the capture. ExecuteTestcase drives the tester and stores the capture.
 * ValidateTest grades the first stored helper, or marks the whole test ResultNotFound when none
 * exists. ValidateSubtest reports finishPhase when both ping packets are found and the pingPhase
 * sub-result otherwise, never both.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    public class TD_1_11_5_MPP_PTX_CPX_PNG_T_NOPOWER : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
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
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        //constructor
        public TD_1_11_5_MPP_PTX_CPX_PNG_T_NOPOWER()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Start and stop bracket the selection check, so an unselected case stores no capture
            // and ValidateTest takes its not-found branch.
            ObjComm.Start_Service(testCase.TestId,isubsample:223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType Coil_1_2 = CoilType.A12_43mmx27mm_1st_NONEXTEN_Coil;
                ObjComm.startTestCase_MPP(5, Coil_1_2, MPP_TestCase_Phase.PTmode,true);
                ObjComm.Pol_UserInteractions(TestAction.DetachFromCharger, CoilType.A11_43mmx27mm_Test_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOnCharger,Coil_1_2);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Verify DUT Compliance after waiting for 180sec delay
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.Finish, Coil_1_2));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // to Update subtest result
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else {
                // An empty helper list means no capture was stored, so the whole test rather than
                // a sub-result is marked ResultNotFound.
                testCase.TestResultObject.UpdateTestResult(TestResult.ResultNotFound);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        public bool ValidateSubtest(QITestResult  testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;
            try
            {
                QITestResult pingPhase = new QITestResult("TD_1_11_5 : Verify PingPhase", 1);
                QITestResult finishPhase = new QITestResult("TD_1_11_5 : Verify tnopower", 1);
                // Ping phases are kept in capture order. With three or more, only the first two
                // are used: a capture with three ping phases times the first against the second
                // and ignores the third.
                List<QIPhaseControl> PingPhases = QIPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Ping_Phase);
                if (PingPhases.Count >= 2)
                {
                    // Find takes the first PingPckt in each phase; if either phase has none, the
                    // ping sub-result is reported instead of a timing.
                    QIMsg StartPingPckt = PingPhases[0].qIMsgs.Find(x => x.msgType == MsgType.PingPckt);
                    QIMsg stopPingPkt = PingPhases[1].qIMsgs.Find(x => x.msgType == MsgType.PingPckt);
                    if (StartPingPckt != null && stopPingPkt != null)
                    {
                        // The first ping phase's packet is passed as the start of the interval and
                        // the second's as its end.
                        ObjComm.obj_MPPhelper.Verify_t_nopower(finishPhase, StartPingPckt,stopPingPkt);
                        testobj.AddTest(finishPhase);
                    }
                    else
                    {
                        pingPhase.UpdateTestDesc("Ping Packet was not found, verify & rerun");
                        pingPhase.UpdateTestResult(TestResult.ResultNotFound);
                        testobj.AddTest(pingPhase);
                    }
                }
                else
                {
                    // One ping phase or none gives this not-found result, since there is no second
                    // ping to time against.
                    pingPhase.UpdateTestDesc("Insufficient PingPhase was found, verify & rerun");
                    pingPhase.UpdateTestResult(TestResult.ResultNotFound);
                    testobj.AddTest(pingPhase);
                }
            }
            catch (Exception e)
            {
                // An exception is logged with the test id, and any sub-result already added stays
                // on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return result;
        }
    }
}
