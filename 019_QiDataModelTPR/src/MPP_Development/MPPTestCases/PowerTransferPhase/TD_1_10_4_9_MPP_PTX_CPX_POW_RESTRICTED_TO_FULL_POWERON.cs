/*
 * Runs one MPP power-transfer test on the tester and then grades the captured Qi traffic into a
 * series of sub-results. ExecuteTestcase opens the service, drives the tester through start,
 * loading and a coil move, waits for messages and stores them as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest hands the first stored helper to ValidateSubtest, which finds
 * phases and packets in a fixed order: two identification phases, a power-signal removal and
 * re-ping, power transfer, control-error timing, renegotiation, the TPR exchange, the
 * power-reduction path and the Uro level. Each check adds a QITestResult to the case's result
 * object, and most later checks only run when the objects they search from were found.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, because both
    /// read TestId or TestResultObject from it without a null check.
    /// </summary>
    public class TD_1_10_4_9_MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWERON : iTestCase
    {

        #region fields
        /// <summary>
        /// Every tester and analysis call in this class goes through this object. The ObjComm
        /// property reads and writes this same field, so replacing it through the setter redirects
        /// all later calls.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing store for testCase. It stays null until the framework assigns it.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one captured message set per selected ExecuteTestcase run. ValidateTest only reads
        /// element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region constructors
        public TD_1_10_4_9_MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWERON()
        {
            // Fetches the comm object at construction, so an instance works without ObjComm being
            // set. The false argument is passed through as given.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty, so ValidateTest can tell a case that captured nothing (Count 0) from
            // one that captured data.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// used for providing the current testcase details.
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                // Assigning a new testCase does not clear qIvalidationhelpers, so data captured in
                // an earlier run stays with the instance.
                testObj = value;
            }
        }
        /// <summary>
        /// Used to get the Tester Comm object for Shared Module TestRuns.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Replacing this list changes what ValidateTest grades. Assigning null would make
        /// ValidateTest throw on Count.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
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
        #endregion

        #region Methods

        /// <summary>
        /// Used for executing the current testCase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Never reassigned, so ExecuteTestcase returns false on every path. The outcome is
            // carried by qIvalidationhelpers and later by ValidateTest.
            bool flag = false;

            //Process the Test case only if it is Selected
            ObjComm.Start_Service(testCase.TestId, null, false, MPPCapabilityTypes.ASK_ASK_BPP_ALA);
            // Start_Service runs before this check and Stop_Service runs after the block. The
            // service is therefore opened and closed even for an unselected case; only the capture
            // steps are skipped.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                #region Loading
                //start the testcase to QACM.
                CoilType liCoilType = CoilType.VH;
                // liCoilType is reused for the move step and for tagging the captured helper, so
                // changing it changes all three together. The Loading step below uses LH
                // explicitly. The 9 and the two true flags are passed as given.
                ObjComm.startTestCase_MPP(9, liCoilType, MPP_TestCase_Phase.MPP_TestCase, true, true);

                //Load the configured Qi-RPP
                ObjComm.Pol_UserInteractions(TestAction.Loading, CoilType.LH, true, true);

                // Move to VH coil 
                ObjComm.Pol_UserInteractions(TestAction.MovePTU, liCoilType, true, true);
                //wait for all messages capture
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //Process and Store the data
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Automated, liCoilType));
                #endregion
            }
            // Runs whether or not the case was selected, pairing with the Start_Service call made
            // before the selection check.
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return flag;
         }

        /// <summary>
        /// Used for validating the current testCase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            // Not changed, so ValidateTest returns false. The verdict is written into
            // testCase.TestResultObject instead.
            bool flag = false;
            // Count 0 means ExecuteTestcase stored nothing, either because the case was not
            // selected or because it has not run. This is reported as Error rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is graded. Extra entries appended by repeated
                // runs on the same instance are ignored.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubtest has added all its sub-results, passes the result object's
                // own current TestResult back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                // Sets the description that accompanies the Error entry when no capture exists.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return flag;
        }
        /// <summary>
        /// Fills testobj with sub-results read from one captured data set and returns false. Any
        /// exception thrown along the way is logged, and the entries added before it remain.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;

            // All sub-results are created up front with a description and an integer that is
            // passed as given. Only those reached by the branches below are added to testobj, so
            // an early missing packet leaves later entries out of the report entirely.
            QITestResult idconfig_360kHz = new QITestResult("TD_1_10_4_9 : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult idconfig_128KHz = new QITestResult("TD_1_10_4_9 : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult Pow_sig_removal_360 = new QITestResult("TD_1_10_4_9 : Verify PTX remove power signal and reping at 360KHz", 2);
            QITestResult pwrtfr = new QITestResult("TD_1_10_4_9 : Verify power transfer phase", 3);
            QITestResult tresponse = new QITestResult("TD_1_10_4_9 : Verify tresponse", 3);
            // targetreach, tresponse, negotiate_renego, pltr, pow and Uro_ext_result are only
            // added once the power transfer phase, its load-ramp end and the XceIdeal assertion
            // have all been found.
            QITestResult targetreach = new QITestResult("TD_1_10_4_9 : Verify target load", 7);
            QITestResult negotiate_renego = new QITestResult("TD_1_10_4_9 : Verify FSK pattern and renego packet", 4);
            QITestResult pltr = new QITestResult("TD_1_10_4_9 : Verify TPR packet and it's response", 5);
            QITestResult pow = new QITestResult("TD_1_10_4_9 : Verify power signal removal", 6);
            QITestResult Uro_ext_result = new QITestResult("TD_1_10_4_9 : Verify Uro expected to remain above 7V (pk-pk)", 6);

            // An exception here, for example from First() or Last() on an empty message list, is
            // caught at the bottom and only logged.
            try
            {
                // With no phases captured nothing can be located, so the else branch adds a single
                // Error entry on idconfig_360kHz.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    #region Subtest1[TD_1_10_4_9 : Verify ID and XID packets at 128kHz sequence]
                    // This initial value is overwritten below before it is used.
                    int qIPhase_ID_360 = 0;

                    // Get the Power transfer phase
                    QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.CE_Assertion);

                    // If no power transfer phase was found, the index of the last captured phase
                    // becomes the upper bound for the identification search.
                    int ptPhase_index = PT_Phase_1 != null ? PT_Phase_1.index : QiPktData.QIPhaseControl.Last().index;
                    // Picks the latest identification/configuration phase that holds an XID packet
                    // at or before that bound. Example: phases 2 and 5 are identification phases
                    // with XID and phase 8 is power transfer. This finds phase 5, and the search
                    // below finds phase 2, so phase 2 is graded first and phase 5 second.
                    var qIPhase_ID_128 = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);
                    // Holds that phase's index, or the last phase index when none was found. It is
                    // the strict upper bound for the earlier identification phase searched next.
                    // When no phase was found, that search is no longer limited to phases before
                    // power transfer.
                    qIPhase_ID_360 = qIPhase_ID_128 != null ? qIPhase_ID_128.index : QiPktData.QIPhaseControl.Last().index;
                    //Find the  128kHz sequence starting index
                    var id_phase = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);
                    //sometimes due to the change of deployment message, qi controller is sending extended ID, which causes the confusion in selecting the id phase
                    if (id_phase == null)
                    {
                        // With a single XID-bearing identification phase, the strict less-than
                        // search finds nothing. That one phase is then graded by the first
                        // identification subtest.
                        id_phase = qIPhase_ID_128;
                        // Clearing this sends the second identification subtest into its
                        // phase-not-found branch, so the single phase is not graded twice.
                        qIPhase_ID_128 = null;
                    }

                    // Null only when no XID-bearing identification phase was found. In that case
                    // one Error entry is added and the power-signal removal check is skipped.
                    if (id_phase != null)
                    {
                        //Get expected ID packet and its response from 128k
                        var id_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_phase.qIMsgs, MsgType.Identification, MsgDecodedEnum.Manufacturer_Infomration_Code, -1);
                        // A missing ID packet gives Error, and the XID packet is then not
                        // searched.
                        if (id_msg != null)
                        {
                            // Verify ID msgs
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(idconfig_360kHz, id_msg, 2, 0, -1, 1, -1, -1);

                            // Verify XID msgs
                            var xid_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Restricted, 1);
                            // The XID verification writes into the same result object as the ID
                            // verification, so both feed one report entry.
                            if (xid_msg != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(idconfig_360kHz, xid_msg);
                            else
                            {
                                idconfig_360kHz.UpdateTestResult(TestResult.Error);
                                idconfig_360kHz.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            idconfig_360kHz.UpdateTestResult(TestResult.Error);
                            idconfig_360kHz.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }

                        //Update test result with Mapping
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(idconfig_360kHz, id_phase.qIMsgs.First().GlobalPktIndex, id_phase.qIMsgs.First().dStartTime, id_phase.qIMsgs.Last().dStopTime, "");
                        // Added on both the verified path and the Error paths above.
                        testobj.AddTest(idconfig_360kHz, true);
                        #region Power signal removal with reping at 360
                        // The removal search starts at the graded identification phase index. Null
                        // means no Unknown-type phase with Power_Signal_on was found after it.
                        var remove_signal_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Unknown, id_phase.index, 0, MsgType.Power_Signal_on, 0);
                        if (remove_signal_phase != null)
                        {
                            // The re-ping must be a Select phase found from the removal phase's
                            // index. PASS needs both phases.
                            var ping_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Select, remove_signal_phase.index, 0, MsgType.Power_Signal_Off, 0);
                            if (ping_phase != null)
                            {
                                Pow_sig_removal_360.UpdateTestResult(TestResult.PASS);
                                Pow_sig_removal_360.UpdateTestDesc("PTx removed Power signal and reping at 360KHz");
                                // Maps from the removal phase's first message start to the re-ping
                                // phase's first message stop.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Pow_sig_removal_360, remove_signal_phase.qIMsgs.First().GlobalPktIndex, remove_signal_phase.qIMsgs.First().dStartTime, ping_phase.qIMsgs.First().dStopTime, "");

                            }
                            else
                            {
                                // A missing re-ping is reported as Error, not FAIL, with the
                                // description set first.
                                Pow_sig_removal_360.UpdateTestDesc("PTx is failed to reping in 360KHz, verify setup and rerun");
                                Pow_sig_removal_360.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            Pow_sig_removal_360.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            Pow_sig_removal_360.UpdateTestResult(TestResult.Error);
                        }
                        // Added on every path through the found-identification branch, whichever
                        // outcome it holds.
                        testobj.AddTest(Pow_sig_removal_360, true);

                        #endregion
                    }
                    else
                    {
                        // With no identification phase at all, the removal and re-ping entry is
                        // never added.
                        idconfig_360kHz.UpdateTestResult(TestResult.Error);
                        idconfig_360kHz.UpdateTestDesc("BSUT did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(idconfig_360kHz, true);
                    }
                    #endregion Subtest1[TD_1_10_4_9 : Verify ID and XID packets at 128kHz sequence]

                    #region Subtest2[TD_1_10_4_9 : Verify ID and XID packets at 360kHz sequence. Verify there is a minimum delay of 20ms between two consecutive capability packets.]
                    // qIPhase_ID_128 is the later identification phase, or null when the fallback
                    // above moved it into id_phase.
                    var id_phase1 = qIPhase_ID_128;
                    //This subtest execution is based on the id_phase1
                    if (id_phase1 != null)
                    {
                        //Get expected ID packet and its response from 128k
                        var id_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_phase1.qIMsgs, MsgType.Identification, MsgDecodedEnum.Manufacturer_Infomration_Code, -1);
                        // Same ID lookup and verification as the first identification subtest,
                        // applied to the later phase.
                        if (id_msg != null)
                        {
                            // Verify ID msgs
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(idconfig_128KHz, id_msg, 2, 0, -1, 1, -1, -1);

                            var xid_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_phase1.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Restricted, 1);
                            if (xid_msg != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(idconfig_128KHz, xid_msg);


                                // The Extended_Capabilities packet is looked up in this phase only
                                // after the XID packet was found. Its hold-off time element
                                // decides the entry here.
                                var ec = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(id_phase1, MsgType.Extended_Capabilities, 1);
                                if (ec != null)
                                {
                                    var iMsgElements = ec.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Control_Hold_Off_Time);
                                    // If the element is missing, neither the result nor the
                                    // description is changed here. The entry keeps what the ID and
                                    // XID verifications wrote.
                                    if (iMsgElements != null)
                                    {
                                        // Exactly 20 passes and any other value is Error. For
                                        // example, 25 gives Error with the description " PRX PCH
                                        // off value 25ms."
                                        if (iMsgElements.DecodedVal == 20)
                                            idconfig_128KHz.UpdateTestResult(TestResult.PASS);
                                        else
                                            idconfig_128KHz.UpdateTestResult(TestResult.Error);
                                        idconfig_128KHz.UpdateTestDesc(" PRX PCH off value " + iMsgElements.DecodedVal + "ms.");
                                    }
                                }
                                else
                                {
                                    idconfig_128KHz.UpdateTestResult(TestResult.Error);
                                    idconfig_128KHz.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                idconfig_128KHz.UpdateTestResult(TestResult.Error);
                                idconfig_128KHz.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            idconfig_128KHz.UpdateTestResult(TestResult.Error);
                            idconfig_128KHz.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                        // This phase was found by an XID match, so its message list is non-empty.
                        // The mapping spans its first message start to its last message stop.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(idconfig_128KHz, id_phase1.qIMsgs.First().GlobalPktIndex, id_phase1.qIMsgs.First().dStartTime, id_phase1.qIMsgs.Last().dStopTime, "");
                        // Added whichever branch above ran.
                        testobj.AddTest(idconfig_128KHz, true);

                    }
                    else
                    {
                        // Also reached when only one identification phase existed and the fallback
                        // gave it to the first subtest.
                        idconfig_128KHz.UpdateTestResult(TestResult.Error);
                        idconfig_128KHz.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(idconfig_128KHz, true);
                    }
                    #endregion Subtest2[TD_1_10_4_9 : Verify ID and XID packets at 360kHz sequence. Verify there is a minimum delay of 20ms between two consecutive capability packets.]

                    #region Subtest3[TD_1_10_4_9 : Verify power transfer phase.]
                    // Null PT_Phase_1 gives one Error entry and skips every nested timing,
                    // renegotiation, TPR, power and Uro entry.
                    if (PT_Phase_1 != null)
                    {
                        // Find the load ramp end assertion
                        var loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd
                                                            && x.msgType == MsgType.RPP_LoadRampEnd
                                                            && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);


                        // loadRampEnd is the last LoadRampEnd firmware assertion whose message
                        // index lies strictly between the first and last messages of the power
                        // transfer phase. If none exists, the Error says the target load was not
                        // reached.
                        if (loadRampEnd != null)
                        {
                            // Check for power xferStable after LoadRampEnd
                            var xceIdeal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.MPP_XceIdealAssertion);
                            // xceIdeal is the first XceIdeal assertion after loadRampEnd, searched
                            // without the phase's end as a limit. Without it, the Error says power
                            // did not stabilise.
                            if (xceIdeal != null)
                            {
                                pwrtfr.UpdateTestResult(TestResult.PASS);
                                // Maps pwrtfr to the XceIdeal assertion and puts its formatted
                                // start time in the description.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pwrtfr, xceIdeal, "Power transfer stabilized at " +
                                    StaticHelpers.FormatTime(xceIdeal.dStartTime) + ".");
                                // pwrtfr is added here as PASS. The CE-missing branch further down
                                // updates this same object to Error and adds it again.
                                testobj.AddTest(pwrtfr, true);

                                #region Subtest[Sending FSK pattern with renego response packet]

                                // Get CE before xceIdeal assertion
                                var CEpkt = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, xceIdeal);

                                // CEpkt is the control error packet the helper picks before
                                // xceIdeal. Its start time anchors the stability measurement
                                // below.
                                if (CEpkt != null)
                                {
                                    double measured_pw_at_xcev = 0.0;
                                    double measured_vrect_at_xcev = 0.0;
                                    double power_at_xcev = 0.0;
                                    double PwTimeOfStability_at_xcev = 0.0;
                                    double PwStabilityTime_at_xcev = 0.0;
                                    // The helper fills power plus the stability start time and
                                    // duration. Only these three are used below.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(CEpkt.dStartTime, out measured_pw_at_xcev, out measured_vrect_at_xcev, out power_at_xcev, out PwTimeOfStability_at_xcev, out PwStabilityTime_at_xcev);

                                    double target_load_min = 0;
                                    double target_load_max = 0;
                                    // The tolerance arguments 5 and 5 are passed as given. Only
                                    // the returned minimum is compared.
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out target_load_min, out target_load_max);
                                    // The comparison is strictly greater than. For example, if
                                    // target_load_min came back as 10.0, a measured 10.0 gives
                                    // Error and 10.1 gives PASS.
                                    targetreach.UpdateTestResult(power_at_xcev > target_load_min ? TestResult.PASS : TestResult.Error);
                                    // Maps the window from stability start to start plus duration.
                                    // The description is built from the result and the start time.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(targetreach, CEpkt.GlobalPktIndex, PwTimeOfStability_at_xcev, PwTimeOfStability_at_xcev + PwStabilityTime_at_xcev,
                                        (targetreach.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(PwTimeOfStability_at_xcev));

                                }
                                else
                                {
                                    // Without a CE packet no power reading is taken, so the entry
                                    // is Error with no mapping.
                                    targetreach.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    targetreach.UpdateTestResult(TestResult.Error);
                                }

                                // targetreach is added whether or not CEpkt was found.
                                testobj.AddTest(targetreach, true);

                                // Collects the CE assertions in the power transfer phase that come
                                // before xceIdeal by message index. These are the ones whose
                                // response times are checked.
                                var CE_assertionMsgs = PT_Phase_1.qIMsgs.FindAll(x => x.msgType == MsgType.CE_Assertion && x.iMsgInd < xceIdeal.iMsgInd);
                                if (CE_assertionMsgs.Count > 0)
                                {
                                    bool Fail = false;
                                    List<double> TResponse = new List<double>();
                                    foreach (var ce in CE_assertionMsgs)
                                    {
                                        // The helper returns an array. Element 0 of -1 means no
                                        // response was found. Element 1 of -1 leads to Error
                                        // showing element 2 as the measured time. Otherwise
                                        // element 2 is collected.
                                        var exptected_tResponse = ObjComm.obj_MPPhelper.Verify_tResponse_XCE_HANDLING(PT_Phase_1.qIMsgs, ce, false);

                                        if (exptected_tResponse[0] == -1)
                                        {
                                            tresponse.UpdateTestResult(TestResult.Error);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tresponse, ce, "Expected response for control error was not found");
                                            Fail = true;
                                            // The first failing CE stops the loop, so later CEs
                                            // are not checked and the entry maps to that CE.
                                            break;
                                        }
                                        else if (exptected_tResponse[1] == -1)
                                        {
                                            tresponse.UpdateTestResult(TestResult.Error);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tresponse, ce, "Measured T_response is " + StaticHelpers.FormatTime(exptected_tResponse[2]));
                                            Fail = true;
                                            break;
                                        }
                                        else
                                        {
                                            // Kept only to report the minimum and maximum on PASS.
                                            TResponse.Add(exptected_tResponse[2]);
                                        }
                                    }

                                    // When no CE failed, every CE added a value, so TResponse
                                    // holds one entry per CE assertion.
                                    if (!Fail)
                                    {
                                        if (TResponse.Count > 0)
                                        {
                                            tresponse.UpdateTestResult(TestResult.PASS);
                                            // The "[3ms ~ 10ms]" text is only descriptive; pass or
                                            // fail came from the helper's flags. The mapping spans
                                            // the first to the last CE start time.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tresponse, CE_assertionMsgs.First().GlobalPktIndex, CE_assertionMsgs.First().dStartTime, CE_assertionMsgs.Last().dStartTime, "Measured min Tresponse is " + StaticHelpers.FormatTime(TResponse.Min()) + ", max Tresponse is " + StaticHelpers.FormatTime(TResponse.Max()) + ", limit [3ms ~ 10ms].");
                                        }
                                    }

                                    // Added after the loop on both the pass and the fail paths.
                                    testobj.AddTest(tresponse, true);

                                    // Renegotiation is searched from the power transfer phase
                                    // index for a Negotiation_phase containing a Renegotiate
                                    // message.
                                    var negoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, PT_Phase_1.index, 0, MsgType.Renegotiate);

                                    if (negoPhase != null)
                                    {
                                        //FSK Pattern with renego packet if present
                                        var FSK_msg = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(negoPhase, MsgType.Renegotiate, 1);
                                        // The response is searched in the whole capture's qIMsgs,
                                        // not only in negoPhase.
                                        var FSK_response = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, FSK_msg, MsgDecodedEnum.Response);

                                        //Ac4 handling case, 2 FSK sent by PTX, took time but after that went to PT phase, marking result as pass if FSK response is Ack response
                                        if (FSK_response != null && FSK_response.msgType == MsgType.ACK)
                                        {
                                            // Only an ACK response passes. No response, or any
                                            // other response type, takes the Error branch below.
                                            negotiate_renego.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negotiate_renego, FSK_response, "");
                                            testobj.AddTest(negotiate_renego, true);

                                            #region Subtest[TD_1_10_4_9 : Verify TPR packet and it's response.]
                                            // The TPR exchange is searched as a
                                            // Power_Loss_Error_Handling phase starting from the
                                            // renegotiation phase index.
                                            var tpr_pktphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Loss_Error_Handling, negoPhase.index, 0, MsgType.Unknown);
                                            if (tpr_pktphase != null)
                                            {
                                                // The ECAP packet must be found and ACKed before
                                                // either GET request is looked at.
                                                var ecap_msg = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(tpr_pktphase, MsgType.Extended_Power_Receiver_Capabilities, 1);
                                                if (ecap_msg != null)
                                                {
                                                    var ecap_response = ObjComm.obj_MPPhelper.GetQImessageResponse(tpr_pktphase.qIMsgs, ecap_msg, MsgDecodedEnum.Response);
                                                    if (ecap_response != null && ecap_response.msgType == MsgType.ACK)
                                                    {
                                                        // Takes the last GET request found with 4 passed for
                                                        // the requested-packet element. Its reply must be a
                                                        // TPR packet.
                                                        var get_tpr_msg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(tpr_pktphase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.Requested_Optional_QI_Packet, 4, -1);
                                                        if (get_tpr_msg != null)
                                                        {
                                                            var get_tpr_msg_response = ObjComm.obj_MPPhelper.GetQImessageResponse(tpr_pktphase.qIMsgs, get_tpr_msg, MsgDecodedEnum.Response);
                                                            if (get_tpr_msg_response != null && get_tpr_msg_response.msgType == MsgType.TPR)
                                                            {
                                                                // The same lookup with 3 passed. Its reply must be
                                                                // an extended PLAP packet.
                                                                var get_plap_msg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(tpr_pktphase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.Requested_Optional_QI_Packet, 3, -1);
                                                                if (get_plap_msg != null)
                                                                {
                                                                    var get_plap_msg_response = ObjComm.obj_MPPhelper.GetQImessageResponse(tpr_pktphase.qIMsgs, get_plap_msg, MsgDecodedEnum.Response);
                                                                    if (get_plap_msg_response != null && get_plap_msg_response.msgType == MsgType.Power_Loss_Accounting_Parameters_Extended)
                                                                    {
                                                                        // Passes Power_Used as the element and the GET
                                                                        // reply's message index as the final argument.
                                                                        var PLAP_msg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(tpr_pktphase.qIMsgs, MsgType.Power_Loss_Accounting_Parameters_Extended, MsgDecodedEnum.Power_Used, 0, get_plap_msg_response.iMsgInd);
                                                                        if (PLAP_msg != null)
                                                                        {
                                                                            var PLAP_response = ObjComm.obj_MPPhelper.GetQImessageResponse(tpr_pktphase.qIMsgs, PLAP_msg, MsgDecodedEnum.Response);
                                                                            // The PLAP packet must be ACKed before the SRQ/en
                                                                            // packet is searched.
                                                                            if (PLAP_response != null && PLAP_response.msgType == MsgType.ACK)
                                                                            {
                                                                                //restricted power contract handling
                                                                                var SRQ_en = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(tpr_pktphase.qIMsgs, MsgType.SRQ_en, MsgDecodedEnum.Power_Class_Config, 0, -1);

                                                                                // The SRQ/en packet is the last one found with a
                                                                                // Power_Class_Config element. Without it, pltr is
                                                                                // Error.
                                                                                if (SRQ_en != null)
                                                                                {
                                                                                    var SRQ_en_response = ObjComm.obj_MPPhelper.GetQImessageResponse(tpr_pktphase.qIMsgs, SRQ_en, MsgDecodedEnum.Response);
                                                                                    // pltr passes only when the whole chain completes:
                                                                                    // ECAP ACK, GET with TPR reply, GET with PLAP reply,
                                                                                    // PLAP ACK and SRQ/en ACK. Each missing link adds
                                                                                    // pltr once as Error, naming that step.
                                                                                    if (SRQ_en_response != null && SRQ_en_response.msgType == MsgType.ACK)
                                                                                    {
                                                                                        pltr.UpdateTestResult(TestResult.PASS);

                                                                                        // Maps pltr to the SRQ/en ACK.
                                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pltr, SRQ_en_response, "");

                                                                                        testobj.AddTest(pltr, true);



                                                                                        #region Validate power reduction

                                                                                        //power signal removal when reach restricted power level
                                                                                        var pow_removal_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Unknown, tpr_pktphase.index, 0, MsgType.Power_Signal_on, 0);
                                                                                        // Finding an Unknown-type phase with Power_Signal_on
                                                                                        // after the TPR phase means power was removed, which
                                                                                        // is FAIL. Only when no removal is found is the
                                                                                        // renegotiation path checked.
                                                                                        if (pow_removal_phase == null)
                                                                                        {
                                                                                            // PASS needs a Renegotiation_phase containing
                                                                                            // MPP_Power_Transfer, found from the TPR phase
                                                                                            // index.
                                                                                            var re_negotiation_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Renegotiation_phase, tpr_pktphase.index, 0, MsgType.MPP_Power_Transfer, 0);
                                                                                            if (re_negotiation_phase != null)
                                                                                            {
                                                                                                pow.UpdateTestResult(TestResult.PASS);
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pow, re_negotiation_phase.qIMsgs.First(), "");
                                                                                                pow.UpdateTestDesc("Restricted to Full MPP mode without removing Power signal");
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // Reported as FAIL, not Error, and mapped to the TPR
                                                                                                // phase's last message.
                                                                                                pow.UpdateTestResult(TestResult.FAIL);
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pow, tpr_pktphase.qIMsgs.Last(), "");
                                                                                                pow.UpdateTestDesc("MPP Power Transfer phase was not found ");
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // This branch sets the result and description but
                                                                                            // applies no mapping.
                                                                                            pow.UpdateTestResult(TestResult.FAIL);
                                                                                            pow.UpdateTestDesc("Power signal removed after ECAP ");
                                                                                        }
                                                                                        // pow is added on all three outcomes above.
                                                                                        testobj.AddTest(pow, true);

                                                                                        #endregion Validate power reduction


                                                                                        #region Validate Uro

                                                                                        //Rx operating voltage capability
                                                                                        var df_prop_msgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > SRQ_en.iMsgInd && x.msgType == MsgType.RPP_MPP_UROpPeakPeakAssertion);
                                                                                        // df_prop_msgs holds every Uro peak-to-peak
                                                                                        // assertion after the SRQ/en message index. If there
                                                                                        // are none, the result is Error.
                                                                                        if (df_prop_msgs.Count > 0)
                                                                                        {
                                                                                            foreach (var aMsg in df_prop_msgs)
                                                                                            {
                                                                                                // Compares rmsVoltage with 7000, which the messages
                                                                                                // report as 7V. Example: values 7200 then 6900 make
                                                                                                // the second one FAIL, stop the loop and map the
                                                                                                // entry to that message.
                                                                                                if (aMsg.rmsVoltage < 7000)
                                                                                                {
                                                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Uro_ext_result, aMsg, "Observed Uro lessthan 7V(PK-PK)");
                                                                                                    Uro_ext_result.UpdateTestResult(TestResult.FAIL);
                                                                                                    break;
                                                                                                }
                                                                                            }

                                                                                            // PASS is set only when the loop above did not set
                                                                                            // FAIL, and it is mapped to the first assertion.
                                                                                            if (Uro_ext_result.TestResult != TestResult.FAIL)
                                                                                            {
                                                                                                Uro_ext_result.UpdateTestResult(TestResult.PASS);
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Uro_ext_result, df_prop_msgs[0], "Observed Uro above 7V(Pk-Pk)");
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Without any assertion no level can be judged, so
                                                                                            // this is Error with no mapping.
                                                                                            Uro_ext_result.UpdateTestDesc("Could not able to measure Uro");
                                                                                            Uro_ext_result.UpdateTestResult(TestResult.Error);
                                                                                        }
                                                                                        // Added on every path once the SRQ/en ACK was found.
                                                                                        testobj.AddTest(Uro_ext_result, true);
                                                                                        #endregion
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        pltr.UpdateTestResult(TestResult.Error);
                                                                                        pltr.UpdateTestDesc("SRQ/en packet response was not found, verify setup and rerun");
                                                                                        // pltr is added once here, and the power and Uro
                                                                                        // entries are not added.
                                                                                        testobj.AddTest(pltr, true);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    pltr.UpdateTestResult(TestResult.Error);
                                                                                    pltr.UpdateTestDesc("SRQ/en packet was not found, verify setup and rerun");
                                                                                    testobj.AddTest(pltr, true);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // The PLAP packet was found but its response was
                                                                                // missing or not an ACK.
                                                                                pltr.UpdateTestResult(TestResult.Error);
                                                                                pltr.UpdateTestDesc("PLAP packet response was not found, verify setup and rerun");
                                                                                testobj.AddTest(pltr, true);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            pltr.UpdateTestResult(TestResult.Error);
                                                                            pltr.UpdateTestDesc("PLAP packet was not found, verify setup and rerun");
                                                                            testobj.AddTest(pltr, true);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        pltr.UpdateTestResult(TestResult.Error);
                                                                        pltr.UpdateTestDesc("GET[PLAP] packet response was not found, verify setup and rerun.");
                                                                        testobj.AddTest(pltr, true);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    pltr.UpdateTestResult(TestResult.Error);
                                                                    pltr.UpdateTestDesc("GET[PLAP] packet was not found, verify setup and rerun.");
                                                                    testobj.AddTest(pltr, true);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                pltr.UpdateTestResult(TestResult.Error);
                                                                // Reached when the GET reply is missing or its type
                                                                // is not TPR.
                                                                pltr.UpdateTestDesc("GET[ECAP] packet response was not found, verify setup and rerun.");
                                                                testobj.AddTest(pltr, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            pltr.UpdateTestResult(TestResult.Error);
                                                            pltr.UpdateTestDesc("GET[ECAP] packet was not found, verify setup and rerun.");
                                                            testobj.AddTest(pltr, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        pltr.UpdateTestResult(TestResult.Error);
                                                        // Reached when the ECAP response is missing or not
                                                        // an ACK.
                                                        pltr.UpdateTestDesc("ACK response was not found for TPR ECAP packet, verify setup and rerun.");
                                                        testobj.AddTest(pltr, true);
                                                    }
                                                }
                                                else
                                                {
                                                    pltr.UpdateTestResult(TestResult.Error);
                                                    pltr.UpdateTestDesc("ECAP packet was not found, verify setup and rerun.");
                                                    testobj.AddTest(pltr, true);
                                                }
                                            }
                                            else
                                            {
                                                pltr.UpdateTestResult(TestResult.Error);
                                                // Reached when the Power_Loss_Error_Handling phase
                                                // search returns null.
                                                pltr.UpdateTestDesc("Negotiation phase was not found, verify setup and rerun.");
                                                testobj.AddTest(pltr, true);
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            // Covers both a missing FSK response and a response
                                            // that is not ACK. The TPR checks are then skipped.
                                            negotiate_renego.UpdateTestResult(TestResult.Error);
                                            negotiate_renego.UpdateTestDesc("Renego response packet was not found, verify setup and rerun.");
                                            testobj.AddTest(negotiate_renego, true);
                                        }
                                    }
                                    else
                                    {
                                        negotiate_renego.UpdateTestResult(TestResult.Error);
                                        // Reached when no Negotiation_phase with a Renegotiate
                                        // message follows the power transfer phase.
                                        negotiate_renego.UpdateTestDesc("Renegotiation phase was not found, verify setup and rerun.");
                                        testobj.AddTest(negotiate_renego, true);
                                    }
                                }
                                else
                                {
                                    // Changes the pwrtfr object that was already added as PASS to
                                    // Error when no CE assertion precedes xceIdeal.
                                    pwrtfr.UpdateTestResult(TestResult.Error);
                                    pwrtfr.UpdateTestDesc("Control error packet not found in 360kHz Sequence");
                                    testobj.AddTest(pwrtfr, true);
                                }

                                #endregion
                            }
                            else
                            {
                                pwrtfr.UpdateTestResult(TestResult.Error);
                                // xceIdeal was not found after the load-ramp end, so the
                                // target-load, timing and later entries are never created.
                                pwrtfr.UpdateTestDesc("Power transfer was not stabilized, Verify setup and rerun");
                                testobj.AddTest(pwrtfr, true);
                            }
                        }
                        else
                        {
                            pwrtfr.UpdateTestResult(TestResult.Error);
                            // No LoadRampEnd assertion lies inside the power transfer phase.
                            pwrtfr.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(pwrtfr, true);
                        }
                    }
                    else
                    {
                        pwrtfr.UpdateTestResult(TestResult.Error);
                        // PT_Phase_1 was null. In that case the identification search above also
                        // used the last phase index as its bound.
                        pwrtfr.UpdateTestDesc("Tester did not enter power transfer phase, verify setup and rerun.");
                        testobj.AddTest(pwrtfr, true);
                    }
                    #endregion
                }
                else
                {
                    idconfig_360kHz.UpdateTestResult(TestResult.Error);
                    // This is the only entry added when the capture contains no phases at all.
                    idconfig_360kHz.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(idconfig_360kHz, true);
                }
            }
            catch (Exception exc)
            {
                // Logs the test id and the exception text at Error level. The method then returns
                // normally, so the case keeps only the sub-results added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + exc);
            }
            // Returned unchanged; the results live in testobj.
            return flag;

        }
        #endregion Methods
    }
}
