/*
 * Runs and checks a guaranteed-load-power compliance case at a 5.0 power setting on the MPP coil.
 * ExecuteTestcase starts the tester service and, only when the result object is selected,
 * configures the tester, drives the user interactions, waits for messages and stores the captured
 * messages as one validation helper. ValidateTest must follow ExecuteTestcase because it reads
 * that first helper. ValidateSubtest resets the shared QIHelper report-field dictionary, runs the
 * default sequence check, and then inspects the PT360 phase for XCE and PLA responses and the
 * final PRECT value. Outcomes go to the test result object and to report fields as "value,PASS" or
 * "value,FAIL" strings.
 */
using System;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_2_test_cases
{
    /// <summary>
    /// Guaranteed_Load_Power_5W_4_3_V3 added based on PF2F2019SPEC-6.3-002
    /// Unratified change id 000060
    /// Guaranteed Load Power - 5 W 4 coil V3
    /// test_case_desc “Guaranteed Load Power - 5 W 4 coil V3”
    /// </summary>
    public class Guaranteed_Load_Power_5W_4_3_V3 : iTestCase
    {
        /// <summary>
        /// Shared tester communication object from GetTesterCommCfgObject; every tester call and
        /// helper validation in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is added per selected run; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Instance of QI_TesterCommCfg
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// QI validation Helper object containing test mode configuration information
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public Guaranteed_Load_Power_5W_4_3_V3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Created empty here so ExecuteTestcase can Add without a null check.
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bStatus = false;

            // Start_Service and Stop_Service bracket the run whether or not the case is selected,
            // both keyed by TestId.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                var coilType = AppFrameWork.CoilType.MPP_Coil;
                // The guaranteed power is configured before startTestCase_MPP, so the case starts
                // with that setting in place.
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_GuranteedPower_CTS(5.0);
                ObjComm.startTestCase_MPP(1, coilType);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.REMOVE, AppFrameWork.CoilType.COIL_E); //set to default..coil E 
                // COIL_E is removed before the TEST action is issued for the MPP coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.TEST, coilType);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Getupdatedmsgs is read only after the wait above returns, and the snapshot is
                // tagged with the GuaranteedLoadPowerPC subtest and the coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.GuaranteedLoadPowerPC, coilType));
            }


            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }
        public bool ValidateTest()
        {
            bool bStatus = false;
            // The List indexer throws ArgumentOutOfRangeException if ExecuteTestcase added no
            // helper, for example when the case was not selected; the outcome is kept in
            // TestResultObject, not in the returned value.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return bStatus;
        }

        /// <summary>
        /// method to validate Guarenteed load Power phase
        /// GRL_QiAppLib++ is a testcase validation logic,based on PTmsgseqmap.xml sequence
        /// obj_MPPhelper.Validate_Default_...,is a common helper sequence validation method between dual and mutlicoil testcases
        /// obj_MPPhelper.Validate_MPP_...,is a common helper sequence validation method between different MPP testcases
        /// Check helper methods added as methodname() for more details
        /// Update testobj updatetestresult(result,count) with PASS or FAIL along for each subtest
        /// testobj.MsgSeqResult updated with message pass and fail count
        /// Updatetestdesc(message) helps to update the failure reason of the test
        /// </summary>
        /// <param name="testobj">Test object to verify data</param>
        /// <param name="QiPktData">list of packets to validate</param>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bStatus = false;
            // A fresh dictionary per validation matters because Dictionary.Add throws on a
            // duplicate key; within one pass each report key below is added at most once.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();

            try
            {
                testobj.UpdateTestResult(TestResult.Started);
                //do default QI1.3 sequence validation without TCD negotiation and power transmission
                ObjComm.obj_MPPhelper.ValidateMPP_Default_Sequence_DataFields_V3(testobj, QiPktData);
                // A null phase skips all load checks and fails the test with the 360kHz message at
                // the end.
                var qIPhase_PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT360);
                if (qIPhase_PT360 != null)
                {
                    var IsXCEresponseFound = false;
                    var IsPLAresponseFound = false;
                    //do validation for max guaranteed load
                    var msgList_XCE = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                    // The flag starts false, so an empty XCE list leaves it false and writes no
                    // ResponseForXCE field.
                    IsXCEresponseFound = VerifyXCEResponse(testobj, qIPhase_PT360, IsXCEresponseFound, msgList_XCE);

                    //verify the responses to the PLA messages
                    var msgList_PLA = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Load_Change_);
                    IsPLAresponseFound = VerifyPLAResponse(testobj, qIPhase_PT360, IsPLAresponseFound, msgList_PLA);

                    //do validation for last PLA packet ad PRECT value between 4.5 and 5.5
                    var msg_Load_end = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Load_end);
                    if (msg_Load_end != null)
                    {
                        // Picks the last PLA whose index is past Load_end; for example, with
                        // Load_end at 40 and PLAs at 35, 42 and 47, the PLA at 47 is chosen.
                        var lastPLApktList = qIPhase_PT360.qIMsgs.FindLast(x => x.msgType == MsgType.Load_Change_ && x.iMsgInd > msg_Load_end.iMsgInd);
                        if (lastPLApktList != null)
                        {
                            var msgElement = lastPLApktList.iMsgElements.GetMsgElement(MsgDecodedEnum.RECTpower);
                            if (msgElement != null)
                            {
                                testobj.UpdateTestResult(TestResult.Started);
                                // Bounds are inclusive, so 5.5 passes and 5.6 fails; this result
                                // goes only into the report field and does not change the test
                                // result.
                                if (msgElement.DecodedVal >= 4.5 && msgElement.DecodedVal <= 5.5) QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MEASURED_PRECT, msgElement.DecodedVal + ",PASS");
                                else QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MEASURED_PRECT, msgElement.DecodedVal + ",FAIL");
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("PRECT data was not found in PLA packet, verify sequence and rerun");
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("PLA packet after final load was not found, verify setup and rerun");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Final max load was not found, verify setup and rerun");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("360kHz PTphase sequence was not found, verify setup and rerun");
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so results already written to testobj stay
                // as they were.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_Log, "Guaranteed_Load_Power_10W_0_0 --> ValidateSubtest()" + e);
            }

            return bStatus;
        }

        /// <summary>
        /// For each PLA, looks up its response in the PT360 messages and stops at the first
        /// problem. A response of a type other than AckNak records that type with FAIL in the
        /// report only. A missing response fails the test and sets the description with the packet
        /// time. An empty list returns the incoming flag unchanged.
        /// </summary>
        private bool VerifyPLAResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsPLAresponseFound, List<QIMsg> msgList_PLA)
        {
            if (msgList_PLA != null)
            {
                foreach (var PLAmsg in msgList_PLA)
                {
                    var PlaRespMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, PLAmsg, MsgDecodedEnum.Response);
                    if (PlaRespMsg != null)
                    {
                        if (PlaRespMsg.msgType == MsgType.AckNak)
                        {
                            IsPLAresponseFound = true;
                        }
                        else
                        {
                            IsPLAresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ResponseForPLA, string.Format("{0},FAIL", PlaRespMsg.msgType));
                            break;
                        }
                    }
                    else
                    {
                        IsPLAresponseFound = false;
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Response message was not found for PLA packet at " + StaticHelpers.FormatTime(PLAmsg.dStartTime) + ", verify sequence and rerun");
                        break;
                    }
                }
                // True here means every PLA had an AckNak response, because any failure breaks out
                // of the loop with the flag false, so at most one ResponseForPLA entry is added.
                if (IsPLAresponseFound) QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ResponseForPLA, "ACK,PASS");
            }

            return IsPLAresponseFound;
        }

        /// <summary>
        /// Mirrors VerifyPLAResponse for Extended_Control_Error packets and writes to the
        /// ResponseForXCE key instead.
        /// </summary>
        private bool VerifyXCEResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsXCEresponseFound, List<QIMsg> msgList_XCE)
        {
            if (msgList_XCE != null)
            {
                foreach (var XCEmsg in msgList_XCE)
                {
                    var ackmsg = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, XCEmsg, MsgDecodedEnum.Response);
                    if (ackmsg != null)
                    {
                        if (ackmsg.msgType == MsgType.AckNak)
                        {
                            IsXCEresponseFound = true;
                        }
                        else
                        {
                            IsXCEresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ResponseForXCE, string.Format("{0},FAIL", ackmsg.msgType));
                            break;
                        }
                    }
                    else
                    {
                        IsXCEresponseFound = false;
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Response message was not found for XCE packet at " + StaticHelpers.FormatTime(XCEmsg.dStartTime) + ", verify sequence and rerun");
                        break;
                    }
                }
                // Reached with true only when every XCE response had type AckNak; both failure
                // paths break with the flag false, so this Add never duplicates the FAIL entry.
                if (IsXCEresponseFound) QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.ResponseForXCE, "ACK,PASS");
            }
            return IsXCEresponseFound;
        }
    }//cls
}//ns
