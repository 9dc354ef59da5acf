/*
 * Runs one MPP power-transfer capture on a console coil, then grades it as a chain of dependent
 * checks, each stored as a child result on the test's result object. ExecuteTestcase starts the
 * tester service and, when the test is selected, runs the place and remove prompts, waits for
 * messages and stores the capture as a QIvalidationhelper in qIvalidationhelpers. ValidateTest
 * grades only the first stored capture. ValidateSubTest looks in turn for the power transfer
 * phase, a 1071 mA load change, a stable run of Extended Control Error packets, an
 * ASK_Demod_Select assertion and the packets after it, and the first missing step adds an Aborted
 * or FAIL result and ends the chain. The checksum step passes when the first packet after that
 * assertion carries a checksum that does not match, and the last step checks timing up to the end
 * power transfer packet.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
namespace QiDataModelTPR.MPPTestCases.Communication_Physical_requirements
{
    /// <summary>
    /// Title: Verify ASK Demodulation Checksum
    /// specification: Qi V2.0.1 Part 1/section 5.7.2
    /// </summary>
    public class TD_1_10_4_MPP_PTX_PHY_ASK_DEMOD_ASK_ENCODING_CHECKSUM : iTestCase
    {
        /// <summary>
        /// specific to that testcase alone
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details set by the caller; ExecuteTestcase and ValidateTest both read TestId and
        /// TestResultObject from it, so it must be set before either runs.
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
        /// ExecuteTestcase appends to this list on each selected run, but ValidateTest grades only
        /// the entry at index 0.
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
        public TD_1_10_4_MPP_PTX_PHY_ASK_DEMOD_ASK_ENCODING_CHECKSUM()
        {
            // The communication object comes from QI_TesterCommCfg rather than being created here;
            // the ObjComm setter can replace it later.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool blRet = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still starts and stops the service but adds no capture.
            ObjComm.Start_Service(testCase.TestId, null,false);
            
            if (testCase.TestResultObject.m_IsSelected)
            {//check the current test is selected or not
                CoilType consolecoilType = CoilType.MPP_Console; 
                // The coil type chosen here is also tagged onto the captured helper below, so the
                // session and its capture agree.
                ObjComm.startTestCase_MPP(4, consolecoilType, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 1);
                ObjComm.Pol_UserInteractions(TestAction.PlaceTestPTx, CoilType.LightLoad, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveTestPTx, consolecoilType, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //#################Prepare the stream of the msg#############################
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),  ComplianceSubtestEnum.MPP1, consolecoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return blRet;
        }
        /// <summary>
        /// Purpose: validate the testcase and updates the test results and descriptions common for both the subtest
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blRet = false;
            // With no stored capture nothing is graded and the parent result is left as it was.
            if (_qivalidation.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after ValidateSubTest has added its child results, so the parent result is
                // re-applied once they are all in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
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
                QiDataResultsModel.QITestResult a_PC1_Inverted_Parity_Bit = new QiDataResultsModel.QITestResult("TD_1_10_4 : Verify Inverted parity bit", 3);
                QiDataResultsModel.QITestResult a_PC1_stable_Pow_Dev = new QiDataResultsModel.QITestResult("TD_1_10_4 : Verify stable power delivery", 4);
                QiDataResultsModel.QITestResult a_PC1_tTimeout = new QiDataResultsModel.QITestResult("TD_1_10_4 : Verify tTimeout", 5);
                QiDataResultsModel.QITestResult a_Xce_msgs_number = new QiDataResultsModel.QITestResult("TD_1_10_4 : Verify PTX Ttimeout  ", 6);
                // find the power transfer phase 
                QIPhaseControl ptp_wired_beacon = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PS_trans, 0, 0, MsgType.Extended_Control_Error);
                if (ptp_wired_beacon != null)
                {
                    // Searches the firmware assertion messages for the load change to 1071 mA that
                    // the result text below reports.
                    AssersionMsg end_Power_state = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 1071, EloadMode.LoadModulation);
                    if (end_Power_state != null)
                    {
                        a_PC1_15W.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(a_PC1_15W, end_Power_state, "Load current changed 1071mA at " + StaticHelpers.FormatTime(end_Power_state.dStartTime));
                        testobj.AddTest(a_PC1_15W);
                        // Only Extended Control Error packets inside the found phase are checked
                        // for stability, and unlike the parity-bit test they are not limited to
                        // packets after the load change.
                        var PT_XCE_msgs = ptp_wired_beacon.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error);
                        // A returned index greater than zero marks a stable run; that index
                        // locates the packet from which every later search starts.
                        int ImsgInd = ObjComm.obj_MPPhelper.IsconsecutiveXCE(a_PC1_stable_Pow_Dev,out _, out _, PT_XCE_msgs, 3, 5);
                        if (ImsgInd > 0)
                        {
                            a_PC1_stable_Pow_Dev.UpdateTestResult(TestResult.PASS);
                            QIMsg msgXCE = PT_XCE_msgs.Find(x => x.iMsgInd == ImsgInd);
                            if (msgXCE != null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(a_PC1_stable_Pow_Dev, msgXCE, "Power level stable operating point found at "+StaticHelpers.FormatTime(msgXCE.dStartTime));
                            testobj.AddTest(a_PC1_stable_Pow_Dev);

                            
                            // The ASK_Demod_Select assertion must come after the stable packet;
                            // from here on the whole captured message list is searched, not only
                            // the phase.
                            AssersionMsg parity_Invert = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgXCE.iMsgInd  && x.msgType == MsgType.ASK_Demod_Select);
                            if (parity_Invert != null)
                            {
                                var Re_attempt_impair_Xce = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > parity_Invert.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                // At least two later Extended Control Error packets are needed:
                                // the first is checked for its checksum and the second bounds the
                                // search for the end packet.
                                if (Re_attempt_impair_Xce.Count > 1)
                                {
                                    // FindAll with a predicate that is always true returns a new
                                    // list holding every byte of the packet.
                                    List<byte> byteValue = Re_attempt_impair_Xce[0].PktByteList.FindAll(x => true);
                                    if(byteValue.Count==3 )
                                    {
                                        // The three bytes are taken as two data bytes and a
                                        // checksum, and the step passes when their XOR differs
                                        // from the third byte. Example: 0x12 ^ 0x34 = 0x26, so
                                        // bytes 0x12, 0x34, 0x26 match and abort, while a third
                                        // byte of 0x27 passes.
                                        if (((byteValue[0] ^ byteValue[1]) == byteValue[2]) == false)
                                            a_PC1_tTimeout.UpdateTestResult(TestResult.PASS);
                                        else
                                        {
                                            a_PC1_tTimeout.UpdateTestDesc("Invalid Checksum XCE packet was not found, verify & rerun");
                                            a_PC1_tTimeout.UpdateTestResult(TestResult.Aborted);
                                        }
                                        // This result is added whether it passed or aborted, and
                                        // the timing check below runs in both cases.
                                        testobj.AddTest(a_PC1_tTimeout);
                                        // The end power transfer packet is sought only after the
                                        // second re-attempt packet, not after the first.
                                        var checkEnd_power_transfer = QIPktData.qIMsgs.Find(x => x.iMsgInd > Re_attempt_impair_Xce[1].iMsgInd && x.msgType == MsgType.ENDPT);
                                        if (checkEnd_power_transfer != null)
                                        {
                                            // Timing runs from the first packet after the
                                            // ASK_Demod_Select assertion to the end packet, and
                                            // the result object is passed in for the helper to
                                            // fill.
                                            ObjComm.obj_MPPhelper.verify_tTimeout_ParyBits_testcase(a_Xce_msgs_number, Re_attempt_impair_Xce[0], checkEnd_power_transfer, false);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(a_Xce_msgs_number, checkEnd_power_transfer);
                                        }
                                        else
                                        {
                                            a_Xce_msgs_number.UpdateTestResult(TestResult.FAIL);
                                            a_Xce_msgs_number.UpdateTestDesc("END power Transfer was not found");
                                        }
                                        testobj.AddTest(a_Xce_msgs_number);

                                       
                                    }
                                    else
                                    {
                                        // A packet without exactly three bytes cannot be split
                                        // into two data bytes and a checksum, so the step aborts
                                        // and timing is not checked.
                                        a_PC1_tTimeout.UpdateTestResult(TestResult.Aborted);
                                        a_PC1_tTimeout.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                        testobj.AddTest(a_PC1_tTimeout);
                                    }
                                   

                                }
                                else
                                {
                                    a_PC1_tTimeout.UpdateTestResult(TestResult.Aborted);
                                    a_PC1_tTimeout.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                    testobj.AddTest(a_PC1_tTimeout);
                                }
                            }
                            else
                            {
                                a_PC1_tTimeout.UpdateTestResult(TestResult.Aborted);
                                a_PC1_tTimeout.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                testobj.AddTest(a_PC1_tTimeout);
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
                    // Without a power transfer phase only this first result is added; none of the
                    // later checks are reported.
                    a_End_to_End_Established.UpdateTestResult(TestResult.Aborted);
                    a_End_to_End_Established.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(a_End_to_End_Established);
                }
            }
            catch(Exception ex)
            {
                 // An exception is only logged; child results added before it stay on testobj and
                 // the method still returns normally.
                 FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return blret;
        }
    }
}
