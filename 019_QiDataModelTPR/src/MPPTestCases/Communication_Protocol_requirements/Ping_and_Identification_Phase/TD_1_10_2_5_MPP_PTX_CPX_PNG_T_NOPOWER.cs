/*
 * Runs and judges the MPP tNoPower case. ExecuteTestcase drives the tester with test number 5 and
 * stores one capture, and ValidateTest hands the first capture to ValidateSubtest. ValidateSubtest
 * needs an ASSERTION message in the capture's assertion list. Verify_tNopower_betweenPings then
 * measures, for each End Power Transfer after that assertion, the gap to the next SD message. Each
 * measured pair becomes its own subtest on the test result, with 50 ms as the lower limit. Without
 * an assertion message, one subtest that carries only a description is added.
 */
#region Import Directives

using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

#endregion Import Directives

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    public class TD_1_10_2_5_MPP_PTX_CPX_PNG_T_NOPOWER : QiDataModelTPR.iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest; only the first entry is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region Public Properties

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Communication link  to share events and properties
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// FOD QI validation helper
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion Public Properties

        #region Private Functions

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_1_10_2_5_MPP_PTX_CPX_PNG_T_NOPOWER()
        {
            // Each instance fetches its tester link here; the ObjComm setter can replace it before
            // execution.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes test steps
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retValue = false;

            //// Start stopwatchforiteration
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the case is not selected nothing is captured and ValidateTest will mark the
            // case Invalid; the service is still stopped afterwards.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Get Coil Type
                CoilType coilType = CoilType.TXCOILTESTPAD;

                // Test number 5; the last flag is false here, while TC3 and TC4 pass true.
                ObjComm.startTestCase_MPP(5, coilType, MPP_TestCase_Phase.Idenfication, true, true, null, 0, 0, false, false);
                // Set the Power Off
                ObjComm.Pol_UserInteractions(TestAction.RemovePTL, CoilType.TPR_MP1, true, true, false);
                // Set the Coil Change
                ObjComm.Pol_UserInteractions(TestAction.DisplayCoilMessage, coilType, true, true, false);

                // waitforvalidmsgs                
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Store the QT funtional message validation helper into final testResult list.This will be sent to verification part. 
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest0, coilType));
            }

            //// Stop Stopwatch service for iteration
            ObjComm.Stop_Service(testCase.TestId, null, false);

            // retValue is never changed; the verdict is written to the test result object.
            return retValue;
        }

        /// <summary>
        /// Validate the no failrue in msg operating packets
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retValue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is measured, against the test's own result object.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the current TestResult back into UpdateTestResult after the measured
                // subtests are attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return retValue;
        }

        /// <summary>
        /// Subtest0 for shutdown packet
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QIPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retValue = false;
            // Sub test 1 for T_nopower
            QiDataResultsModel.QITestResult _subtest1 = new QiDataResultsModel.QITestResult("TD_1_10_2_5 : Verify tnopower", 2);
            try
            {
                // The assertion message gates the measurement and is passed on below.
                AssersionMsg placeCoil = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSERTION);

                if (placeCoil != null)
                {
                    // placeCoil is passed, so the index filter in the measurement uses the
                    // assertion message's index.
                    Verify_tNopower_betweenPings(testobj, QIPktData, placeCoil);
                }
                else
                {
                    // On this path only the description is set on the subtest before it is added.
                    _subtest1.UpdateTestDesc("Expected sequence was not found, verify setup and rerun", -1);
                    testobj.AddTest(_subtest1, true);
                }

            }
            catch (Exception err)
            {
                // Exceptions are only logged with the test id and set nothing on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, testCase.TestId + " --> ValidateSubtest()" + err);
            }

            return retValue;
        }

        /// <summary>
        /// Measure tNopower between Shutdown and last ping.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="QIPktData"></param>
        /// <param name="placeCoil"></param>
        private void Verify_tNopower_betweenPings(QiDataResultsModel.QITestResult testObj, QIvalidationhelper QIPktData, AssersionMsg placeCoil)
        {
            try
            {
                // Sub test 1 for T_nopower    
                QiDataResultsModel.QITestResult _subtest1 = new QiDataResultsModel.QITestResult("TD_1_10_2_5 : Verify tnopower", 2);

                //// Select pings only between latest assertion message package and shutdown
                List<QIMsg> msgpingandshutdwnList = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > placeCoil.iMsgInd && (x.msgType == MsgType.End_Power_Transfer || x.msgType == MsgType.SD));

                // An empty list marks the parent result Invalid directly and adds no subtest.
                if (msgpingandshutdwnList.Count == 0)
                {
                    testObj.UpdateTestResult(TestResult.Invalid);
                    testObj.UpdateTestDesc("Insufficient pings are observed, Verify setup and rerun", -1);
                    return;
                }
                // Each End Power Transfer is paired with the first SD after it in the list. Two
                // EPTs before one SD are both measured to that same SD, and an EPT with no later
                // SD adds nothing. If no pair is found at all, no subtest is added and the result
                // is left unchanged.
                for (int i = 0; i < msgpingandshutdwnList.Count; i++)
                {
                    if (msgpingandshutdwnList[i].msgType == MsgType.End_Power_Transfer)
                    {
                        QIMsg shutdwn = msgpingandshutdwnList.Find(x => x.msgType == MsgType.SD && x.iMsgInd > msgpingandshutdwnList[i].iMsgInd);
                        if (shutdwn != null)
                        {
                            // Times are in seconds and the gap is scaled to milliseconds: an EPT
                            // stop of 10.200 s and an SD start of 10.260 s give 60 ms, which meets
                            // the limit; an SD start of 10.230 s would give 30 ms and be
                            // NonCompliant.
                            double measurement = (shutdwn.dStartTime - msgpingandshutdwnList[i].dStopTime) * 1000;
                            // Logs the pair under the loop index as its label.
                            ObjComm.obj_MPPhelper.LogCoilChnlData(shutdwn.dStartTime, msgpingandshutdwnList[i].dStopTime, i.ToString());
                            _subtest1 = new QiDataResultsModel.QITestResult("TD_1_10_2_5 : Verify tnopower", 2);
                            // The comparison is inclusive, so exactly 50 ms is Compliant.
                            if (measurement >= 50)
                            {
                                _subtest1.UpdateTestResult(TestResult.Compliant);
                                // The mapping spans from the EPT start to the SD stop, while the
                                // text gives the EPT stop time as the point of measurement.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_subtest1, shutdwn.GlobalPktIndex, msgpingandshutdwnList[i].dStartTime, shutdwn.dStopTime, "tNoPower is within limit[>=50ms], Calculated tNoPower is: " + StaticHelpers.FormatTime(measurement, Units.MILLI) + ". Measured at: " + StaticHelpers.FormatTime(msgpingandshutdwnList[i].dStopTime, Units.SECONDS));
                                testObj.AddTest(_subtest1, true);
                            }
                            else
                            {
                                _subtest1.UpdateTestResult(TestResult.NonCompliant);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_subtest1, shutdwn.GlobalPktIndex, msgpingandshutdwnList[i].dStartTime, shutdwn.dStopTime, "Measured tNopower is not in limit [>=50ms], Calculated tNoPower is: " + StaticHelpers.FormatTime(measurement, Units.MILLI) + ". Measured at: " + StaticHelpers.FormatTime(msgpingandshutdwnList[i].dStopTime, Units.SECONDS));
                                testObj.AddTest(_subtest1, true);
                            }
                        }
                    }

                }
            }
            catch (Exception err)
            {
                // Only logged; subtests added for earlier pairs stay on testObj and later pairs
                // are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, testCase.TestId + " --> Verify_tNoPower_btwn_shutdwn_and_ping()" + err);
            }
        }

        #endregion Private Functions
    }
}
