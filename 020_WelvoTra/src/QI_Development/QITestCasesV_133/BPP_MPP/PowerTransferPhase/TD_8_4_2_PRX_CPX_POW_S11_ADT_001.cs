/*
 * Checks a power receiver's authentication data traffic during power transfer, but only when the
 * project configuration says the receiver supports authentication. ExecuteTestcase starts the
 * tester service, runs the selected test section and stores the captured messages in the
 * validation helper list. ValidateTest must run afterwards, because it reads the first stored
 * helper and passes it to ValidateSubtest. ValidateSubtest records up to four subresults: whether
 * more than 1000 data packets were logged, whether authentication started within the first 250,
 * whether the tester NAKed ADT packets, and whether each NAKed packet was followed by an identical
 * copy.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static QiDataResultsModel.CommonHelper;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_2_PRX_CPX_POW_S11_ADT_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Read once in the constructor from the ESDF entry for authentication support; when false,
        /// execution records an NA result and validation does nothing.
        /// </summary>
        private bool isAuthSup;
        #region properties
        public TestCaseDetails testCase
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
        /// Filled by ExecuteTestcase and read by ValidateTest, so execution must come first; only
        /// the element at index 0 is validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        public TD_8_4_2_PRX_CPX_POW_S11_ADT_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // This is a static flag reached through ModuleHelperTPT, so it is shared state rather
            // than part of this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            // The value extracted here decides applicability for both ExecuteTestcase and
            // ValidateTest.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.Authentication_Support_PTx, out isAuthSup);
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            if (isAuthSup)
            {
                // The service is started before the selection check and stopped after it, so it is
                // bracketed even when this test is not selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testObj.TestResultObject.m_IsSelected)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.PTPWPhase_Sec_3, 9, 1, CoilType.CoilA11);
                    // Blocks until valid messages arrive or the ten-minute delay elapses; for this
                    // test AddStatusMsgs supplies a status message whose element list is empty.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                    // Messages are only captured when the test is selected; otherwise the list
                    // stays empty and ValidateTest reports a FAIL for incomplete capture.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testObj.TestResultObject.TestCoilType));
                }
                m_ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // The NA subresult is added so the report shows why nothing ran.
                QITestResult objResTestStart = new QITestResult("Testcase is applicable to PRx's supporting Authentication", 1);
                objResTestStart.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.AddTest(objResTestStart, true);
            }
           
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (isAuthSup)
                {
                    // An empty list means nothing was captured, for example because the test was
                    // not selected.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result object keeps whatever state it had when
                // the throw happened.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_NORMAL, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }
        /// <summary>
        /// if (N>1000) testpass; else testfail
        /// </summary>
        

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // All four subresults are created up front, but each is added to testobj only on the
            // paths that reach it: subtest 4 is absent when 250 or fewer data packets exist, and
            // subtest 3 is absent when no pair was logged.
            QITestResult objResSubTest1 = new QITestResult("TD_8_4_2 : Verify PRx sent 1000 data packets", 1);
            QITestResult objResSubTest2 = new QITestResult("TD_8_4_2 : Verify NAK response for every 2nd ADT packet", 2);
            QITestResult objResSubTest3 = new QITestResult("TD_8_4_2 : Verify two identical ADT data packets", 3);
            QITestResult objResSubTest4 = new QITestResult("TD_8_4_2 : PRx to initiate Authentication within 250 data packet", 4);
            try
            {
                // Narrows all captured messages to one attach/detach pair through ModuleHelperTPT;
                // a null or empty result is reported as a failed digital ping.
                List<iMsg> qimsgList = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (qimsgList?.Count > 0)
                {
                    List<QIMsg> dataMsgs = qimsgList.FindAll(x => x.msgCategory == MsgCategory.DIGITAL).Cast<QIMsg>().ToList();
                    if (dataMsgs?.Count > 0)
                    {
                        List<QIMsg> datamsglst = dataMsgs;
                        // Keeps at most the first 1000 digital packets: 1200 logged packets become
                        // packets 0 to 999, while 600 stay as they are.
                        datamsglst = dataMsgs.Count > 1000 ? dataMsgs.GetRange(0, 1000) : dataMsgs;
                        //Sub test 1
                        objResSubTest1.UpdateTestResult(dataMsgs.Count > 1000 ? TestResult.PASS : TestResult.FAIL);                        
                        // The verdict uses the untrimmed count and needs strictly more than 1000,
                        // so exactly 1000 packets fail. The mapping and the logged count use the
                        // trimmed list, so the count shown never exceeds 1000.
                        m_ObjComm.objhelper.UpdateTestResultswithMapping(objResSubTest1, datamsglst.First().GlobalPktIndex, datamsglst.First().dStartTime, datamsglst.Last().dStopTime, String.Format("TPT logged {0} data packets", datamsglst.Count));
                        testobj.AddTest(objResSubTest1, true);

                        // Subtest 4 needs more than 250 packets in the trimmed list; with 250 or
                        // fewer it is neither run nor recorded.
                        if (datamsglst.Count > 250)
                        {
                            List<QIMsg> Packtets_250 = datamsglst;
                            Packtets_250 = datamsglst.GetRange(0, 250);
                            // allADTpackets comes from the static CommonHelper import; the first
                            // packet whose type is in it counts as the start of authentication.
                            QIMsg Auth_Msg = Packtets_250.Find(x => allADTpackets.Contains(x.msgType));
                            if (Auth_Msg != null)
                            {
                                objResSubTest4.UpdateTestResult(TestResult.PASS);
                                m_ObjComm.objhelper.UpdateTestResultswithMapping(objResSubTest4, Auth_Msg , "PRx initiated Authentication in the first 250 data packets");
                            }
                            else
                            {
                                objResSubTest4.UpdateTestResult(TestResult.FAIL);
                                objResSubTest4.UpdateTestDesc("PRx failed to initiate Authentication in the first 250 data packets", -1);
                            }                           
                            testobj.AddTest(objResSubTest4, true);
                        }
                        //Sub test 2&3
                        List<QIMsg> qIMsg_ADTpackets = datamsglst.Where(x => allADTpackets.Contains(x.msgType)).ToList();
                        // Each inner list holds one NAKed ADT packet and the ADT packet that
                        // follows it.
                        List<List<QIMsg>> sendAdatpaketnNakpackets = new List<List<QIMsg>>();
                        QIMsg validResponse_Msg = null;
                        for (int i = 0; i < qIMsg_ADTpackets.Count; i++)
                        {
                            QIMsg adtmsg = qIMsg_ADTpackets[i];
                            // Looks up the tester's reply to this ADT packet among all decoded
                            // messages, not only the trimmed list.
                            QIMsg qIMsg_Nak = m_ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, adtmsg, MsgDecodedEnum.PMC_STATUS_COMMAND);
                            if (qIMsg_Nak != null)
                            {
                                if (qIMsg_Nak.msgType == MsgType.CommNak)
                                {
                                    // Only the first NAK is kept; it is the packet later mapped to
                                    // a passing subtest 2.
                                    if (validResponse_Msg == null) validResponse_Msg = qIMsg_Nak;
                                    // A single NAK is enough for PASS; later ADT packets without a
                                    // NAK do not lower it.
                                    objResSubTest2.UpdateTestResult(TestResult.PASS);
                                    if (i + 1 < qIMsg_ADTpackets.Count)
                                    {
                                        QIMsg secAdtmsg = qIMsg_ADTpackets[i + 1];
                                        List<QIMsg> ADTs = new List<QIMsg>() { adtmsg, secAdtmsg };
                                        sendAdatpaketnNakpackets.Add(ADTs);
                                        // Skips the partner packet so it cannot open a pair of its
                                        // own. For example, with ADT packets A0 to A3 and A0
                                        // NAKed, the pair is (A0, A1) and the loop resumes at A2;
                                        // a NAK on the last packet forms no pair.
                                        i++;                                        
                                    }
                                }
                            }
                        }
                        if (sendAdatpaketnNakpackets.Count > 0)
                        {
                            QIMsg identical1stadtpacket = null;
                            QIMsg identical2ndedtpacket = null;
                            foreach (var item in sendAdatpaketnNakpackets)
                            {
                                identical1stadtpacket = item[0];
                                identical2ndedtpacket = item[1];
                                // A pair matches only if both the type and every raw packet byte
                                // agree.
                                if (identical1stadtpacket.msgType == identical2ndedtpacket.msgType && identical1stadtpacket.PktByteList.SequenceEqual(identical2ndedtpacket.PktByteList))
                                {
                                    objResSubTest3.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    objResSubTest3.UpdateTestResult(TestResult.NONE);
                                    m_ObjComm.objhelper.UpdateTestResultswithTimeMapping(objResSubTest3, identical1stadtpacket.dStartTime, identical2ndedtpacket.dStartTime, "Logged data pair consists of different data packets (header and/or data content)");
                                    testobj.AddTest(objResSubTest3, true);
                                    // The first mismatching pair ends the scan, so later pairs are
                                    // not checked and subtest 3 is added here with NONE.
                                    break;
                                }
                            }
                            if(objResSubTest2.TestResult == TestResult.PASS)
                                m_ObjComm.objhelper.UpdateTestResultswithMapping(objResSubTest2, validResponse_Msg, "TPT responded with NAK to every second ADT data packet");
                            else
                            {
                                objResSubTest2.UpdateTestResult(TestResult.FAIL);
                                objResSubTest2.UpdateTestDesc("TPT failed to send NAK response to every second ADT data packet", -1);
                            }
                            testobj.AddTest(objResSubTest2, true);
                            if (objResSubTest3.TestResult == TestResult.PASS)
                            {
                                // After a full loop without a mismatch, the two loop variables
                                // hold the last pair, so the mapping runs from that pair's first
                                // packet to its second.
                                m_ObjComm.objhelper.UpdateTestResultswithMapping(objResSubTest3, identical1stadtpacket.GlobalPktIndex, identical1stadtpacket.dStartTime, identical2ndedtpacket.dStopTime, "All logged data packet pairs consist of two identical ADT data packets (both header and Data content)");
                                testobj.AddTest(objResSubTest3, true);
                            }
                        }
                        else
                        {
                            // With no ADT pair logged, subtest 2 is reported as a pass only if a
                            // NAK was found, and subtest 3 is never recorded.
                            objResSubTest2.UpdateTestResult(validResponse_Msg != null ? TestResult.PASS : TestResult.FAIL);
                            objResSubTest2.UpdateTestDesc("TPT has not logged a pair of ADT data packets", -1);
                            testobj.AddTest(objResSubTest2, true);
                        }
                    }
                    else
                    {
                        // With no digital packets, the whole test object is failed directly
                        // instead of any subresult.
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("TPT unable to log Data packets", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_NORMAL, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }
        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs; for this test its element list is
        /// empty.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusList = new List<StatusMessageElement>();
            return new StatusMessage(statusList, 1);
        }
    }
}
