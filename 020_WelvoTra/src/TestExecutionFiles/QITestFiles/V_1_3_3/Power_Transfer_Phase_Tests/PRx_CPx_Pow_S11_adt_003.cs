/*
 * Runs one power transfer test on the tester, captures the packets it logs, and grades how the
 * receiver handles authentication data packets. ExecuteTestcase starts the test, waits for traffic
 * and stores the capture as a single validation helper. ValidateTest then hands that helper to
 * ValidateSubtest. ValidateSubtest takes the first 1000 data packets and checks the packet count,
 * whether an authentication request appears within the first 250, and how ADT packets pair up. ADT
 * packets that get no OK response are paired with the next ADT packet, and each pair is checked
 * for identical content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static QiDataResultsModel.QITestResult;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /*   Title: PRX_CPX_POW_S11_ADT_003. Verify ADT responses to Authentication Request
      ADT_VER_V13_009
      ADT_VER_V13_010 
      ADT_VER_V13_011
      ADT_VER_V13_012    */

    public class PRX_CPX_POW_S11_ADT_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the pTPhaseCheck flag on ModuleHelperTPT.testSpecificPhaseCheck when the test
        /// object is built, so it is already set before ExecuteTestcase runs.
        /// </summary>
        public PRX_CPX_POW_S11_ADT_003()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool _exe = false;
            // The service is started and stopped whether or not the test is selected. Stop_Service
            // is not inside a finally block, so an exception thrown between the two calls skips
            // it.
            ObjComm.Start_Service(testCase.TestId);


            if (testCase.TestResultObject.m_IsSelected)
            {
                // Selects section POWER_TRANSFER_PHASE_1_3, test 11, with the standard 50 W coil;
                // the same section call with other indexes drives the sibling tests.
                ObjComm.startTestCase_V201(SectionID_V201.POWER_TRANSFER_PHASE_1_3, 11, 1, (CoilType.COIL__Standard_50_W));
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored only for a selected test. When nothing is stored,
                // ValidateTest finds qIvalidationhelpers empty and reports INCONCLUSIVE.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.S11, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return _exe;
        }

        public override bool ValidateTest()
        {
            bool _val = false;
            try
            {

                // Only the first helper is validated. The top-level result is whatever
                // ValidateSubtest left in TestResultObject, fed back through UpdateTestResult.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WarnMode, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, e.ToString()));
            }
            return _val;
        }

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Subtests are numbered 1 to 4 but are added to testobj in the order 1, 4, then 3 and
            // 2 (3 first only when a pair differs). Subtest 4 is added only when more than 250
            // data packets were kept.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PRx sent 1000 data packets", 1),
                itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify no response for every second ADT packet", 2),
                itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify two identical ADT data packets", 3),
                itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : PRx to initiate Authentication within 250 data packet", 4);

            try
            {
                // If this call returns an empty list, the test is marked INCONCLUSIVE as a failed
                // digital ping, and no subtests are added.
                List<iMsg> iMsgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (iMsgs.Count > 0)
                {
                    List<QIMsg> dataMsgs = iMsgs.FindAll(x => x.msgCategory == MsgCategory.DATA).Cast<QIMsg>().ToList();
                    if (dataMsgs?.Count > 0)
                    {
                        //Verifying and capturing 1000 Data MSgs
                        List<QIMsg> msgs1000 = dataMsgs.Count > 1000 ? dataMsgs.GetRange(0, 1000) : dataMsgs;
                        // PASS needs strictly more than 1000 data packets. With exactly 1000, the
                        // window is full but the result is INCONCLUSIVE, and the mapping text
                        // reports 1000.
                        itest1.UpdateTestResult(dataMsgs.Count > 1000 ? TestResult.PASS : TestResult.INCONCLUSIVE);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, msgs1000.First().GlobalPktIndex, msgs1000.First().dStartTime, msgs1000.Last().dStopTime,
                            string.Format("TPT logged {0} data packets", msgs1000.Count));
                        testobj.AddTest(itest1);

                        //Verify if PRx sent Authentication req in the first 250 packets
                        if (msgs1000.Count > 250)
                        {
                            // The authentication request is recognised as a PROP packet whose
                            // first decoded element equals 2. Only the first such packet within
                            // packets 0–249 is used.
                            QIMsg authmsg = msgs1000.GetRange(0, 250).Find(x => (x.msgType == MsgType.PROP && x.iMsgElements[0].DecodedVal == 2));
                            if (authmsg != null)
                            {
                                itest4.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest4, authmsg, "PRx initiated Authentication in the first 250 data packets");
                            }
                            else
                            {
                                itest4.UpdateTestResult(TestResult.INCONCLUSIVE);
                                // Here authmsg is null, so the mapping is passed a null packet.
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest4, authmsg, "PRx failed to initiate Authentication in the first 250 data packets");
                            }
                            testobj.AddTest(itest4);
                        }
                        
                        // ADT packets are taken only from the 1000-packet window, keeping their
                        // capture order.
                        List<QIMsg> adtmsgs = msgs1000.Where(x => CommonHelper.allADTpackets.Contains(x.msgType)).ToList();
                        List<List<QIMsg>> qiPREadtmsgs = new List<List<QIMsg>>();
                        // Pairs are built greedily. For example, with ADT packets A, B, C, D where
                        // A and C get no OK response, the pairs are (A,B) and (C,D). If A had a
                        // response, B would become the next candidate.
                        for (int i = 0; i < adtmsgs.Count; i++)
                        {
                            QIMsg reqmsg = adtmsgs[i];
                            // The response is searched for in the helper's full qIMsgs list, not
                            // just the window, so a response logged after packet 1000 still
                            // counts.
                            QIMsg resQIMsg = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, reqmsg, MsgDecodedEnum.OK_RESPONSE);
                            if (resQIMsg == null)
                            {
                                itest2.UpdateTestResult(TestResult.PASS);
                                // A final ADT packet with no response still sets subtest 2 to PASS
                                // but forms no pair. If it is the only one, control reaches the
                                // "no pair" branch.
                                if ((i + 1) < adtmsgs.Count)
                                {
                                    QIMsg pairmsg = adtmsgs[i + 1];
                                    List<QIMsg> reqresQIMsg = new List<QIMsg>() { reqmsg, pairmsg };
                                    qiPREadtmsgs.Add(reqresQIMsg);
                                    i++;                                //Consider by skipping the sencond
                                }
                            }
                        }
                        if (qiPREadtmsgs.Count > 0)
                        {
                            //Verify All ADT Pair packets are identical or not
                            QIMsg reqmsg = null;
                            QIMsg respmsg = null;

                            foreach (List<QIMsg> item in qiPREadtmsgs)
                            {
                                reqmsg = item[0];
                                respmsg = item[1];
                                // A pair is identical only when the message types match and the
                                // raw byte lists match element by element.
                                if (reqmsg.msgType == respmsg.msgType && reqmsg.PktByteList.SequenceEqual(respmsg.PktByteList) )
                                {
                                    itest3.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    itest3.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest3, reqmsg?.GlobalPktIndex ?? 0, reqmsg?.dStartTime ?? 0, respmsg?.dStartTime ?? 0, "Logged data pair consists of different data packets (header and/or data content)");
                                    testobj.AddTest(itest3);
                                    // The first differing pair ends the check. Later pairs are not
                                    // examined, and subtest 3 is added here with FAIL.
                                    break;
                                }
                            }
                            // Every pair is created only after a missing response has set PASS, so
                            // with at least one pair this test is already PASS.
                            if (itest2.TestResult == TestResult.PASS)
                            {
                                itest2.UpdateTestDesc("TPT didn't respond to every second ADT data packet");
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                itest2.UpdateTestDesc("TPT transmitted response to every second ADT data packet");
                            }
                            testobj.AddTest(itest2);

                            if (itest3.TestResult == TestResult.PASS)
                            {
                                // Maps the PASS result to the last pair's request index and start
                                // times; a FAIL was already mapped and added inside the loop.
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest3, reqmsg?.GlobalPktIndex ?? 0, reqmsg?.dStartTime ?? 0, respmsg?.dStartTime ?? 0, "All logged data packet pairs consist of two identical ADT data packets (both header and Data content)");
                                testobj.AddTest(itest3);
                            }
                        }
                        else
                        {
                            // With no pairs, subtest 2 passes, and subtest 3 is never graded or
                            // added.
                            itest2.UpdateTestResult(TestResult.PASS);
                            itest2.UpdateTestDesc("TPT has not logged a pair of ADT data packets");
                            testobj.AddTest(itest2);
                        }
                    }
                    else
                    {
                        // No DATA-category packets: only the top-level result is set, and no
                        // subtests are added.
                        testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.UpdateTestDesc("TPT unable to log Data packets");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WarnMode, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, e.ToString()));
            }
        }


        /// <summary>
        /// Function to update and add the Status Messages
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            return new StatusMessage(statusMessages);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
