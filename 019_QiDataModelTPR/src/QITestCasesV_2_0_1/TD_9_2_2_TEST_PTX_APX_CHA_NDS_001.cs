/*
 * Runs one authentication test against a PTx and then judges the captured traffic. ExecuteTestcase
 * first settles whether the PTx supports authentication. It then starts the tester service, drives
 * the coil remove/add sequence for the current app mode and stores the captured messages as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest is called afterwards and turns that list
 * into sub-results: whether the expected phase was reached, whether GET_DIGEST and CERTIFICATE
 * exchanges appear, whether two CHALLENGE_AUTH exchanges occur, and whether the first two
 * Challenge_Auth assertion messages carry a valid signature. Outcomes are written into the test
 * result objects, and both public methods return false on every path.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Callers must assign testCase before ExecuteTestcase runs, because it reads testCase.TestId
    /// and testCase.TestResultObject without a null check.
    /// </summary>
    internal class TD_9_2_2_TEST_PTX_APX_CHA_NDS_001 : iTestCase
    {
        #region Member declaration

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry for each selected run. ValidateTest only ever validates
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// QI_Comm Class Object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion Member declaration

        #region Constructor
        public TD_9_2_2_TEST_PTX_APX_CHA_NDS_001()
        {
            // The list starts empty so that ValidateTest can tell a run that captured nothing from
            // one that did.
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructor

        #region ExecuteTestcase
        /// <summary>
        /// Interface implemenation to execute the testcase TD 9_2_2
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            // The configured flag wins. The operator is asked only when it is false, and any
            // answer other than Yes leaves the test skipped.
            bool supportauth = LordeLix.QIHelper.qIConfiguration.pRx_authSupport;
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
            //Conditional to ask for authentication support
            if (supportauth == false)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (result.Equals(System.Windows.Forms.DialogResult.Yes)) supportauth = true;
            }
            if (supportauth == true)
            {
                //To start service
                ObjComm.Start_Service(testCase.TestId.ToString());

                // If the test is not selected, the service is still started and stopped but
                // nothing is captured. ValidateTest then reports Error for that run.
                if (testCase.TestResultObject.m_IsSelected)
                {

                    // MPP mode uses the low-power coil and the MPP start call in the NDS phase,
                    // and snapshots messages with Getupdatedmsgs. Other modes use the high-power
                    // coil and keep the stream server's AllQImsgs list.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        var coil = CoilType.LowPower;
                        ObjComm.startTestCase_MPP(2, coilType: coil, enPhase: MPP_TestCase_Phase.NDS);
                        ObjComm.Pol_UserInteractions(TestAction.Wait, CoilType.NONE);
                        ObjComm.Pol_UserInteractions(TestAction.Remove_Add, coil);
                        // Passes an empty StatusMessage instead of AddStatusMsgs, so this mode
                        // waits with no expected-message elements.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        //Note : Start Testcase should always follows StartTest case
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.HighPower, false);
                        ObjComm.StartTestCase_V_1_3(7, CoilType.HighPower);

                        //Note : Add/remove to start putting the phase in known state
                        ObjComm.Pol_UserInteractions(TestAction.Wait, CoilType.NONE);
                        ObjComm.Pol_UserInteractions(TestAction.Remove_Add, CoilType.HighPower);

                        // Unlike the MPP branch, this wait uses the ten-minute timing parameter
                        // and the expectation built by AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.m_StrmSrv.AllQImsgs, AppFrameWork.ComplianceSubtestEnum.NONE, CoilType.HighPower));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(false);
                    }
                }
                //To stop service
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Marks the whole test SKIPPED. ValidateTest keeps that result, because with an
                // empty list it writes Error only when the result is not SKIPPED.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.SKIPPED);
            }
            return bReturn;
        }
        #endregion ExecuteTestcase

        #region ValidateTest

        /// <summary>
        /// A result already at PUA is turned into FAIL without inspecting any messages. Otherwise
        /// the first captured helper is validated. Exceptions are only written to the debug log, so
        /// a throw leaves whatever sub-results were already added.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {

                if (qIvalidationhelpers.Count > 0)
                {

                    QiDataResultsModel.QITestResult qITestResult = testCase.TestResultObject;
                    if (qITestResult.TestResult == TestResult.PUA)
                        qITestResult.TestResult = TestResult.FAIL;
                    else
                        ValidateTest(qITestResult, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.SKIPPED)
                    {
                        // Reached when ExecuteTestcase captured nothing, for example because the
                        // test was not selected.
                        testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "TD_9_2_2_TEST_PTX_APX_CHA_NDS_001-> ValidateTest()" + ex.ToString());
            }

            return result;


        }

        /// <summary>
        /// Builds four named sub-results but adds only those whose branch runs. The power-transfer
        /// sub-result is added only when the expected phase is missing. The returned bool stays
        /// false.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            ElteNor.AuthenticationHelper authenticationHelper = new ElteNor.AuthenticationHelper();

            QiDataResultsModel.QITestResult qiTestres = new QiDataResultsModel.QITestResult("TD 9_2_2 : Validate Power transfer phase", 1);
            QiDataResultsModel.QITestResult qiTestfsq = new QiDataResultsModel.QITestResult("TD 9_2_2 : Validate Simple flow sequence", 2);
            QiDataResultsModel.QITestResult qiTestChallAuth = new QiDataResultsModel.QITestResult("TD 9_2_2 : Validate Challenge Auth Responses", 4);
            QiDataResultsModel.QITestResult qiTestSignAuth = new QiDataResultsModel.QITestResult("TD 9_2_2 : Validate Signature in Challenge Auth Responses", 3);
            try
            {


                // The expected phase depends on the mode: NDS in MPP mode, ART otherwise.
                Phase_Type expphasetype = (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR) ? Phase_Type.NDS : Phase_Type.ART;

                // A null phase means the capture never reached it, and every other check is
                // skipped.
                var expphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, expphasetype, 0);
                if (expphase != null)
                {
                    // The GET_DIGEST and CERTIFICATE checks both record into the flow-sequence
                    // sub-result. The two calls differ only in their final flag.
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(qiTestfsq, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGEST, 0, true);
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(qiTestfsq, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);
                    //Not check the message sequence as the PTx might not support digest multiple slots.
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(new QiDataResultsModel.QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.SET_DIGEST, 0, true);
                    // The two CHALLENGE_AUTH lookups pass 0 and 1 as the fourth argument, and the
                    // texts below report these as sequence 1 and sequence 2. Each lookup gets a
                    // throwaway result object, so only the returned messages matter.
                    var chal_auth_1 = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QiDataResultsModel.QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH, 0, false);
                    var chal_auth_2 = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QiDataResultsModel.QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH, 1, false);
                    testobj.AddTest(qiTestfsq);


                    //Validate Challege auth rsp sequence
                    if (chal_auth_1 != null)
                    {
                        qiTestChallAuth.UpdateTestResult(AppFrameWork.TestResult.PASS);
                        qiTestChallAuth.UpdateTestDesc($"Challenge Auth response sequence 1 found at {AppFrameWork.StaticHelpers.FormatTime(chal_auth_1.dStartTime)}");
                    }
                    else
                    {
                        qiTestChallAuth.UpdateTestResult(AppFrameWork.TestResult.Error);
                        qiTestChallAuth.UpdateTestDesc("Challenge Auth response sequence 1 was not found.");
                    }
                    if (chal_auth_2 != null)
                    {
                        qiTestChallAuth.UpdateTestResult(AppFrameWork.TestResult.PASS);
                        qiTestChallAuth.UpdateTestDesc($"Challenge Auth response sequence 2 found at {AppFrameWork.StaticHelpers.FormatTime(chal_auth_2.dStartTime)}");
                    }
                    else
                    {
                        qiTestChallAuth.UpdateTestResult(AppFrameWork.TestResult.Error);
                        qiTestChallAuth.UpdateTestDesc("Challenge Auth response sequence 2 was not found.");
                    }
                    // The timing runs from the first sequence found to the last. With only
                    // sequence 1, both start and stop come from its first QI message. With both,
                    // the start comes from sequence 1 and the stop from sequence 2.
                    if (chal_auth_1 != null || chal_auth_2 != null)
                        ModuleHelperTPR.Map_TestResult_Timing(qiTestChallAuth, ((chal_auth_1 != null) ? chal_auth_1.QiMsgs.First().dStartTime : chal_auth_2.QiMsgs.First().dStartTime),
                                                                ((chal_auth_2 != null) ? chal_auth_2.QiMsgs.First().dStopTime : chal_auth_1.QiMsgs.First().dStopTime));
                    testobj.AddTest(qiTestChallAuth);



                    //Sign Validation
                    List<AssersionMsg> signmsg = new List<AssersionMsg>();
                    // Reads assertion messages from qIvalidationhelpers[0], not from the
                    // qIvalidationhelper parameter. ValidateTest() passes that same entry, so the
                    // two match in that path.
                    for (int i = 0; i < qIvalidationhelpers[0].FWassersionMsgs.Count; i++)
                    {
                        if (qIvalidationhelpers[0].FWassersionMsgs[i].AuthPktType == Auth_Pkt_Type.Challenge_Auth)
                            signmsg.Add(qIvalidationhelpers[0].FWassersionMsgs[i]);
                    }
                    if (signmsg.Count > 0)
                    {
                        // Exactly one Challenge_Auth entry gives Error, since the check needs two
                        // responses.
                        if (signmsg.Count <= 1)
                        {
                            qiTestSignAuth.UpdateTestResult(AppFrameWork.TestResult.Error);
                            qiTestSignAuth.UpdateTestDesc("Challenge Auth response was not observed two times, Verify the setup and rerun.");
                        }
                        else
                        {
                            int cnt = 0;
                            for (int i = 0; i < signmsg.Count; i++)
                            {
                                // Only entries 0 and 1 are judged, labelled 1 and 2 by cnt. For
                                // example, with 4 entries, indexes 2 and 3 are ignored. A Fail
                                // from either judged entry is kept.
                                if (i < 2)
                                {
                                    cnt += 1;
                                    if (signmsg[i].AuthStat == Auth_Status.AUTH_SUCCESS)
                                    {
                                        qiTestSignAuth.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        qiTestSignAuth.UpdateTestDesc($"Observed signature in Challenge Auth response {cnt} is valid in protocol sequence");
                                    }
                                    else
                                    {
                                        qiTestSignAuth.UpdateTestDesc($"Observed signature in Challenge Auth response {cnt} is not valid in protocol sequence");
                                        qiTestSignAuth.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    }
                                }
                            }
                            // Timing is mapped only after a PASS or FAIL, from the first filtered
                            // entry to the last. With 3 entries it therefore ends at index 2, even
                            // though that entry was not judged.
                            if (qiTestSignAuth.TestResult == TestResult.PASS || qiTestSignAuth.TestResult == TestResult.FAIL)
                            {
                                ModuleHelperTPR.Map_TestResult_Timing(qiTestSignAuth, signmsg.First().dStartTime, signmsg.Last().dStopTime);

                            }

                        }
                        testobj.AddTest(qiTestSignAuth);
                    }
                    else
                    {
                        // With no Challenge_Auth assertions, the flow-sequence sub-result is set
                        // to FAIL and added to testobj again.
                        qiTestfsq.UpdateTestDesc("Challenge Auth response is not found in the protocol sequence");
                        qiTestfsq.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        testobj.AddTest(qiTestfsq);
                    }
                }
                else
                {
                    // Without the expected phase, only this Error sub-result is added and no
                    // message checks run.
                    qiTestres.UpdateTestResult(AppFrameWork.TestResult.Error);
                    qiTestres.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                    testobj.AddTest(qiTestres);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "TD_9_2_2_TEST_PTX_APX_CHA_NDS_001-> ValidateSubTest1()" + ex.ToString());
            }

            return result;
        }



        #endregion ValidateTest

        #region Misc       




        /// <summary>
        /// Function to add the status message expected for the testcase
        /// </summary>
        /// <returns>Status Messagae</returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msElements = new List<StatusMessageElement>();

            //Add the eleemnts for each message
            StatusMessageElement msgzero = new StatusMessageElement(MsgType.AuthenticationMsg, false, 1, MsgDecodedEnum.PTxDiagFirmwareRev);
            msgzero.strReceivedExpData = "Tester established Communication with BSUT.";
            msgzero.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msElements.Add(msgzero);

            return new StatusMessage(msElements, 3);
        }

        #endregion Misc
    }
}
