/*
 * Drives one capture session through the tester object and checks the first Configuration packet
 * the receiver sent, against fixed limits and against four flags read from the project's ESDF
 * configuration. The constructor reads those flags first. ExecuteTestcase starts the service,
 * waits for a Configuration packet and stores the captured messages as one QIvalidationhelper.
 * ValidateTest then passes that first helper to ValidateSubtest. ValidateSubtest adds a numbered
 * QITestResult per check to the case's result object and maps each one to the packet's index and
 * timing. Every method here returns a bool that stays false; outcomes live only on the result
 * objects.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Linq;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    /// <summary>
    /// TD_8_2_5_PRX_CPX_CFG_S04_CFG_001: Verify proper Configuration packet and format
    /// </summary>
    public class TD_8_2_5_PRX_CPX_CFG_S04_CFG_001 : iTestCase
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
        /// Filled by ExecuteTestcase with at most one helper per run; ValidateTest reads only
        /// element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        // Get ESDF Config State from Project Configuration
        private bool isNegSup;
        /// <summary>
        /// Each flag is compared with one bit of the Configuration packet: isNegSup with Neg,
        /// isAuthSup with AI, isOutOfBand with OB and isSimulIncomingAndOutgng with Dup.
        /// </summary>
        private bool isAuthSup;
        private bool isOutOfBand;
        private bool isSimulIncomingAndOutgng;

        /// <summary>
        /// Interface var for test case
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Interface var for test case
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Exposes the same list as _qivalidation, so replacing it through the setter changes what
        /// ValidateTest sees.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Initial declarations  
        /// </summary>
        public TD_8_2_5_PRX_CPX_CFG_S04_CFG_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

            // testSpecificPhaseCheck is reached through the type name, so this flag is static
            // state. It stays set for later ModuleHelperTPT calls, not just for this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;

            // Fetch the ESDF Config State from Project Configuration
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.SecretKeyNegotiationSupport, out isNegSup);
            // The bool returned by TryExtractEsdfValue is ignored; whatever it writes to the out
            // field is used as the flag.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.FCFsupport, out isAuthSup);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.OutOfBandComm, out isOutOfBand);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.BiDirectionalComm, out isSimulIncomingAndOutgng);
        }

        /// <summary>
        /// Function to execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // Start_Service and Stop_Service bracket the run, and Stop_Service is reached whether
            // or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected test stores no helper, so ValidateTest later takes its INCONCLUSIVE
            // branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This test passes 5 with section SSK; the PCH test alongside it passes 6.
                ObjComm.startTestCase_V201(SectionID_V201.SectionIDSSK, 5); //Coil type won't matter, as Per the demo this is a test for power architect, but this tc validates bpp as well
                // Waits on the status list from AddStatusMsgs, which holds one entry that expects
                // a Configuration packet.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages captured so far. The default ComplianceSubtestEnum value
                // is passed, together with the case's coil type.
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
                // An empty list means nothing was captured, either because the test was not
                // selected or because ExecuteTestcase did not reach the Add.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Runs after ValidateSubtest has added its sub-results and feeds the object's
                    // current TestResult back through UpdateTestResult.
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
                // A failure is only logged, with the method name, and the result object is left as
                // it was.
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
            // The second constructor argument numbers the sub-results from 0 to 7, in the order
            // they are reported.
            QITestResult Config_PktVerification = new QITestResult("Verify Configuration Packet", 0);

            QITestResult verifyRefPwr = new QITestResult("Verify Reference Power value", 1);
            QITestResult verifyReservedBits = new QITestResult("Verify all reserved bits", 2);
            QITestResult verifyapo_fod_pol_sel = new QITestResult("Verify Byte B2, bits b3 and b7", 3);
            QITestResult verifyCountVsPCH = new QITestResult("Compare Count and PCH packets", 4);

            QITestResult verifyWinSize = new QITestResult("Verify Window Size", 5);
            QITestResult verifyConfigBitsSetting = new QITestResult("Verify AI, OB, Dup, Neg bits", 6);
            // This result is only added when the Neg cross-check fails, so a passing run shows no
            // entry with index 7.
            QITestResult verifyNegBit = new QITestResult("Compare Neg to AI, OB, Dup, Pol, Depth, BufferSize", 7);
            try
            {
                // GetAttachDetachPair returns a list of message lists, one per segment of the
                // capture. Only one segment is used below.
                var splitedmsgList = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                var sulitedList = new List<QIMsg>();

                if (splitedmsgList.Count > 0)
                {
                    // Takes the first segment that contains a Configuration message, keeps only
                    // its QI_MSG entries and stops; any later segment is ignored.
                    for (int i = 0; i < splitedmsgList.Count; i++)
                    {
                        if (splitedmsgList[i].Find(x => x.msgType == MsgType.Configuration) != null)
                        {
                            sulitedList.AddRange(splitedmsgList[i].FindAll(x => x.msgCategory == MsgCategory.QI_MSG).Cast<QIMsg>());
                            break;
                        }
                    }

                    // This list is empty when no segment has a Configuration message, or when the
                    // chosen segment has no QI_MSG entries.
                    if (sulitedList.Count > 0)
                    {
                        // Only the first Configuration packet in the segment is checked; a
                        // repeated one is not.
                        var listCFG = sulitedList.Find(x => x.msgType == MsgType.Configuration);
                        if (listCFG != null)
                        {
                            Config_PktVerification.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPT.Map_TestResult_Index_Timing(Config_PktVerification, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime);

                            testobj.AddTest(Config_PktVerification);

                            double rfPwr, pol_sel, winSize, Neg, apo_fod;
                            double resVal = 0, copyVal = 0;
                            // If any element lookup below fails and throws, the catch at the end
                            // logs it, and the sub-results added up to that point remain.
                            copyVal = listCFG.iMsgElements.GetMsgElement(MsgDecodedEnum.CommunicationsReferencePower).DecodedVal;
                            // resVal is the sum of the Reserved_1 fields in bytes B2 and B3, so
                            // the reserved check needs both to be zero.
                            resVal = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_1 && x.ByteIndex == ByteInd.B2).DecodedVal;
                            resVal = resVal + listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved_1 && x.ByteIndex == ByteInd.B3).DecodedVal;
                            // Both values come from Reserved3 elements and are picked by their
                            // bitOrderIndex text: "[7:7]" gives apo_fod and "[3:3]" gives pol_sel.
                            apo_fod = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved3 && x.bitOrderIndex == "[7:7]").DecodedVal;
                            pol_sel = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved3 && x.bitOrderIndex == "[3:3]").DecodedVal;

                            // Counts PCH packets across the whole chosen segment, including any
                            // sent after the Configuration packet.
                            var _PTPList = sulitedList.FindAll(x => x.msgType == MsgType.PowerControlHold);
                            // rfPwr holds the decoded Count field; it is compared with the PCH
                            // count below, not with a power limit.
                            rfPwr = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Count).DecodedVal;

                            // The decoded Window_Size is divided by 4. For example, a decoded 8
                            // gives 2 and passes the check at 227, while 4 gives 1 and fails.
                            winSize = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Window_Size).DecodedVal / 4d;
                            double aiVal = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.AI).DecodedVal;
                            double obVal = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.OB).DecodedVal;
                            double dupVaL = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Dup).DecodedVal;
                            Neg = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Neg).DecodedVal;
                            double bufferSize = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Buffer_Size).DecodedVal;
                            double polarity = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Polarity).DecodedVal;
                            double depth = listCFG.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Depth).DecodedVal;

                            // The limit is inclusive: 10 passes and 10.5 fails. The message shows
                            // up to two decimals, so 7.5 prints as "7.5W".
                            if (copyVal <= 10d)
                                verifyRefPwr.UpdateTestResult(TestResult.PASS);
                            else
                                verifyRefPwr.UpdateTestResult(TestResult.FAIL);

                            ObjComm.objhelper.UpdateTestResultswithMapping(verifyRefPwr, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, "Reference power is set to " + copyVal.ToString("0.##") + "W");
                            testobj.AddTest(verifyRefPwr);

                            string auxMsg = "", bitMsg = "", otherMsg = "";
                            if (resVal == 0)
                            {
                                verifyReservedBits.UpdateTestResult(TestResult.PASS);
                                auxMsg = "Reserved bits are set to 0";
                            }
                            else
                            {
                                verifyReservedBits.UpdateTestResult(TestResult.FAIL);
                                auxMsg = "Reserved bits are not set to 0";
                            }
                            ObjComm.objhelper.UpdateTestResultswithMapping(verifyReservedBits, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, auxMsg);
                            testobj.AddTest(verifyReservedBits);

                            // The result starts as FAIL and only the all-zero branch sets PASS.
                            // The other branches just pick which bit to name in the message.
                            verifyapo_fod_pol_sel.UpdateTestResult(TestResult.FAIL);
                            if (apo_fod == 0 && pol_sel == 0)
                            {
                                // This sets the TestResult property directly instead of calling
                                // UpdateTestResult as the other checks do.
                                verifyapo_fod_pol_sel.TestResult = TestResult.PASS;
                                auxMsg = "Byte B2, bits b3 and b7 are set to ZERO";
                            }
                            else if (apo_fod == 0 && pol_sel != 0)
                            {
                                auxMsg = "Byte B2, bit b3 set to ONE";
                            }
                            else if (apo_fod != 0 && pol_sel == 0)
                            {
                                auxMsg = "Byte B2, bit b7 set to ONE";
                            }
                            else
                            {
                                auxMsg = "Byte B2, bits b3 and b7 are set to ONE";
                            }
                            ObjComm.objhelper.UpdateTestResultswithMapping(verifyapo_fod_pol_sel, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, auxMsg);
                            testobj.AddTest(verifyapo_fod_pol_sel);

                            // A double is compared with an int count, so only an exact match
                            // passes. For example, Count 3 with three PCH packets passes, and
                            // Count 3 with two fails.
                            if (rfPwr == _PTPList.Count)
                            {
                                verifyCountVsPCH.UpdateTestResult(TestResult.PASS);
                                bitMsg = string.Format("Count({0}) field matches the number of PCH packets({1}) received", rfPwr, _PTPList.Count);
                            }
                            else
                            {
                                verifyCountVsPCH.UpdateTestResult(TestResult.FAIL);
                                bitMsg = string.Format("Count({0}) field doesn't match the number of PCH packets({1}) received", rfPwr, _PTPList.Count);
                            }
                            ObjComm.objhelper.UpdateTestResultswithMapping(verifyCountVsPCH, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, bitMsg);
                            testobj.AddTest(verifyCountVsPCH);

                            if (winSize >= 2)
                            {
                                verifyWinSize.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                verifyWinSize.UpdateTestResult(TestResult.FAIL);
                            }
                            ObjComm.objhelper.UpdateTestResultswithMapping(verifyWinSize, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, string.Format("Window Size is set to {0}", winSize));
                            testobj.AddTest(verifyWinSize);

                            // All four bit checks write to the same verifyConfigBitsSetting
                            // object, each with its own mapped message. The object is added to
                            // testobj once, after the last check.
                            if (aiVal == (isAuthSup ? 1 : 0))
                                verifyConfigBitsSetting.UpdateTestResult(TestResult.PASS);
                            else
                                verifyConfigBitsSetting.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(verifyConfigBitsSetting, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, string.Format("AI bit set to {0}, SDF AI set to {1}", aiVal, (isAuthSup ? 1 : 0)));

                            if (obVal == (isOutOfBand ? 1 : 0))
                                verifyConfigBitsSetting.UpdateTestResult(TestResult.PASS);
                            else
                                verifyConfigBitsSetting.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(verifyConfigBitsSetting, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, string.Format("Ob bit set to {0}, SDF OB set to {1}", obVal, (isOutOfBand ? 1 : 0)));

                            if (dupVaL == (isSimulIncomingAndOutgng ? 1 : 0))
                                verifyConfigBitsSetting.UpdateTestResult(TestResult.PASS);
                            else
                                verifyConfigBitsSetting.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(verifyConfigBitsSetting, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, string.Format("Dup bit set to {0}, SDF Dup set to {1}", dupVaL, (isSimulIncomingAndOutgng ? 1 : 0)));

                            if (Neg == (isNegSup ? 1 : 0))
                                verifyConfigBitsSetting.UpdateTestResult(TestResult.PASS);
                            else
                                verifyConfigBitsSetting.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(verifyConfigBitsSetting, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, string.Format("Neg bit set to {0}, SDF Neg set to {1}", Neg, (isNegSup ? 1 : 0)));

                            testobj.AddTest(verifyConfigBitsSetting);

                            // When Neg is 0, any set AI, OB, Dup or polarity bit, or a nonzero
                            // buffer size or depth, fails this check. For example, Neg 0 with
                            // depth 2 records a FAIL. When Neg is 1, nothing is checked here.
                            if (Neg == 0)
                            {
                                if (aiVal == 1 || obVal == 1 || dupVaL == 1 || bufferSize > 0 || depth > 0 || polarity == 1)
                                {
                                    verifyNegBit.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(verifyNegBit, listCFG.GlobalPktIndex, listCFG.dStartTime, listCFG.dStopTime, "Neg field set to 0" +
                                        string.Format("\nAi field is set to {0}", aiVal) + string.Format("\nOB field is set to {0}", obVal) + string.Format("\nDup field is set to {0}", dupVaL) +
                                    string.Format("\nbuffer size is set to {0}", bufferSize) + string.Format("\ndepth field to {0}", depth) + string.Format("\npol field set to {0}", polarity));
                                    testobj.AddTest(verifyNegBit);
                                }
                            }
                        }
                        else
                        {
                            // Reached when the segment chosen at 134 contained a Configuration
                            // message but none of its QI_MSG entries is one.
                            Config_PktVerification.UpdateTestDesc("TPT unable to receive Configuration packet");
                            Config_PktVerification.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testobj.AddTest(Config_PktVerification);
                        }
                    }
                    else
                    {
                        // No segment held a Configuration message, or the chosen one had no QI_MSG
                        // entries.
                        Config_PktVerification.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Config_PktVerification.UpdateTestDesc("BSUT failed to send Configuration packet");
                        testobj.AddTest(Config_PktVerification);
                    }
                }
                else
                {
                    // GetAttachDetachPair found no segment at all in the capture.
                    Config_PktVerification.UpdateTestResult(TestResult.INCONCLUSIVE);
                    Config_PktVerification.UpdateTestDesc("TPT unable to send the Digital Ping");
                    testobj.AddTest(Config_PktVerification);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return bRetVal;
        }

        /// <summary>
        /// Builds the wait list used by ExecuteTestcase: a single Configuration entry, with the
        /// texts shown while waiting and after the packet is logged.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ListStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement Msg;

            Msg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Defaultvalue);
            Msg.strReceivedExpData = "TPT logged Configuration packet.";
            Msg.strNotreceivedExpData = "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!";
            ListStatusMsgs.Add(Msg);

            // The element count is passed alongside the list, and here it is 1.
            return new StatusMessage(ListStatusMsgs, ListStatusMsgs.Count);
        }
    }
}
