/*
 * Checks that the receiver sends only permitted packets during the calibration phase.
 * ExecuteTestcase drives the tester through a capture and stores one message snapshot.
 * ValidateTest passes it to ValidateSubtest, which scans the device-to-host packets of the phase
 * returned by GetMaxPhaseMsgs in order. The scan marks its single row as pass, fail or
 * needs-debug, and updateFailCriteria records the first offending packet.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Reflection;
using AppFrameWork;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_6_PRX_CPX_POW_S11_CAL_001 : iTestCase
    {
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
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }
        public TD_8_4_6_PRX_CPX_POW_S11_CAL_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static flag on ModuleHelperTPT shared by any test that sets it; it is raised
            // whenever this object is built.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Service start and stop bracket the run even when the result object is not selected.
            // In that case nothing is stored, and ValidateTest reports a capture failure.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 12, 1, CoilType.FullSizeCoil);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }
        public bool ValidateTest()
        {
            bool flag = false;
            try
            {
                // Only the first stored snapshot is validated; the returned flag stays false, and
                // exceptions are logged.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        /// <summary>
        /// Fails with "Calibration Phase not found" both when no phase is returned and when the
        /// phase has no device-to-host packets.
        /// </summary>
        public void ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qiPktData)
        {
            QiDataResultsModel.QITestResult itest = new QiDataResultsModel.QITestResult("TD_8_4_6 : Verify data packets in Calibration Phase", 1);
            try
            {
                QIPhaseControl maxPhaseMsgs = ObjComm.objhelper.GetMaxPhaseMsgs(qiPktData, Phase_Type.Calibration_Phase);
                if (maxPhaseMsgs != null)
                {
                    List<QIMsg> list = maxPhaseMsgs.qIMsgs.FindAll((QIMsg x) => x.msgCategory == MsgCategory.DEVICE_TO_HOST);
                    double num = -1.0;
                    if (list.Count > 0)
                    {
                        // The row starts as PASS and stays so unless the scan below meets a
                        // disallowed packet.
                        itest.UpdateTestResult(TestResult.PASS);
                        // The scan skips Control Error and null packets. An RPT packet with CTL_ID
                        // 1 or 2 is allowed, and scanning continues. CTL_ID 0 or 4 ends the scan
                        // with the row still passing. Any other CTL_ID, or any other packet type,
                        // records the offender and ends the scan. Example: CE, RPT/1, RPT/2,
                        // RPT/0, CHS passes, because the scan stops at RPT/0 before reaching CHS;
                        // CE, RPT/3 fails at RPT/3.
                        foreach (QIMsg item in list)
                        {
                            if (item.msgType == MsgType.Control_Error)
                            {
                                continue;
                            }
                            if (item.msgType == ObjComm.objhelper.GetNullPkt())
                            {
                                continue;
                            }
                            if (item.msgType == MsgType.RPT)
                            {
                                num = item.iMsgElements.GetMsgElement(MsgDecodedEnum.CTL_ID).DecodedVal;
                                if (num == 0.0 || num == 4.0)
                                {
                                    break;
                                }
                                if (num != 1.0 && num != 2.0)
                                {
                                    updateFailCriteria(itest, item);
                                    break;
                                }
                                continue;
                            }
                            updateFailCriteria(itest, item);
                            break;
                        }
                        // The pass timing spans the first to last packet of the whole list, even
                        // when the scan stopped early.
                        if (itest.TestResult == TestResult.PASS)
                        {
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest, list.First().dStartTime, list.Last().dStopTime, "All logged data packets are in the set { CE, RP/1, RP/2}");
                        }
                        testobj.AddTest(itest);
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.FAIL);
                        itest.UpdateTestDesc("Calibration Phase not found");
                        testobj.AddTest(itest);
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("Calibration Phase not found");
                    testobj.AddTest(itest);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }
        /// <summary>
        /// Marks the row for debugging and maps it to the offending packet with the not-in-set
        /// description.
        /// </summary>
        private void updateFailCriteria(QiDataResultsModel.QITestResult itest1, QIMsg item)
        {
            itest1.UpdateTestResult(TestResult.NEETODEBUG);
            ObjComm.objhelper.UpdateTestResultswithMapping(itest1, item,"logged data packets contains one or more data packets that are not in the set { CE,RP/1, RP/2 }.");
        }
        /// <summary>
        /// Returns a StatusMessage with no entries for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statmsgs = new List<StatusMessageElement>();
            StatusMessage result = new StatusMessage(statmsgs);
            return result;
        }
    }
}
