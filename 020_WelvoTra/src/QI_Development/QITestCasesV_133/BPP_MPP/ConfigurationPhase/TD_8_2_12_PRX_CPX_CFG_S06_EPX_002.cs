/*
 * Runs a configuration-phase case and grades the capture in four subtests. They cover the EZP
 * field of the first CFG packet, the response to it, the delay from CFG end to that response, and
 * the first communication packet after CFG in the same attach/detach group. ExecuteTestcase stores
 * the capture in qIvalidationhelpers and must run before ValidateTest, which grades only the first
 * capture. The measured delay is also added to the test case's measurement list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_12_PRX_CPX_CFG_S06_EPX_002 : iTestCase
    {

        /// <summary>
        /// Shared tester object from the static factory; it provides the service calls, capture and
        /// the objhelper result mapping.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        #region "Properties"        
        //Common properties
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }


        #endregion

        #region "Constructor and destructor"

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_2_12_PRX_CPX_CFG_S06_EPX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // A static helper flag that stays set after this instance is gone.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }


        #endregion

        #region "Methods"

        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            // The service is started and stopped even for an unselected case, which leaves nothing
            // stored to grade.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.COMM_TESTS, 12, 
                    1, CoilType.TPT_2);
                // Fixed wait arguments; the captured messages are read only after this returns.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }

        public bool ValidateTest()
        {
            bool bStatus = false;
            try
            {
                // With no capture the case is failed with a setup hint; otherwise the subtests are
                // added and the current TestResult is passed back in.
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
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return bStatus;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bStatus = false;
            //TD_8_2_12(d): Verify the response from PTx if the PRx fails to respond to the <CFG/ep> data packet
            //Upon receiving the packet, PRx send the responses <SRQ>,<RP8> and fails to send <ACK>
            //Proceed to automated power transfer phase.
            //In the ACP phase, verify the first data packet in the set of < SRQ>, < FOD>, < GRQ>, < WPID>, <CCSID> and < PROP>, sent by the PTx.
            List<MsgType> supportedPackets = new List<MsgType> { MsgType.Specific_Request, MsgType.FOD_Status, MsgType.General_Request, MsgType.WPID_MSB, MsgType.CCSID, MsgType.Proprietary };
            // The accepted set for the first packet after CFG is supportedPackets plus
            // CommonHelper.allPropMsgTypes.
            QITestResult tObj1 = new QITestResult("TD_8_2_12 : Verify CFG/ep data packet", 1);
            QITestResult tObj2 = new QITestResult("TD_8_2_12 : Verify ACK response for CFG/ep data packet", 2);
            QITestResult tObj3 = new QITestResult("TD_8_2_12 : Log first data packet next to CFG/ep data packet", 3);
            QITestResult tObj4 = new QITestResult("TD_8_2_12 : Verify T_response", 4);
            try
            {
                // Only the first Configuration packet anywhere in the capture is graded.
                QIMsg cfg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                if (cfg != null)
                {
                    QIMsgElement ezp = cfg.iMsgElements.GetMsgElement(MsgDecodedEnum.EZP);
                    // An EZP of 0 fails tObj1 and returns before any response, timing or follow-up
                    // subtest is added.
                    if (ezp.DecodedVal == 0)
                    {
                        tObj1.UpdateTestResult(TestResult.FAIL);
                        ObjComm.objhelper.UpdateTestResultswithMapping(tObj1, cfg.GlobalPktIndex, cfg.dStartTime, cfg.dStopTime, "TPT didn't logged CFG/ep packet");
                        testobj.AddTest(tObj1);
                        return false;
                    }
                    else
                    {

                        ObjComm.objhelper.UpdateTestResultswithMapping(tObj1, cfg.GlobalPktIndex, cfg.dStartTime, cfg.dStopTime, "TPT logged CFG/ep packet");
                        tObj1.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(tObj1);
                        // The response is found by the helper from the CFG SRP field; if none is
                        // found, tObj2 fails and tObj3 and tObj4 are not added.
                        QIMsg ack = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, cfg, MsgDecodedEnum.SRP);
                        if (ack != null)
                        {
                            // Any found response leads on to the timing and follow-up subtests, so
                            // a non-ACK response fails tObj2 but is still timed.
                            tObj2.UpdateTestResult(ack.msgType == MsgType.ACK ? TestResult.PASS : TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(tObj2, ack, $"TPT sent {ack.msgType} as response for CFG/ep data packet");
                            testobj.AddTest(tObj2);
                            // Gap from the end of CFG to the start of its response, in seconds,
                            // the same unit given to the measurement below.
                            double timedelay = ack.dStartTime - cfg.dStopTime;
                            // Validate the T_Resposne timing
                            // If PRx has received a valid CFG/ep(subtest-1.10) or CFG / bp(subtest -1.11) message and sent a valid response...
                            // ... (ACK response for CFG/ep or ND response for CFG/bp), PRx shall responds with power transfer message
                            // within T_response  =  between 14.4ms and 15.0ms after receiving the CFG.
                            tObj4.UpdateTestDesc("Measured T_Response is " + StaticHelpers.FormatTime(timedelay), -1);
                            ModuleHelperTPT.Map_TestResult_Index_Timing(tObj4, ack.GlobalPktIndex, ack.dStartTime, cfg.dStopTime);
                            // The measurement is stored before grading, so it is kept whether
                            // tObj4 passes or not; the response start time is stored as a string.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj("T_Response", ack.dStartTime.ToString(), timedelay.ToString(), Measurement_Unit.Second, "None"));
                            // The window is inclusive: CFG stopping at 2.5000 and the response
                            // starting at 2.5147 gives 0.0147 and PASS, while a start at 2.5152
                            // gives 0.0152 and NA rather than FAIL.
                            if (timedelay >= 0.0144 && timedelay <= 0.0150)
                                tObj4.UpdateTestResult(TestResult.PASS);
                            else
                                tObj4.UpdateTestResult(TestResult.NA);
                            testobj.AddTest(tObj4);
                            //Automated power transfer phase

                            List<List<iMsg>> revPackets = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                            // Only the attach/detach group holding this CFG object is searched, so
                            // packets from other groups are ignored.
                            List<iMsg> lstmsgs = revPackets.Find(x => x.Contains(cfg));
                            List<QIMsg> newlist = lstmsgs.FindAll(x => (x.msgCategory == MsgCategory.PacketForComm)
                            && (x.dStartTime > cfg.dStartTime)).Cast<QIMsg>().ToList();
                            // newlist[0] is the first entry of the group, in list order, that is a
                            // communication packet starting after CFG starts; outside the accepted
                            // set it is NA, and an empty list is FAIL.
                            if (newlist.Count > 0)
                            {
                                if (supportedPackets.Contains(newlist[0].msgType) || CommonHelper.allPropMsgTypes.Contains(newlist[0].msgType))
                                {
                                    tObj3.UpdateTestResult(TestResult.PASS);
                                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(tObj3, newlist[0].dStartTime, newlist[0].dStopTime,
                                   $"TPT logged first data packet after CFG/ep is {newlist[0].msgType} packet the in set of (SRQ, FOD, GRQ, WPID, PROP)");
                                }
                                else
                                {
                                    tObj3.UpdateTestResult(TestResult.NA);
                                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(tObj3, newlist[0].dStartTime, newlist[0].dStopTime,
                                   $"TPT logged first data packet after CFG/ep is {newlist[0].msgType} packet is not in the set of (SRQ, FOD, GRQ, WPID, PROP)");
                                }
                                testobj.AddTest(tObj3);
                            }
                            else
                            {
                                tObj3.UpdateTestResult(TestResult.FAIL);
                                tObj3.UpdateTestDesc("TPT didn't logged packets after CFG/ep data packet", -1);
                                testobj.AddTest(tObj3);
                            }
                        }
                        else
                        {
                            tObj2.UpdateTestResult(TestResult.FAIL);
                            tObj2.UpdateTestDesc("TPT unable to send ACK response for CFG/ep data packet", -1);
                            testobj.AddTest(tObj2);
                        }
                    }
                }
                else
                {
                    tObj1.UpdateTestResult(TestResult.FAIL);
                    tObj1.UpdateTestDesc("TPT didn't logged CFG packet", -1);
                    testobj.AddTest(tObj1);
                }

            }
            catch (Exception ex)
            {
                // Subtests already added before an exception stay in testobj; the error is only
                // logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return bStatus;
        }
        #endregion
    }
}
