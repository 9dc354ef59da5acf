/*
 * Runs a negotiation-phase case in which the tester sends a FOD status packet carrying the support
 * byte held in fodSupport, then checks that packet and its reply in the capture. ExecuteTestcase
 * builds a three-byte payload that ends in fodSupport and starts the case. It then prompts FID
 * placement and phone alignment, waits for a FOD_Status message and stores the capture. The
 * fodSupport field is the state shared by the two stages, because ValidateSubTest matches captured
 * FOD_Status packets against it. ValidateTest must follow ExecuteTestcase and reads the first
 * stored capture, and ValidateSubTest reports two sub-results: the packet and its response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_001 : TCExecutionAbstract
    {
        /// <summary>
        /// This support byte is written into the payload and expected back in the captured
        /// FOD_Status packet; ExecuteTestcase assigns it before building the payload, so both
        /// stages compare against the same value.
        /// </summary>
        byte fodSupport = 0x9C;
        public override bool ExecuteTestcase()
        {
            bool bReturnStatus = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            #region Test Execution
            if (testCase.TestResultObject.m_IsSelected)
            {
                /* *********************************************************
                 * 9.4. GC/cap packet from FIDsensitive phone
                 * NOTE: testUserInteractions passed as parameters for console app doubt..
                 * to be set as empty
                 */
                fodSupport = 0x9C;
                // The payload is the two fixed bytes followed by fodSupport, in that order.
                List<byte> SRQ = new List<byte>();
                SRQ.Add(0x22);
                SRQ.Add(0x00);
                SRQ.Add(fodSupport);

                // Starts the case with the payload; the other arguments are passed unchanged.
                ObjComm.StartTestCase_V_1_3((int)TestCaseType.RPT_NEG_S07_FW_FOD, CoilType.Primary, SectionID.RPT_NEG_S07_FW_FOD, false, true, SRQ, false, -1, true, 0, false, false);
                ObjComm.Pol_UserInteractions(TestAction.FIDPlacement, CoilType.Secondary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Movephone_primaryalignment, CoilType.Auto, true, true, false);
                // Waits, bounded by the one-minute timing parameter, for the FOD_Status element
                // from AddStatusMsgs before the capture is taken.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One capture is stored per selected run, and ValidateTest reads only the first.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));//validation of the capture by passing the globaXpktsInfo
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            #endregion

            return bReturnStatus;
        }

        public override bool ValidateTest()
        {
            bool bReturnStatus = false;

            // When nothing was captured, the result is MANUAL with a rerun hint instead of FAIL.
            if (qIvalidationhelpers.Count > 0)
            {

                bReturnStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the verdict that ValidateSubTest accumulated through its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bReturnStatus;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturnStatus = false;
            try
            {
                QITestResult qlfodpower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packet", 1);
                QITestResult qlfodpowerResp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of FOD packet", 2);
                QIMsg fod = null;
                
                // FindAll keeps capture order, so the loop below picks the earliest FOD_Status
                // packet that meets both conditions.
                List<QIMsg> get_satus = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status);
                foreach (QIMsg qi in get_satus)
                {
                    QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.FODsupport);
                    // A packet qualifies only when its FODsupport value equals fodSupport and a CE
                    // Power_Transmitter_Capability message is found before its index.
                    if (element.ParamValue == fodSupport)
                    {
                        QIMsg CE_pckt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Power_Transmitter_Capability, MsgCategory.CE, 0, qi.iMsgInd);
                        if (CE_pckt?.msgType == MsgType.Power_Transmitter_Capability)
                        {
                            fod = qi;
                            // break keeps the first match, so later FOD_Status packets are
                            // ignored.
                            break;
                        }
                    }
                }

                if (fod != null)
                {
                    // The packet sub-result is tied to the chosen packet's index and times before
                    // its verdict is set.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qlfodpower, fod.GlobalPktIndex, fod.dStartTime, fod.dStopTime);
                    // Repeats the lookup that was used to choose fod, here only to word the
                    // description.
                    QIMsg FODMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Power_Transmitter_Capability, MsgCategory.CE, 0, fod.iMsgInd);
                    if (FODMsg.msgType == MsgType.Power_Transmitter_Capability)
                        qlfodpower.UpdateTestDesc("FOD/qf is sent next immediate to CFG/ep packet");
                    else
                        qlfodpower.UpdateTestDesc("FOD/qf is not sent next immediate to CFG/ep packet");


                    if (fod?.msgType == MsgType.FOD_Status)
                    {
                        QIMsgElement Data_Source = ObjComm.objhelper.GetQIdecodedElement(fod.iMsgElements, MsgDecodedEnum.miscDataSupport);
                        QIMsgElement FODsupport = ObjComm.objhelper.GetQIdecodedElement(fod.iMsgElements, MsgDecodedEnum.FODsupport);
                        // PASS needs a miscDataSupport value of 0 and a FODsupport value equal to
                        // fodSupport. With fodSupport 0x9C, ToString("X") gives "9C", so the
                        // MANUAL text reads "support data as 0x9C".
                        if (Data_Source.ParamValue == 0 && FODsupport.ParamValue == fodSupport)
                        {
                            qlfodpower.UpdateTestResult(TestResult.PASS);//Status1
                            qlfodpower.UpdateTestDesc("Tester sent FOD/qf data packet at " + StaticHelpers.FormatTime(fod.dStartTime, Units.TIMEINSECONDS));
                        }
                        else
                        {
                            qlfodpower.UpdateTestResult(TestResult.MANUAL);
                            qlfodpower.UpdateTestDesc("Tester unable to send FOD/qf data packet with support data as 0x" + fodSupport.ToString("X"));
                        }
                    }
                    qITest.AddTest(qlfodpower);

                    // The reply is matched to fod on qifam across the whole capture.
                    QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, fod, MsgDecodedEnum.qifam);
                    if (resp != null)
                    {
                        // gd or rd pass, ND or cd fail, and any other type is MANUAL; the
                        // description names the type in every case.
                        if (resp.msgType == MsgType.gd || resp.msgType == MsgType.rd)
                        {
                            qlfodpowerResp.UpdateTestResult(TestResult.PASS);
                        }
                        else if (resp.msgType == MsgType.ND || resp.msgType == MsgType.cd)
                        {
                            qlfodpowerResp.UpdateTestResult(TestResult.FAIL);
                        }
                        else
                            qlfodpowerResp.UpdateTestResult(TestResult.MANUAL);

                        qlfodpowerResp.UpdateTestDesc("Response for FOD packet is " + resp.msgType);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qlfodpowerResp, resp.GlobalPktIndex, resp.dStartTime, resp.dStopTime);
                    }
                    else
                    {
                        qlfodpowerResp.UpdateTestResult(TestResult.MANUAL);
                        qlfodpowerResp.UpdateTestDesc("No response was generated for FOD packet, verify the setup and rerun");
                    }

                    // Once a qualifying packet was found, the response sub-result is added on
                    // every path, with or without a reply.
                    qITest.AddTest(qlfodpowerResp);
                }
                else
                {
                    // When no qualifying FOD packet exists, only the packet sub-result is
                    // reported, as MANUAL, and the response sub-result is left out.
                    qlfodpower.UpdateTestDesc("Tester unable to send FOD data packet next immediate to CFG/ep, Verfy the setup and rerun.");
                    qlfodpower.UpdateTestResult(TestResult.MANUAL);
                    qITest.AddTest(qlfodpower);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and sub-results already added remain in
                // the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog, testCase.TestCaseEnum.ToString() + "-- > ValidateTest()" + ex);
            }
            return bReturnStatus;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement stausElement;
            // The operator prompt waits on a FOD_Status message, checked on its FODsupport field.
            stausElement = new StatusMessageElement(MsgType.FOD_Status, false, 1, MsgDecodedEnum.FODsupport, null);
            stausElement.strReceivedExpData = "Tester sent FOD/QF data packet.";
            stausElement.strNotreceivedExpData = "Tester yet to send FOD/QF data packet, please adjust the coil!";
            statusMessageElements.Add(stausElement);
            return new StatusMessage(statusMessageElements, 1);
        }
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}
