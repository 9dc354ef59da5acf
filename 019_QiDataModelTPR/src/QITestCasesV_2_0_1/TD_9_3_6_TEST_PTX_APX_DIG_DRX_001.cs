/*
 * Runs an authentication digest exchange with the PTx while caching is enabled and the slot mask
 * is 15 (binary 1111), then grades what was captured. ExecuteTestcase works out whether
 * authentication is supported and starts the service. It then turns caching on, sets the mask,
 * drives coil placement and power start, waits, and stores the captured messages in a
 * QIvalidationhelper before turning caching off and stopping the service. ValidateTest must run
 * afterwards: it reads that stored helper plus the stream service's AuthMsgList. It checks the
 * GET_DIGESTS/DIGESTS, GET_DIG_DATA/DIG_DATA and GET_PKCERT/PKCERT pairs, and whether the DIGESTS
 * size matches its Slot Returned Mask, writing subtests into testCase.TestResultObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using LordeLix;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// This Test is to verify that PTx supports Flow with caching in the DRX case
    /// b. Send a GET_DIGEST with Slot Mask equal to 4-bit binary 1111, 
    /// or as close as possible.
    /// d. Wait at least 5 minutes.
    /// e. Record all communications between the BSUT and the tester.
    /// <para> Variables: </para>
    /// PTx QIPhase for [WPT|MPPD]
    /// TD Parameter : E1
    /// Target Time: 5 min 3 sec (V_1_3)
    /// 
    /// <para> Disclaimer: </para>
    /// Test procedures should no be changed or added in this file, if a testcase fails because of wrong implementation then
    /// it should be fixed deep in lib.Lib functions can be overridden in testcases if necessary
    /// </summary>
    class TD_9_3_6_TEST_PTX_APX_DIG_DRX_001 : iTestCase
    {
        #region Variables
        /// <summary>
        /// Interface assignments
        /// Private variable assigments
        /// </summary>
        /// assignment of parameters to private variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one helper per run and ValidateTest reads only index 0; if the list
        /// is still empty, ValidateTest reports INCONCLUSIVE unless a FAIL was already set.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Getting the verification object/list
        /// </summary>
        /// <value>mostly QIvalidationhelper list type</value>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Getting and Setting the Communication object
        /// </summary>
        /// <value>QI_TesterCommCfg class object</value>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Getting and Setting the Test object
        /// </summary>
        /// <value>QiDataResultsModel.TestCaseDetails class object</value>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;
            }
        }
        #endregion

        /// <summary>
        /// Constructor for 9.3.6
        /// </summary>
        public TD_9_3_6_TEST_PTX_APX_DIG_DRX_001()
        {
            // The communication object is taken from QI_TesterCommCfg.GetTesterCommCfgObject
            // rather than built here, and the list starts empty so ValidateTest can tell whether
            // any capture happened.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Method to implement the procedure for testcase that is mentioned in QI-Wireless Test plan
        /// This method does the execution of the testcase
        /// Use the Tester Lib object m_ObjComm from QI_TesterCommCfg class to Call functions in TesterLib.Testerlib class
        /// </summary>
        /// <returns>true/false</returns>
        public bool ExecuteTestcase()
        {
            bool boolRet = false;
            // The configuration flag is read first; the user is asked only when it is false, and a
            // Yes answer changes just this local copy for the current run.
            bool isAuthSupported = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult dr = DialogResult.None;
            if (!isAuthSupported)
            {
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (dr == DialogResult.Yes)
                    isAuthSupported = true;
            }
            // Without authentication support no service is started, and the overall result is set
            // to FAIL directly with an explanatory description.
            if (isAuthSupported)
            {
                m_ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // Stop_Service below runs whether or not this test is selected, so the service
                // started above is stopped on both outcomes of this check.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // MPP_TPR mode starts with startTestCase_MPP, waits with the argument 300 and
                    // an empty StatusMessage; other modes first select coil Q2, start with
                    // StartTestCase_V_1_3 and wait _5_MinutesDelay using AddStatusMsgs.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coilType = CoilType.Q2;
                        m_ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.TD939a, true, true, null, 0, 0, false, true);
                        // Caching is switched on before the mask change and power start, so the
                        // exchange captured during the wait runs with caching active; it is
                        // switched off only after the messages have been collected.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // 15 is binary 1111, the mask the test description asks for; ValidateTest
                        // later checks that GET_DIGESTS carried exactly this value.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(15);
                        // Coil Q1 is named for placement while power is started with Q2, the same
                        // coil passed to startTestCase_MPP and to the validation helper.
                        m_ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Q1, true, true, false);
                        m_ObjComm.Pol_UserInteractions(TestAction.StartPower, coilType, true, true, false);
                        m_ObjComm.waitforvalidMsgs(30, 300, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Getupdatedmsgs is read straight after the wait, so the helper holds the
                        // messages gathered during it, tagged as Power_Transfer_Phase with coil
                        // Q2.
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_Transfer_Phase, coilType));
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Q2);
                        m_ObjComm.StartTestCase_V_1_3(1, CoilType.Q2, SectionID.for939a, false, true, null, false, -1, true, 0, false, false);
                        // To Enable caching
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(15);

                        m_ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Q1, true, true, false);
                        m_ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilType.Q2, true, true, false);
                        m_ObjComm.waitforvalidMsgs(30, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // To get the Message Flow
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_Transfer_Phase, CoilType.Q2));
                        // To Disable Caching
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                m_ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // The return value is false on every path; the outcome is carried by
            // testCase.TestResultObject instead.
            return boolRet;
        }

        /// <summary>
        /// Method to Validate the result of the testcase that is being executed
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool boolresult = false;
            try
            {
                // If no capture was stored, a FAIL already set by ExecuteTestcase for missing
                // authentication support is kept; any other state becomes INCONCLUSIVE.
                if (qIvalidationhelpers.Count > 0)
                {
                    // The overall result is the parent for all subtests; an Observation result is
                    // turned into NA and no subtests are run.
                    QITestResult result1 = testCase.TestResultObject; //[TD 9_3_6 : Verify Flow With Caching(Power Transfer Phase)]
                    if (result1.TestResult == TestResult.Observation)
                        result1.TestResult = TestResult.NA;
                    else
                        ValidateTest(result1, qIvalidationhelpers[0]);
                }
                else
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Inline, "TD_9_3_6_TEST_PTX_APX_DIG_DRX_001-> ValidateTest()" + ex);
            }
            return boolresult;
        }
        /// <summary>
        /// This sub test is to validate Power transfer flow of the testcase
        /// </summary>
        /// <param name="testobj">global result for the test case</param>
        /// <param name="qIvalidationhelper">To validate the flow</param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            AuthenticationHelper authhelper = new AuthenticationHelper();
            // result1 is attached only when the expected phase is missing; result2 gathers every
            // flow check; result3 holds the slot mask and byte count check.
            QiDataResultsModel.QITestResult result1 = new QITestResult("TD 9_3_6 : Validate Power transfer phase", 1);
            QiDataResultsModel.QITestResult result2 = new QITestResult("TD 9_3_6 : Validate Flow with caching", 2);
            QiDataResultsModel.QITestResult result3 = new QITestResult("TD 9_3_6 : Validate Slot Returned Mask and Digest Byte Count", 3);
            QiDataResultsModel.QITestResult result4 = new QITestResult("TD 9_3_6 : Validate Flow with caching sequence", 4);
            try
            {
                // To validate the flow pertaining to Power Transfer phase in case of PTx
                Phase_Type phase = Phase_Type.Power_transfer_Phase;
                // In MPP_TPR mode the MPP_Data phase is looked up instead of Power_transfer_Phase.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    phase = Phase_Type.MPP_Data;
                }
                // A null result means the capture does not contain the expected phase, which leads
                // to the INCONCLUSIVE result1 branch below.
                QIPhaseControl expectedphase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phase);
                if (expectedphase != null)
                {
                    // To validate the flow from GET_DIGEST to  DIGESTS     
                    if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, validateNext: true) != null)
                    {
                        // result5 is never added to testobj, so the repeated GET_DIGESTS lookup,
                        // done only to read its slot mask, leaves no extra entry in the reported
                        // subtests.
                        QITestResult result5 = new QITestResult("", 2);

                        AuthMsg getdigestsMsg = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result5, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, validateNext: true);

                        if (getdigestsMsg != null)
                        {
                            QIMsgElement digestslotmask = m_ObjComm.objhelper.GetQIdecodedElement(getdigestsMsg.msgElements, MsgDecodedEnum.Slot_Mask);
                            // With ?. a missing Slot_Mask element yields null, which also differs
                            // from 15, so both a wrong mask and an absent one mark result2
                            // INCONCLUSIVE.
                            if (digestslotmask?.ParamValue != 15)
                            {
                                result2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                result2.UpdateTestDesc("Slot Mask in GET_DIEGESTS is not set to 0xF");
                                testobj.AddTest(result2);
                            }
                        }
                        // The DIGESTS message is kept for the size check after the GET_DIG_DATA
                        // and GET_PKCERT pairs have been checked.
                        AuthMsg digestsMsg = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS);
                        if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIG_DATA, validateNext: true) != null)
                            m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIG_DATA);
                        if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_PKCERT, validateNext: true) != null)
                            m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.PKCERT);
                        if (digestsMsg != null)
                        {
                            // Payload.Count is taken as the number of bytes in the DIGESTS
                            // response.
                            int iDigestCount = digestsMsg.Payload.Count;
                            QIMsgElement digestslotmaskelem = m_ObjComm.objhelper.GetQIdecodedElement(digestsMsg.msgElements, MsgDecodedEnum.SlotReturnedMask);

                            // The mask is reduced to its count of set bits: ParamValue 15 gives
                            // "1111" and a count of 4, while 5 gives "101" and a count of 2; a
                            // mask of 0 fails immediately.
                            int digestslotcount = 0;
                            if (digestslotmaskelem != null)
                            {
                                digestslotcount = digestslotmaskelem.ParamValue;
                                if (digestslotcount == 0)
                                {
                                    result3.UpdateTestResult(TestResult.FAIL);
                                    result3.UpdateTestDesc("Slot Returned Mask in DIGESTS is not set to ONE");
                                }
                                else
                                {
                                    string binary = Convert.ToString(digestslotcount, 2);
                                    if (binary != "")
                                        digestslotcount = binary.ToCharArray().Where(x => x == '1').Count();
                                }
                            }
                            else
                            {
                                result3.UpdateTestResult(TestResult.FAIL);
                                result3.UpdateTestDesc("Slot Returned Mask is not found in DIGESTS response");
                            }
                            
                            // Only a positive mask reaches the size comparison; a zero or missing
                            // mask keeps the FAIL set above.
                            if (digestslotmaskelem?.ParamValue > 0)
                            {
                                // Expected size is 32 bytes per returned slot plus 2: a mask of 15
                                // gives 4*32+2 = 130, and a mask of 1 gives 34. The variable is
                                // overwritten, so the second number in both messages is this byte
                                // total, not the mask.
                                digestslotcount = digestslotcount * 32 + 2;
                                if (digestslotcount == iDigestCount)
                                {
                                    result3.UpdateTestResult(TestResult.PASS);
                                    result3.UpdateTestDesc(string.Format("Number of bytes in DIGESTS response [{0}] is matching with Slot Returned Mask [{1}]", iDigestCount, digestslotcount));
                                }
                                else
                                {
                                    result3.UpdateTestResult(TestResult.FAIL);
                                    result3.UpdateTestDesc(string.Format("Number of bytes in DIGESTS response [{0}] is not matching with Slot Returned Mask [{1}]", iDigestCount, digestslotcount));
                                }
                            }
                            // Timing runs from the start of the first DIGESTS message to the stop
                            // of the last; an empty QiMsgs list would throw at First() and end in
                            // the catch below.
                            ModuleHelperTPR.Map_TestResult_Timing(result3, digestsMsg.QiMsgs.First().dStartTime, digestsMsg.QiMsgs.Last().dStopTime);
                            testobj.AddTest(result3);
                        }
                    }
                    // Called with the whole AuthMsgList whenever the expected phase was found,
                    // whether or not GET_DIGESTS was seen, and before result2 is attached.
                    m_ObjComm.objhelper.UpdateSlotMaskFromDigest(m_ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(result2);
                }
                else
                {
                    result1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    result1.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                    testobj.AddTest(result1);
                }

            }
            catch (Exception ex)
            {
                // Subtests already added to testobj stay in place when an exception is logged
                // here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Inline, "TD_9_3_6_TEST_PTX_APX_DIG_DRX_001-> ValidateTest()" + ex);
            }
            return bRet;
        }
        /// <summary>
        /// Method to Add Custom Strings to Ampel
        /// </summary>
        /// <returns>StatusMessage</returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessages = new List<StatusMessageElement>();

            // A single status entry keyed on QUERY_ID supplies the received and not-received texts
            // shown during the non-MPP wait.
            StatusMessageElement msgElement = new StatusMessageElement(MsgType.QUERY_ID, false, 1, MsgDecodedEnum.NONE);
            msgElement.strReceivedExpData = "Tester established Communication with BSUT.";
            msgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessages.Add(msgElement);

            StatusMessage statusMsgs = new StatusMessage(StatusMessages);
            return statusMsgs;
        }

    }
}
