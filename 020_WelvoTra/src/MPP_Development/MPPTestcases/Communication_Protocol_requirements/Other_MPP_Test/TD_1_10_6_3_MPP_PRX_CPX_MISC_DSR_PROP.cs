/*
 * Checks that a PRx answers in-band PROP packets from the PTx with DSR/nd. The constructor sets
 * the expected 360 kHz power-transfer packet, and ExecuteTestcase captures traffic from tester
 * test case 3. ValidateSubtest then checks the 128 kHz and 360 kHz assertions and picks the PROP
 * packet type from the test case enum. Next it confirms the power transfer phase and only then
 * checks up to ten PROP packets and their replies. START_INDEX and STOP_INDEX are shared fields
 * that each step moves forward, so the call order matters. itest1 and itest2 are merged into the
 * main result in the finally block.
 */
using AppFrameWork;
using DorvoNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Other_MPP_Test
{
     public class TD_1_10_6_3_MPP_PRX_CPX_MISC_DSR_PROP:iTestCase
    {
        #region "PROPERTIES"
        private QI_TesterCommCfg m_ObjComm = null;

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

        private TestCaseDetails testObj = null;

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
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion
        /// <summary>
        /// Shared search window over message indices, starting at -1 so the first assertion search
        /// begins at the start of the capture. map_update_itest, verify_cts_1 and the PROP loop all
        /// overwrite these two fields.
        /// </summary>
        private int START_INDEX = -1;
        private int STOP_INDEX = -1;
        /// <summary>
        /// Default that stays in place when the test case enum matches no case in get_prop_packet.
        /// </summary>
        private MsgType prop_packet = MsgType.Power_Transmitter_Data_Not_Available;

        private QITestResult itest1 = new QITestResult("Verify power transfer phase", (int)TestType.Functional);
        private QITestResult itest2 = new QITestResult("Verify PROP packets and response", (int)TestType.Validation);
        /// <summary>
        /// PROP packets found after the power transfer phase, trimmed to the first ten when at
        /// least ten exist.
        /// </summary>
        private List<QIMsg> PROP_list = new List<QIMsg>();
        #region "TEST CONSTRUCTOR"
        /// <summary>
        /// Registers the EPT packet as the expected 360 kHz packet for the power transfer phase,
        /// with multiple conditions enabled. verify_cts_1 depends on this setup.
        /// </summary>
        public TD_1_10_6_3_MPP_PRX_CPX_MISC_DSR_PROP()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            var VALIDCOND = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForPTPhase_360kHz(MsgType.MT_DSR_WPT_EPT_5_MENDATORY_BFTO_DETECTION_7_ND_0_Y_WPT_VERSION_7_6_Y_EPT_FIELD_5_4_3_MENDATORY);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.OpFreq_360_kHz, Phase_Type.PLA_PKT, VALIDCOND);
        }
        #endregion

        #region "TEST EXECUTION"
        /// <summary>
        /// Unlike the GET response-time test, this always runs: it starts the service, runs tester
        /// test case 3 on all frequencies, waits for a time scaled by the number of selected cases,
        /// stores one capture and stops the service.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retvalue = false;
            //Starts service
            ObjComm.Start_Service(testCase.TestId, null, false);
            int iTestTimerInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType _kHz = CoilType.CoilTypeAll;
            ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PT_TO_BE_DETERMINED, true, OperatingFrequency.OpFreqAll);
            ObjComm.waitforvalidMsgs((int)MPP_TestCase_Phase_TPT.PT_TO_BE_DETERMINED, iTestTimerInSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, _kHz));
            //Stop service
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retvalue;
        }
        #endregion
        #region "Validation"
        /// <summary>
        /// With no capture stored, the test is Blocked; otherwise the first capture is validated.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;//Test Result Status
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retVal;
        }
        /// <summary>
        /// The 128 kHz and then the 360 kHz assertion must pass, each moving START_INDEX forward. A
        /// failure returns early, but the finally block still merges both results. The PROP type
        /// must be chosen before get_all_prop_packet filters on it.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retvalue = false; 
            try
            {
                var _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                var _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                STOP_INDEX = QiPktData.tcParams.TestStopInd;
                bool bRetvalue = false;
                bRetvalue = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref START_INDEX, "128kHz");
                if (!bRetvalue)
                {
                    return retvalue;
                }
                bRetvalue = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref START_INDEX, "360kHz");
                if (!bRetvalue)
                {
                    return retvalue;
                }
                get_prop_packet();
                bool found = verify_cts_1(QiPktData);
                if (found)
                {
                    get_all_prop_packet(QiPktData);
                }
            }
            catch (Exception ex)
            {
                //Write Logs
               FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                ///Update main result
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> {itest1, itest2 });
            }
            return retvalue;
        }
        /// <summary>
        /// Moves START_INDEX to the mapped message, so later searches begin after it.
        /// </summary>
        private void map_update_itest(QIMsg msg, QITestResult testobj)
        {
            //Update testresult
            if (msg != null)
            {
                START_INDEX = msg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg);
            }
        }
        /// <summary>
        /// Returns whether the power transfer phase was confirmed and moves START_INDEX to the
        /// index VerifyPRxPTPhase reports.
        /// </summary>
        private bool verify_cts_1(QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            var iFound = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, START_INDEX, STOP_INDEX, false, true);
            retVal = iFound.Item1;
            START_INDEX = iFound.Item2;
            return retVal;
        }

        /// <summary>
        /// Each LOOP variant has two test case enums, one plain and one BPE, and both map to the
        /// same PROP packet type.
        /// </summary>
        private void get_prop_packet()
        {
            switch (testCase.TestCaseEnum)
            {
                //SPPR for Loop PRx-LOOP1k
                case ComplianceTestEnum.PRX_CPX_MISC_MAD_513_REQ_001559_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP1k_MPP:
                case ComplianceTestEnum.PRX_CPX_BPE_027_519_002350_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP1k_BPE_MPP:
                   prop_packet = MsgType.MT_DSR_WPT_CONVERTER_SETTING_Y_13_PROP_LOOP1k;
                    break;
                //SPPR for Loop PRx-LOOP2k
                case ComplianceTestEnum.PRX_CPX_MISC_MAD_520_REQ_001560_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP2k_MPP:
                case ComplianceTestEnum.PRX_CPX_BPE_036_526_002351_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP2k_BPE_MPP:
                    prop_packet = MsgType.MT_DSR_WPT_CONVERTER_SETTING_Y_14_PROP_LOOP2k;
                    break;
                //SPPR for Loop PRx-LOOP3k
                case ComplianceTestEnum.PRX_CPX_MISC_MAD_527_REQ_001561_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP3k_MPP:
                case ComplianceTestEnum.PRX_CPX_BPE_040_533_002352_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP3k_BPE_MPP:
                    prop_packet = MsgType.MT_DSR_WPT_CONVERTER_SETTING_Y_15_PROP_LOOP3k;
                    break;
                //SPPR for Loop PRx-LOOP4k
                case ComplianceTestEnum.PRX_CPX_MISC_MAD_534_REQ_001562_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP4k_MPP:
                case ComplianceTestEnum.PRX_CPX_BPE_044_540_002353_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP4k_BPE_MPP:
                    prop_packet = MsgType.MT_DSR_WPT_CONVERTER_SETTING_Y_18_PROP_LOOP4k;
                    break;
                //SPPR for Loop PRx-LOOP5k
                case ComplianceTestEnum.PRX_CPX_MISC_MAD_541_REQ_001563_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP5k_MPP:
                case ComplianceTestEnum.PRX_CPX_BPE_048_547_002354_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP5k_BPE_MPP:
                    prop_packet = MsgType.MT_DSR_WPT_CONVERTER_SETTING_Y_23_PROP_LOOP51k;
                    break;
                //SPPR for Loop PRx-LOOP6k
                case ComplianceTestEnum.PRX_CPX_MISC_MAD_548_REQ_001564_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP6k_MPP:
                case ComplianceTestEnum.PRX_CPX_BPE_052_554_002355_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP6k_BPE_MPP:
                    prop_packet = MsgType.MT_DSR_WPT_CONVERTER_SETTING_Y_28_PROP_LOOP61k;
                    break;
                //SPPR for Loop PRx-LOOP7k
                case ComplianceTestEnum.PRX_CPX_MISC_MAD_555_REQ_001565_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP7k_MPP:
                case ComplianceTestEnum.PRX_CPX_BPE_056_561_002356_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP7k_BPE_MPP:
                    prop_packet = MsgType.MT_DSR_WPT_CONVERTER_SETTING_Y_46_PROP_LOOP7k;
                    break;
                //SPPR for Loop PRx-LOOP8k
                case ComplianceTestEnum.PRX_CPX_MISC_MAD_562_REQ_001566_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP8k_MPP:
                case ComplianceTestEnum.PRX_CPX_BPE_060_568_002357_Testing_PRx_for_Inband_PROP_response_to_PTx_for_Loop_PRx_LOOP8k_BPE_MPP:
                    prop_packet = MsgType.MT_DSR_WPT_CONVERTER_SETTING_Y_86_PROP_LOOP8k;
                    break;
            }
        }
        /// <summary>
        /// PROP and ATN packets are both taken from the DSR category, strictly between the current
        /// indices. With fewer than ten PROP packets the result is Blocked, and the ATN count plus
        /// the first ATN are noted, but the packets found are still checked one by one. For
        /// example, PROP packets at 40, 55 and 70 give windows (40,55), (55,70) and (70, total
        /// message count).
        /// </summary>
        private void get_all_prop_packet(QIvalidationhelper QiPktData)
        {
            PROP_list = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd < STOP_INDEX && x.msgType == prop_packet && x.msgCategory == MsgCategory.DSR);
            var ATN_list = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd < STOP_INDEX && x.msgType == MsgType.MT_ATN && x.msgCategory == MsgCategory.DSR);
            if (PROP_list.Count > 0)
            {
                if (PROP_list.Count >= 10)
                    PROP_list = PROP_list.Take(10).ToList();
                else
                {
                    itest2.UpdateTestResult(TestResult.Blocked);
                    itest2.UpdateTestDesc($"[{TestDescriptionStatus.UNC}]: {PROP_list.Count}/10 {prop_packet} packets were found");
                    itest2.UpdateTestDesc($"{ATN_list.Count} ATN packets were found");
                    if (ATN_list.Count > 0)
                        map_update_itest(ATN_list.First(), itest2);
                }
                //Validate each packet
                for (int ii = 1; ii <= PROP_list.Count; ++ii)
                {
                    // ii is 1-based, so PROP_list[ii] is the next packet and its index closes the
                    // current window.
                    if (ii < PROP_list.Count)
                        STOP_INDEX = PROP_list[ii].iMsgInd;
                    else
                    {
                        // The last window runs to the end of the whole capture, not to the test
                        // stop index.
                        STOP_INDEX = QiPktData.allmgs.Count;
                    }

                    //Add each test test scenario to screen
                    //New iTEST scenario
                    QITestResult curr_index = new QITestResult($"Sequence-{ii}", (int)TestType.Sequence);
                    //Update testresult
                    map_update_itest(PROP_list[ii - 1], curr_index);
                    curr_index.UpdateTestDesc($"PTx: {PROP_list[ii - 1].msgType.ToString()}, {PROP_list[ii - 1].dStartTime}s");
                    // This relies on map_update_itest having just set START_INDEX to this PROP
                    // packet's index, so the reply is searched only after it.
                    check_prop_response(curr_index, QiPktData, PROP_list[ii - 1]);
                    itest2.AddTest(curr_index, true);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.Blocked);
                itest2.UpdateTestDesc($"[{TestDescriptionStatus.UNC}]:{prop_packet} packets were not found");
                itest2.UpdateTestDesc($"{ATN_list.Count} ATN packets were found");
                if (ATN_list.Count > 0)
                    map_update_itest(ATN_list.First(), itest2);
            }
        }

        /// <summary>
        /// Takes the first CTS message in the window, skipping extended control error and EPT
        /// packets, as the PRx reply. It passes only when that message is GET_TIME with the decoded
        /// no-data value 85; any other first reply, or none, fails.
        /// </summary>
        private void check_prop_response(QITestResult testobj, QIvalidationhelper QiPktData, QIMsg prop)
        {
            QIMsg response = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd < STOP_INDEX && x.msgCategory == MsgCategory.CTS && x.msgType != MsgType.MT_SDF_EXTENDED_CONTROL_ERROR_17_ND && x.msgType != MsgType.MT_DSR_WPT_EPT_5_MENDATORY_BFTO_DETECTION_7_ND_0_Y_WPT_VERSION_7_6_Y_EPT_FIELD_5_4_3_MENDATORY);
            if (response!=null&&response.msgType==MsgType.MT_SDF_GET_TIME && ObjComm.obj_MPPhelper.GetQIdecodedElement(response.iMsgElements, MsgDecodedEnum.NO_DATA_AFTER_REQUEST).DecodedVal == 85)
            {
                map_update_itest(response, testobj);
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc($"PRx: DSR/nd, {response.dStartTime}s");
            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc($"[{TestDescriptionStatus.NRP}]: DSR/nd response was not found");
            }
        }

        #endregion

    }
}
