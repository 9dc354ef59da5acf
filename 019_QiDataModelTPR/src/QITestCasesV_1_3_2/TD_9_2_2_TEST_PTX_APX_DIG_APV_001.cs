using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using TelroTra;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// This class represents a test case for the TD_9_2_2_TEST_PTX_APX_DIG_APV_001 test scenario.
    /// It is used to test the support for PRx and APx in the DIGEST response of an EPP5 & EPP PTx.
    /// </summary>

    internal class TD_9_2_2_TEST_PTX_APX_DIG_APV_001 : iTestCase
    {
        /// <summary>
        /// The testObj is an instance of the TestCaseDetails class from the QiDataResultsModel namespace, 
        /// which represents the details of a specific test case. It is used in the TD_9_2_2_TEST_PTX_APX_DIG_APV_001 class 
        /// for executing and validating the test case.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// This code snippet represents a public property called "testCase" within the TD_9_2_2_TEST_PTX_APX_DIG_APV_001 class. 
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
        /// TD_9_2_2_TEST_PTX_APX_DIG_APV_001 class to perform various tasks related 
        /// to testing the PRx and APx support for authentication. It provides methods 
        /// and properties for starting and stopping services, interacting with the tester, 
        /// capturing and validating messages, and generating status messages.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// The property "ObjComm" is a public property within the class TD_9_2_2_TEST_PTX_APX_DIG_APV_001. 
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
        /// It is used to validate the test results for each subtest of the TD_9_2_2_TEST_PTX_APX_DIG_APV_001 test case. 
        /// Each QIvalidationhelper object contains information about a specific test result, including the test result status, 
        /// the actual output enum, the compliance subtest enum, the allowed coil type, and other validation flags. 
        /// The qIvalidationhelpers variable is populated with multiple QIvalidationhelper objects, each representing a different subtest 
        /// of the TD_9_2_2_TEST_PTX_APX_DIG_APV_001 test case.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// This code snippet defines a property called "qIvalidationhelpers" in the class TD_9_2_2_TEST_PTX_APX_DIG_APV_001. 
        /// The property is used to get and set the value of the private variable "_qivalidation", which is a list of objects 
        /// of type "QIvalidationhelper".<br></br>
        /// The purpose of this property is to validate test results for each subtest in the TD_9_2_2_TEST_PTX_APX_DIG_APV_001 test case. 
        /// Each "QIvalidationhelper" object contains information about a specific test result, such as the test result status, 
        /// the coil type, the compliance subtest number, the correspondence between message type and validation flags, 
        /// and other validation flags. By using this property, the test can easily retrieve and manipulate the validation helpers
        /// associated with the test case.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        ///<inheritdoc/>
        public TD_9_2_2_TEST_PTX_APX_DIG_APV_001()
        {
            // The same shared tester communication object is used as in the other authentication
            // test cases.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty; ValidateTest reports Inconclusive when nothing has been added
            // to it.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <inheritdoc/>
        public bool ExecuteTestcase()
        {
            // retVal is never set to true; the outcome is recorded in testCase.TestResultObject.
            bool retVal = false;
            //Test Purpose: To Validate PRx and APx support for Authentication
            //Test Methodology:
            //- Tester establishes communication with PTx and the latter enters into a PT (Power Transfer) phase.
            //- Tester verifies the DIGEST response from PRx and that it indicates valid authentication between the PTx & PRx
            // Calling m_ObjComm.Start will do all the initialization steps like Report open etc.

            bool isAuthSupported = LordeLix.QIHelper.qIConfiguration.pRx_authSupport;
            // The user is asked only when the configuration does not already mark PRx
            // authentication as supported.
            DialogResult response = DialogResult.None;
            if (!isAuthSupported)
            {
                // Any answer other than Yes leaves the flag false, and the else branch below then
                // records Fail.
                response = AppFrameWork.FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (response == DialogResult.Yes) isAuthSupported = true;
            }


            // Start_Service and Stop_Service are both inside this branch, so each call to one is
            // always paired with the other.
            if (isAuthSupported)
            {
                // This runs before the selection check; Stop_Service below closes it whether or
                // not the test body ran.
                m_ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // This control will be set by the parent, if user has not selected it, this portion will not run
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //Select Coil as per the Coil Requirement.
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FWC, false);

                    //Start the test case by configuring the required parameter.
                    m_ObjComm.StartTestCase_V_1_3(1, CoilType.FWC, SectionID.Power_Transfer_Phase, false, true, null, false, -1, true, 0, false, false, -1);

                    // Enable Caching, this will store all the messages in cache irrespective of the phases..
                    // This is required to check the Msgs which are out of context also in a log..
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    // The primary coil is held first and then the FWC coil is applied, with
                    // caching already on so no early authentication traffic is lost.
                    m_ObjComm.Pol_UserInteractions(TestAction.PENotRemove, CoilType.Primary, true, true);
                    m_ObjComm.Pol_UserInteractions(TestAction.PEApply, CoilType.FWC);

                    // We need to get the all the messages till authentication is completed, hence we need to keep this delay or wait to get all the msgs till then..
                    m_ObjComm.waitforvalidMsgs(30, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    //Added QIvalidationhelper object into the list to validate the captured messages
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ST_1, CoilType.FWC));

                    // Caching is turned off only after the capture has been stored in the helper.
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);

                }
                // This runs on both the selected and the unselected paths to close the service
                // opened above.
                m_ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            }
            else
            {
                // Without authentication support the case is marked Fail, and ValidateTest then
                // keeps that Fail instead of changing it to Inconclusive.
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication", -1);
                this.testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
            }

            return retVal;
        }

        /// <inheritdoc/>
        public bool ValidateTest()
        {
            // This method always returns false; the result lives in the test result object.
            bool retVal = false;
            try
            {
                // An empty list means there was no capture: either the test was not selected or
                // authentication was not supported.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = this.testCase.TestResultObject;
                    // Warning is only turned back to Running and no subtest grading is done on
                    // this call.
                    if (testobj.TestResult == TestResult.Warning)
                        testobj.TestResult = TestResult.RUNNING;
                    else
                        ValidateSubTest1(testobj, qIvalidationhelpers[0]);

                }
                else
                {
                    // An earlier Fail is kept; only other states are changed to Inconclusive.
                    if (this.testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        this.testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                        this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged only, so the result stays as it was before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_2_TEST_PTX_APX_DIG_APV_001-> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        /// This code snippet is a method called "ValidateSubTest1" which is part of the QITestCasesV_1_3_2 namespace. 
        /// It belongs to the class "TD_9_2_2_TEST_PTX_APX_DIG_APV_001".
        /// </summary>
        public bool ValidateSubTest1(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            // retVal stays false on every path, including the early return below.
            bool retVal = false;
            QITestResult QiTestReultPowerTransfer = new QITestResult("TD 9_2_2 : Validate Power transfer phase", 1);
            QITestResult QiTestReultFlowWithCaching = new QITestResult("TD 9_2_2 : Validate Flow with caching", 2);
            // This sub-result is added only when a DIGEST was found; if it is missing, the flow
            // result records that failure instead.
            QITestResult QiTestResultDigestAuthPrtVersion = new QITestResult("TD 9_2_2 : Validate Authentication Protocol Version", 3);

            // authenticationHelper is created but is not used in this method.
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            // Message checks run only when a Power_Transfer phase is present in the capture.
            QIPhaseControl PhaseType = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (PhaseType != null)
            {
                // DIGEST is checked before the certificate and challenge messages because the
                // protocol version that this case grades is read from the DIGEST.
                if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGEST) != null)
                {
                    // Validate Digest Msg..
                    AuthMsg DIGEST = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGEST);

                    // The certificate and challenge pairs are still checked here so that the flow
                    // result covers the full exchange, not only the digest.
                    if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE) != null)
                        m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE);

                    if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE) != null)
                        m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH);

                    // When GET_DIGEST was seen but no DIGEST followed, the flow result is marked
                    // Fail and is added here as well as again below.
                    if (DIGEST != null)
                    {
                        // 2. Verify the value of Authentication Protocol version field = 1
                        QIMsgElement desiredElementInDecodedMsg = m_ObjComm.objhelper.GetQIdecodedElement(DIGEST.msgElements, MsgDecodedEnum.Auth_protocol);
                        // A DIGEST that lacks Auth_protocol is graded by the else branch below as
                        // not carrying version 1.
                        if (desiredElementInDecodedMsg != null && desiredElementInDecodedMsg.ParamValue == 1)
                        {
                            // The Pass condition is an exact ParamValue of 1; any other value,
                            // higher or lower, fails.
                            QiTestResultDigestAuthPrtVersion.UpdateTestResult(TestResult.PASS);
                            QiTestResultDigestAuthPrtVersion.UpdateTestDesc("Authentication Protocol version is updated as 1 in DIGESTS response.");
                            testobj.AddTest(QiTestResultDigestAuthPrtVersion, true);
                        }
                        else
                        {
                            QiTestResultDigestAuthPrtVersion.UpdateTestResult(TestResult.FAIL);
                            QiTestResultDigestAuthPrtVersion.UpdateTestDesc("Authentication Protocol version is not updated as 1 in DIGESTS response.");
                            testobj.AddTest(QiTestResultDigestAuthPrtVersion, true);
                        }
                    }
                    else
                    {
                        // A missing DIGEST response is graded Fail because GET_DIGEST was already
                        // confirmed above.
                        QiTestReultFlowWithCaching.UpdateTestResult(TestResult.FAIL);
                        QiTestReultFlowWithCaching.UpdateTestDesc("DIGESTS response was not found in protocol.");
                        testobj.AddTest(QiTestReultFlowWithCaching, true);
                    }
                }
                // The slot mask is recorded from the DIGEST here; TD 9.2.5 refuses to run until
                // some test has recorded it.
                m_ObjComm.objhelper.UpdateSlotMaskFromDigest(m_ObjComm.m_StrmSrv.AuthMsgList);
                // The flow result is added after all the checks so that every finding is included.
                testobj.AddTest(QiTestReultFlowWithCaching, true);

            }
            else
            {
                // Failing to reach power transfer is treated as a setup problem and graded
                // Inconclusive.
                QiTestReultPowerTransfer.UpdateTestResult(TestResult.INCONCLUSIVE);
                QiTestReultPowerTransfer.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(QiTestReultPowerTransfer, true);
                return retVal; // this steps validates for power phase if power phase not found then abort the test step
            }

            return retVal;
        }
        /// <summary>
        /// This code snippet contains a method called GetDiegestMessageFromList which is part of the class TD_9_2_2_TEST_PTX_APX_DIG_APV_001 in the QITestCasesV_1_3_2 namespace. The method takes in a QIPhaseControl object as a parameter and returns a QIMsg object.
        /// The purpose of this method is to retrieve an authentication message from a list of QIMsgs based on specific message types and categories defined in the QIMsg object. It then checks the iMsgElements field in the QIMsg object to determine if it contains the Authentication Protocol Version element. If the element is found, the method returns the QIMsg object. If it is not found, the method returns null.
        /// In summary, this method searches through a list of QIMsgs and returns the QIMsg object if it meets the specified criteria.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            // This method is not called by the code shown in this file. It returns the first
            // matching message that carries an Authentication_Protocol_Version element, or null if
            // none does.
            QIMsg returnValue = null;
            for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
            {
                // Because && binds tighter than ||, the DidDecodeMsg category check applies only
                // to Get_Authentication_Error; every other listed type matches whatever its
                // category.
                if (qIPhase.qIMsgs[i].msgType == MsgType.DIEGEST || //Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Get_Diegest || //Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Certificate || //Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Get_Certificate ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Challenge ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Get_Challenge_Auth ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Proprietary_Authentication_Response ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Get_Proprietary_Authentication_Response ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Challenge_Auth ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Get_Challenge ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Proprietary_Authentication_Init ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Get_Proprietary_Authentication_Init ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Authentication_Error ||//Defines Authentication
                        qIPhase.qIMsgs[i].msgType == MsgType.Get_Authentication_Error && //Defines Authentication
                qIPhase.qIMsgs[i].msgCategory == MsgCategory.DidDecodeMsg)
                {
                    // The candidate is stored first and then cleared again when it has no version
                    // element, so the loop goes on to the next message.
                    returnValue = qIPhase.qIMsgs[i];
                    QIMsgElement MsgElement = m_ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.Authentication_Protocol_Version);
                    if (MsgElement != null)
                    {
                        // The loop stops at the first message that has the version element; later
                        // matches are ignored.
                        break;
                    }
                    else
                        returnValue = null;
                }

            }
            // null is returned both for an empty message list and when no listed message carries
            // the version element.
            return returnValue;
        }
        /// <summary>
        /// This code snippet is part of the QITestCasesV_1_3_2 namespace and belongs to the class 
        /// TD_9_2_2_TEST_PTX_APX_DIG_APV_001. It contains a method called AddStatusMsgs. 
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // There is one status element here: the tester reports whether the signal strength
            // message (SSP) has arrived, so the operator knows when to adjust the coil.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement requestedcoil = new StatusMessageElement(MsgType.SSP, false, 1,
               MsgDecodedEnum.StartSignalStrength)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            statusMsgs.Add(requestedcoil);
            // The 3 is passed to StatusMessage together with the element list; this file does not
            // show how it is used.
            return new StatusMessage(statusMsgs, 3);
        }
    }

}
