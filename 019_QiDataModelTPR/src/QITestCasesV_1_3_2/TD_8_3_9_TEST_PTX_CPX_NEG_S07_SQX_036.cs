/*
 * Runs a TD_8_3_9 compliance case in which the tester sends a Proprietary_0x58 packet, labelled
 * Proprietary/5, and checks how the DUT answers it. ExecuteTestcase builds the payload itself: the
 * message type byte followed by the bytes from objhelper.UpdatePayload. It then starts the case,
 * prompts the operator, waits, and captures the messages into a QIvalidationhelper. ValidateTest,
 * called afterwards, grades only the first capture. The packet subtest passes as soon as a
 * Proprietary_0x58 with a preceding RXCfg is found, with no decoded-value check. The reply subtest
 * passes only on an acknowledgement.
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
    /// testCase must be assigned by the caller before ExecuteTestcase or ValidateTest, since
    /// neither method sets it and both read it.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_036 : iTestCase
    {
        #region private memmbers

        /// <summary>
        /// Used for every tester step and every decode below; the constructor takes it from
        /// QI_TesterCommCfg.GetTesterCommCfgObject().
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Appended once per selected run; only index 0 is ever graded.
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
        /// Begins with an empty capture list so that ValidateTest can detect that no run has
        /// captured anything.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_036()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        /// <summary>
        /// This function generates Proprietary/5 packet from tester.Ensure neither foreign object nor test ovject is present on the charging surface.
        /// Ensure tester is in online PLA mode.
        /// Ensure no other source of power or heat or signal is present inside the coil.
        /// Ensure there is no high background noise inside the coil.
        /// Ensure charging surface is free of formation defects e.g air bubbles.
        /// Ensure no two coils have similar part number.
        /// Use the default tester configuration for power transfer
        /// This function gathers QI messages.
        /// </summary>
        public bool ExecuteTestcase()
        {
            // Never reassigned, so the method returns false in every case.
            bool status = false;

            // Start_Service and the closing Stop_Service bracket every call, including calls for
            // an unselected case.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload starts with the Proprietary_0x58 message type as one byte, and the
                // bytes returned by UpdatePayload for that same type are appended after it.
                List<byte> payload = new List<byte>() { (byte)MsgType.Proprietary_0x58 };
                payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.Proprietary_0x58));
                // Starts subtest TD_8_3_9 on the gold coil in the power control section with this
                // payload, before the operator prompts.
                ObjComm.StartTestCase_V_1_3((int)ComplianceSubtestEnum.TD_8_3_9, CoilType.GoldCoil, SectionID.ComplianceTestingPowerControl, false, true, payload);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.DUT, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveObject, CoilType.GoldCoil, true, true);
                // Waits using the one-minute timing parameter and ObjComm.iFWmsupdateCount,
                // watching for the Proprietary_0x58 element from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #region Validations
                // The captured messages are stored for ValidateTest, which grades them later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_3_9, CoilType.GoldCoil));
                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // An empty list yields NoResult and a re-run hint, and no subtests are added.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current TestResult once the subtests have been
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
            bool status = false;
            // Subtest 1 is for the tester's packet and subtest 2 is for the DUT's reply.
            QITestResult TD_8_3_9_QSPEED = new QITestResult("TD_8_3_9 : Verify Proprietary/5 packet", 1);
            QITestResult TD_8_3_9_QPING = new QITestResult("TD_8_3_9 : Verify the Response of Proprietary/5 packet", 2);
            try
            {
                QIMsg tx_Exid = null;
                // Every captured Proprietary_0x58, in capture order; unlike the header-based
                // cases, no vendor ID or subheader is decoded.
                List<QIMsg> QIlst = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Proprietary_0x58);

                foreach (var item in QIlst)
                {
                    // Despite its name, Nextmsg is the RXCfg found by searching back from the
                    // item's index; the first item that has one becomes the chosen packet.
                    var Nextmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.RXCfg, MsgCategory.DIGITALPING, 0, item.iMsgInd);
                    if (Nextmsg != null && Nextmsg.msgType == MsgType.RXCfg)
                    {
                        tx_Exid = item;
                        break;
                    }
                }
                if (tx_Exid != null)
                {
                    // Finding a qualifying packet is enough for subtest 1 to pass.
                    TD_8_3_9_QSPEED.UpdateTestResult(TestResult.PASS);
                    TD_8_3_9_QSPEED.UpdateTestDesc("Tester sent Proprietary/5 data packet at " + StaticHelpers.FormatTime(tx_Exid.dStartTime, Units.MILLI));
                    // Repeats the search loop's lookup, here only to choose the description text.
                    var QMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.RXCfg, MsgCategory.DIGITALPING, 0, tx_Exid.iMsgInd);
                    if (QMsg.msgType == MsgType.RXCfg)
                        TD_8_3_9_QSPEED.UpdateTestDesc("Proprietary/5 data packet is sent next immediate to CFG/ep packet");
                    else
                        TD_8_3_9_QSPEED.UpdateTestDesc("Proprietary/5 data packet is not sent next immediate to CFG/ep packet");
                    // Records the packet's global index and its start and stop times on subtest 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_9_QSPEED, tx_Exid.GlobalPktIndex, tx_Exid.dStartTime, tx_Exid.dStopTime);

                    // Added before the reply is examined, so subtest 1 is kept even if a later
                    // step throws.
                    qITest.AddTest(TD_8_3_9_QSPEED, true);
                    if (tx_Exid != null)
                    {
                        // Finds the DUT's response to the chosen packet, matched by header field.
                        var nextmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, tx_Exid, MsgDecodedEnum.HeaderField);
                        if (nextmsg != null)
                        {
                            // Only an acknowledgement passes; a busy reply, a negotiation response
                            // or an eopHeader is skipped, and any other type fails.
                            if (nextmsg.msgType == MsgType.RXAcknowledgement)
                            {
                                TD_8_3_9_QPING.UpdateTestResult(TestResult.PASS);
                            }
                           else if (nextmsg.msgType == MsgType.BusyHeader || nextmsg.msgType == MsgType.RXNegotiationResponse || nextmsg.msgType == MsgType.eopHeader)
                            {
                                TD_8_3_9_QPING.UpdateTestResult(TestResult.SKIPPED);
                            }                            
                            else
                            {
                                TD_8_3_9_QPING.UpdateTestResult(TestResult.FAIL);
                            }
                            TD_8_3_9_QPING.UpdateTestDesc("Response for Proprietary/5 packet is " + nextmsg.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_9_QPING, nextmsg.GlobalPktIndex, nextmsg.dStartTime, nextmsg.dStopTime);
                        }
                        else
                        {
                            // No reply at all fails subtest 2 with a setup hint, and no timing is
                            // mapped.
                            TD_8_3_9_QPING.UpdateTestResult(TestResult.FAIL);
                            TD_8_3_9_QPING.UpdateTestDesc("No response was generated for Proprietary/5 packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        TD_8_3_9_QPING.UpdateTestDesc("Tester unable to send Proprietary/5 packet ,Verify the setup and rerun");
                        TD_8_3_9_QPING.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(TD_8_3_9_QPING, true);
                }
                else
                {
                    // Reached when no Proprietary_0x58 was found after an RXCfg; only subtest 1 is
                    // added, and it fails.
                    TD_8_3_9_QSPEED.UpdateTestDesc("Tester unable to send Proprietary/5 data packet next immediate to CFG/ep packet" +
                        ", Verfy the setup and rerun.");
                    TD_8_3_9_QSPEED.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(TD_8_3_9_QSPEED, true);

                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown; the subtests already
                // added stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return status;
        }
        /// <summary>
        /// Builds the single element the wait step tracks: a Proprietary_0x58 matched by header
        /// field, with the texts shown once it arrives and while it is still pending.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            var elmnt = new StatusMessageElement(MsgType.Proprietary_0x58, false, 1, MsgDecodedEnum.HeaderField);          
            elmnt.strReceivedExpData = "Tester sent Proprietary 0x58 data packet.";
            elmnt.strNotreceivedExpData = "Tester yet to send Proprietary 0x58 data packet, please adjust the coil!";
            list.Add(elmnt);
            return new StatusMessage(list, 1);
        }
    }
}
