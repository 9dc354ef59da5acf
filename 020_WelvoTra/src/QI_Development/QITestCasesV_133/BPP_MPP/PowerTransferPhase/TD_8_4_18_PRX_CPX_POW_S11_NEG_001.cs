/*
 * Runs one BPP/MPP power-transfer capture and grades three checks on it: whether at least 500 data
 * packets were logged, whether Renegotiate data packets appear, and whether the reserved-bit field
 * of each such packet is zero. ExecuteTestcase has to run before ValidateTest, because the
 * captured messages reach validation only through the helper it appends to qIvalidationhelpers.
 * ValidateTest reads only element 0 of that list and passes it to ValidateSubtest, which adds
 * sub-results to the test's result object in the order the checks run.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static WelvoTra.ModuleHelperTPT;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_18_PRX_CPX_POW_S11_NEG_001 : iTestCase
    {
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
        /// Backing fields for the three properties; testObj stays null until a caller assigns
        /// testCase, and every method below dereferences it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Takes the comm config from QI_TesterCommCfg.GetTesterCommCfgObject, starts with an empty
        /// helper list, and sets the pTPhaseCheck flag on testSpecificPhaseCheck before any run.
        /// </summary>
        public TD_8_4_18_PRX_CPX_POW_S11_NEG_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            testSpecificPhaseCheck.pTPhaseCheck = true;

        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run even when the test is not selected; in
        /// that case nothing is captured, the list stays empty and ValidateTest reports NA.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.BPPorMPP, 23, 1, CoilType.T63R44A26);
                // AddStatusMsgs supplies an empty status list here, so no specific status packet
                // is listed for the wait; the ten-minute timing parameter is passed as the wait
                // limit.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the captured messages with index 0 and the coil type; this is the only
                // place the list grows, so ValidateTest's [0] is this capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        /// <summary>
        /// Exceptions are logged and not rethrown, so the result object keeps whatever
        /// ValidateSubtest had set before the throw.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }

        /// <summary>
        /// Builds three sub-results up front, but a sub-result reaches testobj only through
        /// AddTest, so skipped branches leave it out of the report.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)

        {
            bool ret = false;
            QITestResult Itest = new QITestResult("TD_8_4_18 : Verify PRx sent 500 data packets", 1);
            QITestResult Itest1 = new QITestResult("TD_8_4_18 : Verify Nego data packet", 2);
            QITestResult Itest2 = new QITestResult("TD_8_4_18 : verify ReservedBit fields in the logged Reneg data packet", 3);
            try
            {
                // An empty result from GetAttachDetachPairMaxMsgs skips every check and marks the
                // whole test NA.
                var allreceivedMSgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (allreceivedMSgs.Count > 0)
                {
                    var receivedDataPackets = allreceivedMSgs.FindAll(x => x.msgCategory == MsgCategory.DataPacket);

                    if (receivedDataPackets.Count >= 500)
                    {
                        // Only the first 500 data packets are kept, so later checks see just
                        // those; with 730 logged, a Renegotiate packet at position 600 is never
                        // examined.
                        receivedDataPackets = receivedDataPackets.GetRange(0, 500);
                        ObjComm.objhelper.UpdateTestResultswithMapping(Itest, receivedDataPackets.First().GlobalPktIndex, receivedDataPackets.First().dStartTime, receivedDataPackets.Last().dStopTime, "TPT logged more than 500 data packet");
                        Itest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        // Fewer than 500 is NA rather than FAIL, and the list is not trimmed, so
                        // all of, say, 320 packets go on to the Renegotiate check.
                        Itest.UpdateTestResult(TestResult.NA);
                        if (receivedDataPackets.Count > 0)
                            ObjComm.objhelper.UpdateTestResultswithMapping(Itest, receivedDataPackets.First().GlobalPktIndex, receivedDataPackets.First().dStartTime, receivedDataPackets.Last().dStopTime, "TPT logged " + receivedDataPackets.Count.ToString() + " data packet");
                        else
                            Itest.UpdateTestDesc("TPT logged " + receivedDataPackets.Count.ToString() + " data packet");
                    }
                    testobj.AddTest(Itest);
                    if (receivedDataPackets?.Count > 0)
                    {

                        // Itest1 passes whether or not Renegotiate packets exist; only its
                        // description differs.
                        var renegDataPktLst = receivedDataPackets.FindAll(x => x.msgType == MsgType.Renegotiate);
                        if (renegDataPktLst.Count > 0)
                        {
                            Itest1.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(Itest1, renegDataPktLst.First().GlobalPktIndex
                                , renegDataPktLst.First().dStartTime, renegDataPktLst.Last().dStopTime, "TPT has logged Reneg data packet");
                            testobj.AddTest(Itest1);

                            // Values 0, 0, 5 give PASS, PASS, then FAIL and a break, so Itest2 is
                            // added once with FAIL and the PASS block below is skipped.
                            foreach (QIMsg qmsg in renegDataPktLst)
                            {
                                QIMsgElement element = qmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MsgReservedBitFld);
                                // Any nonzero value is reported as a failure.
                                if (element.DecodedVal == 0)
                                {
                                    Itest2.UpdateTestResult(TestResult.PASS);
                                }
                                if (element.DecodedVal != 0)
                                {
                                    Itest2.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Itest2, qmsg.GlobalPktIndex
                                   , qmsg.dStartTime, qmsg.dStopTime, "ReservedBit fields in the logged data packets are not set to ZERO");
                                    testobj.AddTest(Itest2);
                                    break;
                                }
                            }
                            // When no packet failed, the summary maps the first Renegotiate
                            // packet's own start and stop times.
                            if (Itest2.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(Itest2, renegDataPktLst.First().GlobalPktIndex
                                  , renegDataPktLst.First().dStartTime, renegDataPktLst.First().dStopTime, "Reserved Bit fields in the logged Reneg data packets are set to ZERO");
                                testobj.AddTest(Itest2);
                            }
                        }
                        else
                        {
                            // With no Renegotiate packet, Itest2 is never added, so the report
                            // carries only two sub-results.
                            Itest1.UpdateTestResult(TestResult.PASS);
                            Itest1.UpdateTestDesc("TPT has not logged an Reneg data packet");
                            testobj.AddTest(Itest1);
                        }
                    }
                    else
                    {
                        // Itest was already added above, so only the overall result is set to NA
                        // here.
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("TPT unable to log data packets");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                // Sub-results added before an exception stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, $"{MethodBase.GetCurrentMethod().Name}" + ex);
            }
            return ret;
        }
        /// <summary>
        /// Returns a status object with an empty element list and a count of 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status = new List<StatusMessageElement>();
            return new StatusMessage(status, 1);
        }
    }
}
