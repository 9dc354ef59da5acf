/*
 * Runs a TD_8_3_9 compliance case in which the tester sends a TXProprietaryHeader1 packet,
 * labelled WPID/lo, and then grades that packet and the DUT's reply. ExecuteTestcase starts the
 * service and sends the encoded payload for this case. It then prompts the operator to place the
 * DUT and clear the gold coil, waits for the packet, and captures the messages into a
 * QIvalidationhelper. ValidateTest runs later on the first captured helper and records two
 * subtests: the packet, checked against fixed vendor ID and subheader values and for a preceding
 * RXCfg, and the reply type. AddStatusMsgs tells the wait step which packet type to watch for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using TelroTra;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Both testCase and ObjComm are dereferenced by every method below, and testCase is never set
    /// inside this class, so the caller must assign it first.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035 : iTestCase
    {

        #region private memmbers

        /// <summary>
        /// Shared by all steps: service control, sending, prompts, capture and decoding through
        /// objhelper; filled by the constructor.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one capture per selected run; ValidateTest grades only the first
        /// entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion
        #region public members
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
        #region constructors
        /// <summary>
        /// An empty capture list here lets ValidateTest report NoResult when no selected run has
        /// captured anything.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        /// <summary>
        /// THis function executes the steps of TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035 :Test PTx: WPID/lo packet
        /// </summary>
        public bool ExecuteTestcase()
        {
            // Never reassigned, so ExecuteTestcase returns false whether or not anything was
            // captured.
            bool status = false;

            // Started for every call; the Stop_Service call at the end also runs when the case is
            // not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Sending, prompting and capturing happen only for a selected case.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // This case's enum entry is encoded by EnumDecodeV_1_3 into the bytes that
                // StartTestCase_V_1_3 sends.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035, -1);
                ObjComm.StartTestCase_V_1_3((int)ComplianceSubtestEnum.TD_8_3_9, CoilType.GoldCoil, SectionID.ComplianceTestingPowerControl, false, true, payload);
                // The DUT is placed first and the gold coil is cleared second, both after the test
                // case has been started.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.DUT, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveObject, CoilType.GoldCoil, true, true);
                // Waits using the one-minute timing parameter and ObjComm.iFWmsupdateCount,
                // watching for the TXProprietaryHeader1 element from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #region Validations
                // The messages captured up to this point become the helper that ValidateTest
                // grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_3_9, CoilType.GoldCoil));
                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // No capture means the result is NoResult and a re-run hint is added, with no
            // subtests.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result object's own TestResult after the subtests have been
                // added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResult);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never reassigned, so the return value is false; the subtest verdicts go to qITest.
            bool status = false;
            // Subtest 1 covers the tester's packet and subtest 2 covers the DUT's reply; each is
            // added to qITest only in the branches below.
            QITestResult TD_8_3_9_QSPEED = new QITestResult("TD_8_3_9 : Verify WPID/lo packet", 1);
            QITestResult TD_8_3_9_QPING = new QITestResult("TD_8_3_9 : Verify the Response of WPID/lo packet", 2);
            try
            {
                QIMsg tx_Exid = null;
                // Only TXProprietaryHeader1 messages are candidates, in capture order, so the
                // first one that qualifies wins.
                List<QIMsg> QIlst = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.TXProprietaryHeader1);

                foreach (var item in QIlst)
                {
                    var vendorID = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.ProprietaryVendorID);
                    var subHeader = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.ProprietarySubHeader);
                    // Both decoded values must match the fixed pair before the RXCfg check is
                    // tried; a packet matching only one of them is passed over.
                    if (vendorID.ParamValue == 0x239A61 && subHeader.ParamValue == 0x53C6)
                    {
                        // Searches back from the item's index for an RXCfg in the digital ping
                        // category; finding one makes this item the chosen packet and ends the
                        // loop.
                        var prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.RXCfg, MsgCategory.DIGITALPING, 0, item.iMsgInd);
                        if (prevmsg != null && prevmsg.msgType == MsgType.RXCfg)
                        {
                            tx_Exid = item;
                            break;
                        }
                    }
                }
                // When nothing qualifies, only a failed subtest 1 is added in the else branch.
                if (tx_Exid != null)
                {

                    TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent WPID/lo data packet at " + StaticHelpers.FormatTime(tx_Exid.dStartTime, Units.MILLI));
                    // Same lookup as in the search loop, used here only to choose the description
                    // wording.
                    var QMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.RXCfg, MsgCategory.DIGITALPING, 0, tx_Exid.iMsgInd);
                    if (QMsg.msgType == MsgType.RXCfg)
                        TD_8_3_9_QSPEED.UpdateTestDesc("WPID/lo data packet is sent next immediate to CFG/ep packet");
                    else
                        TD_8_3_9_QSPEED.UpdateTestDesc("WPID/lo data packet is not sent next immediate to CFG/ep packet");
                    // Attaches the packet's global index and its start and stop times to subtest
                    // 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_9_QSPEED, tx_Exid.GlobalPktIndex, tx_Exid.dStartTime, tx_Exid.dStopTime);
                    // The type and decoded values are checked again to set PASS or FAIL, and both
                    // paths add the hex vendor ID, the time and the hex subheader to the
                    // description.
                    if (tx_Exid != null && tx_Exid.msgType == MsgType.TXProprietaryHeader1)
                    {
                        var vendorID = ObjComm.objhelper.GetQIdecodedElement(tx_Exid.iMsgElements, MsgDecodedEnum.ProprietaryVendorID);
                        var subHeader = ObjComm.objhelper.GetQIdecodedElement(tx_Exid.iMsgElements, MsgDecodedEnum.ProprietarySubHeader);
                        if (vendorID.ParamValue == 0x239A61 && subHeader.ParamValue == 0x53C6)
                        {
                            TD_8_3_9_QSPEED.UpdateTestResult(TestResult.PASS);
                            TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent WPID data packet is 0x" + vendorID.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(tx_Exid.dStartTime, Units.MILLI));
                            TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent WPID packet with CRC value 0x" + subHeader.ParamValue.ToString("X"));
                        }
                        else
                        {
                            TD_8_3_9_QSPEED.UpdateTestResult(TestResult.FAIL);
                            TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent WPID data packet is 0x" + vendorID.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(tx_Exid.dStartTime, Units.MILLI));
                            TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + subHeader.ParamValue.ToString("X"));
                        }
                    }
                    // Subtest 1 is recorded before the reply lookup, so it survives an exception
                    // in the steps below.
                    qITest.AddTest(TD_8_3_9_QSPEED, true);
                    if (tx_Exid != null)
                    {
                        // Looks up the DUT's response to the chosen packet by header field.
                        var nextmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, tx_Exid, MsgDecodedEnum.HeaderField);
                        if (nextmsg != null)
                        {
                            // A busy reply or an acknowledgement passes, an eopHeader or a
                            // negotiation response is marked skipped, and any other type fails;
                            // the reply type is written to the description.
                            if (nextmsg.msgType == MsgType.BusyHeader || nextmsg.msgType == MsgType.RXAcknowledgement)
                            {
                                TD_8_3_9_QPING.UpdateTestResult(TestResult.PASS);
                            }
                            else if (nextmsg.msgType == MsgType.eopHeader || nextmsg.msgType == MsgType.RXNegotiationResponse)
                            {
                                TD_8_3_9_QPING.UpdateTestResult(TestResult.SKIPPED);
                            }
                            else
                            {
                                TD_8_3_9_QPING.UpdateTestResult(TestResult.FAIL);
                            }
                            TD_8_3_9_QPING.UpdateTestDesc("Response for WPID/lo packet is " + nextmsg.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_9_QPING, nextmsg.GlobalPktIndex, nextmsg.dStartTime, nextmsg.dStopTime);
                        }
                        else
                        {
                            // A missing reply fails subtest 2, and no index or timing is mapped.
                            TD_8_3_9_QPING.UpdateTestResult(TestResult.FAIL);
                            TD_8_3_9_QPING.UpdateTestDesc("No response was generated for WPID/lo packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        TD_8_3_9_QPING.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                        TD_8_3_9_QPING.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(TD_8_3_9_QPING, true);
                }
                else
                {
                    // Reached when no TXProprietaryHeader1 carried both values after an RXCfg.
                    TD_8_3_9_QSPEED.UpdateTestDesc("Tester unable to send WPID/lo data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    TD_8_3_9_QSPEED.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(TD_8_3_9_QSPEED, true);

                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and are not rethrown, so subtests added
                // before the failure are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + ex);
            }
            return status;
        }
        /// <summary>
        /// One TXProprietaryHeader1 element matched by header field, with the messages shown once
        /// it is received and while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            var elmnt = new StatusMessageElement(MsgType.TXProprietaryHeader1, false, 1, MsgDecodedEnum.HeaderField);          
            elmnt.strReceivedExpData = "Tester sent WPID/lo data packet.";
            elmnt.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            list.Add(elmnt);

            return new StatusMessage(list, 1);
        }
    }
}
