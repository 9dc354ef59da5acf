/*
 * Runs one negative test and then judges it: the tester inserts a WPID/lo packet built from five
 * fixed bytes into the negotiation phase, and the device's response is checked. WPID support is
 * decided first, from the capability flag when a manufacturer code is stored and otherwise from
 * the user's Yes/No answer. Only unsupported devices are tested: ExecuteTestcase captures messages
 * into one helper, and ValidateTest later reads the first helper into three numbered sub-results.
 * Supported devices get NA, which ValidateTest keeps. If validation throws, the whole result is
 * set to RETEST.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest, because both dereference
    /// it without a null check; the helper list links the two calls.
    /// </summary>
    internal class TD_8_3_28_TEST_PTX_CPX_NEG_S08_WID_006 : iTestCase
    {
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

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled only by a run where WPID is unsupported and the case is selected; only its first
        /// entry is validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_28_TEST_PTX_CPX_NEG_S08_WID_006()
        {
            // The comm object is taken from the factory call, and the list starts empty so an NA
            // or unselected run leaves Count at 0.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;

            // The capability flag and the user's answer are both mapped to a DialogResult, so one
            // comparison below decides whether the test runs.
            DialogResult dialogResultWpid;
            //if manufacturer code is empty  then wait for user to select yes\no
            if (QIHelper.objgetCap.manufacturerCode == "")
            {
                // The user is asked only when no manufacturer code is stored; otherwise the wpid
                // flag alone decides.
                dialogResultWpid = FWAppObj.FWHost.ShowMessage("Does PTx supports WPID functionality?", FWAppObj.FWHost.AppDisplayName,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            }
            //If device return value in  manufacturer then check for wpid supports
            else
            {
                if (QIHelper.objgetCap.wpid)
                    dialogResultWpid = DialogResult.Yes;
                else
                    dialogResultWpid = DialogResult.No;
            }
            // A No answer runs the capture, bracketed by Start_Service and Stop_Service;
            // Stop_Service runs even when the case is not selected.
            if (dialogResultWpid == DialogResult.No)
            {
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> extData = new List<byte>();
                    // The enum bytes for this case come first, followed by five fixed bytes;
                    // validation expects the first three back as 0x4F725C in WPID0 and the last
                    // two as 0xD5D2 in WPID1.
                    extData = ObjComm.EnumDecodeV_1_3( AdditionalTestcasesEnum_V_1_3.CPX_NEG_S08_WID_006,-1);
                    extData.Add(0x4F);
                    extData.Add(0x72);
                    extData.Add(0x5C);
                    extData.Add(0xD5);
                    extData.Add(0xD2);
                    // Start, the low-power then normal-power user prompts, and the wait run in
                    // this order. The captured messages become one helper tagged with the general
                    // subtest and the normal-power coil.
                    ObjComm.StartTestCase_V_1_3(28,
                                            CoilType.NormalPower, SectionID.NR_CPX_SUBPART3,
                                   false, true, extData, false, -1, true);

                    ObjComm.Pol_UserInteractions(TestAction.EnterNegPhase, CoilType.LowPower);
                    ObjComm.Pol_UserInteractions(TestAction.PerformNegtestCase, CoilType.NormalPower);

                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                ComplianceSubtestEnum.PTX_CPX_GENERAL,
                                CoilType.NormalPower));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // WPID-capable devices are marked NA here without opening the service;
                // ValidateTest's else-if then leaves NA in place.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's not supporting WPID functionality");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            // With no helper stored, the result becomes RETEST unless it is already NA. This
            // covers an unselected case whose WPID answer was No.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if(testCase.TestResultObject.TestResult!=TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;
        }
        /// <summary>
        /// Builds up to three numbered sub-results: the negotiation phase, the inserted WPID/lo
        /// packet and its response. Unlike the paths that only add sub-results, the catch block
        /// also sets qITest to RETEST.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {

                QITestResult NgotiationPhase = new QITestResult("TD_8_3_28 : Verify Negotiation Phase", 1);
                QITestResult WPIDpkt = new QITestResult("TD_8_3_28 : Verify inserted WPID/lo packet", 2);
                QITestResult WPIDresponse = new QITestResult("TD_8_3_28 : Verify the Response of WPID/lo packet", 3);
                // A negotiation phase qualifies when it holds a WPID_LO packet matched against
                // 0x4F725C on POWER_TRANSFER_WPID0. If none is found, only the RETEST negotiation
                // sub-result is added with the could-not-find text.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_NEG, MsgType.WPID_LO, 0x4F725C, MsgDecodedEnum.POWER_TRANSFER_WPID0);
                if (qIPhaseControl != null)
                {
                    NgotiationPhase.UpdateTestResult(TestResult.SELECTED);
                    qITest.AddTest(NgotiationPhase, true);
                    QIMsg WPID_PktQimsg = null;
                    QIMsg GRQ_Capqimsg = null;

                    // The anchor is the Specific_Request whose MSGBYTE2 equals 2, stored in
                    // GRQ_Capqimsg; its immediate successor must be WPID_LO.
                    GRQ_Capqimsg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.MSGBYTE2, 2);
                    if (GRQ_Capqimsg != null)
                    {
                        QIMsg qIMsgimm = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControl.qIMsgs, GRQ_Capqimsg, true,
                                     MsgDecodedEnum.MSGBYTE2);
                        if ((qIMsgimm != null) && (qIMsgimm.msgType == MsgType.WPID_LO))
                        {
                            WPID_PktQimsg = qIMsgimm;
                            //To validate UUID
                            QIMsgElement msgele = ObjComm.objhelper.GetQIdecodedElement(WPID_PktQimsg.iMsgElements, MsgDecodedEnum.POWER_TRANSFER_WPID0);
                            QIMsgElement msgele1 = ObjComm.objhelper.GetQIdecodedElement(WPID_PktQimsg.iMsgElements, MsgDecodedEnum.POWER_TRANSFER_WPID1);
                            // SELECTED requires WPID0 to equal 0x4F725C and WPID1 to equal 0xD5D2.
                            // A mismatch such as WPID1 0xD5D3 gives RETEST, but the packet is
                            // still kept for the response check.
                            if (msgele.ParamValue==0x4F725C && msgele1.ParamValue==0xD5D2)
                            {
                                WPIDpkt.UpdateTestResult(TestResult.SELECTED);
                                // ToString("X") writes uppercase hex without leading zeros, so a
                                // matching packet is reported as 0x4F725C and 0xD5D2.
                                WPIDpkt.UpdateTestDesc("Tester sent WPID/lo data packet is 0x" + msgele.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(WPID_PktQimsg.dStartTime, Units.MILLI));
                                WPIDpkt.UpdateTestDesc("Tester sent WPID/lo packet With CRC value 0x" + msgele1.ParamValue.ToString("X"));
                            }
                            else
                            {
                                WPIDpkt.UpdateTestResult(TestResult.RETEST);
                                WPIDpkt.UpdateTestDesc("Tester sent WPID/lo data packet is 0x" + msgele.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(WPID_PktQimsg.dStartTime, Units.MILLI));
                                WPIDpkt.UpdateTestDesc("Tester sent WPID/lo packet With CRC value 0x" + msgele1.ParamValue.ToString("X")); 
                            }
                            // The packet's global index and start and stop times are mapped onto
                            // the sub-result before the immediacy note is added.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(WPIDpkt, WPID_PktQimsg.GlobalPktIndex, WPID_PktQimsg.dStartTime, WPID_PktQimsg.dStopTime);
                            WPIDpkt.UpdateTestDesc("WPID/lo is sent next immediate to SRQ/rpr packet");
                        }
                        else
                        {
                            //failed for not sending WPID msg Immediate
                            WPIDpkt.UpdateTestResult(TestResult.RETEST);
                            WPIDpkt.UpdateTestDesc("WPID/lo is not sent next immediate to SRQ/rpr packet");
                            // Reached also when qIMsgimm is null; then no sent type is reported.
                            if (qIMsgimm != null)
                                WPIDpkt.UpdateTestDesc("Tester sent " + qIMsgimm.msgType.ToString() + " as next immediate to SRQ/rpr packet");
                        }
                        // Added on every path once the anchor exists, so the response sub-result
                        // is always the third entry.
                        qITest.AddTest(WPIDpkt, true);
                        if (WPID_PktQimsg != null)
                        {
                            // The response is searched in the helper's full message list using the
                            // matched WPID/lo packet, not only within the negotiation phase.
                            QIMsg responseMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, WPID_PktQimsg, MsgDecodedEnum.WIDORGETREQA1POR125);
                            if (responseMsg != null)
                            {
                                // Configuration passes; PT_NEG_OVER, POWER_TRANSFER and
                                // AcknowledgeRenegotiation give NotSelected. For any other type,
                                // the result is left unchanged and only the type is described.
                                if (responseMsg.msgType == MsgType.Configuration)
                                    WPIDresponse.UpdateTestResult(TestResult.SELECTED);
                                else if (responseMsg.msgType == MsgType.PT_NEG_OVER || responseMsg.msgType == MsgType.POWER_TRANSFER || responseMsg.msgType == MsgType.AcknowledgeRenegotiation)
                                    WPIDresponse.UpdateTestResult(TestResult.NotSelected);
                                WPIDresponse.UpdateTestDesc("Response for WPID/lo packet is " + responseMsg.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(WPIDresponse, responseMsg.GlobalPktIndex, responseMsg.dStartTime, responseMsg.dStopTime);
                            }
                            else
                            {
                                WPIDresponse.UpdateTestResult(TestResult.RETEST);
                                WPIDresponse.UpdateTestDesc("No response was generated for WPID/lo packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            WPIDresponse.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                            WPIDresponse.UpdateTestResult(TestResult.RETEST);
                        }
                        qITest.AddTest(WPIDresponse, true);
                    }
                    else
                    {
                        // If the Specific_Request anchor is missing, the packet sub-result alone
                        // is added as RETEST.
                        WPIDpkt.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        WPIDpkt.UpdateTestResult(TestResult.RETEST);
                        qITest.AddTest(WPIDpkt, true);
                    }
                }
                else
                {
                    NgotiationPhase.UpdateTestDesc("Could not find WPID/lo packet");
                    NgotiationPhase.UpdateTestResult(TestResult.RETEST);
                    qITest.AddTest(NgotiationPhase, true);
                }
            }
            catch (Exception ex)
            {
                // Besides logging with the test id, the whole result is set to RETEST with a rerun
                // hint, and the sub-results added before the exception remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.RETEST);
                qITest.UpdateTestDesc("Could not validate captured messages, Verify the setup and rerun");
            }
            return retval;
        }
        /// <summary>
        /// Builds the single status message used while waiting: WPID_LO as element 1, with a
        /// received text and a not-yet-received text. The count of 1 passed to StatusMessage
        /// matches the one element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
       
            StatusMessageElement TesterRcvdWpidlo=new StatusMessageElement(MsgType.WPID_LO, false, 1, MsgDecodedEnum.WIDORGETREQA1POR125);
            TesterRcvdWpidlo.strReceivedExpData = "Tester sent WPID/lo data packet.";
            TesterRcvdWpidlo.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            messageElements.Add(TesterRcvdWpidlo);
            return new StatusMessage(messageElements, 1);
        }


    }
}
