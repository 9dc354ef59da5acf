using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 class represents a test case for testing the Power Transmission eXtended (PTx) with Authentication Functionality.
    /// This class implements the iTestCase interface to provide functionality for executing and validating the test case.
    /// </summary>
    internal class TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 : iTestCase
    {
        /// <summary>
        /// The testObj is an instance of the TestCaseDetails class from the QiDataResultsModel namespace,
        /// which represents the details of a specific test case. It is used in the TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 class
        /// for executing and validating the test case.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// This code snippet represents a public property called "testCase" within the TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 class.
        /// The property is of type TestCaseDetails from the QiDataResultsModel namespace and provides read-write access to a private field called testObj.
        /// The getter simply returns the value of the testObj field, while the setter assigns a new value to the testObj field based on the provided value parameter.
        /// This property is used to get and set the details of a specific test case in the QiDataResults Model.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// The m_ObjComm variable is an instance of the QI_TesterCommCfg class, 
        /// which is used for communication with the tester. It is initialized with 
        /// a null value and can be assigned an instance of the QI_TesterCommCfg class 
        /// using the ObjComm property. The m_ObjComm variable is used throughout the 
        /// TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 class to perform various tasks related 
        /// to testing the PRx and APx support for authentication. It provides methods 
        /// and properties for starting and stopping services, interacting with the tester, 
        /// capturing and validating messages, and generating status messages.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// The property "ObjComm" is a public property within the class TD_9_2_1_TEST_PTX_APX_FLW_FWC_001. 
        /// It provides access to the "m_ObjComm" private variable, which represents the QI_TesterCommCfg object used for tester communication. 
        /// The purpose of this property is to allow other code outside of this class to get and set the value of the "m_ObjComm" variable.
        ///The getter simply returns the value of the "m_ObjComm" variable, while the setter allows the value of 
        ///the "m_ObjComm" variable to be set to a new QI_TesterCommCfg object. 
        ///This property is useful for providing a way to access and modify the QI_TesterCommCfg object used for tester communication, 
        ///without exposing the variable directly. It promotes encapsulation and maintains data integrity within the class.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// The qIvalidationhelpers variable represents a list of objects of type QIvalidationhelper. 
        /// It is used to validate the test results for each subtest of the Test_PTX_APX_FLW_FWC_001 test case. 
        /// Each QIvalidationhelper object contains information about a specific test result, including the test result status, 
        /// the actual output enum, the compliance subtest enum, the allowed coil type, and other validation flags. 
        /// The qIvalidationhelpers variable is populated with multiple QIvalidationhelper objects, each representing a different subtest 
        /// of the Test_PTX_APX_FLW_FWC_001 test case.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// This code snippet defines a property called "qIvalidationhelpers" in the class TD_9_2_1_TEST_PTX_APX_FLW_FWC_001. 
        /// The property is used to get and set the value of the private variable "_qivalidation", which is a list of objects 
        /// of type "QIvalidationhelper".<br></br>
        /// The purpose of this property is to validate test results for each subtest in the Test_PTX_APX_FLW_FWC_001 test case. 
        /// Each "QIvalidationhelper" object contains information about a specific test result, such as the test result status, 
        /// the coil type, the compliance subtest number, the correspondence between message type and validation flags, 
        /// and other validation flags. By using this property, the test can easily retrieve and manipulate the validation helpers
        /// associated with the test case.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 represents a test case for testing the Authentication functionality of an EPP5 & EPP PTx.
        /// </summary>
        public TD_9_2_1_TEST_PTX_APX_FLW_FWC_001()
        {
            // Every instance takes the tester communication object from
            // QI_TesterCommCfg.GetTesterCommCfgObject(), so all test cases in this file set drive
            // the same tester through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty; ValidateTest treats an empty list as "nothing was captured"
            // and reports Inconclusive.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <inheritdoc/>
        public bool ExecuteTestcase()
        {
            // retVal is never set to true, so callers always get false from this method whatever
            // the outcome; the result is carried in testCase.TestResultObject instead.
            bool retVal = false;
            // Calling m_ObjComm.Start will do all the initialization steps like Report open etc.

            bool isAuthSupported = LordeLix.QIHelper.qIConfiguration.pRx_authSupport;
            // The dialog is shown only when the configuration does not already declare
            // authentication support, so a configured setup runs without any prompt.
            DialogResult response = DialogResult.None;
            if(!isAuthSupported){
                // Answering No, or closing the dialog, leaves isAuthSupported false and the test
                // is marked Fail without touching the tester.
                response = AppFrameWork.FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (response == DialogResult.Yes)  isAuthSupported = true;
            }

            // Start_Service runs only on this branch, so the Stop_Service call further down is
            // paired with it and must stay inside the same branch.
            if (isAuthSupported)
            {
                // Start_Service runs even when the test is not selected; Stop_Service below runs
                // on both paths so the service is always closed again.
                m_ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // This control will be set by the parent, if user has not selected it, this portion will not run
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //Select Coil as per the Coil Requirement.
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FWC, false);

                    // Power_Transfer is the section requested here because ValidateSubTest1 later
                    // looks for a Power_Transfer phase in the capture and reports Inconclusive
                    // without it.
                    m_ObjComm.StartTestCase_V_1_3(1, CoilType.FWC, SectionID.Power_Transfer_Phase, false, true, null,false,-1,true,0,false,false,-1);

                    // Enable Caching, this will store all the messages in cache irrespective of the phases..
                    // This is required to check the Msgs which are out of context also in a log..
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    // The order matters: the primary coil is held in place first, then the FWC
                    // coil is applied, and caching is already on so that the earliest
                    // authentication messages are kept.
                    m_ObjComm.Pol_UserInteractions(TestAction.PENotRemove, CoilType.Primary, true, true);
                    m_ObjComm.Pol_UserInteractions(TestAction.PEApply, CoilType.FWC);

                    // We need to get the all the messages till authentication is completed, hence we need to keep this delay or wait to get all the msgs till then..
                    m_ObjComm.waitforvalidMsgs(30, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                     
                    //Added QIvalidationhelper object into the list to validate the captured messages
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ST_1, CoilType.FWC));

                    // Caching is switched off only after Getupdatedmsgs has taken the capture, so
                    // the helper sees every message buffered during the wait.
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);

                }
                // Stop_Service must run on both the selected and the unselected path, because
                // Start_Service was already called above.
                m_ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            }
            else
            {
                // A PTx without authentication support is recorded as Fail, not skipped, and no
                // helper is added, so ValidateTest then leaves that Fail in place.
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication", -1);
                this.testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
            }
            
            return retVal;
        }

            

        /// <inheritdoc/>
        public bool ValidateTest()
        {
            // retVal is never changed, so this method always returns false; exceptions are logged
            // and are not passed back to the caller.
            bool retVal = false;
            try
            {
                // An empty helper list means ExecuteTestcase did not capture anything, either
                // because the test was unselected or because authentication was not supported.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = this.testCase.TestResultObject;
                    // A Warning result is only reset to Running here and the subtest is not
                    // validated on that run, so no sub-results are added.
                    if (testobj.TestResult == TestResult.Warning)
                        testobj.TestResult = TestResult.RUNNING;
                    else
                        ValidateSubTest1(testobj, qIvalidationhelpers[0]);

                }
                else
                {
                    // A Fail set earlier in ExecuteTestcase (no authentication support) is kept;
                    // only other results are downgraded to Inconclusive.
                    if (this.testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        this.testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                        this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception raised during validation is only written to the debug log, so the
                // test result keeps whatever value it had before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_FWC_001-> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// This checks the full authentication flow. Each request (GET_CERTIFICATE, GET_DIGEST,
        /// CHALLENGE) is checked first, and its response is checked only when the request was
        /// found. All flow findings go into one "Flow with caching" result.
        /// </summary>
        public bool ValidateSubTest1(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            // authenticationHelper is created here but is never used in this method.
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            QITestResult QiTestReultPowerTransfer = new QITestResult("TD 9_2_1_FWC : Validate Power transfer phase", 1);
            QITestResult QiTestReultFlowWithCaching = new QITestResult("TD 9_2_1_FWC : Validate Flow with caching", 2);
            QITestResult QiTestResultChallengeAuthSignature = new QITestResult("TD 9_2_1_FWC : Validate Challenge_Auth Signature", 3);


            // If no Power_Transfer phase was captured, the authentication messages are not
            // examined at all and only the Inconclusive power-transfer result is added.
            QIPhaseControl PhaseType = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (PhaseType != null)
            {
                // Validate CERTIFICATE Msg..
                if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE) != null)
                {
                    m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE);


                    // Validate Digest Msg..
                    if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGEST) != null)
                        m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGEST);


                    // Validate CHALLENGE_AUTH Msg..
                    if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE) != null)
                        m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH);


                    // Validate signature of CHALLENGE_AUTH ..
                    AssersionMsg CHALLENGE_AUTHSign = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Challenge_Auth);
                    // A missing Challenge_Auth assertion is graded Fail, not Inconclusive, because
                    // the challenge request was already confirmed above.
                    if (CHALLENGE_AUTHSign != null)
                    {
                        // Pass is given only for Auth_Status.Validated; every other status fails,
                        // and the status text is copied into the description.
                        if (CHALLENGE_AUTHSign.AuthStat == Auth_Status.Validated)
                            QiTestResultChallengeAuthSignature.UpdateTestResult(TestResult.PASS);
                        else
                            QiTestResultChallengeAuthSignature.UpdateTestResult(TestResult.FAIL);

                        QiTestResultChallengeAuthSignature.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", CHALLENGE_AUTHSign.AuthStat.ToString()));
                        testobj.AddTest(QiTestResultChallengeAuthSignature, true);
                    }
                    else
                    {
                        QiTestResultChallengeAuthSignature.UpdateTestResult(TestResult.FAIL);
                        QiTestResultChallengeAuthSignature.UpdateTestDesc("Challenge_Auth signature was not found");
                        testobj.AddTest(QiTestResultChallengeAuthSignature, true);
                    }
                }
                // The slot mask taken from the DIGEST is stored here even when GET_CERTIFICATE was
                // not found, so that TD 9.2.5 can later reuse the recorded mask.
                m_ObjComm.objhelper.UpdateSlotMaskFromDigest(m_ObjComm.m_StrmSrv.AuthMsgList);
                // The flow result is added after all the message checks so it holds every finding
                // written into it by ValidateAuthExpectedMsgs.
                testobj.AddTest(QiTestReultFlowWithCaching, true);

            }
            else
            {
                // A PTx that never reaches power transfer is treated as a setup problem
                // (Inconclusive), not as a fault of the device.
                QiTestReultPowerTransfer.UpdateTestResult(TestResult.INCONCLUSIVE);
                QiTestReultPowerTransfer.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(QiTestReultPowerTransfer, true);

            }

            return retVal;
        }
        /// <summary>
        /// This code snippet is part of the QITestCasesV_1_3_2 namespace and belongs to the class 
        /// TD_9_2_1_TEST_PTX_APX_FLW_FWC_001. It contains a method called AddStatusMsgs. 
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement requestedcoil = new StatusMessageElement(MsgType.SSP, false, 1,
               MsgDecodedEnum.StartSignalStrength)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            statusMsgs.Add(requestedcoil);
            return new StatusMessage(statusMsgs, 3);
        }
    }
}
