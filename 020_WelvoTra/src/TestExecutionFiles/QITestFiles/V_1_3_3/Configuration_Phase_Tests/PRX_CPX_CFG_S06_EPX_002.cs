/*
 * Runs one configuration-phase capture and grades the CFG/ep packet, the response to it, the
 * response delay T_response, and the first TPT Tx packet after CFG/ep. ExecuteTestcase starts the
 * service, launches the configuration-phase case, waits for messages and stores the capture as one
 * QIvalidationhelper. ValidateTest then passes the first stored helper to ValidateSubtest.
 * ValidateSubtest adds up to four numbered subtests in a fixed order. The timing and follow-up
 * subtests exist only when a response was found, and a missing or unlogged CFG/ep stops the chain
 * after subtest 1.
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
    public class PRX_CPX_CFG_S06_EPX_002 : TCExecutionAbstract
    {
        public PRX_CPX_CFG_S06_EPX_002()
        {
            // Sets the configuration-phase check on ModuleHelperTPT when the test object is built,
            // before execution.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {

            bool retVal = false;
            // On the normal path this start is paired with the Stop_Service call below, which runs
            // even for an unselected test case.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // When the test case isn't selected, no capture is taken and no helper is added, so
            // validation can fall into its INCOMPLETE branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 12, 1, CoilType.TPT_2);
                StatusMessage msgElements = new StatusMessage(new List<StatusMessageElement>(), 0);
                // The status list is empty, so the wait tracks no specific packets.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, msgElements);
                // The capture is read after the wait and stored as one helper with no compliance
                // subtest.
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
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first captured helper is graded.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the object's current TestResult back once the subtests are added.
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
                // The error is logged with the method name and swallowed; subtests already added
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, $"{MethodBase.GetCurrentMethod().Name} {exp}");
            }
            return retVal;
            


        }

        /// <summary>
        /// Grades the capture step by step, adding each subtest to testobj as soon as it is
        /// decided. Any step that finds no packet adds an INCOMPLETE entry and skips every step
        /// that depends on it.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // These are the accepted follow-up types; members of CommonHelper.allPropMsgTypes are
            // also accepted.
            List<MsgType> wpidMessages = new List<MsgType> { MsgType.FOD_Status, MsgType.Specific_Request, MsgType.General_Request, MsgType.WPID_MSB, MsgType.PROP };

            QITestResult testVerifyCFG = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify CFG/ep data packet", 1);
            QITestResult testAckResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify ACK response for CFG/ep data packet", 2);
            QITestResult testFirstPacketafterCFG = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Log first data packet next to CFG/ep data packet", 3);
            QITestResult testTresponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify T_response", 4);
            try
            {
                // Only the first CFG/ep in the capture is considered.
                QIMsg CFGMsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.CFG__ep);
                if (CFGMsg != null)
                {
                    //Logging CFG packet 
                    var isleavingpkt = CFGMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.C_Data) as QIMsgElement;
                    // A zero C_Data value means the packet is treated as not logged, and
                    // validation returns after subtest 1.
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
                    // A null response skips T_response and the follow-up check; only the
                    // INCOMPLETE ACK subtest is added.
                    if (RespMsg != null)
                    {
                        // A non-ACK response is INCOMPLETE, yet its T_response and follow-up are
                        // still graded.
                        testAckResponse.UpdateTestResult(((DocType)RespMsg.msgType) == DocType.ACK ? TestResult.PASS : TestResult.INCOMPLETE);
                        ObjComm.objhelper.UpdateTestResultswithMapping(testAckResponse, RespMsg, $"TPT sent {RespMsg.msgType} as response for CFG/ep data packet");
                        testobj.AddTest(testAckResponse);

                        //Calculating and verifying T_response
                        double t_Resp = RespMsg.dStartTime - CFGMsg.dStopTime;
                        testTresponse.UpdateTestDesc("Measured T_Response is " + StaticHelpers.FormatTime(t_Resp, Units.mS));
                        // Maps the subtest to the response packet and the CFG/ep stop time so the
                        // measured span can be located.
                        ModuleHelperTPT.Map_TestResult_Index_Timing(testTresponse, RespMsg.GlobalPktIndex, RespMsg.dStartTime, CFGMsg.dStopTime);
                        // The measurement is stored as strings of the response start time and raw
                        // seconds before the pass/fail decision, so it is kept even when the check
                        // fails.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj("T_Response", RespMsg.dStartTime.ToString(), t_Resp.ToString(), Measurement_Unit.Second, "None"));
                        // Both bounds are inclusive: 0.0144 and 0.015 pass, while 0.0143 or 0.0151
                        // fail.
                        if (t_Resp >= 0.0144 && t_Resp <= 0.015) //14.4ms <= t_Resp <= 15ms (tolerance time)
                            testTresponse.UpdateTestResult(TestResult.PASS);
                        else
                            testTresponse.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(testTresponse);


                        //checking the packet after CFG packet by TPT
                        List<List<iMsg>> finaliMsgs = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                        // Restricts the follow-up search to the attach/detach group containing
                        // this CFG/ep.
                        List<iMsg> packets = finaliMsgs.Find(x => x.Contains(CFGMsg));
                        // Keeps only Tx packets starting after CFG/ep starts, in group order, so
                        // index 0 is taken as the next packet.
                        List<QIMsg> TptPkts = packets.FindAll(x => x.msgCategory == MsgCategory.Tx && x.dStartTime > CFGMsg.dStartTime).Cast<QIMsg>().ToList();
                        if (TptPkts.Count > 0)
                        {
                            // Passes if the first later packet is in wpidMessages or in the
                            // proprietary types; any other type fails.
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
                            // If there are no later Tx packets in the group, the result is
                            // INCOMPLETE rather than FAIL.
                            testFirstPacketafterCFG.UpdateTestResult(TestResult.INCOMPLETE);
                            testFirstPacketafterCFG.UpdateTestDesc($"TPT didn't logged packets after CFG/ep data packet");
                            testobj.AddTest(testFirstPacketafterCFG);
                        }

                    }
                    else
                    {
                        testAckResponse.UpdateTestResult(TestResult.INCOMPLETE);
                        testAckResponse.UpdateTestDesc("TPT unable to send ACK response for CFG/ep data packet");
                        testobj.AddTest(testAckResponse);
                    }
                }
                else
                {
                    // When no CFG/ep exists, only subtest 1 is recorded, as INCOMPLETE.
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
        /// No preparation before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
         // Validation always proceeds.
         return true;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // This capital-T override is a no-op; the grading lives in ValidateSubtest above.
            return true;
        }
        /// <summary>
        /// Stored helpers are not regrouped.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

    }
}
