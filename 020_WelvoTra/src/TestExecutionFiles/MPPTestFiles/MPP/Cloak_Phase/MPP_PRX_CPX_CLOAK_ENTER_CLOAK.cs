/*
 * Runs a cloak-phase capture against the receiver and grades it in two subresults: whether the PRx
 * reached power transfer, and the twake gap between a ping and the next cloak packet. The
 * constructor reads receiver cloak support and the per-reason support flags from the ESDF
 * configuration. ExecuteTestcase then records one message set into qIvalidationhelpers, which
 * ValidateTest hands to ValidateSubTest. Inside ValidateSubTest a start index moves forward
 * through the 128kHz and 360kHz assertions and then the XCE packet. Get_reason must fill the
 * shared reason field before Verify_tcloak_twake reads it, and both subresult fields are merged
 * into the test result in a finally block.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;
using System;
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PRX_CPX_CLOAK_ENTER_CLOAK : TCExecutionAbstract
    {
        /// <summary>
        /// These subresults are fields because Verify_pt_phase, Verify_tcloak_twake and
        /// Verify_interval all write to them, while ValidateSubTest merges them into the main
        /// result.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx enter power transfer phase", 1);
        QITestResult itest2 = new QITestResult("Verify twake", 2);
        /// <summary>
        /// Get_reason overwrites this value. Until then -1 matches no key of either dictionary, so
        /// Verify_tcloak_twake's lookup would throw KeyNotFoundException, which ValidateSubTest
        /// catches and logs.
        /// </summary>
        int reason = -1; //setting initial value as -1 
        public bool PRx_SUPPORT_CLOAK = false;
        List<string> supportedReasons;
        /// <summary>
        /// Maps each reason code to whether the receiver declares support for it; the constructor
        /// fills it.
        /// </summary>
        Dictionary<int, bool> prxCloak_Reason_support_dictionary = new Dictionary<int, bool>();
        /// <summary>
        /// Maps each reason code to the readable name used in fail and inconclusive descriptions.
        /// </summary>
        Dictionary<int, string> stringDict_prxCloak_Reason_support = new Dictionary<int, string>()
                                    {
                                          {AskCloak_GenericConstant.gc_reason, "Generic"},
                                          {AskCloak_ThermallyConstraintsent.tc_reason, "Thermally constrained"},
                                          {AskCloak_InsufficientPower.ip_reason, "Insufficient Power"},
                                          {AskCloak_CoexMitigation.cm_reason, "Coex Mitigation"},
                                          {AskCloak_EndofCharge.ep_reason, "End of Charge"}
                                    };
        /// <summary>
        /// The two flags set here are static, so their new values are seen by every other user of
        /// MPP_Helper and QIHelper, not just this instance.
        /// </summary>
        public MPP_PRX_CPX_CLOAK_ENTER_CLOAK()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            PRx_SUPPORT_CLOAK = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS();


            ElteNor.QIHelper.isUserNotifyMandatory = true;

            // supportedReasons receives the initiate-code descriptions that the ESDF declares for
            // this receiver, and each entry below is matched against an enum description string.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement._15_8_8_CloakInitiateCode_PRx, out supportedReasons);

            // A reason counts as supported only when its enum description appears verbatim in that
            // list. For example, if the list holds only the Generic entry, only gc_reason maps to
            // true, and the other four test cases end inconclusive in Verify_tcloak_twake.
            prxCloak_Reason_support_dictionary = new Dictionary<int, bool>()
                                   {
                                          {AskCloak_GenericConstant.gc_reason, supportedReasons.Contains(ESDFComboBoxEntries.GenericConstant.GetEnumDescription()) },
                                          {AskCloak_ThermallyConstraintsent.tc_reason, supportedReasons.Contains(ESDFComboBoxEntries.ThermallyConstraintsent.GetEnumDescription()) },
                                          {AskCloak_InsufficientPower.ip_reason, supportedReasons.Contains(ESDFComboBoxEntries.InsufficientPower.GetEnumDescription()) },
                                          {AskCloak_CoexMitigation.cm_reason, supportedReasons.Contains(ESDFComboBoxEntries.CoexMitigation.GetEnumDescription()) },
                                          {AskCloak_EndofCharge.ep_reason,  supportedReasons.Contains(ESDFComboBoxEntries.EndOfCharge.GetEnumDescription()) }
                                   };
        }


        #region Execution

        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Messages are captured only when the receiver declares cloak support. Otherwise nothing
        /// is added to qIvalidationhelpers, and ValidateTest skips as well.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            if (PRx_SUPPORT_CLOAK)
            {
                ObjComm.Start_Service(testCase.TestId);

                // The wait scales with the number of selected test cases: with three selected, it
                // is three times the per-test cloak constant.
                int TIME_TO_WAIT_IN_SEC = (Constants_MPP_TPT.TEST_CASE_WAIT_TIME_CLOAK_PRx_Initiated * MPP_Helper.noOfTestCaseSel);
                // The coil type is fixed to MCFF rather than read from the test result object.
                CoilType inputCoil = CoilType.MCFF;

                // Sets the tester's cloak enter/exit timing from the tester configuration before
                // the sub test starts, so that timing applies to this run.
                ObjComm.objTester.ObjTesterAPI.ConfigCloakEnterExitInSec(AppController.projectConfiguration.TesterConfigurationModel.prxCloakWaitTime);
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Cloak_Phase, false);
                // Waits for messages up to TIME_TO_WAIT_IN_SEC; whatever has been captured is then
                // taken by Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, TIME_TO_WAIT_IN_SEC, ObjComm.iFWmsupdateCount, new StatusMessage());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), inputCoil));
                ObjComm.Stop_Service(testCase.TestId);
            }

            return result;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool result = false;
            if (PRx_SUPPORT_CLOAK)
            {
                // An empty list means ExecuteTestcase captured nothing, which is reported as
                // inconclusive rather than as a failure.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // ValidateSubTest's finally has already merged itest1 and itest2 into this
                    // same object; its own result is then reapplied.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            try
            {
                ///Get Index for verifications phases
                int StInd = 0;
                // Each search is bounded above by the test stop index and starts after the message
                // index reached by the previous step.
                int StopInd = QiPktData.tcParams.TestStopInd;
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool status = false;

                ///Step 1. Check and Validate 128kHz & 360kHz start Assertion 
                status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (!status)
                {
                    return result;
                }

                status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                if (!status)
                {
                    return result;
                }

                /// Step 2 & Step 3. Verify PRx enter power transfer phase        
                status = Verify_pt_phase(QiPktData, ref StInd ,StopInd);

                // Get_reason must run before Verify_tcloak_twake, because the latter indexes both
                // dictionaries with reason.
                if (status)
                {

                    Get_reason();
                    Verify_tcloak_twake(QiPktData,StInd,StopInd);

                }
                else
                {
                    // Without power transfer twake cannot be measured, so itest2 copies itest1's
                    // inconclusive result.
                    itest2.UpdateTestResult(itest1.TestResult);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2 });
            }
            return result;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        #endregion     

        #region Validation

        public bool Verify_pt_phase(QIvalidationhelper QiPktData, ref int start_index,int stop_index)
        {

            bool status = false;

            int new_index = start_index;        


            // Finds the first XCE packet strictly after the start index and at or before the stop
            // index; its index becomes the new start for the cloak search.
            QIMsg pt_phase = QiPktData.qIMsgs.Find(x => x.iMsgInd > new_index && x.iMsgInd <= stop_index && (int)x.msgType == (int)MsgType.XCE_67554);

            if (pt_phase != null)
            {
                /// Verify PRx enter power transfer phase
                status = true;
                start_index = pt_phase.iMsgInd;
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc("PRx did entered power transfer phase");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, pt_phase, "");
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]: PRx did not enter power transfer phase");
            }

            return status;
        }

        /// <summary>
        /// StInd is received by value, so the indices walked here do not change the caller's
        /// position.
        /// </summary>
        public void Verify_tcloak_twake(QIvalidationhelper QiPktData, int start_index, int stop_index)
        {
            // An unsupported reason is marked inconclusive, not failed.
            if (prxCloak_Reason_support_dictionary[reason])
            {

                // The cloak packets for this test are EPT2 packets in the Ping category whose
                // decoded initiate code equals reason, found after the XCE packet and up to the
                // stop index.
                List<QIMsg> ask_cloak = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && (int)x.msgType == (int)MsgType.EPT2_65280
                                                && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.CloakAndAskCloakinitiateCode_2003).DecodedVal == reason

                                                &&
                    x.msgCategory == MsgCategory.Ping
                    );


                // More than three packets means at least four, which gives at least three
                // cloak-to-cloak intervals to measure.
                if (ask_cloak.Count > 3)
                {
                    itest2.UpdateTestDesc(String.Format("twake: limit[{0} ≤ twake ≤ {1}]ms", 19d, 64d));
                    // ask_cloak[1] is the first packet whose preceding interval is checked.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ask_cloak[1], "");

                    // Each interval between consecutive cloak packets must hold exactly one
                    // assertion of type 4143. Zero or several fail the step without a twake
                    // measurement.
                    for (int i = 1; i < ask_cloak.Count; i++)
                    {
                        List<AssersionMsg> Ping = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > ask_cloak[i - 1].iMsgInd && x.iMsgInd < ask_cloak[i].iMsgInd && (int)x.msgType == 4143);
                        if (Ping.Count == 1)
                        {
                            Verify_interval(ask_cloak[i - 1], ask_cloak[i], Ping.First(), i);
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc(String.Format("[FAIL]: Please check ping detected between {0}s and {1}s.", ask_cloak[i - 1].dStartTime, ask_cloak[i].dStartTime));
                        }
                    }
                    // Records the first cloak packet's start time as a marker with value 0.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.twakecloak, ask_cloak.FirstOrDefault().dStartTime, 0, Measurement_Unit.ms, Measurement_Unit_Prefix.None));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc(String.Format("[FAIL]: Expected count of cloak packets with reason {0}: > 3 , obtained count: {1}.", stringDict_prxCloak_Reason_support[reason], ask_cloak.Count));
                }

            }

            else
            {
                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest2.UpdateTestDesc("DUT does not support cloak init reason " + stringDict_prxCloak_Reason_support[reason]);
            }
        }
        public void Verify_interval(QIMsg claok_1, QIMsg claok_2, AssersionMsg ping, int currentIndex)
        {
            double pingTime = ping.dStartTime;
            double cloakTime = claok_2.dStartTime;
            // twake runs from the ping start to the start of the following cloak packet, in
            // seconds. For example, a ping at 2.100 s and a cloak at 2.140 s give 0.040 s, which
            // is inside 0.019 to 0.064 and reported as 40 ms.
            double twake = (cloakTime - pingTime);
            string res = "";
            if (twake >= 0.019 && twake <= 0.064)
            {
                itest2.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                res = "[FAIL]: ";
            }
            itest2.UpdateTestDesc(String.Format("{0}Measured twake is {1}ms at {2}s for {3} cloak ping", res, twake * 1000, claok_2.dStartTime, currentIndex.GetOrdinal()));
            // Logged at the ping's stop time, with twake converted to milliseconds.
            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tWake, ping.dStopTime, twake * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
        }
        /// <summary>
        /// Maps the test case enum to its cloak initiate code; any other enum leaves reason
        /// unchanged.
        /// </summary>
        public void Get_reason()
        {
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.TC_Cloak_PT_Cloak_PRx_AclFrame_Puing_AD:
                    reason = AskCloak_GenericConstant.gc_reason;
                    break;

                case ComplianceTestEnum.TC_Cloak_PT_Cloak_PRx_AclFrame_Puing_Thermal:
                    reason = AskCloak_ThermallyConstraintsent.tc_reason;
                    break;

                case ComplianceTestEnum.TC_Cloak_PT_Cloak_PRx_AclFrame_Puing_InsufficientPower:
                    reason = AskCloak_InsufficientPower.ip_reason;
                    break;

                case ComplianceTestEnum.TC_Cloak_PT_Cloak_PRx_AclFrame_Puing_Coex:
                    reason = AskCloak_CoexMitigation.cm_reason;
                    break;

                case ComplianceTestEnum.TC_Cloak_PT_Cloak_PRx_AclFrame_Puing_EOC:
                    reason = AskCloak_EndofCharge.ep_reason;
                    break;
            }
        }

        #endregion

    }
}
