/*
 * Runs a PTx authentication test with digest caching enabled and the tester's slot mask set to
 * 0xF. It then checks that the GET_DIGESTS request carried that mask and that the DIGESTS response
 * reports matching returned and populated slot masks. ExecuteTestcase drives the tester and stores
 * one message capture in qIvalidationhelpers. ValidateTest then grades the first capture through
 * ValidateSubTest1, which reads the authentication messages held by the stream service in ObjComm.
 * The caller must assign testCase before either call.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase. The caller sets testCase, runs ExecuteTestcase to capture the traffic,
    /// and then runs ValidateTest to add pass, NA or failure sub-results.
    /// </summary>
    class TD_9_2_4_TEST_PTX_APX_DIG_SRM_002 : iTestCase
    {
        #region Members

        /// <summary>
        /// Tester communication object from the constructor. All tester API, service and
        /// message-helper calls go through it by way of ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details and result holder. It is null until assigned through testCase, and both
        /// public test methods dereference it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One capture is appended for each selected run. Validation reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region public properties

        #region constructor
        //class implementation starts here//
        public TD_9_2_4_TEST_PTX_APX_DIG_SRM_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion


        #region public methods

        public bool ExecuteTestcase()
        {
            bool blRetVal = false;
             // The operator is asked only when configuration reports no authentication support. A
             // Yes answer sets only this local flag.
             bool blReplyAuth = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult yesNo = DialogResult.None;

            if(!blReplyAuth)
            {
                yesNo = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?","", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            
                if (yesNo == DialogResult.Yes)
                    blReplyAuth = true;
            }
            
            if(blReplyAuth)
            {
                // The stop call sits outside the selection check, so the service is stopped even
                // when the test case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false);	//start tester service

                if (testCase.TestResultObject.m_IsSelected) // Check opted for run or not
                {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.eMPP_L2_Ptx, false);  // Disable the Softcoil

                ObjComm.StartTestCase_V_1_3(1, CoilType.eMPP_L2_Ptx, SectionID.eSec_11, false);

                // Caching is turned on, and the slot mask is set to 0xF (15, binary 1111), before
                // the coils are handled, so the whole captured exchange runs with both settings.
                // ValidateSubTest1 later compares the request's Slot_Mask against 15.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                // change the slot mask to 0xf
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0xf);

                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.eMPP_L1_Prx);

                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.eMPP_L2_Ptx); // Set Ptx coil position as NO

                // Blocks until the status set from AddStatusMsgs is met or five minutes pass. The
                // messages gathered by then are captured on the next line.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Yet_to_Decide, CoilType.eMPP_L2_Ptx));

                // Caching is turned off only after the capture has been stored.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
            }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);	//Stop tester service
			}
			else
			{
				// No capture is stored here, so ValidateTest sees an empty list and keeps this NA
				// result.
				testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication", -1);
				testCase.TestResultObject.UpdateTestResult(TestResult.NA);
			}
            return blRetVal;
        }

        public bool ValidateTest()
        {
            bool blRetVal = false;
            try
            {
                // An empty list with a result other than NA means no usable capture, which is
                // reported as a tester failure.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    // A capture whose result is still NotTested is marked TestNotSupported and is
                    // not validated.
                    if (testobj.TestResult == TestResult.NotTested)
                        testobj.TestResult = TestResult.TestNotSupported;
                    else
                        ValidateSubTest1(testobj, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.NA)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Failure_Tester);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Errors are logged and not rethrown, so the result keeps any updates made before
                // the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_4_TEST_PTX_APX_DIG_SRM_002-> ValidateTest()" + Ex);
            }

            return blRetVal;
        }



        public bool ValidateSubTest1(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {

            bool blRetVal = false;
            AuthenticationHelper objAuthHelper = new AuthenticationHelper();
            // Sub-result 1 is reported only when power transfer is missing. Sub-result 2 collects
            // the cached message flow. Sub-result 3 is the returned-versus-populated mask
            // comparison.
            QITestResult testobjby_reference_Sub1 = new QITestResult("TD 9_2_4 : Validate Power transfer phase", 1);
            QITestResult testobjby_reference_Sub2 = new QITestResult("TD 9_2_4 : Validate Flow with caching", 2);
            QITestResult testobjby_reference_Sub3 = new QITestResult("TD 9_2_4 : Compare Slot Returned Mask and Slot Populated Mask", 3);

            #region Validate PowerTransfer Phase

            QIPhaseControl objPowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

            if (objPowerTransferPhase != null)
            {

                #region Validate caching
                // The lookup is repeated with a separate unnamed result object to obtain the
                // GET_DIGESTS message itself, so its Slot_Mask element can be read.
                if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Digest_Request) != null)
                {
                    QITestResult testobj_ReqMsg = new QITestResult("", 2);//Prepare it here TD_9_2_5
                    AuthMsg objauth_expreqmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(testobj_ReqMsg, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Digest_Request);

                    // If slot mask in GET_DIGESTS is not set to 0xF, testobjby_reference_Sub2 result is Failure_Tester
                    if (objauth_expreqmsg != null)
                    {
                        QIMsgElement objSlotMask = ObjComm.objhelper.GetQIdecodedElement(objauth_expreqmsg.msgElements, MsgDecodedEnum.Slot_Mask);
                        // A missing Slot_Mask element counts the same as a value other than 15,
                        // and both make sub-result 2 a tester failure.
                        if (objSlotMask == null || objSlotMask.ParamValue != 15)
                        {
                            testobjby_reference_Sub2.UpdateTestResult(TestResult.Failure_Tester);
                            testobjby_reference_Sub2.UpdateTestDesc("Slot Mask in GET_DIEGESTS is not set to 0xF", -1);
                            testobj.AddTest(testobjby_reference_Sub2);
                        }
                    }

                    //Get Digest
                    AuthMsg objDigest = ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Digest, 0, false);

                    // The DIGESTS response is kept for the mask comparison below. The certificate
                    // and challenge responses are each checked only after their request is found.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Certificate_Request) != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);

                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_EQ0) != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH, 0, false);

                    //Validate slot Returnedmask and Slot Populatedmask
                    if (objDigest != null)
                    {
                        // Both masks are read from the DIGESTS response. If either one is absent,
                        // sub-result 3 is never added.
                        QIMsgElement objSlotReturnedMask = ObjComm.objhelper.GetQIdecodedElement(objDigest.msgElements, MsgDecodedEnum.SlotReturnedMask);
                        QIMsgElement objSlotPopulatedMask = ObjComm.objhelper.GetQIdecodedElement(objDigest.msgElements, MsgDecodedEnum.SlotPopulatedMask);

                        if (objSlotReturnedMask != null && objSlotPopulatedMask != null)
                        {

                            // Equal values give PASS. For example, returned 3 against populated 3
                            // passes, while returned 1 against populated 3 gives NA and puts both
                            // values in the description.
                            if (objSlotReturnedMask.ParamValue == objSlotPopulatedMask.ParamValue)
                            {
                                testobjby_reference_Sub3.UpdateTestResult(TestResult.PASS);
                                testobjby_reference_Sub3.UpdateTestDesc("Observed value in Slot Returned Mask and Slot Populated Mask are equal", -1);
                                testobj.AddTest(testobjby_reference_Sub3);
                            }
                            else
                            {
                                testobjby_reference_Sub3.UpdateTestResult(TestResult.NA);
                                testobjby_reference_Sub3.UpdateTestDesc(string.Format("Observed value in Slot Returned Mask and Slot Populated Mask are mismatching, obtained value in Slot Populdated mask: {0}, obtained value in Slot Returned mask: {1}", objSlotPopulatedMask.ParamValue, objSlotReturnedMask.ParamValue), -1);
                                testobj.AddTest(testobjby_reference_Sub3);
                            }
                        }                        
                    }
                }

                #endregion

                    //Validate slot Returnedmask and Byte count
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    

                    // Sub-result 2 is attached after the slot mask update whenever power transfer
                    // was reached, even if GET_DIGESTS was not found.
                    testobj.AddTest(testobjby_reference_Sub2);
            }
            else
            {
                // With no power transfer phase, no message checks run, and only sub-result 1 is
                // reported, as a tester failure.
                testobjby_reference_Sub1.UpdateTestResult(TestResult.Failure_Tester);
                testobjby_reference_Sub1.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.", -1);
                testobj.AddTest(testobjby_reference_Sub1);
            }

            #endregion

            return blRetVal;
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StsMsgelemnets = new List<StatusMessageElement>();
            // One status element waits for an Authentication message with a Challenge_Control_Byte
            // element and gives the operator texts for each state.
            StatusMessageElement StsMg1 = new StatusMessageElement(MsgType.Authentication, false, 1, MsgDecodedEnum.Challenge_Control_Byte);
            StsMg1.strReceivedExpData = "Tester established Communication with BSUT.";
            StsMg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StsMsgelemnets.Add(StsMg1);
            return new StatusMessage(StsMsgelemnets, 3);
        }

        #endregion


        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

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

        #endregion
    }
}
