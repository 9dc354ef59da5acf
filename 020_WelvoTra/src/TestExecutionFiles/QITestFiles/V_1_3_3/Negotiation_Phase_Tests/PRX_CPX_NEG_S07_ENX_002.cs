/*
 * Runs a negotiation-phase compliance case against a power receiver and grades up to five
 * sub-results from the captured phase. ExecuteTestcase starts the service, starts section
 * PRX_CPX_NEG_SUST, waits for messages, stores them in qIvalidationhelpers and stops the service.
 * ValidateTest then passes the first stored helper to ValidateSubtest. That method checks two
 * power values in the capability packet and expects NAKs for a command-code 1 request above 5 and
 * for a command-code 5 request whose re-ping value is not 63. It also grades the reply to the
 * command-code 0 request. Verdicts go into the result objects, and the boolean returns stay false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_ENX_002 : TCExecutionAbstract
    {
        #region Constructor

        public PRX_CPX_NEG_S07_ENX_002()
        {
            // Sets a flag on the shared ModuleHelperTPT state when the object is constructed;
            // nothing in this class resets it.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        #endregion

        #region Methods

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // The service is started and stopped on both branches; only a selected case captures
            // messages.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the section with fixed arguments, then waits using the _5_MinutesDelay
                // timing parameter; the captured list is wrapped in a helper tagged PRX and the
                // case's coil type.
                ObjComm.startTestCase_V201(SectionID_V201.PRX_CPX_NEG_SUST, 4, 1, CoilType.Central);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRX, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            try
            {

                // An empty helper list means nothing was captured, for example because the case
                // was not selected, and it is reported as Error with a hint to rerun.
                if (qIvalidationhelpers.Count > 0)
                {

                        // ValidateSubtest differs from the overridden ValidateSubTest only in
                        // letter case; the override below just returns true, so the grading
                        // happens in this call.
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }

                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged at Verbose level with the method name; the test
                // result stays as the sub-checks left it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return ret;
        }

        /// <summary>
        /// Builds up to five sub-results. The first three are added on every path through a
        /// non-null phase. The fourth and fifth are added only when a matching request is logged;
        /// a NAK passes them and an ACK or a missing response fails them.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;

            // The second constructor argument numbers the sub-results 1 to 5, but itest1 is added
            // last, after the capability and request checks.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify logged SRQ/en packet elements changed is equal", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Potential Load Power", 2);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Negotiable Load Power", 3);
            QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify SRQ/gp data packets containing a Requested Load Power greater than 5 W", 4);
            QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify SRQ/rep data packet containing a Re-ping Delay Value other than 12.6 seconds", 5);

            try
            {
                QIPhaseControl Negphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase);
                int ackCount = 0;
                int nChangedPayloadValue = 0;

                if (Negphase != null)
                {

                    // Only the first capability packet in the phase is graded. Both checks below
                    // compare the decoded value with exactly 5.0, so 4.5 or 5.5 fails. Without a
                    // capability packet, only itest2 is recorded, as Error, and itest3 is not
                    // added.
                    QIMsg PTCAP = Negphase.qIMsgs.Find(x => x.msgType == MsgType.PTCAP);
                    if (PTCAP != null)
                    {
                        if (PTCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.PTCAP_PLP).DecodedVal == 5.0) //10 = 5 W
                        {
                            itest2.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, PTCAP, "");
                            itest2.UpdateTestDesc("TPT set Negotiable Load Power in the CAP data packet with 10 (5W)", -1);
                            testobj.AddTest(itest2);

                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, PTCAP, "");
                            itest2.UpdateTestDesc("TPT didn't set Negotiable Load Power in the CAP data packet with 10 (5W)", -1);
                            testobj.AddTest(itest2);
                        }

                        if (PTCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.PTCAP_NLP).DecodedVal == 5.0) //10 = 5 W
                        {
                            itest3.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest3, PTCAP, "");
                            itest3.UpdateTestDesc("TPT set Potential Load Power in the CAP data packet with 10 (5W)", -1);
                            testobj.AddTest(itest3);

                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest3, PTCAP, "");
                            itest3.UpdateTestDesc("TPT didn't set Potential Load Power in the CAP data packet with 10 (5W)", -1);
                            testobj.AddTest(itest3);
                        }

                    }

                    else
                    {
                        itest2.UpdateTestResult(TestResult.Error);
                        // This overload maps the result to the first packet's global index and to
                        // the span from the first start to the last stop; an empty phase makes
                        // First() throw, and the catch only logs it.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest2, Negphase.qIMsgs.First().GlobalPktIndex, Negphase.qIMsgs.First().dStartTime, Negphase.qIMsgs.Last().dStopTime, "TPT failed to log Power Transmitter Capability data packet");
                        testobj.AddTest(itest2);
                    }

                    #region SRX_GP_UX

                    // The null and Count guards skip requests that have no decoded elements before
                    // GP_CommandCode is read, so such packets are never matched.
                    QIMsg SRQ_GP_UX = Negphase.qIMsgs.Find(x => x.msgType == MsgType.GP_RgltrRqst && x.iMsgElements != null && x.iMsgElements.Count > 0 &&
                    x.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_CommandCode).DecodedVal == 1);

                    if (SRQ_GP_UX != null)
                    {
                        // Only a limit above 5 is graded: a NAK passes, while an ACK, another
                        // reply type or no reply fails. For example, 6 with a NAK passes, and 5
                        // adds no itest4 result at all, just as a missing command-code 1 request
                        // does.
                        if (SRQ_GP_UX.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQgp_PR2_ImmedConLimit).DecodedVal > 5)
                        {
                            QIMsg resp = ObjComm.objhelper.GetQImessageResponse( Negphase.qIMsgs, SRQ_GP_UX, MsgDecodedEnum.DP_Ack_Sel);
                            if (resp != null && resp.msgType == MsgType.DP_Nak)
                            {
                                itest4.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest4, SRQ_GP_UX, "");
                                itest4.UpdateTestDesc("PRx responded NAK for SRQ/gp", -1);
                                testobj.AddTest(itest4);
                            }
                            else
                            {
                                itest4.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest4, SRQ_GP_UX, "");
                                itest4.UpdateTestDesc("PRx didn't respond NAK for SRQ/gp", -1);
                                testobj.AddTest(itest4);
                            }


                        }

                    }
                    #endregion

                    #region SRX_REP

                    QIMsg SRQ_REP = Negphase.qIMsgs.Find(x => x.msgType == MsgType.GP_RgltrRqst && x.iMsgElements != null && x.iMsgElements.Count > 0 &&
                    x.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_CommandCode).DecodedVal == 5);

                    if (SRQ_REP != null)
                    {
                        // Any re-ping value other than 63 must be refused with a NAK. A value of
                        // exactly 63 adds no itest5 result, and, as for itest4, a missing reply
                        // counts as FAIL.
                        if (SRQ_REP.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQrep_RePingDelay).DecodedVal != 63)
                        {
                            QIMsg resp = ObjComm.objhelper.GetQImessageResponse( Negphase.qIMsgs, SRQ_REP, MsgDecodedEnum.DP_Ack_Sel);
                            if (resp != null && resp.msgType == MsgType.DP_Nak)
                            {
                                itest5.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest5, SRQ_REP, "");
                                itest5.UpdateTestDesc("PRx responded NAK for SRQ/rep", -1);
                                testobj.AddTest(itest5);
                            }
                            else
                            {
                                itest5.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest5, SRQ_REP, "");
                                itest5.UpdateTestDesc("PRx didn't respond NAK for SRQ/rep", -1);
                                testobj.AddTest(itest5);
                            }
                        }

                    }

                    #endregion

                    #region SRQ EN

                    // Unlike the two Find searches above, this request is located through the
                    // helper by GP_CommandCode 0; its reply is matched with DP_Ack_Sel and graded
                    // as PASS on ACK, FAIL on NAK and Error for anything else.
                    QIMsg SRQ_EN = ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.GP_RgltrRqst, MsgDecodedEnum.GP_CommandCode, 0);

                    if (SRQ_EN != null)
                    {
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, SRQ_EN, "");
                        QIMsg resp = ObjComm.objhelper.GetQImessageResponse(Negphase.qIMsgs, SRQ_EN, MsgDecodedEnum.DP_Ack_Sel);
                        if (resp != null)
                        {
                            if (resp.msgType == MsgType.DP_Ack)
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                                itest1.UpdateTestDesc("Logged SRQ/en data packet is equals the number Nchanged of elements changes in Power transfer contract", -1);
                            }
                            else if (resp.msgType == MsgType.DP_Nak)
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                itest1.UpdateTestDesc("Logged SRQ/en data packet is not equals the number Nchanged of elements changes in Power transfer contract", -1);
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.Error);
                                itest1.UpdateTestDesc("Tester not able to Complete the Negotiation Phase", -1);
                            }

                        }
                        else
                        {

                            itest1.UpdateTestResult(TestResult.Error);
                            // No reply gives Error, with the request's start time formatted in
                            // milliseconds.
                            itest1.UpdateTestDesc(string.Format("TPT failed to transmit response for SRQ/en at {0}", StaticHelpers.FormatTime(SRQ_EN.dStartTime, Units.MilliSeconds)), -1);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.Error);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, Negphase.qIMsgs.First().GlobalPktIndex, Negphase.qIMsgs.First().dStartTime, Negphase.qIMsgs.Last().dStopTime, "TPT failed to log SRQ/en data packet");

                    }

                    // itest1 is added whichever branch ran, so a non-null phase always yields it
                    // unless an exception stops the method earlier.
                    testobj.AddTest(itest1);

                    #endregion
                }
                else
                {
                    // Without a negotiation phase, only itest1 is recorded, as Error, and none of
                    // the other four sub-results are added.
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun", -1);
                    testobj.AddTest(itest1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return ret;
        }
        /// <summary>
        /// Counts ACKed contract changes among command packets that started before the command-code
        /// 0 request, then compares the count with that request's Nchanged. It adds one for an
        /// ACKed command-code 4 request whose GP_LoadPower exceeds 5 and one for an ACKed
        /// command-code 2 request. It adds one more for an ACKed command-code 3 request with a
        /// non-zero depth or polarity, so at most three are added to the incoming ackCount.
        /// Example: starting from 0, with load power 10 ACKed, code 2 NAKed and code 3 depth 1
        /// ACKed, the count is 2; Nchanged 2 passes and 3 fails.
        /// </summary>
        private void CalculateNchanged_OldApproach(QITestResult testobj, QITestResult itest1, QIPhaseControl negPhase, ref int ackCount,  ref int nChangedPayloadValue)
        {
            QIMsg SRQ_EN = negPhase.qIMsgs.Find(x => x.msgType == MsgType.GP_RgltrRqst && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_CommandCode).DecodedVal == 0);
            if (SRQ_EN != null)
            {
                // Restricting the list to command packets that started strictly before the
                // command-code 0 request keeps later requests out of the count.
                List<QIMsg> lstSRQ_en = SRQ_EN != null ? negPhase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.CommandPackets && x.dStartTime < SRQ_EN.dStartTime) : negPhase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.CommandPackets);

                // If no earlier command packet exists, nothing is added to testobj, not even
                // itest1.
                if (lstSRQ_en.Count > 0)
                {
                    QIMsg SRQ_GP_UY = lstSRQ_en.Find(x => x.msgType == MsgType.GP_RgltrRqst && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_CommandCode).DecodedVal == 4);
                    QIMsg SRQ_RPR = lstSRQ_en.Find(x => x.msgType == MsgType.GP_RgltrRqst && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_CommandCode).DecodedVal == 2);
                    QIMsg SRQ_FSK = lstSRQ_en.Find(x => x.msgType == MsgType.GP_RgltrRqst && x.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_CommandCode).DecodedVal == 3);

                    if (SRQ_GP_UY != null)
                    {
                        // A load power of exactly 5 is not counted; only a strictly larger value
                        // with an ACK adds one.
                        if (SRQ_GP_UY.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_LoadPower).DecodedVal > 5) //if power transfers > 5w 
                        {

                            QIMsg resp = ObjComm.objhelper.GetQImessageResponse(negPhase.qIMsgs, SRQ_GP_UY, MsgDecodedEnum.DP_Ack_Sel);
                            if (resp != null)
                            {
                                if (resp.msgType == MsgType.DP_Ack)
                                {
                                    ackCount = ackCount + 1; // SRQ/gp test1
                                }
                            }
                        }
                    }
                    if (SRQ_RPR != null)
                    {
                        QIMsg resp = ObjComm.objhelper.GetQImessageResponse( negPhase.qIMsgs, SRQ_RPR, MsgDecodedEnum.DP_Ack_Sel);
                        if (resp != null)
                        {
                            if (resp.msgType == MsgType.DP_Ack)
                            {
                                ackCount = ackCount + 1;
                            }
                        }
                    }
                    if (SRQ_FSK != null)
                    {

                        // A command-code 3 request counts only if its depth or polarity is
                        // non-zero; for example, depth 0 with polarity 1 counts when ACKed, while
                        // both 0 never counts.
                        if (SRQ_FSK.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQfsk_Depth).DecodedVal != 0 || SRQ_FSK.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQfsk_Polarity).DecodedVal != 0)
                        {
                            QIMsg resp = ObjComm.objhelper.GetQImessageResponse( negPhase.qIMsgs, SRQ_FSK, MsgDecodedEnum.DP_Ack_Sel);
                            if (resp != null)
                            {
                                if (resp.msgType == MsgType.DP_Ack)
                                {
                                    ackCount = ackCount + 1;
                                }
                            }
                        }
                    }

                    if (SRQ_EN != null)
                    {
                        // This reads ParamValue, whereas the other checks read DecodedVal; the
                        // result overwrites whatever value the caller passed in by ref.
                        nChangedPayloadValue = SRQ_EN.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQengnx_Nchanged).ParamValue;
                    }


                    // Both outcomes map itest1 to the command-code 0 request and add it to
                    // testobj.
                    if (ackCount == nChangedPayloadValue)
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, SRQ_EN, "");
                        itest1.UpdateTestDesc(" Parameter of all logged SRQ/en data packet equals the number Nchanged of elements changed in the Power Transfer Contract", -1);
                        testobj.AddTest(itest1);
                    }

                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, SRQ_EN, "");
                        itest1.UpdateTestDesc("Parameter of all logged SRQ/en data packet differs from the number Nchanged of elements changed in the Power Transfer Contract", -1);
                        testobj.AddTest(itest1);

                    }


                }
            }
            else
            {
                // A missing command-code 0 request is Error, and no counting is done.
                itest1.UpdateTestResult(TestResult.Error);
                itest1.UpdateTestDesc("PRx didn't logged SRQ/en", -1);
                testobj.AddTest(itest1);

            }
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            // An empty status element list with 1 as the second argument; ExecuteTestcase passes
            // it to waitforvalidMsgs.
            StatusMessage StatusObj = new StatusMessage(lst, 1);
            return StatusObj;
        }

        #endregion
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            // Always true, so this check never blocks validation.
            return true;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Returns true without grading anything; ValidateTest calls ValidateSubtest instead.
            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
