/*
 * Runs an MPP case and checks a capture whose identification phase holds an
 * IdentificationErrorPckt, timing the gap from the following shutdown to the next ping.
 * ExecuteTestcase starts the tester service, configures the case, prompts the user to remove the
 * test coil and place Coil_1_2, waits, and stores the captured messages. ValidateTest grades the
 * first stored helper through ValidateSubtest, or marks the whole test ResultNotFound when nothing
 * was stored. ValidateSubtest walks a fixed chain of phases and packets. It reports only the first
 * missing link, or hands the shutdown and ping packets to Verify_t_nopower.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    public class TD_1_11_5_1_MPP_PTX_CPX_PNG_T_NOPOWER_RESET : iTestCase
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
        public TD_1_11_5_1_MPP_PTX_CPX_PNG_T_NOPOWER_RESET()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Start and stop bracket the selection check, so an unselected case stores no capture
            // and ValidateTest takes its not-found branch.
            ObjComm.Start_Service(testCase.TestId, isubsample: 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType Coil_1_2 = CoilType.A12_43mmx27mm_1st_NONEXTEN_Coil;
                ObjComm.startTestCase_MPP(6, Coil_1_2, MPP_TestCase_Phase.PTmode,true);
                ObjComm.Pol_UserInteractions(TestAction.DetachFromCharger, CoilType.A11_43mmx27mm_Test_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOnCharger, Coil_1_2);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Verify DUT Compliance after waiting for 180sec delay
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Finish, Coil_1_2));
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
            else
            {
                // An empty helper list means no capture was stored, so the whole test, not a
                // sub-result, is marked ResultNotFound.
                testCase.TestResultObject.UpdateTestResult(TestResult.ResultNotFound);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;
            try
            {
                // Only the sub-result for the first failing link in the chain is added to testobj;
                // a complete chain adds only finishPhase.
                QITestResult Iden = new QITestResult("TD_1_11_5_1 : Verify Identification Phase", 1);
                QITestResult Idpkt = new QITestResult("TD_1_11_5_1 : Verify no Data packet after ID", 2);
                QITestResult Det = new QITestResult("TD_1_11_5_1 : Verify Detach after IDPhase", 3);
                QITestResult finishPhase = new QITestResult("TD_1_11_5_1 : Verify tnopower", 4);

                // First identification and configuration phase, searching from index 0, that holds
                // an IdentificationErrorPckt.
                QIPhaseControl Id_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.IdentificationErrorPckt);
                if (Id_phase != null)
                {
                    QIMsg IdentPkt = Id_phase.qIMsgs.Find(x => x.msgType == MsgType.IdentificationErrorPckt);
                    if (IdentPkt != null)
                    {
                        // Any Extended_Identification message in the same phase breaks the chain,
                        // and that message is mapped onto the Idpkt sub-result.
                        QIMsg XID_pkt = Id_phase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Extended_Identification);
                        if (XID_pkt == null)
                        {
                            Idpkt.UpdateTestResult(TestResult.PASS);
                            // The Detach phase must be the very next phase, at index
                            // Id_phase.index + 1; a Detach separated from it by any other phase is
                            // reported as not immediate.
                            QIPhaseControl Det_phase = QIPktData.QIPhaseControl.Find(x => x.index == Id_phase.index + 1 && x.PhaseType == Phase_Type.Detach);
                            if (Det_phase != null)
                            {
                                QIMsg ShutdownPkt = Det_phase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.ShutdownPckt);
                                if (ShutdownPkt != null)
                                {
                                    // The ping search passes Det_phase.index instead of 0, so it
                                    // is anchored at the Detach phase rather than at the start of
                                    // the capture.
                                    QIPhaseControl ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl
                                        , Phase_Type.Ping_Phase, Det_phase.index, 0, MsgType.PingPckt);
                                    // If no later ping phase exists the t_nopower subtest is
                                    // reported as not found.
                                    if (ping == null)
                                    {
                                        finishPhase.UpdateTestDesc("Ping phase was not found after Detach phase, verify & rerun ");
                                        finishPhase.UpdateTestResult(TestResult.ResultNotFound);
                                        testobj.AddTest(finishPhase);
                                        // Returning inside the try skips the rest of the chain;
                                        // the not-found sub-result has already been added.
                                        return result;
                                    }
                                    QIMsg pingPckt = ping.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.PingPckt);
                                    // Verify_t_nopower grades finishPhase using the shutdown
                                    // packet and the first PingPckt of the ping phase found above.
                                    ObjComm.obj_MPPhelper.Verify_t_nopower(finishPhase, ShutdownPkt, pingPckt);
                                    testobj.AddTest(finishPhase);
                                }
                                else
                                {
                                    Det.UpdateTestDesc("Shutdown packet was not found, verify & rerun ");
                                    Det.UpdateTestResult(TestResult.ResultNotFound);
                                    testobj.AddTest(Det);
                                }
                            }
                            else
                            {
                                Det.UpdateTestDesc("Detach phase was not immediate after ID Phase, verify & rerun ");
                                Det.UpdateTestResult(TestResult.ResultNotFound);
                                testobj.AddTest(Det);
                            }
                        }
                        else
                        {
                            Idpkt.UpdateTestResult(TestResult.ResultNotFound);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Idpkt, XID_pkt, "XID packet was  found after ID packet");
                            testobj.AddTest(Idpkt);
                        }
                    }
                    else
                    {
                        Idpkt.UpdateTestDesc("Id packet was not found");
                        Idpkt.UpdateTestResult(TestResult.ResultNotFound);
                        testobj.AddTest(Idpkt);
                    }
                }
                else
                {
                    Iden.UpdateTestDesc("Identifcation phase was not found, verify & rerun");
                    Iden.UpdateTestResult(TestResult.ResultNotFound);
                    testobj.AddTest(Iden);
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
