/*
 * Runs one negotiation-phase compliance test and judges it from the captured packets.
 * ExecuteTestcase starts EPP test 1 on the tester, waits for messages and stores them in a
 * QIvalidationhelper; ValidateTest later hands the first stored helper to the validation routine.
 * That routine maps the test enum to a FOD field name, an expected response type and a FOD header
 * value. It finds a power-save phase by its RP8 packets and the negotiation phase before it, then
 * checks the tester's responses to the matching FOD packets. It also checks which response packets
 * fall between the first matching FOD packet and the second RP8 packet, and how FOD packets sit in
 * that window.
 */
using System;
using System.Linq;
using AppFrameWork;
using System.Collections.Generic;
using System.Windows.Forms;
using PacketModuleLib;
using QiDataResultsModel;
using System.Reflection;
using calib = CalibLibrary;
using JSONMapperEngine;
using ElteNor;


namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    public class TD_8_3_1_TEST_PRX_CPX_NEG_S07_BPX : iTestCase
    {

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// Backing fields for the three properties; the constructor fills the tester config and an
        /// empty helper list, and testCase stays null until the caller assigns it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

                                                

        /// <summary>
        /// Gets the tester communication object from QI_TesterCommCfg.GetTesterCommCfgObject and
        /// sets the static MPP_Helper.isMultipleCondition flag, which stays set after this object
        /// is built.
        /// </summary>
        public TD_8_3_1_TEST_PRX_CPX_NEG_S07_BPX()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected. When
        /// it is not selected, no helper is added, so ValidateTest later takes its empty-list
        /// branch and reports Error.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.EPP, 1, MPP_Helper.subTestId);
                // The timeout is the five-minute delay parameter times the number of selected test
                // cases; with 3 selected it is three times that parameter. The status message
                // passed here has no elements.
                ObjComm.waitforvalidMsgs(10, ((ObjComm.QITimingParameters._5_MinutesDelay) * MPP_Helper.noOfTestCaseSel),
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // default(ComplianceSubtestEnum) is the enum's zero value; the captured messages
                // and the coil type go into the helper that validation reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum),
                    testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        /// <summary>
        /// Only qIvalidationhelpers[0] is validated. Sub-results are written into
        /// testCase.TestResultObject, and its own result is then passed back through
        /// UpdateTestResult. Exceptions are logged and not rethrown, and the returned value stays
        /// false.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                 string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }


        /// <summary>
        /// Maps the test enum to the FOD field, expected response and header value, then runs the
        /// full check. Any exception is written to the debug log under the Test mode.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            try
            {
                var (FODField,ExpectedResponse, FODValue) = GetRespectiveRequestField(testCase.TestCaseEnum);

                Neg_8_3_1(testobj, QiPktData, FODField, ExpectedResponse, FODValue);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Test, StaticHelpers.GetCurrentClassMethodName(ex));

            }
            return result;
        }

        /// <summary>
        /// To Determine Request data packet
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns></returns>
        private (string, MsgType, int) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            // An enum that is not listed returns these defaults unchanged: an empty field name,
            // MsgType zero and -1.
            string fieldname = string.Empty;
            MsgType msgType = 0;
            int decodedVal = -1;
            // The qf variants match FOD packets whose header value decodes to 0 and the rf
            // variants match 1. S07_BPP expects BPP_43752, S10_BPP expects BPP_43775 and the BPX
            // variants expect EPP_43753.
            switch (testEnum)
            {
                case ComplianceTestEnum.EPP_CPX_NEG_8_3_1_S07_BPP:
                    fieldname = "FOD/qf";
                    msgType = MsgType.BPP_43752;
                    decodedVal = 0;
                    break;
                case ComplianceTestEnum.EPP_CPX_NEG_8_3_1_S10_BPP:
                    fieldname = "FOD/qf";
                    msgType = MsgType.BPP_43775;
                    decodedVal = 0;
                    break;
                case ComplianceTestEnum.EPP_CPX_NEG_8_3_1_S07_BPX:
                    fieldname = "FOD/qf";
                    msgType = MsgType.EPP_43753;
                    decodedVal = 0;
                    break;
                case ComplianceTestEnum.EPP_CPX_NEG_8_3_1_S07_BPP_RF:
                    fieldname = "FOD/rf";
                    msgType = MsgType.BPP_43752;
                    decodedVal = 1;
                    break;
                case ComplianceTestEnum.EPP_CPX_NEG_8_3_1_S10_BPP_RF:
                    fieldname = "FOD/rf";
                    msgType = MsgType.BPP_43775;
                    decodedVal = 1;
                    break;
                case ComplianceTestEnum.EPP_CPX_NEG_8_3_1_S07_BPX_RF:
                    fieldname = "FOD/rf";
                    msgType = MsgType.EPP_43753;
                    decodedVal = 1;
                    break;
            }
            return (fieldname, msgType, decodedVal);
        }

        /// <summary>
        /// The sub-results are numbered 1 to 4 and are attached to testobj only on the branches
        /// that call AddTest. A missing RP8 packet instead marks the whole test object Error.
        /// </summary>
        private void Neg_8_3_1(QITestResult testobj, QIvalidationhelper QiPktData, string FODField, MsgType ExpectedResponse, int FODValue)
        {
            // These are the allowed types for the packets logged after the FOD packet, together
            // with CommonHelper.allPropMsgTypes; FOD_Status is part of the set.
            List<MsgType> SetOfPackets = new List<MsgType>() { MsgType.ChargeCtrlErr, MsgType.ChargeCtrlErrExt,
            MsgType.ChargeCtrlMode, MsgType.Rp8_Strength, MsgType.FOD_Status};
            QITestResult ss1 = new QITestResult(string.Format("TD_8_3_1 : Verify " + FODField + " data packet"), 1);
            QITestResult ss2 = new QITestResult(string.Format("TD_8_3_1 : Respond with {0} for all {1} data packets", ExpectedResponse, FODField), 2);
            QITestResult ss3 = new QITestResult("TD_8_3_1 : Log data packets upto second RP8 data packet", 3);
            QITestResult ss4 = new QITestResult("TD_8_3_1 : Verify FOD data packet and following data packet", 4);
            try
            {
                // Asks the helper for a power-save phase keyed on RP8 packets. Null means no such
                // phase was found, and the whole test is marked Error.
                QIPhaseControl ss = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_Save, MsgType.Rp8_Strength, false);
                if (ss != null)
                {
                    // The number of RP8 packets here later decides where the logging window ends.
                    List<QIMsg> rp8msgs = ss.qIMsgs.FindAll(x => x.msgType == MsgType.Rp8_Strength);
                    if (rp8msgs?.Count > 0)
                    {
                        // Looks back from this phase's index for the preceding negotiation phase,
                        // which is where the FOD packets and the tester's replies are expected.
                        QIPhaseControl nsn = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ss.index);
                        if (nsn != null)
                        {
                            // Keeps FOD_Status packets whose header value equals FODValue, for
                            // example 1 for the rf variants. The element lookup is dereferenced
                            // directly, so any exception it raises is caught and logged by the
                            // outer catch.
                            List<QIMsg> Fodfields = nsn.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status && x.iMsgElements.GetMsgElement(MsgDecodedEnum.FOD_Header_Parameter_Value).DecodedVal == FODValue);
                            if (Fodfields.Count > 0)
                            {
                                foreach (QIMsg item in Fodfields)
                                {
                                    // The reply is paired with the FOD packet through the
                                    // Identification_69 element and is searched only among the
                                    // negotiation phase's messages.
                                    QIMsg response = ObjComm.objhelper.GetQImessageResponse(nsn.qIMsgs, item, MsgDecodedEnum.Identification_69);
                                    if (response != null)
                                    {
                                        // A reply of the wrong type, or no reply at all, records
                                        // Error on ss2 with the offending packet and stops the
                                        // loop.
                                        if (response.msgType == ExpectedResponse)
                                            ss2.UpdateTestResult(TestResult.PASS);
                                        else
                                        {
                                            ss2.UpdateTestResult(TestResult.Error);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(ss2, response, "TPT responded with " + EnumHelper.GetEnumDescription(response.msgType) + " for "+FODField+" packet");
                                            testobj.AddTest(ss2);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        ss2.UpdateTestResult(TestResult.Error);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(ss2, item, "TPT failed to transmit response for " + FODField + " packet");
                                        testobj.AddTest(ss2);
                                        break;
                                    }
                                    // This runs inside the loop, so it happens after every FOD
                                    // packet that has passed so far. It maps ss2 over the span
                                    // from the first to the last matching FOD packet.
                                    if (ss2.TestResult == TestResult.PASS)
                                    {
                                        ObjComm.objhelper.UpdateTestResultswithMapping(ss2, Fodfields.First().GlobalPktIndex, Fodfields.First().dStartTime,
                                            Fodfields.Last().dStopTime, string.Format("TPT responded with {0} for all received {1} packets", ExpectedResponse, FODField));
                                        testobj.AddTest(ss2);
                                    }
                                }

                                // The window ends at the second RP8 packet if there are at least
                                // two; otherwise it ends at the last captured message. For
                                // example, RP8 packets at 100 and 250 end the window at 250.
                                iMsg _2ndRPOrLastMsg = QiPktData.allmgs.Last();
                                if (rp8msgs.Count > 1)
                                    _2ndRPOrLastMsg = rp8msgs[1];

                                // Searches the whole capture, not just the negotiation phase, for
                                // Response-category packets. The strict bounds leave out the first
                                // FOD packet itself and the packet that ends the window.
                                List<QIMsg> setOfmgs = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Response && x.dStartTime > Fodfields[0].dStartTime && x.dStartTime < _2ndRPOrLastMsg.dStartTime);
                                if (setOfmgs.Count >0)
                                {
                                    foreach (var item in setOfmgs)
                                    {
                                        // PROP packets are accepted through allPropMsgTypes
                                        // besides the CE, CHS, EPT, FOD and RP8 types. The first packet
                                        // outside that set sets FAIL and stops the loop.
                                        if (SetOfPackets.Contains(item.msgType)|| CommonHelper.allPropMsgTypes.Contains(item.msgType))
                                        {
                                            // ss3 stays PASS only if every packet in the window is
                                            // allowed, because the first disallowed packet sets
                                            // FAIL and breaks out of the loop before the pass
                                            // mapping.
                                            ss3.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            ss3.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(ss3, item, "TPT logged " + EnumHelper.GetEnumDescription(item.msgType) + " packet which is not in set of (CE, CHS, EPT, FOD, PROP, RP8)");
                                            testobj.AddTest(ss3);
                                            break;
                                        }
                                        
                                    }
                                    if(ss3.TestResult == TestResult.PASS)
                                    {
                                        ObjComm.objhelper.UpdateTestResultswithMapping(ss3, setOfmgs.First().GlobalPktIndex, setOfmgs.First().dStartTime, 
                                            setOfmgs.Last().dStopTime, "All logged data packet consists of a sequence of zero or more FOD data packets " +
                                            "followed by a sequence of one or more data packets are in set of (CE, CHS, EPT, PROP, RP8)");
                                        testobj.AddTest(ss3);
                                    }

                                // FOD packets inside the window, each of which is checked against
                                // the window packet logged just before it.
                                List<QIMsg> FODfields = setOfmgs.FindAll(x => x.msgType == MsgType.FOD_Status);
                                QIMsg nextPkt = null;
                                if (FODfields?.Count > 0)
                                    {
                                        foreach(var item in FODfields)
                                        {
                                            // Takes the last packet in the window that starts
                                            // before this FOD packet.
                                            nextPkt = setOfmgs.FindAll(x => x.dStartTime < item.dStartTime && item.dStartTime < _2ndRPOrLastMsg.dStartTime).LastOrDefault();
                                            if (nextPkt != null)
                                            {
                                                // A FOD packet whose preceding window packet is not
                                                // a FOD packet sets ss4 to FAIL and stops the check.
                                                // The mapping spans from that FOD packet to the
                                                // preceding packet.
                                                if(nextPkt.msgType != MsgType.FOD_Status)
                                                {
                                                    ss4.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.objhelper.UpdateTestResultswithMapping(ss4, item.GlobalPktIndex,
                                                        item.dStartTime, nextPkt.dStartTime, "Logged FOD data packet follows directly after a logged data packet " +
                                                        "that is an FOD data packet");
                                                    break;
                                                }
                                            }
                                        }
                                        if(ss4.TestResult == TestResult.PASS)
                                        {
                                            ObjComm.objhelper.UpdateTestResultswithMapping(ss4, setOfmgs.First().GlobalPktIndex,
                                                        setOfmgs.First().dStartTime, setOfmgs.Last().dStopTime,
                                                        "All logged FOD data packet follows directly after a logged data packet that is not an FOD data packet");
                                        }
                                        // ss4 is attached whenever the window holds at least one
                                        // FOD packet.
                                        testobj.AddTest(ss4);
                                    }
                                    else
                                    {
                                        ObjComm.objhelper.UpdateTestResultswithMapping(ss4, Fodfields[0],
                                            "TPT failed to log FOD packet after logging " + FODField + " packet");
                                        ss4.UpdateTestResult(TestResult.PASS);
                                    }
                                }
                                else
                                {
                                    // An empty window marks ss3 Error over the span from the first
                                    // matching FOD packet to the end of the window.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(ss3, Fodfields[0].GlobalPktIndex, Fodfields[0].dStartTime,
                                        _2ndRPOrLastMsg.dStartTime, "TPT failed to log packets between " + FODField + " and 2nd RP8 data packet");
                                    ss3.UpdateTestResult(TestResult.Error);
                                    testobj.AddTest(ss3);
                                }
                            }
                            else
                            {
                                // No FOD packet with the wanted header value was found, so ss1 is
                                // mapped over the whole negotiation phase and marked Error.
                                ObjComm.objhelper.UpdateTestResultswithMapping(ss1, nsn.qIMsgs.First().GlobalPktIndex,
                                    nsn.qIMsgs.First().dStartTime, nsn.qIMsgs.Last().dStopTime, "TPT failed to log " + FODField + " packet");
                                ss1.UpdateTestResult(TestResult.Error);
                                testobj.AddTest(ss1);
                            }
                        }
                        else
                        {
                            // No negotiation phase precedes the power-save phase, so the missing
                            // setup is reported on ss1 rather than on the test object.
                            ss1.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                            ss1.UpdateTestResult(TestResult.Error);
                            testobj.AddTest(ss1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT didn't logged RP packet");
                        testobj.UpdateTestResult(TestResult.Error);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("TPT didn't logged RP8 packet");
                    testobj.UpdateTestResult(TestResult.Error);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step are logged under the method name, so sub-results
                // already attached stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                  string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// To Add Status Msgs 
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds a status message with an empty element list, which is what waitforvalidMsgs
            // receives.
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            return new StatusMessage(elements);
        }



    }
}
