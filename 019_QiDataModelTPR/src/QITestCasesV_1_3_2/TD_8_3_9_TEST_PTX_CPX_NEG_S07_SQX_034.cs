/*
 * Runs one tester-driven compliance case under subtest TD_8_3_9. In this case the tester sends a
 * TXProprietaryHeader packet, labelled WPID/hi, and the case then grades that packet and the DUT's
 * reply to it. ExecuteTestcase starts the tester service and sends this case's encoded payload. It
 * then prompts the operator to place the DUT and clear the gold coil, waits for the packet, and
 * stores the captured messages in a QIvalidationhelper. ValidateTest must run afterwards: it reads
 * the first stored helper and adds two subtest results to the case's result object, one for the
 * packet and one for the reply. AddStatusMsgs names the packet that the wait step watches for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using TelroTra;
using System.CodeDom;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase is never assigned inside this class, yet ExecuteTestcase and ValidateTest both
    /// dereference it, so it must be set before either of them is called.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_034 : iTestCase
    {
        #region private memmbers

        /// <summary>
        /// Tester communication object used for every send, prompt, wait, capture and decode below;
        /// the constructor fills it from QI_TesterCommCfg.GetTesterCommCfgObject().
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets: ExecuteTestcase appends one per selected run, and ValidateTest
        /// reads only index 0, so a capture from a second run is never graded.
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
        /// Starts with an empty capture list, so a ValidateTest call without a prior selected run
        /// sees Count 0 and reports NoResult.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_034()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        /// <summary>
        /// This function generates WPID/hi packet from tester.Ensure neither foreign object nor test ovject is present on the charging surface.
        /// Ensure tester is in online PLA mode.
        /// Ensure no other source of power or heat or signal is present inside the coil.
        /// Ensure there is no high background noise inside the coil.
        /// Ensure charging surface is free of formation defects e.g air bubbles.
        /// Ensure no two coils have similar part number.
        /// Use the default tester configuration for power transfer
        /// This function gathers QI messages.
        /// 1. Tester Send WPID/hi datagram 
        /// 2.ELoDUT MUST send ACK or ATN
        /// 3.ELoDUT MUST process WPID and ID packets and shall not forward WPID
        /// 4.ELoDUT MUST verify the CRC of WPID. The QSm of ELoDUT SHALL ignore the packet if invalid(no ACK or ATN).The ELoDUT MUST then terminate the power transfer phase by going into the Shutdown stage
        /// </summary>
        public bool ExecuteTestcase()
        {
            // status is never reassigned in this method; the outcome of the run is carried by the
            // captured messages, not by the return value.
            bool status = false;

            // The service is started on every call, selected or not, and the Stop_Service call
            // below runs in both cases as well.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Only a selected case sends the payload, prompts the operator and captures messages;
            // otherwise the capture list is left as it was.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The payload is produced by EnumDecodeV_1_3 from this case's enum entry and is
                // passed unchanged to StartTestCase_V_1_3.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_034, -1);
                // Starts subtest TD_8_3_9 on the gold coil in the power control section with that
                // payload; this call comes before the operator prompts.
                ObjComm.StartTestCase_V_1_3((int)ComplianceSubtestEnum.TD_8_3_9, CoilType.GoldCoil, SectionID.ComplianceTestingPowerControl, false, true, payload);
                // The operator is asked first to place the DUT and then to remove any object from
                // the gold coil.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.DUT, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveObject, CoilType.GoldCoil, true, true);
                // Waits using the one-minute timing parameter and ObjComm.iFWmsupdateCount, with
                // AddStatusMsgs naming the packet to watch for.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #region Validations
                // Takes the messages gathered so far into a helper tagged with TD_8_3_9 and the
                // gold coil; ValidateTest later grades this capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_3_9, CoilType.GoldCoil));
                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return status;
        }
        /// <summary>
        /// THis function validates the steps of TD_8_3_9 : Verify WPID Packet
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            // An empty list means nothing was captured, for example because the case was not
            // selected, so the result becomes NoResult with a hint to re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after the overload below has added
                // its subtests to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResult);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }
        /// <summary>
        /// Individual validation function.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Not reassigned below, so this overload returns false; the verdicts go into qITest
            // through AddTest.
            bool status = false;
            // Subtest 1 grades the tester's packet and subtest 2 grades the DUT's reply; both are
            // created up front but are added to qITest only in the branches below.
            QITestResult TD_8_3_9_QSPEED = new QITestResult("TD_8_3_9 : Verify WPID/hi packet", 1);
            QITestResult TD_8_3_9_QPING = new QITestResult("TD_8_3_9 : Verify the Response of WPID/hi packet", 2);
            try
            {
                QIMsg tx_Exid = null;
                // FindAll keeps capture order, so the loop below picks the earliest
                // TXProprietaryHeader that qualifies and stops there.
                List<QIMsg> QIlst = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.TXProprietaryHeader);
                foreach (var item in QIlst)
                {
                    var vendorID = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.ProprietaryVendorID);
                    var subHeader = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.ProprietarySubHeader);
                    // A packet counts only when both decoded values match the fixed pair; for
                    // example, one with the matching vendor ID but a different subheader is
                    // skipped, and the loop moves on.
                    if (vendorID.ParamValue == 0x239A61 && subHeader.ParamValue == 0x53C6)
                    {
                        // Looks back from the item's message index for an RXCfg message in the
                        // digital ping category; the item is accepted only if that lookup returns
                        // an RXCfg.
                        var prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.RXCfg, MsgCategory.DIGITALPING, 0, item.iMsgInd);
                        if (prevmsg != null && prevmsg.msgType == MsgType.RXCfg)
                        {
                            tx_Exid = item;
                            break;
                        } 
                    }
                }
                // If no packet qualified, the else branch adds a failed subtest 1 only, and
                // subtest 2 is never added.
                if (tx_Exid != null)
                {

                    TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent WPID/hi data packet at " + StaticHelpers.FormatTime(tx_Exid.dStartTime, Units.MILLI));
                    // Repeats the lookup made during the search; here it only picks which
                    // description line is written.
                    var QMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.RXCfg, MsgCategory.DIGITALPING, 0, tx_Exid.iMsgInd);
                    if (QMsg != null && QMsg.msgType == MsgType.RXCfg)
                        TD_8_3_9_QSPEED.UpdateTestDesc("WPID/hi data packet is sent next immediate to CFG/ep packet");
                    else
                        TD_8_3_9_QSPEED.UpdateTestDesc("WPID/hi data packet is not sent next immediate to CFG/ep packet");
                    // Links subtest 1 to the packet's global index and to its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_9_QSPEED, tx_Exid.GlobalPktIndex, tx_Exid.dStartTime, tx_Exid.dStopTime);
                    // Checks the type and both decoded values again: a match sets PASS and
                    // anything else sets FAIL, and both paths record the hex vendor ID, the time
                    // and the hex subheader.
                    if (tx_Exid != null && tx_Exid.msgType == MsgType.TXProprietaryHeader)
                    {
                        var vendorID = ObjComm.objhelper.GetQIdecodedElement(tx_Exid.iMsgElements, MsgDecodedEnum.ProprietaryVendorID);
                        var subHeader = ObjComm.objhelper.GetQIdecodedElement(tx_Exid.iMsgElements, MsgDecodedEnum.ProprietarySubHeader);
                        if (vendorID.ParamValue == 0x239A61 && subHeader.ParamValue == 0x53C6)
                        {
                            TD_8_3_9_QSPEED.UpdateTestResult(TestResult.PASS);
                            TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent WPID data packet is 0x" + vendorID.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(tx_Exid.dStartTime, Units.MILLI));
                            TD_8_3_9_QSPEED.UpdateTestDesc("Received WPID packet With CRC value 0x" + subHeader.ParamValue.ToString("X"));
                        }
                        else
                        {
                            TD_8_3_9_QSPEED.UpdateTestResult(TestResult.FAIL);
                            TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent WPID data packet is 0x" + vendorID.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(tx_Exid.dStartTime, Units.MILLI));
                            TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + subHeader.ParamValue.ToString("X"));
                        }

                    }
                    // Subtest 1 is added before the reply is examined, so it stays recorded even
                    // if the reply handling throws.
                    qITest.AddTest(TD_8_3_9_QSPEED, true);
                    if (tx_Exid != null)
                    {
                        // Finds the DUT's response to the chosen packet, matched by header field.
                        var nextmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, tx_Exid, MsgDecodedEnum.HeaderField);
                        if (nextmsg != null)
                        {
                            // A busy reply or an acknowledgement passes; an eopHeader or a
                            // negotiation response marks the subtest skipped; any other type
                            // fails.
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
                            TD_8_3_9_QPING.UpdateTestDesc("Response for WPID/hi packet is " + nextmsg.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_9_QPING, nextmsg.GlobalPktIndex, nextmsg.dStartTime, nextmsg.dStopTime);
                        }
                        else
                        {
                            // With no response at all, the subtest fails with a setup hint, and no
                            // index or timing is mapped.
                            TD_8_3_9_QPING.UpdateTestResult(TestResult.FAIL);
                            TD_8_3_9_QPING.UpdateTestDesc("No response was generated for WPID/hi packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        TD_8_3_9_QPING.UpdateTestDesc("Tester unable to send WPID/hi packet ,Verify the setup and rerun");
                        TD_8_3_9_QPING.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(TD_8_3_9_QPING, true);
                }
                else
                {
                    // Reached when no TXProprietaryHeader had both decoded values and a preceding
                    // RXCfg.
                    TD_8_3_9_QSPEED.UpdateTestDesc("Tester unable to send WPID/hi data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    TD_8_3_9_QSPEED.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(TD_8_3_9_QSPEED, true);

                }
            }
            catch (Exception ex)
            {

                // Any exception is logged with the test id and not rethrown; subtests already
                // added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return status;
        }
        /// <summary>
        /// Builds the one element the wait step tracks: a TXProprietaryHeader matched by header
        /// field, with the texts shown once it arrives and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            var elmnt = new StatusMessageElement(MsgType.TXProprietaryHeader, false, 1, MsgDecodedEnum.HeaderField);          
            elmnt.strReceivedExpData = "Tester sent WPID/hi data packet.";
            elmnt.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            list.Add(elmnt);

            return new StatusMessage(list, 1);
        }


    }
}
