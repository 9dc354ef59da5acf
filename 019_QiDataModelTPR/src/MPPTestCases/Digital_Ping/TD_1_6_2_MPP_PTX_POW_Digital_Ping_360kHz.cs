/*
 * Verifies a 360 kHz digital ping in a single capture run. It first finds a phase from the
 * receiver digital ping outside the 128 kHz legacy subset that carries a signal strength message.
 * It then finds an MPP digital ping phase with a multi-payload message, searching from that
 * phase's index, and takes a data packet from it. From that packet it grades two things: the
 * operating frequency in the last ping assertion message before the packet, and an average from
 * RTDataManager channel 2 in a window before the packet. ts1 is reported only when one of these
 * lookups fails.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using static AppFrameWork.ExtensionMethods;
using static AppFrameWork.StaticHelpers;
using static QiDataModelTPR.QIvalidationhelper;

namespace QiDataModelTPR.MPPTestCases.Digital_Ping
{
    public class TD_1_6_2_MPP_PTX_POW_Digital_Ping_360kHz : iTestCase
    {
        #region Properties

        #region Base Class Members

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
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
        public TD_1_6_2_MPP_PTX_POW_Digital_Ping_360kHz()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion Base Class Members

        #endregion Properties

        #region Base Class Methods

        public bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            // Passes 100 as the last argument where the communication protocol cases pass 223.
            // Stop_Service below still runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId,null,false,100);

            if ((testCase.TestResultObject.m_IsSelected))
            {
                CoilType action = CoilType.CoilC;
                ObjComm.startTestCase_MPP(2, action, MPP_TestCase_Phase.MPP_360kHz_Ping, true, true, null);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.CoilA, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, action, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Only added for a selected test, so an unselected run makes ValidateTest report
                // Error.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subTest1, action));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }

        public bool ValidateTest()
        {
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.");
            }
            return functionReturnValue;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool functionReturnValue = false;
            // The subtests are created before the try, so they exist before any lookup can throw.
            var ts1 = new QiDataResultsModel.QITestResult($"TD_1_6_2 : Verify ping phase", 1);
            var ts2 = new QiDataResultsModel.QITestResult($"TD_1_6_2 : Verify 360kHz operating Frequency", 2);
            var ts3 = new QiDataResultsModel.QITestResult($"TD_1_6_2 : Verify peak rectifier voltage(Vrect_ping360)", 3);

            try
            {
                var mpp_360src_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.qiPhase_ReceiverDigitalPing_Outside128kHzLegacySubset, 0, 0, MsgType.SIG_STR);

                if (mpp_360src_Phase != null)
                {
                    // Uses the first phase's index as the search start, so the 360 kHz ping phase
                    // is looked up relative to the earlier phase.
                    var mpp_360src_Ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.qiPhase_DigitalPing_MPP, mpp_360src_Phase.index, 0, MsgType.MultiPayLoad);

                    if (mpp_360src_Ping != null)
                    {
                        //Extraction of DataPackets
                        QIMsg DataPkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(mpp_360src_Ping, MsgType.DataPkt, 1);

                        if(DataPkt != null)
                        {
                           //check the Operating freq.

                            var tPktST = DataPkt.dStartTime - 0.011;
                            var tPktDur = 0.002;

                            // FindLast with iMsgInd below the packet's index picks the nearest
                            // preceding ping assertion message from FWassersionMsgs, not one after
                            // the packet.
                            var MPPXIDPkt = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.Ping_AssMsg && x.iMsgInd < DataPkt.iMsgInd);

                            if(MPPXIDPkt != null)
                            {
                                // Rounds to two decimals before the exclusive comparison. For
                                // example, 360.544 rounds to 360.54 and fails, while 360.53
                                // passes. The limits are 360 kHz plus or minus 0.54 kHz, which is
                                // 0.15 percent.
                                var operatingFreq = Math.Round(MPPXIDPkt.F_operatingFreq_kHz, 2);                           
                                ts2.UpdateTestResult(operatingFreq > 359.46 && operatingFreq < 360.54 ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ts2, MPPXIDPkt, $"Measured operating frequency: {operatingFreq}kHz, limit [359.46kHz ~ 360.54kHz].");
                                testobj.AddTest(ts2, true);
                            }
                            else
                            {
                                ts2.UpdateTestResult(TestResult.Error);
                                ts2.UpdateTestDesc($"Operating frequency measurement data was not found. Verify setup and rerun.");
                                testobj.AddTest(ts2, true);
                            }

                            //verify the Vrect_ping360 voltage.
                            var msMinVrectping360 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, tPktST + 0.0001, tPktDur);

                            // Both bounds are exclusive, so exactly 7.0 V or 13.0 V fails.
                            ts3.UpdateTestResult(msMinVrectping360 > 7.0 && msMinVrectping360 < 13.0 ? TestResult.PASS : TestResult.FAIL);
                            // The format "##.###" prints at most three decimals and drops a
                            // leading zero, so 9.5 prints as 9.5 and 0.5 prints as .5.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ts3, DataPkt.GlobalPktIndex, tPktST, tPktST + tPktDur, $"Measured Vrect_ping360 voltage: {msMinVrectping360.ToString("##.###")}V, limit [7V ~ 13V].");
                            testobj.AddTest(ts3, true);
                        }
                        else
                        {
                            ts1.UpdateTestResult(TestResult.Error);
                            ts1.UpdateTestDesc($"Data packet was not found in 360kHz sequence. Verify setup and rerun.");
                            testobj.AddTest(ts1, true);
                        }
                    }
                    else
                    {
                        ts1.UpdateTestResult(TestResult.Error);
                        ts1.UpdateTestDesc($"Ping phase packets were not found at 360kHz operating frequency. Verify setup and rerun.");
                        testobj.AddTest(ts1, true);
                    }
                }
                else
                {
                    ts1.UpdateTestResult(TestResult.Error);
                    ts1.UpdateTestDesc($"Tester unable to complete 128Khz Sequence. Verify setup and rerun.");
                    testobj.AddTest(ts1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. Subtests already added stay on testobj, and
                // the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return functionReturnValue;
        }
        #endregion Base Class Methods
    }
}
