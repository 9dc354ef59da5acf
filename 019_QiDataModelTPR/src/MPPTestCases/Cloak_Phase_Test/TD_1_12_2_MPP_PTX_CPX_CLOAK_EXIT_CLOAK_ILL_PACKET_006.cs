/*
 * Runs one cloak-phase test case and checks that the transmitter stops within 28 ms after two
 * illegal packets seen in the 369 kHz phase. ExecuteTestcase drives the tester and stores the
 * captured messages as a QIvalidationhelper. ValidateTest passes the first stored helper to
 * ValidateSubtest. ValidateSubtest walks the captured phases in order: a 369 kHz frequency sweep,
 * a cloak Ready, two IllegalPacket messages, then a Ping-phase Stop. It records PASS, FAIL or
 * HardFail subtests on the result object. ExecuteTestcase must run first with the case selected,
 * or ValidateTest has no helper to read.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    /// <summary>
    /// The three fields are exposed through the iTestCase properties, so callers can replace the
    /// comm object, the test details or the captured data between calls.
    /// </summary>
    public class TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_006 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one entry for each selected run, and ValidateTest reads only
        /// index 0, so later entries are never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_006()
        {
            // The tester comm object comes from the static factory rather than from the caller;
            // the ObjComm setter can still replace it afterwards.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region iTestCase Members implementation
        /// <summary>
        /// This must be set before ExecuteTestcase or ValidateTest, because both read TestId or
        /// TestResultObject from it.
        /// </summary>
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
        /// Excutes Execute test case.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // retVal is never reassigned, so this method returns false whatever the tester
            // reports.
            bool retVal = false;
            // The service starts before the selection check, so an unselected case still starts
            // and stops the service but captures nothing.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType testAntenna = CoilType.CoilC11;
                // The test is started on coil C11 with the 369 kHz illegal-commands phase; the
                // first argument, 3, is passed through unchanged.
                ObjComm.startTestCase_MPP(3, testAntenna, MPP_TestCase_Phase.CLOAK_369KHZ_ILLEGAL_Commands);
                // Ping is sent with NullCoil before TestStart names the test coil, and this order
                // is kept on every run.
                ObjComm.Pol_UserInteractions(TestAction.Ping, CoilType.NullCoil, true);
                ObjComm.Pol_UserInteractions(TestAction.TestStart, testAntenna, true);
                // This blocks until messages newer than the current iFWmsupdateCount arrive or the
                // wait ends. Getupdatedmsgs below depends on it having finished.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.NONE, testAntenna));
            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return retVal;
        }
        /// <summary>
        /// Validates Validate test.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            // If ExecuteTestcase did not add a helper, for example because the case was
            // unselected, the List indexer throws here before validation starts.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return retVal;
        }
        #endregion

        /// <summary>
        /// Validates Validate subtest.
        /// </summary>
        /// <param name="testobj">Obj of QITestResult type</param>
        /// <param name="QiPktData">Obj of QIvalidationhelper type</param>
        /// <returns></returns>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The result is reported only through the subtests added to testobj; this method
            // itself returns false on every path.
            bool retVal = false;
            try
            {
                ///TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET
                ///Checkpoint 1.8.5.3 Ex 3
                /// Action-2: Observe that the PTx sends Ping Frame(369 KHz) and communication established with CPx
                ///Result:- PTx moves in to Ping Phase
                /// Observe that Illegal packet sent by CPx
                ///Result:- PTx sends an NAK message with response value as “Control error: Any other error“
                ///Observe that PTx sends Ping frame or moves to Cloak phase.
                ///       Within 28ms, PTx stops sending the Ping Frame.

                QITestResult subtest1 = new QITestResult("TD_1_12_2: Verify Power Transfer Phase", 1);

                // A subtest is added to testobj only when a branch below reaches it. subtest4 is
                // created with the same number, 3, as subtest3.
                QITestResult subtest2 = new QITestResult("TD_1_12_2: Verify Cloak Phase", 2);

                QITestResult subtest3 = new QITestResult("TD_1_12_2: Verify Illegal Packet", 3);

                QITestResult subtest4 = new QITestResult("TD_1_12_2: Verify tTerminate", 3);

                // Pseq serves only as a null gate. Its contents and index are not used afterwards,
                // so the later searches start from 0 and from illseq.
                var Pseq = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.S_369KHz, 0, 0, MsgType.FreqSweep);
                if (Pseq != null)
                {
                    var illseq = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.S_Cloak, 0, 0, MsgType.Ready);
                    if (illseq != null)
                    {
                        // Cloak is marked PASS as soon as the Ready message is found, before any
                        // illegal packet is checked.
                        subtest2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(subtest2);

                        // The search for illegal packets starts at the cloak sequence's index. Its
                        // own index becomes the start point for the Stop search below.
                        var seq = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.S_369KHz, illseq.index, 2, MsgType.IllegalPacket);

                        // Receive_FS is looked up in the firmware assertion messages whether or
                        // not seq exists, but it is consulted only after exactly two packets are
                        // found.
                        var buFWmsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Receive_FS);

                        if (seq != null)
                        {
                            var IllegalPkts = seq.qIMsgs.FindAll(x => x.msgType == MsgType.IllegalPacket);
                            // Exactly two IllegalPacket messages are required. With one or three,
                            // the else below records a HardFail on subtest3.
                            if (IllegalPkts.Count == 2)
                            {
                                // Despite the indentation, the seq2 block below sits inside this
                                // check. The else that marks subtest2 FAIL handles a missing
                                // Receive_FS message.
                                if (buFWmsg != null)
                                {


                        var seq2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.S_Ping, seq.index, 0, MsgType.Stop);
                        if (seq2 != null)
                        {
                            // tTerminate is the Stop message's end time minus the end time of the
                            // last illegal packet. For example, 1.250 − 1.230 = 0.020 passes,
                            // while 1.260 − 1.230 = 0.030 fails.
                            var tTerminate = seq2.qIMsgs.Find(x => x.msgType == MsgType.Stop).dStopTime - IllegalPkts.Last().dStopTime;

                            // The limit is inclusive, so a gap of exactly 0.028 counts as PASS.
                            if (tTerminate <= 0.028)
                            {
                                subtest4.UpdateTestResult(TestResult.PASS);
                                // The text reports when the last illegal packet ended, not the
                                // measured tTerminate value.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest4, IllegalPkts.Last(), "Measured tTerminate is within limit[<28ms], Measured at " + StaticHelpers.FormatTime(IllegalPkts.Last().dStopTime));
                                testobj.AddTest(subtest4);
                            }
                            else
                            {
                                subtest4.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest4, IllegalPkts.Last(), "Measured tTerminate is not within limit[<28ms], Measured at " + StaticHelpers.FormatTime(IllegalPkts.Last().dStopTime));
                                testobj.AddTest(subtest4);
                            }
                        }
                        else
                        {
                            // A missing Stop in the Ping phase is scored FAIL rather than
                            // HardFail.
                            subtest4.UpdateTestResult(TestResult.FAIL);
                            subtest4.UpdateTestDesc("PTx failed to detach after sending Illegal packet");
                            testobj.AddTest(subtest4);
                        }
                                    
                            
                        }
                        else
                                {
                                    // subtest2 was already added above as PASS. Here the same
                                    // object is set to FAIL and passed to AddTest again.
                                    subtest2.UpdateTestResult(TestResult.FAIL);
                                    subtest2.UpdateTestDesc("PTx is failed to enter into ping phase after sending Illegal packet");
                                    testobj.AddTest(subtest2);
                                }
                            }
                            else
                            {
                                subtest3.UpdateTestResult(TestResult.HardFail);
                                subtest3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
                                testobj.AddTest(subtest3);
                            }
                        }
                        else
                        {
                            // No 369 kHz sequence with the illegal packets was found after the
                            // cloak Ready, so the same HardFail as a wrong packet count is
                            // recorded.
                            subtest3.UpdateTestResult(TestResult.HardFail);
                            subtest3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
                            testobj.AddTest(subtest3);
                        }

                    }
                    else
                    {
                        // Without the cloak Ready, none of the later searches run.
                        subtest2.UpdateTestResult(TestResult.HardFail);
                        subtest2.UpdateTestDesc("Cloak phase sequence was not found, Verify setup and rerun");
                        testobj.AddTest(subtest2);
                    }
                }
                else
                {
                    // Without the initial 369 kHz frequency sweep, only subtest1 is recorded.
                    subtest1.UpdateTestResult(TestResult.HardFail);
                    subtest1.UpdateTestDesc("360KHz sequence PTphase was not found, Verify setup and rerun");
                    testobj.AddTest(subtest1);
                }



            }
            catch (Exception e)
            {
                // Any exception thrown while searching or indexing is only logged. Subtests added
                // before the throw stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, "TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + e);
            }
            return retVal;
        }
    }
}
