/*
 * Checks that an ID packet whose Set17Ext_2388 element decodes to 1 is followed by an
 * Extended_Identification (XID) packet, and that byte B0 of that XID is not 0xFE. Each check is
 * recorded as a child QITestResult on the caller's result. The constructor fetches the shared
 * tester comm object and reads the XID support flag from the project's ESDF configuration.
 * VerifyXIDDataPacket splits the captured messages into attach/detach pairs and uses the first
 * pair whose ID packet has the bit set. It then asks the comm helper for the ID-then-XID sequence.
 * XIDByte0Check works on a message list supplied by the caller and also logs a measurement, and
 * AddStatusMsgs builds the matching two-step progress list.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.HelperMthd_TestCase.QI_Development
{
    internal class PRX_CPX_CFG_S03_XID_001
    {
        /// <summary>
        /// Set once in the constructor; only the wording of the informative sub-result depends on
        /// it, not any pass or fail decision.
        /// </summary>
        bool xIDdatapacketSupport;
        public QI_TesterCommCfg ObjComm = null;
        public TestCaseDetails testCase = null;

        public PRX_CPX_CFG_S03_XID_001(TestCaseDetails testcase)
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            testCase = testcase;
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.XIDDataPacketSupport, out xIDdatapacketSupport);
        }

        public bool VerifyXIDDataPacket(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b = false;
            // The second argument numbers the sub-results: 1 packet order, 2 ext bit, 3
            // informative, 4 byte B0 in XIDByte0Check, and 0 the no-ID/x error.
            var testPkt = new QITestResult("Verify XID packet", 1);
            var testPktByte = new QITestResult("Verify ID/x packet", 2);
            string eleName = xIDdatapacketSupport ? "Enabled" : "Disabled";
            var testxIDSupport = new QITestResult($"Info : ID/x field is {eleName} in SDF", 3);
            // Added before the try block, so the informative entry is present even when a later
            // step throws.
            testxIDSupport.UpdateTestResult(TestResult.Informative);
            testobj.AddTest(testxIDSupport, updateTestRes: true);
            try
            {
                List<List<iMsg>> lstmsglist = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                List<QIMsg> lstextbitSettled = new List<QIMsg>();
                if (lstmsglist.Count > 0)
                {

                    for (int i = 0; i < lstmsglist.Count; i++)
                    {
                        // Only the first Identification message of each pair is examined; later
                        // ones in the same pair are ignored.
                        iMsg iData = lstmsglist[i].Find(x => x.msgType == MsgType.Identification);
                        if (iData != null)
                        {
                            QIMsg data = (QIMsg)iData;
                            // The null-conditional turns a missing element into null, which is not
                            // 1, so that pair is skipped.
                            if (data.iMsgElements.GetMsgElement(MsgDecodedEnum.Set17Ext_2388)?.DecodedVal == 1)
                            {
                                // Only QI-category messages of the chosen pair are copied. The
                                // break means that if pairs 0 and 2 both qualify, only pair 0 is
                                // used.
                                lstextbitSettled.AddRange(lstmsglist[i].FindAll(x => x.msgCategory == MsgCategory.QI).Cast<QIMsg>());
                                break;
                            }
                        }
                    }
                    if (lstextbitSettled.Count > 0)
                    {
                        List<MsgType> missingmsgtypes = new List<MsgType>();
                        List<MsgType> collectSingleMsgtypefromlist = new List<MsgType> { MsgType.Identification, MsgType.Extended_Identification };
                        // The code below treats retMsgs[0] as the ID packet and retMsgs[1] as the
                        // XID packet.
                        var retMsgs = ObjComm.objhelper.GetQImsgSequencefromList(lstextbitSettled, collectSingleMsgtypefromlist, out missingmsgtypes, 0, false);
                        // At least two messages are needed for both packets to be present; a
                        // single message falls through to FAIL.
                        if (retMsgs.Count > 1)
                        {
                            testPkt.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPT.Map_TestResult_Index_Timing(testPkt, retMsgs[1].GlobalPktIndex, retMsgs[1].dStartTime, retMsgs[1].dStopTime);
                            // The order check stays PASS even when the ID packet returned in the
                            // sequence lacks the bit. Only the separate byte sub-result becomes
                            // Error, and the description says "ID packet" instead of "ID/x
                            // packet".
                            if (retMsgs[0].iMsgElements.GetMsgElement(MsgDecodedEnum.Set17Ext_2388)?.DecodedVal != 1)
                            {
                                testPktByte.UpdateTestDesc("Ext bit not set to 1");
                                testPktByte.UpdateTestResult(TestResult.Error);
                                ModuleHelperTPT.Map_TestResult_Timing(testPktByte, retMsgs[0].dStartTime, retMsgs[0].dStopTime);
                                testobj.AddTest(testPktByte, updateTestRes: true);
                                testPkt.UpdateTestDesc("TPT logged XID packet after ID packet at " + StaticHelpers.FormatTime(retMsgs[1].dStartTime, Units.MILLI));
                            }
                            else
                            {
                                testPkt.UpdateTestDesc("TPT logged XID packet after ID/x packet at " + StaticHelpers.FormatTime(retMsgs[1].dStartTime, Units.MILLI));
                            }
                        }
                        else
                        {
                            testPkt.UpdateTestDesc("TPT didn't logged XID packet after ID/x packet");
                            testPkt.UpdateTestResult(TestResult.FAIL);
                        }
                        // testPkt is added in both branches, while testPktByte is added only when
                        // the bit is not 1.
                        testobj.AddTest(testPkt, updateTestRes: true);
                    }
                    else
                    {
                        var testExtBitnotset = new QITestResult("Tester didn't received XID data packet, Eventhough ID/x field is enabled in SDF", 0);
                        testExtBitnotset.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(testExtBitnotset, updateTestRes: true);
                    }
                }
                else
                {
                    // With no attach/detach pairs, the parent result itself is marked Error
                    // instead of adding a child entry.
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, ex.GetCurrentClassMethodName()); }
            return b;
        }

        public void XIDByte0Check(QITestResult testobj, List<QIMsg> retMsgs)
        {
            try
            {
                var testPkt = new QITestResult("Verify Byte B0 of XID doesn't contain 0xFE", 4);
                // Takes the first QI-category XID in the caller's list; its absence becomes Error
                // rather than FAIL.
                QIMsg xidData = retMsgs.Find(x => x.msgType == MsgType.Extended_Identification && x.msgCategory == MsgCategory.QI);
                if (xidData != null)
                {
                    ModuleHelperTPT.Map_TestResult_Index_Timing(testPkt, xidData.GlobalPktIndex, xidData.dStartTime, xidData.dStopTime);
                    int ByteVal = xidData.iMsgElements.Find(x => x.ByteIndex == ByteInd.B0).ParamValue;
                    // 254 is 0xFE, the value named in the descriptions.
                    if (ByteVal == 254)
                    {
                        testPkt.UpdateTestResult(TestResult.FAIL);
                        testPkt.UpdateTestDesc("Byte B0 of the received XID data packet contains the value 0xFE");
                    }
                    else
                    {
                        testPkt.UpdateTestResult(TestResult.PASS);
                        testPkt.UpdateTestDesc("Byte B0 of the received XID data packet does not contain the value 0xFE");
                    }
                    // Logged for every XID found, pass or fail, using the XID start time. It is
                    // skipped when testCase or its m_MeasurementObj is null.
                    testCase?.m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Byte0ofXIDPacket, xidData.dStartTime, ByteVal));
                }
                else
                {
                    testPkt.UpdateTestDesc("TPT didn't logged XID packet after ID/x packet");
                    testPkt.UpdateTestResult(TestResult.Error);
                }
                testobj.AddTest(testPkt, updateTestRes: true);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, ex.GetCurrentClassMethodName()); }
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusmsgs = new List<StatusMessageElement>();
            // Step 1 watches for an Identification packet carrying Set17Ext_2388 with 1, the same
            // element and value VerifyXIDDataPacket tests.
            var retmsg1 = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Set17Ext_2388, 1)
            {
                strReceivedExpData = $"TPT logged ID/x packet.",
                strNotreceivedExpData = "TPT yet to log ID/x packet, please wait until PRx sends ID/x packet!"
            };
            lstStatusmsgs.Add(retmsg1);

            // Step 2 watches for the XID packet through XIDPkt_2298 and passes null where step 1
            // passes 1.
            var retmsg2 = new StatusMessageElement(MsgType.Extended_Identification, false, 2, MsgDecodedEnum.XIDPkt_2298, null)
            {
                strReceivedExpData = $"TPT logged XID packet.",
                strNotreceivedExpData = "TPT yet to log XID packet, please wait until PRx sends XID packet!"
            };
            lstStatusmsgs.Add(retmsg2);
            // The count passed here matches the two elements added above.
            return new StatusMessage(lstStatusmsgs, 2);
        }
    }
}
