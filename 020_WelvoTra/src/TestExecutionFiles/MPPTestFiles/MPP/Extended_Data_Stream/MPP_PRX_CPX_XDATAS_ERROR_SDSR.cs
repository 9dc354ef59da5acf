/*
 * Runs an MPP extended power transfer test case, then checks the captured packet log step by step,
 * but only when the helper reports CLOAK_IN_EDS support for the receiver. ExecuteTestcase starts
 * the service and the test case, waits for messages and stores one validation helper. ValidateTest
 * passes that helper to ValidateSubTest. ValidateSubTest checks the assertion states and the
 * negotiation phase, then passes a start index StInd through a chain of private methods. Each
 * method searches for the next expected packet after the previous match and before a stop index
 * SpInd. Four sub-results are filled along the way and merged into the main result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using DorvoNor;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    public class MPP_PRX_CPX_XDATAS_ERROR_SDSR : TCExecutionAbstract
    {
        /// <summary>
        /// Both assertion fields stay null until ValidateSubTest copies them from the helper's
        /// tcParams.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Set once in the constructor; when false, ExecuteTestcase and ValidateTest skip all work
        /// and leave the test result untouched.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        public MPP_PRX_CPX_XDATAS_ERROR_SDSR()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // ObjComm must be assigned first, because the support query goes through its MPP
            // helper.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CLOAK_IN_EDS, null);
        }

        #region Execute Test

        public override void PreExecutionCheck()
        {
            return;
        }
        /// <summary>
        /// Returns false on every path because btcExecuted is never set; the outcome is only
        /// visible through the stored validation helpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var btcExecuted = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId, null);
                // The wait scales with the number of selected test cases: with three selected, the
                // timeout is three times the per-case constant.
                var iTimeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.TC_EXTENDED_POWER_TRANSFER_PHASE, true);
                ObjComm.waitforvalidMsgs(10, iTimeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Messages are read right after the wait, and only one helper is added per run,
                // which is why ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPPCompliantSubtest, testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(testCase.TestId);
            }
            return btcExecuted;
        }

        #endregion

        #region Checking Post Execution
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            var btcExecuted = false;
            if (IS_AUTH_SUPPORTED)
            {
                // An empty list means ExecuteTestcase did not run or captured nothing, so the
                // result is Blocked instead of validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes back the result that ValidateSubTest merged into TestResultObject
                    // through UpdateMainTestRes.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // Could not capture packets
                    testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return btcExecuted;
        }

        #endregion

        #region Validations
        /// <summary>
        /// Always returns false; the verdict travels through testobj, which the finally block fills
        /// from the four sub-results even after an early return or exception.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool btcExecuted = false;

            var iTest1 = new QITestResult("Verify system proceeded to negotiation phase", 1);
            var iTest2 = new QITestResult("Verify PTx sends ATN and PRX responds DSR/POLL", 2);
            var iTest3 = new QITestResult("Verify PRx sends S-DSR:ACK for PTx 1st S-ADT packet", 3);
            var iTest4 = new QITestResult("Verify PRx sends resends DSR/POLL", 4);
            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // StInd starts at the first message and only moves forward as packets are matched,
                // while SpInd from tcParams bounds every search unless a step narrows it locally.
                var StInd = 0;
                var SpInd = QiPktData.tcParams.TestStopInd;
                var isvalid = false;
                //7. PRX test equipment sets the 128kHz and 360 kHz Assertion isolate states
                isvalid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest1, _128kHzAssertion, ref StInd, "128kHz");
                if (!isvalid)
                {
                    //128kHz Assertion enable/isolate command is not sent, exit with failure
                    return btcExecuted;
                }
                //7. PRX test equipment sets the 128kHz and 360 kHz Assertion isolate states
                isvalid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest1, _360kHzAssertion, ref StInd, "360kHz");
                if (!isvalid)
                {
                    //360kHz Assertion enable/isolate command is not sent, exit with failure
                    return btcExecuted;
                }

                //4.System enterted negotiation phase
                QIMsg negPhase = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.SDF_DEF_PKT, MsgDecodedEnum.NEGOTIATION_OK, 0, iTest1, StInd, SpInd, out bool NegPhase);
                if (NegPhase)
                {
                    StInd = negPhase.iMsgInd;
                    iTest1.UpdateTestResult(TestResult.PASS);
                    iTest1.UpdateTestDesc("System enterted negotiation phase");
                    // ValidateEDS may move StInd by ref, so the power transfer status search below
                    // starts after whatever it consumed.
                    ObjComm.obj_MPPhelper.ValidateEDS(iTest1, QiPktData, ref StInd, SpInd);

                    // The first extended power transfer status packet after StInd is taken as
                    // entry into power transfer; the failure text calls it the XCE packet.
                    QIMsg eds = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.EXTENDED_PWR_TXFER_STATUS_PKT, StInd, SpInd, false, MsgCategory.eALL);
                    if (eds != null)
                    {
                        iTest1.UpdateTestDesc("System enterted power transfer phase");
                        StInd = eds.iMsgInd;
                        // The returned index is stored but not read again in this method.
                        StInd = ValidateStep6To9_ATNRec(QiPktData, iTest2, iTest3, iTest4, StInd, SpInd);
                    }
                    else
                    {
                        //XCE packet is not captured
                        iTest1.UpdateTestResult(TestResult.Blocked);
                        iTest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                    }
                }
                else
                {
                    //System failed to enter negotiation Phase
                    iTest1.UpdateTestResult(TestResult.Blocked);
                    iTest1.UpdateTestDesc("[INC]:System failed to enter negitiation phase");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; the finally block still merges whatever
                // state the sub-results reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { iTest1, iTest2, iTest3, iTest4 });
            }
            return btcExecuted;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            return;
        }

        /// <summary>
        /// Step 6 onward: finds a PTx attention packet of category eMES after the power transfer
        /// status packet, then requires a DSR/Poll reply labelled "sends" in iTest2. If no
        /// attention is found, iTest2 is Blocked and iTest3 and iTest4 are never touched.
        /// </summary>
        int ValidateStep6To9_ATNRec(QIvalidationhelper QiPktData, QITestResult itest2, QITestResult itest3, QITestResult itest4, int StInd, int SpInd)
        {
            QIMsg S_Attention = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SDF_ATTEN_PKT, StInd, SpInd, false, MsgCategory.eMES);
            if (S_Attention != null)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                StInd = S_Attention.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, S_Attention, "PTx sent ATN at " + StaticHelpers.FormatTime(S_Attention.dStartTime, Units.MILLI));
                var isvalid = VerifyPRxSendsDSPPoll(QiPktData, itest2, ref StInd, SpInd, "sends");
                if (isvalid)
                {
                    StInd = ValStep7To9_PtxOpen(QiPktData, itest3, itest4, StInd, SpInd);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.Blocked);
                itest2.UpdateTestDesc("[INC]:PTx failed to send ATN");
            }

            return StInd;
        }

        /// <summary>
        /// Handles the channel-open exchange. It finds the S-ADC open request, narrows SpInd to the
        /// close request if one exists, and locates the first S-ADT packet inside that window. It
        /// then requires the S-DSR ACK to fall between the open request and that packet before
        /// checking the S-ADT exchange itself.
        /// </summary>
        private int ValStep7To9_PtxOpen(QIvalidationhelper QiPktData, QITestResult itest3, QITestResult itest4, int StInd, int SpInd)
        {
            try
            {
                //S-ADC - Open channel request - Request ID = 4
                QIMsg SADCmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MPP_AUTH_CHALLENGE_PKT,
                    Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd, false, MsgCategory.eMES);
                if (SADCmsg != null)
                {
                    //6. PTx sends SADC channel opening
                    StInd = SADCmsg.iMsgInd;
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SADCmsg, "PTx sends S-ADC open [Request=4] at " + StaticHelpers.FormatTime(SADCmsg.dStartTime, Units.MILLI));

                    QIMsg SADCmsgClose = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MPP_AUTH_CHALLENGE_PKT,
                        Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, StInd, SpInd, false, MsgCategory.eMES);
                    if (SADCmsgClose != null)
                    {
                        // SpInd is local here, so narrowing it limits only the later searches in
                        // this method and in the methods it calls.
                        SpInd = SADCmsgClose.iMsgInd;
                    }
                    // Uses qIMsgs rather than allmgs, with strict bounds on both sides. A packet
                    // without the channel request element yields null, which never equals 1, so it
                    // cannot match.
                    QIMsg SADCmsgClose_new = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.eMES
           && (Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType)) && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MPP_SADC_CHANNEL_REQ_ID)?.DecodedVal == 1));
                    // If no S-ADT is found, the ACK search falls back to the (possibly narrowed)
                    // SpInd.
                    var SADCStopInd_new = SpInd;
                    if (SADCmsgClose_new != null)
                    {
                        SADCStopInd_new = SADCmsgClose_new.iMsgInd;
                    }

                    //8. PRx sends response - S-DSR with Ack 0
                    var isvalid = VerifyPRXSDSRResRec(QiPktData, itest3, ref StInd, SpInd, SADCStopInd_new);
                    if (isvalid)
                    {
                        //9. PTx sends S-ADT
                        StInd = ValStep7To9_ADTPktAndResDSR(SADCmsgClose_new, QiPktData, itest3, itest4, StInd, SpInd);
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.Blocked);
                    itest3.UpdateTestDesc("[INC]:PTx failed to send S-ADC open [Request=4]");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValStep7To9()" + ex);
            }
            return StInd;
        }


        /// <summary>
        /// Looks only at pTOp-category S-DSR packets matching the ACK element set. On success it
        /// moves the caller's StInd to the ACK so later searches begin after it.
        /// </summary>
        private bool VerifyPRXSDSRResRec(QIvalidationhelper QiPktData, QITestResult itest3, ref int StInd, int SpInd, int StopIndexForADCOpenRes)
        {
            bool isvalid = false;
            //S-DSR sends Acknowledgement
            QIMsg SDSRAck = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SDSR_PACK,
                Constants_MPP_TPT.SDSRAuthACKExpMsgEle, StInd, StopIndexForADCOpenRes, false, MsgCategory.pTOp);
            if (SDSRAck != null)
            {
                isvalid = true;
                StInd = SDSRAck.iMsgInd;
                itest3.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SDSRAck, "PRx sends S-DSR Ack [Type=0] at " + StaticHelpers.FormatTime(SDSRAck.dStartTime, Units.MILLI));
            }
            else
            {
                itest3.UpdateTestResult(TestResult.Blocked);
                itest3.UpdateTestDesc("[INC]:PRx failed to send S-DSR ACK [Type=0]");
            }
            return isvalid;
        }

        /// <summary>
        /// Checks that the PRx acknowledges the first S-ADT and then resends DSR/Poll. The first
        /// S-ADT already passed the open-response check, so a missing packet here is only a
        /// safeguard.
        /// </summary>
        int ValStep7To9_ADTPktAndResDSR(QIMsg FirstSADTPkt, QIvalidationhelper QiPktData, QITestResult itest3, QITestResult itest4, int StInd, int SpInd)
        {
            if (FirstSADTPkt != null)
            {
                StInd = FirstSADTPkt.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, FirstSADTPkt, "PTx sends S-ADT at " + StaticHelpers.FormatTime(FirstSADTPkt.dStartTime, Units.MILLI));
                // The strict greater-than excludes the first S-ADT itself: with the first at 55
                // and the next at 70, the ACK is searched between 55 and 70, so it must answer the
                // first S-ADT.
                QIMsg NextSADCmsgClose = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.eMES
                && (Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType)) && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MPP_SADC_CHANNEL_REQ_ID)?.DecodedVal == 1));
                if (NextSADCmsgClose != null)
                    SpInd = NextSADCmsgClose.iMsgInd;

                QIMsg SDSRAck = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SDSR_PACK,
                Constants_MPP_TPT.SDSRAuthACKExpMsgEle, StInd, SpInd, false, MsgCategory.pTOp);
                if (SDSRAck != null)
                {
                    //10. PRx sends S-DSR Ack 0
                    StInd = SDSRAck.iMsgInd;
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SDSRAck, "PRx sends S-DSR Ack [Type=0] at " + StaticHelpers.FormatTime(SDSRAck.dStartTime, Units.MILLI));

                    //11.PRx sends  resends its DSR/Poll 
                    VerifyPRxSendsDSPPoll(QiPktData, itest4, ref StInd, SpInd, "resends");
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.Blocked);
                    itest3.UpdateTestDesc("[INC]:PRx failed to send S-DSR ACK [Type=0]");
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.Blocked);
                itest3.UpdateTestDesc("[INC]:PTx failed to send S-ADT packet");
            }
            return StInd;
        }
        /// <summary>
        /// Shared by the initial reply (iTest2, "sends") and the resend (iTest4, "resends"),
        /// whatever the parameter name says. Unlike the other steps, a missing DSR/Poll is a FAIL,
        /// not Blocked.
        /// </summary>
        private bool VerifyPRxSendsDSPPoll(QIvalidationhelper QiPktData, QITestResult itest3, ref int StInd, int SpInd, string desc = "")
        {
            bool isvalid = false;
            //Start checking for the DSR/Poll
            QIMsgElement DSRPoll;
            // Requires a pTOp DSR/Poll packet whose decoded PHASE5 element equals 51, searched
            // between StInd and SpInd.
            QIMsg DSRPollMsgFound = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.DSR_POLL_PKT, MsgDecodedEnum.PHASE5,
                51, out DSRPoll, StInd, SpInd, false, MsgCategory.pTOp);
            if (DSRPollMsgFound != null)
            {
                isvalid = true;
                itest3.UpdateTestResult(TestResult.PASS);
                StInd = DSRPollMsgFound.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, DSRPollMsgFound, "PRx " + desc + " DSR/Poll at " + StaticHelpers.FormatTime(DSRPollMsgFound.dStartTime, Units.MILLI));
                // Adds a measurement entry carrying the start time of the matched DSR/Poll.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.DSR_POLL_PD, DSRPollMsgFound.dStartTime, 0, Measurement_Unit.no_unit, Measurement_Unit_Prefix.u));
            }
            else
            {
                itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc("[FAIL]:PRx failed to " + desc + " DSR/Poll");
            }
            return isvalid;
        }
        #endregion
    }
}
