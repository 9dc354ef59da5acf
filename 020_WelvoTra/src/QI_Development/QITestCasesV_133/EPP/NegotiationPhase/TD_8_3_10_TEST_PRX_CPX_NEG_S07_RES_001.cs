/*
 * Runs the negotiation-phase capture on the tester and checks the packets the power receiver
 * sends. Within the negotiation phase, every packet received before the first specific request
 * whose SRQ_Param decodes to 0 must belong to an allowed set of packet types. ExecuteTestcase
 * starts the tester service, runs step 1 of the negotiation section when the test is selected, and
 * stores the captured messages in one validation helper. ValidateTest later reads only that first
 * helper and passes it to the overload, which fails the subtest on the first packet outside the
 * allowed set for the current application mode.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    public class TD_8_3_10_TEST_PRX_CPX_NEG_S07_RES_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets; ExecuteTestcase adds at most one, and ValidateTest reads only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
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
        /// Besides getting the tester object, sets
        /// ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck, a flag reached through the type
        /// name and so shared beyond this instance.
        /// </summary>
        public TD_8_3_10_TEST_PRX_CPX_NEG_S07_RES_001()
        { ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(); _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true; }
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is started here and stopped below whether or not the test is selected;
            // an unselected test adds no helper, so ValidateTest then reports INCOMPLETE.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.NegotiationPhase_Method1_and_2, 3, ((int)NegotiationPhase_Method1_and_2_Steps.Step1)); 
                // Waits with the five-minute timing parameter, the current update count and the
                // element-less status message from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages returned by Getupdatedmsgs with the default compliance
                // subtest and the selected coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.defaultComp, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            // No helper means nothing was captured, so the result is INCOMPLETE with a rerun hint
            // rather than a pass or fail.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the aggregate result the overload left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retVal;
        }

        /* 1. Verify the data packets in between CFG and SRQ/en
         
            Check whether the PRx sends only FOD, EPT , SRQ, GRQ, WPID, PROP data packet in the  negotiation phase after DIG
         */


        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            List<MsgType> negcommonMsgtypes = new List<MsgType>();
            // The allowed list depends on the mode. Outside MPP it holds End_Power_Transfer, and
            // in MPP it holds FOD_Status instead. Both lists include Specific_Request,
            // General_Request, WPID_MSB and PROP, and types in CommonHelper.allPropMsgTypes are
            // accepted on top of either list.
            if ((FWAppObj.FWHost.appModeState != QIAppMode.MPP))
            {
            negcommonMsgtypes = new List<MsgType> { MsgType.End_Power_Transfer, MsgType.Specific_Request, MsgType.General_Request, MsgType.WPID_MSB, MsgType.PROP };
            }
            else
            {
                negcommonMsgtypes = new List<MsgType> { MsgType.FOD_Status, MsgType.Specific_Request, MsgType.General_Request, MsgType.WPID_MSB, MsgType.PROP };
            }
            QITestResult itest1 = new QITestResult("TD_8_3_10 : Verify the data packets in between CFG and SRQ/en", 3);
            try
            {
                // A null phase block is read as the receiver never entering negotiation and gives
                // INCOMPLETE on the parent result.
                QIPhaseControl NegPhasedata = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.Control, false);
                if (NegPhasedata != null)
                {
                    // List.Find returns the first specific request whose SRQ_Param decodes to 0,
                    // or null when there is none.
                    QIMsg SRQenmsg = NegPhasedata.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_Param).DecodedVal == 0);//regardless of result
                    // Only received packets that start strictly before that request are checked,
                    // so the request itself is excluded. Example: received packets at 1, 2 and 3
                    // ms with the request at 3 ms leave the first two. With no such request, every
                    // received packet in the phase is checked.
                    List<QIMsg> BeforeSRQrpr = SRQenmsg != null ? NegPhasedata.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Received && x.dStartTime < SRQenmsg.dStartTime) : NegPhasedata.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Received);
                    if (BeforeSRQrpr.Count > 0)
                    {
                        // Maps the subtest over the whole phase span, from the first message's
                        // start to the last message's stop.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, NegPhasedata.qIMsgs.First().GlobalPktIndex, NegPhasedata.qIMsgs.First().dStartTime, NegPhasedata.qIMsgs.Last().dStopTime, "");
                        foreach (QIMsg nxt in BeforeSRQrpr)
                        {
                            // The first packet found in neither list ends validation: the subtest
                            // is marked FAIL, mapped to that packet's time span and added, and
                            // false is returned without checking later packets.
                            if (!negcommonMsgtypes.Contains(nxt.msgType) && !CommonHelper.allPropMsgTypes.Contains(nxt.msgType))
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest1, nxt.dStartTime, nxt.dStopTime, (FWAppObj.FWHost.appModeState == QIAppMode.MPP) ? "TPT logged " + EnumHelper.GetEnumDescription(nxt.msgType) + " not in the set of (FOD, SRQ, GRQ, WPID, PROP data packets)" 
                                    :
                                    "TPT logged " + EnumHelper.GetEnumDescription(nxt.msgType) + " not in the set of (EPT, FOD, SRQ, GRQ, WPID, PROP data packets)");
                                testobj.AddTest(itest1, true);
                                return false;
                            }
                            else
                            {
                                // PASS is set on each accepted packet, so finishing the loop means
                                // every checked packet was accepted.
                                itest1.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        if (itest1.TestResult == TestResult.PASS)
                            itest1.UpdateTestDesc((FWAppObj.FWHost.appModeState == QIAppMode.MPP) ? "All logged data packets are in set of (FOD, SRQ, GRQ, WPID, PROP data packets)"
                                 :
                                 "All logged data packets are in set of (EPT, FOD, SRQ, GRQ, WPID, PROP data packets)");
                        testobj.AddTest(itest1, true);
                    }
                    else
                    {
                        // Nothing received before the request leaves the parent result INCOMPLETE,
                        // and no subtest is added.
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase");
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);

                    }
                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);

                }
            }
            catch (Exception Ex)
            {
                // Any exception is only logged, and a subtest not yet added stays off the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UNIT_MODE, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Ex));
            }
            return retVal;
            
        }
        /// <summary>
        /// Supplies the wait with no status elements, tagged with step 1 of the negotiation
        /// section.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, (int)NegotiationPhase_Method1_and_2_Steps.Step1);
        }



    }
}
