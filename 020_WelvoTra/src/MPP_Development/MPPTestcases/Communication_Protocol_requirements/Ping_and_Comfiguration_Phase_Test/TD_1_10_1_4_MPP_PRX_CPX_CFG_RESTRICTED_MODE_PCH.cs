/*
 * Checks a PRx that supports restricted mode. Support is read from the SDF CLOAK bit 5 in the
 * constructor, and execution and validation are skipped entirely without it. Validation checks the
 * 128kHz and 360kHz assertions, then the power control hold-off from the charge status packet,
 * then restricted mode (CE followed by RP8). Finally, the presence of an End Power Transfer with
 * reason field 11 decides which path checks the switch to full mode: either Configuration, XCE and
 * PLA, or a 128kHz re-ping followed by XID with power class 0. The checks share START_INDEX, which
 * each found message moves forward, so every search begins after the previous match and the call
 * order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QiDataResultsModel;
using AppFrameWork;
namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Ping_and_Comfiguration_Phase_Test
{
    public class TD_1_10_1_4_MPP_PRX_CPX_CFG_RESTRICTED_MODE_PCH : iTestCase
    {
        public TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #region Global_Variables

        //Creating TestCaseSpecific object
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        //global var
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set once in the constructor. When false, ExecuteTestcase and ValidateTest do nothing,
        /// and no result is written for the test.
        /// </summary>
        readonly bool IsRestrictedSupp = false;
        //test results for sub test cases

        QITestResult itest1 = null;
        QITestResult itest2 = null;
        QITestResult itest3 = null;


        /// <summary>
        /// Lower bound for every packet search. It starts at -1, is set by the assertion checks,
        /// and is advanced by map_update_itest to the index of each matched message.
        /// </summary>
        int START_INDEX = -1;
        /// <summary>
        /// Upper bound for every packet search, taken from the test parameters' TestStopInd in
        /// ValidateSubtest.
        /// </summary>
        int STOP_INDEX = -1;


        #endregion
        public TD_1_10_1_4_MPP_PRX_CPX_CFG_RESTRICTED_MODE_PCH()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            var pktdataLst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.XID1);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.khz128, Phase_Type.Identification_And_Configuration_Phase, pktdataLst);
            MPP_Helper.enableFWAssertion = true;
            // Called after the phase setup and the firmware-assertion flag are set, and only its
            // result is kept.
            IsRestrictedSupp = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CLOAK_bit_5, null);
        }

        void InitializeTestResults()
        {
            // The titles and numbers 1–3 fix the order in which UpdateMainTestRes posts the
            // sub-results.
            itest1 = new QITestResult("Verify Power Control Hold-Off time, limit[≥ 20ms]", 1);
            itest2 = new QITestResult("Verify the MPP is initially on Restricted Mode", 2);
            itest3 = new QITestResult("Validate mode switching from Restricted to Full Mode", 3);
        }

        /// <summary>
        /// ExecuteTestcase () is an method is used to start MPP Service Initiate session and call repective method to execute the Test case
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            // Without restricted-mode support no service is started and no helper is added. Unlike
            // the XID parameter test, there is no m_IsSelected check here.
            if (IsRestrictedSupp == true)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                int timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP((uint)(TestCase_MPP_TPT.RESTRICTED_MODE_MPP), MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.ID_XID_Only);
                ObjComm.waitforvalidMsgs(10, timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TotalTest_1, testCase.TestResultObject.TestCoilType));

                ObjComm.Stop_Service(testCase.TestId);
            }
            return retVal;
        }

        /// <summary>
        /// ValidateTest() is used to validate the messages captured and add the test results to testobj
        /// </summary>           
        public bool ValidateTest()
        {

            bool retVal = false;

            if (IsRestrictedSupp == true)
            {
                // The sub-results are rebuilt on every validation, so earlier descriptions and
                // verdicts are not carried over.
                InitializeTestResults();
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    //update MainTest res
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            return retVal;
        }

        /// <summary>
        /// ValidateSubtest(testcasename,qivalidationhelper pktdata) method is used to validate the repective subtest and fill the testobj values
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                //assertions
                var _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                var _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                STOP_INDEX = QiPktData.tcParams.TestStopInd;

                bool AssertionStatus = false;
                AssertionStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref START_INDEX, "128kHz");
                if (AssertionStatus == false)
                    return retVal;

                // Both assertion checks report into itest1 and share START_INDEX by reference, so
                // the 360kHz check starts from wherever the 128kHz check left the index.
                AssertionStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref START_INDEX, "360kHz");
                if (AssertionStatus == false)
                    return retVal;

                Verify_PCH_value(QiPktData);


                // The full-mode check runs only after CE and RP8 were both found, and it searches
                // from the RP8 index onward.
                bool restrictedmode = verify_restricted_mode(QiPktData);
                if (restrictedmode)
                {
                    // Verify the MPP is switched to FULL MODE
                    QIMsg renegotiate =
                        ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                            QiPktData.allmgs,
                            MsgType.End_Power_Transfer,
                            MsgDecodedEnum.EPTReasonField,
                            11,
                            out _,
                            START_INDEX,
                            STOP_INDEX,
                            true,
                            MsgCategory.EPT);

                    // This EPT search does not move START_INDEX, so both full-mode paths start
                    // searching from the RP8 position.
                    if (renegotiate == null)
                    {
                        itest3.UpdateTestDesc("Without Power Interuption");
                        Verify_Full_mode_without_interuption(QiPktData);
                    }
                    else
                    {
                        itest3.UpdateTestDesc("With Power Interuption");
                        Verify_Full_mode_with_interuption(QiPktData);
                    }

                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + " --> ValidateTest()" + e);
            }
            finally
            {

                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2,itest3 });
            }

            return retVal;

        }

        /// <summary>
        /// Reads the PowerControlHoldoff field of the first Charge Status packet in the window. A
        /// decoded value of 20 passes and 19 fails. If no packet is found, the result is INCOMPLETE
        /// and START_INDEX does not move.
        /// </summary>
        private void Verify_PCH_value(QIvalidationhelper QiPktData)
        {

            QIMsg msg1 =
                ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                    QiPktData.allmgs,
                    MsgType.Charge_Status,
                    START_INDEX,
                    STOP_INDEX,
                    true);

            //  Verify that power control hold-off time (tPCH) is not less than 20 ms
            if (msg1 != null)
            {
                // Moving START_INDEX here is why the restricted-mode CE search only looks after
                // the charge status packet.
                map_update_itest(msg1, itest1, $"PCH: {msg1.dStartTime}");
                var pch = msg1.iMsgElements.GetMsgElement(MsgDecodedEnum.PowerControlHoldoff).DecodedVal;



                itest1.UpdateTestDesc($"PCH value: {pch}ms");
                if (pch >= 20)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("[FAIL]: PCH value is not within the limit");
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc("[INC]: PCH packet not found.");
            }
        }
        /// <summary>
        /// Does nothing for a null message. Otherwise it moves START_INDEX to the message index
        /// before mapping, which chains the next search to begin at this message.
        /// </summary>
        private void map_update_itest(QIMsg msg, QITestResult testobj, string desc = "")
        {
            if (msg == null)
                return;
            START_INDEX = msg.iMsgInd;
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg, desc);
        }

        /// <summary>
        /// Requires a Control Error and then a RECEIVED_POWER_8TH packet at or after it. It returns
        /// true only when both are found, and either one missing makes itest2 FAIL.
        /// </summary>
        private bool verify_restricted_mode(QIvalidationhelper QiPktData)
        {
            bool retval = false;
            //Verify that MPP device is in Restricted mode by confirming the transmission of CE packet 
            QIMsg CE =
                ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                    QiPktData.allmgs,
                    MsgType.Control_Error,
                    START_INDEX,
                    STOP_INDEX);

            if (CE != null)
            {
                map_update_itest(CE, itest2);
                itest2.UpdateTestDesc($"CE: {CE.dStartTime}s");

                QIMsg RP8 =
                    ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                        QiPktData.allmgs,
                        MsgType.RECEIVED_POWER_8TH,
                        START_INDEX,
                        STOP_INDEX);

                if (RP8 != null)
                {
                    map_update_itest(RP8, itest2);
                    itest2.UpdateTestDesc($"RP8: {RP8.dStartTime}s");
                    retval = true;
                    itest2.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("[INC]:RP8 packet not found.");
                }

            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("PRx did not enter restricted mode");
            }
            return retval;
        }

        /// <summary>
        /// Walks Configuration, then Extended Control Error, then Power Loss Accounting, each
        /// searched from the previous match. A missing Configuration gives INCOMPLETE, while a
        /// missing XCE or PLA gives FAIL.
        /// </summary>
        private bool Verify_Full_mode_without_interuption(QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            QIMsg Renegocation =
                ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                    QiPktData.allmgs,
                    MsgType.Configuration,
                    START_INDEX,
                    STOP_INDEX);

            if (Renegocation != null)
            {
                map_update_itest(Renegocation, itest3);
                itest3.UpdateTestDesc($"Renegotiate: {Renegocation.dStartTime}s");

                QIMsg XCE =
                    ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                        QiPktData.allmgs,
                        MsgType.Extended_Control_Error,
                        START_INDEX,
                        STOP_INDEX);

                if (XCE != null)
                {
                    map_update_itest(XCE, itest3);
                    itest3.UpdateTestDesc($"XCE: {XCE.dStartTime}s");

                    QIMsg PLA =
                        ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                            QiPktData.allmgs,
                            MsgType.Power_Loss_Accounting,
                            START_INDEX,
                            STOP_INDEX);

                    if (PLA != null)
                    {
                        // Post Test results
                        map_update_itest(PLA, itest3);
                        itest3.UpdateTestDesc($"PLA: {PLA.dStartTime}s");
                        retVal = true;
                        itest3.UpdateTestResult(TestResult.PASS);
                        itest3.UpdateTestDesc("PRx switched from restricted to full mode.");
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL);
                        itest3.UpdateTestDesc("[FAIL]:PLA packet not found.");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("[FAIl]:XCE packet not found.");
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                itest3.UpdateTestDesc("Failed to switch from restricted mode to full mode");
            }
            return retVal;
        }

        /// <summary>
        /// Finds a 128kHz firmware assertion as the re-ping, then an XID1 with Power_Class 0 after
        /// it. Only the XID is mapped to itest3.
        /// </summary>
        private bool Verify_Full_mode_with_interuption(QIvalidationhelper QiPktData)
        {

            bool retVal = false;

            AssersionMsg Reping =
                ObjComm.obj_MPPhelper.GetOpFreqAssertionMsg(
                       QiPktData.allmgs,
                       MsgType.FW_ASSERTION_EVENT,
                       OperatingFrequency.khz128,
                       START_INDEX,
                       STOP_INDEX);

            if (Reping != null)
            {
                // Set directly rather than through map_update_itest, so the assertion moves the
                // search start but is not mapped to the sub-result.
                START_INDEX = Reping.iMsgInd;

                QIMsg xid =
                ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                    QiPktData.allmgs,
                    MsgType.XID1,
                    MsgDecodedEnum.Power_Class,
                    0,
                    out _,
                    START_INDEX,
                    STOP_INDEX);

                if (xid != null)
                {
                    map_update_itest(xid, itest3);
                    itest3.UpdateTestDesc($"XID: {xid.dStartTime}s");
                    retVal = true;
                    itest3.UpdateTestResult(TestResult.PASS);
                    itest3.UpdateTestDesc("PRx switched from restricted to full mode.");
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("[FAIl]:XID packet with Restricted bit = 0 not found.");
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIl]:Reping was not found.");
            }

            return retVal;
        }



    }
}
