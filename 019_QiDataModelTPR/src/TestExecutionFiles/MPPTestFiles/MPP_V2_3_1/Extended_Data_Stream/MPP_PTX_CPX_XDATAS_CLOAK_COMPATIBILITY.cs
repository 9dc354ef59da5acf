/*
 * Compares the certificate data a receiver sends before cloaking with the certificate data it
 * sends after cloak exit, as an MPP extended data stream test. ExecuteTestcase runs only when the
 * ESDF project configuration reports authentication support: it drives the tester to swap in coil
 * A11 and stores the captured traffic in a validation helper. ValidateTest passes the first
 * captured helper to ValidateSubTest. ValidateSubTest filters authentication-related messages into
 * the shared AllAuthMsgs field, finds the ordered chain of poll, s1 open, cloak enter, cloak exit,
 * s2 open and s2 close, and collects the trimmed SADT bytes from the s1 and s2 windows. Four
 * subtests then record s1, check that s2 is 17 bytes, check its first byte, and check that s1 is a
 * prefix of s2.
 */
using AppFrameWork;
using PelvoTec;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Extended_Data_Stream
{
    public class MPP_PTX_CPX_XDATAS_CLOAK_COMPATIBILITY : TCExecutionAbstract
    {
        /// <summary>
        /// UpdateAuthMsgs replaces this list on each ValidateSubTest call with SADT, EPP_ID and
        /// Extended_Identification messages. The sequence search and the s1/s2 window searches read
        /// it, so UpdateAuthMsgs must run before them.
        /// </summary>
        List<QIMsg> AllAuthMsgs = new List<QIMsg>();
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            var ret = false;
            // Without authentication support, no service is started and the case is failed
            // outright.
            var authSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport);
            if (authSupported)
            {
                // The service is started before the selection check, and Stop_Service below runs
                // whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId, null, false,223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    var coilChk = CoilType.Coil_A11;
                    // The MPP case is started in the Extended_Data_Stream phase before the coils
                    // are swapped. Coil A1 is removed, then the coil under test is placed.
                    ObjComm.startTestCase_MPP(4, coilChk, MPP_TestCase_Phase.Extended_Data_Stream, true);
                    ObjComm.Pol_UserInteractions(TestAction.TestAction_Remove, CoilType.Coil_A1);
                    ObjComm.Pol_UserInteractions(TestAction.TestAction_Place, coilChk);
                    // The wait comes before Getupdatedmsgs, so the messages are collected only
                    // after the wait returns.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                    // Each selected run adds one helper tagged TestExecution with the coil used,
                    // and ValidateTest reads only the first helper.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestExecution, coilChk));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return ret;
        }

        public override bool ValidateTest()
        { 
            var ret = false;
            // An empty list means ExecuteTestcase added no helper, because the case was not
            // selected or authentication was unsupported, so the whole case is marked Aborted.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun", -1);
            }
                return ret;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            var ret = false;
            try
            {
                // Subtest numbers 1 to 4 set the order of the results. itest6 and itest7 receive
                // sequence failures, while itest8 and itest9 are added only when both SADT windows
                // hold packets.
                var itest6 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify CERTIFICATE (s1)", 1);
                var itest7 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify CERTIFICATE (s2) length", 2);
                var itest8 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify first byte of s2 is 0x12", 3);
                var itest9 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify bytes in s1 are equal to the corresponding bytes in s2", 4);

                // ValidateS1S2Sequence treats a null or empty result from this lookup as a missing
                // power transfer phase and aborts.
                var MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.EPT_ACK_WAIT_LONG, 0);

                // The full captured message list is passed here, not just the phase. On false,
                // nothing is added beyond what UpdateAuthMsgs added itself.
                if (UpdateAuthMsgs(testobj, itest6, QIPktData.qIMsgs)) 
                {
                    // The out messages are non-null only on true. On false, itest6 and itest7
                    // already hold Aborted and any mapped reason, so they are simply added.
                    if (ValidateS1S2Sequence(QIPktData,AllAuthMsgs,MPP_PT_Phase, itest6, itest7,
                                             out QIMsg dsr_poll, out QIMsg SADC_OPEN_S1,  out AssersionMsg cloak_enter, out AssersionMsg cloak_exit, out QIMsg SADC_OPEN_S2, out QIMsg SADC_CLOSE_S2,
                                             out string failReason))
                    {
                        // Both windows use start times, inclusive at each end: s1 runs from the s1
                        // open message to cloak enter, and s2 runs from s2 open to s2 close. For
                        // example, SADT packets starting at 10, 20 and 35, with s1 open at 10 and
                        // cloak enter at 30, put the first two packets in s1.
                        var allSADTPacketsBeforeCloak = AllAuthMsgs.FindAll(x => x.dStartTime >= SADC_OPEN_S1.dStartTime && x.dStartTime <= cloak_enter.dStartTime && CommonHelper.allSADTPackets.Contains(x.msgType));
                        var allSADTPacketsAfterCloak = AllAuthMsgs.FindAll(x => x.dStartTime >= SADC_OPEN_S2.dStartTime && x.dStartTime <= SADC_CLOSE_S2.dStartTime && CommonHelper.allSADTPackets.Contains(x.msgType));

                        // An empty s1 window aborts only itest6 and skips every s2 check. An empty
                        // s2 window aborts only itest7.
                        if (allSADTPacketsBeforeCloak == null || allSADTPacketsBeforeCloak.Count == 0)
                        {
                            itest6.UpdateTestDesc("SADT packets for s1 not found, verify setup and rerun", -1);
                            itest6.UpdateTestResult(TestResult.Aborted);
                            testobj.AddTest(itest6);
                        }
                        else if (allSADTPacketsAfterCloak == null || allSADTPacketsAfterCloak.Count == 0)
                        {
                            itest7.UpdateTestDesc("SADT packets for s2 not found, verify setup and rerun", -1);
                            itest7.UpdateTestResult(TestResult.Aborted);
                            testobj.AddTest(itest7);
                        }
                        else
                        {
                            // Trimmed payloads are concatenated in list order, which is the
                            // capture order kept by AllAuthMsgs.
                            var beforeCloakAllByte = GetTrimmedSADTBytes(allSADTPacketsBeforeCloak);
                            var afterCloakAllByte = GetTrimmedSADTBytes(allSADTPacketsAfterCloak);

                            #region s1
                            itest6.UpdateTestResult(TestResult.Info);
                            // s1 is informational only. Its mapping spans from the first s1
                            // packet's start to the last s1 packet's stop.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest6, allSADTPacketsBeforeCloak.FirstOrDefault().GlobalPktIndex, allSADTPacketsBeforeCloak.FirstOrDefault().dStartTime, allSADTPacketsBeforeCloak.LastOrDefault().dStopTime, "Recorded data from the open data transport stream s1");
                            testobj.AddTest(itest6);
                            #endregion

                            #region s2 Length validation
                            ValidateS2Length(itest7, afterCloakAllByte, allSADTPacketsAfterCloak);
                            testobj.AddTest(itest7);
                            #endregion

                            #region s2 data validation
                            // Receives the first byte of trimmed s2 and the first s2 packet for
                            // mapping. If every s2 packet was too short to trim, FirstOrDefault on
                            // the byte list yields 0.
                            ObjComm.obj_MPPhelper.ValidateCertificateHeader(itest8, afterCloakAllByte.FirstOrDefault(), allSADTPacketsAfterCloak.FirstOrDefault());
                            testobj.AddTest(itest8);
                            #endregion

                            #region s1-s2 data validation
                            // Runs even when the s2 length check failed, so a short s2 can also
                            // fail this comparison.
                            ValidateS1MatchesS2(itest9, beforeCloakAllByte, afterCloakAllByte);
                            testobj.AddTest(itest9);
                            #endregion

                        }
                    }
                    else {
                        testobj.AddTest(itest6);
                        testobj.AddTest(itest7);
                    }
                    

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so any subtest not yet added stays missing
                // from testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.debugLogger, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return ret;
        }

        #region Private Helpers

        /// <summary>
        /// Builds one byte stream by dropping the first two bytes and the last byte of each packet;
        /// for example, a 6-byte packet b0..b5 contributes b2, b3 and b4. Null packets and packets
        /// of three bytes or fewer contribute nothing. A null or empty input returns an empty list,
        /// never null.
        /// </summary>
        private List<byte> GetTrimmedSADTBytes(List<QIMsg> sadtPackets)
        {
            var byteList = new List<byte>();

            if (sadtPackets == null || sadtPackets.Count == 0)
                return byteList;

            foreach (var pkt in sadtPackets)
            {
                if (pkt?.PktByteList == null || pkt.PktByteList.Count <= 3)
                    continue;

                byteList.AddRange(pkt.PktByteList.Skip(2).Take(pkt.PktByteList.Count - 3));
            }

            return byteList;
        }
        /// <summary>
        /// Walks an ordered chain in which each message must have a higher message index than the
        /// one before it. The chain is a tester Data_Stream_Response whose AckNack_DSEPT field
        /// decodes to 51, found after the first power transfer phase message; then a receiver
        /// Extended_Identification with Extended_Index 4 (s1); a firmware MPP_Cloak_Enter
        /// assertion; MPP_Cloak_Exit; another index-4 message (s2); and finally an index-3 message.
        /// The first missing link ends the walk and sets failReason, which is mapped to the last
        /// message found.
        /// </summary>
        private bool ValidateS1S2Sequence(QIvalidationhelper QIPktData, List<QIMsg> AllAuthMsgs, QIPhaseControl MPP_PT_Phase, 
                                        QITestResult itest_s1, QITestResult itest_s2,
                                        out QIMsg dsr_poll, out QIMsg SADC_OPEN_S1, out AssersionMsg cloak_enter, out AssersionMsg cloak_exit,
                                        out QIMsg SADC_OPEN_S2, out QIMsg SADC_CLOSE_S2, out string failReason)
        {
            failReason = string.Empty;

            QIMsg localDsrPoll = null;
            QIMsg localSadcOpenS1 = null;
            AssersionMsg localCloakEnter = null;
            AssersionMsg localCloakExit = null;
            QIMsg localSadcOpenS2 = null;
            QIMsg localSadcCloseS2 = null;

            // Failures up to the s1 response are written to itest_s1, and failures from cloak
            // enter onward are written to itest_s2. This missing-phase case sets only a
            // description, with no message mapping.
            if (MPP_PT_Phase == null || MPP_PT_Phase.qIMsgs.Count == 0)
            {
                failReason = "Power Transfer phase not found";
                itest_s1.UpdateTestDesc($"{failReason} Verify setup and rerun", -1);
            }
            else
            {
                // Find returns the earliest match in list order, so the first qualifying poll
                // after the phase start is used.
                localDsrPoll = QIPktData.qIMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.Data_Stream_Response && x.IsTesterMsg && x.iMsgElements.GetMsgElement(MsgDecodedEnum.AckNack_DSEPT_Field).DecodedVal == 51);
                if (localDsrPoll == null)
                {
                    failReason = "DSR/poll packet not found";
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest_s1, MPP_PT_Phase.qIMsgs.First(), failReason);
                }
                else
                {
                    // Searches AllAuthMsgs rather than the full capture, so only the filtered
                    // message types can serve as s1.
                    localSadcOpenS1 = AllAuthMsgs.Find(x => x.iMsgInd > localDsrPoll.iMsgInd && x.msgType == MsgType.Extended_Identification
                                                            && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Extended_Index).DecodedVal == 4 && x.msgCategory == MsgCategory.Sent_From_Receiver);
                    if (localSadcOpenS1 == null)
                    {
                        failReason = "CERTIFICATE (s1) response not found";
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest_s1, localDsrPoll, failReason);
                    }
                    else
                    {
                        // Cloak transitions come from the firmware assertion list, but they are
                        // still ordered against packet messages by iMsgInd.
                        localCloakEnter = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_Cloak_Enter && x.iMsgInd > localSadcOpenS1.iMsgInd);
                        if (localCloakEnter == null)
                        {
                            failReason = "PRx failed to enter cloak mode";
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest_s2, localSadcOpenS1, failReason);
                        }
                        else
                        {
                            localCloakExit = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_Cloak_Exit && x.iMsgInd > localCloakEnter.iMsgInd);
                            if (localCloakExit == null)
                            {
                                failReason = "PRx failed to exit cloak mode";
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest_s2, localCloakEnter, failReason);
                            }
                            else
                            {
                                // The search starts after cloak exit, so the s1 message found
                                // earlier cannot be picked again as s2.
                                localSadcOpenS2 = AllAuthMsgs.Find(x => x.iMsgInd > localCloakExit.iMsgInd && x.msgType == MsgType.Extended_Identification
                                                                     && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Extended_Index).DecodedVal == 4 && x.msgCategory == MsgCategory.Sent_From_Receiver);
                                if (localSadcOpenS2 == null)
                                {
                                    failReason = "CERTIFICATE (s2) response not found";
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest_s2, localCloakExit, failReason);
                                }
                                else
                                {
                                    // The close must follow s2 open, which bounds the s2 SADT
                                    // window from above.
                                    localSadcCloseS2 = AllAuthMsgs.Find(x => x.iMsgInd > localSadcOpenS2.iMsgInd && x.msgType == MsgType.Extended_Identification
                                                                     && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Extended_Index).DecodedVal == 3 && x.msgCategory == MsgCategory.Sent_From_Receiver);
                                    if (localSadcCloseS2 == null)
                                    {
                                        failReason = "SADC/close packet not found";
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest_s2, localSadcOpenS2, failReason);
                                    }
                                    else
                                    {
                                        // The outs are assigned only on this success path. Every
                                        // failure path falls through to the null assignments
                                        // below.
                                        dsr_poll = localDsrPoll;
                                        SADC_OPEN_S1 = localSadcOpenS1;
                                        cloak_enter = localCloakEnter;
                                        cloak_exit = localCloakExit;
                                        SADC_OPEN_S2 = localSadcOpenS2;
                                        SADC_CLOSE_S2 = localSadcCloseS2;
                                        return true;
                                    }
                                    
                                }
                            }
                        }
                    }
                }
            }
            dsr_poll = null;
            SADC_OPEN_S1 = null;
            cloak_enter = null;
            cloak_exit = null;
            SADC_OPEN_S2 = null;
            SADC_CLOSE_S2 = null;

            // Both subtests are marked Aborted on any failure, including the missing-phase case,
            // which carries only a description.
            itest_s1.UpdateTestResult(TestResult.Aborted);
            itest_s2.UpdateTestResult(TestResult.Aborted);

            return false;
        }

        /// <summary>
        /// The list argument is the full captured message list, from which AllAuthMsgs is rebuilt.
        /// A null list aborts itest6 and adds it to testobj here. An exception is logged and
        /// returns false without adding anything.
        /// </summary>
        private bool UpdateAuthMsgs(QITestResult testobj, QITestResult itest6, List<QIMsg> MPP_PT_Phase)
        {
            var ret = false;
            try
            {
                if (MPP_PT_Phase!=null)
                {
                    AllAuthMsgs = MPP_PT_Phase.FindAll(x => CommonHelper.allSADTPackets.Contains(x.msgType) || x.msgType == MsgType.EPP_ID || x.msgType == MsgType.Extended_Identification);
                    return true;
                }
                itest6.UpdateTestResult(TestResult.Aborted);
                itest6.UpdateTestDesc("Power transfer phase not found, verify setup and rerun", -1);
                testobj.AddTest(itest6);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.debugLogger, StaticHelpers.GetCurrentClassMethodName(null) + ex);
            }
            return ret;
        }

        /// <summary>
        /// Exactly 17 trimmed bytes gives Info. Any other non-zero count gives FAIL and lists the
        /// bytes as two-digit hex, such as 0x05, 0x0A. An empty or null s2 gives Aborted.
        /// </summary>
        private void ValidateS2Length(QITestResult testResult, List<byte> s2, List<QIMsg> SADT2)
        {
            try
            {
                if (s2 != null && s2.Count > 0)
                {
                    if (s2.Count == 17)
                    {
                        testResult.UpdateTestResult(TestResult.Info);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, SADT2.FirstOrDefault().GlobalPktIndex, SADT2.FirstOrDefault().dStartTime, SADT2.LastOrDefault().dStopTime, "s2 consists of 17 bytes.");
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, SADT2.FirstOrDefault().GlobalPktIndex, SADT2.FirstOrDefault().dStartTime, SADT2.LastOrDefault().dStopTime, "s2 does not consist of 17 bytes\nRecorded s2 data : " + string.Join(", ", s2?.ConvertAll(x => "0x" + x.ToString("X").PadLeft(2, '0'))));
                    }
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.Aborted);
                    testResult.UpdateTestDesc("s2 data not recorded after cloak exit", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.debugLogger, StaticHelpers.GetCurrentClassMethodName(null) + ex);
            }
        }

        private void ValidateS1MatchesS2(QITestResult testResult, List<byte> s1, List<byte> s2)
        {
            try
            {
                if (s1 != null && s2 != null)
                {
                    // s1 must be a prefix of s2: s1 = [0x01, 0x02] and s2 = [0x01, 0x02, 0x03]
                    // match. An s2 shorter than s1 cannot match, because Take returns fewer
                    // elements. An empty s1 matches any s2.
                    bool matches = s1.SequenceEqual(s2.Take(s1.Count));
                    if (matches)
                    {
                        testResult.UpdateTestResult(TestResult.Info);
                        testResult.UpdateTestDesc("The bytes in s1 are equal to the corresponding bytes in s2", -1);
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.FAIL);
                        testResult.UpdateTestDesc("The bytes in s1 are not equal to the corresponding bytes in s2", -1);
                    }
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.Aborted);
                    // Only a null list reaches this branch, and the description names s1 whenever
                    // s1 is null, even if s2 is null too.
                    testResult.UpdateTestDesc(s1 == null ? "s1 data not recorded before cloak" : "s2 data not recorded after cloak exit", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.debugLogger, StaticHelpers.GetCurrentClassMethodName(null) + ex);
            }
        }
        #endregion
    }
}
