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
    /// This class represents a test case for the TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 test scenario.
    /// It is used to test the support for PRx and APx in the DIGEST response of an EPP5 & EPP PTx.
    /// </summary>

    internal class TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 : iTestCase
    {
        /// <summary>
        /// The testObj is an instance of the TestCaseDetails class from the QiDataResultsModel namespace, 
        /// which represents the details of a specific test case. It is used in the TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 class 
        /// for executing and validating the test case.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// This code snippet represents a public property called "testCase" within the TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 class. 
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
        /// TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 class to perform various tasks related 
        /// to testing the PRx and APx support for authentication. It provides methods 
        /// and properties for starting and stopping services, interacting with the tester, 
        /// capturing and validating messages, and generating status messages.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// The property "ObjComm" is a public property within the class TD_9_2_5_TEST_PTX_APX_DIG_SRM_003. 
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
        /// It is used to validate the test results for each subtest of the TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 test case. 
        /// Each QIvalidationhelper object contains information about a specific test result, including the test result status, 
        /// the actual output enum, the compliance subtest enum, the allowed coil type, and other validation flags. 
        /// The qIvalidationhelpers variable is populated with multiple QIvalidationhelper objects, each representing a different subtest 
        /// of the TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 test case.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// This code snippet defines a property called "qIvalidationhelpers" in the class TD_9_2_5_TEST_PTX_APX_DIG_SRM_003. 
        /// The property is used to get and set the value of the private variable "_qivalidation", which is a list of objects 
        /// of type "QIvalidationhelper".<br></br>
        /// The purpose of this property is to validate test results for each subtest in the TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 test case. 
        /// Each "QIvalidationhelper" object contains information about a specific test result, such as the test result status, 
        /// the coil type, the compliance subtest number, the correspondence between message type and validation flags, 
        /// and other validation flags. By using this property, the test can easily retrieve and manipulate the validation helpers
        /// associated with the test case.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        ///<inheritdoc/>
        public TD_9_2_5_TEST_PTX_APX_DIG_SRM_003()
        {
            // The same shared tester communication object is used as in the other test cases.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty; if it is still empty at validation, the result is
            // Inconclusive.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <inheritdoc/>
        public bool ExecuteTestcase()
        {
            // retVal stays false; results are written to the test result object.
            bool retVal = false;
            //Test Purpose: To Validate PRx and APx support for Authentication
            //Test Methodology:
            //- Tester establishes communication with PTx and the latter enters into a PT (Power Transfer) phase.
            //- Tester verifies the DIGEST response from PRx and that it indicates valid authentication between the PTx & PRx
            // Calling m_ObjComm.Start will do all the initialization steps like Report open etc.
            bool isAuthSupported = LordeLix.QIHelper.qIConfiguration.pRx_authSupport;
            // The user is prompted only when the configuration does not already declare
            // authentication support.
            DialogResult response = DialogResult.None;
            if (!isAuthSupported)
            {
                // Any answer other than Yes leads to a Fail result without any tester activity.
                response = AppFrameWork.FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (response == DialogResult.Yes) isAuthSupported = true;
            }


            // The start and stop of the service are paired inside this branch.
            if (isAuthSupported)
            {
                // The service is started before the slot-mask check, so Stop_Service below still
                // closes it when the mask is missing.
                m_ObjComm.Start_Service(testCase.TestId.ToString(), null,false,223);
                // This control will be set by the parent, if user has not selected it, this portion will not run
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // This case depends on a slot mask recorded earlier from a DIGEST by another
                    // test (9.2.1 and 9.2.2 record it through UpdateSlotMaskFromDigest). Without
                    // it, nothing is captured and validation reports Inconclusive.
                    if (QIHelper.IsSlotMaskUpdated)
                    {
                        //Select Coil as per the Coil Requirement.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FWC,false);

                        // Caching is enabled after the test starts but before the slot mask is
                        // changed and the coils are applied, so the DIGEST produced under the new
                        // mask is captured.
                        m_ObjComm.StartTestCase_V_1_3(1, CoilType.FWC, SectionID.Power_Transfer_Phase, false, true, null,false,-1,true,0,false,false,-1);
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // The tester is given the ones' complement of the recorded mask, a mask
                        // the PTx did not report itself, and the DIGEST is captured under that
                        // mask.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(m_ObjComm.objhelper.GetSlotMaskOnesComplement(QIHelper.iSlotMaskVal));
                        // The primary coil is held and then FWC is applied; this has to follow the
                        // mask change so that authentication runs with the altered mask.
                        m_ObjComm.Pol_UserInteractions(TestAction.PENotRemove, CoilType.Primary, true, true);
                        m_ObjComm.Pol_UserInteractions(TestAction.PEApply, CoilType.FWC);

                        // We need to get the all the messages till authentication is completed, hence we need to keep this delay or wait to get all the msgs till then..
                        m_ObjComm.waitforvalidMsgs(30, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        //Added QIvalidationhelper object into the list to validate the captured messages
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ST_1, CoilType.FWC));

                        // Caching is turned off only after the capture is stored in the helper
                        // list.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                        AppFrameWork.FWAppObj.FWHost.ShowMessage("Slot Mask was not recorded, Please run any other test case which gives DIGEST response to record slot mask then execute 9.2.5 test case");
                }
                // This closes the service on every path inside the supported branch, including
                // when the mask is missing or the test is unselected.
                m_ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            }
            else
            {
                // Without authentication support the case is marked Fail, and ValidateTest keeps
                // it that way.
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication", -1);
                this.testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
            }

            return retVal;
        }

        /// <inheritdoc/>
        public bool ValidateTest()
        {
            // This method always returns false.
            bool retVal = false;
            try
            {
                // An empty list can also mean the slot mask was missing, because no capture is
                // taken in that case.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = this.testCase.TestResultObject;
                    // Warning is only reset to Running; no sub-results are added on this call.
                    if (testobj.TestResult == TestResult.Warning)
                        testobj.TestResult = TestResult.RUNNING;
                    else
                        ValidateSubTest1(testobj, qIvalidationhelpers[0]);

                }
                else
                {
                    // A Fail already set is kept; other states become Inconclusive.
                    if (this.testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        this.testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                        this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }

            }
            catch (Exception ex)
            {
                // The log text uses a different test name from this class, so searches in the log
                // should use that text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_5_TEST_PTX_APX_FLW_SFX_001-> ValidateTest()" + ex);
            }
            return retVal;
        }
        /// <summary>
        ///The ValidateSubTest1 method is exclusive for PTx (Power Transmitting Unit) authentication test scenarios. 
        ///It ensures that the PTx behaves properly during the Power Transfer phase, especially when negotiating authentication with a PRx (Power Receiving Unit).
        ///It is part of the TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 class and is located in the namespace QiDataModelTPR.QITestCasesV_1_3_2.
        /// </summary>
        public bool ValidateSubTest1(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            // retVal is never changed.
            bool retVal = false;
            // authenticationHelper is created but never used in this method.
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            QITestResult QiTestReultPowerTransfer = new QITestResult("TD 9_2_5 : Validate Power transfer phase", 1);
            QITestResult QiTestReultFlowWithCaching = new QITestResult("TD 9_2_5 : Validate Flow with caching", 2);
            // Added only when a DIGEST is present. Unlike TD 9.2.2, a missing DIGEST gets no
            // dedicated result here; any finding is only what ValidateAuthExpectedMsgs wrote.
            QITestResult QiTestResultDigestByteCount = new QITestResult("TD 9_2_5 : Validate Digest Byte Count", 3);


            // Message checks run only when a Power_Transfer phase was captured.
            QIPhaseControl PhaseType = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (PhaseType != null)
            {
                // The digest exchange is checked first because the byte-count grading depends on
                // the DIGEST message.
                if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGEST) != null)
                {
                    // Validate Digest Msg..
                    AuthMsg DIGEST = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGEST);

                    // The certificate and challenge pairs are still checked so the flow result
                    // covers the whole exchange.
                    if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE) != null)
                        m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE);

                    if (m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE) != null)
                        m_ObjComm.objhelper.ValidateAuthExpectedMsgs(QiTestReultFlowWithCaching, m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH);

                    if (DIGEST != null)
                    {
                        // 2. Verify the length of Digest response message = 2 Bytes
                        int payLoadSize = DIGEST.Payload.Count;
                        if (payLoadSize == 2)
                        {
                            QiTestResultDigestByteCount.UpdateTestResult(TestResult.PASS);
                            QiTestResultDigestByteCount.UpdateTestDesc("DIGESTS response is having 2 Bytes");
                            testobj.AddTest(QiTestResultDigestByteCount, true);
                        }
                        else
                        {
                            QiTestResultDigestByteCount.UpdateTestResult(TestResult.FAIL);
                            QiTestResultDigestByteCount.UpdateTestDesc(string.Format("DIGESTS response is having {0} Bytes", payLoadSize));
                            testobj.AddTest(QiTestResultDigestByteCount, true);
                        }

                    }

                }
                // No slot mask is recorded from this run, so the mask taken from an earlier test
                // stays unchanged.
                testobj.AddTest(QiTestReultFlowWithCaching, true);

            }
            else
            {
                // Not reaching power transfer is graded as a setup issue (Inconclusive).
                QiTestReultPowerTransfer.UpdateTestResult(TestResult.INCONCLUSIVE);
                QiTestReultPowerTransfer.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(QiTestReultPowerTransfer, true);
                return retVal; // this steps validates for power phase if power phase not found then abort the test step
            }

            return retVal;
        }
        /// <summary>
        /// This code snippet contains a method called GetDiegestMessageFromList which is part of the class TD_9_2_5_TEST_PTX_APX_DIG_SRM_003 in the QITestCasesV_1_3_2 namespace. The method takes in a QIPhaseControl object as a parameter and returns a QIMsg object.
        /// The purpose of this method is to retrieve an authentication message from a list of QIMsgs based on specific message types and categories defined in the QIMsg object. It then checks the iMsgElements field in the QIMsg object to determine if it contains the Authentication Protocol Version element. If the element is found, the method returns the QIMsg object. If it is not found, the method returns null.
        /// In summary, this method searches through a list of QIMsgs and returns the QIMsg object if it meets the specified criteria.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            // This method is not called in this file; it returns the first matching message with
            // an Authentication_Protocol_Version element, or null.
            QIMsg returnValue = null;
            for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
            {
                // && binds tighter than ||, so the DidDecodeMsg check applies only to
                // Get_Authentication_Error.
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
                    // The candidate is cleared again when it lacks the version element, so the
                    // search moves on.
                    returnValue = qIPhase.qIMsgs[i];
                    QIMsgElement MsgElement = m_ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.Authentication_Protocol_Version);
                    if (MsgElement != null)
                    {
                        // The first message with the version element wins.
                        break;
                    }
                    else
                        returnValue = null;
                }

            }
            // null is returned for an empty list or when no message carries the version element.
            return returnValue;
        }
        /// <summary>
        /// This code snippet is part of the QITestCasesV_1_3_2 namespace and belongs to the class 
        /// TD_9_2_5_TEST_PTX_APX_DIG_SRM_003. It contains a method called AddStatusMsgs. 
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // There is one status element: the tester shows whether SSP has arrived, to prompt the
            // operator to adjust the coil.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement requestedcoil = new StatusMessageElement(MsgType.SSP, false, 1,
               MsgDecodedEnum.StartSignalStrength)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            statusMsgs.Add(requestedcoil);
            // The 3 is passed together with the element list; its use is not shown here.
            return new StatusMessage(statusMsgs, 3);
        }
    }

}
