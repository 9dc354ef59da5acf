/*
 * Runs one MPP FOD throttling and power-disconnection check on the PTU2 coil and turns the
 * captured Qi traffic into report fields. ExecuteTestcase configures the tester from the static
 * QIHelper guaranteed-power and FOD-offset settings, runs the default MPP sequence with a power
 * cycle, and stores one message snapshot in qIvalidationhelpers. ValidateTest passes that first
 * snapshot to ValidateSubtest, which rebuilds the static QIHelper.MppReportDataFields dictionary
 * and checks the ACKs to XCE and PLA packets. It then grades the received-power value against a
 * band around the guaranteed power, and grades the PLAX and NAK outcome by offset and power.
 * Update_Plugfest2Fields_NA fills "NA" into the columns this run does not measure, so
 * ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using static AppFrameWork.QIPhaseControl;
using WelriNo;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests.Plugfest_2_test_cases
{
   /// <summary>
   /// Test case driven through the iTestCase members: ExecuteTestcase captures traffic, then
   /// ValidateTest grades it.
   /// </summary>
   public class FOD_Throttling_or_Power_disconnection_test_2_2_V2:iTestCase
    {
        /// <summary>
        /// Communication object used for every tester command, service start and stop, and MPP
        /// helper lookup in this class.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test descriptor whose TestId keys the service calls and whose TestResultObject receives
        /// the graded result.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Message snapshots captured by ExecuteTestcase; validation reads only the first entry.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
            {
                get { return this.testObj; }
                set { this.testObj = value; }
            }
        public QI_TesterCommCfg ObjComm
            {
                get { return m_ObjComm; }
                set { this.m_ObjComm = value; }
            }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { this._qivalidation = value; }
        }

        /// <summary>
        /// Prepares the communication object and an empty snapshot list, so ExecuteTestcase can
        /// append without a null check.
        /// </summary>
        public FOD_Throttling_or_Power_disconnection_test_2_2_V2()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation= new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Runs the capture only when the test is selected, bracketed by service start and stop,
        /// and appends at most one snapshot per call.
        /// </summary>
        public bool ExecuteTestcase()
        {
            
            bool iRValue = false;
                // Start_Service and the Stop_Service call below are made on every call, whether or
                // not the test is selected.
                this.ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
                // When the test is not selected, nothing is appended, so a later ValidateTest call
                // would index an empty list.
                if (this.testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType;
                // Coil used for selection, the MPP sequence and power-up, and stored with the
                // snapshot.
                coilType = CoilType.PTU2;

                // Spec mode, coil, guaranteed power and FOD offset are all set before
                // startTestCase_MPP, so the sequence runs with these values; the two QIHelper
                // settings are also what ValidateSubtest grades against later.
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.QI_MODE, true);
                    this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, false);
                    this.ObjComm.objTester.ObjTesterAPI.ConfigureMPP_GuranteedPower_CTS(QIHelper.mppGuranteedPower);
                    this.ObjComm.objTester.ObjTesterAPI.ConfigureMPP_FODOffset(QIHelper.mppFODOffset);
                    // Starts the default MPP sequence on the selected coil.
                    this.ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.DEFAULT_QCA_SEQ, false, false);
                    // Power cycle: powers down through PTU1, then powers up on the selected coil,
                    // so the captured traffic covers a fresh power-up.
                    this.ObjComm.Pol_UserInteractions(TestAction.POWER_DOWN, CoilType.PTU1, true, true, false);
                    this.ObjComm.Pol_UserInteractions(TestAction.POWER_UP, coilType, true, true, false);
                    // Blocks until the tester reports valid messages (arguments 10 and 180, using
                    // the current firmware-message update count) before the snapshot is read.
                    this.ObjComm.waitforvalidMsgs(10, 180, this.ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(),0));
                    // Bundles the updated messages with the DEFAULT subtest and the coil into the
                    // single helper that ValidateTest reads as element 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.DEFAULT, coilType));
            }
                this.ObjComm.Stop_Service(this.testCase.TestId, null, false);
                return iRValue;

        }
        /// <summary>
        /// Requires a prior selected ExecuteTestcase run; with an empty list, indexing element 0
        /// throws outside any try block.
        /// </summary>
        public bool ValidateTest()
        {
            bool iRValue = false;
            // Grading writes into testCase.TestResultObject and the report dictionary.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return iRValue;
        }
        /// <summary>
        /// Resets the report dictionary, runs the default-sequence checks, then grades the 360 kHz
        /// phase in fixed order: XCE ACKs, PLA ACKs, received power after the load marker, and the
        /// PLAX/NAK outcome after the offset marker. It ends by filling NA columns.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool iRValue = false;
            string pass = ",Pass";
            string fail = ",Fail";
            // Fresh dictionary each run; every Add below uses Dictionary.Add, which throws on a
            // duplicate key, so this reset is what keeps the NA fill and the graded fields from
            // colliding across runs.
            QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();
            // Any exception, including a duplicate-key ArgumentException, is logged and swallowed,
            // so fields added before the throw stay in the report and the rest are skipped.
            try
            {
                ObjComm.obj_MPPhelper.ValidateMPP_Default_Sequence_DataFields(testobj, QiPktData);
                AppFrameWork.QIPhaseControl qIvalidationHelper360KHz;
                // Looks up the BPP 360 kHz identification/configuration phase keyed to
                // Extended_Control_Error; when it is null, every check below is skipped and the
                // test is marked Error.
                qIvalidationHelper360KHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.BPP_360KHzIdentificationConfiguration, 0,0, MsgType.Extended_Control_Error, 0);
                if (qIvalidationHelper360KHz != null)
                {
                    bool IsXEDresponseFound = false;
                    bool isPLAXrespFound = false;
                    // The XCE and PLA candidate lists come from the whole snapshot, while the
                    // helper methods look up their responses only within the 360 kHz phase
                    // messages.
                    List<QIMsg> msgList_XCE = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                    // The returned flags are stored but not used further; each helper writes its
                    // own report field.
                    IsXEDresponseFound = VerifyXCEResponse(testobj, qIvalidationHelper360KHz, IsXEDresponseFound, msgList_XCE);
                    List<QIMsg> PLAXmsgList = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Power_Loss_Accounting);
                    isPLAXrespFound = VerifyPLAResponse(testobj, qIvalidationHelper360KHz, isPLAXrespFound, PLAXmsgList);
                    double guranteedpowerlw = 0 ;
                    double guranteedpowerup = 0;
                    // Band around the configured guaranteed power: 5 gives 4.5 to 5.5, 10 gives
                    // 9.0 to 11.0, 15 gives 14.0 to 16.0. Any other value leaves both bounds at 0,
                    // and then no received-power field is written.
                    if (QIHelper.mppGuranteedPower == 5)
                    {
                        guranteedpowerlw = 4.5;
                        guranteedpowerup = 5.5;
                    }
                    else if(QIHelper.mppGuranteedPower == 10)
                    {
                        guranteedpowerlw = 9.0;
                        guranteedpowerup = 11.0;
                    }
                    else if(QIHelper.mppGuranteedPower == 15)
                    {
                        guranteedpowerlw = 14.0;
                        guranteedpowerup = 16.0;
                    }
                    // Firmware assertion with type code 4095 marks the point after which the
                    // received-power PLA packet is searched for; its absence is reported as a
                    // missing final max load.
                    AssersionMsg msg_Load =QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4095);
                  if(msg_Load != null)
                    {
                        // First Power_Loss_Accounting message in the 360 kHz phase whose index is
                        // after the marker; later PLA packets are not considered.
                        var maxrecievedforwardpower = qIvalidationHelper360KHz.qIMsgs.Find(x => x.msgType == AppFrameWork.MsgType.Power_Loss_Accounting && x.iMsgInd > msg_Load.iMsgInd);
                        if(maxrecievedforwardpower != null)
                        {
                            // Decoded PLA_PowerRcvdExceedBy element of that packet is the value
                            // graded against the band.
                            AppFrameWork.QIMsgElement validate_maxrecievedforwardpower = maxrecievedforwardpower.iMsgElements.GetMsgElement(MsgDecodedEnum.PLA_PowerRcvdExceedBy);
                            if(validate_maxrecievedforwardpower != null)
                            {
                                // Result is set to ADDITIONAL_INFO before grading, so an
                                // out-of-band value is recorded only as a ",FAIL" report field,
                                // not as a test FAIL here.
                                testobj.UpdateTestResult(TestResult.ADDITIONAL_INFO);
                                // Inclusive bounds; for example, guaranteed power 10 and a decoded
                                // 10.4 gives "10.4,PASS" under the GP_10 key, while 11.2 gives
                                // "11.2,FAIL".
                                if (validate_maxrecievedforwardpower.DecodedVal >= guranteedpowerlw && validate_maxrecievedforwardpower.DecodedVal <= guranteedpowerup)
                                {
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_GP_5_pass_fail, validate_maxrecievedforwardpower.DecodedVal.ToString()+ ",PASS");                                 
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_GP_10_pass_fail, validate_maxrecievedforwardpower.DecodedVal.ToString() + ",PASS");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_GP_15_pass_fail, validate_maxrecievedforwardpower.DecodedVal.ToString() + ",PASS");
                                }
                                else
                                {
                                    // Same key selection as the passing branch, with the value
                                    // suffixed ",FAIL".
                                    if (QIHelper.mppGuranteedPower == 5)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_GP_5_pass_fail, validate_maxrecievedforwardpower.DecodedVal.ToString() + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 10)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_GP_10_pass_fail, validate_maxrecievedforwardpower.DecodedVal.ToString() + ",FAIL");
                                    else if (QIHelper.mppGuranteedPower == 15)
                                        QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_GP_15_pass_fail, validate_maxrecievedforwardpower.DecodedVal.ToString() + ",FAIL");
                                }
                            }
                            else
                            {
                                // Packet was found but lacked the received-power element.
                                testobj.UpdateTestResult(TestResult.Error); testobj.UpdateTestDesc("PRECT data was not found in PLA packet, verify sequence and rerun");
                            }
                        }
                        else
                        {
                            // Marker was present but no PLA packet followed it within the 360 kHz
                            // phase.
                            testobj.UpdateTestResult(TestResult.Error); testobj.UpdateTestDesc("PLA packet after final load was not found, verify setup and rerun");
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error); testobj.UpdateTestDesc("Final max load was not found, verify setup and rerun");
                    }


                    // Firmware assertion with type code 4097 marks where the FOD offset takes
                    // effect; only PLA packets after it are checked for NAK responses.
                    AssersionMsg msg_MPPFOD = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4097);
                    if(msg_MPPFOD != null)
                    {
                        // Any PLAX message anywhere in the 360 kHz phase counts, regardless of its
                        // position relative to the marker.
                        var presencePLAXmsg = qIvalidationHelper360KHz.qIMsgs.Find(x => x.msgType == MsgType.PLAX);
                        // All PLA packets after the marker are collected so that every response
                        // can be examined, not just the first.
                        var payloadpresencePLAXmsg = qIvalidationHelper360KHz.qIMsgs.FindAll(x => x.msgType == AppFrameWork.MsgType.Power_Loss_Accounting && x.iMsgInd > msg_MPPFOD.iMsgInd);
                        bool NAKorDETACHpresent = false;
                        // Sets the flag if any of these PLA packets drew a NAK.
                        foreach (var MPPFOD in payloadpresencePLAXmsg)
                        {
                            var msgrespMPPFOD = ObjComm.obj_MPPhelper.GetQImessageResponse(qIvalidationHelper360KHz.qIMsgs, MPPFOD, MsgDecodedEnum.Current_RespPacketRev);
                            if (msgrespMPPFOD != null)
                            {
                                // ACK and ND responses are skipped; responses of any other type
                                // leave the flag unchanged.
                                if (msgrespMPPFOD.msgType == MsgType.ACK || msgrespMPPFOD.msgType == MsgType.ND)
                                {
                                    continue;
                                }
                                else if((msgrespMPPFOD.msgType == MsgType.NAK))
                                NAKorDETACHpresent = true;
                            }
                        }
                        // "N" outcome: no PLAX message and no NAK. For offsets 116 and 148 this is
                        // the expected result and passes; for 414 and 622 it fails. Offset and
                        // power pairs outside the listed six write no field, but the description
                        // is still set.
                        if ((presencePLAXmsg == null)&& !NAKorDETACHpresent)
                        {
                            // Offset 116 with power 5 or 10, and offset 148 with power 15, expect
                            // no PLAX or NAK, so "N,Pass" is recorded.
                            if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_throttle_detach_NAK_GP_5, "N"+ pass);

                                testobj.UpdateTestResult(TestResult.ADDITIONAL_INFO);

                            }
                            else if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_throttle_detach_NAK_GP_10, "N" + pass);

                                testobj.UpdateTestResult(TestResult.ADDITIONAL_INFO);

                            }
                            else if (QIHelper.mppFODOffset == 148 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_throttle_detach_NAK_GP_15, "N" + pass);

                                testobj.UpdateTestResult(TestResult.ADDITIONAL_INFO);

                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 5)
                            {
                                // Offsets 414 and 622 expect a PLAX or NAK, so its absence records
                                // "N,Fail" and the result FAIL.
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_pass_fail, "N" + fail);

                                testobj.UpdateTestResult(TestResult.FAIL);

                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_GP_10_pass_fail, "N" + fail);

                                testobj.UpdateTestResult(TestResult.FAIL);

                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_readytoPLAXresponse_pass_fail, "N" + fail);

                                testobj.UpdateTestResult(TestResult.FAIL);

                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_Phase_parameters_overshoot_pass_fail, "N" + fail);

                                testobj.UpdateTestResult(TestResult.FAIL);

                            }
                            // Description reports the configured offset, for example "offset value
                            // 414mW".
                            testobj.UpdateTestDesc(string.Format("Detach or NAK response for PLAX packet was not observed for the offset value {0}mW", QIHelper.mppFODOffset));
                        }
                        else
                        {
                            // "Y" outcome: a PLAX message or a NAK was seen. The grading is
                            // inverted, so offsets 116 and 148 fail and 414 and 622 pass; for
                            // example, offset 414 with power 5 gives "Y,Pass" under the
                            // PLA_Timeout key.
                            if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_throttle_detach_NAK_GP_5, "Y" + fail);

                                testobj.UpdateTestResult(TestResult.FAIL);

                            }
                            else if (QIHelper.mppFODOffset == 116 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_throttle_detach_NAK_GP_10, "Y" + fail);

                                testobj.UpdateTestResult(TestResult.FAIL);

                            }
                            else if (QIHelper.mppFODOffset == 148 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_throttle_detach_NAK_GP_15, "Y" + fail);

                                testobj.UpdateTestResult(TestResult.FAIL);

                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 5)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_pass_fail, "Y" + pass);

                                testobj.UpdateTestResult(TestResult.ADDITIONAL_INFO);

                            }
                            else if (QIHelper.mppFODOffset == 414 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_GP_10_pass_fail, "Y" + pass);

                                testobj.UpdateTestResult(TestResult.ADDITIONAL_INFO);

                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 10)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_readytoPLAXresponse_pass_fail, "Y" + pass);

                                testobj.UpdateTestResult(TestResult.ADDITIONAL_INFO);

                            }
                            else if (QIHelper.mppFODOffset == 622 && QIHelper.mppGuranteedPower == 15)
                            {
                                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_Phase_parameters_overshoot_pass_fail, "Y" + pass);

                                testobj.UpdateTestResult(TestResult.ADDITIONAL_INFO);

                            }
                            // Same description form as the "N" branch, stating that the response
                            // was observed.
                            testobj.UpdateTestDesc(string.Format("Detach or NAK response for PLAX packet was observed for the offset value {0}mW", QIHelper.mppFODOffset));

                        }
                    }
                    else
                    {
                            // Without the 4097 assertion, the PLAX/NAK outcome cannot be graded.
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("offset not found, verify setup and rerun");
                    }
                  
                    
                }
               else
                {
                    // No 360 kHz phase means none of the XCE, PLA, power or offset checks ran.
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("360kHz PTphase sequence was not found, verify setup and rerun");
                }
                // Runs in both branches, after the grading fields are added; NA goes only to GP
                // keys other than the configured power, so it does not collide with the
                // received-power field written above.
                Update_Plugfest2Fields_NA();
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, "Guaranteed_Load_Power_10W_0_0 --> ValidateSubtest()" + ex); }

            // Outcome is carried by testobj and MppReportDataFields.
            return iRValue;

        }
        /// <summary>
        /// Walks the PLA packets in order and requires an ACK to each; the flag passed in is only
        /// the starting value, so an empty list returns it unchanged and adds no field.
        /// </summary>
        private bool VerifyPLAResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsPLAresponseFound, List<QIMsg> msgList_PLA)
        {
            if (msgList_PLA != null)
            {
                foreach (QIMsg qiMsg_PLA in msgList_PLA)
                {
                    // Response is searched for only among the 360 kHz phase messages.
                    QIMsg qMsgResp = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, qiMsg_PLA, MsgDecodedEnum.Current_RespPacketRev);
                    if (qMsgResp != null)
                    {
                        if (qMsgResp.msgType == MsgType.ACK)
                        {
                            IsPLAresponseFound = true;

                        }
                        else
                        {
                            // First non-ACK response ends the walk and records its message type,
                            // for example "NAK,FAIL"; the flag is then false, so the PASS entry
                            // below is not added and the key is written once.
                            IsPLAresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_number_of_PT_phase_FOD_events_pass_fail, string.Format("{0},FAIL", qMsgResp.msgType));
                            break;
                        }

                    }
                    else
                    {
                        // A PLA packet with no response marks the test Error, with its start time
                        // in the description, and adds no report field.
                        IsPLAresponseFound = false;
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Response message was not found for PLA packet at " + StaticHelpers.FormatTime(qiMsg_PLA.dStartTime, Units.FmtIEC) + ", verify sequence and rerun");
                        break;
                    }
                }
                // Only reached as true when every PLA packet drew an ACK.
                if (IsPLAresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_number_of_PT_phase_FOD_events_pass_fail, "ACK,PASS");
            }
            return IsPLAresponseFound;
        }
        /// <summary>
        /// Same walk as VerifyPLAResponse, applied to Extended_Control_Error packets and writing
        /// the PT-phase FOD count load-sense key instead.
        /// </summary>
        private bool VerifyXCEResponse(QITestResult testobj, QIPhaseControl qIPhase_PT360, bool IsXCEresponseFound, List<QIMsg> msgList_XCE)
        {
            if (msgList_XCE != null)
            {
                foreach (QIMsg qiMsg_XCE in msgList_XCE)
                {
                    // Response is searched for only among the 360 kHz phase messages.
                    QIMsg qMsgResp = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PT360.qIMsgs, qiMsg_XCE, MsgDecodedEnum.Current_RespPacketRev);
                    if (qMsgResp != null)
                    {
                        if (qMsgResp.msgType == MsgType.ACK)
                        {
                            IsXCEresponseFound = true;

                        }
                        else
                        {
                            // First non-ACK response ends the walk and records its type with
                            // ",FAIL"; the false flag prevents a second Add of the same key.
                            IsXCEresponseFound = false;
                            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_PT_Phase_FOD_count_Load_Sense, string.Format("{0},FAIL", qMsgResp.msgType));
                            break;
                        }

                    }
                    else
                    {
                        // A missing response marks the test Error and adds no report field.
                        IsXCEresponseFound = false;
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Response message was not found for XCE packet at " + StaticHelpers.FormatTime(qiMsg_XCE.dStartTime, Units.FmtIEC) + ", verify sequence and rerun");
                        break;
                    }
                }

                // Written only when every XCE packet drew an ACK; an empty list leaves the field
                // absent.
                if (IsXCEresponseFound)
                    QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_PT_Phase_FOD_count_Load_Sense, "ACK,PASS");
            }

            return IsXCEresponseFound;
        }
        /// <summary>
        /// Fills "NA" into report columns this run does not produce; it uses Dictionary.Add, so it
        /// relies on ValidateSubtest's reset and on none of these keys already being present.
        /// </summary>
        public void Update_Plugfest2Fields_NA()
        {
            // Only the configured power's received-power key is left to the grading above; with a
            // power outside 5, 10 and 15, all three get NA.
            if (QIHelper.mppGuranteedPower != 5)
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_GP_5_pass_fail, "NA");
            if (QIHelper.mppGuranteedPower != 10)
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_GP_10_pass_fail, "NA");
            if (QIHelper.mppGuranteedPower != 15)
                QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_GP_15_pass_fail, "NA");
            // These keys are written unconditionally on every call, so a second call on the same
            // dictionary throws on the first duplicate.
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_Default_Load_Guaranteed_Power, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_Default_Load_Guaranteed_Power_validation, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_Default_load_pass_fail, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_PT_Phase_FOD_count_Load_Sense_3, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_PT_Phase_FOD_count_GP_5, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_PT_Phase_FOD_count_GP_10, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_PT_Phase_FOD_count_GP_15, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_readytoPLAX_GP_10, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_GP_5, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_offset_PLAX_ACK_Response_GP_15, "NA");
            QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_FOD_Throttling_Power_Disconnection_overshoot_GP_15, "NA");
        }

    }
}
