/*
 * Checks that a device which receives an illegal packet during an MPP power transfer run removes
 * the power signal. ExecuteTestcase configures the tester's illegal packet timing before it starts
 * the case, then captures the messages once into qIvalidationhelpers, and ValidateTest grades the
 * first capture. ValidateSubtest requires a power phase, then a negotiation phase holding Signal
 * Strength packets, then a termination phase searched from the negotiation's index. The first
 * Signal Strength packet and the End Power Transfer message go to GetT_terminate, which grades the
 * termination time.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_11_24_1_MPP_PTX_CPX_POW_ILLEGAL_PACKET_001 : iTestCase
    {
        /// <summary>
        /// Backing fields for the properties. The constructor assigns the tester object and an
        /// empty capture list.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        public TD_1_11_24_1_MPP_PTX_CPX_POW_ILLEGAL_PACKET_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty, so ValidateTest reports a setup error unless ExecuteTestcase
            // has added a capture.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isExecuted = false;
            // The service is started and stopped regardless of selection. Only a selected test
            // configures the tester and adds a capture.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.AD12;
                // The illegal packet setting is sent to the tester API before startTestCase_MPP.
                // This call passes an extra false argument to startTestCase_MPP.
                ObjComm.objTester.ObjTesterAPI.illegelPacketwithTiming(0x03);
                ObjComm.startTestCase_MPP(13, coilType, MPP_TestCase_Phase.Power_Transfer_Phase,false);
                ObjComm.Pol_UserInteractions(TestAction.ConfigureDUT, CoilType.ConfigureDUT);
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, coilType);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The capture pairs the updated messages with the default subtest and the AD12
                // coil type. ValidateSubtest reads both its phases and its messages.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isExecuted;
        }
        public bool ValidateTest()
        {
            bool isValidate = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded. The subresults are added to TestResultObject
                // before its own TestResult is passed back to UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SetupError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isValidate;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool isValidate = false;
            QITestResult tR_policy_modified = new QITestResult("TD_1_11_24_1 : Verify DUT proceeds to full MPP mode", 1);
            QITestResult tR_Illegalpacket = new QITestResult("TD_1_11_24_1 : Verify illegal data packet", 2);
            QITestResult tR_power_removal = new QITestResult("TD_1_11_24_1 : Verify DUT removed power signal", 3);
            QITestResult tR_Termination = new QITestResult("TD_1_11_24_1 : Verify Tteminate", 3);
            try
            {
                // The power phase is searched from index 0, and only its presence is checked. Its
                // messages are not read again, and its absence is reported on tR_policy_modified.
                QIPhaseControl PTFull = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerPhase, 0, 0, MsgType.PowerTransferPacket);
                if (PTFull != null)
                {
                    // The negotiation lookup also starts at 0, independent of PTFull. A missing
                    // phase and an empty Signal_Strength list both end in the same "Illegal data
                    // packet not found" setup error.
                    QIPhaseControl psnNegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Signal_Strength);
                    if (psnNegotiation != null)
                    {
                        List<QIMsg> Illegalpkt = psnNegotiation.qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength);
                        if (Illegalpkt.Count > 0)
                        {
                            // Any Signal_Strength packet in the negotiation phase counts as the
                            // illegal packet having been seen, and tR_Illegalpacket passes.
                            tR_Illegalpacket.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(tR_Illegalpacket);
                            // The termination lookup starts at psnNegotiation.index. Finding it
                            // passes tR_power_removal, and not finding it fails that subresult
                            // with no timing check.
                            QIPhaseControl Termination = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Termination, psnNegotiation.index, 0, MsgType.End_Power_Transfer);
                            if (Termination != null)
                            {
                                tR_power_removal.UpdateTestResult(TestResult.PASS);
                                tR_power_removal.UpdateTestDesc("DUT removed power signal after an illegal packet");
                                testobj.AddTest(tR_power_removal);
                                QIMsg EPToptional = Termination.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer);
                                // Illegalpkt[0] is the first Signal_Strength packet in the phase's
                                // list order. GetT_terminate receives it with the
                                // End_Power_Transfer message and isFail: true, writes its verdict
                                // into tR_Termination, and the next line adds that subresult
                                // whatever it holds.
                                ObjComm.obj_MPPhelper.GetT_terminate(tR_Termination, EPToptional, Illegalpkt[0], isFail: true);
                                testobj.AddTest(tR_Termination);
                            }
                            else
                            {
                                tR_power_removal.UpdateTestResult(TestResult.FAIL);
                                tR_power_removal.UpdateTestDesc("BSUT failed to remove power signal after an illegal packet");
                                testobj.AddTest(tR_power_removal);
                            }
                        }
                        else
                        {
                            tR_Illegalpacket.UpdateTestResult(TestResult.SetupError);
                            tR_Illegalpacket.UpdateTestDesc("Illegal data packet not found");
                            testobj.AddTest(tR_Illegalpacket);
                        }
                    }
                    else
                    {
                        tR_Illegalpacket.UpdateTestResult(TestResult.SetupError);
                        tR_Illegalpacket.UpdateTestDesc("Illegal data packet not found");
                        testobj.AddTest(tR_Illegalpacket);
                    }
                }
                else
                {
                    tR_policy_modified.UpdateTestResult(TestResult.SetupError);
                    tR_policy_modified.UpdateTestDesc("MPP Power transfer phase was not found, verify & rerun ");
                    testobj.AddTest(tR_policy_modified);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level and not rethrown. Subresults added before
                // the throw stay, and ValidateTest still reapplies the overall result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> " + "ValidateSubtest()" + ex);
            }

            return isValidate;
        }
    }
}
