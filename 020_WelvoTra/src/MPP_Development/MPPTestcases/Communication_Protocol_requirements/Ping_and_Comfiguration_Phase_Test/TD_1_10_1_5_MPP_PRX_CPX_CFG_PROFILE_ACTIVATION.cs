/*
 * Drives one MPP profile-activation test case on the tester and then grades the captured message
 * log. ExecuteTestcase starts the service, triggers the sub-test, waits for traffic and stores the
 * captured messages in a validation helper. ValidateTest later passes the first stored helper to
 * ValidateSubtest. ValidateSubtest locates the 128kHz and 360kHz assertions, keeps them in the two
 * assertion fields and finds the XID packet between them; a B1/b7 value of 1 selects the
 * restricted-mode checks, any other value the full-mode checks. The check helpers walk the message
 * list by index, each search starting where an earlier match ended, and post PASS, FAIL or MANUAL
 * into a tree of QITestResult objects that is merged into the main result at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.Windows.Forms;
using AppFrameWork;
using WelvoTra;
using System.Drawing.Drawing2D;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Ping_and_Comfiguration_Phase_Test
{
    public class TD_1_10_1_5_MPP_PRX_CPX_CFG_PROFILE_ACTIVATION : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one helper per call when the case is selected.
        /// ValidateTest reads only the first entry, and an empty list yields a MANUAL result.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set from the captured helper in ValidateSubtest and read by VerifyFullMode and
        /// VerifyRestrictedMode, so those checks must run after it. When _360kHzAssertion is null,
        /// both mode checks take their MANUAL "failed to reping" branch.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Must be set before either run method is called, since ExecuteTestcase and ValidateTest
        /// both dereference it for TestId and TestResultObject.
        /// </summary>
        public TestCaseDetails testCase { set { testObj = value; } get { return testObj; } }

        /// <summary>
        /// Communication object for selecting the interface
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }

        /// <summary>
        /// represents validation Helper object which used to store packets and perform validation.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        ///Default Constructor
        /// </summary>
        public TD_1_10_1_5_MPP_PRX_CPX_CFG_PROFILE_ACTIVATION()
        {
            // Registers the expected identification-phase packet list with the MPP helper as the
            // ping-phase sequence at the default frequency. This happens once here, before
            // ExecuteTestcase starts the service.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            List<PacketDataModel> lstidconexp = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.Identification);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Frequency_Default, Phase_Type.Ping_Phase, lstidconexp, true);
        }
        /// <summary>
        /// this method is used to start testcase execution for the selected testcases.
        /// </summary>
        /// <returns></returns>
        public Boolean ExecuteTestcase()
        {
            Boolean RetVal = false;

            // Starts the tester service for this test id with the ID configuration. Stop_Service
            // at the end runs whether or not the case was selected, so the service is always
            // closed again.
            m_ObjComm.Start_Service(testCase.TestId, null, false, ConfigParameters.ID);

            // The total wait scales with the number of selected test cases: with three cases
            // selected, the wait is three times the per-case constant.
            int TestCaseWaittime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            ////Test Case Section 2, Subcase (a)
            if (testCase.TestResultObject.m_IsSelected)
            {
                ////Send Start TestCase cmd packet and validate
                ObjComm.startTestCase_MPP(StartTestCases.SubTest5_b, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.SenderPingPhase_MPP, false, 0);

                ////Wait to capture corresponding messages for mpp_ID_CFG_PROFILE
                ObjComm.waitforvalidMsgs(10, TestCaseWaittime , ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Snapshots the messages captured so far into a helper tagged as subtest a with
                // the coil type, for ValidateTest to grade later.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.a, testCase.TestResultObject.TestCoilType));
            }

            m_ObjComm.Stop_Service(testCase.TestId, null, false);

            return RetVal;
        }
        /// <summary>
        /// 1.10.1.5 Adapter MPP profile activation
        /// </summary>
        /// <returns></returns>
        public Boolean ValidateTest()
        {
            Boolean RetVal = false;

            // Only the first helper is validated; ExecuteTestcase adds at most one helper per
            // call.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject , qIvalidationhelpers[0]);
                // Feeds the result back through UpdateTestResult after ValidateSubtest has merged
                // its sub-results into the same object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // The list is empty when the case was not selected or ExecuteTestcase was not run,
                // so the outcome is left for manual review.
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return RetVal;
        }
        /// <summary>
        /// Verify xid packet at 128k and restaricted/full mode of operations
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj , QIvalidationhelper QiPktData)
        {
            bool testRes = false;
            // itest1 covers the XID check. itest2 starts unnamed; whichever mode check runs names
            // and fills it, and it stays empty if no XID packet is found.
            QITestResult itest1 = new QITestResult("Verify ID packet at 128kHz", 1);
            QITestResult itest2 = new QITestResult("", 2);
            try
            {
                // Passed by ref to CheckForAssertionStatus so the check can move it to the 128kHz
                // assertion; the XID and 128kHz searches start from here.
                int _128StartIndex =0;
                int _360StartIndex = QiPktData.tcParams.TestStopInd; //to avoid the false getting by index 0
                int stopIndex = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
         
               bool res1= false;
                res1 = m_ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion , ref _128StartIndex , "128kHz" , true);
                // Without the 128kHz assertion nothing else is checked. The early return still
                // runs the finally block, so itest1 and the empty itest2 are posted.
                if (!res1)
                    return testRes;

                // This return value is overwritten without being read; the mode checks test
                // _360kHzAssertion for null instead.
                res1 = m_ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion , ref _360StartIndex , "360kHz" , false);
                bool xidVrfyStatus, bXIDPktFnd;
                //  //RES_2.9.2.1_MPP-AppSpec-XID-0
                xidVrfyStatus = VerifyXIDPkt(QiPktData.allmgs, itest1, _128StartIndex, _360StartIndex, out bXIDPktFnd);

                // With no XID packet between the two start indices, neither mode is checked;
                // VerifyXIDPkt has already marked itest1 FAIL.
                if (bXIDPktFnd)
                {
                // xidVrfyStatus is true only when B1/b7 equals 1, which selects the
                // restricted-mode checks; any other value selects full mode.
                if (xidVrfyStatus)
                {
                    //verify for Restricted mode
                    VerifyRestrictedMode( QiPktData, itest2, _128StartIndex, _360StartIndex, stopIndex);
                }
                else
                {
                    //verify for full mode
                    VerifyFullMode( QiPktData, itest2, _128StartIndex, _360StartIndex, stopIndex);
                }
                }
            }
            catch (Exception exp)
            {
                // An exception inside the checks is logged rather than thrown, so the results
                // reached so far are still posted by the finally block.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + exp);
            }
            finally
            {

                // Runs on every path, including the early return and exceptions, merging itest1
                // and itest2 into the main result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QiDataResultsModel.QITestResult>() { itest1, itest2 });
            }

            return testRes;
        }
        /// <summary>
        /// if XID Packet is available, proceed to Verify the Full Mode
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="itest2"></param>
        /// <param name="StInd"></param>
        /// <param name="_360StInd"></param>
        /// <param name="SpInd"></param>
        private void VerifyFullMode(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, int _360StInd, int SpInd)
        {
            // Stays false unless the 360kHz negotiation check runs and passes.
            bool res1 = false;
            // Names the itest2 container that ValidateSubtest created without a name.
            itest2.TestName = "Verify MPP full mode";

            // Checks the 128kHz sequence (CFG, MPP pattern, SRQ/freqsel, SRQ/en, EPT/rep) in the
            // window up to the 360kHz start; the chain stops at the first missing packet.
            bool res1_ = Verify128FreqModeExpPkts(QiPktData.allmgs, itest2, StInd, _360StInd);

            QITestResult itest2_1 = new QITestResult("Verify TPT repings at 360kHz" , 2);
            
            // Both operands of & are evaluated. The 360kHz checks run only when the reping
            // assertion exists and the 128kHz sequence passed.
            if (_360kHzAssertion != null & res1_)
            {
                itest2_1.UpdateTestResult(TestResult.PASS);
                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2_1, _360kHzAssertion, "TPT repings at 360kHz at " + StaticHelpers.FormatTime(_360kHzAssertion.dStartTime));
                itest2.AddTest(itest2_1);
                QITestResult itest2_2 = new QITestResult("Verify MPP negotiation packets", 2);
                res1 = Verify360kHzPktForFullMode(QiPktData, itest2_2, _360StInd, SpInd);
                itest2.AddTest(itest2_2);
            }
            else
            {
                // This branch is also taken when the assertion exists but the 128kHz sequence
                // failed, so the MANUAL reping note can sit beside a failed 128kHz check.
                itest2_1.UpdateTestResult(TestResult.MANUAL);
                itest2_1.UpdateTestDesc("TPT failed to reping at 360kHz");
                itest2.AddTest(itest2_1);
            }
            // Full mode passes only if both the 128kHz sequence and the 360kHz negotiation check
            // passed.
            if (res1_ & res1)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                itest2.UpdateTestDesc("MPP proceeds full mode as advertised by MPP-XID");
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("MPP failed to proceed full mode as advertised by MPP-XID");
            }
        }
        /// <summary>
        /// Verify 360kHZ packets for full mode Operation
        /// </summary>
        /// <param name="QiPktData">Object of (allmsgs,tcparams etc) </param>
        /// <param name="itest2">object for posting results</param>
        /// <param name="_360StInd"> 360kHz StartTime ind</param>
        /// <param name="spInd"> Overall test time end ind</param>
        private bool Verify360kHzPktForFullMode(QIvalidationhelper QiPktData, QITestResult itest2, int _360StInd , int spInd)
        {
            bool testRes = false;
            //check for mpp cfg packet            
            QIMsg tempmsg = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Configuration, _360StInd, spInd, false, MsgCategory.MPP);
            // Negotiation packets are looked for only after an MPP CFG packet found at 360kHz; the
            // local start index then moves to that CFG packet.
            if (tempmsg != null)
            {
                _360StInd = tempmsg.iMsgInd;
                QITestResult negows = new QITestResult();
                // Reads qIMsgs rather than allmgs and keeps only messages strictly between the CFG
                // packet and the stop index, so the CFG packet itself is excluded.
                List<QIMsg> lstnego1 = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > _360StInd & x.iMsgInd < spInd);
                // negows is a scratch result; only the returned flag decides PASS or FAIL here.
                bool negores = m_ObjComm.obj_MPPhelper.ValidateNegotiationflowCheck(negows, lstnego1, false, false );
                if (negores)
                {
                    testRes = true;
                    itest2.UpdateTestResult(TestResult.PASS);
                    itest2.UpdateTestDesc("Verified negotiation phase packets at 360kHz");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("Couldn't capture the negotiation phase packets at 360kHz");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("Couldn't capture CFG packet at 360kHz");
            }
            return testRes;
        }
        /// <summary>
        /// Verify Exp Packets at 128kHz if it exist
        /// </summary>
        /// <param name="allmgs"></param>
        /// <param name="itest2"></param>
        /// <param name="stInd"> 128kHz StartTime ind</param>
        /// <param name="_360StInd">360Hz messages start ind</param>
        private bool Verify128FreqModeExpPkts(List<iMsg> allmgs, QITestResult itest2 , int stInd , int _360StInd  )
        {
            QITestResult itest2_1 = new QITestResult("Verify MPP pattern is sent after CFG packet", 1);
            // VerifyMPPPattern moves stInd to the CFG packet's index, not the pattern's, so the
            // SRQ search begins at the CFG packet.
            bool res1 = VerifyMPPPattern(allmgs, itest2_1, ref stInd, _360StInd);
            if (res1)
            {
                itest2.AddTest(itest2_1);
                QITestResult itest2_2 = new QITestResult("Verify SRQ/freqsel, SRQ/en and EPT/rep packets", 1);
                // Each request search starts at the index left by the previous step and, on
                // success, moves it to the matching ACK. This enforces the order freqsel, ACK, en,
                // ACK, EPT/rep; 240 is the expected decoded Frequency_Selection value.
                res1 = VerifyExpectedPktsWithRes(allmgs, itest2_2, ref stInd, _360StInd, MsgType.Specific_Request, MsgDecodedEnum.Frequency_Selection, 240, "SRQ/freqsel");
                if (res1)
                    res1 = VerifyExpectedPktsWithRes(allmgs, itest2_2, ref stInd, _360StInd, MsgType.Specific_Request, MsgDecodedEnum.Frequency_Selection, 0, "SRQ/en");
                if (res1)
                    res1 = VerifyEptPkt(allmgs, itest2_2, ref stInd, _360StInd, MsgType.End_Power_Transfer, MsgDecodedEnum.Reping, 12, "EPT/rep");
                // All three checks post to itest2_2, and the chain stops at the first failure, so
                // the failing step is the last to update it.
                itest2.AddTest(itest2_2);
            }
            else
            {
                ////verified MPP pattern is not sent in 128, fail the test
                itest2.AddTest(itest2_1);
            }
            // True only if the pattern and all three request checks passed.
            return res1;
        }
        /// <summary>
        /// verify exp packets with return result
        /// </summary>
        /// <param name="allmgs"></param>
        /// <param name="itest2"></param>
        /// <param name="stInd"></param>
        /// <param name="_360StInd"></param>
        /// <param name="msgType"></param>
        /// <param name="decodeEnum"></param>
        /// <param name="expVal"></param>
        /// <param name="desc"></param>
        /// <returns></returns>
        private bool VerifyExpectedPktsWithRes(List<iMsg> allmgs, QITestResult itest2, ref int stInd, int _360StInd, MsgType msgType, MsgDecodedEnum decodeEnum, double expVal, string desc)
        {
            bool res1 = false;
            QIMsgElement temp = null;
            // Looks for an MPP message of msgType whose decodeEnum field equals expVal, between
            // stInd and _360StInd.
            QIMsg tempmsg1 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, msgType, decodeEnum, expVal, out temp, stInd, _360StInd, true, MsgCategory.MPP);
            if (tempmsg1 != null)
            {
                stInd = tempmsg1.iMsgInd;
                // The ACK search starts at the request's index, so an ACK before the request does
                // not count.
                QIMsg tempmsg2 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.ACK, stInd, _360StInd, false, MsgCategory.MPP);
                if (tempmsg2 != null)
                {
                    res1 = true;
                    // Moving stInd to the ACK lets the caller's next search start after this
                    // request/ACK exchange.
                    stInd = tempmsg2.iMsgInd;
                    itest2.UpdateTestResult(TestResult.PASS);
                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, tempmsg1, desc + " packet found at " + StaticHelpers.FormatTime(tempmsg1.dStartTime));
                }
                else
                {
                    // On this path stInd stays at the request index, but the caller's chain stops
                    // here anyway.
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("Couldn't capture ACK response for "+ desc + " packet");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("Couldn't capture " + desc + " packet");
            }
            return res1;
        }
        /// <summary>
        /// verify eptpkt
        /// </summary>
        /// <param name="allmgs"></param>
        /// <param name="itest2"></param>
        /// <param name="stInd"></param>
        /// <param name="_360StInd"></param>
        /// <param name="msgType"></param>
        /// <param name="decodeEnum"></param>
        /// <param name="expVal"></param>
        /// <param name="desc"></param>
        /// <returns></returns>
        private bool VerifyEptPkt(List<iMsg> allmgs, QITestResult itest2, ref int stInd, int _360StInd, MsgType msgType, MsgDecodedEnum decodeEnum, double expVal, string desc)
        {
            bool res1 = false;
            QIMsgElement temp = null;
            // Uses the same search as VerifyExpectedPktsWithRes, but success needs no ACK; stInd
            // moves to the found packet.
            QIMsg tempmsg1 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, msgType, decodeEnum, expVal, out temp, stInd, _360StInd, true, MsgCategory.MPP);
            if (tempmsg1 != null)
            {
                stInd = tempmsg1.iMsgInd;
                    res1 = true;
                itest2.UpdateTestResult(TestResult.PASS);
                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, tempmsg1, desc + " packet found at " + StaticHelpers.FormatTime(tempmsg1.dStartTime));
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("Couldn't capture " + desc + " packet");
            }
            return res1;
        }
        /// <summary>
        /// verify mpp pattern 
        /// </summary>
        /// <param name="allmgs"></param>
        /// <param name="itest2"></param>
        /// <param name="stInd"></param>
        /// <param name="_360StInd"></param>
        private bool VerifyMPPPattern(List<iMsg> allmgs, QITestResult itest2, ref int stInd, int _360StInd)
        {
            bool res1 = false;
            //get cfg packet
            QIMsg tempmsg1 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.Configuration, stInd, _360StInd, false, MsgCategory.MPP);
            if (tempmsg1 != null)
            {
                // This description is set before the pattern search, so it stays even when the
                // pattern check then fails.
                itest2.UpdateTestDesc("Received CFG packet");
                stInd = tempmsg1.iMsgInd;
                QIMsg tempmsg2 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.MPP_Pattern, stInd, _360StInd, false, MsgCategory.MPP);
                if (tempmsg2 != null)
                {
                    res1 = true;
                    itest2.UpdateTestResult(TestResult.PASS);
                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, tempmsg2, "MPP-pattern found at " + StaticHelpers.FormatTime(tempmsg2.dStartTime));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("Couldn't capture MPP-Pattern after CFG");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("Couldn't capture CFG packet");
            }
            return res1;
        }
        /// <summary>
        /// Verify Testresults for Testerrestricted modes, if xidpacket is not restricted mode
        /// </summary>
        /// <param name="StInd"></param>
        /// <param name="_360StInd"></param>
        private void VerifyRestrictedMode(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, int _360StInd, int SpInd)
        {
            itest2.TestName = "Verify MPP restricted mode";
            //check for no power signal or check for power signal with 360kHz repings
            QITestResult itest2_1 = new QITestResult("Verify TPT removes power signal",1);
            QITestResult itest2_2 = new QITestResult("Verify TPT repings at 360kHz",2);
            // Searches for a Power_Signal_Removed assertion between the 128kHz start and the
            // 360kHz start.
            bool res1 = VerifyPowerSignalRemoved(QiPktData.allmgs, itest2_1, StInd, _360StInd);
            bool res2 = false;
            // As in full mode, the 360kHz checks need both the assertion and the prior step. When
            // either is missing, itest2_2 is not added and itest2_1 is updated to MANUAL.
            if(_360kHzAssertion != null & res1)
            {
                itest2_2.UpdateTestResult(TestResult.PASS);
                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2_2, _360kHzAssertion, "TPT repings at 360kHz at " + StaticHelpers.FormatTime(_360kHzAssertion.dStartTime));
                itest2.AddTest(itest2_1);
                itest2.AddTest(itest2_2);

                //if 360kHz repings found ,verify CE and RP8 parameter values wether they are received 
                QITestResult itest2_3 = new QITestResult("Verify CE and RP8 packets received", 3);
                // CE and RP8 are searched after the 360kHz CFG packet, up to the stop index.
                res2 = VerifyCEAndRP8PktRec(QiPktData.allmgs, itest2_3, _360StInd , SpInd);
                itest2.AddTest(itest2_3);
            }
            else
            {
                itest2_1.UpdateTestResult(TestResult.MANUAL);
                itest2_1.UpdateTestDesc("TPT failed to reping at 360kHz");
                itest2.AddTest(itest2_1);
            }
            // res2 stays false unless the CE/RP8 check ran and passed, so restricted mode fails
            // whenever the 360kHz branch is skipped.
            if(res1 & res2)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                itest2.UpdateTestDesc("MPP proceeds restricted mode as advertised by MPP-XID");
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("MPP failed to proceed restricted mode as advertised by MPP-XID");
            }
        }
        /// <summary>
        /// Verify CE packet and RP8 packet received
        /// </summary>
        /// <param name="stInd"></param>
        /// <param name="spInd"></param>
        private bool VerifyCEAndRP8PktRec(List<iMsg> allmgs, QITestResult itest2, int _360StInd, int spInd)
        {
            bool Res = false;
            //get CFG packet
            QIMsg tempmsg = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.Configuration, _360StInd, spInd, false, MsgCategory.MPP);
            // Without a CFG packet at 360kHz, neither CE nor RP8 is searched.
            if (tempmsg != null)
            {
                _360StInd = tempmsg.iMsgInd;
                //verify CE packet
                bool CE = VerifyPktsPresent(allmgs, itest2, _360StInd,  spInd, MsgType.Control_Error, MsgDecodedEnum.Control_Error);
                //verify RP8 packet
                bool RP8 = VerifyPktsPresent(allmgs, itest2, _360StInd , spInd, MsgType._8_bit_Received_Power, MsgDecodedEnum.Received_Power_Value);
                // Both packet searches start independently from the CFG packet, so CE and RP8 may
                // arrive in either order. Both run even when CE fails and both update the same
                // itest2, RP8 last; the method returns true only if both were found.
                if (CE & RP8)
                    Res = true;

            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("Couldn't capture CFG packet at 360kHz");
            }
            return Res;
        }
        /// <summary>
        /// Verify if any particular packet present after CFG packet
        /// </summary>
        /// <param name="stInd"></param>
        /// <param name="spInd"></param>
        /// <param name="msgType"></param>
        /// <param name="decodeEnum"></param>
        private bool VerifyPktsPresent(List<iMsg> allmgs, QITestResult itest2, int stInd, int spInd, MsgType msgType, MsgDecodedEnum decodeEnum)
        {
            bool Res = false;
            QIMsg tempmsg1 = null;
            QIMsgElement temp = null;
            // This overload takes no expected value, so the match depends only on message type and
            // decoded element within the window.
            tempmsg1 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, msgType, decodeEnum, out temp, stInd, spInd, false, MsgCategory.MPP);
            if (tempmsg1 != null)
            {
                Res = true;
                itest2.UpdateTestResult(TestResult.PASS);
                // The enum name of msgType, such as Control_Error, is formatted into the
                // description.
                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, tempmsg1, string.Format("{0} packet found at ", msgType) + StaticHelpers.FormatTime(tempmsg1.dStartTime));
            }
            else
            {
                Res = false;
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc(string.Format("Couldn't capture {0} packet", msgType));
            }
            return Res;
        }
        /// <summary>
        /// Verify Power Signal is removed from the system
        /// </summary>
        /// <param name="stInd"></param>
        /// <param name="_360StInd"></param>
        private bool VerifyPowerSignalRemoved(List<iMsg> allmgs, QITestResult itest2_1, int stInd, int _360StInd)
        {
            bool Res = false;
            // A matching assertion between the 128kHz start and the 360kHz start counts as the
            // power signal being removed.
            AssersionMsg tempmsg1 = m_ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(allmgs, MsgType.Power_Signal_Removed, stInd, _360StInd, true, true);
            if (tempmsg1 != null)
            {
                Res = true;
                itest2_1.UpdateTestResult(TestResult.PASS);
                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2_1, tempmsg1, "TPT removes power signal at 128kHz at " + StaticHelpers.FormatTime(tempmsg1.dStartTime));
            }
            else
            {
                // A missing removal is MANUAL rather than FAIL on itest2_1. The caller still fails
                // restricted mode, because res1 is false.
                itest2_1.UpdateTestResult(TestResult.MANUAL);
                itest2_1.UpdateTestDesc("TPT failed to remove power signal at 128kHz");
            }
            return Res;
        }
        /// <summary>
        /// This Method verifies for the presence XID packet and values
        /// </summary>
        /// <param name="pktList"></param>
        /// <param name="itest1"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <param name="PktFnd"></param>
        /// <returns></returns>
        private Boolean VerifyXIDPkt(List<iMsg> pktList, QITestResult itest1, int StInd, int SpInd , out bool PktFnd)
        {
            PktFnd = false;
            Boolean Res = false;

            QIMsgElement Temp_Elm = null;
            // Searches the window for an MPP Identification message with a decoded
            // Systemterminal_Controller element, which is returned through Temp_Elm.
            QIMsg tempmsg1 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(pktList, MsgType.Identification, MsgDecodedEnum.Systemterminal_Controller, out Temp_Elm, StInd, SpInd, false, MsgCategory.MPP);
            if (tempmsg1 != null)
            {
                // PktFnd reports presence apart from the return value, so the caller can tell "no
                // XID" from "XID with B1/b7 not 1".
                PktFnd = true;
                itest1.UpdateTestResult(TestResult.PASS);
                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, tempmsg1, "XID Packet found at " + StaticHelpers.FormatTime(tempmsg1.dStartTime) + string.Format(" with B1/b7 = {0}", Temp_Elm.ParamValue));
                // Only a value of exactly 1 returns true, which ValidateSubtest treats as
                // restricted mode; 0 or any other value leads to full mode.
                if (Temp_Elm.ParamValue == 1)
                {
                    Res = true;
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("Extended identification packet is not found, verify setup and rerun");
            }
            return Res;
        }
      
    }
}
