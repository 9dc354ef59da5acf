/*
 * Runs a tester session for an authenticated MPP extended-data-stream case, then grades the
 * captured traffic for three things: control stability, the authentication exchange and the time
 * between consecutive SADC/S_ADT packets. ExecuteTestcase must run first, because it stores a
 * QIvalidationhelper built from the captured messages. ValidateTest reads the first stored helper
 * and passes it to ValidateSubtest. ValidateSubtest walks a chain of lookups (EDS phase, EDS
 * message, PTx response, eS_ADT phase), and each missing link ends the checks with one Info or
 * Fail entry. Once the chain is complete, it adds the load, authentication and timing results,
 * with verifyTDTS and getExpectedSequence doing the timing part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Extended_Data_Streams
{
    public class TD_1_10_6_1_MPP_PTX_CPX_XDATAS_DTS_TIMING : iTestCase
    {
        #region TestCaseParams

        /// <summary>
        /// Tester communication object, taken from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor; every session call and every helper lookup below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Captured-message snapshots: ExecuteTestcase appends one per selected run, and
        /// ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        #region Ctor
        public TD_1_10_6_1_MPP_PTX_CPX_XDATAS_DTS_TIMING()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Execute Test Case functions
        /// <summary>
        /// The service is started only when the configuration reports PRx authentication support;
        /// otherwise the whole test is marked FAIL and the tester is not touched. Stop_Service
        /// follows whenever Start_Service ran, even if the case was not selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            if (QIHelper.qIConfiguration.pRx_authSupport)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // An unselected case skips the run, so no helper is added and the list
                // ValidateTest indexes stays empty.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.MPP_Coil;
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.eS_ADT, true, true, null, 0, 0, false, true, -1);
                    // The CPP coil placement prompt comes first, then the MPP coil prompt, and
                    // both precede the wait for messages.
                    ObjComm.Pol_UserInteractions(TestAction.Place_PRU_Coil_1, CoilType.CPP_Coil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place_PRU_Coil_2, coilType, true, true, false);
                    // Waits for valid messages counted from the tester's current update count,
                    // then snapshots them with Getupdatedmsgs into a helper tagged with the coil
                    // type.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_RESULTS, coilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                testObj.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun", -1);
                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return success;
        }
        #endregion ExecuteTestCase

        #region Validate test case function
        /// <summary>
        /// Precondition: ExecuteTestcase has added at least one helper. With an empty list, the [0]
        /// index throws ArgumentOutOfRangeException here, outside ValidateSubtest's try block.
        /// Results are written into testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool otest = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return otest;
        }

        /// <summary>
        /// Each QITestResult below is created up front but added to testobj only when its branch is
        /// reached, so the report lists the stages the trace actually got to.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool otest = false;
            try
            {
               
                var negPhase = new QITestResult("TD_1_10_6_1 : Verify negotiation phase", 1);
                var eds = new QITestResult("TD_1_10_6_1 : Verify EDS packet with response", 4);
                var ptPhase = new QITestResult("TD_1_10_6_1 : Verify power transfer phase", 2);
                var GCert = new QITestResult("TD_1_10_6_1 : Validate Get_Certificate ", 6);
                var cert = new QITestResult("TD_1_10_6_1 : Validate Certificate ", 6);
                var chal = new QITestResult("TD_1_10_6_1 : Validate CHALLENGE ", 6);
                var achal = new QITestResult("TD_1_10_6_1 : Validate CHALLENGE_AUTH ", 6);
                var tdts = new QITestResult("TD_1_10_6_1 : Verify Tdts timing", 6);
                var ctrlstbl = new QITestResult("TD_1_10_6_1 : Verify control stability", 4);



                // Finds the eS_ADC phase holding an ExtendedDataStreamPkt. Its index later bounds
                // the eS_ADT search, and its last message bounds the timing window.
                QIPhaseControl eds_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.eS_ADC, 0, 0, MsgType.ExtendedDataStreamPkt, 0);
                if (eds_360 != null)
                {
                    QIMsg qiMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(eds_360.qIMsgs, MsgType.ExtendedDataStreamPkt, MsgDecodedEnum.MPP_EDS_Payload, -1);
                    if (qiMsg != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_EDS(eds, qiMsg, 2);
                        // The EDS entry is added on this path only when a PTx response to the EDS
                        // message exists; the else branch marks it FAIL and adds it instead.
                        QIMsg ptx_rsp = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(eds_360.qIMsgs, qiMsg);
                        if (ptx_rsp != null)
                        {
                            testobj.AddTest(eds);
                            // The search starts at eds_360.index, so only an eS_ADT phase with an
                            // xDataSet after the EDS phase counts.
                            QIPhaseControl Phase_8 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.eS_ADT, eds_360.index, 0, MsgType.xDataSet, 0);
                            if (Phase_8 != null)
                            {
                                // The ramp end must come after the first message of that phase,
                                // and the XCEV_Ideal assertion after the ramp end; each Find
                                // returns the earliest match.
                                AssersionMsg loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > Phase_8.qIMsgs.First().iMsgInd && x.msgType == Assertion.RampEnd);
                                if (loadrampEnd != null)
                                {
                                    AssersionMsg xcevIdeal = QIPktData.FWassersionMsgs.Find(x => x.msgType == Assertion.XCEV_Ideal && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (xcevIdeal != null)
                                    {
                                        var xcepkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(Phase_8.qIMsgs, xcevIdeal);
                                        if (xcepkt != null)
                                        {
                                            double meanpower = 0;
                                            double mean_starttime = 0;
                                            // Mean power and its start time come from the stable
                                            // window located from the XCE packet's start time; the
                                            // window length sets the end of the mapped time range.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xcepkt.dStartTime, out _, out _, out meanpower, out mean_starttime, out double stable_duration);
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double mintolerance, out _);
                                            // Mean power above the minimum of the tolerance band
                                            // from GetMin_Max_PowerTolerance(5, 5) passes;
                                            // anything else is only Info, not FAIL.
                                            ctrlstbl.UpdateTestResult(meanpower > mintolerance ? TestResult.PASS : TestResult.Info);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ctrlstbl, xcepkt.GlobalPktIndex, mean_starttime, mean_starttime + stable_duration, $"{(ctrlstbl.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached")} at {StaticHelpers.FormatTime(mean_starttime, Units.MICRO)}");
                                        }
                                        else
                                        {
                                            ctrlstbl.UpdateTestDesc($"XCE packet was not found before Power stabilises", -1);
                                            ctrlstbl.UpdateTestResult(TestResult.Info);
                                        }
                                    }
                                    else
                                    {
                                        ctrlstbl.UpdateTestResult(TestResult.FAIL);
                                        ctrlstbl.UpdateTestDesc("Stable operating point was not found after applying target load.", -1);
                                    }
                                }
                                else
                                {
                                    ctrlstbl.UpdateTestResult(TestResult.FAIL);
                                    ctrlstbl.UpdateTestDesc("Target load was not applied.", -1);
                                }
                                // ctrlstbl is added whichever branch ran above. A missing ramp end
                                // or XCEV_Ideal assertion is a FAIL, while a missing XCE packet is
                                // Info, and the authentication and timing checks still follow.
                                testobj.AddTest(ctrlstbl);

                                //Authentication verification: 
                                ObjComm.obj_MPPhelper.validateGet_Certificate(ObjComm.m_StrmSrv.AuthMsgList, GCert);
                                testobj.AddTest(GCert);
                                ObjComm.obj_MPPhelper.validate_Certificate(ObjComm.m_StrmSrv.AuthMsgList, cert);
                                testobj.AddTest(cert);
                                ObjComm.obj_MPPhelper.validate_Challenge(ObjComm.m_StrmSrv.AuthMsgList, chal);
                                testobj.AddTest(chal);
                                ObjComm.obj_MPPhelper.validate_Auth_Challenge(ObjComm.m_StrmSrv.AuthMsgList, achal);
                                testobj.AddTest(achal);

                                //Validate TDTS
                                var tdts_s_adtList = ObjComm.obj_MPPhelper.filterQimsgWithSADT(QIPktData.qIMsgs.FindAll(x => x.iMsgInd > eds_360.qIMsgs.Last().iMsgInd && !x.IsTesterMsg), MsgType.Simultaneous_Auxilory_Data_Control, MsgType.S_ADT, false);
                                verifyTDTS(tdts_s_adtList, tdts);
                                testobj.AddTest(tdts);

                            }
                            else
                            {
                                // Without the eS_ADT phase, none of the control, authentication or
                                // timing results are added, only this Info entry.
                                ptPhase.UpdateTestResult(TestResult.Info);
                                ptPhase.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun", -1);
                                testobj.AddTest(ptPhase);
                            }
                        }
                        else
                        {
                            eds.UpdateTestResult(TestResult.FAIL);
                            eds.UpdateTestDesc("PTx failed to response for Extended data stream packet", -1);
                            testobj.AddTest(eds);
                        }
                    }
                    else
                    {
                        eds.UpdateTestResult(TestResult.Info);
                        eds.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled", -1);
                        testobj.AddTest(eds);
                    }

                }
                else
                {
                    negPhase.UpdateTestResult(TestResult.Info);
                    negPhase.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.", -1);
                    testobj.AddTest(negPhase);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and swallowed. Entries added before it
                // stay in testobj, and the later ones are simply absent.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return otest;
        }
        /// <summary>
        /// Measures the start-time gap between each packet and the next. A gap above 5 (in
        /// dStartTime units) sets FAIL; the first such gap gets a mapped entry and later ones add
        /// descriptions. Gaps within the limit are kept as pairs in newList for the pass report.
        /// Example: start times 0, 2 and 9 give gaps 2 and 7, so the 0–2 pair is kept and the 2–9
        /// gap is mapped as the FAIL.
        /// </summary>
        public void verifyTDTS(List<QIMsg> tdtsList, QITestResult itest)
        {
            double timePassed = 0;
            QIMsg prePacket = null, curPacket = null;
            // Becomes true at the first over-limit gap, so only that gap receives a mapped entry.
            bool isalltdtspassed = false;
            List<List<QIMsg>> newList = new List<List<QIMsg>>();
            // Fewer than two packets give no pair to measure, so this is reported as Info, not
            // Fail.
            if (tdtsList.Count < 2)
            {
                itest.UpdateTestResult(TestResult.Info);
                itest.UpdateTestDesc($"Insufficient SADC & SADT packet was found, verify setup and rerun", -1);
            }
            else
            {
                // The i + 1 check skips the final index, which gives Count - 1 gap measurements.
                for (int i = 0; i < tdtsList.Count; i++)
                {
                    if (i + 1 < tdtsList.Count)
                    {
                        timePassed = tdtsList[i + 1].dStartTime - tdtsList[i].dStartTime;
                        if (timePassed > 5)
                        {
                            itest.UpdateTestResult(TestResult.FAIL);
                            if (!isalltdtspassed)
                            {
                                isalltdtspassed = true;
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, tdtsList[i].GlobalPktIndex, tdtsList[i].dStartTime, tdtsList[i + 1].dStartTime, $"Measured Tdts is {StaticHelpers.FormatTime(timePassed, Units.MICRO)} from {tdtsList[i].msgType} {StaticHelpers.FormatTime(tdtsList[i].dStartTime, Units.MICRO)} to {tdtsList[i + 1].msgType} {StaticHelpers.FormatTime(tdtsList[i + 1].dStartTime, Units.MICRO)}, Limit: tdts ≤ 5000ms ");
                            }
                            else
                                itest.UpdateTestDesc($"Measured Tdts is {StaticHelpers.FormatTime(timePassed, Units.MICRO)} from {tdtsList[i].msgType} {StaticHelpers.FormatTime(tdtsList[i].dStartTime, Units.MICRO)} to {tdtsList[i + 1].msgType} {StaticHelpers.FormatTime(tdtsList[i + 1].dStartTime, Units.MICRO)}, Limit: tdts ≤ 5000ms ", -1);

                        }
                        else
                        {
                            List<QIMsg> temp = new List<QIMsg>
                        {
                            tdtsList[i],
                            tdtsList[i + 1]
                        };
                            newList.Add(temp);

                        }

                    }
                }
                // Reached only when no gap set FAIL; the flag is set only alongside FAIL, so the
                // result written here is PASS.
                if (itest.TestResult != TestResult.FAIL)
                {
                    itest.UpdateTestResult(isalltdtspassed ? TestResult.FAIL : TestResult.PASS);

                    // Picks one in-limit pair per ordering of the two packet kinds. The s_s pair
                    // is mapped, the other three are added as plain descriptions, and an empty
                    // result is skipped by the Count > 1 checks.
                    var s_s = getExpectedSequence(newList, MsgType.Simultaneous_Auxilory_Data_Control, MsgType.S_ADT);
                    var s_r = getExpectedSequence(newList, MsgType.S_ADT, MsgType.S_ADT);
                    var r_s = getExpectedSequence(newList, MsgType.S_ADT, MsgType.Simultaneous_Auxilory_Data_Control);
                    var r_r = getExpectedSequence(newList, MsgType.Simultaneous_Auxilory_Data_Control, MsgType.Simultaneous_Auxilory_Data_Control);

                    if (s_s.Count > 1)
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, s_s[0].GlobalPktIndex, s_s[0].dStartTime, s_s[1].dStartTime, $"Measured Tdts is {StaticHelpers.FormatTime(s_s[1].dStartTime - s_s[0].dStartTime, Units.MICRO)}  from {s_s[0].msgType} {StaticHelpers.FormatTime(s_s[0].dStartTime, Units.MICRO)} to {s_s[1].msgType} {StaticHelpers.FormatTime(s_s[1].dStartTime, Units.MICRO)}, Limit: tdts ≤ 5000ms ");
                    if (s_r.Count > 1)
                        itest.UpdateTestDesc($"Measured Tdts is {StaticHelpers.FormatTime(s_r[1].dStartTime - s_r[0].dStartTime, Units.MICRO)} from {s_r[0].msgType} {StaticHelpers.FormatTime(s_r[0].dStartTime, Units.MICRO)} to {s_r[1].msgType} {StaticHelpers.FormatTime(s_r[1].dStartTime, Units.MICRO)}, Limit: tdts ≤ 5000ms ", -1);
                    if (r_s.Count > 1)
                        itest.UpdateTestDesc($"Measured Tdts is {StaticHelpers.FormatTime(r_s[1].dStartTime - r_s[0].dStartTime, Units.MICRO)} from {r_s[0].msgType} {StaticHelpers.FormatTime(r_s[0].dStartTime, Units.MICRO)} to {r_s[1].msgType} {StaticHelpers.FormatTime(r_s[1].dStartTime, Units.MICRO)}, Limit: tdts ≤ 5000ms ", -1);
                    if (r_r.Count > 1)
                        itest.UpdateTestDesc($"Measured Tdts is {StaticHelpers.FormatTime(r_r[1].dStartTime - r_r[0].dStartTime, Units.MICRO)}from {r_r[0].msgType} {StaticHelpers.FormatTime(r_r[0].dStartTime, Units.MICRO)} to {r_r[1].msgType} {StaticHelpers.FormatTime(r_r[1].dStartTime, Units.MICRO)}, Limit: tdts ≤ 5000ms ", -1);

                }

            }
        }
        /// <summary>
        /// Returns the first pair whose first and second packet types match ms1 and ms2, treating
        /// any two types accepted by isS_ADT as the same. With no match, it returns an empty list
        /// rather than null.
        /// </summary>
        public List<QIMsg> getExpectedSequence(List<List<QIMsg>> packets, MsgType ms1, MsgType ms2)
        {

            foreach (var item in packets)
            {
                if (item.Count > 1)
                {
                    if (ms1 == item[0].msgType || (ObjComm.obj_MPPhelper.isS_ADT(item[0].msgType) && ObjComm.obj_MPPhelper.isS_ADT(ms1)))
                    {
                        if (ms2 == item[1].msgType || (ObjComm.obj_MPPhelper.isS_ADT(item[1].msgType) && ObjComm.obj_MPPhelper.isS_ADT(ms2)))
                        {
                            return item;
                        }
                    }
                }
            }
            return new List<QIMsg>();
        }
        #endregion Validate test case function
    }
}
