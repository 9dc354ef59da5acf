/*
 * Runs one cloak-entry test for a power receiver and grades the captured traffic into two
 * sub-results. The constructor reads whether the receiver supports cloak, and builds a per-reason
 * support table from the ESDF operating-mode entries. ExecuteTestcase captures messages into
 * qIvalidationhelpers only when cloak is supported, and ValidateTest passes the first captured
 * helper to ValidateSubtest. ValidateSubtest walks forward through the messages with a shared
 * start index: the 128 kHz and 360 kHz ping assertions, then the first ASK packet, then the cloak
 * packets carrying the reason that get_reason picks from the test case enum. Both sub-results are
 * merged into the main result in a finally block.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Linq;
using System.Windows.Forms;
using ElteNor;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test
{
    /// <summary>
    /// As a PRx, I should be able to enter cloak phase with the reason under test.
    /// </summary>
    public class TD_1_10_4_1_MPP_PRX_CPX_CLOAK_ENTER_CLOAK : iTestCase
    {
        #region Field Variables
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set once in the constructor from the SDF capability check; when false, ExecuteTestcase
        /// and ValidateTest skip all work and leave the test result object untouched.
        /// </summary>
        public bool PRx_SUPPORT_CLOAK = false;
        /// <summary>
        /// First sub-result, filled by the assertion checks and verify_pt_phase; itest2 copies its
        /// result when no power-transfer packet is found.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx enter power transfer phase", 1);
        /// <summary>
        /// Second sub-result, filled by verify_tcloak_twake and updated again by verify_interval
        /// once for every measured packet pair.
        /// </summary>
        QITestResult itest2 = new QITestResult("Verify tcloak and twake", 2);
        /// <summary>
        /// Filled by TryExtractEsdfValue in the constructor with the description strings of the
        /// entries selected in the ESDF; the support table below calls Contains on it.
        /// </summary>
        List<string> supportedReasons;
        /// <summary>
        /// Stays -1 until get_reason maps the test case to a reason; -1 is not a key of either
        /// dictionary, so a test case that get_reason does not map makes the lookups in
        /// verify_tcloak_twake throw.
        /// </summary>
        int reason = -1;
        /// <summary>
        /// Maps each cloak reason code to whether the ESDF lists it; replaced in the constructor
        /// once supportedReasons is known.
        /// </summary>
        Dictionary<int, bool> prxCloak_Reason_support_dictionary = new Dictionary<int, bool>();
        /// <summary>
        /// Display names for the reason codes, used only in result descriptions.
        /// </summary>
        Dictionary<int, string> stringDict_prxCloak_Reason_support = new Dictionary<int, string>()
        {
            {(int)MPP_Cloak_Reason_EDS.GENERIC, "Generic"},
            {(int)MPP_Cloak_Reason_EDS.THERMALLY_CONSTRAINED, "Thermally constrained"}, 
            {(int)MPP_Cloak_Reason_EDS.INSUFFICIENT_POWER, "Insufficient Power"}, 
            {(int)MPP_Cloak_Reason_EDS.COEX_MITIGATION, "Coex Mitigation"}, 
            {(int)MPP_Cloak_Reason_EDS.END_OF_CHARGE, "End of Charge"}, 
        };
        #endregion

        #region Propery
        /// <summary>
        /// Set by the caller before execution; TestId, TestCaseEnum and TestResultObject are read
        /// from it.
        /// </summary>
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

        /// <summary>
        /// Creating a instance of QI_TesterCommCfg in constructor
        /// </summary>
        public TD_1_10_4_1_MPP_PRX_CPX_CLOAK_ENTER_CLOAK()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static setting on MPP_Helper, so it is shared rather than held per test instance.
            MPP_Helper.isMultipleCondition = true;


            // The result of this capability check decides whether anything runs at all.
            PRx_SUPPORT_CLOAK = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CAPS_PRX, null);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.OPERATING_MODES_AND_FEATURE_SUPPORTED, out supportedReasons);

            // A reason counts as supported when the ESDF list contains the description text of the
            // matching combo-box entry. For example, THERMALLY_CONSTRAINED is true only if the
            // description of ThermallyConstrained appears in supportedReasons.
            prxCloak_Reason_support_dictionary = new Dictionary<int, bool>()
            {
                {(int)MPP_Cloak_Reason_EDS.GENERIC,  supportedReasons.Contains(ESDFComboBoxEntries.Generic.GetEnumDescription()) },
                {(int)MPP_Cloak_Reason_EDS.THERMALLY_CONSTRAINED, supportedReasons.Contains(ESDFComboBoxEntries.ThermallyConstrained.GetEnumDescription()) },
                {(int)MPP_Cloak_Reason_EDS.INSUFFICIENT_POWER, supportedReasons.Contains(ESDFComboBoxEntries.InsufficientPower.GetEnumDescription()) },
                {(int)MPP_Cloak_Reason_EDS.COEX_MITIGATION, supportedReasons.Contains(ESDFComboBoxEntries.CoexMitigation.GetEnumDescription())},
                {(int)MPP_Cloak_Reason_EDS.END_OF_CHARGE, supportedReasons.Contains(ESDFComboBoxEntries.EndOfCharge.GetEnumDescription())}
            };
        }

        #region Test Executions
        /// <summary>
        /// Starting service, executing test case, capturing the messages and stopping service
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool ret = false;
           
            if (PRx_SUPPORT_CLOAK)
            {
                ObjComm.Start_Service(testCase.TestId);

                // The wait time scales with the number of selected test cases; for example, three
                // selected cases wait three times the base constant.
                int timeIns = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                CoilType coilType = CoilType.COILTYPE_BASE_MCOIL;

                // Starts the cloak-phase run with an ASK ping configuration; the first argument is
                // 1 here and 2 in the cloak-exit test.
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Cloak_Phase, false, (int)ePingConfigIndex.MPP_ASK_PING);

                // Waits for the captured messages, with timeIns as the bound.
                ObjComm.waitforvalidMsgs(10, timeIns, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));

                // Wraps everything captured in one helper; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));

                // Reached only if none of the calls above throws.
                ObjComm.Stop_Service(testCase.TestId);

            }

            return ret;
        }

        /// <summary>
        /// Getting list of Validation message from teh test case to validate test case details
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool ret = false;

            if (PRx_SUPPORT_CLOAK)
            {
                // An empty list is reported as a warning instead of being validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Posts the result object's own current result again after ValidateSubtest has
                    // merged both sub-results into it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return ret;
        }

        #endregion

        #region Methods

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;

            try
            {
                // This cursor is shared by ref through the whole chain. Each check that finds a
                // message can move it to that message's index, so the next search starts after it.
                int start_index = 0;
                // Inclusive upper bound for every search in this validation.
                int stop_index = QiPktData.tcParams.TestStopInd;

                var _128khz = QiPktData.tcParams._128kHzAssertion;
                var _360khz = QiPktData.tcParams._360kHzAssertion;

                // The assertions are checked in order, 128 kHz and then 360 kHz, and each receives
                // start_index by ref. A false return ends validation with itest2 unchanged, while
                // finally still merges the results.
                bool validateAssertion = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128khz, ref start_index,
                    "128kHz", isZeroStartImp: true);
                if (!validateAssertion)
                {
                    return ret;
                }
                validateAssertion = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360khz, ref start_index,
                    "360kHz", isZeroStartImp: true);

                if (!validateAssertion)
                {
                    return ret;
                }

                // Looks for the first ASK packet after the assertions; on success, start_index
                // points at it.
                bool temp = verify_pt_phase(QiPktData, ref start_index, stop_index);
                if (temp)
                {
                    // reason must be set before verify_tcloak_twake runs, because that method
                    // indexes both dictionaries with it.
                    get_reason();
                    verify_tcloak_twake(QiPktData, start_index, stop_index);
                }
                else
                {
                    // Without power transfer there is nothing to measure, so itest2 takes itest1's
                    // Warning.
                    itest2.UpdateTestResult(itest1.TestResult);
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged here and not rethrown, including a missing dictionary
                // key for an unmapped reason.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                // Runs on every path, including early returns and exceptions, so both sub-results
                // reach testobj.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>
                {
                    itest1,
                    itest2
                });
            }


            return ret;
        }

        public bool verify_pt_phase(QIvalidationhelper QiPktData, ref int start_index, int stop_index)
        {
            bool ret = false;
            // Local copy, because a lambda cannot capture a ref parameter.
            int new_index = start_index;

            // Finds the first message in list order that lies strictly after start_index, at or
            // before stop_index, and has the PRx ASK type.
            var ask_pt_phase = QiPktData.qIMsgs.Find(x => x.iMsgInd > new_index && x.iMsgInd <= stop_index
                        && x.msgType == (UInt32)MsgPRxType.ASK);

            if (ask_pt_phase != null)
            {
                ret = true;
                // Moves the caller's cursor so cloak packets are searched only after this ASK.
                start_index = ask_pt_phase.iMsgInd;
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc("PRx did entered power transfer phase", -1);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ask_pt_phase);
            }
            else
            {
                itest1.UpdateTestResult(TestResult.Warning);
                itest1.UpdateTestDesc("[INC]: PRx did not enter power transfer phase", -1);
            }

            return ret;
        }

        public void verify_tcloak_twake(QIvalidationhelper QiPktData, int start_index, int stop_index)
        {
            // A reason the device does not list in the ESDF gives a Warning rather than a failure.
            if (prxCloak_Reason_support_dictionary[reason])
            {
                // Collects every data-category MPP ASK packet in the window whose decoded cloak
                // reason equals the reason under test.
                var ask_cloak = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index
                        && x.msgType == (UInt32)MPP_PACKETID.ASK &&
                        ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.CLOAK_ASK_REASON_ENUM).DecodedVal == reason && x.msgCategory == MsgCategory.TYPE_DATA_MSG);

                // More than three packets are needed, because measurement starts at packet 1; four
                // packets give the pairs (1,2) and (2,3).
                if (ask_cloak.Count > 3)
                {
                    itest2.UpdateTestDesc(string.Format("twake: limit[{0} ≤ twake ≤ {1}]ms", EDS_PRxConst_MPP.tWake_cloak_min, EDS_PRxConst_MPP.tWake_cloak_max), -1);

                    //Checking tcloak interval
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ask_cloak[1]);
                    // Packet 0 is not measured; with 5 packets, the pairs checked are (1,2), (2,3)
                    // and (3,4).
                    for (int i = 2; i < ask_cloak.Count; i++)
                    {
                        // Exactly one ping-detected assertion must lie strictly between the two
                        // cloak packets; zero or several fail that pair.
                        var pingAssertMsg = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > ask_cloak[i - 1].iMsgInd &&
                        x.iMsgInd < ask_cloak[i].iMsgInd && x.msgType == (UInt32)MsgAssertionType.PING_DETECTED);

                        if (pingAssertMsg.Count == 1)
                        {
                            // The ping found here marks the start of the measured wake time.
                            verify_interval(ask_cloak[i - 1], ask_cloak[i], pingAssertMsg.First()); 
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc(string.Format("[FAIL]: Please check ping detected between {0}s and {1}s.", ask_cloak[i - 1].dStartTime, ask_cloak[i].dStartTime), -1);
                        }
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc(string.Format("[FAIL]: Expected count of cloak packets with reason {0}: > 3 , obtained count: {1}.", stringDict_prxCloak_Reason_support[reason], ask_cloak.Count), -1);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.Warning);
                itest2.UpdateTestDesc("DUT does not support cloak init reason " + stringDict_prxCloak_Reason_support[reason], -1);
            }

        }

        /// <summary>
        /// Measures twake from the ping assertion's stop time to the next cloak packet's start
        /// time, in seconds, and passes if it lies between 0.019 and 0.064 inclusive. For example,
        /// a ping stop at 1.200 and a packet start at 1.230 give 0.030, which is reported as 30ms
        /// and passes.
        /// </summary>
        public void verify_interval(QIMsg claok_1, QIMsg claok_2, AssersionMsg ping)
        {
            double temp = ping.dStopTime, temp1 = claok_2.dStartTime;
            double ms = temp1 - temp;
            string str = "";
            if (ms >= 0.019 && ms <= 0.064)
            {
                itest2.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                str = "[FAIL]: ";
            }
            // A description is added for every pair, pass or fail, and only failures get the FAIL
            // prefix.
            itest2.UpdateTestDesc(str + string.Format("Measurement between packets at {0}s and {1}s", claok_1.dStartTime,
                    claok_2.dStartTime) + string.Format("\ntwake: {0}ms", ms * 1000), -1);
        }


        /// <summary>
        /// Maps each test case variant, plain or GP, to its cloak reason code; any other test case
        /// leaves reason unchanged.
        /// </summary>
        public void get_reason()
        {
            switch (this.testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENTER_CLOAK_NATURAL_TPT:
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENTER_CLOAK_NATURAL_GP_TPT:
                    reason = (int)MPP_Cloak_Reason_EDS.GENERIC;
                    break;
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENTER_CLOAK_THERMALCONSTRAINED_TPT:
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENTER_CLOAK_THERMALCONSTRAINED_GP_TPT:
                    reason = (int)MPP_Cloak_Reason_EDS.THERMALLY_CONSTRAINED;
                    break;
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENTER_CLOAK_INSUFFICIENTPOWER_TPT:
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENTER_CLOAK_INSUFFICIENTPOWER_ADVP2_ADVP3_GP_TPT:
                    reason = (int)MPP_Cloak_Reason_EDS.INSUFFICIENT_POWER;
                    break;
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENTER_CLOAK_COEXMITIGATION_TPT:
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENTER_CLOAK_COEXMITIGATION_ADVP2_ADVP3_GP_TPT:
                    reason = (int)MPP_Cloak_Reason_EDS.COEX_MITIGATION;
                    break;
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENDOFCHARGE_TPT:
                case ComplianceTestEnum.MPP_PRX_CPX_CLOAK_ENDOFCHARGE_ADVP2_ADVP3_GP_TPT:
                    reason = (int)MPP_Cloak_Reason_EDS.END_OF_CHARGE;
                    break;
                // reason keeps its previous value, which is -1 if nothing has set it yet.
                default:
                    break;
            }
        }
        #endregion
    }
}
