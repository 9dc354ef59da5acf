/*
 * Runs and grades one negotiation-phase case in which the tester sends an EPRP packet whose
 * request field is 0xFA, followed by one random byte. ExecuteTestcase builds the payload, starts
 * the case, walks the operator through coil alignment, waits for the packet and stores the capture
 * as a validation helper. ValidateTest passes the first stored helper to ValidateSubTest, which
 * checks the packet and grades the reply it drew. ValidateTest depends on ExecuteTestcase having
 * filled qIvalidationhelpers.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_019 : TCExecutionAbstract
    {

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Start_Service and Stop_Service bracket the run even for an unselected case. Such a
            // case stores no helper, so validation falls back to TC.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalTestcase = new List<byte>();
                // The list from EnumDecodeV_1_3 holds the header bytes. Then 0xFA and one random
                // byte are appended, giving the header followed by 0xFA and, for example, 0x7E.
                AdditionalTestcase = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.NEG_Spec_specific_Header_fields);
                AdditionalTestcase.Add(0xfa); //spec specific request field

                AdditionalTestcase.Add(ObjComm.objhelper.getrandomData(1)[0]); //random data (1 byte)

                // The payload must be fully built before this call, which takes P_REVERSE +
                // P_REP_DATA as one configuration value for the PTx coil in section S7_SQX.
                ObjComm.StartTestCase_V_1_3(ConfigParameterDef.P_REVERSE + ConfigParameterDef.P_REP_DATA, CoilType.PTx, SectionID.S7_SQX, false, true, AdditionalTestcase);
                ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.CPx, true);
                ObjComm.Pol_UserInteractions(TestAction.PTx_AdjustCoil, CoilType.PTx, true);

                // Waits with 10, the one-minute delay and iFWmsupdateCount, guided by the status
                // description from AddStatusMsgs. The capture from Getupdatedmsgs is then kept as
                // one helper for a Qi-specific PTx subtest.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI_specific_test_cases, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;

            // Only qIvalidationhelpers[0] is graded. An empty list marks the case TC with a re-run
            // hint.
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
        /// TR_02 is added to qITest only when a matching packet was found. Any exception is logged,
        /// and the results already added remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QITestResult TR_01 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/Prop packet", 1);
                QITestResult TR_02 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg qI = null;

                // The scan walks EPRP messages in capture order and keeps the first one whose
                // request field decodes to 0xFA and for which the previous-Configuration-RX lookup
                // returns a Configuration message. An EPRP carrying 0xFA with no such predecessor
                // is passed over.
                var iMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.EPRP);
                foreach (QIMsg iMsg in iMsgs)
                {
                    var ODV = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.Spec_Specific_Request_Field);
                    if (ODV.DecodedVal == 0xFA)
                    {
                        var savedMessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.RX, 0, iMsg.iMsgInd);
                        // A null lookup result compares unequal here, so that packet simply does
                        // not match.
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


                    if (decval.DecodedVal == 0xfa)
                    {
                        // TR_01 passes on 0xFA, quoting ParamValue in hex and the packet's start
                        // time in seconds.
                        TR_01.UpdateTestResult(TestResult.TP);
                        TR_01.UpdateTestDesc("Tester sent SRQ/prop data packet with 0x" + decval.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qI.dStartTime, Units.SECONDS));

                    }
                    else
                    {
                        TR_01.UpdateTestResult(TestResult.TC);
                        TR_01.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }

                    ModuleHelperTPR.Map_TestResult_Index_Timing(TR_01, qI.GlobalPktIndex, qI.dStartTime, qI.dStopTime);

                    // This repeats the scan's lookup for the chosen packet, only to choose which
                    // adjacency text TR_01 gets.
                    var savedmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.RX, 0, qI.iMsgInd);


                    if (savedmsg.msgType == MsgType.Configuration)

                        TR_01.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        TR_01.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(TR_01);

                    if (qI != null)
                    {
                        // The reply is found from the chosen packet by PKT_TYPE_EXT. NEGNXDR gives
                        // TP; ACKPRIM, ACKPROMO or NACK give TF; anything else gives TC. The
                        // reply's type and timing are stored in each case.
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
                    // Without a matching packet, TR_01 alone is recorded as TC.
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
        /// Builds the status description waitforvalidMsgs uses: one EPRP element keyed on
        /// Spec_Specific_Request_Field, with a text for when it is received and a coil-adjust
        /// prompt for while it is missing.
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
