/*
 * Runs an authentication test that sets the tester's slot mask to 0x0F and checks that the PTx's
 * Slot Returned Mask matches its Slot Populated Mask. ExecuteTestcase confirms authentication
 * support from ESDF or an operator prompt, then configures the tester and captures messages while
 * the operator brings the PTx into power transfer. ValidateTest sends the first captured helper to
 * ValidateSubTest. That method checks the mask in the DIGESTS message, the authentication message
 * flow, and the equality of the two masks from the GET_DIGESTS message. The slot mask set during
 * execution is the value validation later expects.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Authentication_Tests
{
	class TEST_PTX_APX_DIG_SRM_002 : TCExecutionAbstract
	{
        /// <summary>
        /// TD_9_2_4_TEST_PTX_APX_DIG_SRM_002
        /// </summary>
        public TEST_PTX_APX_DIG_SRM_002() : base()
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
            // When the ESDF flag is false, the operator's Yes answer can still enable the test; No
            // leads to the not-applicable verdict below.
            bool IsPTxSupportAuthentication = AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTx_Authentication);
            if (!IsPTxSupportAuthentication)
            {
                result = AppFrameWork.FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (result == DialogResult.Yes)
                    IsPTxSupportAuthentication = true;
            }
            if (IsPTxSupportAuthentication)
            {
                // The service is started ahead of the selection check so the paired Stop_Service
                // call is always reached.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TEN_COIL);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    // Sets the slot mask to 0x0F before the test case starts; validation later
                    // expects this value in the captured DIGESTS message.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask((byte)0x0F);

                    ObjComm.StartTestCase_V_1_3();
                    // The detection coil goes first, then the PTx is moved onto the TEN coil until
                    // power transfer is reached.
                    ObjComm.Pol_UserInteractions(TestAction.Place_coil, CoilType.DETECTION_COIL);
                    ObjComm.Pol_UserInteractions(TestAction.Adjust_PTxToGetIntoPower_Transfer_Phase, CoilType.TEN_COIL);

                    // Waits within the five minute delay for the status from AddStatusMsgs while
                    // messages are collected.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Only this first helper is validated by ValidateTest.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // ValidateTest leaves this Does_Not_Meet verdict in place instead of overwriting
                // it with NotTested.
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria);
            }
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
                    // An aborted run is marked Exit, and no sub results are produced.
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
                // Exceptions are logged for developers and not rethrown.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEVELOPER, "TD_9_2_4_TEST_PTX_APX_DIG_SRM_002-> ValidateTest()" + ex);
            }
            return status;
        }

		public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
		{
			bool status = false;
			AuthenticationHelper helper = new AuthenticationHelper();
			QiDataResultsModel.QITestResult SubTestResArray = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Power transfer phase", 1);
			QiDataResultsModel.QITestResult SubTestResArray1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Flow with caching", 2);
			QiDataResultsModel.QITestResult SubTestResArray2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Compare Slot Returned Mask and Slot Populated Mask", 3);
			// Sub results are created for indexes 1 to 3, and the power transfer phase gates all
			// later checks.
			var PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
			if (PowerTransferPhase != null)
			{
				var digestmessageresponse = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS_11, 0, true);
				if (digestmessageresponse != null)
				{
					// Looks up DIGESTS again with a new throwaway result, so any findings from
					// this lookup do not reach SubTestResArray1.
					var getdigestmessage = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QiDataResultsModel.QITestResult("", 2), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS_11, 0, true);
					if (getdigestmessage != null)
					{
						var slotmask = ObjComm.objhelper.GetQIdecodedElement(getdigestmessage.msgElements, MsgDecodedEnum.Slot_Mask);
						// A missing Slot_Mask, or any value other than 0x0F (for example 0x01),
						// marks the flow result NotTested and adds it right away.
						if (slotmask == null || slotmask.ParamValue != 0x0F)
						{
							SubTestResArray1.UpdateTestResult(TestResult.NotTested);
							SubTestResArray1.UpdateTestDesc("Slot Mask in GET_DIEGESTS is not set to 0xF");
							testobj.AddTest(SubTestResArray1);
						}
					}
					// Requests use false and responses use true as the last argument, and each
					// request is checked only after its response exists.
					var getdigestmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS_9, 0, false);
					var Certificatesmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATES_10, 0, true);
					if (Certificatesmsg != null)
						ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATES_8, 0, false);
					var ChallengeResponsemsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_RESPONSE_12, 0, true);
					if (ChallengeResponsemsg != null)
						ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_7, 0, false);
					if (getdigestmsg != null)
					{
						var slotpopulatedmask= ObjComm.objhelper.GetQIdecodedElement(getdigestmsg.msgElements, MsgDecodedEnum.SLOT_POPULATED_MASK);
						var slotreturnedmask = ObjComm.objhelper.GetQIdecodedElement(getdigestmsg.msgElements, MsgDecodedEnum.SLOT_RETURNED_MASK);
                        // The comparison runs only when both masks were decoded; otherwise
                        // SubTestResArray2 is never added.
                        if (slotreturnedmask != null && slotpopulatedmask != null)
                        {
                            // Passes on equal masks, e.g. 0x0F and 0x0F; 0x0F against 0x01 fails,
                            // and the description lists both values.
                            if(slotreturnedmask.ParamValue == slotpopulatedmask.ParamValue)
                            {
                                SubTestResArray2.UpdateTestResult(TestResult.Test_BSUT_Meets_Spec_Criteria);
                                SubTestResArray2.UpdateTestDesc("Observed value in Slot Returned Mask and Slot Populated Mask are equal");
                                testobj.AddTest(SubTestResArray2);
                            }
                            else
                            {
                                SubTestResArray2.UpdateTestResult(TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria);
                                SubTestResArray2.UpdateTestDesc($"Observed value in Slot Returned Mask and Slot Populated Mask are mismatching, obtained value in Slot Populdated mask: {slotpopulatedmask.ParamValue}, obtained value in Slot Returned mask: {slotreturnedmask.ParamValue}");
                                testobj.AddTest(SubTestResArray2);
                            }
                        }
                    }
                }
				// Runs whenever power transfer was found, even when no DIGESTS response exists.
				ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
				// The flow result is added after all lookups so it holds their findings.
				testobj.AddTest(SubTestResArray1);
			}
			else
			{
				SubTestResArray.UpdateTestResult(TestResult.NotTested);
				SubTestResArray.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
				testobj.AddTest(SubTestResArray);
			}
			// status stays false on every path; the verdicts are carried by testobj.
			return status;
		}

        /// <summary>
        /// Returns the status watched during capture: a single CCD_SENT element on BSP_PTX_ID with
        /// operator texts for established and not yet established communication.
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
