/*
 * Checks that every general request (GRQ) the tester logged in the negotiation phase before the
 * first SRQ/en has a request value from an allowed set, which depends on the application mode.
 * ExecuteTestcase captures the messages as one QIvalidationhelper, which ValidateTest reads
 * afterwards. The overload fails on the first request value outside the set and gives that value
 * in the description. Finding no GRQ at all counts as a pass, while finding no negotiation phase
 * at all is a setup error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;
using TelroTra;
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_GRQ_001 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S07_GRQ_001()
        {
            // Requests the negotiation-phase check only.
            testSpecificPhaseCheck.negPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            var bRet = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Runs the MPP section on a single coil with arguments 3 and 1, then waits up to
                // one five-minute delay.
                ObjComm.startTestCase_V201(SectionID_V201.MPP, 3, 1, CoilType.singCoil);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PWR_Default, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        public override bool ValidateTest()
        {
            var bRet = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated; its result is then re-applied to
                // the result object.
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when the test was not selected and nothing was captured.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRet;

        }

        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRet = false;
            // An app mode outside the three branches leaves this list empty, so every logged GRQ
            // then fails.
            List<byte> allowed_GRQ_packets = new List<byte>();
            //PRx shall transmit a GRQ packet with the request field set to 0x00 (GRQ/id), ~0x30 (GRQ/cap), 0x31 (GRQ/prop), ~0x1E (GRQ/transcap), ~0x1F (GRQ/transcap1), ~0x2E (GRQ/txcap) or ~0x2F (GRQ/txcap1) or 0x3F (GRQ/null) or ~0x4F (GRQ/custom) or 0x6F (GRQ/manid0) or 0x7F (GRQ/manid1),  or 0x8F (GRQ/specrev0) a. PRx may send GRQ/null for each qi2x combination
            if (FWAppObj.FWHost.appModeState == QIAppMode.Ver1_3_3_ENH)
            {
                // Ver1_3_3_ENH allows 13 values; the other two branches also allow 0x32, which
                // gives 14.
                allowed_GRQ_packets = new List<byte>() { 0x00, 0x30, 0x31, 0x1E, 0x1F, 0x2E, 0x2F, 0x3F, 0x4F, 0x5F, 0x6F, 0x7F, 0x8F };
            }
            else if (FWAppObj.FWHost.appModeState == QIAppMode.Ver1_2_4)
            {
                allowed_GRQ_packets = new List<byte>() { 0x00, 0x30, 0x31, 0x32, 0x1E, 0x1F, 0x2E, 0x2F, 0x3F, 0x4F, 0x5F, 0x6F, 0x7F, 0x8F };
            }
            else if (FWAppObj.FWHost.appModeState == QIAppMode.Ver1_3_3_BPP0 || FWAppObj.FWHost.appModeState == QIAppMode.Ver1_3_3_SimplifiedINCL || FWAppObj.FWHost.appModeState == QIAppMode.Ver1_4_1)
            {

                // Same 14 values as the Ver1_2_4 branch.
                allowed_GRQ_packets = new List<byte>() { 0x00, 0x30, 0x31, 0x32, 0x1E, 0x1F, 0x2E, 0x2F, 0x3F, 0x4F, 0x5F, 0x6F, 0x7F, 0x8F };
            }
           

            // A single sub-result is shared by all outcomes of the check.
            QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify GRQ packets", 1);
            try
            {
                //Part I: To check whether TPT has entered negotiation phase
                QIPhaseControl negPhaseMsgsGrp = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.General_Request);

                if (negPhaseMsgsGrp is not null)
                {//Part II: To check whether TPT sent request SRQ/en followed by the logging of GRQs
                    QIMsg endSrqPkt = negPhaseMsgsGrp.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ReqVal).DecodedVal == (int)TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Constant.PRxSpecificRequestParameters.End_negotiation);
                    // Keeps the GRQs that start before the first SRQ/en, or every GRQ of the group
                    // when there is no SRQ/en.
                    List<QIMsg> grqMesgs = endSrqPkt is not null ? negPhaseMsgsGrp.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request && x.dStartTime < endSrqPkt.dStartTime) : negPhaseMsgsGrp.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request);
                    if (grqMesgs.Count > 0)
                    {
                        // Maps the result to the span from the first GRQ to the last before the
                        // verdict is known.
                        ObjComm.objhelper.UpdateTestResultswithMapping(testResult1, grqMesgs.First().GlobalPktIndex, grqMesgs.First().dStartTime, grqMesgs.Last().dStopTime);
                        foreach (QIMsg packet in grqMesgs)
                        {
                            QIMsgElement requestField = ObjComm.objhelper.GetQIdecodedElement(packet.iMsgElements, MsgDecodedEnum.ReqVal);
                            // The decoded value is cast to byte before it is looked up in the
                            // allowed list.
                            if (allowed_GRQ_packets.Contains((byte)requestField.DecodedVal))
                            {
                                // Each allowed value sets PASS again; only a disallowed value can
                                // change the result.
                                testResult1.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testResult1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(testResult1, packet);
                                if (FWAppObj.FWHost.appModeState == QIAppMode.Ver1_3_3_ENH)
                                    testResult1.UpdateTestDesc(string.Format("TPT logged GRQ with request as {0} that is not in set of (GRQ/id, GRQ/cap, GRQ/prop,GRQ/null)", requestField.DecodedVal));
                                else if (FWAppObj.FWHost.appModeState == QIAppMode.Ver1_2_4 || FWAppObj.FWHost.appModeState == QIAppMode.Ver1_3_3_BPP0 || FWAppObj.FWHost.appModeState == QIAppMode.Ver1_3_3_SimplifiedINCL || FWAppObj.FWHost.appModeState == QIAppMode.Ver1_4_1)
                                    testResult1.UpdateTestDesc(string.Format("TPT logged GRQ with request as {0} that is not in set of (GRQ/id, GRQ/cap, GRQ/prop,GRQ/xcap, GRQ/null)", requestField.DecodedVal));
                                // The loop stops at the first disallowed GRQ, so the FAIL and its
                                // mapping to that packet stay in place.
                                break;
                            }
                        }
                        // Without braces, the else-if pairs with the inner mode test, so in an
                        // unlisted app mode a PASS gets no description.
                        if (testResult1.TestResult == TestResult.PASS)
                            if (FWAppObj.FWHost.appModeState == QIAppMode.Ver1_3_3_ENH)
                                testResult1.UpdateTestDesc("All logged GRQ data packets are in set of (GRQ/id, GRQ/cap, GRQ/prop,GRQ/null)");
                            else if (FWAppObj.FWHost.appModeState == QIAppMode.Ver1_2_4 || FWAppObj.FWHost.appModeState == QIAppMode.Ver1_3_3_BPP0 || FWAppObj.FWHost.appModeState == QIAppMode.Ver1_3_3_SimplifiedINCL || FWAppObj.FWHost.appModeState == QIAppMode.Ver1_4_1)
                                testResult1.UpdateTestDesc("All logged GRQ data packets are in set of (GRQ/id, GRQ/cap, GRQ/prop,GRQ/xcap, GRQ/null)");

                        testobj.AddTest(testResult1);
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT failed to log GRQ data packets");
                        // Having no GRQ before SRQ/en is recorded on testobj as PASS, and
                        // testResult1 is not added in this case.
                        testobj.UpdateTestResult(TestResult.PASS);

                    }
                }
                else
                {
                    // Finds the first negotiation phase in the raw phase list, independent of the
                    // GRQ filter given to GetMaxPhaseMsgs.
                    var maxphasems = QiPktData.QIPhaseControl.Find(x=>x.PhaseType==Phase_Type.Negotiation_phase);
                    // A negotiation phase with messages means negotiation happened without any
                    // GRQ, which is a pass mapped to that phase's span. No such phase is a setup
                    // error.
                    if (maxphasems is not null && maxphasems.qIMsgs?.Count>0)
                    {                        
                        testResult1.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(testResult1, maxphasems.qIMsgs.First().GlobalPktIndex, maxphasems.qIMsgs.First().dStartTime, maxphasems.qIMsgs.Last().dStopTime, "TPT failed to log GRQ data packets");
                    }
                    else
                    { 
                        testResult1.UpdateTestResult(TestResult.Error);
                        testResult1.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    }
                    // In this branch testResult1 is always added, unlike in the empty-GRQ branch
                    // above.
                    testobj.AddTest(testResult1);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, with the method name; testResult1 may not be added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return bRet;
        }

        /// <summary>
        /// Returns an empty StatusMessage for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageStrings = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageStrings);
        }

        /// <summary>
        /// This and the remaining overrides do nothing or return true, so they leave the verdict to
        /// ValidateTest.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
