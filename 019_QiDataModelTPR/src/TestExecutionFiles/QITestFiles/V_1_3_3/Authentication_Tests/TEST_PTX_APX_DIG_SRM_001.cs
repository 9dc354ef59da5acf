/*
 * Runs an authentication test on a power transmitter and checks the slot masks reported around its
 * DIGESTS exchange. ExecuteTestcase confirms authentication support from the ESDF setting or an
 * operator prompt. It then captures messages with caching enabled while the operator brings the
 * PTx into power transfer, and stores a helper in qIvalidationhelpers. ValidateTest passes the
 * first stored helper to ValidateSubTest. That method checks the authentication message flow in
 * ObjComm.m_StrmSrv.AuthMsgList and grades the Slot Returned Mask and Slot Populated Mask read
 * from the GET_DIGESTS message. ExecuteTestcase must run before ValidateTest, or the test is
 * marked NotTested.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Authentication_Tests
{
	class TEST_PTX_APX_DIG_SRM_001 : TCExecutionAbstract
	{
        /// <summary>
        /// TD_9_2_3_TEST_PTX_APX_DIG_SRM_001
        /// </summary>
        public TEST_PTX_APX_DIG_SRM_001() : base()
		{
		}
		public override void PreExecutionCheck()
		{
		}

		public override bool PreValidationCheck()
		{
			return true;
		}


		public override bool ExecuteTestcase()
		{
            bool status = false;
            var result = DialogResult.None;
            // A false flag only triggers the Yes/No prompt; the test runs when either the ESDF
            // value or the operator's Yes says authentication is supported.
            bool IsPTxSupportAuthentication = AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTx_Authentication);
            if (!IsPTxSupportAuthentication)
            {
                result = AppFrameWork.FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (result == DialogResult.Yes)
                    IsPTxSupportAuthentication = true;
            }
            if (IsPTxSupportAuthentication)
            {
                // The service starts before the selection check, so Stop_Service runs for selected
                // and unselected test cases alike.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // Only a selected test case drives the tester; otherwise no helper is added and
                // ValidateTest reports NotTested.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TEN_COIL);
                    // Caching is enabled before the test case starts and disabled only after the
                    // captured messages are stored.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                    ObjComm.StartTestCase_V_1_3();
                    // The detection coil is placed first, then the PTx is adjusted on the TEN coil
                    // selected above until power transfer begins.
                    ObjComm.Pol_UserInteractions(TestAction.Place_coil, CoilType.DETECTION_COIL);
                    ObjComm.Pol_UserInteractions(TestAction.Adjust_PTxToGetIntoPower_Transfer_Phase, CoilType.TEN_COIL);

                    // Blocks on message updates, showing the AddStatusMsgs status to the operator,
                    // within the five minute delay.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // ValidateTest reads only the first helper, so this snapshot is the one that
                    // gets graded.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // This verdict is kept later, since ValidateTest skips its NotTested update when
                // the result is already Does_Not_Meet.
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria);
            }
            // status is never assigned, so the method returns false; results are reported through
            // the test result object.
            return status;
    }

		public override bool ValidateTest()
		{

            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    var Testobj = testCase.TestResultObject;
                    // An aborted run is turned into Exit and not validated.
                    if (Testobj.TestResult == TestResult.Aborted)
                        Testobj.TestResult = TestResult.Exit;
                    else
                        ValidateSubTest(Testobj, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria)
                    {
                        this.testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                        this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failure inside ValidateSubTest leaves
                // the result as far as it got.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEVELOPER, "TD_9_2_3_TEST_PTX_APX_DIG_SRM_001-> ValidateTest()" + ex);
            }
            return status;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
			bool status = false;
            AuthenticationHelper helper = new AuthenticationHelper();
            QiDataResultsModel.QITestResult SubTestResArray = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QiDataResultsModel.QITestResult SubTestResArray2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Flow with caching", 2);
            // Sub results use indexes 1 to 3, and each is added only on the path that fills it.
            QiDataResultsModel.QITestResult SubTestResArray3 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Slot Returned Mask", 3);
            // If the power transfer phase is missing, no authentication message is looked up and
            // only the first sub result is reported.
            var PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (PowerTransferPhase != null)
            {
                // Responses are looked up with the last argument true and requests with false, and
                // all flow findings are written to SubTestResArray2.
                var digestmessageresponse = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS_11, 0, true);
                if (digestmessageresponse != null)
                {
                    // The mask elements are read from the message returned for GET_DIGESTS.
                    var getdigestmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS_9, 0, false);
                    // Each request is checked only after its response is found: GET_CERTIFICATES
                    // follows CERTIFICATES, and CHALLENGE follows CHALLENGE_RESPONSE.
                    var Certificatesmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATES_10, 0, true);
                    if (Certificatesmsg != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATES_8, 0, false);
                    var ChallengeResponsemsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_RESPONSE_12, 0, true);
                    if (ChallengeResponsemsg != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_7, 0, false);
                    if (getdigestmsg != null)
                    {
                        var slotReturnedMask = ObjComm.objhelper.GetQIdecodedElement(getdigestmsg.msgElements, MsgDecodedEnum.SLOT_RETURNED_MASK);
                        var slotpopulatedmask = ObjComm.objhelper.GetQIdecodedElement(getdigestmsg.msgElements, MsgDecodedEnum.SLOT_POPULATED_MASK);

                        // Both mask checks write the same sub result, and each adds its line to
                        // the description. A Does_Not_Meet verdict from the returned mask check
                        // is kept when the populated mask check passes.
                        if (slotReturnedMask != null)
                        { 
                            // Requires the returned mask to be exactly 1; for example, 0x01 passes
                            // and 0x03 fails.
                            if (slotReturnedMask.ParamValue == 1)
                            {
                                SubTestResArray3.UpdateTestResult(TestResult.Test_BSUT_Meets_Spec_Criteria);
                                SubTestResArray3.UpdateTestDesc("Slot Returned Mask in DIGESTS message is updated as 1");
                            }
                            else
                            {
                                SubTestResArray3.UpdateTestResult(TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria);
                                SubTestResArray3.UpdateTestDesc("Slot Returned Mask in DIGESTS message is not updated as 1");
                            }
                        }
                        if (slotpopulatedmask != null)
                        {
                            // Only the lowest bit of the populated mask is tested: 0x0F & 0x01
                            // gives 1 and passes, while 0x0E & 0x01 gives 0 and fails.
                            if ((slotpopulatedmask.ParamValue & 0x01) == 1)
                            {
                                if (SubTestResArray3.TestResult != TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria)
                                    SubTestResArray3.UpdateTestResult(TestResult.Test_BSUT_Meets_Spec_Criteria);
                                SubTestResArray3.UpdateTestDesc("Slot Populated Mask[Bit-4] in DIGESTS message is updated as 1");
                            }
                            else
                            {
                                SubTestResArray3.UpdateTestResult(TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria);
                                SubTestResArray3.UpdateTestDesc("Slot Populated Mask[Bit-4] in DIGESTS message is not updated as 1");
                            }
                        }
                        // If neither mask element was found, nothing has updated this result, so
                        // whether it is added depends on the state it was constructed with.
                        if (SubTestResArray3.TestResult != TestResult.Exit)
                            testobj.AddTest(SubTestResArray3);
                    }
                }
                // Runs whenever power transfer was found, whether or not a DIGESTS response came
                // back.
                ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                // Added after every lookup so the flow result holds all of their findings.
                testobj.AddTest(SubTestResArray2);
            }
            else
            {
                SubTestResArray.UpdateTestResult(TestResult.NotTested);
                SubTestResArray.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(SubTestResArray);
            }
            return status;

        }

		/// <summary>
		/// Returns the first message in the phase whose type is in the ADT set and which has an
		/// AUTH_PROTOCOL_VERSION element, or null. Matching messages without that element are
		/// skipped. By C# precedence, the EPP category test applies only to ADT_77.
		/// </summary>
		public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
		{
			QIMsg getDigest = null;
			for (int index = 0; index < qIPhase.qIMsgs.Count; index++)
			{
				if (qIPhase.qIMsgs[index].msgType == MsgType.ADT_16 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_17 ||
									qIPhase.qIMsgs[index].msgType == MsgType.ADT_26 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_27 ||
									qIPhase.qIMsgs[index].msgType == MsgType.ADT_36 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_37 ||
									qIPhase.qIMsgs[index].msgType == MsgType.ADT_46 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_47 ||
									qIPhase.qIMsgs[index].msgType == MsgType.ADT_56 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_57 ||
									qIPhase.qIMsgs[index].msgType == MsgType.ADT_66 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_67 ||
									qIPhase.qIMsgs[index].msgType == MsgType.ADT_76 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_77 && qIPhase.qIMsgs[index].msgCategory == MsgCategory.MSG_CAT_EPP)
				{
					getDigest = qIPhase.qIMsgs[index];
					//For BPP, Protocol version will be zero
					QIMsgElement msgElem = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[index].iMsgElements, MsgDecodedEnum.AUTH_PROTOCOL_VERSION);
					if (msgElem != null)
						break;
					getDigest = null;
					continue;
				}
			}
			return getDigest;
		}

        /// <summary>
        /// Builds the status element list for waitforvalidMsgs: CCD_SENT with BSP_PTX_ID, plus the
        /// texts shown when communication is or is not yet established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement TxState1 = new StatusMessageElement(MsgType.CCD_SENT, false, 1, MsgDecodedEnum.BSP_PTX_ID);
            TxState1.strReceivedExpData = "Tester established Communication with BSUT.";
            TxState1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgElements.Add(TxState1);
            StatusMessage stsMsg = new StatusMessage(StatusMsgElements, 3);
            return stsMsg;
        }
    }
}
