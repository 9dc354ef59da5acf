/*
 * Validates, from a captured Qi message log, that a PRx that has entered cloak resends REPORT[PRx
 * ID] and then leaves cloak. The constructor reads whether the PRx supports cloak and builds a map
 * from cloak reason code to whether the self-declared supported reasons list that reason.
 * ExecuteTestcase runs the tester scenario and stores the captured messages in one validation
 * helper. ValidateSubTest then walks the log in a fixed order: ping assertions, power transfer,
 * cloak entry, two REPORT packets and the gap between them, ACK, GET[PTx XID], the PTx XID and
 * power transfer again. START_INDEX is a shared cursor that each stage moves forward, so each
 * stage only searches after the previous stage's match.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    /// <summary>
    /// All work is gated on PRx_SUPPORT_CLOAK; when it is false, ExecuteTestcase captures nothing
    /// and ValidateTest leaves the result untouched.
    /// </summary>
    public class MPP_PRX_CPX_CLOAK_EXIT_RETRY : TCExecutionAbstract
    {
        #region Variables and Objects
        /// <summary>
        /// Reason names read from the self-declaration. The constructor matches them by exact
        /// string equality against the CloakReasons Description texts.
        /// </summary>
        private List<string> supportedReasons;
        /// <summary>
        /// Numeric values are the reason codes decoded from a cloak entry packet and the keys of
        /// prxCloak_Reason_support_dictionary. The Description texts must match the self-declared
        /// names exactly for a reason to count as supported.
        /// </summary>
        public enum CloakReasons
        {
            [Description("Generic")]
            Generic = 0,

            [Description("Forced")]
            Forced = 1,

            [Description("ThermallyConstrained")]
            ThermallyConstrained = 2,

            [Description("InsufficientPower")]
            InsufficientPower = 3,

            [Description("CoexMitigation")]
            CoexMitigation = 4,

            [Description("EndOfCharge")]
            EndOfCharge = 5,

            [Description("PTxInitiated")]
            PTxInitiated = 6,

            [Description("ForeignObjectDetection")]
            ForeignObjectDetection = 7
        }
        /// <summary>
        /// itest1 holds the pre-cloak power transfer and cloak entry checks. itest2 holds the
        /// REPORT retry, ACK, XID and post-cloak power transfer checks. ValidateSubTest's finally
        /// block merges both into the main result.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx cloak entry", 1);
        QITestResult itest2 = new QITestResult("Verify PRx resending REPORT PRx ID after tresponsetimeout", 2);
        /// <summary>
        /// START_INDEX is the exclusive lower bound and STOP_INDEX the inclusive upper bound for
        /// message searches. ValidateSubTest replaces both initial values before any search runs.
        /// </summary>
        private int START_INDEX = 0, STOP_INDEX = -1;
        public bool PRx_SUPPORT_CLOAK = false;
        /// <summary>
        /// Maps each reason code to whether it is self-declared. Verify_cloak_entry treats codes
        /// missing from the map, for example 9, as unsupported.
        /// </summary>
        private Dictionary<int, bool> prxCloak_Reason_support_dictionary = new Dictionary<int, bool>();


        #endregion Variables and Objects

        #region Constructors

        public MPP_PRX_CPX_CLOAK_EXIT_RETRY()
        {
            this.ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this.qIvalidationhelpers = new List<QIvalidationhelper>();
            // Cloak support is read once here and gates both ExecuteTestcase and ValidateTest.
            this.PRx_SUPPORT_CLOAK = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS();
            QIHelper.isUserNotifyMandatory = true;
            // supportedReasons must be non-null, because Contains is called on it directly in the
            // initializer below.
            supportedReasons = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.SupportedCloakReasons);
            // Keys mirror the CloakReasons values. A decoded reason 2 therefore looks up whether
            // "ThermallyConstrained" appears in the self-declared list.
            prxCloak_Reason_support_dictionary = new Dictionary<int, bool>
            {
                {0, supportedReasons.Contains(EnumHelper.GetEnumDescription(CloakReasons.Generic,true)) },
                {1, supportedReasons.Contains(EnumHelper.GetEnumDescription(CloakReasons.Forced,true)) },
                {2, supportedReasons.Contains(EnumHelper.GetEnumDescription(CloakReasons.ThermallyConstrained,true)) },
                { 3, supportedReasons.Contains(EnumHelper.GetEnumDescription(CloakReasons.InsufficientPower,true)) },
                {4, supportedReasons.Contains(EnumHelper.GetEnumDescription(CloakReasons.CoexMitigation,true)) },
                { 5, supportedReasons.Contains(EnumHelper.GetEnumDescription(CloakReasons.EndOfCharge,true)) },
                { 6, supportedReasons.Contains(EnumHelper.GetEnumDescription(CloakReasons.PTxInitiated,true)) },
                { 7, supportedReasons.Contains(EnumHelper.GetEnumDescription(CloakReasons.ForeignObjectDetection,true)) }
            };
        }
        #endregion Constructors

        #region Methods

        public override void PreExecutionCheck()
        {
        }
        public override bool ExecuteTestcase()
        {
            var b_RetVal = false;
            if (this.PRx_SUPPORT_CLOAK)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // The wait scales with the number of selected test cases; with three selected
                // cases the wait is three times the per-case cloak time.
                var idleTimeOut_pt = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_CLOAK_PRx_Initiated * MPP_Helper.noOfTestCaseSel;
                var coilType = CoilType.MPPPTU09_Cmax;
                // The tester's cloak enter/exit timing is configured before the test case starts,
                // so the scenario runs with the configured wait.
                ObjComm.objTester.ObjTesterAPI.ConfigCloakEnterExitInSec(AppController.projectConfiguration.TesterConfigurationModel.prxCloakWaitTime);
                ObjComm.startTestCase_MPP((int)MPP_TestMode.TestMode3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_CLOAK_EXIT_RETRY, false, 0);
                // Blocks until messages arrive or the scaled wait elapses. The captured messages
                // are then wrapped in a single helper, and ValidateTest reads only that one.
                ObjComm.waitforvalidMsgs(10, idleTimeOut_pt, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                                                  ComplianceSubtestEnum.MPP_PRX_CPX_CLOAK_EXIT_RETRY,
                                                                  coilType));
                // The service is stopped only after the capture has been copied into the helper.
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            return b_RetVal;
        }
        
        public override bool PreValidationCheck()
        {
            bool b_RetVal = true;
            return b_RetVal;
        }
        
        public override bool ValidateTest()
        {
            bool b_RetVal = false;
            if (this.PRx_SUPPORT_CLOAK)
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first helper is validated. ValidateSubTest writes the merged
                    // sub-results into TestResultObject, and that result is then re-applied as the
                    // overall result.
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // An empty list means no capture was stored, so the result is INCOMPLETE
                    // rather than FAIL.
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }

            return b_RetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b_RetVal = false;
            try
            {
                // Stages run in order, and each runs only when the previous stage found its
                // message. A missing ping, power transfer or cloak entry leaves itest2 INCOMPLETE
                // rather than FAIL.
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // Every later search is bounded by the test stop index taken from the capture.
                this.STOP_INDEX = QiPktData.tcParams.TestStopInd;
                if (_128kHzAssertion != null)
                {
                    this.START_INDEX = _128kHzAssertion.iMsgInd;
                    if (_360kHzAssertion != null)
                    {
                        // The 360 kHz index overrides the 128 kHz one, so all later searches start
                        // after the 360 kHz ping.
                        this.START_INDEX = _360kHzAssertion.iMsgInd;
                        // false selects the pre-cloak branch. That branch records into itest1 and
                        // moves START_INDEX to the power transfer message, so cloak entry must
                        // come after it.
                        var isptphasedone_before_cloak = Verify_pt_phase(QiPktData, false);
                        if (isptphasedone_before_cloak)
                        {
                            var iscloaksend = Verify_cloak_entry(QiPktData);
                            if (iscloaksend)
                            {
                                Verify_report_resending(QiPktData);
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                            }
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc($"[INC]:Couldn't capture Ping detected assertion message for 360kHz");
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc($"[INC]:Couldn't capture Ping detected assertion message for 128kHz");
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            catch (Exception e)
            {
                // Exceptions, for example a missing decoded element, are only logged. The finally
                // block still publishes whatever itest1 and itest2 hold at that point.
                FWAppObj.FWHost.WriteToDebugLogger(debugType: DebugModeType.RESULTS, debugstring: testCase.TestId + $" --> ValidateSubTest()" + e);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2 });
            }
            return b_RetVal;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        /// <summary>
        /// true if PRX enters power transfer phase
        /// False if PRX doesnt enter power transfer phase
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool Verify_pt_phase(QIvalidationhelper QiPktData, bool isPTPhaseAfterCloak)
        {
            bool b_RetVal = false;
            string AssertionPattern = "";
            // Takes the first message after START_INDEX and up to STOP_INDEX that is a generic
            // assertion or a power transfer assertion. List.Find returns null when no message
            // qualifies.
            var Ptphaseind = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && (x.msgType == MsgType.ASSERTION || x.msgType == MsgType.POWERTRANSFERPHASE_ASSERT));
            if (Ptphaseind != null)
            {
                b_RetVal = true;
                // In the post-cloak branch the cursor is left where it is, because no stage
                // searches after this one.
                if (isPTPhaseAfterCloak)
                {
                    itest2.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    itest2.UpdateTestDesc($"PRx entered power transfer phase after cloak phase at {Ptphaseind.dStartTime}s");
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, Ptphaseind);
                }
                else
                {
                    START_INDEX = Ptphaseind.iMsgInd;
                    itest1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    itest1.UpdateTestDesc($"PRx entered power transfer phase at {Ptphaseind.dStartTime}s");
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, Ptphaseind);
                }
            }
            else
            {
                if (isPTPhaseAfterCloak)
                {
                    itest2.UpdateTestResult(AppFrameWork.TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc($"[INC]: PRx did not enter power transfer phase after cloak phase");
                }
                else
                {
                    itest1.UpdateTestResult(AppFrameWork.TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc($"[INC]: PRx did not enter power transfer phase");
                }
            }
            return b_RetVal;
        }
        /// <summary>
        /// true if Prx sends cloak reason code and matches  with supported reasons
        /// False if PRX doesnt sends cloak reason code or didnt match with supported reasons
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool Verify_cloak_entry(QIvalidationhelper QiPktData)
        {
            // Collects every cloak entry assertion in the window, not just the first, since the
            // retry scenario expects more than one.
            List<QIMsg> cloakindarr = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && x.msgType == MsgType.CLOAK_ASSERTION && x.msgCategory == MsgCategory.MSG_QI_PRX_CLOAK_ENTRY);
            // A PASS requires more than one cloak entry. A single entry is reported as INCOMPLETE
            // even when its reason is supported.
            if (cloakindarr.Count > 1)
            {
                bool cloakDetected = false;
               
                // One packet with a self-declared reason is enough. Reasons 9, 9, 3 pass when
                // InsufficientPower is declared.
                foreach (var item in cloakindarr)
                {
                    int cloakReason = (int)ObjComm.obj_MPPhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Cloak_Reason).DecodedVal;
                    if (prxCloak_Reason_support_dictionary.ContainsKey(cloakReason) && prxCloak_Reason_support_dictionary[cloakReason])
                    {
                        cloakDetected = true;
                        break;
                    }
                }
                if (cloakDetected)
                {
                    // The cursor moves to the last cloak entry, so the REPORT search starts after
                    // all of them. The reported time and mapping still use the first entry.
                    START_INDEX = cloakindarr.Last().iMsgInd;
                    itest1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    itest1.UpdateTestDesc($"PRx entered cloak phase at {cloakindarr.First().dStartTime}s");
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cloakindarr.First());
                    return true;
                }
                else
                {
                    itest1.UpdateTestResult(AppFrameWork.TestResult.INCOMPLETE);
                    // Count is at least two here, so FirstOrDefault and LastOrDefault are
                    // non-null. The mapping spans from the first entry's start to the last entry's
                    // stop.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cloakindarr.FirstOrDefault().GlobalPktIndex, cloakindarr.FirstOrDefault().dStartTime, cloakindarr.LastOrDefault().dStopTime, "[INC]: PRx cloak reason codes do not match configured supported reasons in self-declaration");
                    return false;
                }
            }
            else
            {
                itest1.UpdateTestResult(AppFrameWork.TestResult.INCOMPLETE);
                if (cloakindarr.Count == 1)
                {
                    // The decoded value is cast to int for the lookup. Codes outside 0 to 7 take
                    // the else branch and are printed as raw numbers.
                    int cloakReason = (int)ObjComm.obj_MPPhelper.GetQIdecodedElement(cloakindarr[0].iMsgElements, MsgDecodedEnum.Cloak_Reason).DecodedVal;
                    if (prxCloak_Reason_support_dictionary.ContainsKey(cloakReason) && prxCloak_Reason_support_dictionary[cloakReason])
                    {
                        string reasonDescription = GetReasonDescription(cloakReason);
                        itest1.UpdateTestDesc($"[INC]: Only one cloak with reason as {reasonDescription} at {cloakindarr.First().dStartTime}s");
                    }
                    else
                    {
                        itest1.UpdateTestDesc($"[INC]: Only one cloak found but with ({cloakReason}) cloak reason at {cloakindarr.First().dStartTime}s");
                    }
                }
                else
                {
                    itest1.UpdateTestDesc($"[INC]: PRx did not initiate cloak");
                }
                return false;
            }
        }
        /// <summary>
        /// Produces display labels only. They differ from the Description texts (for example
        /// "Thermally constrained"), so they are never used for matching. Codes outside the enum,
        /// such as 12, return "unknown (12)".
        /// </summary>
        private string GetReasonDescription(int reasonCode)
        {
            switch ((CloakReasons)reasonCode)
            {
                case CloakReasons.Generic:
                    return "Generic";
                case CloakReasons.Forced:
                    return "Forced";
                case CloakReasons.ThermallyConstrained:
                    return "Thermally constrained";
                case CloakReasons.InsufficientPower:
                    return "Insufficient Power";
                case CloakReasons.CoexMitigation:
                    return "Coex Mitigation";
                case CloakReasons.EndOfCharge:
                    return "End of Charge";
                case CloakReasons.PTxInitiated:
                    return "PTx initiated";
                case CloakReasons.ForeignObjectDetection:
                    return "Foreign Object Detection";
                default:
                    return $"unknown ({reasonCode})";
            }
        }
        /// <summary>
        /// Will again send report prxid in case PTX doesnt send xid or xid type doesnt match with SDF supported XIDS
        /// Cloak exit condition- Received type-2 XID(same GroupTypeSystemType&Version ) from PTx again in case PTx doesnt respond to the prx prxid reports
        /// checking retry time for PRU by received prx report 
        /// </summary>
        /// <param name="QiPktData"></param>
        public void Verify_report_resending(QIvalidationhelper QiPktData)
        {
            // Looks up a REPORT[PRx ID] between START_INDEX and STOP_INDEX in the full message
            // collection. The rules for the sequence argument and the category match are applied
            // inside GetExpectedQIMessage.
            var report_pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(pktcollection: QiPktData.allmgs,
                    msg_type: MsgType.REPORT_PRxID,
                    msgDecodedEnum: MsgDecodedEnum.Identifier,
                    searchforsequence: 2,
                    msgElement: out _,
                    iStart: START_INDEX,
                    iStop: STOP_INDEX,
                    isStrinCompare: false,
                    eMsgCategory: MsgCategory.QI_REPORT_PRXID);
            if (report_pkt != null)
            {
                // The identifier is decoded now so it can be compared with the second report's
                // identifier.
                var rep = ObjComm.obj_MPPhelper.GetQIdecodedElement((List<QIMsgElement>)report_pkt.iMsgElements, CommonHelper.GetMsgDecodedEnumForReport_Identifier()).DecodedVal;
                START_INDEX = report_pkt.iMsgInd;
                itest2.UpdateTestDesc($"First REPORT[PRx ID]: {report_pkt.dStartTime}s, ID: {rep}");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, report_pkt);
                // Takes the very next captured message after the first report, with no type filter
                // and no STOP_INDEX bound. Any other message sent in between is therefore reported
                // as a FAIL further down.
                var secondRepPkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX);
                // A missing message, or one with category OTHERS, counts as no follow-up and fails
                // the retry check.
                if (secondRepPkt != null && secondRepPkt.msgCategory != MsgCategory.OTHERS)
                {
                    if (secondRepPkt.msgType == MsgType.REPORT_PRxID)
                    {
                        var rep_2 = ObjComm.obj_MPPhelper.GetQIdecodedElement((List<QIMsgElement>)secondRepPkt.iMsgElements, CommonHelper.GetMsgDecodedEnumForReport_Identifier()).DecodedVal;
                        START_INDEX = secondRepPkt.iMsgInd;
                        itest2.UpdateTestDesc($"Second REPORT[PRx ID]: {secondRepPkt.dStartTime}s, ID: {rep_2}");
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, secondRepPkt);
                        // The gap runs from the end of the first report to the start of the
                        // second, in seconds. A stop at 10.200 s and a start at 10.212 s give
                        // 0.012 s, which is 12 ms; that is below the 15 ms limit and fails.
                        double tMeasured = (double)((secondRepPkt.dStartTime - report_pkt.dStopTime));
                        string FAILSUMMARY = "";
                        if (tMeasured < 0.015)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            FAILSUMMARY = "[FAIL]: ";
                        }
                        itest2.UpdateTestDesc($"{FAILSUMMARY}tresponsetimeout, obtained: {tMeasured * 1000}ms, limit[≥ {15}]ms");
                        // The measurement is stored in milliseconds, which matches the Milli
                        // prefix passed alongside it.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(m_MeasurementType: MeasurementType_TPT.PRU06_t_MIN,
                                                                                            startTime: report_pkt.dStopTime,
                                                                                            m_measurement: tMeasured * 1000,
                                                                                            mesrUnit: Measurement_Unit.Second,
                                                                                            unitprefix: Measurement_Unit_Prefix.Milli));
                        // An ID mismatch fails independently of the timing check. The sequence
                        // continues to the ACK lookup in either case.
                        if (rep != rep_2)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("[FAIL]: IDs are different in REPORT packets sent");
                        }
                        else
                        {
                            itest2.UpdateTestDesc($"IDs are same in REPORT packets sent");
                        }
                        // The ACK is looked up as the reply to the second report, not the first.
                        QIMsg ack_pkt = ObjComm.obj_MPPhelper.GetQImessageResponse(pktcollection: QiPktData.allmgs,
                                   QImessage: secondRepPkt,
                                   msgElement: null,
                                   null,
                                   responseType: MsgType.ACK, isprx: true);
                        if (ack_pkt != null)
                        {
                            START_INDEX = ack_pkt.iMsgInd;
                            itest2.UpdateTestDesc($"ACK: {ack_pkt.dStartTime}s");
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ack_pkt);
                            // Cloak exit is checked only once the second report has been
                            // acknowledged. START_INDEX now points at the ACK.
                            Verify_cloak_exit(QiPktData);
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc($"[FAIL]: ACK response for second REPORT was not found");
                        }

                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc($"[FAIL]: PRx sent  {secondRepPkt.msgType.ToString()} after first REPORT[PRx ID] packet at {secondRepPkt.dStartTime}s");
                    }
                }
                else
                {
                    // Reports the first report's message index rather than a time, and maps the
                    // result to that packet.
                    itest2.UpdateTestDesc($"{report_pkt.msgType.ToString()} response is missing at {report_pkt.iMsgInd}");
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, report_pkt);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc($"[FAIL]: PRx did not send first REPORT[PRx ID] packet");
            }
        }
        /// <summary>
        /// Verifies GET[PTx XID], the PTx XID response and the return to power transfer phase after cloak
        /// </summary>
        /// <param name="QiPktData"></param>
        public void Verify_cloak_exit(QIvalidationhelper QiPktData)
        {
            // GET[PTx XID] is searched after the ACK. The sequence argument here is 0, unlike the
            // REPORT lookup.
            var getxid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(pktcollection: QiPktData.allmgs,
                    msg_type: MsgType.GETXID,
                    msgDecodedEnum: MsgDecodedEnum.Recipient,
                    searchforsequence: 0,
                    msgElement: out _,
                    iStart: START_INDEX,
                    iStop: STOP_INDEX,
                    isStrinCompare: false,
                    eMsgCategory: MsgCategory.QI_GET_PTX_XID);

            if (getxid != null)
            {
                START_INDEX = getxid.iMsgInd;
                itest2.UpdateTestDesc($"GET[Ptx XID]: {getxid.dStartTime}s");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, getxid);
                // The PTx XID must follow the GET request within STOP_INDEX; the first
                // Extended_Identification after it is taken.
                QIMsg ptxXID = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && x.msgType == MsgType.Extended_Identification);
                if (ptxXID != null)
                {
                    START_INDEX = ptxXID.iMsgInd;
                    itest2.UpdateTestDesc($"Ptx XID: {ptxXID.dStartTime}s");
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ptxXID);
                    // true selects the post-cloak branch. That branch writes PASS or INCOMPLETE
                    // into itest2 and leaves the cursor unchanged.
                    bool isptphasedone = Verify_pt_phase(QiPktData, true);
                    // When power transfer does not resume, Verify_pt_phase sets itest2 to
                    // INCOMPLETE. An earlier FAIL from the timing or ID check is kept, because
                    // UpdateTestResult never changes a FAIL.
                    if (isptphasedone)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                    }

                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc($"[FAIL]: PTx did not respond with XID packet");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc($"[FAIL]: PRx did not send GET[PTx XID] packet");
            }
        }
        #endregion Methods
    }
}
