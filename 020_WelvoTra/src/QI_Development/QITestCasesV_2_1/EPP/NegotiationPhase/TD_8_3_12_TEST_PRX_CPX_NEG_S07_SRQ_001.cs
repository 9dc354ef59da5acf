/*
 * Checks that every Specific Request packet a power receiver sends in the Negotiation Phase
 * carries a request value outside the reserved range. ExecuteTestcase starts the search device
 * power section, waits up to the 5-minute delay and stores one capture. The parameterless
 * ValidateTest then calls its two-argument overload on that first capture. The overload takes the
 * negotiation phase returned by GetMaxPhaseMsgs and keeps the fixed-length packets sent before the
 * first request whose MsgElement_NumbEntEndRsn value is 0. It then judges each request among them.
 * The constructor sets negPhaseCheck on the shared ModuleHelperTPT.testSpecificPhaseCheck.
 */
using AppFrameWork;
using TelbeTix;
using ElteNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static AppFrameWork.AppController;

namespace WelvoTra.QI_Development.QITestCasesV_2_1.EPP.NegotiationPhase
{
    public class TD_8_3_12_TEST_PRX_CPX_NEG_S07_SRQ_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_12_TEST_PRX_CPX_NEG_S07_SRQ_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                ObjComm.startTestCase_V201(SectionID_V201.SearchDevicePower_Section, 3, 1, CoilType.Coil17);
                //Wait for SRQ ENTER NEG PHASE. Post SDP
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            // This method has no try/catch; exceptions are caught only inside the overload.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return status;
        }

        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            QITestResult TD_8312 = new QITestResult("TD_8_3_12 : Verify all SRQ data packets", 3);
            try
            {
                // A null phase means no negotiation phase was found, and the whole result is
                // Aborted.
                QIPhaseControl Qn = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase);
                if (Qn != null)
                {
                    // srq_en is the first request with MsgElement_NumbEntEndRsn equal to 0. Only
                    // fixed-length packets that start strictly before it are kept, so srq_en
                    // itself is excluded, and because it is the first such request, no kept
                    // request has the value 0. Without srq_en, all fixed-length packets of the
                    // phase are used. Example: with srq_en at 4.2, a packet starting at 4.1 is
                    // kept and one at 4.2 is not.
                    QIMsg srq_en = Qn.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.MsgElement_NumbEntEndRsn).DecodedVal == 0.0);
                    List<QIMsg> Srq_sdp = srq_en != null ? Qn.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.FixedLengthMsg && x.dStartTime < srq_en.dStartTime) : Qn.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.FixedLengthMsg);
                    if (Srq_sdp.Count > 0)
                    {
                        var srqmsg = Srq_sdp.FindAll(x => x.msgType == MsgType.Specific_Request);
                        if (srqmsg.Count > 0)
                        {
                            double numaval = 0;
                            // Allowed values are 0 up to reservedreq inclusive, or 240 and above.
                            // reservedreq is 6, raised to 8 in EppApp mode.
                            double reservedreq = 6.0;
                            double RANGEreservedreq = 240.0;
                            if(QIHelper.QIAppmodeTPT == QIAppMode.EppApp)
                            {
                                reservedreq = 8.0;
                            }
                            foreach (var item in srqmsg)
                            {
                                numaval = item.iMsgElements.GetMsgElement(MsgDecodedEnum.MsgElement_NumbEntEndRsn).DecodedVal;
                                // Example with reservedreq 6: values 3, 6 and 240 pass, while 7
                                // and 239 fail. With 8 in EppApp mode, 7 and 8 also pass.
                                if (numaval <= reservedreq || numaval >= RANGEreservedreq)
                                {
                                    TD_8312.UpdateTestResult(TestResult.PASS);
                                    continue;
                                }
                                else
                                {
                                    // The first failing request ends the check at once. Subtest 3
                                    // is added with that packet's mapping and the value shown in
                                    // hex, and later requests are not examined.
                                    TD_8312.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(TD_8312, item, string.Format("TPT logged SRQ data packet with request as 0x{0:X}", (int)numaval) );
                                    testobj.AddTest(TD_8312);
                                    status = false;
                                    return status;
                                }
                            }
                            // Reached only when every request passed. The mapping spans from the
                            // first request's start to the last request's stop.
                            if(TD_8312.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(TD_8312, srqmsg.First().GlobalPktIndex, srqmsg.First().dStartTime, srqmsg.Last().dStopTime, "TPT has not logged SRQ data packets containing a reserved Request," +
                                string.Format(" Requests comprise values in the range of {0} up to and including 0xEF", reservedreq));
                                testobj.AddTest(TD_8312);
                            }

                        }
                        else
                        {
                            // Fixed-length packets exist but none is a Specific Request, so only
                            // this subtest is Aborted.
                            TD_8312.UpdateTestResult(TestResult.Aborted);
                            TD_8312.UpdateTestDesc("TPT failed to log mandatory SRQ data packets in the Negotiation Phase",-1);
                            testobj.AddTest(TD_8312);
                        }

                    }
                    else
                    {
                        // No fixed-length packets fall in the window, so no subtest is added and
                        // the whole result is Aborted.
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase",-1);
                        testobj.UpdateTestResult(TestResult.Aborted);
                    }

                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun",-1);
                    testobj.UpdateTestResult(TestResult.Aborted);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        /// <summary>
        /// Builds a StatusMessage with no entries, which ExecuteTestcase hands to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgIds = new List<StatusMessageElement>();

            return new StatusMessage(MsgIds);
        }
    }
}
