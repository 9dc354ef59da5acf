/*
 * Runs and grades one negotiation-phase case in which the tester sends an EPRP packet whose
 * request field is 0xFB, followed by one random byte. ExecuteTestcase assembles that payload,
 * starts the case, asks the operator to align and adjust the coils, waits for the packet and keeps
 * the capture as a validation helper. ValidateTest then has ValidateSubTest grade the first kept
 * helper, checking the packet and the reply it received. ExecuteTestcase must run before
 * ValidateTest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_020 : TCExecutionAbstract
    {

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The service is started and stopped around the selected check. An unselected run
            // stores no helper, which ValidateTest reports as TC.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalTestcase = new List<byte>();
                // EnumDecodeV_1_3 supplies the header bytes, replacing the empty list. Then 0xFB
                // and a single random byte are appended, for example the header, 0xFB, 0x12.
                AdditionalTestcase = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.NEG_Spec_specific_Header_fields);
                AdditionalTestcase.Add(0xfb);   //spec specific request field

                AdditionalTestcase.Add(ObjComm.objhelper.getrandomData(1)[0]);  //random data (1 byte)

                // P_REVERSE + P_REP_DATA is passed as one configuration value with the PTx coil,
                // section S7_SQX and the finished payload.
                ObjComm.StartTestCase_V_1_3(ConfigParameterDef.P_REVERSE + ConfigParameterDef.P_REP_DATA, CoilType.PTx, SectionID.S7_SQX, false, true, AdditionalTestcase);
                ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.CPx, true);
                ObjComm.Pol_UserInteractions(TestAction.PTx_AdjustCoil, CoilType.PTx, true);

                // Waits with 10, the one-minute delay and iFWmsupdateCount, using the status text
                // from AddStatusMsgs. The capture from Getupdatedmsgs is then saved as one
                // Qi-specific PTx helper.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI_specific_test_cases, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;

            // Grades only the first helper. With none, the case gets TC and a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TC);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bRetVal;
        }

        /// <summary>
        /// TR_01 is always added unless an exception occurs, while TR_02 is added only for a
        /// matching packet. Exceptions are logged, not rethrown.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult TR_01 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/Prop packet", 1);
                QITestResult TR_02 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg qI = null;

                // Picks the first EPRP message, in capture order, whose request field decodes to
                // 0xFB and for which the previous-Configuration-RX lookup yields a Configuration
                // message. For example, with two 0xFB packets where only the second has a
                // configuration packet before it, the second is chosen.
                var iMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.EPRP);
                foreach (QIMsg iMsg in iMsgs)
                {
                    var ODV = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.Spec_Specific_Request_Field);
                    if (ODV.DecodedVal == 0xFB)
                    {
                        var savedMessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.RX, 0, iMsg.iMsgInd);
                        // A null result from the lookup does not match, so the scan moves on
                        // instead of throwing.
                        if (savedMessage?.msgType == MsgType.Configuration)
                        {
                            qI = iMsg;
                            break;
                        }
                    }
                }
                if (qI != null)
                {
                    var decval = ObjComm.objhelper.GetQIdecodedElement(qI.iMsgElements, MsgDecodedEnum.Spec_Specific_Request_Field);


                    if (decval.DecodedVal == 0xfb)
                    {
                        // TR_01 passes on 0xFB, noting ParamValue in hex and the start time in
                        // seconds.
                        TR_01.UpdateTestResult(TestResult.TP);
                        TR_01.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + decval.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qI.dStartTime, Units.SECONDS));

                    }
                    else
                    {
                        TR_01.UpdateTestResult(TestResult.TC);
                        TR_01.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }

                    ModuleHelperTPR.Map_TestResult_Index_Timing(TR_01, qI.GlobalPktIndex, qI.dStartTime, qI.dStopTime);

                    // This is the scan's lookup repeated for the chosen packet, used only to pick
                    // TR_01's adjacency text.
                    var savedmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.RX, 0, qI.iMsgInd);


                    if (savedmsg.msgType == MsgType.Configuration)

                        TR_01.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        TR_01.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(TR_01);

                    if (qI != null)
                    {
                        // The reply is located by PKT_TYPE_EXT. NEGNXDR gives TP; ACKPRIM,
                        // ACKPROMO or NACK give TF; other types give TC. The reply's type and
                        // timing are always stored.
                        var saveresp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qI,MsgDecodedEnum.PKT_TYPE_EXT);
                        if (saveresp != null)
                        {
                            if (saveresp.msgType == MsgType.NEGNXDR)
                                TR_02.UpdateTestResult(TestResult.TP);
                            else if (saveresp.msgType == MsgType.ACKPRIM || saveresp.msgType == MsgType.ACKPROMO || saveresp.msgType == MsgType.NACK)
                                TR_02.UpdateTestResult(TestResult.TF);
                            else
                                TR_02.UpdateTestResult(TestResult.TC);
                            TR_02.UpdateTestDesc("Response for SRQ/prop packet is " + saveresp.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TR_02, saveresp.GlobalPktIndex, saveresp.dStartTime, saveresp.dStopTime);
                        }
                        else
                        {
                            TR_02.UpdateTestResult(TestResult.TC);
                            TR_02.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        TR_02.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        TR_02.UpdateTestResult(TestResult.TC);
                    }
                    qITest.AddTest(TR_02);
                }
                else
                {
                    // When no packet matched, only TR_01 is added, marked TC.
                    TR_01.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    TR_01.UpdateTestResult(TestResult.TC);
                    qITest.AddTest(TR_01);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "  --> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Gives waitforvalidMsgs a single EPRP element watched through
        /// Spec_Specific_Request_Field. It shows one text when the packet arrives and a coil-adjust
        /// prompt until it does.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementsList = new List<StatusMessageElement>();
            statusMessageElementsList.Add(new StatusMessageElement(MsgType.EPRP, false, 1, MsgDecodedEnum.Spec_Specific_Request_Field)
            {
                strReceivedExpData = "Tester sent SRQ/Prop data packet.",
                strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!"
            });
            return new StatusMessage(statusMessageElementsList, 1);
        }
    }
}
