/*
 * Drives and then checks one Qi MPP power-transfer test in which a reference receiver moves from
 * restricted mode to full MPP power without the power signal being cut. ExecuteTestcase runs the
 * tester: it starts the service, sets up the power transfer, stops it, re-activates the coil, and
 * stores the captured messages in a QIvalidationhelper. ValidateTest then passes the first stored
 * helper to ValidateSubtest. ValidateSubtest walks the captured phases in order: 128 kHz
 * identification, re-ping, 360 kHz identification with power-control hold-off, control-error
 * settling, renegotiation, TPR report and ECAP, and finally the check that power was kept on. Each
 * stage runs only if the stage before it succeeded, and each QITestResult item is recorded on the
 * shared result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.PowerTransferPhase
{
    /// <summary>
    /// Test case for the restricted-to-full power-on scenario; the host sets testCase, then calls
    /// ExecuteTestcase before ValidateTest, because validation reads the helpers that execution
    /// fills.
    /// </summary>
    public class TD_1_11_22_1_MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWERON : iTestCase
    {
        /// <summary>
        /// Tester communication object that every step uses to start and stop the service, drive
        /// the coils, wait for messages and reach the MPP helper routines.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test metadata and the result object; the host sets it through testCase, and
        /// ExecuteTestcase dereferences it without a null check, so it must be set before
        /// execution.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, one per executed subtest; ExecuteTestcase adds at most one entry,
        /// and ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// Gets the tester comm object from its factory and starts with an empty helper list, so
        /// ValidateTest sees Count 0 if execution captured nothing.
        /// </summary>
        public TD_1_11_22_1_MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWERON()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// Runs the tester sequence, stores the captured messages for later validation, and always
        /// closes the service whether or not the test is selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bAppRet = false;
            // The service is opened for this TestId before the selection check, so an unselected
            // test still gets a start and stop pair and no captured data.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Coil A7 is used both to start the MPP session and to re-activate after the stop,
                // and the helper is tagged with it.
                CoilType CoilToActivate = CoilType.CoilA7;
                // Starts an MPP session against the reference PRx directly in the power transfer
                // phase on the chosen coil.
                ObjComm.startTestCase_MPP(MPP_product.Reference_PRx, CoilToActivate, MPP_TestCase_Phase.Power_Transfer_Phase, true);
                // Stops power transfer, addressing CoilA1, before the same coil A7 is activated
                // again in the next call; this stop and re-activate step is the event whose
                // recovery the validation checks.
                ObjComm.Pol_UserInteractions(TestAction.StopPowerTransfer, CoilType.CoilA1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Activate, CoilToActivate, true, true);
                // Waits for message updates using the comm object's current firmware update count
                // as the baseline and an empty status message; the two numeric arguments are
                // passed straight to the wait routine.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps everything captured so far into one helper tagged TestCase1 and the active
                // coil; ValidateSubtest later searches its phase and message lists.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCase1, CoilToActivate));
            }
            ObjComm.Stop_Service(testCase.TestId);
            
            return bAppRet;
        }

        /// <summary>
        /// Turns the captured data into a verdict on testCase.TestResultObject; the verdict goes on
        /// that object, not in the bool returned.
        /// </summary>
        public bool ValidateTest()
        {
            bool bAppRet = false;
            {
                // An empty list means execution was skipped or captured nothing, which is reported
                // as a setup failure rather than validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first helper is validated; any further entries are ignored.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Passes the object's own aggregated TestResult, built up by the subtests
                    // added in ValidateSubtest, back through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bAppRet;
        }
        /// <summary>
        /// Checks the captured phases step by step and adds numbered result items to testobj; a
        /// missing packet or phase at any step records FAIL with a reason on that step's item and
        /// skips all later steps, so later items are never added.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bAppret = false;
            // Six result items, numbered 1 to 6, one per verification stage; each is added to
            // testobj only when its stage is reached, either on success or in its failure branch.
            QITestResult r1 = new QITestResult("TD_1_11_22_1 : Verify Restricted mode at 128kHz", 1);
            QITestResult r2 = new QITestResult("TD_1_11_22_1 : Verify Reping at 360kHz", 2);
            QITestResult r3 = new QITestResult("TD_1_11_22_1 : Verify PTphase MPP_ACK response", 3);
            QITestResult r4 = new QITestResult("TD_1_11_22_1 : Verify FSK pattern & renego packet", 4);
            QITestResult r5 = new QITestResult("TD_1_11_22_1 : Verify TPR packet & it's response", 5);
            QITestResult r6 = new QITestResult("TD_1_11_22_1 : Verify power signal not removed", 6);
            
            try
            {
               // Starting point of the chain: the identification and configuration phase marked by
               // an MPP ECAP, searched from index 0; the item names this as the 128 kHz
               // restricted-mode stage.
               QIPhaseControl QIPhaseAnalysisMPP = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.MPP_ECAP );
                if (QIPhaseAnalysisMPP != null)
                {
                    QIMsg idpkt= ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhaseAnalysisMPP.qIMsgs, MsgType.Identification, MsgDecodedEnum.Version);
                    if (idpkt != null)
                    {

                        // The ID packet is checked with fixed expected field values, with results
                        // written into r1; the XID check that follows also writes into r1.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(r1, idpkt, 2, 0, -1, 1);                       
                        QIMsg xidpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhaseAnalysisMPP.qIMsgs, MsgType.MPP_XID, MsgDecodedEnum.MaxOperatingFrequency);
                        if (xidpkt != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(r1, xidpkt, 0xFE, 1);
                            // r1 is marked PASS and added once both ID and XID packets are present
                            // and their verify calls have run.
                            r1.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(r1);
                            // The re-ping phase must be the phase immediately after the first
                            // identification phase, so its index must be exactly one higher; a
                            // re-ping at any other position counts as a failure to remove power.
                            QIPhaseControl reping= QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Re_PhasePowerDelivery && x.index==QIPhaseAnalysisMPP.index+1);                            
                            if(reping!=null)
                            {
                                // Each later phase search starts from the index of the phase found
                                // just before it, which keeps the stages in capture order.
                                QIPhaseControl PingResponse= ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PingResponse, reping.index, 0, MsgType.MPP_ECAP);
                                if (PingResponse != null)
                                {
                                    // Second identification phase, after the ping response; r2's
                                    // item text calls it the 360 kHz identification.
                                    QIPhaseControl idphase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PingResponse.index, 0, MsgType.MPP_ECAP);
                                    if (idphase360 != null)
                                    {

                                        QIMsg idpkt360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(idphase360.qIMsgs, MsgType.Identification, MsgDecodedEnum.Version);
                                        if (idpkt360 != null)
                                        {

                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(r2, idpkt360, 2, 0, -1, 1);
                                            // r2 is set to PASS here, but it is not added yet; the
                                            // hold-off value checked below sets its final result.
                                            r2.UpdateTestResult(TestResult.PASS);

                                            QIMsg xidpkt360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(idphase360.qIMsgs, MsgType.MPP_XID, MsgDecodedEnum.MaxOperatingFrequency);
                                            if (xidpkt360 != null)
                                            {
                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(r2, xidpkt360, 0xFE, 1);                                               

                                                // Takes the first Power_Control_Hold_off packet in
                                                // the 360 kHz identification phase; its message
                                                // index later bounds the list of control-error
                                                // packets.
                                                QIMsg PowerControlHoldoff_1 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(idphase360, MsgType.Power_Control_Hold_off ,1);
                                                if (PowerControlHoldoff_1 != null)
                                                {
                                                    // The hold-off time is read from the
                                                    // MaxRestrictedModeRetryTime element of that packet.
                                                    QIMsgElement PowerControlHoldoffTime =PowerControlHoldoff_1.iMsgElements.GetMsgElement(MsgDecodedEnum.MaxRestrictedModeRetryTime);
                                                    // Only a decoded value of exactly 20 passes; any
                                                    // other value, such as 19 or 21, sets r2 to FAIL.
                                                    // Either way the value is appended to the
                                                    // description.
                                                    if (PowerControlHoldoffTime.DecodedVal == 20)
                                                        r2.UpdateTestResult(TestResult.PASS);
                                                    else r2.UpdateTestResult(TestResult.FAIL);
                                                    r2.UpdateTestDesc(" PRX PowerControlHoldoff value"+StaticHelpers.FormatTime(PowerControlHoldoffTime.DecodedVal,Units.MICRO));
                                                    testobj.AddTest(r2);

                                                    // The power transfer phase is searched with 0 as the
                                                    // index argument, unlike the earlier searches, which
                                                    // pass the index of the previous phase.
                                                    QIPhaseControl PTphase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MPP_ECAP);
                                                    if (PTphase360 != null)
                                                    {
                                                        // Find returns the first Control_Error packet whose
                                                        // ControlError value lies between -3 and 3
                                                        // inclusive; that packet marks where control error
                                                        // has settled.
                                                        QIMsg LastCEV_Packet = PTphase360.qIMsgs.Find(x => x.msgType == MsgType.Control_Error && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ControlError).DecodedVal <=3 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ControlError).DecodedVal >= -3);
                                                        if (LastCEV_Packet != null)
                                                        {
                                                            // Selects the control-error packets after the
                                                            // hold-off packet, up to and including the settled
                                                            // one; for example, with a hold-off at message index
                                                            // 40 and the settled packet at 55, packets with
                                                            // index 41 through 55 are taken.
                                                            List<QIMsg> CEV_List = PTphase360.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.iMsgInd > PowerControlHoldoff_1.iMsgInd && x.iMsgInd <= LastCEV_Packet.iMsgInd);
                                                            if(CEV_List!=null)
                                                            {
                                                                // Each selected control-error packet gets a
                                                                // response-time check, with results recorded on r3;
                                                                // r3 is added to testobj only in the failure
                                                                // branches below.
                                                                foreach(QIMsg Cpkt in CEV_List)
                                                                ObjComm.obj_MPPhelper.Verify_tResponse(PTphase360.qIMsgs, r3, Cpkt, MsgDecodedEnum.ControlError,false);

                                                                // Renegotiation is found as a Negotiation phase
                                                                // marked by a Specific_Request, searched from the
                                                                // power transfer phase index.
                                                                QIPhaseControl NegoPhase=  ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, PTphase360.index, 0, MsgType.Specific_Request);
                                                                if(NegoPhase!=null)
                                                                {


                                                                    QIMsg SRQpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(NegoPhase, MsgType.Specific_Request,1);
                                                                    // The reply to the Specific_Request is searched in
                                                                    // the full captured message list rather than in the
                                                                    // negotiation phase, matched on Preamble_1.
                                                                    QIMsg SRQ_MPP_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, SRQpkt, MsgDecodedEnum.Preamble_1);
                                                                    if(SRQ_MPP_ACK!=null)
                                                                    {
                                                                      
                                                                        // r4 passes as soon as a reply to the first
                                                                        // Specific_Request is found.
                                                                        r4.UpdateTestResult(TestResult.PASS);
                                                                        testobj.AddTest(r4);


                                                                        // The TPR exchange is expected in a Report phase,
                                                                        // marked by an MPP ECAP, that comes after the
                                                                        // negotiation phase.
                                                                        QIPhaseControl TPregophase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Report, NegoPhase.index, 0, MsgType.MPP_ECAP);
                                                                        if(TPregophase!=null)
                                                                        {
                                                                            QIMsg TPreport = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(TPregophase, MsgType.TPR, 1);
                                                                            if(TPreport!=null)
                                                                            {
                                                                                // The TPR report packet's fields are mapped into r5
                                                                                // before its acknowledgement is looked for.
                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(r5, TPreport, "Report packet sent by TPR ");
                                                                                // The report and the ECAP that follows must each
                                                                                // have a reply within the Report phase; r5 passes
                                                                                // only when both replies are found.
                                                                                QIMsg REPORT_MPP_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(TPregophase.qIMsgs, TPreport, MsgDecodedEnum.Preamble_1);
                                                                                if(REPORT_MPP_ACK!=null)
                                                                                {

                                                                                    QIMsg ECAP = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(TPregophase, MsgType.TPR_ECAP, 1);
                                                                                    if(ECAP!=null)
                                                                                    {
                                                                                        QIMsg ECAP_MPP_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(TPregophase.qIMsgs, ECAP, MsgDecodedEnum.Preamble_1);
                                                                                        if(ECAP_MPP_ACK!=null)
                                                                                        {
                                                                                            r5.UpdateTestResult(TestResult.PASS);
                                                                                            testobj.AddTest(r5);

                                                                                            // A Re_PhasePowerDelivery phase with FSKPattern_0
                                                                                            // after the Report phase would mean power was
                                                                                            // removed and re-pinged, so finding none is the
                                                                                            // expected path.
                                                                                            QIPhaseControl FSK_Patt= ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Re_PhasePowerDelivery, TPregophase.index, 0, MsgType.FSKPattern_0);
                                                                                            if(FSK_Patt==null)
                                                                                            {
                                                                                               // With no re-ping, an MPP power transfer phase
                                                                                               // marked by MPP_ECAPFSK must follow the Report phase
                                                                                               // to show that full power started without cutting
                                                                                               // the signal.
                                                                                               QIPhaseControl Power_transfer= ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, TPregophase.index, 0, MsgType.MPP_ECAPFSK);
                                                                                                if(Power_transfer !=null)
                                                                                                {
                                                                                                    r6.UpdateTestResult(TestResult.PASS);
                                                                                                    r6.UpdateTestDesc("Restricted to Full MPP mode without removing Power signal");
                                                                                                }
                                                                                                
                                                                                                else
                                                                                                {
                                                                                                    // This branch uses TestResult.FAIL, while the
                                                                                                    // other branches use TestFailed.
                                                                                                    r6.UpdateTestResult(TestResult.FAIL);
                                                                                                    r6.UpdateTestDesc("MPP Power Transfer phase was not found ");
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // An FSK pattern re-ping after the report means
                                                                                                // power was cut, so r6 fails.
                                                                                                r6.UpdateTestResult(TestResult.FAIL);
                                                                                                r6.UpdateTestDesc("Power signal removed after ECAP ");
                                                                                            }
                                                                                            // r6 is added here on the success path, the
                                                                                            // missing-phase path and the re-ping path, so the
                                                                                            // final stage is always reported once reached.
                                                                                            testobj.AddTest(r6);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Each failure branch below records FAIL with a
                                                                                            // reason on the item of the stage that stopped the
                                                                                            // chain and adds it, which ends validation at that
                                                                                            // point.
                                                                                            r5.UpdateTestResult(TestResult.FAIL);
                                                                                            r5.UpdateTestDesc("ACK Response not found for TPR ECAP packet, verify & rerun");
                                                                                            testobj.AddTest(r5);
                                                                                     
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        r5.UpdateTestResult(TestResult.FAIL);
                                                                                        r5.UpdateTestDesc(" ECAP packet was not found , verify & rerun");
                                                                                        testobj.AddTest(r5);
                                                                                    }


                                                                                }
                                                                                else
                                                                                {
                                                                                    r5.UpdateTestResult(TestResult.FAIL);
                                                                                    r5.UpdateTestDesc("ACK Response not found for TPR Report packet, verify & rerun");
                                                                                    testobj.AddTest(r5);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                r5.UpdateTestResult(TestResult.FAIL);
                                                                                r5.UpdateTestDesc("Report packet was not found, verify & rerun");
                                                                                testobj.AddTest(r5);
                                                                            }

                                                                        }
                                                                        else
                                                                        {
                                                                            r5.UpdateTestResult(TestResult.FAIL);
                                                                            r5.UpdateTestDesc("Negotiation Phase is missing, verify & rerun");
                                                                            testobj.AddTest(r5);
                                                                        }

                                                                    }
                                                                    else
                                                                    {
                                                                        // A missing reply to the Specific_Request fails r4;
                                                                        // the reply itself is what shows acknowledgement of
                                                                        // renegotiation.
                                                                        r4.UpdateTestResult(TestResult.FAIL);
                                                                        r4.UpdateTestDesc("Renego response packet is missing, verify & rerun");
                                                                        testobj.AddTest(r4);
                                                                    }
                                                                }

                                                                else
                                                                {
                                                                    r4.UpdateTestResult(TestResult.FAIL);
                                                                    r4.UpdateTestDesc("Renegotiation phase is missing, verify & rerun");
                                                                    testobj.AddTest(r4);
                                                                }                                       
                                                            }
                                                            else
                                                            {
                                                                // Reached when no control-error packet had a value
                                                                // within -3 to 3, so no settled point was found.
                                                                r3.UpdateTestResult(TestResult.FAIL);
                                                                r3.UpdateTestDesc("Control Error packet not found in 360khz Sequence");
                                                                testobj.AddTest(r3);

                                                            }
                                                        }
                                                        else
                                                        {
                                                            r3.UpdateTestResult(TestResult.FAIL);
                                                            r3.UpdateTestDesc("CEV ezxecution not up to + or - 1 value");
                                                            testobj.AddTest(r3);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        r3.UpdateTestResult(TestResult.FAIL);
                                                        r3.UpdateTestDesc("Tester is failed to enter-Power Transfer Phase");
                                                        testobj.AddTest(r3);
                                                    }

                                                }
                                                else
                                                {
                                                    r2.UpdateTestResult(TestResult.FAIL);
                                                    r2.UpdateTestDesc("PRx failed to send Power_Control_Hold_off packet, verify setup and rerun");
                                                    testobj.AddTest(r2);
                                                }



                                            }
                                            else
                                            {
                                                r2.UpdateTestResult(TestResult.FAIL);
                                                r2.UpdateTestDesc(" Extended Identification packet was not found, verify & rerun");
                                                testobj.AddTest(r2);
                                            }
                                        }
                                        else
                                        {
                                            r2.UpdateTestResult(TestResult.FAIL);
                                            r2.UpdateTestDesc("Identification packet was not found, verify & rerun");
                                            testobj.AddTest(r2);
                                        }
                                    }
                                    else
                                    {
                                        r2.UpdateTestResult(TestResult.FAIL);
                                        r2.UpdateTestDesc("360KHZ Identification phase is missing");
                                        testobj.AddTest(r2);
                                    }
                                    
                                    
                                }
                                else
                                {
                                    r2.UpdateTestResult(TestResult.FAIL);
                                    r2.UpdateTestDesc("PTX failed to Re-ping,after removing power signal");
                                    testobj.AddTest(r2);
                                }
                            }
                            else
                            {
                                // No phase at exactly the next index after the first
                                // identification phase is read as the transmitter not removing
                                // power.
                                r2.UpdateTestResult(TestResult.FAIL);
                                r2.UpdateTestDesc("PTx failed to remove power signal, verify setup and rerun");
                                testobj.AddTest(r2);
                            }



                        }
                        else
                        {
                            r1.UpdateTestResult(TestResult.FAIL);
                            r1.UpdateTestDesc("PRx failed to send XID packet");
                            testobj.AddTest(r1);
                        }
                    }
                    else
                    {
                        r1.UpdateTestResult(TestResult.FAIL);
                        r1.UpdateTestDesc("PRx failed to send ID packet");
                        testobj.AddTest(r1);
                    }
                   
                    
                }

                else
                {
                    // Without the first MPP identification phase none of the six stages can be
                    // evaluated, so only r1 is reported.
                    r1.UpdateTestResult(TestResult.FAIL);
                    r1.UpdateTestDesc("Identification phase is missing, verify setup and rerun");
                    testobj.AddTest(r1);
                }
            
           
            }
            catch (Exception e)
            {
                // Any exception is logged with the TestId and swallowed; items added to testobj
                // before the exception stay recorded, and later stages are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, testCase.TestId + " --> ValidateSubtest()" + e);

            }
            // Returns the local flag; the outcome of validation lives in the items added to
            // testobj.
            return bAppret;
        }
    }
}
