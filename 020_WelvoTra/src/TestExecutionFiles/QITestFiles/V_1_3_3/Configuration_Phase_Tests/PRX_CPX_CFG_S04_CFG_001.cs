/*
 * Checks the Configuration packet a PRx sends during the configuration phase, against fixed limits
 * and against the product's ESDF settings. The constructor reads four support flags from the ESDF.
 * ExecuteTestcase runs the tester and stores the captured messages in qIvalidationhelpers.
 * ValidateTest then hands the first stored capture to ValidateSubtest, which decodes the first
 * Configuration packet it finds and adds up to eight numbered sub-results to the test's result
 * object. ExecuteTestcase must run before ValidateTest; otherwise no capture exists and the test
 * is reported as Undefined.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// This tests checks the content of configuration packet sent by PRx
    /// </summary>
    public class PRX_CPX_CFG_S04_CFG_001 : TCExecutionAbstract
    {
        /// <summary>
        /// ESDF support flags. ValidateSubtest expects the matching bit of the Configuration packet
        /// to be 1 when a flag is true and 0 when it is false.
        /// </summary>
        bool isNegSup;
        bool isAuthSup;
        bool isOutOfBand;
        bool isSimulIncomingAndOutgng;

        public PRX_CPX_CFG_S04_CFG_001()
        {
            // Sets a flag on the shared static ModuleHelperTPT.testSpecificPhaseCheck object, so
            // it reaches beyond this instance; each configuration test shown here sets it to true
            // in its constructor.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            //Need to read the ESDF to decide the test pass/fail criteria
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.NegotiationSupport, out isNegSup);
            // The ESDF is read once, when the object is built, so these flags reflect the
            // configuration at construction time rather than when ValidateSubtest runs later.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport, out isAuthSup);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.OutofBandSupport, out isOutOfBand);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.SimultIncommingandOutgoingPowerSupport, out isSimulIncomingAndOutgng);
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service runs whether or not the test is selected, and the Stop_Service call
            // below pairs with it on every path out of the method.
            ObjComm.Start_Service(this.testCase.TestId);           
            // Only a selected test drives the tester and captures messages; otherwise nothing is
            // added to qIvalidationhelpers and ValidateTest later reports Undefined.
            if (this.testCase.TestResultObject.m_IsSelected)//To avoid re-execution
            {
                // Starts the configuration-message section of the tester script; the numeric
                // arguments are passed through as given.
                ObjComm.startTestCase_V201(SectionID_V201.CFG_MESSAGES, 5, 1);
                // Waits on the packets listed by AddStatusMsgs, starting from
                // ObjComm.iFWmsupdateCount; the numeric arguments are passed through as given.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps whatever was captured as an RPx subtest for the selected coil type;
                // ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.RPx, this.testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            // The return value stays false; the outcome is carried by testCase.TestResultObject.
            return result;
        }

        

        public override bool ValidateTest()
        {
            bool result = false;
            try
            {
                // Only the first capture is validated. An empty list means ExecuteTestcase
                // captured nothing, as when the test was not selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Feeds the result object's own current TestResult back through
                    // UpdateTestResult once ValidateSubtest has added its sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

                }
            }
            catch (Exception ex)
            {
                // The error is logged with the method name and not rethrown; the method still
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }

        /// <summary>
        /// This function validates all reserved bits and bit B2[3] and B2[7].
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // ValidateTest calls this lowercase-t method, not the ValidateSubTest override at the
            // end of the class. It selects the packets, decodes the Configuration packet and adds
            // each sub-result to testobj in order.
            bool result = false;
            // The second constructor argument numbers the sub-results 0 to 7 in the order they are
            // reported.
            QITestResult Test_Config_Check = new QITestResult("Verify Configuration Packet", 0);
            QITestResult Test_Powerlevelcheck = new QITestResult("Verify Reference Power value", 1);
            QITestResult validate_reserved = new QITestResult("Verify all reserved bits", 2);
            QITestResult Test_CFGB2_Bit3_7 = new QITestResult("Verify Byte B2, bits b3 and b7", 3); //Additionally added B2 bits. additional packet's info 
            QITestResult Test_Config_Cnt3 = new QITestResult("Compare Count and PCH packets", 4);//Additionally added count
            QITestResult Test_WindowSize = new QITestResult("Verify Window Size", 5); // additional packet's info
            QITestResult Test_OptionalFdbkBits = new QITestResult("Verify AI, OB, Dup, Neg bits", 6);
            QITestResult Test_NegStatuscheck = new QITestResult("Compare Neg to AI, OB, Dup, Pol, Depth, BufferSize", 7);

            try
            {                
                //Get all QI Packets in List<List<QIMsg>>  Received
                var allpktList = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);//To log all packets sent by TPT
                // Will hold only the RX_MESSAGES-category packets of the first message group that
                // contains a Configuration packet.
                List<QIMsg> allpkts = new List<QIMsg>();
                if (allpktList.Count > 0)
                {
                    // Groups are searched in order and the loop stops at the first match, so a
                    // Configuration packet in a later group is never examined.
                    for (int i = 0; i < allpktList.Count; i++)//only digital ping 
                    {
                        if (allpktList[i].Find(x => x.msgType == MsgType.Configuration) != null)
                        {
                            // Example: with groups [A, B] and [C, PCH, CFG], the first group has
                            // no Configuration packet, so only the second group's RX_MESSAGES
                            // packets are copied, and the loop ends.
                            allpkts.AddRange(allpktList[i].FindAll(x => x.msgCategory == MsgCategory.RX_MESSAGES).Cast<QIMsg>());//Added on 3rd Jan 2020 //To support Neg phase which starts with QiPing
                            break;
                        }
                    }

                    if (allpkts.Count > 0)
                    {//Added on 03-Jan to run with Negotiation causing a CFG prior to NPP.
                        // Only the first Configuration packet in allpkts is decoded; any later one
                        // is ignored.
                        QIMsg msg = allpkts.Find(x => x.msgType == MsgType.Configuration);
                        if (msg != null)
                        {
                            Test_Config_Check.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPT.Map_TestResult_Index_Timing(Test_Config_Check, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                            testobj.AddTest(Test_Config_Check);

                            // Power level is looked up by element type alone. The Reserved and
                            // ReservedBit fields below also need a byte index or a bit range,
                            // because the packet can hold several such elements that differ only
                            // by position.
                            double pwrlevel = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.PowerLevel).DecodedVal;
                            // If a Find matches nothing it returns null, and reading DecodedVal
                            // then throws. The catch at the end logs the exception, and the
                            // sub-results not yet added are left out.
                            double ReservedB2 = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved && x.ByteIndex == ByteInd.B2).DecodedVal;
                            double ReservedB3 = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Reserved && x.ByteIndex == ByteInd.B3).DecodedVal;
                            // These two ReservedBit elements are matched by their bit-range text,
                            // "[7:7]" and "[3:3]".
                            double B2_Bit7 = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.ReservedBit && x.bitOrderIndex == "[7:7]").DecodedVal;
                            double B2_Bit3 = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.ReservedBit && x.bitOrderIndex == "[3:3]").DecodedVal;
                            // added check to count the packets between PTx configuratio packet nad and first PCR packet.
                            List<QIMsg> pchmsg = allpkts.FindAll(x => x.msgType == MsgType.Power_Control_Hold_off);
                            // This is the packet's own count field. It is compared later with
                            // pchmsg.Count, the number of PCH packets anywhere in allpkts.
                            double count = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.PacketsBetwnRctvStatandCfgPacket).DecodedVal;
                            // The decoded window size is divided by 4 before the check. For
                            // example, a decoded value of 8 gives 2, which passes the limit of at
                            // least 2, while 4 gives 1 and fails.
                            double window_size = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.WindowSizeMs).DecodedVal / 4;
                            double ai = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Byte_B3_AI_Bit3).DecodedVal;
                            double ob = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.NegotiationStatus_OB_Bit4).DecodedVal;
                            double duplex = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Byte_B3_DPLX_Bit2).DecodedVal;
                            double neg = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Negotiation_6_6).DecodedVal;
                            double buffer = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.BufferSizeInMulOf1Watts).DecodedVal;
                            double depth = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.PowerReceptionDurationMs).DecodedVal;
                            double pol = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.PolarityBit2_5_2_On).DecodedVal;

                            // Reference power passes at 10 or below: 10 passes and 10.5 fails. The
                            // description shows at most two decimals, so 7.5 appears as "7.5W".
                            if (pwrlevel <= 10)
                                Test_Powerlevelcheck.UpdateTestResult(TestResult.PASS);
                            else
                                Test_Powerlevelcheck.UpdateTestResult(TestResult.FAIL);                        
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_Powerlevelcheck, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, string.Format("Reference power is set to {0}W", pwrlevel.ToString("0.##")));
                            testobj.AddTest(Test_Powerlevelcheck);
                            //Reserved bits - (resbits Enum RCEF - Reserved check with entire all fields)
                            string desc = "";
                            string desc1 = "";
                            string desc2 = "";
                            string desc3 = "";
                            // Both the B2 and the B3 reserved fields must decode to 0; a nonzero
                            // value in either one fails this single combined check.
                            if (ReservedB2 == 0 && ReservedB3 == 0)
                            {
                                validate_reserved.UpdateTestResult(TestResult.PASS);
                                desc = "Reserved bits are set to 0";
                            }
                            else
                            {

                                validate_reserved.UpdateTestResult(TestResult.FAIL);
                                desc = "Reserved bits are not set to 0";
                            }
                            ObjComm.objhelper.UpdateTestResultswithMapping(validate_reserved, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, desc);
                            testobj.AddTest(validate_reserved);

                            // Starts as FAIL and becomes PASS only when both bits are 0; the
                            // remaining branches only choose the text naming which bit is set.
                            Test_CFGB2_Bit3_7.UpdateTestResult(TestResult.FAIL); 
                            if (B2_Bit7 == 0 && B2_Bit3 == 0)  //Additional checks for B2_B7 - an optional test
                            {
                                Test_CFGB2_Bit3_7.TestResult = TestResult.PASS;
                                desc1 = "Byte B2, bits b3 and b7 are set to ZERO";
                            }
                           
                            else if (B2_Bit7 == 0 && B2_Bit3 != 0)
                                desc1 = "Byte B2, bit b3 set to ONE";
                            else if (B2_Bit7 != 0 && B2_Bit3 == 0)
                                desc1 = "Byte B2, bit b7 set to ONE";
                            else
                                desc1 = "Byte B2, bits b3 and b7 are set to ONE";
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_CFGB2_Bit3_7, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, desc1);
                            testobj.AddTest(Test_CFGB2_Bit3_7);

                            //Optionl test to check a PCH is received befor ea CFG
                            if (count == pchmsg.Count)
                            {
                                Test_Config_Cnt3.UpdateTestResult(TestResult.PASS);                           
                                desc2 = string.Format("Count({0}) field matches the number of PCH packets({1}) received", count, pchmsg.Count);
                                //1) if the count(is there) in the CFG means platform supports the transmitting of PCH packet
                                //2 if the count is there in CFG means we need to check whether PCH is received before each CFG.
                                //so we need to look the count is same as the number of PCHs we receive or not.Else PRx - CPX CFG F04 PCH_001 is to be failed.

                            }
                            else
                            {
                                Test_Config_Cnt3.UpdateTestResult(TestResult.FAIL);
                                desc2 = string.Format("Count({0}) field doesn't match the number of PCH packets({1}) received", count, pchmsg.Count);

                            }
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_Config_Cnt3, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, desc2);
                            testobj.AddTest(Test_Config_Cnt3);

                            //Additional test - to verifuy more infor of Cfg Window Size
                            if (window_size >= 2)
                            {
                                Test_WindowSize.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                Test_WindowSize.UpdateTestResult(TestResult.FAIL);
                            }
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_WindowSize, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, string.Format("Window Size is set to {0}", window_size));
                            testobj.AddTest(Test_WindowSize);

                            //Check SDF field value with CFG value
                            if ((ai == (isAuthSup ? 1 : 0)))
                                Test_OptionalFdbkBits.UpdateTestResult(TestResult.PASS);
                            else
                                Test_OptionalFdbkBits.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_OptionalFdbkBits, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, string.Format("AI bit set to {0}, SDF AI set to {1}", ai, (isAuthSup ? 1 : 0)));

                            if ((ob == (isOutOfBand ? 1 : 0)))
                                Test_OptionalFdbkBits.UpdateTestResult(TestResult.PASS);
                            else
                                Test_OptionalFdbkBits.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_OptionalFdbkBits, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, string.Format("Ob bit set to {0}, SDF OB set to {1}", ob, (isOutOfBand ? 1 : 0)));

                            if ((duplex == (isSimulIncomingAndOutgng ? 1 : 0)))
                                Test_OptionalFdbkBits.UpdateTestResult(TestResult.PASS);
                            else
                                Test_OptionalFdbkBits.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_OptionalFdbkBits, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, string.Format("Dup bit set to {0}, SDF Dup set to {1}", duplex, (isSimulIncomingAndOutgng ? 1 : 0)));

                            if ((neg == (isNegSup ? 1 : 0)))
                                Test_OptionalFdbkBits.UpdateTestResult(TestResult.PASS);
                            else
                                Test_OptionalFdbkBits.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_OptionalFdbkBits, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, string.Format("Neg bit set to {0}, SDF Neg set to {1}", neg, (isNegSup ? 1 : 0)));
                            testobj.AddTest(Test_OptionalFdbkBits);
                            // Example: neg 0 with ai 1 fails. Neg 0 with all six fields at 0 adds
                            // nothing, and neg 1 never adds this sub-result, whatever the other
                            // fields hold.
                            if (neg == 0 && (ai == 1 || ob == 1 || duplex == 1 || buffer > 0 || depth > 0 || pol == 1))
                            {
                                Test_NegStatuscheck.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(Test_NegStatuscheck, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime,
                                    "Neg field set to 0" +
                                    string.Format("\nAi field is set to {0}", ai) +
                                    string.Format("\nOB field is set to {0}", ob) +
                                    string.Format("\nDup field is set to {0}", duplex) +
                                    string.Format("\nbuffer size is set to {0}", buffer) +
                                    string.Format("\ndepth field to {0}", depth) +
                                    string.Format("\npol field set to {0}", pol));
                                // Sub-result 7 appears in the report only when this check fails.
                                testobj.AddTest(Test_NegStatuscheck);
                            }                          
                        }
                        else
                        {
                            // Reached when the selected group holds a Configuration packet outside
                            // the RX_MESSAGES category, so the packet was filtered out of allpkts.
                            Test_Config_Check.UpdateTestDesc("TPT unable to receive Configuration packet", -1);
                            Test_Config_Check.UpdateTestResult(TestResult.Undefined);
                            testobj.AddTest(Test_Config_Check);
                        }
                    }
                    else
                    {
                        // Reached when no group contains a Configuration packet, or when the
                        // matching group has no RX_MESSAGES packets.
                        Test_Config_Check.UpdateTestResult(TestResult.Undefined);
                        Test_Config_Check.UpdateTestDesc("BSUT failed to send Configuration packet", -1);
                        testobj.AddTest(Test_Config_Check);
                    }
                }
                else
                {
                    // Reached when the grouping returns no groups at all.
                    Test_Config_Check.UpdateTestResult(TestResult.Undefined);
                    Test_Config_Check.UpdateTestDesc("TPT unable to send the Digital Ping", -1);
                    testobj.AddTest(Test_Config_Check);
                }

            }
            catch (Exception ex)
            {
                // The return value is false on every path, so callers learn the outcome from
                // testobj only.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }
        /// <summary>
        /// Lists the packets that waitforvalidMsgs waits on, here only the Configuration packet,
        /// with the texts shown while it is pending and once it is logged.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>
            {
                new StatusMessageElement(MsgType.Configuration, false, 1,MsgDecodedEnum.DONTCARE)
                {
                    strReceivedExpData = "TPT logged Configuration packet.",
                    strNotreceivedExpData = "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!"
                }
            };

            return new StatusMessage(elements, 1);
        }

        #region Abstract Methods
        /// <summary>
        /// Empty, so no setup runs before ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {
            
        }

        /// <summary>
        /// Always lets validation proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Satisfies the abstract base and only returns true; the checks live in ValidateSubtest
        /// above.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }
        #endregion

    }
}
