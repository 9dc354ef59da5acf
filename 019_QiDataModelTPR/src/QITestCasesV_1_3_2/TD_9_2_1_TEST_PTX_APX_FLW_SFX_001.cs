/*
 * Runs one PTx authentication compliance test on the tester, checking that the certificate
 * request, CERTIFICATE, challenge and CHALLENGE_AUTH exchange completes during power transfer. The
 * caller assigns testCase, calls ExecuteTestcase to drive the tester and capture the message
 * traffic, then calls ValidateTest to grade what was captured. The capture is handed between these
 * two calls through the qIvalidationhelpers list. ValidateSubTest1 reads the authentication
 * messages held by the stream service in ObjComm and adds sub-results to the test's result object.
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
    class TD_9_2_1_TEST_PTX_APX_FLW_SFX_001 : iTestCase
    {
        #region Members

        /// <summary>
        /// Tester communication object obtained in the constructor. Every tester, service and
        /// message-helper call in this class goes through it by way of the ObjComm property.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details and result holder. It stays null until the testCase setter is used, and
        /// both ExecuteTestcase and ValidateTest dereference it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, with one appended for each selected run of ExecuteTestcase.
        /// ValidateTest grades only the entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public AuthenticationHelper objAuthHelper = new AuthenticationHelper();

        #endregion

        #region public properties

        //class implementation starts here//

        #region constructor

        public TD_9_2_1_TEST_PTX_APX_FLW_SFX_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region public methods

        public bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // Authentication support is read from configuration first. The operator is asked only
            // when it is off, and a Yes answer changes this local flag alone, not the
            // configuration.
            bool blReplyAuth = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult yesNo = DialogResult.None;

            if(!blReplyAuth)
            {
                yesNo = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?","",MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            
                if (yesNo == DialogResult.Yes)
                    blReplyAuth = true;
            }
            
            if(blReplyAuth)
            {
                // The service is stopped after the selection check whether or not the test case is
                // selected, so on this branch every start is paired with a stop.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false);	//start tester service

            if (testCase.TestResultObject.m_IsSelected) // Check opted for run or not
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.eMPP_L2_Ptx, false);  // Disable the Softcoil

                // Starts the run with the L2 PTx coil. The operator is then prompted to place the
                // L1 PRx coil and to take the PTx coil away, in that order.
                ObjComm.StartTestCase_V_1_3(1, CoilType.eMPP_L2_Ptx, SectionID.eSec_11, false);
                
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.eMPP_L1_Prx);

                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.eMPP_L2_Ptx); // Set Ptx coil position as NO

                // Waits until the status set built by AddStatusMsgs is met or the five-minute
                // delay expires. The messages gathered by then are taken by Getupdatedmsgs on the
                // next line.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The sub-test category is left as Yet_to_Decide. ValidateSubTest1 later reads
                // this entry's phase list and assertion messages.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Yet_to_Decide, CoilType.eMPP_L2_Ptx));

                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);	//Stop tester service
			}
			else
			{
				// No capture is stored on this branch, so ValidateTest finds an empty list and,
				// because the result is already NA, leaves it unchanged.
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
                // An entry exists only when the test was selected and ran to the capture. An empty
                // list with any result other than NA is therefore reported as a tester failure.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    // A result that is still NotTested although a capture exists is reported as
                    // TestNotSupported instead of being validated.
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
                // The exception is logged and not rethrown, so the result keeps whatever updates
                // were made before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_SFX_001-> ValidateTest()" + Ex);
            }

            return blRetVal;
        }

        public bool ValidateSubTest1(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool blRetVal = false;
            try
            {
                AuthenticationHelper objAuthHelper = new AuthenticationHelper();
                // Sub-result 1 is added only when the power transfer phase is missing. Sub-result
                // 2 is added whenever the phase is present. Sub-result 3 is added only when a
                // certificate request was found.
                QITestResult testobjby_reference_Sub1 = new QITestResult("TD 9_2_1_SFX : Validate Power transfer phase", 1);
                QITestResult testobjby_reference_Sub2 = new QITestResult("TD 9_2_1_SFX : Validate Simple-flow", 2);
            QITestResult testobjby_reference_Sub3 = new QITestResult("TD 9_2_1_SFX : Validate Challenge_Auth Signature",3);

            #region Validate PowerTransfer Phase

            QIPhaseControl objPowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

            if (objPowerTransferPhase != null)
            {
                #region Validate Simple-flow

                // A non-null return is taken to mean the request is present. Only then are
                // CERTIFICATE and the challenge pair checked, and all of these checks record into
                // sub-result 2.
                if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Certificate_Request) != null)
                {
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);

                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_EQ0) != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(testobjby_reference_Sub2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH, 0, false);
                  
                    // The signature verdict comes from the framework assertion tagged
                    // Challenge_Auth. Happened gives PASS and any other status gives NA, and the
                    // status is named in the description.
                    AssersionMsg objAssersions = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Challenge_Auth);
                    if (objAssersions != null)
                    {
                        if (objAssersions.AuthStat == Auth_Status.Happened)
                            testobjby_reference_Sub3.UpdateTestResult(TestResult.PASS);
                        else
                            testobjby_reference_Sub3.UpdateTestResult(TestResult.NA);

                        testobjby_reference_Sub3.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", objAssersions.AuthStat), -1);
                        testobj.AddTest(testobjby_reference_Sub3);
                    }
                    else
                    {
                        testobjby_reference_Sub3.UpdateTestResult(TestResult.NA);
                        testobjby_reference_Sub3.UpdateTestDesc("Challenge_Auth signature was not found", -1);
                        testobj.AddTest(testobjby_reference_Sub3);
                    }
                }
               
                //Validate slot Returnedmask and Byte count
                ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                
                    // Sub-result 2 is attached after the slot mask update, whether or not the
                    // certificate request was found.
                    testobj.AddTest(testobjby_reference_Sub2);
                #endregion
            }
            else
            {
                // Without a power transfer phase no message checks run, and only sub-result 1 is
                // reported, as a tester failure.
                testobjby_reference_Sub1.UpdateTestResult(TestResult.Failure_Tester);
                testobjby_reference_Sub1.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.", -1);
                testobj.AddTest(testobjby_reference_Sub1);
            }

            #endregion

            return blRetVal;
            }
        catch(Exception Ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_SFX_001-> ValidateSubTest1()" + Ex);
        }

        return blRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StsMsgelemnets = new List<StatusMessageElement>();
            // A single status element watches for an Authentication message carrying a
            // Challenge_Control_Byte element. The two strings are the operator texts shown when it
            // has been received and when it has not yet been received.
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
