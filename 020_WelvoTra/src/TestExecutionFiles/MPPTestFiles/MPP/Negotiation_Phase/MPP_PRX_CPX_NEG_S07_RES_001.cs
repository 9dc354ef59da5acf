/*
 * Checks each captured negotiation sequence: the receiver must send a CFG followed by SRQ/en, and
 * every PRx packet between them must be allowed in the Negotiation phase. verify_tc treats each
 * SIGNSTRENGTH firmware assertion as the end of one sequence. For each one, CheckPingDetectedAssr
 * locates the 128kHz and 360kHz assertions, verify_cfg_srq_en finds CFG and SRQ/en, and
 * verify_allowed_packets inspects the packets between them. Per-sequence results are nested under
 * the single top-level itest1, which ValidateSubTest reports. The two assertion fields are shared
 * state: CheckPingDetectedAssr writes them, and verify_tc copies them into tcParams before the
 * common repeat check runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PRX_CPX_NEG_S07_RES_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Top-level result, under which verify_tc nests one result per sequence.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx sent only allowed packets in Negotiation phase", 1);
        /// <summary>
        /// Written by CheckPingDetectedAssr for the sequence being checked, so they hold only the
        /// latest sequence's assertions.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        public MPP_PRX_CPX_NEG_S07_RES_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Registers Negotiation-phase parameters with FreqNot360kHz when the object is
            // created, before any capture runs.
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.FreqNot360kHz, Phase_Type.QINegotiationPhase);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget is the per-test constant times the number of selected test cases.
            int _st = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType primaryType = CoilType.First_Primary_Coil;

                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Negotiation_Phase);

                ObjComm.waitforvalidMsgs(10, _st,  ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // A helper exists only for a selected test case; otherwise ValidateTest reports
                // INCOMPLETE.
                QIvalidationhelper qIvalidationhelper = new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE_VERIF_DP_PX, primaryType);
                qIvalidationhelpers.Add(qIvalidationhelper);
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            try
            {
                verify_tc(QiPktData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> " + "ValidateTest()" + ex.ToString());
            }
            finally
            {
                // Runs whether or not verify_tc threw, so sub-results nested under itest1 up to
                // that point are still reported.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }
            return bRetVal;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        //-------test cases specific methods----------
        public bool verify_tc(QIvalidationhelper QiPktData)
        {
            bool Retval = false;
            bool repeatCheck = false;
            // _128start_index is declared outside the loop, so each sequence's assertion lookup
            // starts from where the previous sequence left it. The first sequence gets -1.
            int _128start_index = -1;
            int stop_index = -1;
            // Each SIGNSTRENGTH assertion marks the end of one sequence, and its message index
            // becomes that sequence's stop index.
            var remove_assertion_list = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == CommonMsgType.SIGNSTRENGTH);
            if (remove_assertion_list.Count > 0)
            {
                // Fewer than 7 sequences marks the whole result INCOMPLETE, but the sequences that
                // exist are still checked.
                if (remove_assertion_list.Count < 7)
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc($"Less than 7 negotiation phase sequences");
                }
                for (int j = 0; j < remove_assertion_list.Count; j++)
                {
                    bool checkTC2 = false;
                    AssersionMsg remove_assertion = remove_assertion_list[j];
                    QITestResult itest2 = new QITestResult("Negotiation phase sequence check",1);
                    // Later sequences are labelled by repeat number; j = 2, for example, gives
                    // "Repeat 2: Negotiation phase sequence check".
                    if (j > 0) itest2 = new QITestResult($"Repeat {j}: Negotiation phase sequence check", 1);
                    QITestResult itest3 = new QITestResult("Verify CFG and SRQ/en data packets.", 1);
                    QITestResult itest4 = new QITestResult("Verify PRx only sent packets allowed in the Negotiation Phase", 2);
                    stop_index = remove_assertion.iMsgInd;
                    // Both indexes are passed by ref and can be moved by the assertion lookup and
                    // checks.
                    bool ping_found = CheckPingDetectedAssr(QiPktData, itest2, ref _128start_index, ref stop_index);
                    if (ping_found)
                    {
                        QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                        QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                        QiPktData.tcParams.TestStopInd = stop_index;
                        // checkTC2 is true only for the first sequence.
                        if (j == 0)
                        {
                            checkTC2 = true;
                        }

                        ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, itest2, testCase, checkTC2);

                        verify_cfg_srq_en(QiPktData, _128start_index, stop_index, ref repeatCheck, itest3, itest4);
                        // The remove assertion is stored as the start assertion only after this
                        // sequence's checks have run.
                        QiPktData.tcParams.TestStartAssertion = remove_assertion; 
                    }
                    //Assing values to main msg incase of repeated test cases.
                    itest2.AddTest(itest3, true);
                    itest2.AddTest(itest4, true);
                    // itest2 is nested even when ping_found is false, so a sequence whose
                    // assertions were missing still appears under the top-level result.
                    itest1.AddTest(itest2, true);
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc($"[INC]: PRx remove assertion was not found");
            }

            return Retval;
        }
        /// <summary>
        /// The parameters itest1 and itest2 hide the field itest1; verify_tc passes its
        /// per-sequence itest3 and itest4 here. Returns true when an SRQ/en follows the first CFG,
        /// and check reports whether disallowed packets were found.
        /// </summary>
        public bool verify_cfg_srq_en(QIvalidationhelper QiPktData, int start_index, int stop_index, ref bool check, QITestResult itest1, QITestResult itest2)
        {
            bool Retval = false;
            var get_first_CFG = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgType == MsgType.Configuration);
            if (get_first_CFG != null)
            {
                // From here on, both the SRQ/en search and the allowed-packet window start after
                // the first CFG.
                start_index = get_first_CFG.iMsgInd;      
                var get_srq_en = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgType == MsgType.Specific_Request && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Length).DecodedVal == 0x00);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, get_first_CFG);
                if (get_srq_en != null)
                {
                    itest1.UpdateTestDesc($"CFG: {get_first_CFG.dStartTime}s, SRQ/en: {get_srq_en.dStartTime}s");
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, get_srq_en);
                    itest1.UpdateTestResult(TestResult.PASS);
                    // Narrowing stop_index to SRQ/en limits the allowed-packet check to packets
                    // after the CFG, up to and including the SRQ/en.
                    stop_index = get_srq_en.iMsgInd;
                    Retval = true;
                    check = verify_allowed_packets(QiPktData, start_index, stop_index, itest2);
                    if (!check) itest2.UpdateTestDesc("PRx only sent packets allowed in the Negotiation Phase");
                    else itest2.UpdateTestDesc("PRx sent packets that are not allowed in the Negotiation Phase");
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Measurements_Starttime_EN, get_srq_en.dStartTime));
                }
                else
                {
                    itest1.UpdateTestDesc($"[FAIL]: SRQ/en packet was not found, CFG: {get_first_CFG.dStartTime}s");
                    itest1.UpdateTestResult(TestResult.FAIL);
                }
                // The CFG start time is recorded whether or not SRQ/en was found.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Measurements_Starttime_Last_CFG, get_first_CFG.dStartTime));
            }
            else
            {
                itest1.UpdateTestDesc($"[FAIL]: CFG packet was not found");
                itest1.UpdateTestResult(TestResult.FAIL);
            }
            return Retval;
        }
        /// <summary>
        /// Returns true when at least one disallowed PRx packet is found, and false when all are
        /// allowed or none exist.
        /// </summary>
        public bool verify_allowed_packets(QIvalidationhelper QiPktData, int start_index, int stop_index, QITestResult itest2)
        {
            bool Retval = false;
            var all_rx = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgCategory == MsgCategory.PRx);
            if (all_rx.Count > 0)
            {
                // A packet is allowed if its type is in neg_allowed_packets or in
                // CommonHelper.allPropMsgTypes. Of three PRx packets where one type is in neither
                // list, that one is collected and the check fails.
                var invalid_pkts = all_rx.FindAll(x => !Constants_MPP_TPT.neg_allowed_packets.Contains(x.msgType) && !CommonHelper.allPropMsgTypes.Contains(x.msgType));
                if (invalid_pkts.Count == 0)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    // On PASS the first PRx packet is mapped; on FAIL the first disallowed one is
                    // mapped, and every disallowed packet is listed with its start time.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, all_rx.First());
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    Retval = true;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, invalid_pkts.First());
                    foreach(QIMsg inv in invalid_pkts)
                        itest2.UpdateTestDesc($"{inv.msgType.ToString()}: {inv.dStartTime}s");
                }
            }
            else
            {
                itest2.UpdateTestDesc("[FAIL]: PRx negotiation packets were not found");
                itest2.UpdateTestResult(TestResult.FAIL);
            }
            return Retval;
        }
        /// <summary>
        /// Fills the two assertion fields from UpdatePingDetectedAssr, then checks 128kHz and, only
        /// if that passes, 360kHz. Each check can advance StInd.
        /// </summary>
        private bool CheckPingDetectedAssr(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, ref int SpInd)
        {
            bool bRes;
            (_128kHzAssertion, _360kHzAssertion) = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, StInd, ref SpInd);

            bRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz",true);
            if (bRes)
            {
                bRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz",true);
            }
            return bRes;
        }

    }
}
