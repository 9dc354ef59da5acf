/*
 * Runs one MPP power-transfer capture on a console coil, then grades it as a chain of dependent
 * checks added as child results to the test's result object. ExecuteTestcase starts the service
 * and, when the test is selected, runs the place and remove prompts, waits for messages and stores
 * the capture in qIvalidationhelpers. ValidateTest grades only the first stored capture and marks
 * the whole test Aborted when none exists. ValidateSubTest looks for the power transfer phase, the
 * 1071 mA load change, a stable run of Extended Control Error packets after that change, an
 * ASK_Encode_Select assertion, at least two later Extended Control Error packets and then the end
 * power transfer packet. The first missing step adds one Aborted or FAIL result and ends the
 * chain.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AppFrameWork;
namespace QiDataModelTPR.MPPTestCases.Communication_Physical_requirements
{
    /// <summary>
    /// Title: Verify ASK Encoding Parity Bit
    /// specification: Qi V2.0.1 Part 1/section 5.7.2
    /// </summary>
    public class TD_1_10_4_MPP_PTX_PHY_ASK_ENCODING_PARITYBITS : iTestCase
    {
        /// <summary>
        /// specific to that testcase alone
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details set by the caller; both ExecuteTestcase and ValidateTest read TestId and
        /// TestResultObject from it, so it must be set first.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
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
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest reads only the entry at index 0.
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
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Constructor 
        /// </summary>
        public TD_1_10_4_MPP_PTX_PHY_ASK_ENCODING_PARITYBITS()
        {
            // The communication object is fetched from QI_TesterCommCfg, and the ObjComm setter
            // can replace it afterwards.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool blRet=false;
            // The service starts and stops whether or not the test is selected; only a selected
            // test adds a capture.
            ObjComm.Start_Service(testCase.TestId, null,false);
            if (testCase.TestResultObject.m_IsSelected)
            {//check the current test is selected or not
                CoilType consolecoilType = CoilType.MPP_Console;
                // Same call as in the checksum test apart from its last argument, which is 0 here.
                ObjComm.startTestCase_MPP(4, consolecoilType, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 0);
                ObjComm.Pol_UserInteractions(TestAction.PlaceTestPTx, CoilType.LightLoad, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveTestPTx, consolecoilType, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
              
                //#################Prepare the stream of the msg#############################
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),  ComplianceSubtestEnum.MPP1, consolecoilType));
            }
            ObjComm.Stop_Service(testCase.TestId,null);
            return blRet;
        }
        /// <summary>
        /// Purpose: validate the testcase and updates the test results and descriptions common for both the subtest
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blRet = false;
            if (_qivalidation.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else {
                // With no capture the parent result itself is set to Aborted with a reason, so the
                // run is not left without a grade.
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return blRet;
        }
        public bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool blret = false;
            try
            {
                //*********************************PRoceed with the testing for ID 1 MPP ***********************//
                QiDataResultsModel.QITestResult a_End_to_End_Established = new QiDataResultsModel.QITestResult("TD_1_10_4 : Establish communication with BSUT",1);
                QiDataResultsModel.QITestResult a_PC1_15W = new QiDataResultsModel.QITestResult("TD_1_10_4 : Verify power level 15W", 2);
                QiDataResultsModel.QITestResult a_PC1_Inverted_Check_sum_Bit = new QiDataResultsModel.QITestResult("TD_1_10_4 : Verify Inverted Checksum", 3);
                QiDataResultsModel.QITestResult a_PC1_stable_Pow_Dev = new QiDataResultsModel.QITestResult("TD_1_10_4 : Verify stable power delivery", 4);
                QiDataResultsModel.QITestResult a_PC1_No_of_PT_attempts = new QiDataResultsModel.QITestResult("TD_1_10_4 : Verify PTX Attempts PT phase ", 5);
                QiDataResultsModel.QITestResult a_PC1_tTimeout = new QiDataResultsModel.QITestResult("TD_1_10_4 : Verify PTX Ttimeout  ", 6);
                // find the power transfer phase 
                QIPhaseControl ptp_wired_beacon = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PS_trans, 0, 0, MsgType.Extended_Control_Error);
                if (ptp_wired_beacon != null)
                {
                    // Searches the firmware assertion messages for the load change to 1071 mA.
                    AssersionMsg Irect = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 1071, EloadMode.LoadModulation);
                    if (Irect != null)
                    {
                        a_PC1_15W.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(a_PC1_15W, Irect, "Load current changed 1071mA at " + StaticHelpers.FormatTime(Irect.dStartTime));
                        testobj.AddTest(a_PC1_15W);
                        // Only packets after the load change count toward stability. Example: with
                        // the load change at index 40, packets at 38 and 39 are ignored and the
                        // run is sought from 41 on.
                        var PT_XCE_msgs = ptp_wired_beacon.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error && x.iMsgInd > Irect.iMsgInd);
                        // A returned index greater than zero marks a stable run and picks the
                        // packet from which the later searches start.
                        int ImsgInd = ObjComm.obj_MPPhelper.IsconsecutiveXCE(a_PC1_stable_Pow_Dev,out _, out _, PT_XCE_msgs, 3, 5);
                        if (ImsgInd > 0)
                        {
                            a_PC1_stable_Pow_Dev.UpdateTestResult(TestResult.PASS);
                            QIMsg msgXCE = PT_XCE_msgs.Find(x => x.iMsgInd == ImsgInd);
                            if (msgXCE != null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(a_PC1_stable_Pow_Dev, msgXCE, "Power level stable operating point found at " + StaticHelpers.FormatTime(msgXCE.dStartTime) );
                            testobj.AddTest(a_PC1_stable_Pow_Dev);

                            // The ASK_Encode_Select assertion must follow the stable packet; from
                            // here on the whole capture is searched, not only the phase.
                            AssersionMsg AskEncoding_Select = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgXCE.iMsgInd && x.msgType == MsgType.ASK_Encode_Select);
                            if (AskEncoding_Select != null)
                            {
                                var Re_attempt_impair_Xce = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > AskEncoding_Select.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                // Two or more Extended Control Error packets after the encoding
                                // change pass the attempts step; with fewer, it aborts and timing
                                // is not checked.
                                if (Re_attempt_impair_Xce.Count > 1)
                                {
                                    a_PC1_No_of_PT_attempts.UpdateTestResult(TestResult.PASS);
                                    testobj.AddTest(a_PC1_No_of_PT_attempts);

                                    // The end power transfer packet is sought only after the
                                    // second of those packets.
                                    var checkEnd_power_transfer = QIPktData.qIMsgs.Find(x => x.iMsgInd > Re_attempt_impair_Xce[1].iMsgInd && x.msgType == MsgType.ENDPT);
                                    if (checkEnd_power_transfer != null)
                                    {
                                        // Timing runs from the first packet after the encoding
                                        // change to the end packet, and the result object is
                                        // passed in for the helper to fill.
                                        ObjComm.obj_MPPhelper.verify_tTimeout_ParyBits_testcase(a_PC1_tTimeout, Re_attempt_impair_Xce[0], checkEnd_power_transfer, false);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(a_PC1_tTimeout, checkEnd_power_transfer);
                                    }
                                    else
                                    {
                                        // A missing end packet fails the timing step rather than
                                        // aborting it, and the result is still added below.
                                        a_PC1_tTimeout.UpdateTestResult(TestResult.FAIL);
                                        a_PC1_tTimeout.UpdateTestDesc("END power Transfer was not found");
                                    }
                                    testobj.AddTest(a_PC1_tTimeout);

                                }
                                else
                                {
                                    a_PC1_No_of_PT_attempts.UpdateTestResult(TestResult.Aborted);
                                    a_PC1_No_of_PT_attempts.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                    testobj.AddTest(a_PC1_No_of_PT_attempts);
                                }
                            }
                            else
                            {
                                a_PC1_No_of_PT_attempts.UpdateTestResult(TestResult.Aborted);
                                a_PC1_No_of_PT_attempts.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                testobj.AddTest(a_PC1_No_of_PT_attempts);
                            }
                        }
                        else
                        {
                            a_PC1_stable_Pow_Dev.UpdateTestResult(TestResult.FAIL);
                            a_PC1_stable_Pow_Dev.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                            testobj.AddTest(a_PC1_stable_Pow_Dev);
                        }
                    }
                    else
                    {
                        a_PC1_15W.UpdateTestResult(TestResult.Aborted);
                        a_PC1_15W.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(a_PC1_15W);
                    }
                }
                else
                {
                    a_End_to_End_Established.UpdateTestResult(TestResult.Aborted);
                    a_End_to_End_Established.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(a_End_to_End_Established);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; child results already added remain on testobj and
                // the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return blret;
        }
    }
}
