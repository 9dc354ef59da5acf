/*
 * Runs one configuration-phase capture and grades how the TPT logged the receiver's CFG/ep packet.
 * ExecuteTestcase starts the service, launches the configuration-phase case, waits for messages
 * and stores the capture as one QIvalidationhelper. ValidateTest then passes the first stored
 * helper to ValidateSubtest. ValidateSubtest adds up to three numbered subtests to the result
 * object, in this order: the CFG/ep packet was logged, the response to it, and the type of the
 * first TPT Tx packet after it. Each later check runs only when the earlier one found its packet,
 * so a missing packet ends the chain with an INCOMPLETE entry.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WelvoTra;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    public class PRX_CPX_CFG_S06_EPX_001 : TCExecutionAbstract
    {
        public PRX_CPX_CFG_S06_EPX_001()
        {
            // Sets the configuration-phase check on ModuleHelperTPT as soon as the test object is
            // built, before any execution or validation runs.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {

            bool retVal = false;
            // On the normal path this start is matched by the Stop_Service call below, which runs
            // whether or not the test case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // An unselected test case captures nothing and adds no helper, which sends
            // ValidateTest to its INCOMPLETE branch if the list is otherwise empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 11, 1, CoilType.TPT_2);
                StatusMessage msgElements = new StatusMessage(new List<StatusMessageElement>(), 0);
                // Waits with an empty status list, so no expected packets are tracked during the
                // wait.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, msgElements);
                // The messages are read only after the wait returns, and the whole capture is
                // wrapped as a single helper with no compliance subtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }

        public override bool ValidateTest()
        {
           bool retVal = false;
            try
            {
                // Only the first helper is validated; ExecuteTestcase adds at most one per run.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the object's current TestResult back after ValidateSubtest has added
                    // its subtests.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception exp)
            {
                // The exception is logged with the method name and not rethrown, so subtests added
                // before the error stay on the result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, $"{MethodBase.GetCurrentMethod().Name} {exp}");
            }
            return retVal;
            


        }

        /// <summary>
        /// Walks the capture in a fixed order: find CFG/ep, check its C_Data element, find the
        /// response, then find the first Tx packet after CFG/ep in the same attach/detach group.
        /// Each graded subtest is added to testobj as soon as it is decided.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // These are the accepted types for the first packet after CFG/ep; any type in
            // CommonHelper.allPropMsgTypes is accepted as well.
            List<MsgType> wpidMessages = new List<MsgType> { MsgType.FOD_Status, MsgType.Specific_Request, MsgType.General_Request, MsgType.WPID_MSB, MsgType.PROP };

            QITestResult testVerifyCFG = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CFG/ep data packet", 1);
            QITestResult testAckResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Respond with ACK for CFG/ep data packet", 2);
            QITestResult testFirstPacketafterCFG = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Log first data packet next to CFG/ep data packet", 3);
            try
            {
                // Find returns the first CFG/ep in the capture, so any later CFG/ep packets are
                // ignored.
                QIMsg CFGMsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.CFG__ep);
                if (CFGMsg != null)
                {
                    //Logging CFG packet 
                    var isleavingpkt = CFGMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.C_Data) as QIMsgElement;
                    // A decoded C_Data of zero counts as not logged: subtest 1 is INCOMPLETE and
                    // validation returns here, so the ACK and follow-up subtests are never added.
                    if (isleavingpkt.DecodedVal == 0)
                    {
                        testVerifyCFG.UpdateTestResult(TestResult.INCOMPLETE);
                        ObjComm.objhelper.UpdateTestResultswithMapping(testVerifyCFG, CFGMsg.GlobalPktIndex, CFGMsg.dStartTime, CFGMsg.dStopTime, "TPT didn't logged CFG/ep packet");
                        testobj.AddTest(testVerifyCFG);
                        return retVal;
                    }
                    ObjComm.objhelper.UpdateTestResultswithMapping(testVerifyCFG, CFGMsg.GlobalPktIndex, CFGMsg.dStartTime, CFGMsg.dStopTime, "TPT logged CFG/ep packet");
                    testVerifyCFG.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(testVerifyCFG);

                    //checking TPT sending a valid document in response to CFG packet
                    QIMsg RespMsg = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, CFGMsg, MsgDecodedEnum.DocumentID);
                    // The response is looked up by DocumentID relative to the CFG/ep packet; null
                    // means none was found.
                    if (RespMsg != null)
                    {
                        // The message type is cast to DocType for the comparison. A non-ACK
                        // response gives INCOMPLETE rather than FAIL, its type is still named in
                        // the description, and the follow-up check below still runs.
                        testAckResponse.UpdateTestResult(((DocType)RespMsg.msgType) == DocType.ACK ? TestResult.PASS : TestResult.INCOMPLETE);
                        ObjComm.objhelper.UpdateTestResultswithMapping(testAckResponse, RespMsg, $"TPT sent {RespMsg.msgType} as response for CFG/ep data packet");
                        testobj.AddTest(testAckResponse);


                        //checking the packet after CFG packet by TPT
                        List<List<iMsg>> finaliMsgs = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                        // Picks the attach/detach group that holds this CFG/ep packet, so packets
                        // from other groups can't count as the follow-up.
                        List<iMsg> packets = finaliMsgs.Find(x => x.Contains(CFGMsg));
                        // Keeps Tx packets that start strictly after CFG/ep starts. FindAll keeps
                        // the group's order, so index 0 is the packet taken as next.
                        List<QIMsg> TptPkts = packets.FindAll(x => x.msgCategory == MsgCategory.Tx && x.dStartTime > CFGMsg.dStartTime).Cast<QIMsg>().ToList();
                        if (TptPkts.Count > 0)
                        {
                            // For example, a first packet of type Specific_Request passes, and one
                            // in neither set fails.
                            if (((wpidMessages).Contains(TptPkts[0].msgType) || CommonHelper.allPropMsgTypes.Contains(TptPkts[0].msgType)))
                            {
                                testFirstPacketafterCFG.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(testFirstPacketafterCFG, TptPkts[0].dStartTime, TptPkts[0].dStopTime, $"TPT logged first data packet after CFG/ep is {TptPkts[0].msgType} packet the in set of (SRQ, FOD, GRQ, WPID, PROP)");
                            }
                            else
                            {
                                testFirstPacketafterCFG.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(testFirstPacketafterCFG, TptPkts[0].dStartTime, TptPkts[0].dStopTime, $"TPT logged first data packet after CFG/ep is {TptPkts[0].msgType} packet is not in the set of (SRQ, FOD, GRQ, WPID, PROP)");
                            }
                            testobj.AddTest(testFirstPacketafterCFG);
                        }
                        else
                        {
                            // A group with no later Tx packet gives INCOMPLETE, not FAIL.
                            testFirstPacketafterCFG.UpdateTestResult(TestResult.INCOMPLETE);
                            testFirstPacketafterCFG.UpdateTestDesc($"TPT didn't logged packets after CFG/ep data packet");
                            testobj.AddTest(testFirstPacketafterCFG);
                        }
                    }
                    else
                    {
                        // Without a response, the follow-up check is skipped and only the
                        // INCOMPLETE ACK subtest is added.
                        testAckResponse.UpdateTestResult(TestResult.INCOMPLETE);
                        testAckResponse.UpdateTestDesc("TPT unable to send ACK response for CFG/ep data packet");
                        testobj.AddTest(testAckResponse);
                    }
                }
                else
                {
                    // With no CFG/ep at all, only subtest 1 is added, as INCOMPLETE.
                    testVerifyCFG.UpdateTestResult(TestResult.INCOMPLETE);
                    testVerifyCFG.UpdateTestDesc("TPT didn't logged CFG packet");
                    testobj.AddTest(testVerifyCFG);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, $"{MethodBase.GetCurrentMethod().Name} {exp}");
            }

            return retVal;
        }

        /// <summary>
        /// Nothing is prepared before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
         // Validation always goes ahead; there is no pre-check.
         return true;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // This override (capital T) does nothing; ValidateTest calls the separate
            // ValidateSubtest above.
            return true;
        }
        /// <summary>
        /// Captured helpers are used exactly as ExecuteTestcase stored them.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

    }
}
