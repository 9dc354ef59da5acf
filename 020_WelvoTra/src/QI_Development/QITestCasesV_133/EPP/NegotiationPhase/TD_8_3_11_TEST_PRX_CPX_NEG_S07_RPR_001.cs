/*
 * Captures negotiation-phase traffic and checks the specific requests whose SRQ_Param decodes to
 * 2, which the result text calls SRQ/rpr. Only requests received before the first specific request
 * whose SRQ_Param decodes to 0 are considered. ExecuteTestcase runs step 1 of the negotiation
 * section and stores one validation helper, and ValidateTest hands that first helper to the
 * overload. The overload reports two subtests: one for whether any such request was logged, and
 * one for whether each of them carries an Interrogation value of 0x31.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    public class TD_8_3_11_TEST_PRX_CPX_NEG_S07_RPR_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets; at most one is added, and only index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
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
        /// <summary>
        /// Sets the negotiation-phase check flag through the ModuleHelperTPT type, so it is not
        /// limited to this instance.
        /// </summary>
        public TD_8_3_11_TEST_PRX_CPX_NEG_S07_RPR_001()
        { ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(); _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true; }
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start and stop run whether or not the test is selected; when unselected, no helper
            // is added and validation reports INCOMPLETE.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.NegotiationPhase_Method1_and_2, 3, ((int)NegotiationPhase_Method1_and_2_Steps.Step1));
                // Waits with the five-minute timing parameter, passing the element-less status
                // message from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.defaultComp, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means no capture took place, so the result becomes INCOMPLETE instead
            // of a verdict.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retVal;
        }
        

        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;

            // itest1 checks the parameter value and itest3 checks presence; itest1 is added only
            // once at least one SRQ/rpr request is found.
            QITestResult itest1 = new QITestResult("TD_8_3_11 : Verify SRQ/rpr data packet with parameter 0x31 ", 2);
            QITestResult itest3 = new QITestResult("TD_8_3_11 : Verify SRQ/rpr data packet", 1);

            try
            {
                QIPhaseControl NegPhasedata = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.Control, false);
                if (NegPhasedata != null)
                {
                    // First specific request with SRQ_Param 0, or null if none exists; it marks
                    // the end of the checked window.
                    QIMsg SRQenmsg = NegPhasedata.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_Param).DecodedVal == 0);//regardless of result
                    // Received packets starting strictly before that request, or all received
                    // packets in the phase when it is absent.
                    List<QIMsg> BeforeSRQrpr = SRQenmsg !=  null ? NegPhasedata.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Received && x.dStartTime < SRQenmsg.dStartTime) : NegPhasedata.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Received);
                    if (BeforeSRQrpr.Count > 0)
                    {

                        // Keeps only specific requests with SRQ_Param 2 from the windowed list, so
                        // requests after the first SRQ_Param 0 request are never examined.
                        List<QIMsg> BeforeSRQrpr_Ack = BeforeSRQrpr.FindAll(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_Param).DecodedVal == 2);
                        if (BeforeSRQrpr_Ack.Count > 0)
                        {
                            itest3.UpdateTestResult(TestResult.PASS);
                            // Presence passes at once and is mapped from the first to the last
                            // matching request, with the count in its text; for example, three
                            // matches give "TPT logged 3 SRQ/rpr data packets".
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest3, BeforeSRQrpr_Ack.First().GlobalPktIndex, BeforeSRQrpr_Ack.First().dStartTime, BeforeSRQrpr_Ack.Last().dStopTime, string.Format("TPT logged {0} SRQ/rpr data packets", BeforeSRQrpr_Ack.Count));
                            testobj.AddTest(itest3, true);

                            double ssPkt = 0;
                            foreach (QIMsg nxt in BeforeSRQrpr_Ack)
                            {
                                ssPkt = nxt.iMsgElements.GetMsgElement(MsgDecodedEnum.Interrogation).DecodedVal;
                                // 49 is 0x31. The first request with any other value fails itest1,
                                // maps it to that packet, adds it and returns false, so later
                                // requests go unchecked. The text prints the value in hex, so 48
                                // shows as 0x30.
                                if (ssPkt == 49)
                                    itest1.UpdateTestResult(TestResult.PASS);
                                else
                                {
                                    itest1.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, nxt, string.Format("TPT logged SRQ/rpr with parameter as 0x{0:X}", (long)ssPkt));
                                    testobj.AddTest(itest1, true);
                                    return false;
                                }
                            }
                            // Reached only when every request held 0x31, and itest1 is mapped over
                            // the same span as itest3.
                            if (itest1.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest1, BeforeSRQrpr_Ack.First().GlobalPktIndex, BeforeSRQrpr_Ack.First().dStartTime, BeforeSRQrpr_Ack.Last().dStopTime, "TPT logged all SRQ/rpr with parameter as 0x31");
                                testobj.AddTest(itest1, true);
                            }
                            
                        }
                        else
                        {
                            // With no SRQ/rpr request, only the presence subtest is added, marked
                            // FAIL; itest1 is not added.
                            itest3.UpdateTestResult(TestResult.FAIL);
                            itest3.UpdateTestDesc("TPT failed to log SRQ/rpr data packet");
                            testobj.AddTest(itest3, true);
                        }
                    }

                   
                    else
                    {
                        // An empty received window leaves the parent result INCOMPLETE with no
                        // subtests.
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase");
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);

                    }
                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            
            catch (Exception Ex)
            {
                // Exceptions are only logged, and subtests added before the throw remain on the
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UNIT_MODE, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Ex));
            }
            return retVal;
        }
        /// <summary>
        /// Status message with no elements, tagged with negotiation step 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, (int)NegotiationPhase_Method1_and_2_Steps.Step1);
        }
    }
}
