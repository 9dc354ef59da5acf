/*
 * Runs a PTx authentication test with caching enabled and slot mask 0xF. It then checks that the
 * DIGESTS response holds exactly the bytes implied by its Slot Returned Mask: 32 per set bit plus
 * 2. ExecuteTestcase drives the tester and stores a message capture in qIvalidationhelpers. The
 * parameterless ValidateTest then grades the first capture through its two-argument overload,
 * which reads the stream service's authentication messages in ObjComm. testCase must be assigned
 * by the caller before either call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase. The caller sets testCase, runs ExecuteTestcase to capture the traffic,
    /// and then runs ValidateTest to grade it.
    /// </summary>
    class TD_9_2_6_TEST_PTX_APX_DIG_DRX_001 : iTestCase
    {
        #region Members

        /// <summary>
        /// Tester communication object from the constructor. All tester, service and message-helper
        /// calls use it by way of ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details and result holder. It stays null until testCase is set, and both public
        /// test methods dereference it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures appended by ExecuteTestcase. Only index 0 is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion


        #region COnstructors

        public TD_9_2_6_TEST_PTX_APX_DIG_DRX_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion


        #region public methods

        //class implementation starts here//
        public bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // Configuration decides first. The operator prompt appears only when support is off,
            // and a Yes answer sets only this local flag.
            bool blReplyAuth = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult yesNo = DialogResult.None;

            if(!blReplyAuth)
            {
                yesNo = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
           
                if (yesNo == DialogResult.Yes)
                  blReplyAuth = true;
            }
            
            if(blReplyAuth)
            {
                // The service is stopped after the selection check, so it is stopped whether or
                // not the test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false);	//start tester service

            if (testCase.TestResultObject.m_IsSelected) // Check opted for run or not
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.eMPP_L2_Ptx, false);  // Disable the Softcoil

                ObjComm.StartTestCase_V_1_3(1, CoilType.eMPP_L2_Ptx, SectionID.eSec_11, false);

                // Caching is enabled, and the slot mask is set to 0xF (15), for the whole captured
                // exchange. The validation overload checks the GET_DIGESTS Slot_Mask against 15.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                // change the slot mask to 0xf
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0xf);
                
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.eMPP_L1_Prx);

                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.eMPP_L2_Ptx); // Set Ptx coil position as NO

                // Waits for the status set from AddStatusMsgs or a five-minute timeout, and then
                // the gathered messages are captured.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Yet_to_Decide, CoilType.eMPP_L2_Ptx));

                // Caching is switched off once the capture is stored.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);	//Stop tester service
			}
			else
			{
				// Nothing is captured on this branch, so ValidateTest finds an empty list and
				// keeps this NA result.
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
                // When no capture exists, a result other than NA is changed to a tester failure.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    // A capture whose result is still NotTested becomes TestNotSupported and is
                    // not graded.
                    if (testobj.TestResult == TestResult.NotTested)
                        testobj.TestResult = TestResult.TestNotSupported;
                    else
                        ValidateTest(testobj, qIvalidationhelpers[0]);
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
                // The exception is logged and swallowed, so partial result updates remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_6_TEST_PTX_APX_DIG_DRX_001-> ValidateTest()" + Ex);
            }

            return blRetVal;
        }


        /// <summary>
        /// Overload called from the parameterless ValidateTest with the first capture. It adds
        /// sub-results to testobj and reads the authentication messages held by the stream service.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {

            bool blRetVal = false;
            

            AuthenticationHelper objAuthHelper = new AuthenticationHelper();
            // Init is reported only when the power transfer phase is missing. Sub1 collects the
            // cached message flow, and Sub2 holds the mask and byte-count check.
            QITestResult testobjby_reference_Init = new QITestResult("TD 9_2_6 : Validate Power transfer phase", 1);
            QITestResult testobjby_reference_Sub1 = new QITestResult("TD 9_2_6 : Validate Flow with caching", 2);
            QITestResult testobjby_reference_Sub2 = new QITestResult("TD 9_2_6 : Validate Slot Returned Mask and Digest Byte Count" , 3);
            QITestResult testobjby_reference_Sub3 = new QITestResult("TD 9_2_6 : Validate Flow with caching sequence", 4);
           
            #region Validate PowerTransfer Phase

            QIPhaseControl objPowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

            if (objPowerTransferPhase != null)
            {
                #region Validate caching

                if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Digest_Request) != null)
                {
                    QITestResult testobj_ReqMsg = new QITestResult("", 2);//Prepare it here TD_9_2_5
                    // The request is looked up again with a separate unnamed result object so its
                    // Slot_Mask element can be inspected directly.
                    AuthMsg objauth_expreqmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(testobj_ReqMsg, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Digest_Request);

                    // If slot mask in GET_DIGESTS is not set to 0xF, testobjby_reference_Sub1 result is Failure_Tester
                    if (objauth_expreqmsg != null)
                    {
                        QIMsgElement objSlotMask = ObjComm.objhelper.GetQIdecodedElement(objauth_expreqmsg.msgElements, MsgDecodedEnum.Slot_Mask);
                        // A missing Slot_Mask element is treated like a wrong value, and either
                        // one marks Sub1 as a tester failure.
                        if (objSlotMask == null || objSlotMask.ParamValue != 15)
                        {
                            testobjby_reference_Sub1.UpdateTestResult(TestResult.Failure_Tester);
                            testobjby_reference_Sub1.UpdateTestDesc("Slot Mask in GET_DIEGESTS is not set to 0xF", -1);
                            testobj.AddTest(testobjby_reference_Sub1);
                        }
                    }

                    // The DIGESTS message is kept for the byte-count check. Certificate and
                    // challenge responses are checked afterwards, each only when its request was
                    // found.
                    AuthMsg objDigest = ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Digest, 0, false);

                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Certificate_Request) != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);

                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_EQ0) != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH, 0, false);

                    //Validate slot Returnedmask and Digest byte count
                    if (objDigest != null)
                    {
                        // The actual byte count is taken from the DIGESTS payload length.
                        int iDigestByteCount = objDigest.Payload.Count;
                        QIMsgElement objSlotReturnedMask = ObjComm.objhelper.GetQIdecodedElement(objDigest.msgElements, MsgDecodedEnum.SlotReturnedMask);
                        int iSlotCount = 0;

                        if (objSlotReturnedMask != null)
                        {
                            iSlotCount = objSlotReturnedMask.ParamValue;
                            // A zero mask means no slot was returned, so Sub2 is NA and the
                            // byte-count check below is skipped.
                            if (iSlotCount == 0)
                            {
                                testobjby_reference_Sub2.UpdateTestResult(TestResult.NA);
                                testobjby_reference_Sub2.UpdateTestDesc("Slot Returned Mask in DIGESTS is not set to ONE", -1);
                                testobj.AddTest(testobjby_reference_Sub2);
                            }
                            else
                            {
                                // count the slots set in the mask
                                string strBinaryMask = Convert.ToString(iSlotCount, 2);
                                // Counts the set bits of the mask. For example, a mask of 5 gives
                                // binary "101", so the slot count becomes 2.
                                if (strBinaryMask != "")
                                    iSlotCount = strBinaryMask.ToCharArray().Count(x => x == '1');
                            }
                        }
                        else
                        {
                            // Without the mask element the byte count cannot be derived, so Sub2
                            // is NA.
                            testobjby_reference_Sub2.UpdateTestResult(TestResult.NA);
                            testobjby_reference_Sub2.UpdateTestDesc("Slot Returned Mask is not found in DIGESTS response", -1);
                            testobj.AddTest(testobjby_reference_Sub2);
                        }

                        // Only a positive mask reaches the size check. For a zero or missing mask,
                        // the NA entry already added is the only Sub2 result.
                        if (objSlotReturnedMask != null && objSlotReturnedMask.ParamValue > 0)
                        {
                            // 32 bytes per digest plus 2 header bytes
                            iSlotCount = iSlotCount * 32 + 2;
                            // With 2 set slots the expected size is 2 * 32 + 2 = 66, which must
                            // equal the payload length. Both descriptions print iSlotCount, which
                            // now holds that expected byte count and not the slot count.
                            if (iSlotCount == iDigestByteCount)
                            {
                                testobjby_reference_Sub2.UpdateTestResult(TestResult.PASS);
                                testobjby_reference_Sub2.UpdateTestDesc(string.Format("Number of bytes in DIGESTS response [{0}] is matching with Slot Returned Mask [{1}]", iDigestByteCount, iSlotCount), -1);
                                testobj.AddTest(testobjby_reference_Sub2);
                            }
                            else
                            {
                                testobjby_reference_Sub2.UpdateTestResult(TestResult.NA);
                                testobjby_reference_Sub2.UpdateTestDesc(string.Format("Number of bytes in DIGESTS response [{0}] is not matching with Slot Returned Mask [{1}]", iDigestByteCount, iSlotCount), -1);
                                testobj.AddTest(testobjby_reference_Sub2);
                            }
                        }
                    }
                }
                #endregion


                //Validate slot Returnedmask and Byte count
                ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);



                // Sub1 is attached after the slot mask update whenever power transfer was reached.
                testobj.AddTest(testobjby_reference_Sub1);
            }
            else
            {
                // Without power transfer, no message checks run, and only the Init result is
                // reported, as a tester failure.
                testobjby_reference_Init.UpdateTestResult(TestResult.Failure_Tester);
                testobjby_reference_Init.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.", -1);
                testobj.AddTest(testobjby_reference_Init);
            }

            #endregion

            return blRetVal;
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StsMsgelemnets = new List<StatusMessageElement>();
            // One status element waits for an Authentication message with a Challenge_Control_Byte
            // element, and the strings are the operator texts for received and not yet received.
            StatusMessageElement StsMg1 = new StatusMessageElement(MsgType.Authentication, false, 1, MsgDecodedEnum.Challenge_Control_Byte);
            StsMg1.strReceivedExpData = "Tester established Communication with BSUT.";
            StsMg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StsMsgelemnets.Add(StsMg1);
            return new StatusMessage(StsMsgelemnets, 3);
        }
        #endregion


        #region public properties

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
