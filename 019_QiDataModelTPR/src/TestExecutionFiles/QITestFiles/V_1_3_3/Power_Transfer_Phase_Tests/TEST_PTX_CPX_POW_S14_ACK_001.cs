/*
 * Defines two compliance test cases that follow the same pattern. Each starts the tester service,
 * drives a power-transfer run and wraps the captured Qi messages in a QIvalidationhelper.
 * ValidateTest then judges that capture through ValidateSubTest. ExecuteTestcase must run first,
 * because ValidateTest reads only the first helper that ExecuteTestcase appended to
 * qIvalidationhelpers. The first case checks FOD_Status (NEGO) packet timing and responses after
 * the Nth power transfer packet. The second case walks GET_CERTIFICATE exchanges and checks the
 * Request values of the ADC request packets collected from them.
 */
using System.Collections.Generic;
using System.Windows;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using LordeLix;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case that loops a prepared packet from the tester, then checks that the BSUT reaches
    /// the DCP phase, that FOD_Status packets appear in time and that each one gets an ACK or
    /// ProprietaryAck.
    /// </summary>
    class TEST_PTX_CPX_POW_S14_ACK_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Returns bFlag, which is never set, so the result is false. Starting and stopping the
        /// service bracket the run, and Stop_Service is called whether or not the test is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bFlag = false;


            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected)
            {

                //Add BPP Packet
                List<QiPacket> packetList = new List<QiPacket>();
                // Builds the single packet the tester will loop, with a one-byte zero payload and
                // a preamble count of 0.
                QiPacket pkt = new QiPacket(3, 0x0, 0x09, 0x0, false, false);
                pkt.payload = new List<byte> { 0x0 };
                pkt.PreambleCount = 0;
                packetList.Add(pkt);
                // Clears the previous test case state before the loop packets and test number are
                // configured, so nothing from an earlier run is mixed into this capture.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                // Hands the packet list to the tester so it keeps sending it on a timer during the
                // run.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.ModeFieldValue0, packetList);
                CoilType coilType = CoilType.HpTPower;
                // Starts the run as test number 36 with the HpTPower coil, which is the same coil
                // type recorded with the captured messages below.
                ObjComm.StartTestCase_V_1_3(36, coilType);

                // Setup prompts the user with the HpPing coil, then execution switches to the
                // power coil. This order is kept before waiting for messages.
                ObjComm.Pol_UserInteractions(TestAction.TestActionSetup, CoilType.HpPing);
                ObjComm.Pol_UserInteractions(TestAction.TestActionExecute, coilType);

                // Blocks until the messages described by AddStatusMsgs are seen or the wait ends,
                // then the updated message list is captured.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest later reads only index 0, so a single helper per run is expected.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CS_Test__for_list_1_under_2268_2896, coilType));


            }

            ObjComm.Stop_Service(testCase.TestId);
            return bFlag;
        }

        /// <summary>
        /// Copies the sub-test outcome onto the test result. If nothing was captured, it marks the
        /// test FAIL with a setup hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bResultFlag = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bResultFlag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result that ValidateSubTest left on the object back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResultFlag;
        }
        /// <summary>
        /// Adds sub-test 1 (phase), sub-test 2 (NEGO timing) and one or more sub-test 3 entries
        /// (responses) to qITest. Any exception is logged and the entries added so far remain. It
        /// always returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResultFlag = false;
            QITestResult qITest_1, qITest_2, qITest_3;
            try
            {
                // The trailing numbers 1, 2 and 3 are the sub-test indices shown with each result.
                qITest_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                qITest_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NEGO packet", 2);
                qITest_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of NEGO packet", 3);

                //Check if BSUT has entered into Power Transfer Phase
                QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.DCP, 0, 0, MsgType.MsgUnAssigned);
                if (qIPhase_PT != null)
                {
                    qITest_1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_1);

                    List<QIMsg> qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime > qIPhase_PT.qIMsgs.First().dStartTime);

                    //Check until FOD/WPT detach is logged.
                    QIPhaseControl qIPhase_Detach = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WP_Detach, qIPhase_PT.index, 0, MsgType.MsgUnAssigned);
                    if (qIPhase_Detach != null)
                        qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime > qIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime < qIPhase_Detach.qIMsgs.First().dStartTime);


                    // Both lookups search the whole captured message list, not the windowed list
                    // built above.
                    QIMsg Nth_Power_Trasfer_Packet = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.MsgDataTransferPower, MsgDecodedEnum.MessageSubType, (double)PowerDataSubtype.NTH_powertranspacket);
                    // A FOD_Status message whose Request element equals 0 is treated as the NEGO
                    // packet.
                    QIMsg NEGO_Packet = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.FOD_Status, MsgDecodedEnum.Request, 0);

                    if (NEGO_Packet != null)
                    {
                        if (Nth_Power_Trasfer_Packet != null && NEGO_Packet != null)
                        {
                            // The NEGO packet must start at or after the Nth power transfer packet's
                            // start plus 1 and before its start plus 5, in dStartTime units. Example:
                            // an Nth packet at 1000 gives a limit of 1005, and a NEGO at 1004 passes.
                            // The description prints the window as +1 to +5.
                            if (NEGO_Packet.dStartTime >= (Nth_Power_Trasfer_Packet.dStartTime + 1) && NEGO_Packet.dStartTime < (Nth_Power_Trasfer_Packet.dStartTime + 5))
                                qITest_2.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_2.UpdateTestResult(TestResult.FAIL);

                            // Times are formatted in milliseconds for the description, including
                            // both window limits.
                            qITest_2.UpdateTestDesc("NEGO packet is observed at " + StaticHelpers.FormatTime(NEGO_Packet.dStartTime, Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(Nth_Power_Trasfer_Packet.dStartTime + 1, Units.MILLI) + "~" + StaticHelpers.FormatTime(Nth_Power_Trasfer_Packet.dStartTime + 5, Units.MILLI) + " ]");
                            // Links the sub-test to the NEGO packet's global index and start and
                            // stop times so the result can be located in the capture.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_2, NEGO_Packet.GlobalPktIndex, NEGO_Packet.dStartTime, NEGO_Packet.dStopTime);
                        }
                    }
                    else
                    {
                        // Reached when no FOD_Status message with Request 0 exists anywhere in the
                        // capture.
                        qITest_2.UpdateTestResult(TestResult.FAIL);
                        qITest_2.UpdateTestDesc("Tester unable to send NEGO packet .");
                    }


                    List<QIMsg> negoPackets;
                    //Check until FOD/WPT detach is logged.
                    QIPhaseControl qIPhase_D = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WP_Detach, qIPhase_PT.index, 0, MsgType.MsgUnAssigned);
                    // This window includes both ends: messages equal to the phase start or the
                    // detach start are kept. If no detach was logged, it runs to the end of the
                    // capture.
                    if (qIPhase_D != null)
                        negoPackets = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime <= qIPhase_D.qIMsgs.First().dStartTime);
                    else
                        negoPackets = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime);

                    // Keeps only the FOD_Status messages from the window. This list is what the
                    // timing and response checks use.
                    List<QIMsg> NEGOPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(negoPackets, MsgType.FOD_Status);

                    // Passes 5 * 1000 = 5000 and 1 * 1000 = 1000 to the consecutive-timing check,
                    // which records its outcome on the same qITest_2 result before that result is
                    // added.
                    ObjComm.objhelper.ValidateConsecutivePacketTiming_UpperBound(qITest_2, NEGOPackets, 5 * 1000, 1 * 1000);
                    qITest.AddTest(qITest_2);

                    // At least five NEGO packets are required. For example, four packets skip the
                    // response checks and give a single FAIL entry.
                    if (NEGOPackets.Count >= 5)
                    {
                        for (int i = 0; i < NEGOPackets.Count; i++)
                        {
                            // Looks up the message that answers this NEGO packet, keyed on the
                            // SourceCapabilitiesAckError decoded element.
                            QIMsg ResponseForNego = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, NEGOPackets[i], MsgDecodedEnum.SourceCapabilitiesAckError);

                            // A fresh result is created for every packet, so six NEGO packets add
                            // six separate sub-test 3 entries.
                            qITest_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of NEGO packet", 3);

                            if (ResponseForNego != null)
                            {
                                // An ACK or ProprietaryAck response passes. Any other message type
                                // is recorded as an Observation rather than a failure.
                                if (ResponseForNego == null || ResponseForNego.msgType == MsgType.ProprietaryAck || (ResponseForNego != null && ResponseForNego.msgType == MsgType.ACK))
                                    qITest_3.UpdateTestResult(TestResult.PASS);
                                else
                                    qITest_3.UpdateTestResult(TestResult.Observation);

                                qITest_3.UpdateTestDesc("Response generated for NEGO data packet is " + ResponseForNego.msgType + " at " + StaticHelpers.FormatTime(ResponseForNego.dStartTime, Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_3, ResponseForNego.GlobalPktIndex, ResponseForNego.dStartTime, ResponseForNego.dStopTime);
                            }
                            else
                            {
                                qITest_3.UpdateTestResult(TestResult.FAIL);
                                qITest_3.UpdateTestDesc("No response is generated for NEGO data packet at " + StaticHelpers.FormatTime(NEGOPackets[i].dStartTime, Units.MILLI));
                            }

                            qITest.AddTest(qITest_3);
                        }
                    }
                    else
                    {
                        // Uses the qITest_3 created before the loop, since the per-packet results
                        // are only made when five or more packets exist.
                        qITest_3.UpdateTestResult(TestResult.FAIL);
                        qITest_3.UpdateTestDesc("Tester unable to send atleast 5 NEGO packets.");
                        qITest.AddTest(qITest_3);
                    }
                }
                else
                {
                    qITest_1.UpdateTestResult(TestResult.FAIL);
                    qITest_1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(qITest_1);
                }
            }
            catch (System.Exception Ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + Ex.ToString()); }
            return bResultFlag;
        }

        /// <summary>
        /// Lists the messages the wait in ExecuteTestcase watches for: the ID header Q-factor
        /// response (order 1) and the FOD_Status NEGO packet (order 2). Each has the text shown
        /// when it is received and when it is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusEleMents = new List<StatusMessageElement>();
            StatusMessageElement statusElementmsg = new StatusMessageElement(MsgType.IDHeaderQFactorResponse, false, 1, MsgDecodedEnum.SourceCapabilitiesAckError);
            statusElementmsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusElementmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusEleMents.Add(statusElementmsg);
            statusElementmsg = new StatusMessageElement(MsgType.FOD_Status, false, 2, MsgDecodedEnum.SourceCapabilitiesAckError);
            statusElementmsg.strReceivedExpData = "Tester sent NEGO data packet.";
            statusElementmsg.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            StatusEleMents.Add(statusElementmsg);
            // Wraps both elements with the value 2 passed alongside the list.
            return new StatusMessage(StatusEleMents, 2);
        }
        #region Abstract Methods Declaration
        /// <summary>
        /// No pre-execution work is done for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
        #endregion Abstract Methods Declaration
    }

    /// <summary>
    /// Test case that runs in the authentication section and validates GET_CERTIFICATE requests. It
    /// also checks the Request values of the ADC request packets that appear during the certificate
    /// exchanges.
    /// </summary>
    public class TEST_PTX_CPX_POW_S15_ADC_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Selects the HpTPower coil before starting test number 37 in the authentication section.
        /// It waits with the five-minute timing parameter, then captures the updated messages.
        /// Returns false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bFlag = false;

            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.HpTPower, false, true);
                CoilType coilType = CoilType.HpTPower;
                ObjComm.StartTestCase_V_1_3(37, coilType, SectionID.AuthSection, true);
                ObjComm.Pol_UserInteractions(TestAction.TestActionSetup, CoilType.HpPing);
                ObjComm.Pol_UserInteractions(TestAction.TestActionExecute, CoilType.HpTPower);
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CS_Test__for_list_1_under_2268_2896, coilType));

            }

            ObjComm.Stop_Service(testCase.TestId);
            return bFlag;

        }

        /// <summary>
        /// Unlike the first test, it only marks a missing capture as FAIL when the result is not
        /// NOT_EXECUTED, so an unselected test keeps that status.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bResultFlag = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bResultFlag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NOT_EXECUTED)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bResultFlag;
        }

        /// <summary>
        /// Results are added to testobj only when something goes wrong with a GET_CERTIFICATE, or
        /// for the ADC sub-test 3 and the early failure paths. The method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool bFlag = false;
            QITestResult qITest_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult qITest_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate GET_CERTIFICATE_0", 2);
            QITestResult qITest_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate PTx ADC data packets", 3);
            AuthenticationHelper authHelper = new AuthenticationHelper();
            //Check if BSUT entered into power transfer phase
            QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.DCP, 0, 0, MsgType.MsgUnAssigned);
            if (qIPhase_PT != null)
            {
                int i = 0;
                bool bStatus = false;
                List<QIMsg> qIMsgsGetCert = new List<QIMsg>();
                // The loop condition records the lookup of GET_CERTIFICATE number i on qITest_2.
                // The body repeats the same lookup against a throwaway result, so that pass is not
                // logged twice. The loop ends at the first index with no GET_CERTIFICATE.
                while (ObjComm.objhelper.ValidateAuthExpectedMsgs(qITest_2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, i, true) != null)
                {
                    QITestResult qITest_Temp = new QITestResult("", 2);
                    var authmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(qITest_Temp, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, i, true);
                    if (authmsg != null)
                        validateGetCertElements(authmsg, qITest_2);
                    // Marks that at least one GET_CERTIFICATE was found, which decides the final
                    // branch below.
                    bStatus = true;
                    // Finds the certificate response for the same index i, recording its check on
                    // qITest_2.
                    AuthMsg authcertchk = ObjComm.objhelper.ValidateAuthExpectedMsgs(qITest_2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Cert_Resp, i, true);
                    // A clean exchange is not reported. Only a FAIL or Observation for this
                    // GET_CERTIFICATE is added to testobj.
                    if (qITest_2.TestResult == TestResult.FAIL || qITest_2.TestResult == TestResult.Observation)
                        testobj.AddTest(qITest_2);
                    // Starts a new result named for the next index. For example, after i = 0 the
                    // next result is "GET_CERTIFICATE_1", and i then becomes 1.
                    qITest_2 = new QITestResult(string.Format("{0} : Validate GET_CERTIFICATE_{1}", testCase.TestDetailsfromSpecVersion._testID, i + 1), 2);
                    i++;
                    if (authmsg != null && authcertchk != null)
                    {
                        //Not collecting PTX ADC Request messages until the actual Certificate_Chain message which is authmsg[this]  from Get_Certificate
                        QIMsg authcertresp = ObjComm.objhelper.GetExpetedLastAuthQiMessage(ObjComm.m_StrmSrv.QiMsgList, MsgType.MsgRpShortDataAck, MsgDecodedEnum.AuthMessageSubType, (double)CertificateSubType.GET_CERT, authmsg.QiMsgs[authmsg.QiMsgs.Count - 1].GlobalPktIndex, authcertchk.QiMsgs[0].GlobalPktIndex);
                        if (authcertresp != null)
                        {
                            QIMsg PTADrespCertChain = ObjComm.objhelper.GetQImessageResponse(ObjComm.m_StrmSrv.QiMsgList, authcertresp, MsgDecodedEnum.SourceCapabilitiesAckError);
                            // The answer to that ACK is collected only if it is an ADC request in
                            // the auth response category.
                            if (PTADrespCertChain != null && PTADrespCertChain.msgType == MsgType.MsgAdRequest && PTADrespCertChain?.msgCategory == MsgCategory.AuthResponseMsgs)
                            {
                                qIMsgsGetCert.Add(PTADrespCertChain);
                            }
                        }
                    }
                    // Also collects every ADC request packet in the auth response category found
                    // inside the certificate response itself.
                    for (int PTADCertCert3 = 0; authcertchk != null && PTADCertCert3 < authcertchk.QiMsgs.Count; PTADCertCert3++)
                    {
                        if (authcertchk.QiMsgs[PTADCertCert3].msgType == MsgType.MsgAdRequest && authcertchk.QiMsgs[PTADCertCert3].msgCategory == MsgCategory.AuthResponseMsgs)
                        {
                            qIMsgsGetCert.Add(authcertchk.QiMsgs[PTADCertCert3]);
                        }
                    }
                }



                // bStatus stays false only when the loop never ran. In that case qITest_2 is still
                // the GET_CERTIFICATE_0 result created at the start.
                if (bStatus)
                {
                    // At least ten ADC request packets must have been collected across all
                    // exchanges. For example, two exchanges yielding four packets each give eight,
                    // which fails.
                    if (qIMsgsGetCert.Count >= 10)
                    {
                        QIMsgElement qIMsgElement = null;
                        for (int index = 0; index < qIMsgsGetCert.Count; index++)
                        {
                            qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgsGetCert[index].iMsgElements, MsgDecodedEnum.Request);
                            if (qIMsgElement != null)
                            {
                                // Request values 0, 2 and 5, or 17 through 30, pass. For example,
                                // 20 passes, while 16 or 31 gives an Observation. Packets without
                                // a Request element are skipped.
                                if ((qIMsgElement.ParamValue == 0 || qIMsgElement.ParamValue == 2 || qIMsgElement.ParamValue == 5) ||
                                    (qIMsgElement.ParamValue > 16 && qIMsgElement.ParamValue < 31))
                                    qITest_3.UpdateTestResult(TestResult.PASS);
                                else
                                    qITest_3.UpdateTestResult(TestResult.Observation);

                                qITest_3.UpdateTestDesc(string.Format("Logged ADC packet with Request field value is: {0}, observed at {1}", qIMsgElement.ParamValue, StaticHelpers.FormatTime(qIMsgsGetCert[index].dStartTime)));
                            }
                        }
                        // Appends the total count of packets checked after the per-packet
                        // descriptions.
                        qITest_3.UpdateTestDesc(string.Format("Total number of ADC packets logged and validated from Certificate_Chain is: {0}", qIMsgsGetCert.Count));
                        testobj.AddTest(qITest_3);
                    }
                    else
                    {
                        qITest_3.UpdateTestResult(TestResult.FAIL);
                        qITest_3.UpdateTestDesc("Failed to receive atleast 10 PTx ADC data packet");
                        testobj.AddTest(qITest_3);
                    }

                }
                else
                {
                    qITest_2.UpdateTestResult(TestResult.FAIL);
                    qITest_2.UpdateTestDesc("Get_Certificate sequence was not initiated.");
                    testobj.AddTest(qITest_2);
                }
            }
            else
            {
                qITest_1.UpdateTestResult(TestResult.FAIL);
                qITest_1.UpdateTestDesc("BSUT could not enter into Power Trasfer phase..");
                testobj.AddTest(qITest_1);
            }
            return bFlag;
        }


        /// <summary>
        /// The wait for this test watches only for the ID header Q-factor response, with the value
        /// 3 passed alongside the list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusEleMents = new List<StatusMessageElement>();
            StatusMessageElement statusElementmsg = new StatusMessageElement(MsgType.IDHeaderQFactorResponse, false, 1, MsgDecodedEnum.SourceCapabilitiesAckError);
            statusElementmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            statusElementmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusEleMents.Add(statusElementmsg);
            return new StatusMessage(StatusEleMents, 3);
        }

        /// <summary>
        /// Validates the Get Certificate elements like offset, slot, length fields of GetcertificateMessage
        /// </summary>
        /// <param name="msgGetCert">AuthMsg referencing to GetcertificateMessage</param>
        /// <param name="testRes">QITestResult referencing to a QITestResult</param>
        public void validateGetCertElements(AuthMsg msgGetCert, QITestResult testRes)
        {


            QIMsgElement slot = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Slot_Number);
            QIMsgElement offset70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.OffsetGetCert);
            QIMsgElement offset98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Offset);
            QIMsgElement length70 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.LengthGetCert);
            QIMsgElement length98 = ObjComm.objhelper.GetQIdecodedElement(msgGetCert.msgElements, MsgDecodedEnum.Length);
            // Slot, both offsets and Length98 must be 0.
            if (slot?.ParamValue != 0)
            {
                testRes.UpdateTestDesc("Slot number was not updated as 0 Get_Certificate");
                testRes.UpdateTestResult(TestResult.FAIL);
            }

            if (offset70?.ParamValue != 0)
            {
                testRes.UpdateTestDesc("Offset70 was not updated as 0 in Get_Certificate");
                testRes.UpdateTestResult(TestResult.FAIL);
            }
            if (offset98?.ParamValue != 0)
            {
                testRes.UpdateTestDesc("Offset98 was not updated as 0 in Get_Certificate");
                testRes.UpdateTestResult(TestResult.FAIL);
            }
            if (length98?.ParamValue != 0)
            {
                testRes.UpdateTestDesc("Length98 was not updated as 0");
                testRes.UpdateTestResult(TestResult.FAIL);
            }
            // Length70 must be exactly 16. A value of 0 or 32 fails.
            if (length70?.ParamValue != 16)
            {
                testRes.UpdateTestDesc("Length70 was not updated as 16");
                testRes.UpdateTestResult(TestResult.FAIL);
            }
        }

        #region Abstract Methods Declaration
        /// <summary>
        /// No pre-execution work is done for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
        #endregion Abstract Methods Declaration
    }
}
