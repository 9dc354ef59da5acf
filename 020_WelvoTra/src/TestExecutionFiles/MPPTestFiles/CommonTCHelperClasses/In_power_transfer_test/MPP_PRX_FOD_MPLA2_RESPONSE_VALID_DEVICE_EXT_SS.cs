/*
 * Judges whether the average power-loss (PFO) figure, computed from a run of MPLA2 packets in the
 * power transfer phase, is at least the largest PFO reported by dependent tests that have already
 * run. ValidateTest hands the first captured message group to ValidateSubTest. ValidateSubTest
 * checks the ping phase, takes the power transfer messages up to detach, and calls
 * CheckforCloakPkt to choose between the cloak branch and the PFO branch. The PFO branch needs an
 * AMD assertion, no later control-stabilized mode select, and enough MPLA2 packets before it
 * averages losses and compares them with results gathered from CommonHelper.resultsKeeper. Exactly
 * one result list is posted to the main test result, in the finally block.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test
{
    class MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS : TCExecutionAbstract
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor's values (10
        /// packets of PROP_MPLA2) are the ones in effect, not these declared defaults.
        /// </summary>
        readonly int requiredPLA2Count = 0;
        readonly MsgType requiredMsgType = MsgType.PROP_MAX_POWER_MPLA2;

        
        /// <summary>
        /// Label inserted into the result descriptions next to the maximum dependent PFO value.
        /// </summary>
        public string specLabel = "Avg_PFO";
        public MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS()
        {
            // The constructor sets ObjComm and an empty helper list, which every validation method
            // below relies on.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = false;
            requiredPLA2Count = 10;
            requiredMsgType = MsgType.PROP_MPLA2;
        }

        public override bool ExecuteTestcase()
        {
            return true;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool iStatus = false;

            // Only the first captured message group is validated; if capture produced none, the
            // test is marked inconclusive without running any checks.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result ValidateSubTest left on the object back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun.");
            }

            return iStatus;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QIPhaseControl ptPhase = null;
            bool iStatus = false;
            // Two candidate results are built, but only one is posted: the PFO result by default,
            // or the cloak result when cloak entry is confirmed.
            QITestResult pfoAverageRes = new QITestResult("Verify Average PFO losses is within range", 1);
            QITestResult cloakState = new QITestResult("Verify enters cloak mode", 2);
            bool crunchTestCase = false;
            List<QITestResult> localResTemp = new List<QITestResult>() { pfoAverageRes };
            
            try
            {
                // The ping-phase check writes its outcome into localResTemp, so a ping failure is
                // posted through the finally block like any other result.
                iStatus = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(localResTemp, QiPktData);
                if (!iStatus) return iStatus;
                ptPhase = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.PTX_In_Power_Transfer_Phase);
                if (ptPhase == null)
                {
                    pfoAverageRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                    pfoAverageRes.UpdateTestDesc("TPT failed to log power transfer phase");
                    return iStatus;
                }
                // CheckforCloakPkt returns true when cloak entry is not shown, and the PFO check
                // runs; when cloak entry was confirmed, the cloak result replaces the PFO result in
                // the finally block.
                bool isExpected = CheckforCloakPkt(ptPhase, cloakState);
                if (isExpected)
                {
                    // The AMD assertion index marks where packet searches start, so the MSR and
                    // MPLA2 lookups below only consider messages after it.
                    var asstNegObjct = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(ptPhase.assertMsgs, MsgType.AMD);                    
                    if (asstNegObjct == null)
                    {
                        pfoAverageRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                        ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(pfoAverageRes, ptPhase, "Control did not stabilize");
                        return iStatus;
                    }
                    QIMsg rcvdQIObjct = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(ptPhase.qIMsgs, MsgType.Mode_Select_Request, MsgDecodedEnum.MSR_CONTROL_STABILIZED, iStartIndex: asstNegObjct.iMsgInd);
                    // A control-stabilized mode select after the assertion makes the run
                    // inconclusive; the PFO average is computed only when none is found.
                    if (rcvdQIObjct == null)
                    {
                        List<QIMsg> qIMsg;
                        // Requires requiredPLA2Count MPLA2 packets after the assertion and returns
                        // them in qIMsg; on failure the helper is left to describe the result.
                        if (!ObjComm.obj_MPPhelper_2_2.VerifyPktCntWithMsgType(pfoAverageRes, ptPhase.qIMsgs, out qIMsg, requiredMsgType, iAssertInd: asstNegObjct.iMsgInd, requiredPLA2Count: requiredPLA2Count))
                        {
                            return iStatus;
                        }

                      
                        double avgPFO = ObjComm.obj_MPPhelper_2_2.ComputePFOLossAvg(pfoAverageRes, ptPhase, qIMsg, requiredMsgType, out List<double> dPFOData);
                        var pfoInfoList= new Dictionary<string, PFOInfo>();

                        // Dependent test names are parsed into a set of compliance enums; a null
                        // testDependentNames leaves the set null, and the check below then skips
                        // the comparison.
                        var PFOTestCaseEnums = testCase.testDependentNames?.Select(x => DataBaseInfo.DBHelper.ParseEnumFromDB<ComplianceTestEnum>(x.ToString())).ToHashSet();
                        // If there are no dependent tests or no stored results, this block is
                        // skipped and no PASS or FAIL verdict is set here.
                        if (PFOTestCaseEnums?.Count > 0 && CommonHelper.resultsKeeper.Count > 0)
                        {
                            // Only dependent tests that actually executed contribute their PFO
                            // values.
                            var list = CommonHelper.resultsKeeper.Where(x => PFOTestCaseEnums.Contains(x.updatedTestCaseDetails.TestCaseEnum) && x.updatedTestCaseDetails.IsExecuted).Select(x => x.updatedTestCaseDetails).ToList();
                            foreach (var item in list)
                            {                               
                                // A dependent result counts only if it has a PFO field that parses
                                // as a double and is non-zero; an entry with the same test ID
                                // replaces an earlier one.
                                if (item.testDependencyFields.TryGetValue(TestCaseDependencyFieldName.PFO.GetEnumDescription(), out object pfoValueString) && double.TryParse(pfoValueString.ToString(), out double pfoValueDouble))
                                {
                                   string Id = DataBaseInfo.DBHelper.GetDBInfoFromEnum(item.TestCaseEnum, TestCaseAttributes.TESTCASE_ID);

                                    if (pfoValueDouble != 0)
                                    {
                                        var pfoSubTest = new PFOInfo();
                                        pfoSubTest.pfoValue = pfoValueDouble;
                                        var removeText = item.TestDetailsfromSpecVersion._testID;
                                        pfoSubTest.testID = Id;
                                        // The description is the display name with the spec test
                                        // ID removed and trimmed, and it names the source test in
                                        // the PASS and FAIL messages.
                                        var udpatedDesc = item.DisplayName.Replace(removeText, "").Trim();
                                        pfoSubTest.pfoDesc = udpatedDesc;
                                        pfoInfoList[Id] = pfoSubTest;
                                    }
                                }
                            }

                            if (pfoInfoList.Count == 0)
                            {
                                pfoAverageRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                                pfoAverageRes.UpdateTestDesc("Couldn't compute PFO from test MPP.PRX.FOD.MPLA2_RESPONSE_VALID_DEVICE");
                                return iStatus;
                            }

                            // Picks the dependent entry with the largest PFO value as the bar the
                            // average must reach.
                            var maxPFoValue = pfoInfoList.Values.OrderByDescending(x => x.pfoValue).First();

                            // TestID for the max PFO value noticed from the subtest
                            var maxTestIDStr = pfoInfoList.Values.OrderByDescending(x => x.pfoValue).First().testID;
                           

                            // Values are shown rounded to three decimals, so 123.45678 appears as
                            // 123.457, joined with " mW," and line breaks and closed with a
                            // trailing " mW".
                            var finalDesc = $"Average PFO = {avgPFO} mW\n" + $"Maximum {specLabel} for {maxTestIDStr} = {maxPFoValue.pfoValue} mW\n" + "PFO Losses from test 13_2_10:\n" +
                             string.Join(" mW,\n", pfoInfoList.Select(H => $"{H.Key}: {Math.Round(H.Value.pfoValue, 3)}")) + " mW";


                            pfoAverageRes.UpdateTestDesc(finalDesc);

                            // A verdict is given only when every dependent test contributed a
                            // value; for example, 3 dependent tests but only 2 usable values gives
                            // INCONCLUSIVE.
                            if (PFOTestCaseEnums.Count == pfoInfoList.Count)
                            {
                                // The measurement is timestamped with the start time of the first
                                // counted MPLA2 packet.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Avg_PFO, qIMsg.FirstOrDefault().dStartTime, avgPFO, Measurement_Unit.MilliWatt));
                                // Equality passes: an average of 300 mW against a maximum of 300
                                // mW gives PASS, and 299 mW gives FAIL.
                                if (avgPFO >= maxPFoValue.pfoValue)
                                {
                                    pfoAverageRes.UpdateTestResult(TestResult.PASS);
                                    pfoAverageRes.UpdateTestDesc($"Calculated average PFO {avgPFO} mW is ≥ the maximum {specLabel} from test {maxPFoValue.pfoDesc}");
                                }
                                else
                                {
                                    pfoAverageRes.UpdateTestResult(TestResult.FAIL);
                                    pfoAverageRes.UpdateTestDesc($"Calculated average PFO {avgPFO} mW is < the maximum {specLabel} from test {maxPFoValue.pfoDesc}");
                                }
                            }
                            else
                            {
                                pfoAverageRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                                pfoAverageRes.UpdateTestDesc("Couldn't compute PFO from test MPP.PRX.FOD.MPLA2_RESPONSE_VALID_DEVICE");
                            }


                        }
                   
                    }
                    else
                    {
                        pfoAverageRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pfoAverageRes, rcvdQIObjct, "TPT logged MSR packet after control stabilized");
                    }
                }
                else
                {
                    crunchTestCase = true;
                }               
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the finally block still posts whatever results were
                // set before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                if (crunchTestCase)
                {
                    // Only the cloak result is posted when cloak entry was confirmed;
                    // otherwise the PFO result is posted.
                    localResTemp = new List<QITestResult>() { cloakState };
                }
                // Runs on every path, including early returns, so the chosen result list is always
                // posted.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, localResTemp);
            }
            return iStatus;
        }

        private bool CheckforCloakPkt(QIPhaseControl ptPhase, QITestResult cloakState)
        {
            var isPktCrunch = false;
            // Looks for the first incoming vendor-specific packet in the power transfer phase as
            // the sign of a cloak request; with none, the PFO check runs instead.
            QIMsg AskCloakPkt = ptPhase.qIMsgs.Find(x => (MsgType)x.msgType == MsgType.Vendor_Specific && x.msgCategory == MsgCategory.INCOMING);
            if (AskCloakPkt == null)
            {
                isPktCrunch = true;
            }
            else
            {
                // If any outgoing vendor-specific packet ended before that incoming one started,
                // cloak entry is not confirmed and the PFO check runs.
                var Response = ptPhase.qIMsgs.Find(x => x.dStopTime < AskCloakPkt.dStartTime && x.msgCategory == MsgCategory.OUTGOING && (MsgType)x.msgType == MsgType.Vendor_Specific);

                if(Response!=null)
                {
                    isPktCrunch = true;
                }
                else
                {
                    // Cloak entry is confirmed only when the incoming vendor-specific packet has
                    // no earlier outgoing one, and the result records its start time in seconds.
                    cloakState.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(cloakState, AskCloakPkt, "PRx enters cloak mode at " + UnitFormatter.FormatValue(AskCloakPkt.dStartTime, Measurement_Unit.Second));
                }
                
            }
            return isPktCrunch;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }

    /// <summary>
    /// Holds one dependent test's PFO value, its trimmed description and its test ID, keyed by that
    /// ID in the comparison above.
    /// </summary>
    public class PFOInfo
    {
        public double pfoValue { get; set; }
        public string pfoDesc { get; set; }
        public string testID { get; set; }
    }
}
