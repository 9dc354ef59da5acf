/*
 * Runs MPP case 8 on the TX2 coil and then checks the capture in seven subtests that form one
 * chain: ID packet version, XID packet, operating frequency before the XID, the MPP demod FSK
 * pattern, SRQ/freqsel with its ACK, SRQ/en with its ACK plus the EPT packet in power transfer,
 * and the operating frequency after the EPT. Each step runs only if the previous one found its
 * packet. The first missing or bad item records ERROR or Fail on the subtest at that point, and
 * later subtests are never added. ExecuteTestcase must run before ValidateTest, and the two share
 * the _qivalidation list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using static AppFrameWork.StaticHelpers;
namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_13_MPP_PTX_CPX_NEG_FREQ_SEL : iTestCase
    {
        /// <summary>
        /// Set once in the constructor; the same object drives the capture and supplies
        /// obj_MPPhelper for every lookup during validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Gains one entry per selected ExecuteTestcase run; ValidateTest reads only index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #region - public Variables - 

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        #endregion
        public TD_1_11_13_MPP_PTX_CPX_NEG_FREQ_SEL()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty so ValidateTest can tell that no capture took place.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Runs before the selection check, so the Stop_Service call at the end pairs with it
            // in both paths.
            ObjComm.Start_Service(testCase.TestId);
            // Unselected cases add no helper, which sends ValidateTest to its Comp_ERROR branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TX2;
                // Case number 8 on TX2 in the negotiation phase; the two true flags are passed as
                // they stand.
                ObjComm.startTestCase_MPP(8, coilType, MPP_TestCase_Phase.Phase_negotiaion, true, true);
                // Removal comes first, so the placement on coilType that follows starts the
                // sequence the capture records.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Object, CoilType.None);
                ObjComm.Pol_UserInteractions(TestAction.Place_Object, coilType);
                // Waits using the firmware message update count taken now as the baseline, with an
                // empty status message.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The snapshot is tagged ElectricalValidation together with the coil, and it also
                // carries the firmware assertion messages that the frequency checks search.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ElectricalValidation, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);


            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            // Zero captured snapshots leads to Comp_ERROR with a rerun hint, and no subtests are
            // added.
            if (_qivalidation.Count > 0)
            {


                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own aggregate result once ValidateSubtest has
                // added its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);




            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Comp_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }


            return ret;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {


                // All seven subtests are created up front with ids 1 to 7, but each is added to
                // testobj only when its branch is reached.
                QITestResult subTest1 = new QITestResult("TD_1_11_13 : Verify ID Packet Major & Minor version", 1);
                QITestResult subTest2 = new QITestResult("TD_1_11_13 : Verify XID Packet Selctor,restricted & Frequency", 2);
                QITestResult subTest3 = new QITestResult("TD_1_11_13 : Verify Fop1 range", 3);
                QITestResult subTest4 = new QITestResult("TD_1_11_13 : Verify MPP ACK response", 4);
                QITestResult subTest5 = new QITestResult("TD_1_11_13 :Verify SRQ/freqsel & Verify ACK respone, ", 5);
                QITestResult subTest6 = new QITestResult("TD_1_11_13 :SRQ/en & EPT/re packet", 6);
                QITestResult subTest7 = new QITestResult("TD_1_11_13 :Verify Fop2 range", 7);

                // Despite its name, NegPhase is the Identification and Configuration phase
                // containing an Identification message, found from index 0; its index later bounds
                // the search for the communications phase.
                QIPhaseControl NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification);

                if (NegPhase != null)
                {
                    QIMsg Msg_ID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegPhase.qIMsgs, MsgType.Identification);//Identification Packet
                    if (Msg_ID != null)
                    {
                        // Expects version 2.0; the helper writes pass or fail into subTest1.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subTest1, Msg_ID, majorVer: 2, minorVer: 0);
                        testobj.AddTest(subTest1);

                        QIMsg Msg_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.msgDes_PtxSupDevFormats);//Extended Identification Packet
                        if (Msg_XID != null)
                        {
                            // The helper checks the XID against the value 254 as given and records
                            // the outcome in subTest2.
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subTest2, Msg_XID, 254);
                            testobj.AddTest(subTest2);


                            // Find returns the first match in list order: a FreqAssert assertion
                            // whose description lacks "Depth" and whose index comes before the
                            // XID. The int casts let the assertion's type be compared with
                            // MsgType.
                            AssersionMsg Msg_Operatingfreq = QIPktData.FWassersionMsgs.Find(x =>
                                    (int)x.msgType == (int)MsgType.FreqAssert &&
                                    x.MsgDesc.Contains("Depth") == false && x.iMsgInd < Msg_XID.iMsgInd);
                            if (Msg_Operatingfreq != null)
                            {
                                // The inclusive window is 128 kHz ±5% (128 × 0.95 = 121.6, 128 ×
                                // 1.05 = 134.4); for example, 127.9 passes and 134.5 goes to the
                                // Fail branch.
                                if (Msg_Operatingfreq.F_operatingFreq_kHz >= 121.6 && Msg_Operatingfreq.F_operatingFreq_kHz <= 134.4)
                                {
                                    subTest3.UpdateTestResult(TestResult.Comp_Pass);
                                    // This timestamp is formatted in milliseconds, while the later
                                    // packet messages use microseconds.
                                    subTest3.UpdateTestDesc(String.Format("Measured  Operating Frequency is {0}kHz at {1}",
                                        Msg_Operatingfreq.F_operatingFreq_kHz, StaticHelpers.FormatTime(Msg_Operatingfreq.dStartTime, Units.MILLI)), -1);
                                    testobj.AddTest(subTest3);

                                    /*Send Mpp Demod Pattern*/
                                    QIMsg Negtioationmsg = ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhase.qIMsgs, MsgType.Mpp_Demod_FSK_Bits);



                                    // Null means no Mpp_Demod_FSK_Bits response was found in the
                                    // ID and Configuration messages; subTest4 gets ERROR and
                                    // nothing further is checked.
                                    if (Negtioationmsg != null)//Send MPP Demod Pattern 
                                    {
                                        // The search starts at NegPhase.index, so it looks for a
                                        // communications phase at or after the ID and
                                        // Configuration phase.
                                        QIPhaseControl commPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Phase_Communications,
                                            NegPhase.index, 0, MsgType.FreqSelect);

                                        if (commPhase != null)
                                        {
                                            // Takes the last EndNegotiation message with reason
                                            // code 240; this is the packet that the subtest texts
                                            // call SRQ/freqsel.
                                            QIMsg SRQ_Fsel_msg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(commPhase.qIMsgs, MsgType.EndNegotiation, MsgDecodedEnum.msgDes_ReasonCode, 240);

                                            if (SRQ_Fsel_msg != null)
                                            {
                                                // If the packet has no FreqSel element, FreqIndex is
                                                // null, the next line throws, and the catch logs it
                                                // with no further subtests added.
                                                QIMsgElement FreqIndex = SRQ_Fsel_msg.iMsgElements.GetMsgElement(MsgDecodedEnum.msgdec_FreqSel);
                                                // The descriptions treat a value of 1 as 360 kHz;
                                                // any other value marks subTest4 as Fail and stops
                                                // the chain.
                                                if (FreqIndex.ParamValue == 1)
                                                {
                                                    // subTest4 passes without a description; the
                                                    // SRQ/freqsel details go into subTest5 instead.
                                                    subTest4.UpdateTestResult(TestResult.Comp_Pass);
                                                    testobj.AddTest(subTest4);
                                                    // Attaches the SRQ/freqsel packet and its
                                                    // microsecond timestamp to subTest5; the result
                                                    // itself is set only once the response is known.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest5, SRQ_Fsel_msg, "Tester sent SRQ/freqsel set to 360khz  at " +
                                                             StaticHelpers.FormatTime(SRQ_Fsel_msg.dStartTime, Units.MICRO));

                                                    // Looks for the PTx reply that follows SRQ_Fsel_msg,
                                                    // decoded by its response code.
                                                    QIMsg AckRespDemod = ObjComm.obj_MPPhelper.GetQImessageResponse(commPhase.qIMsgs, SRQ_Fsel_msg,
                                         MsgDecodedEnum.eResponseCode);

                                                    if (AckRespDemod != null)
                                                    {
                                                        // Any reply other than ACK sends the case to the
                                                        // ERROR branch below, and the SRQ/en checks do not
                                                        // run.
                                                        if (AckRespDemod.msgType == MsgType.ACK)
                                                        {
                                                            subTest5.UpdateTestResult(TestResult.Comp_Pass);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest5, AckRespDemod, String.Format(
                                                                     "PTx sent {0} at {1}", AckRespDemod.msgType, StaticHelpers.FormatTime(AckRespDemod.dStartTime, Units.MICRO)));

                                                            testobj.AddTest(subTest5);


                                                            /*Verify SRQ/En SENT or Not*/
                                                            QIMsg SRQEn_msg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(commPhase.qIMsgs, MsgType.EndNegotiation, MsgDecodedEnum.msgDes_ReasonCode);

                                                            // This search for the last EndNegotiation packet
                                                            // omits the 240 reason-code value used for
                                                            // SRQ/freqsel.
                                                            if (SRQEn_msg != null)
                                                            {
                                                                QIMsg AckResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(commPhase.qIMsgs, SRQEn_msg,
                                                                MsgDecodedEnum.eResponseCode);

                                                                if (AckResponse != null)
                                                                {
                                                                    // Only an ACK passes; any other reply type records
                                                                    // ERROR with a description.
                                                                    if (AckResponse.msgType == MsgType.ACK)
                                                                        subTest6.UpdateTestResult(TestResult.Comp_Pass);
                                                                    else
                                                                    {
                                                                        subTest6.UpdateTestResult(TestResult.Comp_ERROR);
                                                                        subTest6.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg Packet packet", -1);
                                                                    }

                                                                    testobj.AddTest(subTest6);
                                                                }
                                                                else
                                                                {
                                                                    subTest6.UpdateTestResult(TestResult.Comp_ERROR);
                                                                    subTest6.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg packet", -1);
                                                                    testobj.AddTest(subTest6);
                                                                }

                                                                // Searched from index 0, independent of where the
                                                                // communications phase was found; it must contain an
                                                                // End_Power_Transfer message.
                                                                QIPhaseControl PowerTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);
                                                                if (PowerTransferPhase != null)
                                                                {
                                                                    // In C#, a literal with leading zeros such as 0012
                                                                    // is plain decimal 12, because the language has no
                                                                    // octal literals.
                                                                    QIMsg EPT_Rep = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PowerTransferPhase.qIMsgs, MsgType.End_Power_Transfer,
                                                                     MsgDecodedEnum.msgdec_unknown, 0012);
                                                                    if (EPT_Rep != null)
                                                                    {
                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest6, EPT_Rep,
                                                                            String.Format("Tester sent {0} packet at {1}", EPT_Rep.msgType, StaticHelpers.FormatTime(EPT_Rep.dStartTime, Units.MICRO)));
                                                                        subTest6.UpdateTestResult(TestResult.Comp_Pass);
                                                                        testobj.AddTest(subTest6);

                                                                        // Takes the first FreqAssert assertion after the EPT
                                                                        // packet whose description lacks "Depth", in list
                                                                        // order.
                                                                        AssersionMsg ptxOperatingFreq = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > EPT_Rep.iMsgInd &&
                                                                            (int)x.msgType == (int)MsgType.FreqAssert && x.MsgDesc.Contains("Depth") == false);
                                                                        if (ptxOperatingFreq != null)
                                                                        {
                                                                            // The inclusive window is 360 kHz ±5% (360 × 0.95 =
                                                                            // 342, 360 × 1.05 = 378); 355.2 passes and 380
                                                                            // fails. Out of range is Fail, not ERROR.
                                                                            subTest7.UpdateTestResult(ptxOperatingFreq.F_operatingFreq_kHz >= 342 && ptxOperatingFreq.F_operatingFreq_kHz <= 378 ?
                                                                                TestResult.Comp_Pass : TestResult.Comp_Fail);
                                                                            // The "###.##" format keeps up to two decimals with
                                                                            // no padding, so 355.249 shows as 355.25 and 360
                                                                            // shows as 360.
                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest7, ptxOperatingFreq,
                                                                            String.Format("Measured Tester Operating frequency is {0} KHz", ptxOperatingFreq.F_operatingFreq_kHz.ToString("###.##")));
                                                                            testobj.AddTest(subTest7);


                                                                        }
                                                                        else
                                                                        {
                                                                            // When no frequency reading follows the EPT,
                                                                            // subTest7 is marked Fail rather than ERROR.
                                                                            subTest7.UpdateTestResult(TestResult.Comp_Fail);
                                                                            subTest7.UpdateTestDesc("FOP2 frequency data was not found", -1);
                                                                            testobj.AddTest(subTest7);

                                                                        }

                                                                    }
                                                                    else
                                                                    {
                                                                        // A missing EPT packet marks subTest6 Fail, and
                                                                        // subTest7 is never added.
                                                                        subTest6.UpdateTestResult(TestResult.Comp_Fail);
                                                                        subTest6.UpdateTestDesc("EPT/rep packet was not found", -1);
                                                                        testobj.AddTest(subTest6);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // With no power transfer phase, subTest6 gets ERROR
                                                                    // and the Fop2 check never runs.
                                                                    subTest6.UpdateTestResult(TestResult.Comp_ERROR);
                                                                    subTest6.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun", -1);
                                                                    testobj.AddTest(subTest6);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Without an SRQ/en packet the chain ends at
                                                                // subTest6.
                                                                subTest6.UpdateTestResult(TestResult.Comp_ERROR);
                                                                subTest6.UpdateTestDesc("SRQ/EndNeg Packet was not found, verify setup and rerun", -1);
                                                                testobj.AddTest(subTest6);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A reply that is not an ACK leaves subTest5 at
                                                            // ERROR, and subtests 6 and 7 are never added.
                                                            subTest5.UpdateTestResult(TestResult.Comp_ERROR);
                                                            subTest5.UpdateTestDesc("PTx failed to respond ACK for SRQ/Freqsel packet", -1);
                                                            testobj.AddTest(subTest5);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No reply at all to SRQ/freqsel also gives ERROR on
                                                        // subTest5.
                                                        subTest5.UpdateTestResult(TestResult.Comp_ERROR);
                                                        subTest5.UpdateTestDesc("PTX failed to respond  for SRQ/Freqsel packet", -1);
                                                        testobj.AddTest(subTest5);

                                                    }

                                                }
                                                else
                                                {
                                                    // Reached when the FreqSel element holds a value
                                                    // other than 1.
                                                    subTest4.UpdateTestResult(TestResult.Comp_Fail);
                                                    subTest4.UpdateTestDesc("Preferred frequency not set to 360khz in SRQ/freqsel packet", -1);
                                                    testobj.AddTest(subTest4);
                                                }

                                            }
                                            else
                                            {

                                                // Here subTest5 carries the error, and subTest4 is
                                                // never added.
                                                subTest5.UpdateTestResult(TestResult.Comp_ERROR);
                                                subTest5.UpdateTestDesc("SRQ/FreqSelection packet is not found", -1);
                                                testobj.AddTest(subTest5);
                                            }
                                        }
                                        else
                                        {
                                            // Reached when no communications phase with FreqSelect
                                            // exists at or after the ID and Configuration phase
                                            // index.
                                            subTest5.UpdateTestResult(TestResult.Comp_ERROR);
                                            subTest5.UpdateTestDesc("Negotiation phase is not found, Verify the setup & rerun ", -1);
                                            testobj.AddTest(subTest5);
                                        }

                                    }
                                    else
                                    {
                                        // Without the demod FSK pattern, subTest4 records ERROR
                                        // and no communications-phase checks run.
                                        subTest4.UpdateTestResult(TestResult.Comp_ERROR);
                                        subTest4.UpdateTestDesc("PTx failed to send MPP FSK Pattern", -1);
                                        testobj.AddTest(subTest4);
                                    }
                                }
                                else
                                {
                                    // A reading outside the 121.6 to 134.4 kHz window marks
                                    // subTest3 as Fail and stops the chain.
                                    subTest3.UpdateTestResult(TestResult.Comp_Fail);
                                    subTest3.UpdateTestDesc("Operating Frequency was not in expected range", -1);
                                    testobj.AddTest(subTest3);
                                }
                            }
                            else
                            {
                                // When no pre-XID frequency reading is found, subTest3 is marked
                                // Fail rather than ERROR.
                                subTest3.UpdateTestResult(TestResult.Comp_Fail);
                                subTest3.UpdateTestDesc("FOP frequency data was not found ", -1);
                                testobj.AddTest(subTest3);
                            }

                        }
                        else
                        {
                            // Without the XID, subTest2 gets ERROR and the frequency checks are
                            // skipped.
                            subTest2.UpdateTestResult(TestResult.Comp_ERROR);
                            subTest2.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun", -1);
                            testobj.AddTest(subTest2);
                        }


                    }
                    else
                    {
                        // Reached when the phase exists but contains no Identification message;
                        // subTest1 gets ERROR and nothing further is checked.
                        subTest1.UpdateTestResult(TestResult.Comp_ERROR);
                        subTest1.UpdateTestDesc("Identification and Configuration Phase not found, verify setup and rerun", -1);
                        testobj.AddTest(subTest1);
                    }
                }
                else
                {
                    subTest1.UpdateTestResult(TestResult.Comp_ERROR);
                    subTest1.UpdateTestDesc("Identification and Configuration Phase not found, verify setup and rerun", -1);
                    testobj.AddTest(subTest1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a missing FreqSel element, are logged with the test id;
                // subtests added before the throw remain in the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return ret;
        }


    }
}
