/*
 * Runs the TD_8_4_3 power-transfer capture only when the ESDF marks PRx authentication as
 * supported; otherwise it records the case as TestNotSupported. ExecuteTestcase starts the tester
 * service, triggers the section run, waits for messages and stores one QIvalidationhelper.
 * ValidateTest then hands the first stored helper to ValidateSubtest. ValidateSubtest takes the
 * data packets logged between attach and detach, keeps at most 1000, and derives up to four
 * sub-results: the packet count, authentication within the first 250 packets, ATN responses, and
 * whether each ATN-triggered pair of ADT packets is identical. The isAuthSup flag read in the
 * constructor gates both execution and validation.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static QiDataResultsModel.CommonHelper;


namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /*NTLT-1433
    * TD_8_4_3_PRX_CPX_POW_S11_ADT_002.cs
    * PRX CPX POW 01 EPP_MPP ASK Power Transfer Phase ADT TD_8_4_3 Verify PRx sends 1000 data packets
    * The purpose of this test is to verify that the PRx PCT contains ≥ 1000 data packets.
    * */

    public class TD_8_4_3_PRX_CPX_POW_S11_ADT_002 : iTestCase
    {
        #region public parameter Defined

        /// <summary>
        /// ExecuteTestcase and ValidateTest both read testCase.TestId or testCase.TestResultObject
        /// without a null check, so this must be assigned before either is called.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// The constructor fills this from GetTesterCommCfgObject. ValidateSubtest uses this
        /// property and its backing field m_ObjComm interchangeably, so they always refer to the
        /// same object.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
         /// <summary>
         /// Holds one captured message set per selected execution, but ValidateTest only ever reads
         /// the element at index 0.
         /// </summary>
         public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        /// <summary>
        /// Filled once in the constructor from the ESDF PRx_Authentication_Supported element. When
        /// false, ExecuteTestcase records TestNotSupported and ValidateTest leaves the result
        /// untouched.
        /// </summary>
        bool  isAuthSup = false;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Construction sets pTPhaseCheck on ModuleHelperTPT.testSpecificPhaseCheck and reads the
        /// authentication flag, so both take effect as soon as the object exists, before
        /// ExecuteTestcase runs.
        /// </summary>
        public TD_8_4_3_PRX_CPX_POW_S11_ADT_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PRx_Authentication_Supported, out isAuthSup);


        }
        /// <summary>
        /// Auth is sent in the first 250 data packets in Ptx and cApp sends 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // retVal is never reassigned, so the method returns false on every path; the outcome
            // is carried on testCase.TestResultObject.
            bool retVal = false;
            if (isAuthSup)
            {
                // Stop_Service below runs whether or not the case is selected, so every
                // Start_Service here is paired with a stop.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the power-transfer section run with the arguments 10, 1 and the PM
                    // coil, then waits up to the ten-minute timing parameter for messages.
                    ObjComm.startTestCase_V201(SectionID_V201.PowerTranferSection, 10, 1, CoilType.PM_Coil);
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Getupdatedmsgs is read only after waitforvalidMsgs returns, so the stored
                    // helper holds whatever was captured by then.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All_Tests_MPP, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // For an unsupported PRx, a sub-test numbered 1 is added as TestNotSupported, and
                // ValidateTest later does nothing because isAuthSup is still false.
                QITestResult qITestResult = new QITestResult("Testcase is applicable to PRx's supporting Authentication", 1);
                qITestResult.UpdateTestResult(TestResult.TestNotSupported);
                testCase.TestResultObject.AddTest(qITestResult, true);
            }
            return retVal;
        }
        /// <summary>
        /// Validates Test Result
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            // Returns false on every path. An exception thrown during validation is logged, not
            // rethrown, so any sub-tests added before it stay in place.
            bool retVal = false;
            try
            {
                if (isAuthSup)
                {
                    // An empty list means ExecuteTestcase stored nothing, for example when the
                    // case was not selected, so the case is marked NotCaptured.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        // Re-applies the result object's own current TestResult after the
                        // sub-tests have been added.
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.NotCaptured);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Four sub-tests are numbered 1 to 4. Each is added to testobj only on the branches
            // that reach it, so the final set depends on the capture.
            QITestResult QI_8_4_3 = new QITestResult(string.Format("TD_8_4_3 : Verify PRx sent 1000 data packets"), 1);
            QITestResult QI_8_4_3_a = new QITestResult(string.Format("TD_8_4_3 : Verify ATN response for every second ADT packet"), 2);
            QITestResult QI_8_4_3_b = new QITestResult(string.Format("TD_8_4_3 : Verify two identical ADT data packets"), 3);
            QITestResult QI_8_4_3_c = new QITestResult(string.Format("TD_8_4_3 : PRx to initiate Authentication within 250 data packet"), 4);
            try
            {
                // An empty filtered list is reported on testobj itself as a Digital Ping failure,
                // without adding any sub-test.
                List<iMsg> filteredlist = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (filteredlist.Count > 0)
                {
                    // find the adt packets logged after attach in from filtered list of msgs 
                    List<QIMsg> AllADtPackets = filteredlist.FindAll(x => x.msgCategory == MsgCategory.Data).Cast<QIMsg>().ToList();

                    // Cast<QIMsg> requires every Data-category entry to be a QIMsg; a mismatch
                    // throws and is logged by the catch at the end of the method.
                    if (AllADtPackets?.Count > 0)
                    {
                        List<QIMsg> ADTpackets = AllADtPackets;
                        // With 1200 data packets, the first 1000 are kept and the sub-test passes.
                        // With 640, all 640 are kept, the sub-test is NotCaptured with that count,
                        // and the later checks run on those 640.
                        if (AllADtPackets.Count >= 1000)
                        {
                            ADTpackets = AllADtPackets.GetRange(0, 1000);
                            QI_8_4_3.UpdateTestResult(TestResult.PASS);
                            QI_8_4_3.UpdateTestDesc("TPT logged 1000 data packets");
                        }
                        else
                        {
                            QI_8_4_3.UpdateTestDesc(string.Format("TPT logged " + ADTpackets.Count + " data packets"));
                            QI_8_4_3.UpdateTestResult(TestResult.NotCaptured);
                        }
                        // The timing span runs from the start of the first kept packet to the end
                        // of the last one; the list is non-empty here because of the Count check
                        // above.
                        ModuleHelperTPT.Map_TestResult_Timing(QI_8_4_3, ADTpackets.First().dStartTime, ADTpackets.Last().dStopTime);
                        testobj.AddTest(QI_8_4_3, true);

                        // With 250 or fewer kept packets, the authentication sub-test (4) is never
                        // evaluated or added.
                        if (ADTpackets.Count > 250)
                        {
                            List<QIMsg> first250ADtpackets = ADTpackets;
                            first250ADtpackets = ADTpackets.GetRange(0, 250);

                            // The first of the first 250 packets whose msgType is in
                            // CommonHelper.allADTpackets counts as the start of authentication.
                            QIMsg AuthInfo = first250ADtpackets.Find(x => CommonHelper.allADTpackets.Contains(x.msgType));
                            if (AuthInfo != null)
                            {
                                QI_8_4_3_c.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithMapping(QI_8_4_3_c, AuthInfo, "PRx initiated Authentication in the first 250 data packets");
                            }
                            else
                            {
                                QI_8_4_3_c.UpdateTestResult(TestResult.NotCaptured);
                                QI_8_4_3_c.UpdateTestDesc("PRx failed to initiate Authentication in the first 250 data packets");
                            }
                            testobj.AddTest(QI_8_4_3_c, true);
                        }
                        //  find the responses to the adt packets.. //filer the logged list and return valid ADt packets
                        List<QIMsg> validADtPackets = ADTpackets.Where(x => CommonHelper.allADTpackets.Contains(x.msgType)).ToList();

                        // An ADT packet whose response in the full message list is ATN is paired
                        // with the next ADT packet, and the index then skips past that partner.
                        // Example with A0..A3: A0 answered by ATN gives the pair (A0,A1) and i
                        // moves to 2; A2 without ATN is skipped; A3 with ATN has no successor, so
                        // no pair forms.
                        List<List<QIMsg>> consecutivepairedADtpackets = new List<List<QIMsg>>();
                        // Keeps only the first ATN response found, which later becomes the mapping
                        // target for sub-test 2.
                        QIMsg atn = null;
                        for (int i = 0; i < validADtPackets.Count; i++)
                        {
                            QIMsg Curadt = validADtPackets[i];
                            // Responses are looked up in QiPktData.qIMsgs, not in the
                            // attach/detach-filtered list.
                            QIMsg resp = m_ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, Curadt, MsgDecodedEnum.ATN);
                            // check any response for atn 
                            if (resp != null)
                            {
                                if (resp.msgType == MsgType.ATN)
                                {
                                    //find the identical pair of consecutive adt packets 
                                    if (atn == null)
                                        atn = resp;

                                    // A single ATN response anywhere in the walk sets sub-test 2
                                    // to PASS, and nothing later in the loop sets it back.
                                    QI_8_4_3_a.UpdateTestResult(TestResult.PASS);
                                    //get the next paired message 
                                    if (i + 1 < validADtPackets.Count)
                                    {
                                        QIMsg next = validADtPackets[i + 1];
                                        List<QIMsg> pair = new List<QIMsg>() { Curadt, next };
                                        consecutivepairedADtpackets.Add(pair);
                                        i++;
                                    }
                                }
                            }
                        }

                        // Pairs are checked in order. The first pair whose msgType or PktByteList
                        // differ sets FAIL, adds sub-test 3 and ends the scan.
                        if(consecutivepairedADtpackets.Count > 0)
                        {
                            QIMsg consecutive1 = null;
                            QIMsg consecutive2 = null;
                            foreach (List<QIMsg> pair in consecutivepairedADtpackets)
                            {
                                consecutive1 = pair[0]; consecutive2 = pair[1];
                                if (consecutive1.msgType == consecutive2.msgType && consecutive1.PktByteList.SequenceEqual(consecutive2.PktByteList))
                                {
                                    QI_8_4_3_b.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    QI_8_4_3_b.UpdateTestResult(TestResult.FAIL);
                                    m_ObjComm.objhelper.UpdateTestResultswithTimeMapping(QI_8_4_3_b, consecutive1.dStartTime, consecutive2.dStartTime, "Logged data pair consists of different data packets (header and/or data content)");
                                    testobj.AddTest(QI_8_4_3_b,true);
                                    break;
                                }

                            }

                            // Sub-test 2 is added on both branches; when it passed, it is mapped
                            // to the first ATN held in atn.
                            if(QI_8_4_3_a.TestResult== TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(QI_8_4_3_a, atn, "TPT responded with ATN to every second ADT data packet");
                            }
                            else
                            {
                                QI_8_4_3_a.UpdateTestResult(TestResult.NotCaptured);
                                QI_8_4_3_a.UpdateTestDesc("TPT failed to send ATN response to every second ADT data packet");

                            }
                            testobj.AddTest(QI_8_4_3_a, true);
                            // After a scan with no mismatch, consecutive1 and consecutive2 still
                            // hold the last pair, so the PASS mapping runs from that pair's first
                            // start to its second stop. On FAIL the sub-test was already added
                            // inside the loop, so it is not added again.
                            if(QI_8_4_3_b.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(QI_8_4_3_b, consecutive1.GlobalPktIndex, consecutive1.dStartTime, consecutive2.dStopTime, "All logged data packet pairs consist of two identical ADT data packets (both header and Data content)");
                                testobj.AddTest(QI_8_4_3_b, true);
                            }
                        }
                        else
                        {
                            // When no pair exists, the ATN sub-test is recorded as PASS only if an
                            // ATN response was found, while the identical-pair sub-test is never
                            // added.
                            QI_8_4_3_a.UpdateTestResult(atn != null ? TestResult.PASS : TestResult.NotCaptured);
                            QI_8_4_3_a.UpdateTestDesc("TPT has not logged a pair of ADT data packets");
                            testobj.AddTest(QI_8_4_3_a, true);
                        }
                    }
                    else
                    {
                        // No Data-category message is in the filtered list, so only the case-level
                        // result is set to NotCaptured and no sub-test is added.
                        testobj.UpdateTestResult(TestResult.NotCaptured);
                        testobj.UpdateTestDesc("TPT unable to log Data packets");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NotCaptured);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }

            }
            catch (Exception EX)
            {
                // Any exception is logged with the method name and swallowed, so sub-tests added
                // before it stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, EX));
            }


        }
        /// <summary>
        /// Builds a StatusMessage with no elements, which is passed to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var SMsgelements = new List<StatusMessageElement>();
            return new StatusMessage(SMsgelements);
        }
    }
}
