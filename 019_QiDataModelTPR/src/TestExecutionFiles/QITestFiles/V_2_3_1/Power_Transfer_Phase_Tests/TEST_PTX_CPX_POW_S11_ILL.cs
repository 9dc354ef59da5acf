/*
 * Drives one power-transfer-phase compliance subtest in which the tester sends a single illegal
 * packet to the PTx, then grades the captured traffic. ExecuteTestcase first calls
 * illegalPacketConfigurationBasedOnEnum, which picks the packet for the subtest number and fills
 * the shared fields: the illegal message type, its display name, the manufacturer code and the
 * expected payload values. The tester then sends the packet, and the captured messages are stored
 * in qIvalidationhelpers. ValidateTest and ValidateSubTest read those fields and messages back.
 * They check the Control Error packet, the illegal packet and its timing, t_terminate,
 * t_restart_after_illegal and VRECT. Configuration must run before AddStatusMsgs or validation.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case for the S11 illegal-packet family; which of the 28 packet variants is sent depends
    /// on the subtest number taken from the test case enum.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_ILL : TCExecutionAbstract
    {
        /// <summary>
        /// Runs the capture side of the test and always returns false; the verdict is produced
        /// later by ValidateTest from the messages stored here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // The service is started here and stopped at the end whether or not the test is
            // selected, so every start has a matching stop.
            ObjComm.Start_Service(testCase.TestId); 
            // An unselected test captures nothing, so qIvalidationhelpers gets no entry from this
            // run and ValidateTest takes its error branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Configuration has to come first: it sets illegalMsgType, illegalpktname and the
                // expected payload fields that AddStatusMsgs and ValidateSubTest read later in
                // this run.
                List<QiPacket> temp_qilist = illegalPacketConfigurationBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // Hands the configured packet list to the tester's timed packet loop before the
                // test case is started.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.None, temp_qilist);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Type1, SectionID.SECTION_S11, false, false, null,false,-1,true,0,false,false);
                
                // Prompts the user to engage the coil and then to change the configuration, in
                // that order, before waiting for traffic.
                ObjComm.Pol_UserInteractions(TestAction.Engage, CoilType.Type1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ChangeConfig, CoilType.Type1, true, true);
                // Waits for the expected messages with a three-minute limit; the status messages
                // built by AddStatusMsgs are what the user sees while the Control Error and
                // illegal packets are outstanding.
                ObjComm.waitforvalidMsgs(10,ObjComm.QITimingParameters._3_MinutesDelay,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // Stores the captured messages as one helper with no compliance subtest;
                // ValidateTest later reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.NONE, CoilType.Type1));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        /// <summary>
        /// Null until a configuration case matches; it is compared with lifted nullable equality,
        /// so a message never matches while this is null.
        /// </summary>
        private MsgType? illegalMsgType;
        /// <summary>
        /// Display name of the illegal packet, set from the enum description at the end of
        /// configuration and used in every result description.
        /// </summary>
        private string illegalpktname ;
       
        /// <summary>
        /// Set only by case 9 and checked only when the illegal packet is MsgID_ID, so it is stale
        /// or zero for other subtests.
        /// </summary>
        uint mancode ;

        /// <summary>
        /// Returns the value from ValidateSubTest when messages were captured; otherwise it marks
        /// the whole test as Error with a setup hint and returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated, even if the list holds more than
                // one entry.
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current TestResult back into UpdateTestResult
                // after the subtests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return ret;


        }

        /// <summary>
        /// Builds five sub-results and adds them to qITest in this order: Control Error, illegal
        /// packet, t_terminate, t_restart_after_illegal and VRECT. The Control Error time anchors
        /// the illegal packet search. The illegal packet anchors the later measurements. It returns
        /// false in every path, and an exception is logged after any sub-results already added have
        /// been kept.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                // The second constructor argument numbers the five sub-results 1 to 5 in the order
                // they are normally added.
                QITestResult qq_error = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult qq_illpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + illegalpktname + " packet",2);
                QITestResult tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true), 3);
                QITestResult trestart_illl = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal, true),4);
                QITestResult vrect = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.VRECT, true),5);



                #region CE Check

                // Looks for the power transfer phase in the captured phase control and then for a
                // Control Error packet inside it; if either is missing, temp_QIMsg_CE stays null.
                QIPhaseControl qIPhase =ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);
                QIMsg temp_QIMsg_CE = null;
                if (qIPhase != null)
                                    temp_QIMsg_CE = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.MsgID_Control_Error);
                // A found Control Error packet passes this check and records its packet index,
                // with its start time used as both the start and the end of the timing window.
                if (temp_QIMsg_CE != null)
                {
                    qq_error.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qq_error, temp_QIMsg_CE.GlobalPktIndex, temp_QIMsg_CE.dStartTime, temp_QIMsg_CE.dStartTime);
                }
                else
                {
                    qq_error.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run", -1);
                    qq_error.UpdateTestResult(TestResult.Error);
                }
                qITest.AddTest(qq_error,true);
                #endregion
        
                #region Illegal packet Check

                // The illegal packet is searched in two steps: first the configured type strictly
                // after the Control Error packet, then a fallback on the raw type value
                // 0x0F000002.
                QIMsg Illegal_pkt = null;
                if (temp_QIMsg_CE != null)
                {
                    // Only messages that start after the Control Error packet count, so packets of
                    // the same type sent earlier in the session are ignored.
                    List<QIMsg> testqimsgs = qIvalidationhelper.qIMsgs.Where(x => x.msgType == illegalMsgType && x.dStartTime > temp_QIMsg_CE.dStartTime).ToList();
                    Illegal_pkt = testqimsgs.FirstOrDefault();
                }
                // The fallback applies when no configured-type packet follows the Control Error
                // packet. Without a Control Error packet it searches the whole capture. List.Find
                // returns null when nothing matches.
                if (Illegal_pkt == null)
                {
                    if (temp_QIMsg_CE != null)
                        Illegal_pkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0x0F000002 && x.dStartTime > temp_QIMsg_CE.dStartTime);
                        else
                        Illegal_pkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0x0F000002);
                }
                if (Illegal_pkt != null)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qq_illpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                    if (temp_QIMsg_CE != null)
                    {
                        // Both bounds are exclusive and are offsets from the Control Error start.
                        // Example: CE at 10.0 gives limits 12.0 to 18.0, so a packet at 14.5
                        // passes and one at 11.0 or 18.0 is marked Error.
                        if (Illegal_pkt.dStartTime < temp_QIMsg_CE.dStartTime + 8 && Illegal_pkt.dStartTime > temp_QIMsg_CE.dStartTime + 2)
                            qq_illpkt.UpdateTestResult(TestResult.PASS);
                        else
                            qq_illpkt.UpdateTestResult(TestResult.Error);
                        // The description reports the observed time together with both limits, so
                        // a reader can see by how much the packet missed the window.
                        qq_illpkt.UpdateTestDesc(illegalpktname + " packet observed at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[" + StaticHelpers.FormatTime(temp_QIMsg_CE.dStartTime + 2) + "~" + StaticHelpers.FormatTime(temp_QIMsg_CE.dStartTime + 8) + "]");
                    }
                    // Payload checks run only when the packet found is the configured type; a
                    // packet found by the 0x0F000002 fallback skips them.
                    if (Illegal_pkt.msgType == illegalMsgType)
                    {
                        // For the identification subtest, the packet and the random manufacturer
                        // code chosen during configuration are both verified against the captured
                        // packet.
                        if (illegalMsgType == MsgType.MsgID_ID)
                        {
                            ObjComm.objhelper.VerifyIdentificationPacket(qq_illpkt, Illegal_pkt);
                            ObjComm.objhelper.VerifyManufacturerCode(qq_illpkt, mancode, Illegal_pkt);
                            
                        }

                        // Only subtests 2, 3, 4, 5, 7 and 8 set expectedDecodedEnum, so the
                        // decoded-payload check is limited to those cases.
                        if (expectedDecodedEnum != null)
                        {
                            QIMsgElement payloadElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, expectedDecodedEnum.Value);
                            int subtestID = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                           
                                bool ret1 = true;
                            if (payloadElement != null)
                            {
                                // Subtests 7 and 8 are the two general packets configured with
                                // expectedParamVal 2330273, so .Value always has a value here, and
                                // ValidateWpidPacket does the comparison.
                                if(subtestID==7 || subtestID == 8)
                                {
                                    ret1 = ObjComm.objhelper.ValidateWpidPacket(qq_illpkt, Illegal_pkt, payloadElement, expectedParamVal.Value);

                                }
                                else if (expectedParamVal != null)
                                {
                                    // For the other decoded cases, the decoded ParamValue is
                                    // compared with the configured value. Example: for subtest 3,
                                    // a decoded 0x30 gives the text "payload 0x30, expected 0x31";
                                    // a match drops the suffix.
                                    ret1 = payloadElement.ParamValue == expectedParamVal.Value;
                                    qq_illpkt.UpdateTestDesc(string.Format("Tester sent {0} payload 0x{1:X}{2} at {3}", illegalpktname, payloadElement.ParamValue, ret1 ? "" : string.Format(", expected 0x{0:X}", expectedParamVal.Value), StaticHelpers.FormatTime(Illegal_pkt.dStartTime)));
                                }
                            }
                            else
                            {
                                // A packet of the right type whose decoded payload element cannot
                                // be found is marked FAIL, naming the missing element.
                                qq_illpkt.UpdateTestResult(TestResult.FAIL);
                                qq_illpkt.UpdateTestDesc(string.Format("Tester sent {0} but missing payload {1:X}", illegalpktname, expectedDecodedEnum.Value));
                            }
                        }
                    }
                    // Collects every packet of the illegal type that arrives after the Control
                    // Error packet and before the first 0xFE2 message after it; the loop stops at
                    // that 0xFE2 message, so later packets are not counted.
                    List<QIMsg> tempillegalpkts = new List<QIMsg>();
                    // Reads from the first helper in the list rather than the qIvalidationhelper
                    // parameter; ValidateTest passes that same entry.
                    foreach (var item in qIvalidationhelpers[0].qIMsgs)
                    {
                        if (item.dStartTime > temp_QIMsg_CE.dStartTime)
                        {
                            if ((int)item.msgType != 0xFE2)
                            {
                                if (item.msgType == Illegal_pkt.msgType)
                                    tempillegalpkts.Add(item);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    if (tempillegalpkts.Count > 0)
                    {
                        // The later timing measurements start from the last illegal packet in the
                        // run, not the first. Example: three copies before the 0xFE2 message give
                        // "3 consecutive" and use the third copy.
                        Illegal_pkt = tempillegalpkts.Last();
                        if (tempillegalpkts.Count == 1)
                            qq_illpkt.UpdateTestDesc("Tester sent 1 " + illegalpktname +" packet");
                        else
                            qq_illpkt.UpdateTestDesc(string.Format("Tester sent {0} consecutive {1} packets", tempillegalpkts.Count, illegalpktname));
                    }
                    // Checks the spacing between the collected repeats; it is called even when the
                    // list is empty.
                    ObjComm.objhelper.ValidateConsecutivePacketTiming(qq_illpkt, tempillegalpkts);
                    qITest.AddTest(qq_illpkt,true);
                    #region t_terminate check
                    // The 0xFE2 message and the 0x1009 assertion message are both searched
                    // strictly after the last illegal packet, so earlier occurrences cannot anchor
                    // the measurements.
                    QIMsg EPT_pkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0xFE2 && x.dStartTime > Illegal_pkt.dStartTime);
                    AssersionMsg CoilVtgpkpk = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);
                    if (EPT_pkt != null)
                    {
                        // When the 0x1009 assertion message (held as CoilVtgpkpk) exists,
                        // t_terminate, t_restart_after_illegal and VRECT are anchored to it.
                        // Otherwise they are anchored to the 0xFE2 message. In both cases VRECT
                        // uses the first MsgID_SSP after the anchor.
                        if (CoilVtgpkpk != null)
                        {
                            QIMsg tempNextQimnacket = qIvalidationhelper.qIMsgs.Find(x=>x.msgType==MsgType.MsgID_SSP && x.dStartTime>CoilVtgpkpk.dStartTime);
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(tterminate, CoilVtgpkpk, Illegal_pkt, testCase.m_MeasurementObj);
                            ObjComm.objhelper.Validate_t_restart_after_illegal(trestart_illl, qIvalidationhelper, CoilVtgpkpk, out double illegaltime, testCase.m_MeasurementObj);
                            ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, vrect, tempNextQimnacket, out double vrectmax, CoilVtgpkpk, MsgType.MsgID_SSP, testCase.m_MeasurementObj, false, 19, 0.011);
                        }
                        else
                        {
                            QIMsg tempNextQimnacket = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MsgID_SSP && x.dStartTime > EPT_pkt.dStartTime);
                            ObjComm.objhelper.GetT_terminate(tterminate, EPT_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                            ObjComm.objhelper.Validate_t_restart_after_illegal(trestart_illl, qIvalidationhelper, EPT_pkt, out double illegaltime, testCase.m_MeasurementObj);
                            ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, vrect, tempNextQimnacket, out double vrectmax, EPT_pkt, MsgType.MsgID_SSP, testCase.m_MeasurementObj, false, 19, 0.011);
                        }

                        // Finds the last PTx MsgID_Cal1 message before the 0xFE2 message's index
                        // to measure how long the PTx took to detach.
                        QIMsg tempprev_ack = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MsgID_Cal1, MsgCategory.PTx, 0, EPT_pkt.iMsgInd);
                        // The subtraction is a nullable double, so with no earlier Cal1 message
                        // the comparison is false and the result is left alone. Example: Cal1 at 5
                        // and 0xFE2 at 70 give 65, over 60, which forces t_terminate to Error.
                        if(EPT_pkt.dStartTime- tempprev_ack?.dStartTime > 60)
                        {
                            tterminate.UpdateTestDesc("PTx failed to detach within 1min after CFG");
                            tterminate.UpdateTestResult(TestResult.Error);
                        }

                        // The three measurement results are added only after the detach check, so
                        // its override is part of what gets recorded.
                        qITest.AddTest(tterminate,true);                        
                        qITest.AddTest(trestart_illl,true);
                        qITest.AddTest(vrect,true);
                    }
                    else
                    {
                        // Without a 0xFE2 message after the illegal packet, t_terminate is a FAIL,
                        // while the two measurements that depend on it are Error because they
                        // cannot be taken.
                        tterminate.UpdateTestDesc("PTx failed to detach,unable to measure tterminate");
                        tterminate.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(tterminate,true);
                        trestart_illl.UpdateTestDesc("Unable to measure trestart_after_illegal as PTx did not remove the power signal");
                        trestart_illl.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(trestart_illl,true);
                        vrect.UpdateTestDesc("Unable to measure VRECT as PTx did not remove the power signal");
                        vrect.UpdateTestResult(TestResult.Error);
                        qITest.AddTest(vrect,true);
                    }
                    #endregion

                }
                else
                {
                    // With no illegal packet at all, only the three measurement results are
                    // recorded here, each as Error with its reason.
                    tterminate.UpdateTestResult(TestResult.Error);
                    tterminate.UpdateTestDesc("No Illegal packet found, unable to measure tterminate");
                    trestart_illl.UpdateTestResult(TestResult.Error);
                    trestart_illl.UpdateTestDesc("No Illegal packet found, unable to measure trestart_after_illegal");
                    vrect.UpdateTestResult(TestResult.Error);
                    vrect.UpdateTestDesc("No Illegal packet found, unable to measure VRECT");
                    qITest.AddTest(tterminate,true);
                    qITest.AddTest(trestart_illl,true);
                    qITest.AddTest(vrect, true);
                }
                #endregion

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, MethodBase.GetCurrentMethod().Name + e.Message);
            }
            return ret;

        }

        /// <summary>
        /// Builds the two status lines shown while waiting for messages: first the Control Error
        /// packet, then the configured illegal packet. It reads illegalMsgType.Value, so it needs
        /// configuration to have matched a case, or it throws InvalidOperationException.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            int sectionvalue = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);

            List<StatusMessageElement> list = new List<StatusMessageElement>() {
                new StatusMessageElement(MsgType.MsgID_Control_Error, false, 1, MsgDecodedEnum.NONE)
                {
                                strReceivedExpData="Tester establishes Communication with PTx.",
                                strNotreceivedExpData="Tester yet to establish Communication with PTx, please adjust the coil!"
                },
                new StatusMessageElement(illegalMsgType.Value, false, 2,   MsgDecodedEnum.NONE)
                {
                               strReceivedExpData="Tester sent " + illegalpktname + " data packet.",
                              strNotreceivedExpData="Tester yet to send " + illegalpktname + " data packet, please adjust the coil!"
                }                                             
                };
            // The second argument matches the two elements in the list.
            return new StatusMessage(list,2);
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always reports false; no check runs before validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

        /// <summary>
        /// Both expectations are cleared on every configuration and set only by the cases that have
        /// a decodable payload to verify.
        /// </summary>
        MsgDecodedEnum? expectedDecodedEnum = null;
        int? expectedParamVal = null;
        /// <summary>
        /// Maps subtest numbers 1 to 28 to a single illegal packet, sets the shared fields, and
        /// returns a list of at most one packet. An unknown number leaves the list empty and the
        /// type null. On an exception it logs and returns an empty list, so nothing is queued.
        /// </summary>
        List<QiPacket> illegalPacketConfigurationBasedOnEnum(int testCaseID)
        {
            List<QiPacket> qipacket = new List<QiPacket>();
             // Resetting the fields here keeps values from a previous subtest out of this run's
             // validation.
             illegalpktname = string.Empty;
            illegalMsgType = null;
            expectedDecodedEnum = null;
            expectedParamVal = null;
            try
            {
                QiPacket packet;
              
                switch (testCaseID)
                {
                    case 1:
                        illegalMsgType = MsgType.MsgID_SSP;
                        // Casting the enum through int to byte keeps only its low 8 bits as the
                        // packet header; every case builds its header this way with the same other
                        // arguments.
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> { 0xE2 };
                        // Each case sets PreambleCount to 0 before adding its packet.
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        break;

                    case 2:
                        illegalMsgType = MsgType.MsgID_EPPsharingmod;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> { 0x0A };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        // The expected value is the same number written in the payload byte, given
                        // in decimal here.
                        expectedParamVal = 10;
                        expectedDecodedEnum = MsgDecodedEnum.EPPsharingMode;
                        break;
                    case 3:
                        illegalMsgType = MsgType.MsgID_UPT;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> { 0x31 };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        expectedParamVal = 0x31;
                        expectedDecodedEnum = MsgDecodedEnum.ProprietaryIdentification;
                        break;
                    case 4:
                        illegalMsgType = MsgType.MsgID_PropSpecPktID;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        // Only the first payload byte is expected back as the decoded value; the
                        // second byte is not checked.
                        packet.payload = new List<byte> { 0x01, 0x0C };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        expectedParamVal = 0x01;
                        expectedDecodedEnum = MsgDecodedEnum.ProprietaryIdentification;
                        break;

                    case 5:
                        illegalMsgType = MsgType.MsgID_PropProtLastPkt;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        // Here the second payload byte is the one expected back as the decoded
                        // value.
                        packet.payload = new List<byte> { 0x00, 0x39 };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        expectedParamVal = 0x39;
                        expectedDecodedEnum = MsgDecodedEnum.ProprietaryIdentificationLastPacket;
                        break;
                    case 6:
                        illegalMsgType = MsgType.MsgID_Cal1;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        // No expected payload is set for this case, so validation checks only the
                        // type and timing.
                        packet.payload = new List<byte> { 0x0A,0x00,0x00,0x24,0x00 };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        break;
                    case 7:
                        illegalMsgType = MsgType.MsgID_GPP;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> { 0x23,0x8E,0xA1,0x53,0xC6 };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        // Cases 7 and 8 send the same payload and expect the same value;
                        // ValidateSubTest routes both through ValidateWpidPacket.
                        expectedParamVal = 2330273;
                        expectedDecodedEnum = MsgDecodedEnum.GeneralRequestIDfromPTx;
                      
                        break;
                    case 8:
                        illegalMsgType = MsgType.MsgID_GPP2;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> { 0x23, 0x8E, 0xA1, 0x53, 0xC6 };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        expectedParamVal = 2330273;
                        expectedDecodedEnum = MsgDecodedEnum.GeneralRequestIDfromPTx;
                       
                        break;
                    case 9:
                        illegalMsgType = MsgType.MsgID_ID;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> { 0x13 };
                        // A random code from 0x0001 to 0xFFFE is kept in mancode so validation can
                        // compare it with what was sent. Example: 0x1234 is added as 0x12 then
                        // 0x34, high byte first.
                        mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                        packet.payload.Add((byte)((mancode >> 8) & 0xFF));
                        packet.payload.Add((byte)((mancode >> 0) & 0xFF));
                        // Four random bytes follow the manufacturer code, giving a seven-byte
                        // payload.
                        packet.payload.AddRange(ObjComm.objhelper.getrandomData(4));
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        break;
                    case 10:
                        illegalMsgType = MsgType.MsgID_PropPower_Transfer;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        // The payload comes from UpdatePayload, and enableRandomPayload is set;
                        // every case built this way sets the same flag.
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(129));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;


                    case 11:
                        illegalMsgType = MsgType.MsgID_EPT;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        // This case and the next send fixed single-byte payloads with no expected
                        // values, so only type and timing are validated.
                        packet.payload = new List<byte> { 0x00 };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        break;
                    case 12:
                        illegalMsgType = MsgType.MsgID_PPT;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> { 0xFF };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        break;

                    case 13:
                        illegalMsgType = MsgType.MsgID_PwrStatica;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> ();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(22));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 14:
                        illegalMsgType = MsgType.MsgID_PwrStaticb;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(23));

                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 15:
                        illegalMsgType = MsgType.MsgID_PwrDynamice;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        // A fixed two-byte payload with no expected value.
                        packet.payload = new List<byte> { 0x10,0x10 };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        break;
                    case 16:
                        illegalMsgType = MsgType.MsgID_PwrDynamicf;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(38));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 17:
                        illegalMsgType = MsgType.MsgID_PwrDynamicg;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(39));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 18:
                        illegalMsgType = MsgType.MsgID_WPID;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        // A fixed three-byte payload; this case has no expected decoded value.
                        packet.payload = new List<byte> { 0x00,0x74,0x63 };
                        packet.PreambleCount = 0;
                        qipacket.Add(packet);
                        break;
                    case 19:
                        illegalMsgType = MsgType.MsgID_RPA;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> ();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(54));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 20:
                        illegalMsgType = MsgType.MsgID_RPP;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte> ();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(55));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 21:
                        illegalMsgType = MsgType.MsgID_PwrPropA;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(70));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 22:
                        illegalMsgType = MsgType.MsgID_PwrPropB;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(71));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 23:
                        illegalMsgType = MsgType.MsgID_PwrPropF;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(86));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 24:
                        illegalMsgType = MsgType.MsgID_PwrPropG;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(87));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 25:
                        illegalMsgType = MsgType.MsgID_PressurSource_Advertisement;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(102));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 26:
                        illegalMsgType = MsgType.MsgID_USB_Power_Transfer;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(103));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;

                    case 27:
                        illegalMsgType = MsgType.MsgID_DeviceLoadMismatch;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(118));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;
                    case 28:
                        illegalMsgType = MsgType.MsgID_Enclosed_Multi_Coils;
                        packet = new QiPacket(5, 0, (byte)(int)illegalMsgType, 0);
                        packet.payload = new List<byte>();
                        packet.payload.AddRange(ObjComm.objhelper.UpdatePayload(119));
                        packet.PreambleCount = 0;
                        packet.enableRandomPayload = true;
                        qipacket.Add(packet);
                        break;

                }
                // The display name is taken from the enum description even if no case matched;
                // every later description text uses it.
                illegalpktname = EnumHelper.GetEnumDescription(illegalMsgType, true);
                return qipacket;
            }
            catch (Exception e)
            {
                // Logs the method name and message; the empty list returned means the tester gets
                // no packet to send.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, MethodBase.GetCurrentMethod().Name + e.Message);
                return new List<QiPacket>();
            }
        }

    }
}
