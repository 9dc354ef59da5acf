/*
 * Runs a power-transfer case on the fixed coil MP_A11_PTx and checks the result. The BSUT must
 * stay in the power transfer phase for at least 12, and a SigStrengthPkt, EPP_16, ACK_OR_ATN_MSG
 * sequence must appear with timing limits between its messages. ExecuteTestcase records one
 * capture between Start_Service and Stop_Service when the case is selected, and stores it in the
 * helper list. ValidateTest passes element 0 to ValidateSubtest3, which adds duration, sequence
 * and timing sub-results. Unlike the negotiation cases, there is no profile check, and no branch
 * sets PASS before validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Net.Sockets;
using System.Windows.Forms;

using System.Threading;


using AppFrameWork;
using QiDataResultsModel;
using System.ComponentModel.DataAnnotations;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_5_1_Test_16b : iTestCase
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
        /// Backing field for testCase; it must be set before ExecuteTestcase, which reads TestId
        /// and TestResultObject from it.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Captures from ExecuteTestcase; only element 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_5_3_5_1_Test_16b()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public Boolean ExecuteTestcase()
        {
            Boolean retResult = false;
            ObjComm.Start_Service(testObj.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //This is the test description for the above mentioned TD
                String TestDesc = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase ot not," + Environment.NewLine +
     "Update PASS if enters. else FAIL" + Environment.NewLine;
                /* Send invalid PT 0xE2 packet */
                ObjComm.StartTestCase(21, 3, CoilType.MP_A11_PTx, false, true,true);
                // The coil is set to ignore, and after a 500 pause through WaitFor it is set to
                // polled. The wait on the AddStatusMsgs16b prompts follows, and the capture is
                // read only after that.
                ObjComm.Pol_UserInteractions(TestAction.UserIgnorePkt, CoilType.MP_A11_PTx);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.PolledPkt, CoilType.MP_A11_PTx);
                /* Wait for Power Transfer */
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs16b());
                
                // A skip during the wait records SKIPPED, but the capture is still added, so
                // ValidateTest later turns SKIPPED into DONT_KNOW.
                if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.MP_A11_PTx));
            }
            ObjComm.Stop_Service(testObj.TestId);
            return retResult;
        }

        public Boolean ValidateTest()
        {
            Boolean retResult = false;
            // This case has no not-applicable PASS, so an empty capture list is marked Invalid
            // whatever the current result is.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testObj = testCase.TestResultObject;
                if (testObj.TestResult == TestResult.SKIPPED)
                    testObj.TestResult = TestResult.DONT_KNOW;
                /* Update sub test results with expected results */
                else
                    ValidateSubtest3(testObj, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retResult;
        }

        /// <summary>
        /// Every step runs inside one try. An exception, such as First() or Last() on an empty
        /// message list, ends validation with only the sub-results added so far.
        /// </summary>
        public Boolean ValidateSubtest3(QITestResult testobj, QIvalidationhelper QipktData)
        {
            Boolean retResult = false;
            try
            {
                QITestResult Subtest1Res = new QITestResult("TD 5_3_5_1_#16(b)(1.a) : Establish communication and continue into power transfer phase.", 1);
                QITestResult Subtest2Res = new QITestResult("TD 5_3_5_1_#16(b)(1.b) : Verify the Packet sequence", 2);
                QITestResult Subtest4Res = new QITestResult("TD 5_3_5_1_#16(b)(1.d) : Verify Tsilent", 4);

                /* Fetch only 16(b)packt order order */
                List<MsgType> expectedSequence = new List<MsgType>()
                        {MsgType.SigStrengthPkt,
                         MsgType.EPP_16,
                         MsgType.ACK_OR_ATN_MSG,};
                QIPhaseControl Expphaseobjs = ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                // With no power transfer phase in the capture, only sub-result 1 is added, marked
                // Invalid.
                if (Expphaseobjs != null)
                {
                    /* Fetch the duration BSUT stayed in PT */
                    QIMsg minqi = Expphaseobjs.qIMsgs.First();
                    QIMsg maxqi = Expphaseobjs.qIMsgs.Last();
                    // The duration runs from the start of the first message to the stop of the
                    // last. For example, a start of 2.0 and a stop of 15.5 give 13.5, which
                    // passes; a span of 11.9 fails.
                    double span = maxqi.dStopTime - minqi.dStartTime;
                    if (span >= 12)
                    {
                        Subtest1Res.UpdateTestResult(TestResult.PASS);
                        Subtest1Res.UpdateTestDesc("BSUT stayed in Power Transfer phase for more than 12seconds", -1);
                    }
                    else
                    {
                        Subtest1Res.UpdateTestResult(TestResult.FAIL);
                        Subtest1Res.UpdateTestDesc("BSUT not stayed in Power Transfer phase for atleast 12 seconds", -1);
                    }
                    testobj.AddTest(Subtest1Res, true);

                    List<QIMsg> qi;
                    List<MsgType> outSeq;
                    /* Validate Packet Data */
                    qi =  m_ObjComm.objhelper.GetQImsgSequencefromList(Expphaseobjs.qIMsgs, expectedSequence, out outSeq);
                    // Three matches are needed because qi[0] to qi[2] are read below; fewer lead
                    // to an Invalid sequence sub-result, and the timing sub-result is not added.
                    if (qi.Count >= 3)
                    {
                        Subtest2Res.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(Subtest2Res, true);

                        /* Validate Tsilent */
                        ObjComm.objhelper.validateTimingbetweenMsgs(Subtest4Res, qi[0], qi[1], 0.03);
                        ObjComm.objhelper.validateTimingbetweenMsgs(Subtest4Res, qi[1], qi[2], 0.006);

                        testobj.AddTest(Subtest4Res, true);
                    }
                    else
                    {
                        Subtest2Res.UpdateTestResult(TestResult.Invalid);
                        Subtest2Res.UpdateTestDesc("Tester established connection to power transfer phase without Proprietary packets ,Verify setup and re-run again.", -1);
                        testobj.AddTest(Subtest2Res, true);
                    }
                }
                else
                {
                    Subtest1Res.UpdateTestResult(TestResult.Invalid);
                    Subtest1Res.UpdateTestDesc("Tester could not establish connection to power transfer phase with Proprietary packets ,Verify setup and re-run again.", -1);
                    testobj.AddTest(Subtest1Res, true);
                }
            }
            catch (Exception ex)
            {
            }
            return retResult;
        }

        /// <summary>
        /// Prompts for the wait: SigStrengthPkt for communication established, then ACK_OR_ATN_MSG
        /// for the two messages the prompt text names 0xE2 and 0x58. EPP_16 has no prompt of its
        /// own, and the count 2 equals the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs16b()
        {
            List<StatusMessageElement> Msgs = new List<StatusMessageElement>();
            StatusMessageElement RecvElements = new StatusMessageElement(MsgType.SigStrengthPkt, false, 1);
            RecvElements.strReceivedExpData = "Tester establishes Communication with BSUT.";
            RecvElements.strNotreceivedExpData = "Tester yet to establishes Communication with BSUT, please adjust the coil!";
            Msgs.Add(RecvElements);
            StatusMessageElement actRecvElements1 = new StatusMessageElement(MsgType.ACK_OR_ATN_MSG, false, 2);
            actRecvElements1.strReceivedExpData = "Tester sent Proprietary 0xE2 and 0x58 messages.";
            actRecvElements1.strNotreceivedExpData = "Tester yet to send Proprietary messages, please adjust the coil !";
            Msgs.Add(actRecvElements1);
            return new StatusMessage(Msgs, 2);
        }
    }
}
