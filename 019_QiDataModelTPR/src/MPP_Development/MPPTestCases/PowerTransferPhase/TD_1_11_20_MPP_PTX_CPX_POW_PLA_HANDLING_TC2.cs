/*
 * Runs a power transfer test. It drives the device into the power transfer phase through the
 * tester, captures the messages exchanged, and then grades the Power Loss Accounting packets that
 * follow a firmware illegal-packet assertion. ExecuteTestcase adds one capture to
 * qIvalidationhelpers, and ValidateTest grades only the first entry, so ExecuteTestcase has to run
 * first. ValidateSubtest works through the capture as a chain of lookups: power phase, then
 * assertion, then PLA packets. It records a single SetupError at the first link that is missing;
 * when every link is present, it records a PLA pass and a verdict on the voltage difference.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_11_20_MPP_PTX_CPX_POW_PLA_HANDLING_TC2 : iTestCase
    {
        /// <summary>
        /// The tester communication object every step goes through; the constructor assigns it
        /// before any method runs.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Holds the captures. ExecuteTestcase adds at most one, and ValidateTest reads only index
        /// 0.
        /// </summary>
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
        public TD_1_11_20_MPP_PTX_CPX_POW_PLA_HANDLING_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty, so ValidateTest reports a setup error unless ExecuteTestcase
            // has added a capture.
            _qivalidation =new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isExecuted = false;
            // Start_Service runs before the selection check and Stop_Service runs after it, so the
            // service starts and stops even for an unselected test. An unselected run adds no
            // capture, and ValidateTest then reports a setup error.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.AD12;
                ObjComm.startTestCase_MPP(6, coilType, MPP_TestCase_Phase.Power_Transfer_Phase);
                ObjComm.Pol_UserInteractions(TestAction.ConfigureDUT, CoilType.ConfigureDUT);
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, coilType);
                
                // After the device is configured and placed, this waits for valid messages with an
                // empty StatusMessage. Getupdatedmsgs then becomes one capture, tagged with the
                // default subtest and the AD12 coil type.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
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
                // ValidateSubtest adds its subresults to TestResultObject first. Only then is the
                // object's own TestResult passed back to UpdateTestResult.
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

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isValidate = false;
            QITestResult tR_entry = new QITestResult("TD_1_11_20 : Verify Power Tranfer Phase", 1);
            QITestResult st_bsut = new QITestResult("TD_1_11_20 : Verify Target load", 2);
            QITestResult plaResult = new QITestResult("TD_1_11_20 : Verify PLA Packet", 3);
            QITestResult rmsResult = new QITestResult("TD_1_11_20 : Verify rms" ,3);
            try
            {
                // The power phase is searched from index 0 and is identified by a
                // PowerTransferPacket. Without it, the only subresult is tR_entry as a setup
                // error.
                QIPhaseControl pthase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerPhase, 0, 0, MsgType.PowerTransferPacket);
                if (pthase != null)
                {
                    // The first IllegalPacket assertion from the firmware marks the point after
                    // which PLA packets are counted. With no assertion, tR_entry is not used, and
                    // st_bsut reports a target load setup error.
                    AssersionMsg Load834mA = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.IllegalPacket);
                    if (Load834mA != null)
                    {

                        // Keeps only PLA packets whose message index is greater than the
                        // assertion's. PLA traffic before the assertion is ignored, and an empty
                        // result is a setup error.
                        List<QIMsg> plaQIMsgs = pthase.qIMsgs.FindAll(x => x.iMsgInd > Load834mA.iMsgInd && x.msgType == MsgType.Power_Loss_Accounting);
                        if (plaQIMsgs.Count > 0)
                        {
                            plaResult.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(plaResult);
                            double dsum1 = 0;
                            double dsum2 = 0;
                            QIMsg envelopreposnsePkt = null;
                            // dsum1 adds a 10 ms channel-2 average taken 3 ms after each PLA
                            // start. dsum2 adds one taken 27 ms before its stop. Both are added
                            // only when the response is a SpecificCommandResponse, so both sums
                            // cover the same packets.
                            foreach (QIMsg plkPkt in plaQIMsgs)
                            {
                                // The response to each PLA packet is searched in the power phase
                                // messages only. A missing response, or a response of another
                                // type, adds nothing to either sum.
                                envelopreposnsePkt = ObjComm.obj_MPPhelper.GetQImessageResponse(pthase.qIMsgs, plkPkt, MsgDecodedEnum.LGD);
                                if (envelopreposnsePkt != null && envelopreposnsePkt.msgType == MsgType.SpecificCommandResponse)
                                {
                                    dsum1 = dsum1 + FWAppObj.FWHost.RTDataManager.GetAverageValue(2, plkPkt.dStartTime + .003, 0.010);
                                    dsum2 = dsum2 + FWAppObj.FWHost.RTDataManager.GetAverageValue(2, plkPkt.dStopTime - .027, 0.010);
                                }

                            }
                            // Both values are sums over all matched packets, not averages, so the
                            // difference grows with the number of packets. Example: dsum1 = 180000
                            // and dsum2 = 95000 give plas = 85, which passes; 100 or more fails.
                            // If no packet drew a SpecificCommandResponse, both sums stay 0, plas
                            // is 0, and the check passes.
                            var plas = (dsum1 - dsum2) / 1000;
                            rmsResult.UpdateTestResult(plas < 100 ? TestResult.PASS : TestResult.FAIL);
                            // plas is formatted with the MICRO unit, so the text shows the same
                            // value that the threshold was compared against.
                            rmsResult.UpdateTestDesc("Difference between measured Uro1− Uro2 is " + StaticHelpers.FormatTime(plas, Units.MICRO));
                            testobj.AddTest(rmsResult);
                        }
                        else
                        {
                            plaResult.UpdateTestResult(TestResult.SetupError);
                            plaResult.UpdateTestDesc(" Insufficient PLA packet was found with expected value, Verify setup and rerun");
                            testobj.AddTest(plaResult);
                        }
                    }
                    else
                    {
                        st_bsut.UpdateTestResult(TestResult.SetupError);
                        st_bsut.UpdateTestDesc(" Target load configuration was failed, Verify setup and rerun");
                        testobj.AddTest(st_bsut);
                    }
                }
                else
                {
                    tR_entry.UpdateTestResult(TestResult.SetupError);
                    tR_entry.UpdateTestDesc("BSUT failed to enter Power transfer phase in 360khz, verify setup and rerun");
                    testobj.AddTest(tR_entry);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level and not rethrown. Subresults added before
                // the throw stay on testobj, and ValidateTest still reapplies the overall result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> " + "ValidateSubtest()" + ex);
            }

            return isValidate;
        }
    }
}
