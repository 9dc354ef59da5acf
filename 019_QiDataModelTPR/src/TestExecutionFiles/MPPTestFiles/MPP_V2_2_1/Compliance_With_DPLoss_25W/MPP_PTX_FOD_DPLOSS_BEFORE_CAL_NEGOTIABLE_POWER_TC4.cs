/*
 * Runs one MPP 25W compliance case on a PTx and checks the Negotiable load power that the PTx
 * reports after a coil detach and reattach. ExecuteTestcase asks the operator to power-cycle the
 * PTx. It then starts the sequence with the MPP_TX coil, removes and replaces the coil, waits for
 * traffic and stores the captured messages as one validation helper. ValidateTest passes that
 * helper to ValidateSubTest, which creates a single sub-result and lets
 * TR_1_VerifyNegotiableLoadPower fill it. That method looks through the capture in sequence: power
 * transfer, a CAS assertion with parameter value 2, an XCE assertion, a later EPT, power signal
 * removal, a new negotiation, and finally the ECAP request and its response, whose NEG_OPWR must
 * be 15 or less.
 */
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_DPLoss_25W
{
    using System.Windows.Forms;

    /// <summary>
    /// Execute all files for MPP_PTX_FOD_DPLOSS_BEFORE_CAL_NEGOTIABLE_POWER_TC4 and control error (comm interface) file name: MPP_PTX_FOD_DPLOSS_BEFORE_CAL_NEGOTIABLE_POWER_TC4.cs
    /// </summary>
    public class MPP_PTX_FOD_DPLOSS_BEFORE_CAL_NEGOTIABLE_POWER_TC4 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            return;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool _isAbort = false;
            // Start_Service is paired with Stop_Service below, which runs whether or not the case
            // is selected.
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected nothing is captured and no helper is added, so
            // ValidateTest later reports Tool_Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region "Prepare"
                FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \n\r"
                   + "1. Power off PTx \r\n2. Power on PTx with its surface clear from TPR or RFO#MPP ", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                var coilID = CoilType.MPP_TX;
                // The first argument matches the TC4 suffix of the class; the sequence is started
                // in phase BEFORE_PTR_PP_DPLOSS with the MPP_TX coil chosen above.
                ObjComm.startTestCase_MPP_25W(4, coilID, MPP_TestCase_Phase_25W.BEFORE_PTR_PP_DPLOSS, true, true);
                // TR_1_VerifyNegotiableLoadPower later looks for a power signal removal followed
                // by a new negotiation, so the removal has to come before the placement of the
                // same coil.
                ObjComm.Pol_UserInteractions(TestAction.REMOVECOIL, CoilType.DisaableCOIL);
                ObjComm.Pol_UserInteractions(TestAction.PLACECOIL, coilID);

                #endregion
                #region "Execute" 
                // Waits for traffic before Getupdatedmsgs takes the snapshot used for validation;
                // the arguments are passed through unchanged.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                #endregion
                // Only one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilID));

            }
            ObjComm.Stop_Service(testCase.TestId);

            // _isAbort is never set, so the method always returns false.
            return _isAbort;
        }

        public override bool ValidateTest()
        {

            bool _isAbort = false;

            #region "Validate"
            // The list is empty when the case was not selected or ExecuteTestcase never reached
            // its Add call.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult after ValidateSubTest has attached
                // its sub-result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tool_Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            #endregion

            return _isAbort;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            #region"Test1 = TC_4_NegotioableLoadPower " 
            // This sub-result reaches testobj only through the AddTest calls inside
            // TR_1_VerifyNegotiableLoadPower.
            QITestResult ret_OBJ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiable load power[<=15W]", 1);
            #endregion


            try
            {
                TR_1_VerifyNegotiableLoadPower(ret_OBJ, testobj, QiPktData);

            }
            catch (Exception ex)
            {
                // Exceptions from the check are logged and swallowed, and the method returns false
                // either way.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "ValidateSubTest" + ex);

            }

            return false;
        }

        public bool TR_1_VerifyNegotiableLoadPower(QITestResult testobj1, QITestResult mainTestObj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                #region Get Phases/assertions
                // This phase anchors the later phase searches through its index.
                QIPhaseControl powerTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                // Matches the first CAS assertion that has any element whose ParamValue equals 2;
                // List.Find returns null when none matches.
                AssersionMsg msgDPLOSSDone = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CAS && x.assertionMsgElements.Find(y => y.ParamValue == 2) != null);


                // Only the first Extended_Control_Error assertion is used, and it serves as the
                // time reference for the EPT search.
                AssersionMsg msgStableXCE = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Extended_Control_Error);
                QIMsg msgEPT = null;

                // The EPT search needs the XCE start time, so it runs only when that assertion
                // exists, and the EPT must start strictly after it.
                if (msgStableXCE != null)
                    msgEPT = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > msgStableXCE.dStartTime);

                QIPhaseControl powermaintainingphase_removalCoil = null;
                QIPhaseControl negotiateControlPhase_insertcoil = null;
                // Both lookups start from powerTransferPhase.index, and the negotiation lookup
                // runs only after a power maintaining phase with POWER_SIGNAL was found, so a
                // missing earlier item leaves the later ones null.
                if (powerTransferPhase != null)
                {
                    powermaintainingphase_removalCoil = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerMaintainingPhase, powerTransferPhase.index, 0, MsgType.POWER_SIGNAL);
                    if (powermaintainingphase_removalCoil != null)
                        negotiateControlPhase_insertcoil = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.NegotiatePowerPhase, powerTransferPhase.index, 0, MsgType.Extended_Power_Receiver_Capabilities);
                }



                #endregion


                // The checks follow the expected order of the sequence and the first missing item
                // decides the Tool_Error text; for example, when both msgEPT and the removal phase
                // are null, only the EPT text is reported.
                if (powerTransferPhase == null)
                {
                    testobj1.UpdateTestResult(TestResult.Tool_Error);
                    testobj1.UpdateTestDesc("PTx Failed to enter power transfer phase");
                    mainTestObj.AddTest(testobj1);
                }
                else if (msgDPLOSSDone == null)
                {
                    testobj1.UpdateTestResult(TestResult.Tool_Error);
                    testobj1.UpdateTestDesc("DPLOSS calibration was not completed sucessfilly, Verify setup and rerun");
                    mainTestObj.AddTest(testobj1);
                }
                else if (msgStableXCE == null)
                {
                    testobj1.UpdateTestResult(TestResult.Tool_Error);
                    testobj1.UpdateTestDesc("Control was not stabilized after dPloss calibration, Verify setup and rerun");
                    mainTestObj.AddTest(testobj1);
                }
                else if (msgEPT == null)
                {
                    testobj1.UpdateTestResult(TestResult.Tool_Error);
                    testobj1.UpdateTestDesc("EPT packet not found after stable CE packets, Verify setup and rerun");
                    mainTestObj.AddTest(testobj1);
                }
                else if (powermaintainingphase_removalCoil == null)
                {
                    testobj1.UpdateTestResult(TestResult.Tool_Error);
                    testobj1.UpdateTestDesc("Power signal was not removed after EPT packet, Verify setup and rerun");
                    mainTestObj.AddTest(testobj1);
                }
                else if (negotiateControlPhase_insertcoil == null)
                {
                    testobj1.UpdateTestResult(TestResult.Tool_Error);
                    testobj1.UpdateTestDesc("360kHz Negotiation sequence with ECAP packet not found after detach, Verify setup and rerun");
                    mainTestObj.AddTest(testobj1);
                }
                else
                {
                    #region get EAP send during power maintenance after removal of coil
                    // The request is searched only inside the negotiation phase found above.
                    QIMsg ecap_Get = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negotiateControlPhase_insertcoil.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.ECAP, 4);

                    #endregion
                    // In this branch and in the two below, testobj1 is attached by the single
                    // AddTest after the inner if.
                    if (ecap_Get == null)
                    {
                        testobj1.UpdateTestResult(TestResult.Tool_Error);
                        testobj1.UpdateTestDesc("Get_Request[ECAP] request message was not found");
                    }
                    else
                    {

                        // The response is looked up relative to the request within the same phase
                        // and is decoded as CAP.
                        QIMsg ecap_RES = ObjComm.obj_MPPhelper.GetQImessageResponse(negotiateControlPhase_insertcoil.qIMsgs, ecap_Get, MsgDecodedEnum.CAP);
                        if (ecap_RES == null)
                        {
                            testobj1.UpdateTestResult(TestResult.FAIL);
                            // A missing response is counted as a PTx failure rather than
                            // Tool_Error, and the result is mapped to the request packet.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj1, ecap_Get, "PTx failed to send ECAP response for Get_Request[ECAP] request message");
                        }
                        else
                        {
                            // The limit is inclusive, so 15 passes and 15.5 fails; the observed
                            // value is written into the description in both cases.
                            double negoOPWR = ecap_RES.iMsgElements.GetMsgElement(MsgDecodedEnum.NEG_OPWR).DecodedVal;
                            if (negoOPWR <= 15)
                                testobj1.UpdateTestResult(TestResult.PASS);
                            else
                                testobj1.UpdateTestResult(TestResult.FAIL);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj1, ecap_RES, string.Format("Observed Negotiable load power value: {0}W",  negoOPWR));
                        }
                    }
                    mainTestObj.AddTest(testobj1);

                }

            }
            catch (Exception ex)
            {
                // The exception is logged here; if it occurs before an AddTest call, testobj1 is
                // not attached to mainTestObj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "TR_1_VerifyNegotiableLoadPower" + ex);

            }

            // retVal is never changed, so the outcome travels only through testobj1 and
            // mainTestObj.
            return retVal;
        }


    }
}
