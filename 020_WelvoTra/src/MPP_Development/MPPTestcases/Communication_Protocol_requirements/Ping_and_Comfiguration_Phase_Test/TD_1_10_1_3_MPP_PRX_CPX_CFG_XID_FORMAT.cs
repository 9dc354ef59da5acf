/*
 * Runs and checks one MPP compliance test: the ID packet must follow the signal strength packet,
 * an extended identification (XID) packet must follow the ID packet, and the XID format is then
 * verified. ExecuteTestcase starts the tester service. If the test is selected, it runs a TX
 * no-load capture with the SPPAT_P_001 coil and stores the captured messages in a
 * QIvalidationhelper, then stops the service. ValidateTest must run after that, because it reads
 * the first stored helper and passes it to ValidateSubtest, which records the two subtests on the
 * test's result object.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Ping_and_Comfiguration_Phase_Test
{
    public class TD_1_10_1_3_MPP_PRX_CPX_CFG_XID_FORMAT: iTestCase
    {
        #region VARIABLE DECLARATION
        /// <summary>
        /// The tester object is fetched in the constructor and used for capture and for every
        /// packet lookup during validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase fills this list and ValidateTest reads it, and only element 0 is ever
        /// validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties

        /// <summary>
        /// The caller must set this before either public method runs, since both read TestId and
        /// TestResultObject from it.
        /// </summary>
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
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructors

        public TD_1_10_1_3_MPP_PRX_CPX_CFG_XID_FORMAT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Public interface Methodd

        public bool ExecuteTestcase()
        {
            bool btest_loopstatus = false;

            // The Start_Service and Stop_Service calls bracket the capture, and the stop call runs
            // whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId, null, false);

            // When the test is not selected, nothing is added, so ValidateTest later reports
            // INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.SPPAT_P_001;
                ObjComm.startTestCase_MPP((int)CoilMode_TPT.TX, coilType, MPP_TestCase_Phase_TPT.NO_LOAD, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Messages are read only after the wait returns, and they are tagged with the same
                // coil type used to start the test.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Full, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return btest_loopstatus;
        }

        public bool ValidateTest()
        {
            bool btest_status = false;

            // An empty list means no capture was stored for this run.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, _qivalidation[0]);
                // This writes back the overall result that the subtests left on the result object.
                testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return btest_status;
        }

        /// <summary>
        /// Each lookup depends on the one before it (ping phase, SIG, ID phase, ID, XID), and the
        /// first one that fails decides which subtest is marked INCONCLUSIVE and why.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool btest_status = false;

            QITestResult SubTest1 = new QITestResult("TD_1_10_1_3 : Verify ID packet follows the Sequence : SIG - ID - XID", 1);
            QITestResult SubTest2 = new QITestResult("TD_1_10_1_3 : Verify XID Packet Format", 2);
            
            try
            {
                // The ping phase is the one holding DPPatPck messages, and the SIG packet must be
                // found among them.
                var pingphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, 0, 0, MsgType.DPPatPck);
                if (pingphase != null)
                {
                    QIMsg SIGPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(pingphase.qIMsgs, MsgType.DPPatPck, MsgDecodedEnum.SIGPkt);
                    if (SIGPkt != null)
                    {
                        var IDphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.DigitalPingResponse , 0 ,0 , MsgType.Extended_Identification);
                        if(IDphase != null)
                        {
                            // Order is enforced through message indexes: with SIG at 3, an ID at 5
                            // qualifies, and an XID is then accepted only with an index above 5,
                            // for example 7.
                            QIMsg IDPkt = IDphase.qIMsgs.Find(x => x.msgType == (MsgType.ID_Cap) && x.iMsgInd > SIGPkt.iMsgInd);
                            if (IDPkt != null)
                            {
                                var XIDpkt = IDphase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Extended_Identification && x.iMsgInd > IDPkt.iMsgInd);
                                if (XIDpkt != null)
                                {
                                    SubTest1.UpdateTestResult(TestResult.PASS);
                                    // The mapped span runs from the SIG start time to the XID stop
                                    // time, so it covers the whole sequence.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SubTest1, SIGPkt.iMsgInd, SIGPkt.dStartTime, XIDpkt.dStopTime, "The ID Phase Contains proper sequence  Digital Ping - SIG - ID - XID");
                                    testobj.AddTest(SubTest1);

                                    // The format check writes its verdict into SubTest2 before the
                                    // subtest is recorded.
                                    ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(SubTest2, XIDpkt, 254);
                                    testobj.AddTest(SubTest2);
                                }
                                else
                                {
                                    // In this branch only SubTest2 is recorded and SubTest1 is
                                    // left out.
                                    SubTest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    SubTest2.UpdateTestDesc("XID Packet was not found, Verify setup and rerun");
                                    testobj.AddTest(SubTest2);
                                }
                            }
                            else
                            {
                                SubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                                SubTest1.UpdateTestDesc("Identification Packet was not found");
                                testobj.AddTest(SubTest1);
                            }
                        }
                        else
                        {
                            SubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                            SubTest1.UpdateTestDesc("Identification Phase was not found, verify setup and rerun");
                            testobj.AddTest(SubTest1);
                        }
                    }
                    else
                    {
                        SubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        SubTest1.UpdateTestDesc("Signal Strength Packet was not found");
                        testobj.AddTest(SubTest1);
                    }
                }
                else
                {
                    SubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    SubTest1.UpdateTestDesc("Ping Phase was not found, verify setup and rerun");
                    testobj.AddTest(SubTest1);
                }
            }
            catch (Exception e)
            {
                // An exception is logged with the test id, and any subtest not yet added when it
                // was thrown is not recorded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + e);
            }
            return btest_status;
        }
        #endregion
    }
}
