/*
 * Runs a load step test on an HPM coil and checks the rectified voltage after the load rises to
 * 550 mA. ExecuteTestcase starts test case number 6 through the shared tester object, prompts for
 * placement on the Cal coil and then the HPM coil, waits for messages and stores the capture.
 * ValidateTest passes the first capture to ValidateSubtest. ValidateSubtest needs the full power
 * phase, a 15 V regulation command and a 550 mA load command. It then averages a real-time reading
 * after the last ALL_QIbinaries_RECEIVED message before that load command and grades it against 15
 * V ± 5%.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_3_test_cases
{
    public class Load_Step : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds to this list and ValidateTest reads its first entry, so validation
        /// needs a prior selected run.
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

        public Load_Step()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is stopped even when the test is not selected; in that case no capture is
        /// added, and ValidateTest has none to read.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool stopTest = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = AppFrameWork.CoilType.HPM;
                ObjComm.startTestCase_MPP(6, coilType, AppFrameWork.MPP_TestCase_Phase.Init, true, true, null, 0, -1);


                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlacePCdOnCoil, AppFrameWork.CoilType.Cal, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlacePCToCoil, coilType, true);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DigitalPing, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return stopTest;
        }

        public bool ValidateTest()
        {
            bool stopTest = false;
            // Reads index 0 outside any try block, so an empty capture list throws here.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return stopTest;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool stopTest = false;

            string PassLoggerVal = ",Pass", FailLoggerVal = ",Fail";

            // With this flag set, 0.9 is added to the average before grading; Load_Dump adds 0.8
            // for the same flag.
            bool velocitytweak = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.VelocityTweakComplianceMPP);
            // Replaces the shared report dictionary, so only fields from this validation remain.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();

            try
            {
                QIPhaseControl qIPhaseControl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_J_NON_CLOAK, 0, 0, MsgType.ALL_QIbinaries_RECEIVED);
                if (qIPhaseControl != null)
                {

                    //Validation for Voltage reulation enable, it should be 15V
                    AssersionMsg msgV15 = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.VOUT_REGULATION_ENABLE && x.voltRegulationVal_mV == 15000);
                    if (msgV15 != null)
                    {

                        //Validation for Load current settings, it should be 550mA.
                        AssersionMsg msgLoad_550mA = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 550, EloadMode.Current, -1);

                        if (msgLoad_550mA != null)
                        {
                            // The last ALL_QIbinaries_RECEIVED in the full power phase that
                            // precedes the load command; its stop time anchors the averaging
                            // window.
                            QIMsg qiMsg = qIPhaseControl.qIMsgs.FindLast(x => x.msgType == MsgType.ALL_QIbinaries_RECEIVED && x.iMsgInd < msgLoad_550mA.iMsgInd);
                            if (qiMsg != null)
                            {
                                double average = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qiMsg.dStopTime + 2, 0.05, out _, out _);
                                if (velocitytweak)
                                    average = average + 0.9;
                                // 14.25 to 15.75 is 15 V ± 5%, inclusive. Example: a raw average
                                // of 13.5 with the flag set becomes 14.4 and passes, while 14.0
                                // without the flag fails.
                                if (average >= 14.25 && average <= 15.75)
                                {
                                    testobj.UpdateTestResult(TestResult.PASS);
                                    testobj.UpdateTestDesc("Measured rectified voltage after 550mA load is in limit [14.25V ~ 15.75V]");
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Load_Step_V, Math.Round(average, 3) + PassLoggerVal);

                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.FAIL);
                                    testobj.UpdateTestDesc("Measured rectified voltage after 550mA load is not in expected range[14.25V ~ 15.75V], Verify setup and rerun");
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Load_Step_V, Math.Round(average, 3) + FailLoggerVal);
                                }
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.NA);
                                testobj.UpdateTestDesc("XCE packet before Load current 550mA was not found, Verify setup and rerun");
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Load_Step_V, "N" + FailLoggerVal);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.NA);
                            testobj.UpdateTestDesc("Load current not switched to 550mA, Verify setup and rerun");
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Load_Step_V, "N" + FailLoggerVal);

                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("Voltage regulation was not performed upto 15V range, Verify setup and rerun");
                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Load_Step_V, "N" + FailLoggerVal);

                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("Fullmode power transfer phase was not found, Verify setup and rerun");
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Load_Step_V, "N" + FailLoggerVal);

                }
            }

            catch (Exception X)
            {
                // Only logged; no result, description or report field is set when an exception
                // occurs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Development, "Load_Step --> ValidateSubtest()" + X);
            }


            // Always false; the grade is carried by testobj and the report dictionary.
            return stopTest;
        }

    }
}
