/*
 * Runs a guaranteed-load-power MPP test on a PTU coil and grades it into the shared
 * QIHelper.MppReportDataFields report, recording the PRECT outcome in field Y, Z or AA.
 * ExecuteTestcase configures the tester with QIHelper.mppGuranteedPower, runs the default MPP
 * sequence and stores the captured messages; ValidateTest grades only the first stored helper.
 * ValidateSubtest locates the 360 kHz phase, requires an ACK for each XCE and PLA packet, then
 * checks PRECT in the last PLA after the LOAD assertion against a window set by the configured
 * power. XCE and PLA results go to W and X, and Update_Plugfest2Fields_NA fills S, T, U, AB to AP
 * and the other two of Y, Z, AA with NA.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_2_test_cases
{
    /// <summary>
    /// ObjComm carries all tester calls, the helper list carries captured data from execute to
    /// validate, and the report lives in a static on QIHelper that each validation replaces.
    /// </summary>
    public class Guaranteed_Load_Power_2_2_V3 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected ExecuteTestcase run appends one helper, but only the first is ever
        /// validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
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
       public  List<QIvalidationhelper> qIvalidationhelpers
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

        public Guaranteed_Load_Power_2_2_V3()
        {
            // Because the list starts empty, calling ValidateTest before a selected
            // ExecuteTestcase run finds nothing at index 0.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// The returned value is false on every path. The service is started and stopped even when
        /// the test is not selected, in which case nothing is captured.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRet = false;

            // Only the test id is passed here.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType objcoil = CoilType.PTU;
                // The guaranteed power must be set before startTestCase_MPP; ValidateSubtest reads
                // the same QIHelper.mppGuranteedPower to choose its window and column, so both
                // calls must see the same value.
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_GuranteedPower_CTS(QIHelper.mppGuranteedPower);
                ObjComm.startTestCase_MPP((int)MPP_Subtest_SubSequence.Default_sequence, objcoil, MPP_TestCase_Phase.START, false, true);
                // The operator is first held in a WAIT step for the TPR_1A coil, then given the
                // instruction for the PTU coil.
                ObjComm.Pol_UserInteractions(TestAction.WAIT, CoilType.TPR_1A);
                ObjComm.Pol_UserInteractions(TestAction.INSTRUCTION, objcoil);

                // Waits for valid messages counted from ObjComm.iFWmsupdateCount before
                // Getupdatedmsgs is read.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // This helper's qIMsgs supply the XCE and PLA packets, and its FWassersionMsgs
                // supply the LOAD assertion.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_ALL_TEST, (AppFrameWork.CoilType)objcoil));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bRet;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when no helper was captured, since the index sits
        /// outside ValidateSubtest's try. The outcome is recorded on the test result and report,
        /// not in the false return.
        /// </summary>
        public bool ValidateTest()
        {
            bool bret = false;

            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);


            return bret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bret = false;
            // Replacing the dictionary drops fields from any earlier validation, so only this
            // call's writes remain in the shared report.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();
            try
            {
                //Validate Default MPP Fields
                ObjComm.obj_MPPhelper.ValidateMPP_Default_Sequence_DataFields_V3(testobj, QiPktData);
                // Validate MPP Specific Data Field
                QIPhaseControl xcePTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TYPE_360kHz, 0, 0, MsgType.Charge_Status);
                // With no 360 kHz phase the test becomes NotTested, and only the NA fields are
                // written.
                if (xcePTphase != null)
                {
                    bool IsPLAresponseFound = false;
                    bool IsXCEresponseFound = false;

                    // Charge_Status packets come from the whole capture, but each response is
                    // searched for inside the 360 kHz phase.
                    List<AppFrameWork.QIMsg> msgList_XCE = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Charge_Status);
                    // Comes back true only if every XCE packet was acknowledged; no XCE packets at
                    // all leaves it false and rules out Compliant.
                    IsXCEresponseFound = VerifyXCEResponse(testobj, xcePTphase, IsXCEresponseFound, msgList_XCE);

                    List<AppFrameWork.QIMsg> msgList_PLA = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.PWR_LOAD_ADJUST_3);
                    IsPLAresponseFound = VerifyPLAResponse(testobj, xcePTphase, IsPLAresponseFound, msgList_PLA);
                    // The PRECT window is inclusive and keyed on the configured power: 5 gives 4.5
                    // to 5.5, 10 gives 9 to 11, 15 gives 14 to 16. For example, at 15 a reading of
                    // 14.0 passes and 16.3 fails. Other power values keep both bounds at 0.0, and
                    // then neither branch below writes Y, Z or AA.
                    int guaranteedLoad = 0;
                    double guaranteedLoadLow = 0.0;
                    double guaranteedLoadHigh = 0.0;
                    if (QIHelper.mppGuranteedPower == 5)
                    {
                        guaranteedLoad = 417;
                        guaranteedLoadLow = 4.5;
                        guaranteedLoadHigh = 5.5;
                    }
                    else if (QIHelper.mppGuranteedPower == 10)
                    {
                        guaranteedLoad = 715;
                        guaranteedLoadLow = 9;
                        guaranteedLoadHigh = 11;
                    }
                    else if (QIHelper.mppGuranteedPower == 15)
                    {
                        guaranteedLoad = 1072;
                        guaranteedLoadLow = 14;
                        guaranteedLoadHigh = 16;
                    }
                    // The first LOAD assertion fixes the index after which the graded PLA must
                    // appear.
                    var msg_Load = QiPktData.FWassersionMsgs.Find(x => x.msgType == AssersionCmd.LOAD);
                    if (msg_Load != null)
                    {
                        // find last PLA from 360 phase after the load
                        AppFrameWork.QIMsg msg_finalPLA = xcePTphase.qIMsgs.FindLast(x => x.msgType == MsgType.PWR_LOAD_ADJUST_3 && x.iMsgInd > msg_Load.iMsgInd);
                        if (msg_finalPLA != null)
                        {
                            AppFrameWork.QIMsgElement msgele = msg_finalPLA.iMsgElements.GetMsgElement(MsgDecodedEnum.PRECT);
                            if (msgele != null)
                            {
                                // Compliant is set only when the rectified power is in range and
                                // every XCE and PLA packet was ACKed; an out-of-range value shows as FAIL in the report field.

                                if (msgele.DecodedVal >= guaranteedLoadLow && msgele.DecodedVal <= guaranteedLoadHigh)
                                {
                                    // When the reading is in range but an XCE or PLA check failed,
                                    // the test result is left unchanged while Y, Z or AA still
                                    // records PASS.
                                    if (IsXCEresponseFound && IsPLAresponseFound)
                                        testobj.UpdateTestResult(TestResult.Compliant);
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Y, msgele.DecodedVal + ",PASS");
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Z, msgele.DecodedVal + ",PASS");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AA, msgele.DecodedVal + ",PASS");
                                }
                                else
                                {
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Y, msgele.DecodedVal + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Z, msgele.DecodedVal + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AA, msgele.DecodedVal + ",FAIL");
                                }
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.NotTested);
                                testobj.UpdateTestDesc("PRECT data was not found in PLA packet, verify sequence and rerun");
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.NotTested);
                            testobj.UpdateTestDesc("PLA packet after final load was not found, verify setup and rerun");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NotTested);
                        testobj.UpdateTestDesc("Final max load was not found, verify setup and rerun");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NotTested);
                    testobj.UpdateTestDesc("360kHz PTphase sequence was not found, verify setup and rerun");
                }
                // Runs after every branch of the try, but an exception before this point skips it
                // and leaves the NA fields unset.
                Update_Plugfest2Fields_NA();
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, leaving the result and report as they were when the
                // throw happened.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DLOG_ERROR, "Guaranteed_Load_Power_5W_2_2 --> ValidateSubtest()" + ex);
            }

            return bret;
        }

        /// <summary>
        /// Each PLA packet is matched to its response among the 360 kHz phase messages, in order.
        /// ACK keeps going; any other response writes its type with FAIL to X and stops; no
        /// response sets NotTested with the packet's start time in seconds and stops without
        /// touching X. ACK,PASS is written only after a full walk of acknowledged packets, so a
        /// null or empty list writes nothing and returns the incoming flag.
        /// </summary>
        private bool VerifyPLAResponse(QiDataResultsModel.QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsPLAresponseFound, List<QIMsg> msgList_PLA)
        {
            if (msgList_PLA != null)
            {
                foreach (var objPLA in msgList_PLA)
                {
                    AppFrameWork.QIMsg response_PLA = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, objPLA, MsgDecodedEnum.Type);
                    if (response_PLA != null)
                    {
                        if (response_PLA.msgType == MsgType.ACK)
                            IsPLAresponseFound = true;
                        else
                        {
                            IsPLAresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.X, String.Format("{0},{1}", response_PLA.msgType, "FAIL"));
                            break;
                        }
                    }
                    else
                    {
                        IsPLAresponseFound = false;
                        testobj.UpdateTestResult(TestResult.NotTested);
                        testobj.UpdateTestDesc("Response message was not found for PLA packet at " + StaticHelpers.FormatTime(objPLA.dStartTime, Units.TIME_seconds) + ", verify sequence and rerun");
                        break;
                    }
                }
                if (IsPLAresponseFound == true)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.X, "ACK,PASS");
            }
            return IsPLAresponseFound;
        }

        /// <summary>
        /// Mirrors VerifyPLAResponse for XCE packets and writes to W: FAIL with the response type
        /// on the first non-ACK, NotTested on a missing response, and ACK,PASS only when every
        /// packet was acknowledged.
        /// </summary>
        private bool VerifyXCEResponse(QiDataResultsModel.QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsXCEresponseFound, List<QIMsg> msgList_XCE)
        {
            if (msgList_XCE != null)
            {
                foreach (var objXCE in msgList_XCE)
                {
                    AppFrameWork.QIMsg response_XCE = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, objXCE, MsgDecodedEnum.Type);
                    if (response_XCE != null)
                    {
                        if (response_XCE.msgType == MsgType.ACK)
                            IsXCEresponseFound = true;
                        else
                        {
                            IsXCEresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.W, String.Format("{0},{1}", response_XCE.msgType, "FAIL"));
                            break;
                        }
                    }
                    else
                    {
                        IsXCEresponseFound = false;
                        testobj.UpdateTestResult(TestResult.NotTested);
                        testobj.UpdateTestDesc("Response message was not found for XCE packet at " + StaticHelpers.FormatTime(objXCE.dStartTime, Units.TIME_seconds) + ", verify sequence and rerun");
                        break;
                    }
                }
                if (IsXCEresponseFound == true)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.W, "ACK,PASS");
            }
            return IsXCEresponseFound;
        }
        /// <summary>
        /// Adding a key already present throws, so no field here may also be written elsewhere
        /// during the same validation. Only the configured power's column among Y, Z and AA is
        /// skipped: with power 5, Z and AA get NA and Y keeps its graded value or stays absent.
        /// With any power other than 5, 10 or 15, all three get NA.
        /// </summary>
        public void Update_Plugfest2Fields_NA()
        {
            if (QIHelper.mppGuranteedPower != 5)
            {
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Y, "NA");
            }
            if (QIHelper.mppGuranteedPower != 10)
            {
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Z, "NA");
            }
            if (QIHelper.mppGuranteedPower != 15)
            {
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AA, "NA");
            }
            // S, T, U and AB through AP are not graded by this test and are always set to NA.
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.S, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.T, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.U, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AB, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AC, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AD, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AE, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AF, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AG, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AH, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AI, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AJ, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AK, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AL, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AM, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AN, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AO, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.AP, "NA");
        }
    }
}
