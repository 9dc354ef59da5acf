/*
 * Drives a negotiation-phase run on the tester, then grades the captured messages into three
 * numbered subtests. For a selected test, ExecuteTestcase builds an SRQ payload, starts the test
 * case, prompts a PTx shutdown and a CPunit startup, waits for the status messages from
 * AddStatusMsgs, and stores what was captured as one QIvalidationhelper. ValidateTest grades that
 * first helper through the two-argument overload, or records FAIL when nothing was captured, so
 * ExecuteTestcase must run first.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    internal class TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_001 : iTestCase
    {
        #region private

        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// This starts empty from the constructor and gains at most one helper per ExecuteTestcase
        /// call; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion private

        #region public

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get => testObj;
            set => testObj = value;
        }

        public QI_TesterCommCfg ObjComm
        {
            get => m_ObjComm;
            set => m_ObjComm = value;
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set => _qivalidation = value;
        }

        #endregion public

        #region constructor

        public TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion constructor

        #region methods

        public bool ExecuteTestcase()
        {
            bool bRres = false;
            // Start_Service and the Stop_Service call at the end bracket the run for this TestId,
            // whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId,null, false,223);
            // An unselected test sends nothing and adds no helper, so a later ValidateTest finds
            // Count 0 and records FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstMisc_SRQ = new List<byte>();
                // The empty list from the line above is replaced by the decoded bytes. Two more
                // bytes, 3 then 1, are appended, so a decode of n bytes gives a payload of n + 2.
                lstMisc_SRQ = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)AdditionalTestCases_V_1_3.bImpedence_SRQ_FSK, -1);
                lstMisc_SRQ.Add(3);
                lstMisc_SRQ.Add(1);
                ObjComm.StartTestCase_V_1_3(16, CoilType.CPunit, SectionID.Negotiation_Phase, false, true, lstMisc_SRQ, false, -1, true, 0, false, false, -1);
                // The PTx shutdown prompt comes before the CPunit startup prompt, and the wait
                // below starts only after both return.
                ObjComm.Pol_UserInteractions(TestAction.Shutdown, CoilType.PTx, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Startup, CoilType.CPunit, true, true, false);
                // The wait counts from the current iFWmsupdateCount and checks against the two
                // status elements built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoType, CoilType.CPunit));
            }
            ObjComm.Stop_Service(testCase.TestId,null, false);
            return bRres;
        }

        public bool ValidateTest()
        {
            bool bRres = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload adds the subtests to TestResultObject. UpdateTestResult is then
                // called with that object's own current TestResult.
                bRres = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRres;
        }

        /// <summary>
        /// Grading is a chain where each step needs the one before: negotiation phase, then the
        /// specific request with PTTC, then the packet right after it, then that packet's response.
        /// A failed step adds its subtest as FAIL and skips the rest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRres = false;
            try
            {
                QITestResult qITestnegotiation = new QITestResult("TD_8_3_16 : Verify Negotiation Phase", 1);
                QITestResult qITestMiscsrqpkt = new QITestResult("TD_8_3_16 : Verify inserted SRQ/FSK packet", 2);
                QITestResult qITestMiscsrqresponce = new QITestResult("TD_8_3_16 : Verify the Response of SRQ/FSK packet", 3);

                // This looks in the helper's QIPhaseControl for the negotiation phase. If it is
                // null, grading ends with only subtest 1 added, as FAIL.
                QIPhaseControl negotiationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 1, MsgDecodedEnum.IsNegotiationMsg, false);
                if (negotiationPhase != null)
                {
                    qITestnegotiation.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestnegotiation);
                    QIMsg specificrequest = ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.PTTC, 2);
                    if (specificrequest != null)
                    {
                        QIMsg immediatprsrqMisc = ObjComm.objhelper.GetImmediateQImsg(negotiationPhase.qIMsgs, specificrequest, true, MsgDecodedEnum.PTTC);
                        // This is null-conditional: if no following packet was found in the
                        // negotiation phase messages, the test is false and the else branch runs.
                        if (immediatprsrqMisc?.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement eleMiscSorT = ObjComm.objhelper.GetQIdecodedElement(immediatprsrqMisc.iMsgElements, MsgDecodedEnum.PTTC);
                            // Only a PTTC value of exactly 3 goes on to
                            // VerifySpecificRequest_V2_0, which sets subtest 2; any other value
                            // fails it.
                            if (eleMiscSorT.DecodedVal == 3)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(qITestMiscsrqpkt, immediatprsrqMisc, 3, -1, 0, 0, 1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestMiscsrqpkt, immediatprsrqMisc.GlobalPktIndex, immediatprsrqMisc.dStartTime, immediatprsrqMisc.dStopTime);
                            }
                            else
                            {
                                qITestMiscsrqpkt.UpdateTestResult(TestResult.FAIL);
                                qITestMiscsrqpkt.UpdateTestDesc("SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            qITestMiscsrqpkt.UpdateTestResult(TestResult.FAIL);
                            qITestMiscsrqpkt.UpdateTestDesc("Tester sent " + immediatprsrqMisc?.msgType + " as next immediate packet to SRQ/rpr packet");
                        }
                        // Trace for a missing following packet: subtest 2 first gets FAIL with an
                        // empty type in its text. This branch then replaces the text and sets FAIL
                        // again, and subtest 3 is added with no result set.
                        if (immediatprsrqMisc != null)
                        {
                            // The response is searched in the helper's whole message list, not
                            // only in the negotiation phase.
                            QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, immediatprsrqMisc, MsgDecodedEnum.MiscManufactureSpecificB11toB8bitf15);
                            if (resp != null)
                            {
                                // Renegotiate gives PASS, and NoChange, CRR or CRq give NA. Any
                                // other type leaves subtest 3's result untouched, though its
                                // description and timing are still set.
                                if (resp.msgType == MsgType.Renegotiate)
                                    qITestMiscsrqresponce.UpdateTestResult(TestResult.PASS);
                                else
                                if (resp.msgType == MsgType.NoChange || resp.msgType == MsgType.CRR || resp.msgType == MsgType.CRq)
                                    qITestMiscsrqresponce.UpdateTestResult(TestResult.NA);
                                qITestMiscsrqresponce.UpdateTestDesc("Response for SRQ/FSK packet is " + resp.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestMiscsrqresponce, resp.GlobalPktIndex, resp.dStartTime, resp.dStopTime);
                            }
                            else
                            {
                                qITestMiscsrqresponce.UpdateTestResult(TestResult.FAIL);
                                qITestMiscsrqresponce.UpdateTestDesc("No response was generated for SRQ/FSK packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            qITestMiscsrqpkt.UpdateTestDesc("Tester unable to send SRQ/FSK packet ,Verify the setup and rerun");
                            qITestMiscsrqpkt.UpdateTestResult(TestResult.FAIL);
                        }
                        // Subtests 2 and 3 are added together only on this path; the else branches
                        // below add just one subtest each.
                        qITest.AddTest(qITestMiscsrqpkt);
                        qITest.AddTest(qITestMiscsrqresponce);
                    }
                    else
                    {
                        qITestMiscsrqpkt.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        qITestMiscsrqpkt.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qITestMiscsrqpkt);
                    }
                }
                else
                {
                    qITestnegotiation.UpdateTestDesc("Tester unable to send SRQ/FSK data packet, Verify the setup and rerun");
                    qITestnegotiation.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestnegotiation);
                }
            }
            catch (Exception ex)
            {
                // Subtests already added to qITest before the exception stay there; the exception
                // only goes to the debug log, with the TestId.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRres;
        }

        /// <summary>
        /// Builds the two status elements that waitforvalidMsgs watches: an SReq at index 1 and a
        /// Specific_Request at index 2, each with a text for the received case and for the
        /// not-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstSME = new List<StatusMessageElement>();
            StatusMessageElement SMENego = new StatusMessageElement(MsgType.SReq, false, 1, MsgDecodedEnum.MiscManufactureSpecificB11toB8bitf15);
            SMENego.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            SMENego.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            lstSME.Add(SMENego);
            StatusMessageElement SMESRQ = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.MiscManufactureSpecificB11toB8bitf15);
            SMESRQ.strReceivedExpData = "Tester sent SRQ data packet.";
            SMESRQ.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            lstSME.Add(SMESRQ);
            StatusMessage overallEleCount = new StatusMessage(lstSME, 2);
            return overallEleCount;
        }

        #endregion methods
    }
}
