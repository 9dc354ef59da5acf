/*
 * Checks that every incoming packet in the negotiation phase, logged before the first SignaltoRXOn
 * packet whose RequestingRXOn element decodes to 0, belongs to an allowed set of types.
 * ExecuteTestcase wraps one capture in Start_Service and Stop_Service and stores the messages in a
 * QIvalidationhelper. The parameterless ValidateTest passes the first stored helper to the
 * two-argument overload. That overload picks the allowed set from the application mode, cuts the
 * phase off at the anchor packet, and records the verdict in a sub-result that it adds to the
 * test's result object. The override hooks at the end of the class are empty or return true.
 */
using AppFrameWork;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_RES_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Turns on negPhaseCheck in the inherited testSpecificPhaseCheck; no other state is set up
        /// here.
        /// </summary>
        public PRX_CPX_NEG_S07_RES_001()
        {
            testSpecificPhaseCheck.negPhaseCheck = true;
        }

        /// <summary>
        /// Stop_Service runs whether or not the test is selected, so each start is paired with a
        /// stop unless a call in between throws. The capture is stored only when m_IsSelected is
        /// true, so an unselected test leaves qIvalidationhelpers empty and ValidateTest then
        /// reports NOT_EXECUTED. The return value is false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var ret = false;
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PT_NP_PROT_9_1_1, 3, 1, CoilType.MP_Coil_Simulator_Config6_5W_Performance);
                // Waits using the five-minute timing parameter, with the empty status-message set
                // from AddStatusMsgs. The messages are collected only after this call returns.
                ObjComm.waitforvalidMsgs(PHASE_MSG_COUNT_10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs is read after the wait, so the helper holds what was gathered
                // during it; the subtest argument is left at its default value.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return ret;
        }

        /// <summary>
        /// Only the first helper is validated and any later ones are ignored. After the
        /// sub-validation, the result object's own TestResult is fed back through UpdateTestResult,
        /// so the overall verdict comes from whatever the overload left on it.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }

        /// <summary>
        /// Returns false on every path, including a caught exception. The outcome lives in testobj,
        /// either as the added itest1 sub-result or as a Blocked verdict with a description.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            List<MsgType> acceptableMsgs = new List<MsgType>();
            List<MsgType> acceptableMsgs1;
            // In WPT_MP_PROTOCOL mode End_Power_Transfer is left out of the allowed set. An
            // End_Power_Transfer packet before the anchor therefore fails the test in that mode
            // but passes in any other. The failure and pass texts below switch on the same mode
            // test.
            if (FWAppObj.FWHost.appModeState != QIAppMode.WPT_MP_PROTOCOL)
            {
                acceptableMsgs1 = new List<MsgType>();
                acceptableMsgs1.Add(MsgType.End_Power_Transfer);
                acceptableMsgs1.Add(MsgType.FurtherIdentification);
                acceptableMsgs1.Add(MsgType.SignaltoRXOn);
                acceptableMsgs1.Add(MsgType.GenericRequest);
                acceptableMsgs1.Add(MsgType.ParameterFromIdentification);
                acceptableMsgs1.Add(MsgType.PayloadNGMRequestReply);
            }
            else
            {
                acceptableMsgs1 = new List<MsgType>();
                acceptableMsgs1.Add(MsgType.FurtherIdentification);
                acceptableMsgs1.Add(MsgType.SignaltoRXOn);
                acceptableMsgs1.Add(MsgType.GenericRequest);
                acceptableMsgs1.Add(MsgType.ParameterFromIdentification);
                acceptableMsgs1.Add(MsgType.PayloadNGMRequestReply);
            }
            acceptableMsgs = acceptableMsgs1;
            #region Check for messages Between CFG and SRQ failure and vice versa are not part of FSK sequence

            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify the data packets in between CFG and SRQ/en", 3);

            try
            {
                // A null phase means no negotiation phase was found, and the test is marked
                // Blocked rather than failed.
                var currNegphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.Identification, false);

                
                if (currNegphase != null)
                {
                    // The anchor is the first SignaltoRXOn whose RequestingRXOn element exists and
                    // decodes to 0. The null and count guards keep packets without decoded
                    // elements from throwing.
                    QIMsg calibPoint_per = currNegphase.qIMsgs.Find(x => x.msgType == MsgType.SignaltoRXOn && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.RequestingRXOn)!=null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.RequestingRXOn).DecodedVal == 0);

                    // Only incoming packets that start strictly before the anchor are checked, so
                    // the anchor itself is excluded. Example: incoming packets at 10, 20 and 30
                    // with the anchor at 25 leave 10 and 20. Without an anchor, every incoming
                    // packet of the phase is checked.
                    var preCalibMessages = calibPoint_per != null ? currNegphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Incoming && x.dStartTime < calibPoint_per.dStartTime) : currNegphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Incoming);

                    if (preCalibMessages.Count > 0)
                    {
                        // The sub-result is first mapped to the whole phase span, from the first
                        // to the last packet of currNegphase, not just the checked packets.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, currNegphase.qIMsgs.First().GlobalPktIndex, currNegphase.qIMsgs.First().dStartTime, currNegphase.qIMsgs.Last().dStopTime, "");

                        foreach (var msg in preCalibMessages)
                        {
                            // A packet is accepted when its type is in the mode's list or in
                            // CommonHelper.allPropMsgTypes. The first rejected packet fails
                            // itest1, remaps the sub-result to that packet, adds it and returns at
                            // once, so later packets are not examined.
                            if (!(acceptableMsgs.Contains(msg.msgType) || CommonHelper.allPropMsgTypes.Contains(msg.msgType)))
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest1, msg?.GlobalPktIndex ?? 0, msg?.dStartTime ?? 0, msg?.dStopTime ?? 0, FWAppObj.FWHost.appModeState == QIAppMode.WPT_MP_PROTOCOL ? "TPT logged " + msg.msgType.GetEnumDescription(true) + " not in the set of (FOD, SRQ, GRQ, WPID, PROP data packets)" : "TPT logged " + msg.msgType.GetEnumDescription(true) + " not in the set of (EPT, FOD, SRQ, GRQ, WPID, PROP data packets)");
                                testobj.AddTest(itest1, true);
                                return false;
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        // Every accepted packet sets PASS, so reaching this point means no packet
                        // was rejected. Only then is the summary description written.
                        if(itest1.TestResult == TestResult.PASS)
                        {
                            itest1.UpdateTestDesc(FWAppObj.FWHost.appModeState == QIAppMode.WPT_MP_PROTOCOL ? "All logged data packets are in set of (FOD, SRQ, GRQ, WPID, PROP data packets)" : "All logged data packets are in set of (EPT, FOD, SRQ, GRQ, WPID, PROP data packets)",-1);
                        }
                        testobj.AddTest(itest1, true);
                    }
                    else
                    {
                        // With no incoming packets before the anchor, the whole test is Blocked
                        // and itest1 is never added.
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase",-1);
                        testobj.UpdateTestResult(TestResult.Blocked);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun",-1);
                    testobj.UpdateTestResult(TestResult.Blocked);
                }
            }
            catch (Exception ex)
            {

                // The exception only reaches the debug log; testobj keeps whatever was set before
                // it, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Run, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return ret;
            #endregion

        }

        /// <summary>
        /// Returns a StatusMessage with no elements, which ExecuteTestcase passes to
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> stmsg = new List<StatusMessageElement>();
            return new StatusMessage(stmsg, 1);
        }
        public override void PreExecutionCheck()
        {
           
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns true without looking at its arguments; the real checking happens in the public
        /// two-argument ValidateTest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }

        
    }
}
