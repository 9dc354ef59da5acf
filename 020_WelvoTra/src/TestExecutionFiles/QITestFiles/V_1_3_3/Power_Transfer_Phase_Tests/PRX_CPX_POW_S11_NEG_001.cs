/*
 * Runs one power-negotiation test case on the tester and judges the packets it captures.
 * ExecuteTestcase starts the test service, runs subtest 23 of the PTx-to-PRx negotiation section
 * for a selected case, waits for messages and stores them in qIvalidationhelpers. ValidateTest
 * reads the first stored helper, so it must run after ExecuteTestcase. ValidateSubtest splits the
 * verdict into three sub-results: at least 500 data packets, Renegotiate packets among them, and
 * zero reserved bits in those packets. Results are written to the test result objects, and the
 * returned flags stay false.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_NEG_001 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_NEG_001()
        {  
            // Constructing this case sets a flag on the shared static
            // ModuleHelperTPT.testSpecificPhaseCheck, so any other code that reads that flag sees
            // the change.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            //Start Test Service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Only a selected case runs the subtest and collects messages. Stop_Service below runs
            // either way, and an unselected case adds nothing to qIvalidationhelpers here.
            if (this.testCase.TestResultObject.m_IsSelected == true)
            {
                //Test Controller/Subtest
                ObjComm.startTestCase_V201(SectionID_V201.SectionID_11_5_1_4_PTx_to_PRx_Pow_Negotiation_Tests, 23, 1, CoilType.PRXCPXNONCPX);

                // Waits using the 10-minute timing parameter and the current update count. It then
                // wraps the messages from Getupdatedmsgs in a helper with no compliance subtest
                // and the case's coil type.
                ObjComm.waitforvalidMsgs(10, QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, testCase.TestResultObject.TestCoilType));
            }

            //Stop Test Service
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return flag;
        }

        public override bool ValidateTest()
        {
            bool flag = false;
            try
            {
                // Only the first helper is validated. With none, the case fails with a setup
                // message.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result that ValidateSubtest left on the case object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged and not rethrown, so the case keeps whatever result was
                // set before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;

            // Each sub-result is numbered 1 to 3 and prefixed with the spec test ID. A sub-result
            // reaches testobj only on branches that call AddTest.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PRx sent 500 data packets", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Nego data packet", 2);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : verify ReservedBit fields in the logged Reneg data packet", 3);

            try
            {
                // Only messages returned by GetAttachDetachPairMaxMsgs are checked. An empty list
                // fails the whole case with the Digital Ping description.
                List<iMsg> attachDetachPairMaxMsgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                List<iMsg> data500Pkts;
                List<iMsg> negoMsg;
                if (attachDetachPairMaxMsgs.Count > 0)
                {
                    data500Pkts = attachDetachPairMaxMsgs.FindAll(v => v.msgCategory == MsgCategory.DATAPKT);
                    // With 620 data packets, the first 500 are kept and itest1 passes, mapped from
                    // the first packet's start to the 500th packet's stop. With 120 packets,
                    // itest1 fails and is mapped over all 120. itest1 is added in both cases.
                    if (data500Pkts.Count >= 500)
                    {
                        data500Pkts = data500Pkts.GetRange(0, 500);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, data500Pkts.First().GlobalPktIndex, data500Pkts.First().dStartTime,
                            data500Pkts.Last().dStopTime, $"TPT logged more than 500 data packet");
                        itest1.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        if (data500Pkts.Count > 0)
                        {
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest1, data500Pkts.First().GlobalPktIndex, data500Pkts.First().dStartTime,
                                data500Pkts.Last().dStopTime, $"TPT logged {data500Pkts.Count.ToString()} data packet");
                        }
                    }
                    testobj.AddTest(itest1);

                    // FindAll does not return null, so this is a non-empty check. With fewer than
                    // 500 packets, the Renegotiate search runs on all of them.
                    if (data500Pkts?.Count > 0)
                    {
                        negoMsg = data500Pkts.FindAll(s => s.msgType == MsgType.Renegotiate);
                        if (negoMsg.Count > 0)
                        {
                            itest2.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, negoMsg.First().GlobalPktIndex, negoMsg.First().dStartTime,
                                negoMsg.Last().dStopTime, $"TPT has logged Reneg data packet");
                            testobj.AddTest(itest2);

                            // The first packet with a nonzero reserved field gives a warning and
                            // stops the loop; packets after it are not checked.
                            foreach (QIMsg item in negoMsg)
                            {
                               // Each Renegotiate packet is judged by the decoded value of its
                               // ReservedBit element; a zero value keeps itest3 at PASS.
                               QIMsgElement element = item.iMsgElements.GetMsgElement(MsgDecodedEnum.ReservedBit);
                               if (element.DecodedVal == 0)
                                    itest3.UpdateTestResult(TestResult.PASS);

                                if (element.DecodedVal != 0)
                                {
                                    itest3.UpdateTestResult(TestResult.Warning);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest3, item.GlobalPktIndex, item.dStartTime, 
                                        item.dStopTime, "ReservedBit fields in the logged data packets are not set to ZERO");
                                    testobj.AddTest(itest3);
                                    break;
                                }
                            }
                            // A Warning from the loop has already added itest3. This block adds it
                            // only when the loop left PASS, mapped to the first Renegotiate
                            // packet.
                            if (itest3.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest3, negoMsg.First().GlobalPktIndex, negoMsg.First().dStartTime, 
                                    negoMsg.First().dStopTime, "Reserved Bit fields in the logged Reneg data packets are set to ZERO");
                                testobj.AddTest(itest3);
                            }
                        }
                        else
                        {
                            // Having no Renegotiate packet still passes itest2, with a description
                            // saying none was logged, and itest3 is not added.
                            itest2.UpdateTestResult(TestResult.PASS);
                            itest2.UpdateTestDesc("TPT has not logged an Reneg data packet", -1);
                            testobj.AddTest(itest2);
                        }
                    }
                    else
                    {
                        // Having no data packets fails the whole case, not just a sub-result.
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("TPT unable to log data packets", -1);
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
                // Exceptions are logged and swallowed; sub-results already added stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return flag;
        }
        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs: an empty element list with the
        /// value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessage sMsgs = new StatusMessage(statusMsgs, 1);
            return sMsgs;
        }

        /// <summary>
        /// The remaining overrides do nothing or return true. Validation goes through ValidateTest
        /// and the ValidateSubtest method above.
        /// </summary>
        public override void PreExecutionCheck(){ }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData) { return true; }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {        }
    }
}
