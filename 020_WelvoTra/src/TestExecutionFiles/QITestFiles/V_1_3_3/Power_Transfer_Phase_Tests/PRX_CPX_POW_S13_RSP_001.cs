/*
 * Runs one power transfer phase test case on a near-field coil and then grades the captured
 * packets. ExecuteTestcase starts the service, runs the section, waits for messages and stores
 * them in a validation helper. ValidateTest passes the first stored helper to ValidateSubtest,
 * which adds numbered sub-results to the test result object. ValidateSubtest finds the first CE
 * packet, collects 50 PTx packets after it and the PRx packets right behind them, and checks those
 * PRx packets against an allowed set. It also checks that RP packets get CR-typed ATN responses,
 * with no two misses in a row. ExecuteTestcase must run before ValidateTest, because validation
 * reads only the helpers it stored; if none were stored, the result is failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case class driven through the TCExecutionAbstract overrides; the harness calls
    /// ExecuteTestcase to capture packets and ValidateTest to grade them.
    /// </summary>
    public class PRX_CPX_POW_S13_RSP_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets a flag on the shared ModuleHelperTPT phase-check object as soon as the test object
        /// is built, so it is already set before any execution or validation runs.
        /// </summary>
        public PRX_CPX_POW_S13_RSP_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Capture runs only for a selected test case, but Start_Service and Stop_Service are
        /// called for every case, in that order, around it.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the power transfer phase section with the near-field coil type. The two
                // numeric arguments are passed as given.
                ObjComm.startTestCase_V201(SectionID_V201.Power_Transfer_Phase, 35, 1,CoilType.NearField);
                // Blocks until the wait call returns, with the ten-minute timing parameter as its
                // limit. AddStatusMsgs supplies an empty status message list, so no status prompts
                // are registered.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores the captured messages for ValidateTest. Each run appends a new entry to
                // qIvalidationhelpers, and validation reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        /// <summary>
        /// Grades the capture. Any exception thrown inside the try is written to the debug log with
        /// this method's name and is not rethrown.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first helper is graded. ValidateSubtest adds its sub-results to the
                    // same result object, and the next line writes back the overall result that
                    // object then holds.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // An empty helper list means no capture was stored, so the case fails with a
                    // setup hint instead of running the sub-checks.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc(
                        "Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.messageModeNone,
                    string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return status;
        }

        /// <summary>
        /// Builds six numbered sub-results and adds to testobj only those that the reached branches
        /// produce. An exception anywhere, including from the Cast below, is logged and stops
        /// further checks. Only the sub-results added before the exception remain.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;

            QITestResult ValidateCE = new QITestResult(
                testCase.TestDetailsfromSpecVersion._testID + " : Verify first CE data packet", 1);
            QITestResult Validate50Patt = new QITestResult(
                testCase.TestDetailsfromSpecVersion._testID + " : Verify 50 Response patterns after first sent CE",
                2);
            QITestResult ValidatePacketsafter50Patt = new QITestResult(
                testCase.TestDetailsfromSpecVersion._testID +
                " : Verify PRx sent data packets next to the 50 response patterns after first sent CE ", 3);
            QITestResult ValidateLoggedPackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                                  " : Verify logged data packets are in the set (ADC, ADT, CE, CHS, DSR, EPT, NEGO, PROP, RP) ",
                4);

            QITestResult ValidateRespondToNego = new QITestResult(
                testCase.TestDetailsfromSpecVersion._testID + " : Respond with NAK for all Nego data packets ", 5);
            QITestResult ValidateRespond = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +
                                                            " : Respond with  ATN to every second RP/0 data packet ",
                6);


            try
            {
                // Allowed PRx packet types for the logged-packet check. The proprietary and ADT
                // type sets in CommonHelper also count as allowed, and the helper's null packet
                // type is allowed here as well.
                List<MsgType> ValidMsgsPool = new List<MsgType>()
                {
                    MsgType.EPT_DigitalPingResponse_CE_0x03,
                    MsgType.EPT_EndPowerTransfer_0x02,
                    MsgType.CEDuringPowerTransferPhase_0xF0F1,
                    MsgType.PTx_AuthenticationInit_AUT_0x15,
                    MsgType.NAK_0x00,
                    MsgType.ACK_0x01,
                    MsgType.EPT_ChargeStatus_CHS_0x05,
                    MsgType.DigitalPingResponse_RP_0x04,
                    ObjComm.objhelper.GetNullPkt(),
                };

                List<iMsg> AttachDetachpairMsgs =
                    ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                // Keeps only PTx and PRx packets from the attach/detach-bounded messages. Cast
                // throws if any kept element is not a QIMsg, and the catch at the end of this
                // method then logs that exception.
                List<QIMsg> Filteredmsgs = AttachDetachpairMsgs.Where(x =>
                        x.msgCategory == MsgCategory.PTMC_Pkt || x.msgCategory == MsgCategory.PRMC_Pkt)
                    .Cast<QIMsg>().ToList();

                // An empty filtered list fails the whole test object. None of the CE, pattern or
                // RP checks below run in that case.
                if (Filteredmsgs.Count > 0)
                {
                    // Only the first CE during power transfer is used. The search for response
                    // patterns starts just after it.
                    QIMsg temp = Filteredmsgs.FirstOrDefault(msg => msg.msgType == MsgType.CEDuringPowerTransferPhase_0xF0F1);
                    if (temp != null)
                    {
                        ValidateCE.UpdateTestResult(TestResult.Complete);
                        ObjComm.objhelper.UpdateTestResultswithMapping(ValidateCE, temp.GlobalPktIndex,
                            temp.dStartTime, temp.dStopTime, "TPT logged CE data packet");
                        testobj.AddTest(ValidateCE);

                        int CEIndex = Filteredmsgs.IndexOf(temp);

                        List<QIMsg> Response50Patt = new List<QIMsg>();
                        List<QIMsg> LoggedPktsafter50Patt = new List<QIMsg>();

                        // The upper bound stops one element early, so the last packet is never
                        // counted as a pattern and the i + 1 check always finds a next element.
                        // For example, with CE at index 3 in 10 packets, i runs from 4 to 8.
                        for (int i = CEIndex + 1; i < Filteredmsgs.Count - 1; i++)
                        {
                            {
                                var msg = Filteredmsgs[i];
                                // Every PTx packet after the CE counts as a response pattern. Its
                                // PRx partner is recorded only when it is the very next packet, so
                                // a pattern can be counted without a partner.
                                if (msg != null && msg.msgCategory == MsgCategory.PTMC_Pkt)
                                {
                                    Response50Patt.Add(msg);


                                    if (i + 1 < Filteredmsgs.Count)
                                    {
                                        var nextMsg = Filteredmsgs[i + 1];
                                        if (nextMsg != null && nextMsg.msgCategory == MsgCategory.PRMC_Pkt)
                                        {
                                            LoggedPktsafter50Patt.Add(nextMsg);
                                        }
                                    }
                                }

                                // Collection stops at the 50th pattern, so later packets are
                                // ignored. A count of 50 below means the capture held at least
                                // that many after the CE.
                                if (Response50Patt.Count == 50)
                                {
                                    break;
                                }
                            }
                        }


                        if (Response50Patt.Count == 50)
                        {
                            Validate50Patt.UpdateTestResult(TestResult.Complete);
                            ObjComm.objhelper.UpdateTestResultswithMapping(Validate50Patt,
                                Response50Patt.First().GlobalPktIndex, Response50Patt.First().dStartTime,
                                Response50Patt.Last().dStopTime, "TPT logged 50 response patterns");
                            testobj.AddTest(Validate50Patt);

                            // Fifty partners means every one of the 50 patterns was directly
                            // followed by a PRx packet. Any other count fails this sub-check.
                            if (LoggedPktsafter50Patt.Count == 50)
                            {
                                ValidatePacketsafter50Patt.UpdateTestResult(TestResult.Complete);
                                ObjComm.objhelper.UpdateTestResultswithMapping(ValidatePacketsafter50Patt,
                                    LoggedPktsafter50Patt.First().GlobalPktIndex,
                                    LoggedPktsafter50Patt.First().dStartTime,
                                    LoggedPktsafter50Patt.Last().dStopTime,
                                    "TPT logged data packets next to the 50 response patterns");
                                testobj.AddTest(ValidatePacketsafter50Patt);

                                // Stops at the first packet outside the allowed types: it is
                                // marked Error, mapped to that packet and added. A later packet
                                // cannot turn the result back to Complete after the break.
                                foreach (var temdata in LoggedPktsafter50Patt)
                                {
                                    if (temdata != null)
                                    {
                                        if (ValidMsgsPool.Contains(temdata.msgType) ||
                                            CommonHelper.allPropMsgTypes.Contains(temdata.msgType) ||
                                            CommonHelper.allADTpackets.Contains(temdata.msgType))
                                        {
                                            ValidateLoggedPackets.UpdateTestResult(TestResult.Complete);
                                            continue;
                                        }

                                        ValidateLoggedPackets.UpdateTestResult(TestResult.Error);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(ValidateLoggedPackets,
                                            temdata.GlobalPktIndex, temdata.dStartTime,
                                            temdata.dStopTime,
                                            "TPT logged packet " + temdata.msgType +
                                            " is not in set of ( ADC, ADT, CE, CHS, DSR, EPT, NEGO, PROP, RP)");
                                        testobj.AddTest(ValidateLoggedPackets);
                                        break;
                                        
                                    }

                                    
                                }
                                // The sub-result is still Complete only when no packet hit the
                                // Error path, so it is added once, either here or in the loop.
                                if (ValidateLoggedPackets.TestResult == TestResult.Complete)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(ValidateLoggedPackets,
                                        LoggedPktsafter50Patt.First().GlobalPktIndex,
                                        LoggedPktsafter50Patt.First().dStartTime,
                                        LoggedPktsafter50Patt.Last().dStopTime,
                                        "All logged packets are in set of ( ADC, ADT, CE, CHS, DSR, EPT, NEGO, PROP, RP)");
                                    testobj.AddTest(ValidateLoggedPackets);
                                }
                                
                            }
                            else
                            {
                                ValidatePacketsafter50Patt.UpdateTestResult(TestResult.FAIL);
                                // Mapping needs the first and last partner packets. With none
                                // collected, First would throw, so only a description is set.
                                if (LoggedPktsafter50Patt.Count > 0)
                                    ObjComm.objhelper.UpdateTestResultswithMapping(ValidatePacketsafter50Patt,
                                        LoggedPktsafter50Patt.First().GlobalPktIndex,
                                        LoggedPktsafter50Patt.First().dStartTime,
                                        LoggedPktsafter50Patt.Last().dStopTime,
                                        "TPT failed to log data packets next to the 50 response patterns");
                                else
                                    ValidatePacketsafter50Patt.UpdateTestDesc(
                                        "TPT failed to log data packets next to the 50 response patterns", -1);
                                testobj.AddTest(ValidatePacketsafter50Patt);
                            }
                        }
                        else
                        {
                            Validate50Patt.UpdateTestResult(TestResult.FAIL);
                            // Same guard as for the partner packets: with zero patterns only the
                            // count text is written, because First and Last need at least one
                            // element.
                            if (Response50Patt.Count > 0)
                                ObjComm.objhelper.UpdateTestResultswithMapping(Validate50Patt,
                                    Response50Patt.First().GlobalPktIndex, Response50Patt.First().dStartTime,
                                    Response50Patt.Last().dStopTime,
                                    string.Format("TPT logged only {0} response patterns", Response50Patt.Count));
                            else
                                Validate50Patt.UpdateTestDesc(
                                    string.Format("TPT logged {0} response patterns", Response50Patt.Count), -1);
                            testobj.AddTest(Validate50Patt);
                        }
                    }
                    else
                    {
                        // With no CE packet, neither the pattern checks nor the logged-packet
                        // checks run. The RP check below still runs.
                        ValidateCE.UpdateTestResult(TestResult.FAIL);
                        ValidateCE.UpdateTestDesc("TPT didn't logged CE data packet", -1);
                        testobj.AddTest(ValidateCE);
                    }

                    // Validate RP message with ATN response CR
                    List<QIMsg> ReceivedMsgs = Filteredmsgs.FindAll(x => x.msgCategory == MsgCategory.PRMC_Pkt);
                    QIMsg Request_filtered = null;
                    if (ReceivedMsgs?.Count > 0)
                    {
                        // Each received RP packet is paired with the ATN response that the helper
                        // finds for it in the full message list. The check is Complete when CR-typed
                        // responses are found and no two RP packets in a row lack one. The first such
                        // response is kept as the mapping anchor for the result.
                        List<QIMsg> RpRequest = ReceivedMsgs.FindAll(x => x.msgType == MsgType.DigitalPingResponse_RP_0x04).ToList();
                        bool prevMissed = false;
                        bool missedConsecutive = false;
                        // For example, answered flags of miss, hit, miss, hit pass, but hit, miss,
                        // miss fails at the second miss. A single final miss is allowed, since
                        // only back-to-back misses set the flag.
                        for (int i = 0; i < RpRequest.Count; i++)
                        {
                            QIMsg req = RpRequest[i];
                            // The response is looked up in QiPktData.qIMsgs, the full message
                            // list, not in the filtered packets. A response found there still
                            // counts only if its type is CR.
                            var rsp = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, req,
                                MsgDecodedEnum.PTtoPRCtrlPkt_ATN_0x0A);
                            bool answered = false;
                            if (rsp != null)
                            {
                                if (rsp.msgType == MsgType.AcknowledgeAdditionalInformation_CR_0x08)
                                {
                                    if (Request_filtered == null)
                                        Request_filtered = rsp;
                                    answered = true;
                                }
                            }

                            if (!answered && prevMissed)
                                missedConsecutive = true;
                            prevMissed = !answered;
                        }

                        if (Request_filtered != null && !missedConsecutive)
                            ValidateRespond.UpdateTestResult(TestResult.Complete);


                    }

                    // Complete is set only after the loop, so no RP packets, no matching CR
                    // response, or two RP packets in a row without one, leads to Fail.
                    if (ValidateRespond.TestResult == TestResult.Complete)
                    {
                        ObjComm.objhelper.UpdateTestResultswithMapping(ValidateRespond, Request_filtered,
                            "TPT responded with ATN to every second RP/0 data packet");
                    }
                    else
                    {
                        ValidateRespond.UpdateTestResult(TestResult.FAIL);
                        ValidateRespond.UpdateTestDesc(
                            "TPT failed to send ATN response to every second RP/0 data packet", -1);
                    }

                    // The RP/ATN sub-result is added in every branch that reaches this point,
                    // whether it passed or failed.
                    testobj.AddTest(ValidateRespond);

                    

                }
                else
                {
                    // Only the overall result is set here. No numbered sub-results are added for
                    // this outcome.
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.messageModeNone,
                    string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return status;
        }

        /// <summary>
        /// Returns a status message built on a list with no elements. ExecuteTestcase passes it to
        /// the wait call.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smMessagelist = new List<StatusMessageElement>();
            return new StatusMessage(smMessagelist);
        }

        /// <summary>
        /// Nothing is checked before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always reports that validation may proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The override with a capital T only returns true and adds no sub-results. ValidateTest
        /// calls the lower-case ValidateSubtest above instead.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        /// <summary>
        /// Does nothing, so the group list passed in is left unchanged and qIvalidationhelpers
        /// holds only what ExecuteTestcase added.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
