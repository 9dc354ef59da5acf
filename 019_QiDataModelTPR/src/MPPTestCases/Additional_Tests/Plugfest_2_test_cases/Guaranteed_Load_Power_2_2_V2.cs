/*
 * Same guaranteed-load-power flow as its sibling test, with different report keys. ExecuteTestcase
 * sets up the TPR_MPP1 coil with QIHelper.mppGuranteedPower and a zero FOD offset, then stores one
 * helper with the captured messages. ValidateSubtest checks that each XCE and PLA packet was ACKed
 * within the insufficient-power phase. It then reads the Remaining MPP value of the last PLA after
 * the final-load marker and compares it with a band around the guaranteed power. Here 5, 10 and 15
 * map to the 2_2, 2_7 and 3_4 report keys, while the Res_XCE and Res_PLAX keys stay the shared 0_0
 * ones. Update_Plugfest2Fields_NA sets all other fields to NA, and ValidateTest needs
 * ExecuteTestcase to have added a helper first.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_2_test_cases
{
    /// <summary>
    /// iTestCase implementation; testCase must be assigned before either public entry point runs.
    /// </summary>
    public class Guaranteed_Load_Power_2_2_V2 : iTestCase
    {
        //object declaration : start
        //Test case commun details
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Shared by execution and validation: TestId drives the service calls and TestResultObject
        /// receives the grading.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Backing list for qIvalidationhelpers; each run that is selected and executed adds at
        /// most one entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Replacing this object redirects every tester and helper call made below.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        //object declaration : end
        //List of phases in test case
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        //Constructor below
        public Guaranteed_Load_Power_2_2_V2()
        {
            // Obtained from the static factory in the constructor, so tester access is ready
            // before ExecuteTestcase.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        //Test execution
        public bool ExecuteTestcase()
        {
            // Left unchanged for the rest of the method.
            bool blnRetVal = false;
            // Service start and stop bracket the run whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When unselected, nothing is configured or captured and the helper list stays empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Test Comamnd to tester
                CoilType id_PowerCoil = CoilType.TPR_MPP1;
                // Setup order: spec version, coil, guaranteed power, FOD offset, then
                // startTestCase_MPP.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.MP_Extended_22QI, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(id_PowerCoil, false);
                // Validation reads QIHelper.mppGuranteedPower again to choose the band and keys,
                // so it must hold the same value at that point.
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_GuranteedPower_CTS(QIHelper.mppGuranteedPower);
                ObjComm.objTester.ObjTesterAPI.ConfigureMPP_FODOffset(0);
                ObjComm.startTestCase_MPP(1, id_PowerCoil);
                // Tester Communication will start after TX established. Need to place target here
                ObjComm.Pol_UserInteractions(TestAction.ResetAndWaitForAttach, CoilType.V2NOCMDSRejectCoil, true, true);
                // The target is placed only after the reset-and-wait step that uses the reject
                // coil.
                ObjComm.Pol_UserInteractions(TestAction.PlaceTarget, id_PowerCoil, true, true);
                // Messages are collected only after this wait returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Stored as entry 0, which is the only helper ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_Unknown, id_PowerCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnRetVal;
        }

        //Test validation API
        public bool ValidateTest()
        {
            bool IsValidTest = false;
            // Entry 0 is read outside any try block, so an empty list throws here;
            // ValidateSubtest's return value is not used.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return IsValidTest;
        }
        /// <summary>
        /// Writes its outcome to testobj and QIHelper.MppReportDataFields instead of through its
        /// return value.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool IsValidTest = false;
            // A new dictionary per call keeps Add from throwing on keys left over from an earlier
            // validation.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();
            try
            {
                // Common default-sequence checks run before this test's own checks.
                ObjComm.obj_MPPhelper.ValidateMPP_Default_Sequence_DataFields(testobj, QiPktData);

                // A null result means the insufficient-power phase was not found; the run is then
                // marked SKIPBYADMIN and no response checks run.
                var qIPhaseList_PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.InsufficientPowerPhase, 0, 0, MsgType.Extended_Control_Error, 0);

                if (qIPhaseList_PT360 != null)
                {
                    bool IsXCEresponseFound = false;
                    bool IsPLAresponseFound = false;
                    // XCEs come from the full capture, while their replies are searched for only
                    // inside the phase.
                    var msgList_XCE = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                    //XCE Response Verification
                    IsXCEresponseFound = VerifyXCEResponse(testobj, qIPhaseList_PT360, IsXCEresponseFound, msgList_XCE);

                    //PLA Response Verification
                    var msgList_PLA = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Power_Loss_Accounting);
                    // Both flags only feed the Res report fields written inside the helpers; the
                    // overall result below does not depend on them.
                    IsPLAresponseFound = VerifyPLAResponse(testobj, qIPhaseList_PT360, IsPLAresponseFound, msgList_PLA);

                    int remainingMPPvalue = 0;
                    double remainingMPPvalue_min = 0;
                    double remainingMPPvalue_max = 0;

                    // Band per guaranteed power: 5 gives 4.5 to 5.5, 10 gives 9 to 11, 15 gives 14
                    // to 16; any other value leaves both bounds at 0.
                    if (QIHelper.mppGuranteedPower == 5)
                    {
                        remainingMPPvalue = 417;
                        remainingMPPvalue_min = (double)QIHelper.mppGuranteedPower - 0.5d;
                        remainingMPPvalue_max = (double)QIHelper.mppGuranteedPower + 0.5d;
                    }
                    else if (QIHelper.mppGuranteedPower == 10)
                    {
                        remainingMPPvalue = 715;
                        remainingMPPvalue_min = (double)QIHelper.mppGuranteedPower - 1d;
                        remainingMPPvalue_max = (double)QIHelper.mppGuranteedPower + 1d;
                    }
                    else if (QIHelper.mppGuranteedPower == 15)
                    {
                        remainingMPPvalue = 1072;
                        remainingMPPvalue_min = (double)QIHelper.mppGuranteedPower - 1d;
                        remainingMPPvalue_max = (double)QIHelper.mppGuranteedPower + 1d;
                    }

                    // The first message in FWassersionMsgs with this numeric type marks the final
                    // load; its index bounds the PLA search.
                    var Msg_final_MaxMppValue = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4095);
                    if (Msg_final_MaxMppValue != null)
                    {
                        // Takes the latest PLA in the phase with an index past the marker.
                        QIMsg final_packett = qIPhaseList_PT360.qIMsgs.FindLast(x => x.msgType == MsgType.Power_Loss_Accounting && x.iMsgInd > Msg_final_MaxMppValue.iMsgInd);
                        if (final_packett != null)
                        {
                            // Null when the PLA has no decoded Remaining MPP value element.
                            QIMsgElement finalMssgPostload = final_packett.iMsgElements.GetMsgElement(MsgDecodedEnum.Remaining_MPP_value);
                            if (finalMssgPostload != null)
                            {
                                // PASS is set once the value exists; the band check affects only
                                // the report text.
                                testobj.UpdateTestResult(TestResult.PASS);

                                // Inclusive range: with power 5, the value 4.5 passes and 5.6
                                // fails, stored as "5.6,FAIL" under the 2_2 key.
                                if (finalMssgPostload.DecodedVal >= remainingMPPvalue_min && finalMssgPostload.DecodedVal <= remainingMPPvalue_max)
                                {
                                    // Writes only the key for the current power, the one
                                    // Update_Plugfest2Fields_NA skips; other power values write
                                    // nothing here.
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_2, finalMssgPostload.DecodedVal.ToString() + ",PASS");
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_7, finalMssgPostload.DecodedVal.ToString() + ",PASS");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm3_4, finalMssgPostload.DecodedVal.ToString() + ",PASS");
                                }
                                else
                                {
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_2, finalMssgPostload.DecodedVal.ToString() + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_7, finalMssgPostload.DecodedVal.ToString() + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm3_4, finalMssgPostload.DecodedVal.ToString() + ",FAIL");
                                }
                            }
                            else
                            {
                                // Missing value element: the run is skipped and this power's Dat
                                // key is not written.
                                testobj.UpdateTestResult(TestResult.SKIPBYADMIN);
                                testobj.UpdateTestDesc("PRECT data was not found in PLA packet, verify sequence and rerun");
                            }
                        }
                        else
                        {
                            // No PLA follows the final-load marker inside the phase.
                            testobj.UpdateTestResult(TestResult.SKIPBYADMIN);
                            testobj.UpdateTestDesc("PLAX packet after final load was not found, verify setup and rerun");
                        }
                    }
                    else
                    {
                        // The capture has no final-load marker.
                        testobj.UpdateTestResult(TestResult.SKIPBYADMIN);
                        testobj.UpdateTestDesc("Final max load was not found, verify setup and rerun");
                    }
                }
                else
                {
                    // The phase lookup failed, so neither response check ran.
                    testobj.UpdateTestResult(TestResult.SKIPBYADMIN);
                    testobj.UpdateTestDesc("360kHz PTphase sequence was not found, verify setup and rerun");
                }

                //update remaining reports data fields to NA
                Update_Plugfest2Fields_NA();
            }
            catch (Exception ex)
            {
                // On an exception the NA fill is skipped and the dictionary stays partly filled;
                // the error is only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Guaranteed_Load_Power_5W_2_2 --> ValidateSubtest()" + ex?.ToString());
            }

            return IsValidTest;
        }

        /// <summary>
        /// True only when every PLA got an ACK; for an empty list the passed-in flag is returned
        /// and no field is written.
        /// </summary>
        private bool VerifyPLAResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsPLAresponseFound, List<QIMsg> msgList_PLA)
        {
            if (msgList_PLA != null)
            {
                foreach (var msgPLA in msgList_PLA)
                {
                    // Response lookup uses the ReceivedMessageID field against the phase's
                    // messages only.
                    QIMsg Response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, msgPLA, MsgDecodedEnum.ReceivedMessageID);
                    if (Response != null)
                    {
                        // An ACK sets the flag, but a later PLA can still clear it.
                        if (Response.msgType == MsgType.ACK) //0xAAE7 = ACK packet
                            IsPLAresponseFound = true;
                        else
                        {
                            IsPLAresponseFound = false;
                            // The message type of the first non-ACK reply is stored as FAIL, and
                            // the loop stops.
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Res_PLAX_gppm0_0, string.Format("{0},FAIL", Response.msgType));
                            break;
                        }
                    }
                    else
                    {
                        IsPLAresponseFound = false;
                        // A missing reply skips the whole test and records the PLA start time in
                        // milliseconds.
                        testobj.UpdateTestResult(TestResult.SKIPBYADMIN);
                        testobj.UpdateTestDesc("Response message was not found for PLA packet at " + msgPLA.dStartTime.FormatTime(Units.mSec) + ", verify sequence and rerun");
                        break;
                    }
                }
                // After a FAIL write the flag is false here, so Res_PLAX_gppm0_0 is added only
                // once.
                if (IsPLAresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Res_PLAX_gppm0_0, "ACK,PASS");
            }
            return IsPLAresponseFound;
        }

        /// <summary>
        /// Same logic as VerifyPLAResponse applied to XCE packets, written to Res_XCE_gppm0_0.
        /// </summary>
        private bool VerifyXCEResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsXCEresponseFound, List<QIMsg> msgList_XCE)
        {
            if (msgList_XCE != null)
            {
                foreach (var msgXCE in msgList_XCE)
                {
                    // Finds the reply to this XCE by ReceivedMessageID inside the
                    // insufficient-power phase.
                    QIMsg Response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, msgXCE, MsgDecodedEnum.ReceivedMessageID);
                    if (Response != null)
                    {
                        if (Response.msgType == MsgType.ACK) //0xAAE7 = ACK packet
                            IsXCEresponseFound = true;
                        else
                        {
                            IsXCEresponseFound = false;
                            // Records the first non-ACK reply type as FAIL and stops checking.
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Res_XCE_gppm0_0, string.Format("{0},FAIL", Response.msgType));
                            break;
                        }
                    }
                    else
                    {
                        IsXCEresponseFound = false;
                        // No reply turns the test result into SKIPBYADMIN, replacing any earlier
                        // result.
                        testobj.UpdateTestResult(TestResult.SKIPBYADMIN);
                        testobj.UpdateTestDesc("Response message was not found for XCE packet at " + msgXCE.dStartTime.FormatTime(Units.mSec) + ", verify sequence and rerun");
                        break;
                    }
                }
                // The PASS entry needs the last XCE checked to have been ACKed.
                if (IsXCEresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Res_XCE_gppm0_0, "ACK,PASS");
            }
            return IsXCEresponseFound;

        }

        /// <summary>
        /// Adds NA for each report field this test left unwritten, so the report has all keys.
        /// </summary>
        public void Update_Plugfest2Fields_NA()
        {
            // Each guarded Add leaves out the one key ValidateSubtest may have written, since
            // Dictionary.Add throws on duplicates; if no value was written, that key stays
            // missing.
            if (QIHelper.mppGuranteedPower != 5) QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_2, "NA");
            if (QIHelper.mppGuranteedPower != 10) QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_7, "NA");
            if (QIHelper.mppGuranteedPower != 15) QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm3_4, "NA");
            // The 0_0, 0_5 and 1_0 values and all min, max, 1_8, 9_0 and 6_0 fields are never
            // written by this test, so they are always NA.
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm0_0, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm0_5, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm1_0, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm0_0_min, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm0_5_min, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm1_0_min, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_2_min, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_7_min, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm3_4_min, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm0_0_max, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm0_5_max, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm1_0_max, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_2_max, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm2_7_max, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm3_4_max, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm1_8, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm9_0, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.Dat_PLArem_gppm6_0, "NA");
        }

    }
}
