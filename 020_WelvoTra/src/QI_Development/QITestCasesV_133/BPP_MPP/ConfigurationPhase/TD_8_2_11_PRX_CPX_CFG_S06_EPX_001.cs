/*
 * Runs a configuration-phase case and grades the capture in three subtests: the EZP field of the
 * first CFG packet, the response to it, and the first communication packet after it. That first
 * packet must come from the same attach/detach group as CFG. ExecuteTestcase stores the capture in
 * qIvalidationhelpers and must run before ValidateTest, which grades only the first capture
 * through ValidateSubtest. CFG is searched across the whole message list, not within one phase.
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
    public class TD_8_2_11_PRX_CPX_CFG_S06_EPX_001 : iTestCase
    {

        /// <summary>
        /// Shared tester object from the static factory, used for the service calls, message
        /// capture and result mapping through objhelper.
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
        public TD_8_2_11_PRX_CPX_CFG_S06_EPX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static helper flag that outlives this instance; MPP_Helper state is not
            // touched here.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }


        #endregion

        #region "Methods"

        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.COMM_TESTS, 11, 
                    1, CoilType.TPT_2);
                // The wait uses fixed arguments, not a timeout scaled by the number of selected
                // cases.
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
                // Only the first capture is graded; an empty list means ExecuteTestcase stored
                // nothing, for example because the case was not selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // The current TestResult of the object is passed back into UpdateTestResult
                    // after the subtests have been added.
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
            //TD_8_2_11: Verify first data packet next to the CFG/bp data packet
            //Upon receiving the packet, PRx send the responses <SRQ>,<RP8>,<ACK>.Proceed to automated power transfer phase.
            //In the ACP phase, verify the first data packet in the set of <SRQ>, < FOD>, < GRQ>, <WPID>, < CCSID> and < PROP> sent by the PTx.
            List<MsgType> supportedPackets = new List<MsgType> { MsgType.Specific_Request, MsgType.FOD_Status, MsgType.General_Request, MsgType.WPID_MSB, MsgType.CCSID, MsgType.Proprietary };
            // The accepted set for the first packet after CFG is supportedPackets plus
            // CommonHelper.allPropMsgTypes.
            QITestResult tObj1 = new QITestResult("TD_8_2_11 : Verify CFG/ep data packet", 1);
            QITestResult tObj2 = new QITestResult("TD_8_2_11 : Respond with ACK for CFG/ep data packet", 2);
            QITestResult tObj3 = new QITestResult("TD_8_2_11 : Log first data packet next to CFG/ep data packet", 3);
            try
            {
                // Only the first Configuration packet in the capture is graded, even if the
                // capture holds several.
                QIMsg cfg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                if (cfg != null)
                {
                    QIMsgElement ezp = cfg.iMsgElements.GetMsgElement(MsgDecodedEnum.EZP);
                    // An EZP of 0 fails tObj1 and returns before tObj2 and tObj3 are created in
                    // the result.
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
                        // The helper finds the response from the CFG SRP field; a response other
                        // than ACK fails tObj2 but tObj3 still runs, while no response fails tObj2
                        // and skips tObj3.
                        QIMsg ack = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, cfg, MsgDecodedEnum.SRP);
                        if (ack != null)
                        {
                            tObj2.UpdateTestResult(ack.msgType == MsgType.ACK ? TestResult.PASS : TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(tObj2, ack, $"TPT sent {ack.msgType} as response for CFG/ep data packet");
                            testobj.AddTest(tObj2);
                            //Automated power transfer phase

                            List<List<iMsg>> revPackets = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                            // Messages are split into attach/detach groups and only the group
                            // holding this CFG object is searched, so packets from another group
                            // are never taken as the follow-up.
                            List<iMsg> lstmsgs = revPackets.Find(x => x.Contains(cfg));
                            List<QIMsg> newlist = lstmsgs.FindAll(x => (x.msgCategory == MsgCategory.PacketForComm)
                            && (x.dStartTime > cfg.dStartTime)).Cast<QIMsg>().ToList();
                            // newlist[0] is the first entry of that group, in list order, that is
                            // a communication packet starting after CFG starts; e.g. a GRQ there
                            // passes, a type outside the set gives NA, and an empty list gives
                            // FAIL.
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
                // Subtests added before an exception stay in testobj; the error is only written to
                // the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return bStatus;
        }
        #endregion
    }
}
