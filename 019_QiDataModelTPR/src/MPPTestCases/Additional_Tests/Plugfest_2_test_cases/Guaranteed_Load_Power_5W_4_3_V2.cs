/*
 * Runs an MPP guaranteed-power test on the TX32 coil with a 5 W setting and zero FOD offset, then
 * grades the captured packet log. ExecuteTestcase configures the tester, prompts the operator to
 * remove and place the receiver, and stores the captured messages as a helper in
 * qIvalidationhelpers. ValidateTest must run afterwards, because it reads that first helper.
 * ValidateSubtest rebuilds the static QIHelper.MppReportDataFields, checks that DSSRQ and PLR
 * requests got CMD responses, and range-checks a decoded PLR value after the final load. Outcomes
 * live in the QITestResult and report fields, since the returned bools are never set to true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using PacketModuleLib;
using LordeLix;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_2_test_cases
{
    public class Guaranteed_Load_Power_5W_4_3_V2 : iTestCase
    {
        #region Test Execution Data Members

        QI_TesterCommCfg m_ObjComm = null; // Tester - class object
        private TestCaseDetails testObj = null;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public Guaranteed_Load_Power_5W_4_3_V2()
        {
            // The tester configuration comes from the static GetTesterCommCfgObject, and every
            // tester call below goes through it via ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty so ExecuteTestcase can append to it; the qIvalidationhelpers setter can
            // replace it.
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region Public method

        /// <summary>
        /// Executes the Selected MPP Guaranteed power 0 phase test cases
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool IsTestPassed = false;
           
            ///Initiating the tester
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Only a selected case configures the tester and stores a helper. Otherwise the list
            // stays empty, and qIvalidationhelpers[0] in ValidateTest throws
            // ArgumentOutOfRangeException.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region PTphase, Load - 5W
                CoilType eCoilType = CoilType.SmallTxCoil_TX32;
                // Spec version, coil, guaranteed power (5) and FOD offset (0) are all set before
                // startTestCase_MPP is called with the same coil.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.MPP, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(eCoilType);
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_GuranteedPower_CTS(5);
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_FODOffset(0);
                ObjComm.startTestCase_MPP(1, eCoilType);

                // The removal prompt is given LargeTxCoil_TX29, while the placement check uses the
                // configured TX32 coil.
                ObjComm.Pol_UserInteractions(TestAction.R_RemovalWait, CoilType.LargeTxCoil_TX29);
                ObjComm.Pol_UserInteractions(TestAction.R_Placement_Verification, eCoilType);

                // Getupdatedmsgs is read only after this wait, with arguments 10 and 180, the
                // current firmware update count and an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); 
              
                // The helper bundles the captured messages with the subtest and coil, and
                // ValidateTest reads it back as element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MatePerformanceProtocolScaningSpeed, eCoilType));
                #endregion;
            }
            // Runs whether or not the case was selected, so Start_Service is always paired with a
            // stop.
            ObjComm.Stop_Service(testCase.TestId);
            


            return IsTestPassed;
        }

        /// <summary>
        /// Execute the validation for selected MPP Default Data Messages tests cases
        /// </summary>
        /// <returns></returns> 
        public bool ValidateTest()
        {
            bool IsTestPassed = false;
           
            // Only the first stored helper is validated; any later ones are ignored.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return IsTestPassed;

        }

        /// <summary>
        /// Validate the Guaranteed Power Configurations
        /// </summary>
        /// <param name="testobj"></param>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool IsTestPassed = false;
            // A fresh dictionary on each call keeps the Add calls below from throwing on keys left
            // by an earlier run, but it also discards any fields written before.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();
            try
            {
                // The result is preset to PASS, and the branches below downgrade it to FAIL when a
                // required phase, load step, packet or response is missing.
                testobj.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.ValidateMPP_Default_Sequence_DataFields(testobj, QiPktData);
                // The Prnt1 phase containing a DSSRQ message is the pool in which responses and
                // the final PLR packet are searched.
                QIPhaseControl qIPhase_PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Prnt1, 0, 0, MsgType.MSG_DSSRQ);
                if (qIPhase_PT360 != null)
                {
                    bool IsXCEresponseFound = false;
                    bool IsPLAresponseFound = false;
                    // Requests are gathered from the whole capture, but their responses are looked
                    // up only among the phase's messages.
                    List<QIMsg> msgList_XCE = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_DSSRQ);
                    IsXCEresponseFound = VerifyXCEResponse(testobj, qIPhase_PT360, IsXCEresponseFound, msgList_XCE);

                    List<QIMsg> msgList_PLA = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_PLR);
                    IsPLAresponseFound = VerifyPLAResponse(testobj, qIPhase_PT360, IsPLAresponseFound, msgList_PLA);
                    // The first Load assertion marks the point after which the graded PLR packet
                    // must appear.
                    AssersionMsg msg_Load_360 = QiPktData.FWassersionMsgs.Find(x => x.msgType == IncludedMsgType.Load);
                    if (msg_Load_360 != null)
                    {
                        // Takes the last PLR after the load. For example, with the load at index
                        // 40 and PLR packets at 35, 52 and 61, packet 61 is used.
                        QIMsg msg_PLA_Response_360 = qIPhase_PT360.qIMsgs.FindLast(x => x.msgType == MsgType.MSG_PLR && x.iMsgInd > msg_Load_360.iMsgInd);
                        if (msg_PLA_Response_360 != null)
                        {
                            QIMsgElement msgElementDecoded = msg_PLA_Response_360.iMsgElements.GetMsgElement(MsgDecodedEnum.MSD_2019);
                            if (msgElementDecoded != null)
                            {
                                // This only re-affirms the preset PASS; a non-CMD response found
                                // by the verify methods leaves the test result unchanged.
                                if (IsXCEresponseFound && IsPLAresponseFound)
                                    testobj.UpdateTestResult(TestResult.PASS);
                                // The bounds are inclusive, so 4.5 and 5.5 pass and 5.6 fails. The
                                // range check writes only the report field, as "value,PASS" or
                                // "value,FAIL", and never the test result.
                                if (msgElementDecoded.DecodedVal >= 4.5 && msgElementDecoded.DecodedVal <= 5.5)
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2PowerCalc16W, msgElementDecoded.DecodedVal.ToString() + ",PASS");
                                else
                                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2PowerCalc16W, msgElementDecoded.DecodedVal.ToString() + ",FAIL");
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
            catch (Exception ex)
            {
                // After an exception the result keeps whatever was last set, which may still be
                // the preset PASS.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Guaranteed_Load_Power_10W_0_0 --> ValidateSubtest()" + ex);
            }
            return IsTestPassed;
        }

        /// <summary>
        /// Pairs each PLR request with its MSD_2128 response inside the phase. It returns true only
        /// if the list is non-empty and every response is a CMD. An empty list skips the loop and
        /// returns the passed-in value.
        /// </summary>
        private bool VerifyPLAResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsPLAresponseFound, List<QIMsg> msgList_PLA)
        {
            if (msgList_PLA != null)
            {
                foreach (QIMsg msg_PLA in msgList_PLA)
                {
                    QIMsg msg_PLA_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, msg_PLA, MsgDecodedEnum.MSD_2128);
                    if (msg_PLA_Response != null)
                    {
                        // A CMD response counts as acknowledged, and the loop goes on to the next
                        // request.
                        if (msg_PLA_Response.msgType == MsgType.MSG_CMD)
                        {
                            IsPLAresponseFound = true;
                        }
                        else
                        {
                            // Another response type is recorded in the report as "type,FAIL" and
                            // stops the loop, without changing the test result.
                            IsPLAresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLA_ResponseMessageType, msg_PLA_Response.msgType + ",FAIL");
                            break;
                        }
                    }
                    else
                    {
                        // A missing response sets the test result to FAIL, and the description
                        // gives the request's start time.
                        IsPLAresponseFound = false;
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Response message was not found for PLA packet at " + msg_PLA.dStartTime.FormatTime() + ", verify sequence and rerun");
                        break;
                    }
                }

                // "ACK,PASS" is written only when the loop finished with every request
                // acknowledged, so the key is added at most once per call.
                if (IsPLAresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PLA_ResponseMessageType, "ACK,PASS");
            }
            return IsPLAresponseFound;
        }

        /// <summary>
        /// Works like VerifyPLAResponse for the DSSRQ requests but writes XCE_ResponseMessageType.
        /// For example, three requests answered CMD, CMD, other return false and record
        /// "type,FAIL".
        /// </summary>
        private bool VerifyXCEResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsXCEresponseFound, List<QIMsg> msgList_XCE)
        {
            if (msgList_XCE != null)
            {
                foreach (QIMsg msg_XCE in msgList_XCE)
                {
                    QIMsg msg_XCE_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, msg_XCE, MsgDecodedEnum.MSD_2128);
                    if (msg_XCE_Response != null)
                    {
                        if (msg_XCE_Response.msgType == MsgType.MSG_CMD)
                        {
                            IsXCEresponseFound = true;
                        }
                        else
                        {
                            IsXCEresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XCE_ResponseMessageType, msg_XCE_Response.msgType + ",FAIL");
                            break;
                        }
                    }
                    else
                    {
                        IsXCEresponseFound = false;
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("Response message was not found for XCE packet at " + msg_XCE.dStartTime.FormatTime() + ", verify sequence and rerun");
                        break;
                    }
                }

                if (IsXCEresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.XCE_ResponseMessageType, "ACK,PASS");
            }
            return IsXCEresponseFound;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Fills 20 Plugfest 2 report keys with "NA". Because it uses Add, it throws
        /// ArgumentException if any of these keys is already in the current dictionary.
        /// </summary>
        public void Update_Plugfest2Fields_NA()
        {
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2nPong1, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2nRout1, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2nPong2, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2nOnAirRX, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2nInternalRX, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2nTX, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2ND100, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2ND80, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2ND20, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2ND10, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2ND5, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2ND2, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2TTx100, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2TTx80, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2TTx20, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2TTx10, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2TTx5, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2TTx2, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2TRx100, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Plugfest2TRx80, "NA");

        }
        #endregion

        #region Interface Properties

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }

        }
        /// <summary>
        /// Declared null, but the constructor replaces it with an empty list.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        #endregion
    }
}
