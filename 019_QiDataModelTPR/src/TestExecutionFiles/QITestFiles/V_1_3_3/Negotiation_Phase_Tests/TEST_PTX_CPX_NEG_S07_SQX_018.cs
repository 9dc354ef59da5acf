/*
 * Runs and grades one negotiation-phase case in which the tester sends an EPRP packet whose
 * request field is 0xF9, followed by one random byte. ExecuteTestcase builds that payload, starts
 * the case, prompts the operator about the coils, waits for the packet and stores the captured
 * messages as a validation helper. ValidateTest later passes the first stored helper to
 * ValidateSubTest, which grades the packet and the reply it drew. Execution must come first,
 * because validation reads only the stored helpers.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_018 : TCExecutionAbstract
    {

        /// <summary>
        /// The service is opened and closed whether or not the case is selected. An unselected case
        /// records nothing, so qIvalidationhelpers stays empty and ValidateTest reports TC.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalTestcase = new List<byte>();
                // The empty list is replaced by the header bytes from EnumDecodeV_1_3, and the two
                // Adds complete the payload. For example, the header is followed by 0xF9 and then
                // a random byte such as 0x3C, taken from the first element of getrandomData(1).
                AdditionalTestcase = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.NEG_Spec_specific_Header_fields);
                AdditionalTestcase.Add(0xf9); //spec specific request field

                AdditionalTestcase.Add(ObjComm.objhelper.getrandomData(1)[0]); //random proprietary data (1 byte)

                // The payload must be complete before this call. P_REVERSE + P_REP_DATA is passed
                // as one combined configuration value for the PTx coil in section S7_SQX.
                ObjComm.StartTestCase_V_1_3(ConfigParameterDef.P_REVERSE + ConfigParameterDef.P_REP_DATA, CoilType.PTx, SectionID.S7_SQX, false, true, AdditionalTestcase);
                ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.CPx, true);
                ObjComm.Pol_UserInteractions(TestAction.PTx_AdjustCoil, CoilType.PTx, true);
                // Waits using the status description from AddStatusMsgs, with 10, the one-minute
                // delay and iFWmsupdateCount as arguments. Getupdatedmsgs then snapshots the
                // capture into one helper tagged as a Qi-specific PTx subtest.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI_specific_test_cases, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRetVal;
        }

        /// <summary>
        /// Only the first stored helper is graded. With none stored, the whole case becomes TC with
        /// a re-run hint, and ValidateSubTest is never called.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;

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
        /// Adds TR_01 for the packet and, only when a matching packet exists, TR_02 for its
        /// response to qITest. An exception is logged, and results added before it stay in qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult TR_01 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/Prop packet", 1);
                QITestResult TR_02 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg qI = null;

                // EPRP messages are scanned in capture order. The first whose request field
                // decodes to 0xF9 and whose previous-Configuration-RX lookup returns a
                // Configuration message is chosen. For example, an EPRP with 0xF9 but no
                // configuration packet before it is skipped, and the scan continues.
                var iMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.EPRP);
                foreach (QIMsg iMsg in iMsgs)
                {
                    var ODV = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.Spec_Specific_Request_Field);
                    if (ODV.DecodedVal == 0xF9)
                    {
                        var savedMessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.RX, 0, iMsg.iMsgInd);
                        // The null-conditional makes a missing previous message count as no match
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


                    if (decval.DecodedVal == 0xf9)
                    {
                        // TR_01 passes on 0xF9. The description shows ParamValue in hex and the
                        // packet's start time in seconds.
                        TR_01.UpdateTestResult(TestResult.TP);
                        TR_01.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + decval.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qI.dStartTime, Units.SECONDS));

                    }
                    else
                    {
                        TR_01.UpdateTestResult(TestResult.TC);
                        TR_01.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }

                    ModuleHelperTPR.Map_TestResult_Index_Timing(TR_01, qI.GlobalPktIndex, qI.dStartTime, qI.dStopTime);

                    // This is the same lookup as in the scan, made for the chosen packet to pick
                    // TR_01's adjacency description.
                    var savedmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.RX, 0, qI.iMsgInd);


                    if (savedmsg.msgType == MsgType.Configuration)

                        TR_01.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        TR_01.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(TR_01);

                    if (qI != null)
                    {
                        // The reply is located from the chosen packet by its PKT_TYPE_EXT element.
                        // NEGNXDR gives TP; ACKPRIM, ACKPROMO or NACK give TF; any other type
                        // gives TC. The reply's type and timing are recorded in every case.
                        var saveresp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qI, MsgDecodedEnum.PKT_TYPE_EXT);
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
                    // With no matching packet only TR_01 is recorded, as TC, and TR_02 is never
                    // added.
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
        /// Describes the single awaited packet for waitforvalidMsgs: an EPRP message watched
        /// through Spec_Specific_Request_Field. The first text is shown once it arrives, and the
        /// coil-adjust prompt is shown while it has not.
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
