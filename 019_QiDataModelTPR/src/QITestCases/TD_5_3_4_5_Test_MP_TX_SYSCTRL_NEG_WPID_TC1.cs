/*
 * Runs one Qi compliance case and checks its result: the tester takes a BSUT through negotiation
 * and must then see a WPID packet, which the operator prompts label 0x54. ExecuteTestcase records
 * messages between Start_Service and Stop_Service on ObjComm and stores them as a
 * QIvalidationhelper. ValidateTest later takes that stored capture and passes it to
 * ValidateSubtest1, which adds up to three numbered sub-results to the case's result object.
 * ExecuteTestcase has to run first, because ValidateTest only checks packets when the helper list
 * holds at least one capture. A BSUT without the GloryTwenty profile is reported as PASS with a
 * not-applicable note.
 */
using System;
using System.Collections.Generic;

using System.Net.Sockets;
using System.Windows.Forms;


using AppFrameWork;
using QiDataResultsModel;
using System.ComponentModel.DataAnnotations;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC1 : iTestCase
    {
        /* Private variable declarations */
        private QI_TesterCommCfg m_ObjComm = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Backing field for testCase; it must be set before ExecuteTestcase runs, because that
        /// method reads its TestId and result object.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Captures added by ExecuteTestcase, one per selected run; ValidateSubtest1 only ever
        /// receives element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public Boolean ExecuteTestcase()
        {
            Boolean retResult = false;
            if (LordeLix.QIHelper._dutProfile == DutProfile.GloryTwenty)
            {
                // Start_Service and Stop_Service wrap the run, and Stop_Service is also called
                // when the case is not selected.
                ObjComm.Start_Service(testObj.TestId);
                // The negotiation coil depends on potential power after the int cast: 6 or less
                // picks MP_A12_PTx, and anything higher keeps MP_A15_PTx. For example, 5 gives A12
                // and 15 gives A15.
                CoilType NegCoil = CoilType.MP_A15_PTx;
                if ((int)CommonHelper.potentialPower <= 6)
                    NegCoil = CoilType.MP_A12_PTx;

                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase(20, 1,NegCoil, true);
                    // The A11 coil gets the ignore action before the negotiation coil is set to
                    // polled. waitforvalidMsgs then waits on the prompts from AddStatusMsgs1 and
                    // the timing limit, and the capture is read only after it returns.
                    ObjComm.Pol_UserInteractions(TestAction.UserIgnorePkt, CoilType.MP_A11_PTx);
                    ObjComm.Pol_UserInteractions(TestAction.PolledPkt, NegCoil);
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs1());
                    // A skip raised during the wait is written as SKIPPED, but the capture is
                    // still stored so that ValidateTest can find it and change SKIPPED to
                    // DONT_KNOW.
                    if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, NegCoil));    
                }
                ObjComm.Stop_Service(testObj.TestId);
            }
            else
            {
                // A non-GloryTwenty BSUT gets PASS here. ValidateTest's empty-capture branch tests
                // for PASS, so this verdict is not overwritten with Invalid.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
            return retResult;
        }

        public Boolean ValidateTest()
        {
            Boolean retResult = false;

            try
            {
                // When a capture exists, a SKIPPED result is changed to DONT_KNOW and the packets
                // are not checked.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testObj = testCase.TestResultObject;
                    if (testObj.TestResult == TestResult.SKIPPED)
                        testObj.TestResult = TestResult.DONT_KNOW;
                    /* Update sub test results with expected results */
                    else
                        ValidateSubtest1(testObj, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Reached when nothing was captured and the result is not PASS, for example
                    // when the case was not selected on a GloryTwenty BSUT.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            catch (Exception ex)
            {
                // An exception here is only logged, so the result keeps any sub-results that were
                // added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retResult;
        }

        /// <summary>
        /// Sub-result 1 passes when the capture has a negotiation phase containing a
        /// Power_Transmitter_Capability message. Sub-result 2 is added only after index 1 of the
        /// general-request list has been checked, and sub-result 3 holds the WPID check. Each
        /// failure branch adds the sub-result it reached as Invalid, and no later sub-result is
        /// added.
        /// </summary>
        public Boolean ValidateSubtest1(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            Boolean retresult = false;
            QITestResult Subtest1Res = new QITestResult("5.3.4.5: Verify Negotiation Phase", 1);
            QITestResult Subtest2Res = new QITestResult("5.3.4.5: Verify General request packet", 2);
            QITestResult Subtest3Res = new QITestResult("5.3.4.5: Verify WPID packet (0x54)", 3);

            QIPhaseControl Expphaseobj = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qiPktdata.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Power_Transmitter_Capability, -1, MsgDecodedEnum.LEN_16Bit);
            if (Expphaseobj != null)
            {
                Subtest1Res.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(Subtest1Res, true);
                /* Validate General Request Packet with get Power Transmitter Capabilities */
                ObjComm.objhelper.ValidateGeneralRequest(Expphaseobj, Subtest2Res, MsgType.Power_Transmitter_Capability, 49, 0);
                List<QIMsg> Qilist = ObjComm.objhelper.GetGeneralRequestmsgs(Expphaseobj, 49, 0);
                // Index 1 is read, so the list needs at least two messages; a list with only one
                // message goes to the "not responded" branch.
                if (Qilist.Count > 1)
                {
                    if ((int)Qilist[1].msgType == (int)MsgType.Power_Transmitter_Capability)
                    {
                        testobj.AddTest(Subtest2Res, true);
                        /* intialy send 4mA power */
                        QIMsgElement qimsgele = ObjComm.objhelper.GetQIdecodedElement(Qilist[1].iMsgElements, MsgDecodedEnum.POT_PWR);
                        MsgType mAMsg = MsgType.WPID_4_mA;
                        // A potential power of 0 expects WPID_100_mA; any other value keeps
                        // WPID_4_mA.
                        if (qimsgele.ParamValue == 0)      /*0W*/
                            mAMsg = MsgType.WPID_100_mA;
                        // Checks the WPID message against the chosen current type together with
                        // WPID_SET_BRIDGE_HALF, the type the status prompts label 0x54.
                        ObjComm.objhelper.ValidateWPID(Expphaseobj, Subtest3Res, mAMsg, MsgType.WPID_SET_BRIDGE_HALF, 0);
                        testobj.AddTest(Subtest3Res, true);
                    }
                    else
                    {
                        Subtest2Res.UpdateTestResult(TestResult.Invalid);
                        Subtest2Res.UpdateTestDesc("BSUT not responded with Power_Transmitter_Capability Message.", -1);
                        testobj.AddTest(Subtest2Res, true);
                    }
                }
                else
                {
                    Subtest2Res.UpdateTestResult(TestResult.Invalid);
                    Subtest2Res.UpdateTestDesc("BSUT not responded for General request Message.", -1);
                    testobj.AddTest(Subtest2Res, true);
                }
            }
            else
            {
                Subtest1Res.UpdateTestResult(TestResult.Invalid);
                Subtest1Res.UpdateTestDesc("BSUT could not entered into Negotiation Phase with expected messages.", -1);
                testobj.AddTest(Subtest1Res, true);
            }
            return retresult;
        }

        /// <summary>
        /// Builds the prompts that waitforvalidMsgs watches: General_Request first, then
        /// WPID_SET_BRIDGE_HALF. Each has one text for when the packet is seen and one for while it
        /// is awaited. The final argument 2 equals the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs1()
        {
            List<StatusMessageElement> Msgs = new List<StatusMessageElement>();
            StatusMessageElement RecvElements = new StatusMessageElement(MsgType.General_Request, false, 1);
            RecvElements.strReceivedExpData = "Tester sent General Request data packet.";
            RecvElements.strNotreceivedExpData = "Tester yet to send General Request data packet, please adjust the coil!";
            Msgs.Add(RecvElements);
            StatusMessageElement actRecvElements1 = new StatusMessageElement(MsgType.WPID_SET_BRIDGE_HALF, true, 2);
            actRecvElements1.strReceivedExpData = "Tester sent WPID(0x54) data packet.";
            actRecvElements1.strNotreceivedExpData = "Tester yet to send WPID(0x54) data packet, please adjust the coil!";
            Msgs.Add(actRecvElements1);
            return new StatusMessage(Msgs, 2);
        }
    }
}
