/*
 * Runs a load dump test on an HPM coil and checks the rectified voltage after the load drops.
 * ExecuteTestcase uses the same start, prompt and wait sequence as Cloaking, with test case number
 * 7, and stores the capture. ValidateTest hands the first capture to ValidateSubtest.
 * ValidateSubtest needs the full power phase, a 12 V regulation command, and a 580 mA load
 * followed by a 100 mA load. It then averages a real-time reading near the last
 * ALL_QIbinaries_RECEIVED message before the drop and records the grade in QIHelper's report
 * dictionary.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_3_test_cases
{
    public class Load_Dump : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read only at index 0 by ValidateTest.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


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

        public Load_Dump()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service always bracket the call; the hardware steps and the
        /// capture happen only for a selected test. Returns false in every case.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool stopTest = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = AppFrameWork.CoilType.HPM;
                // Starts MPP test case 7 on the HPM coil; unlike Cloaking, the fourth argument is
                // true.
                ObjComm.startTestCase_MPP(7, coilType, AppFrameWork.MPP_TestCase_Phase.Init, true, true, null, 0, -1);

                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlacePCdOnCoil, AppFrameWork.CoilType.Cal, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlacePCToCoil, coilType, true);

                // The capture handed to ValidateTest is whatever Getupdatedmsgs returns once the
                // wait ends.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DigitalPing, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return stopTest;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when no capture was stored, because index 0 is read
        /// before any try block.
        /// </summary>
        public bool ValidateTest()
        {
            bool stopTest = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return stopTest;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool stopTest = false;

            string PassLoggerVal = ",Pass", FailLoggerVal = ",Fail";

            // When this configuration flag is set, 0.8 is added to the measured average before the
            // limits are applied.
            bool velocitytweak = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.VelocityTweakComplianceMPP);
            // Replaces the shared report dictionary, so only fields written by this validation
            // remain.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();

            try
            {
                QIPhaseControl qIPhaseControl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_J_NON_CLOAK, 0, 0, MsgType.ALL_QIbinaries_RECEIVED);
                if (qIPhaseControl != null)
                {
                    // Only a regulation-enable assertion at exactly 12000 mV counts; any other
                    // voltage takes the NA branch.
                    AssersionMsg msgV15 = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.VOUT_REGULATION_ENABLE && x.voltRegulationVal_mV == 12000);
                    if (msgV15 != null)
                    {
                        // The helper picks the 580 mA current-mode load assertion. The 100 mA one
                        // must come later in message order, with a higher iMsgInd, so the load
                        // steps down.
                        AssersionMsg msgLoad_580mA = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 580, EloadMode.Current, -1);
                        if (msgLoad_580mA != null)
                        {
                            AssersionMsg msgLoad_100mA = QiPktData.FWassersionMsgs.Find(x => x.eloadMode == EloadMode.Current && x.EloadValue == 100 && x.iMsgInd > msgLoad_580mA.iMsgInd);

                            if (msgLoad_100mA != null)
                            {
                                // The last ALL_QIbinaries_RECEIVED in the full power phase before
                                // the 100 mA command anchors the averaging window.
                                QIMsg qiMsg = qIPhaseControl.qIMsgs.FindLast(x => x.msgType == MsgType.ALL_QIbinaries_RECEIVED && x.iMsgInd < msgLoad_100mA.iMsgInd);
                                if (qiMsg != null)
                                {
                                    // As in Load_Step, this window is anchored on the message's
                                    // stop time, plus 2 s.
                                    double average = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qiMsg.dStopTime + 2, 0.05, out _, out _);

                                    if (velocitytweak)
                                        average = average + 0.8;
                                    // The window is 12 V ± 0.25 V, inclusive. Example: a raw
                                    // average of 11.3 with the flag set becomes 12.1 and passes,
                                    // while 11.3 without the flag fails.
                                    if (average >= 11.75 && average <= 12.25)
                                    {
                                        testobj.UpdateTestResult(TestResult.PASS);
                                        testobj.UpdateTestDesc("Measured rectified voltage after 100mA load is in limit [11.75V ~ 12.25V]");
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.LoadDump_V, Math.Round(average, 3) + PassLoggerVal);
                                    }
                                    else
                                    {
                                        testobj.UpdateTestResult(TestResult.FAIL);
                                        testobj.UpdateTestDesc("Measured rectified voltage after 100mA load is not in expected range[11.75V ~ 12.25V], Verify setup and rerun");
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.LoadDump_V, Math.Round(average, 3) + FailLoggerVal);
                                    }

                                    // A second, independent check written to LoadDump_PTx_P. It
                                    // adds a description and a report field but never calls
                                    // UpdateTestResult, and any average inside 11.75 to 12.25 also
                                    // lies below 20.4.
                                    if (average < 20.4)
                                    {
                                        testobj.UpdateTestDesc("Measured rectified voltage after 100mA load dump is < 20.4V");
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.LoadDump_PTx_P, "Y" + PassLoggerVal);
                                    }
                                    else
                                    {
                                        testobj.UpdateTestDesc("Measured rectified voltage after 100mA load dump is > 20.4V");
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.LoadDump_PTx_P, "N" + FailLoggerVal);
                                    }
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.NA);
                                    testobj.UpdateTestDesc("XCE packet before Load switch was not found, Verify setup and rerun");
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.LoadDump_V, "N" + FailLoggerVal);

                                }
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.NA);
                                testobj.UpdateTestDesc("Load current was not switched to 100mA, Verify setup and rerun");
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.LoadDump_V, "N" + FailLoggerVal);

                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc("Initial load current was not set to 580mA, Verify setup and rerun");
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.LoadDump_V, "N" + FailLoggerVal);

                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("Rectified voltage was not regulated to 12V, Verify setup and rerun");
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.LoadDump_V, "N" + FailLoggerVal);

                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("Fullmode power transfer phase was not found, Verify setup and rerun");
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.LoadDump_V, "N" + FailLoggerVal);

                }
            }

            catch (Exception X)
            {
                // Exceptions are only logged; no result, description or report field is set here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Development, "Load_Dump --> ValidateSubtest()" + X);
            }


            return stopTest;
        }



    }
}
