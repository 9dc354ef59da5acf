/*
 * Captures one session and checks the packets the receiver sends between its Identification packet
 * and its Configuration packet. ExecuteTestcase waits for Identification, Configuration and PCH
 * packets and stores the captured messages. ValidateTest hands the first stored capture to
 * ValidateSubtest. ValidateSubtest takes the first attach/detach segment that holds a
 * Configuration packet. It keeps the packets found after the first Identification and up to the
 * first Configuration, leaving out ID, XID and Configuration packets themselves. It then records
 * whether any of them is a PCH packet and whether there are no more than seven.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    /// <summary>
    /// TD_8_2_6_PRX_CPX_CFG_S04_PCH_001: Verify the packets sent between the ID or XID data packets and the Configuration packet
    /// </summary>
    public class TD_8_2_6_PRX_CPX_CFG_S04_PCH_001 : iTestCase
    {
        /// <summary>
        /// object to communicate between TPT and Module
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// test object
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled once per run by ExecuteTestcase; only element 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Interface var for test case
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Interface var for test case
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Initial declarations  
        /// </summary>
        public TD_8_2_6_PRX_CPX_CFG_S04_PCH_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Sets the same static ModuleHelperTPT flag as the Configuration test, so it stays set
            // for later helper calls.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        /// <summary>
        /// Function to execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId);
            // When the test is not selected, nothing is stored and ValidateTest reports
            // INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This test passes 6 where the Configuration test passes 5.
                ObjComm.startTestCase_V201(SectionID_V201.SectionIDSSK, 6); //Coil type won't matter, as Per the demo this is a test for power architect, but this tc validates bpp as well
                // Waits on the three-entry list from AddStatusMsgs: Identification, Configuration
                // and PCH.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        /// <summary>
        /// Validating function for test case 
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                // An empty list means ExecuteTestcase stored no capture.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Runs after the sub-results have been added and feeds the object's current
                    // TestResult back through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRetVal;
        }

        /// <summary>
        /// Validating test case function
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            QITestResult log_Pkts = new QITestResult("TD_8_2_6 : Log the packets between ID or XID data packets and CFG packet", 1);
            QITestResult verifyPCH = new QITestResult("TD_8_2_6 : Verify PCH packets", 2);
            QITestResult verifyPowerLossPackets = new QITestResult("TD_8_2_6 : Verify the packets between ID or XID data packets and CFG packet", 3);
            try
            {
                // Splits the capture into attach/detach segments; only the first segment that
                // holds a Configuration message is used.
                var splitedmsgList = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                var sulitedList = new List<QIMsg>();

                if (splitedmsgList.Count > 0)
                {
                    for (int i = 0; i < splitedmsgList.Count; i++)
                    {
                        if (splitedmsgList[i].Find(x => x.msgType == MsgType.Configuration) != null)
                        {
                            sulitedList.AddRange(splitedmsgList[i].FindAll(x => x.msgCategory == MsgCategory.QI_MSG).Cast<QIMsg>());
                            break;
                        }
                    }

                    if (sulitedList.Count > 0)
                    {
                        string resultingMsg = "";
                        foreach (var item in sulitedList)
                        {
                            // Builds a comma-separated list of packet descriptions; the text keeps
                            // a trailing ", " after the last entry.
                            resultingMsg += EnumHelper.GetEnumDescription(item.msgType, true) + ", ";
                        }

                        log_Pkts.UpdateTestDesc(resultingMsg);
                        log_Pkts.UpdateTestResult(TestResult.PASS);


                        var dataFilter = new List<QIMsg>();
                        // canPush opens the collection window at an Identification packet and
                        // closes it at the Configuration packet.
                        bool canPush = false;
                        foreach (var x in sulitedList)
                        {
                            // Only Identification opens the window, so packets before it,
                            // including an XID sent first, are not collected.
                            if (x.msgType == MsgType.Identification)
                                canPush = true;
                            if (canPush)
                            {
                                // A later Identification or XID inside the window is skipped, but
                                // the window stays open.
                                if (x.msgType != MsgType.Identification &&
                                    x.msgType != MsgType.XIdentification &&
                                    x.msgType != MsgType.Configuration)
                                    dataFilter.Add(x);
                                // The loop stops at the first Configuration after the window
                                // opens. A Configuration before any Identification is ignored,
                                // because canPush is still false then.
                                if (x.msgType == MsgType.Configuration)
                                {
                                    canPush = false;
                                    break;
                                }
                            }
                        }

                        // Empty when no packets fall between Identification and Configuration, or
                        // when no Identification was found.
                        if (dataFilter.Count > 0)
                        {
                            var PCHList = dataFilter.FindAll(x => x.msgType == MsgType.PowerControlHold);
                            if (PCHList.Count > 0)
                            {
                                verifyPCH.UpdateTestResult(TestResult.PASS);
                                verifyPCH.UpdateTestDesc(string.Format("PTx received {0} PCH packets", PCHList.Count));
                            }
                            else
                            {
                                verifyPCH.UpdateTestResult(TestResult.FAIL);
                                verifyPCH.UpdateTestDesc("PTx didn't received PCH packet");
                            }
                            testobj.AddTest(verifyPCH);

                            // More than seven packets fails: seven passes and eight fails.
                            if (dataFilter.Count > 7)
                            {
                                verifyPowerLossPackets.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                verifyPowerLossPackets.UpdateTestResult(TestResult.PASS);
                            }
                            verifyPowerLossPackets.UpdateTestDesc(string.Format("PTx received {0} packets between ID or XID data packets and CFG packet", dataFilter.Count));
                            testobj.AddTest(verifyPowerLossPackets);
                        }
                        else
                        {
                            // No packets in the window is still recorded as a PCH PASS, and the
                            // count check is not added.
                            verifyPCH.UpdateTestResult(TestResult.PASS);
                            verifyPCH.UpdateTestDesc("PTx didn't logged any packets between ID/XID - CFG.");
                            testobj.AddTest(verifyPCH);
                        }
                    }
                    else
                    {
                        // These failure paths set the outcome on testobj itself instead of adding
                        // a sub-result.
                        testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.UpdateTestDesc("RPx failed to send CFG packet");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.UpdateTestDesc("PTx unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRetVal;
        }

        /// <summary>
        /// Builds the wait list from three entries, Identification, Configuration and PCH, numbered
        /// 1 to 3. Each entry carries its own waiting and logged texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ListStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement Msg;

            Msg = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Defaultvalue);
            Msg.strReceivedExpData = "TPT logged Identification packet.";
            Msg.strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!";
            ListStatusMsgs.Add(Msg);

            Msg = new StatusMessageElement(MsgType.Configuration, false, 2, MsgDecodedEnum.Defaultvalue);
            Msg.strReceivedExpData = "TPT logged Configuration packet.";
            Msg.strNotreceivedExpData = "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!";
            ListStatusMsgs.Add(Msg);

            Msg = new StatusMessageElement(MsgType.PowerControlHold, false, 3, MsgDecodedEnum.Defaultvalue);
            Msg.strReceivedExpData = "TPT logged PCH packet.";
            Msg.strNotreceivedExpData = "TPT yet to log PCH packet, please wait until PRx sends PCH packet!";
            ListStatusMsgs.Add(Msg);

            return new StatusMessage(ListStatusMsgs, ListStatusMsgs.Count);
        }
    }
}
