/*
 * Runs test-specific section 26 on the custom coil and grades the captured messages in two
 * subtests. The first checks that at least 50 IMMEDIATE packets of type 64561 were logged. The
 * second checks that the reserved bit field of the first 50 decodes to zero. ExecuteTestcase must
 * run first, because ValidateTest reads only the first captured helper. Packets are selected from
 * what ModuleHelperTPT.GetAttachDetachPairMaxMsgs returns for all captured messages, and verdicts
 * go into QITestResult objects while the bool returns stay false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Reflection;
using QiDataResultsModel;
using DorvoNor;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest runs, since both read TestId and
    /// TestResultObject from it.
    /// </summary>
    public class TD_8_4_21_PRX_CPX_POW_S11_RPX_002 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Also turns on the shared static pTPhaseCheck flag on ModuleHelperTPT, which stays set
        /// after this object is built.
        /// </summary>
        public TD_8_4_21_PRX_CPX_POW_S11_RPX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Same flow as the other cases with section 26: capture happens only when the case is
        /// selected, Stop_Service always runs, and the return is false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.TestSpecific, 26, 1, CoilType.customCoil);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Message, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <summary>
        /// With no captured helper the whole case is TPT_ERROR; exceptions are only logged, leaving
        /// the result as it stood.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TPT_ERROR);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ObjException)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ObjException));
            }
            return retVal;
        }

        /// <summary>
        /// Returns false in every path. itest is added in each branch that reaches the 50-packet
        /// check, but itest2 is added only after 50 packets were found.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            QITestResult itest = new QITestResult("TD_8_4_21 :Verify PRx sent 50 RP data packets", 1);
            QITestResult itest2 = new QITestResult("TD_8_4_21 :Verify Reserved Bit fields in the logged item data packet", 3);
            try
            {
                // If this helper returned null, the Count below would throw, and the catch would
                // only log it.
                List<iMsg> pt_pkt_falt_Msgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);

                // An empty list marks the whole case TPT_ERROR as not having entered the power
                // transfer phase, and neither subtest is added.
                if (pt_pkt_falt_Msgs.Count > 0)
                {
                    var RPPkt = pt_pkt_falt_Msgs.FindAll(v => v.msgCategory == MsgCategory.IMMEDIATE && (int)v.msgType == 64561);

                    if (RPPkt.Count >= 50)
                    {
                        // Keeps exactly the first 50 packets in capture order; the mapping spans
                        // from the first one's start to the 50th one's stop.
                        RPPkt = RPPkt.GetRange(0, 50);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest, RPPkt.First().GlobalPktIndex, RPPkt.First().dStartTime, RPPkt.Last().dStopTime, "TPT logged 50 RP data packets");
                        itest.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(itest, true);

                        foreach (QIMsg item in RPPkt)
                        {
                            var reservedbit = item.iMsgElements.GetMsgElement(MsgDecodedEnum.ReservedBitField);
                            // Any non-zero value sets FAIL and stops the loop.
                            if (reservedbit.DecodedVal == 0)
                            {
                                // PASS is set once for each zero packet. If a packet with a non-zero
                                // value comes later, it overwrites that PASS and stops the loop.
                                itest2.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.FAIL);
                                // The mapping points at the first packet whose field is non-zero,
                                // and itest2 is added here before the loop stops.
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest2, item.GlobalPktIndex, item.dStartTime, item.dStopTime, "ReservedBit fields in the logged data packets are are set to ONE");
                                testobj.AddTest(itest2, true);
                                break;

                            }
                        }
                        // itest2 is added here only when every reserved field decoded to 0.
                        if (itest2.TestResult == TestResult.PASS)
                        {
                            itest2.UpdateTestDesc(string.Format("ReservedBit fields in the logged RP data packets are set to ZERO "));
                            testobj.AddTest(itest2, true);
                        }
                            
                    }
                    else
                    {
                        // With fewer than 50 packets itest is TPT_ERROR, and the reserved-bit
                        // subtest is never added.
                        itest.UpdateTestResult(TestResult.TPT_ERROR);
                        itest.UpdateTestDesc(string.Format("TPT has not logged an 50 RP data packets"));
                        testobj.AddTest(itest, true);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.TPT_ERROR);
                    testobj.UpdateTestDesc("TPT failed to enter Power Transfer Phase");
                }
            }
            catch (Exception ObjException)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ObjException);
            }
            return retVal;
        }

        /// <summary>
        /// Returns a status message with no elements for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgsElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgsElements);
        }
    }
}
