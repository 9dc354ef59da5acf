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
    /// This Test is to verify that PTx supports Flow with caching in the SRM case
    /// d. Wait at least 5 minutes.
    /// e. Record all communications between the BSUT and the tester.
    /// Note: This test case is only valid for a PTx that was tested in the TD 9.3.3 Basic SRM test case
    /// <para> Variables: </para>
    /// PTx QIPhase for [WPT|MPPD]
    /// TD Parameter: N1
    /// Target Time: 5 min 3 sec (V_1_3)
    /// 
    /// <para> Disclaimer: </para>
    /// Test procedures should no be changed or added in this file, if a testcase fails because of wrong implementation then
    /// it should be fixed deep in lib.Lib functions can be overridden in testcases if necessary
    /// </summary>
    class TD_9_3_4_TEST_PTX_APX_DIG_SRM_003 : iTestCase
    {
        #region Variables
        /// <summary>
        /// Interface assignments
        /// Private variable assigments
        /// </summary>
        /// assignment of parameters to private variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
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
        /// Constructor for 9.3.4
        /// </summary>
        public TD_9_3_4_TEST_PTX_APX_DIG_SRM_003()
        {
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
            // The configured flag is only a default; when it is false the operator is asked, and a
            // Yes answer lets the test run anyway.
            bool isAuthSupported = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult dr = DialogResult.None;
            if (!isAuthSupported)
            {
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (dr == DialogResult.Yes)
                    isAuthSupported = true;
            }
            if (isAuthSupported)
            {
                // Service is started before the selection check so that the matching Stop_Service
                // below always runs, even when the test is not selected.
                m_ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // The slot mask comes from an earlier test that received a DIGESTS response;
                    // without it there is no mask to invert, so nothing is captured and
                    // ValidateTest reports Inconclusive.
                    if (QIHelper.IsSlotMaskUpdated)
                    {
                        if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                        {
                            CoilType coilType = CoilType.Q2;
                            // MPP mode uses its own start routine and a fixed 300 second wait
                            // instead of the shared five minute timing parameter.
                            m_ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.TD939a, true, true, null, 0, 0, false, true);
                            // Caching is turned on before the slot mask is sent and turned off
                            // again after capture, so it only applies to this recording window.
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                            // The mask sent is the ones' complement of the recorded one, asking
                            // for slots other than those returned before.
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(m_ObjComm.objhelper.GetSlotMaskOnesComplement(QIHelper.iSlotMaskVal));
                            // Coil placement is prompted with Q1 although power is started on the
                            // Q2 coil selected above.
                            m_ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Q1, true, true, false);
                            m_ObjComm.Pol_UserInteractions(TestAction.StartPower, coilType, true, true, false);
                            // Waits for valid messages for the length of the capture window; the
                            // empty status list means no custom operator prompts in MPP mode.
                            m_ObjComm.waitforvalidMsgs(30, 300, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                            // Only one helper is added per run, and ValidateTest reads only index
                            // zero.
                            qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_Transfer_Phase, coilType));
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                        }
                        else
                        {
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Q2);
                            m_ObjComm.StartTestCase_V_1_3(1, CoilType.Q2, SectionID.for939a, false, true, null, false, -1, true, 0, false, false);
                            // To Enable caching
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(m_ObjComm.objhelper.GetSlotMaskOnesComplement(QIHelper.iSlotMaskVal));

                            m_ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Q1, true, true, false);
                            m_ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilType.Q2, true, true, false);
                            // The status messages from AddStatusMsgs guide coil adjustment until
                            // QUERY_ID is seen.
                            m_ObjComm.waitforvalidMsgs(30, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            // To get the Message Flow
                            qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_Transfer_Phase, CoilType.Q2));
                            // To Disable Caching
                            m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                        }
                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Slot Mask was not recorded, Please run any other test case which gives DIGEST response to record slot mask[Eg:9.3.3] then execute TD 9.3.4 test case");
                }
                m_ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // Without authentication support the result is forced to Fail here; ValidateTest
                // then leaves that Fail alone because no helper was captured.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // The return value is always false; the outcome is carried in
            // testCase.TestResultObject.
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
                // An empty list means capture did not happen, which covers the unselected case, a
                // missing slot mask and the no-auth path.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult result1 = testCase.TestResultObject; //[TD 9_3_4 : Verify Flow With Caching(Power Transfer Phase)]
                    // A result already marked Observation is reported as Not_Applicable and no sub
                    // tests are run.
                    if (result1.TestResult == TestResult.Observation)
                        result1.TestResult = TestResult.NA;
                    else
                        ValidateSubTest1(result1, qIvalidationhelpers[0]);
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
                // Exceptions are only logged, so a validation error leaves whatever partial
                // results were already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Inline, "TD_9_3_4_TEST_PTX_APX_DIG_SRM_003-> ValidateTest()" + ex);
            }
            return boolresult;
        }
        /// <summary>
        /// This Sub Test is to validate all the messages sent in Power Transfer phase
        /// </summary>
        /// <param name="testobj">The overall result object of the testcase</param>
        /// <param name="qIvalidationhelper">To validate the flow</param>
        /// <returns></returns>
        public bool ValidateSubTest1(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            AuthenticationHelper authhelper = new AuthenticationHelper();
            // result1 is only added when the expected phase is missing; result2 is always added
            // once the phase is found.
            QiDataResultsModel.QITestResult result1 = new QITestResult("TD 9_3_4 : Validate Power transfer phase", 1);
            QiDataResultsModel.QITestResult result2 = new QITestResult("TD 9_3_4 : Validate Flow with caching", 2);
            QiDataResultsModel.QITestResult result3 = new QITestResult("TD 9_3_4 : Validate Digest Byte Count", 3);      
            try
            {
                // To validate the flow pertaining to Power Transfer phase in case of PTx
                Phase_Type phase = Phase_Type.Power_transfer_Phase;
                // In MPP mode the flow is checked in the MPP data phase instead of power transfer.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    phase = Phase_Type.MPP_Data;
                }
                QIPhaseControl expectedphase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phase);
                if (expectedphase != null)
                {
                    // To validate the flow from GET_DIGEST to  DIGESTS    
                    if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, validateNext: true) != null)
                    {
                        AuthMsg digestsMsg = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS);
                        if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIG_DATA, validateNext: true) != null)
                            m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIG_DATA);
                        if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_PKCERT, validateNext: true) != null)
                            m_ObjComm.objhelper.ValidateAuthExpectedMsgs(result2, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.PKCERT);
                        // The byte count check runs only when a DIGESTS response was found;
                        // otherwise result3 is never added.
                        if (digestsMsg != null)
                        {
                            int iDigestCount = digestsMsg.Payload.Count;
                            // With caching the response is expected to hold 2 bytes and no
                            // digests.
                            if (iDigestCount == 2)
                            {
                                result3.UpdateTestResult(TestResult.PASS);
                                result3.UpdateTestDesc("DIGESTS response is having 2 Bytes");
                            }
                            else
                            {
                                result3.UpdateTestResult(TestResult.FAIL);
                                result3.UpdateTestDesc(string.Format("DIGESTS response is having {0} Bytes", iDigestCount));
                            }
                            // Timing spans from the first to the last raw message making up the
                            // DIGESTS response.
                            ModuleHelperTPR.Map_TestResult_Timing(result3, digestsMsg.QiMsgs.First().dStartTime, digestsMsg.QiMsgs.Last().dStopTime);
                            testobj.AddTest(result3);
                        }
                    }
                    testobj.AddTest(result2);
                }
                else
                {
                    result1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    result1.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(result1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Inline, "TD_9_3_4_TEST_PTX_APX_DIG_SRM_003-> ValidateTest()" + ex);
            }
            return bRet;
        }

        /// <summary>
        /// Method to get the required message in the method ValidateSubTest1
        /// </summary>
        /// <param name="qIPhase">QIPhase on which the TEST Message is expected</param>
        /// <returns>QIMsg</returns>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            // Returns the first user defined message that also carries a ResponseToBeValidated
            // element, or null if none does.
            QIMsg retqimsg = null;
            for (int iCounter = 0; iCounter < qIPhase.qIMsgs.Count; iCounter++)
            {
                if (qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_03 || qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_04 ||
                    qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_13 || qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_14 ||
                    qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_23 || qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_24 ||
                    qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_33 || qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_34 ||
                    qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_43 || qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_44 ||
                    qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_53 || qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_54 ||
                    qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_63 ||
                    (qIPhase.qIMsgs[iCounter].msgType == MsgType.USER_DEF_IDR_64 && qIPhase.qIMsgs[iCounter].msgCategory == MsgCategory.Rx))
                {
                    retqimsg = qIPhase.qIMsgs[iCounter];
                    QIMsgElement qiphaseelement = m_ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[iCounter].iMsgElements, MsgDecodedEnum.ResponseToBeValidated);
                    if (qiphaseelement != null)
                    {
                        break;
                    }
                    else retqimsg = null;
                }
            }
            return retqimsg;
        }

        /// <summary>
        /// Method to Add Custom Strings to Ampel
        /// </summary>
        /// <returns>StatusMessage</returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessages = new List<StatusMessageElement>();

            // One expected QUERY_ID element; its two strings are shown depending on whether
            // communication with the BSUT has been seen.
            StatusMessageElement msgElement = new StatusMessageElement(MsgType.QUERY_ID, false, 1, MsgDecodedEnum.NONE);
            msgElement.strReceivedExpData = "Tester established Communication with BSUT.";
            msgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessages.Add(msgElement);

            StatusMessage statusMsgs = new StatusMessage(StatusMessages);
            return statusMsgs;
        }

    }
}
