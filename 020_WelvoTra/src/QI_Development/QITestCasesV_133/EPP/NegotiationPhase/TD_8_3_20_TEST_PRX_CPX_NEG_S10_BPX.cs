/*
 * Runs EPP negotiation test 20 and judges how the tester answers SRQ/en packets and what the
 * receiver sends afterwards. ExecuteTestcase captures messages into a QIvalidationhelper, and
 * ValidateTest passes the first helper to ValidateSubtest. ValidateSubtest takes only the expected
 * response type from the test-enum mapping. Validation narrows the capture with
 * ModuleHelperTPT.GetAttachDetachPairMaxMsgs and finds the last SRQ/en packet answered with that
 * type. The response packets after that point must number at least 64 and must all come from an
 * allowed set.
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
    public class TD_8_3_20_TEST_PRX_CPX_NEG_S10_BPX : iTestCase
    {
        public TestCaseDetails testCase
        {
            get => testObj;
            set => testObj = value;
        }

        public QI_TesterCommCfg ObjComm
        {
            get => m_ObjComm;
            set => m_ObjComm = value;
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set => _qivalidation = value;
        }

        /// <summary>
        /// Backing fields; testObj stays null until the caller assigns testCase, which both
        /// ExecuteTestcase and ValidateTest read.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Both flags set here are static members, so they stay set for any other code that reads
        /// them after this object is built.
        /// </summary>
        public TD_8_3_20_TEST_PRX_CPX_NEG_S10_BPX()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            MPP_Helper.isMultipleCondition = true;
        }

        /// <summary>
        /// Starts EPP test 20; Stop_Service runs whether or not the test is selected, and an
        /// unselected test adds no helper.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.EPP, 20, MPP_Helper.subTestId);
                // The timeout scales with the number of selected tests: the five-minute delay
                // parameter times MPP_Helper.noOfTestCaseSel.
                ObjComm.waitforvalidMsgs(10, ((ObjComm.QITimingParameters._5_MinutesDelay) * MPP_Helper.noOfTestCaseSel),
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add
                    (new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum),
                     testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        /// <summary>
        /// Only the first captured helper is validated. With no helper the test is marked Error,
        /// and exceptions are logged rather than rethrown.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
        /// Forwards the mapped expected response type to Verify_SRQresponse, which handles its own
        /// exceptions. The returned value stays false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;

            var (FODField, ExpectedResponse, FODValue) = GetRespectiveRequestField(testCase.TestCaseEnum);

            Verify_SRQresponse(testobj, QiPktData, ExpectedResponse);
            return result;
        }

        private void Verify_SRQresponse(QITestResult testobj, QIvalidationhelper QiPktData, MsgType ExpectedResponse)
        {
            // Sub-results are numbered 2, 1 and 3 in the order ss2, ss3 and ss4.
            QITestResult ss2 = new QITestResult(string.Format("TD_8_3_20 : Respond with {0} for all SRQ/en data packets", ExpectedResponse), 2);
            QITestResult ss3 = new QITestResult(string.Format("TD_8_3_20 : Verify PRx sent 64 data packets after last sent {0} response pattern", ExpectedResponse), 1);
            QITestResult ss4 = new QITestResult("TD_8_3_20 : Verify data packets are in the set { CE, CHS, EPT, PROP, RP8 } ", 3);
            try
            {

                // Allowed follow-up types are these, whatever type GetNullPkt returns, and
                // CommonHelper.allPropMsgTypes.
                List<MsgType> PacketTypes = new List<MsgType>() { MsgType.ChargeCtrlErr, MsgType.ChargeCtrlErrExt,
            MsgType.ChargeCtrlMode, MsgType.Rp8_Strength,ObjComm.objhelper.GetNullPkt()};

                // An empty result here is reported on the whole test as a missing Digital Ping.
                List<iMsg> Getsrqpkts = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (Getsrqpkts.Count > 0)
                {
                    // Cast throws InvalidCastException if a matched element is not a QIMsg; the
                    // outer catch would log it.
                    List<QIMsg> srqmsg = Getsrqpkts.FindAll(x => x.msgType == MsgType.AFC_ND_108).Cast<QIMsg>().ToList();

                    if (srqmsg?.Count>0)
                    {
                        // Keeps SRQ packets whose Option_Flags_25 value decodes to 0; these are
                        // the SRQ/en packets.
                        List<QIMsg> enPkt = srqmsg.FindAll(x=>x.iMsgElements.GetMsgElement(MsgDecodedEnum.Option_Flags_25).DecodedVal == 0);
                        // With no SRQ/en packet the test is marked Error. The loop below then does
                        // not run, atnedSrq stays null, and no sub-result is added.
                        if (enPkt.Count == 0)
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("TPT failed to log SRQ/en data packet", -1);
                        }
                        QIMsg atnedSrq = null;
                        // atnedSrq ends up as the last packet answered with the expected type
                        // before any failure. The first wrong or missing reply marks ss2 Error,
                        // mapped to the reply if there is one and otherwise to the request, and
                        // stops the loop.
                        foreach (QIMsg item in enPkt)
                        {
                            QIMsg response = ObjComm.objhelper.GetQImessageResponse
                                (QiPktData.qIMsgs, item, MsgDecodedEnum.Identification_69);
                            if (response != null && response.msgType == ExpectedResponse)
                            {
                                atnedSrq = item;
                                ss2.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(ss2, response ?? item, "TPT logged " + (response != null ? EnumHelper.GetEnumDescription(response.msgType) : "no") + " response to SRQ/en data packet");
                                ss2.UpdateTestResult(TestResult.Error);
                                testobj.AddTest(ss2);
                                break;
                            }
                        }
                        if (ss2.TestResult == TestResult.PASS)
                        {
                            // Reached only after at least one packet has passed, so First and Last
                            // on enPkt have elements.
                            ObjComm.objhelper.UpdateTestResultswithMapping(ss2, enPkt.First().GlobalPktIndex, enPkt.First().dStartTime, enPkt.Last().dStopTime, string.Format("TPT responded with {0} for all SRQ/en packets", ExpectedResponse));
                            testobj.AddTest(ss2);
                        }
                        if (atnedSrq != null)
                        {
                            
                            // Takes the Response-category packets from the narrowed list that
                            // start strictly after the answered SRQ/en packet.
                            List<QIMsg> nextPackets = Getsrqpkts.FindAll(x => x.dStartTime > atnedSrq.dStartTime 
                                                            && x.msgCategory == MsgCategory.Response).Cast<QIMsg>().ToList();
                            if (nextPackets?.Count > 0)
                            {
                                
                                // With 70 packets only the first 64 are kept and ss3 passes. With
                                // 40, ss3 is Error, but all 40 are still checked by ss4 below.
                                if (nextPackets.Count >= 64)
                                {
                                    nextPackets = nextPackets.GetRange(0, 64);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(ss3, nextPackets.First().GlobalPktIndex,
                                        nextPackets.First().dStartTime, nextPackets.Last().dStopTime,
                                        string.Format("TPT logged 64 data packets after last sent {0} response pattern", ExpectedResponse));
                                    ss3.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    ss3.UpdateTestResult(TestResult.Error);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(ss3, nextPackets.First().GlobalPktIndex, nextPackets.First().dStartTime,
                                        nextPackets.Last().dStopTime, string.Format("{0} 64 data packets after last sent {1} response pattern", "TPT failed to log", ExpectedResponse));
                                }
                                testobj.AddTest(ss3);

                                foreach (var item in nextPackets)
                                {
                                    // The first packet outside the allowed set marks ss4 FAIL and
                                    // stops the loop, so the pass mapping below runs only when
                                    // every packet qualified.
                                    if (PacketTypes.Contains(item.msgType)|| CommonHelper.allPropMsgTypes.Contains(item.msgType))
                                    {
                                        ss4.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        ss4.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(ss4, item, "TPT logged packet " + EnumHelper.GetEnumDescription(item.msgType) + " is not in set of (CE, CHS, EPT, PROP, RP8)");
                                        testobj.AddTest(ss4);
                                        break;
                                    }
                                }
                                if (ss4.TestResult == TestResult.PASS)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(ss4, nextPackets.First().GlobalPktIndex,
                                        nextPackets.First().dStartTime, nextPackets.Last().dStopTime,
                                        "All logged packets are in set of (CE, CHS, EPT, PROP, RP8)");
                                    testobj.AddTest(ss4);
                                }
                            }
                            else
                            {
                                // Nothing was logged after the answered SRQ/en packet, so only ss3
                                // is added, as Error, and the set check is skipped.
                                ss3.UpdateTestResult(TestResult.Error);
                                ss3.UpdateTestDesc(string.Format("{0} data packets after last sent {1} response pattern", "TPT failed to log", ExpectedResponse));
                                testobj.AddTest(ss3);
                            }
                        }

                    }

                    else
                    {
                        // No SRQ packet of any kind was found in the narrowed list.
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("TPT failed to log SRQ data packet", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("TPT failed to transmit the Digital Ping", -1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                  string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
        }

        /// <summary>
        /// Both listed enums map to SRQ/en with value 0; S07_BPP expects BPP_43775 and S07_BPX
        /// expects EPP_43753. Any other enum returns MsgType zero as the expected response.
        /// </summary>
        private (string, MsgType, int) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string fieldname = string.Empty;
            MsgType msgType = 0;
            int decodedVal = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.EPP_CPX_NEG_8_3_20_S07_BPP:
                    fieldname = "SRQ/en";
                    msgType = MsgType.BPP_43775;
                    decodedVal = 0;
                    break;

                case ComplianceTestEnum.EPP_CPX_NEG_8_3_20_S07_BPX:
                    fieldname = "SRQ/en";
                    msgType = MsgType.EPP_43753;
                    decodedVal = 0;
                    break;

            }
            return (fieldname, msgType, decodedVal);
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
