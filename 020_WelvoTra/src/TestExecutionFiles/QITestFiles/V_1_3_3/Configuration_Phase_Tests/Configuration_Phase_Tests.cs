/*
 * Four configuration-phase test cases, each a TCExecutionAbstract subclass, capture identification
 * traffic from the receiver under test and grade it. Each constructor raises the shared static
 * configPhaseCheck flag. ExecuteTestcase brackets the capture between Start_Service and
 * Stop_Service, starts a section run with its own test number, waits for the expected messages,
 * and appends the captured batch to qIvalidationhelpers. ValidateTest must run after that, because
 * it reads only the first captured batch and reports Not_Evaluated when the list is empty.
 * Sub-results are built as numbered QITestResult items and attached to testCase.TestResultObject.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms.DataVisualization.Charting;
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Checks that the second logged packet in the XID/ID exchange is an Identification packet, and
    /// maps the pass to that packet's index and timing.
    /// </summary>
    public class PRX_CPX_CFG_S02_IDX_001 : TCExecutionAbstract
    {
        public PRX_CPX_CFG_S02_IDX_001() 
        {
            // This flag is static and shared, and every test class below sets it to true on
            // construction.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;
            // The service is started and stopped even when the test is not selected, so an
            // unselected run still opens and closes the session but captures nothing.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start digital ping to receive one complete sequence of XID->ID->XID->ID
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 1, 1, CoilType.Both_PfC_Any3P);
                // The wait is told what to expect through AddStatusMsgs, which lists one ID packet
                // as the awaited message.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are tagged Normal_Power with the test's coil type;
                // ValidateTest later reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal_Power, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                // An empty list means nothing was captured, either because ExecuteTestcase did not
                // run or because the test was not selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // After ValidateSubtest has added its item, the object's current TestResult is
                    // passed back through UpdateTestResult, so both branches set the result by the
                    // same call.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Not_Evaluated);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so the result keeps whatever was set before
                // the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            QITestResult tmpresItem0 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify 2nd packet is ID", 1);
            try
            {
                List<MsgType> allmsgreceived;
                // The search list holds Extended_Identification followed by IdCfgPacket, and the
                // search starts at position 0 of the captured messages.
                List<MsgType> templst = new List<MsgType>() { MsgType.Extended_Identification, MsgType.IdCfgPacket };
                List<QIMsg> msgsequence = ObjComm.objhelper.GetQImsgSequencefromList(QiPktData.qIMsgs, templst, out allmsgreceived, 0);
                // There are three outcomes. A sequence of at least two entries passes, with its
                // second entry as the ID packet. More than one captured message without such a
                // sequence fails. One or no captured message is Not_Evaluated, because no second
                // packet exists to judge.
                if (msgsequence.Count > 1)
                {
                    tmpresItem0.UpdateTestDesc($"The second logged data packet as an ID data packet at {StaticHelpers.FormatTime(msgsequence[1].dStartTime)}");
                    tmpresItem0.UpdateTestResult(TestResult.PASS);
                    // The PASS is tied to the second sequence entry's global packet index and
                    // start/stop times so it can be located in the trace.
                    ModuleHelperTPT.Map_TestResult_Index_Timing(tmpresItem0, msgsequence[1].GlobalPktIndex, msgsequence[1].dStartTime, msgsequence[1].dStopTime);
                }
                else if (QiPktData.qIMsgs.Count > 1)
                {
                    tmpresItem0.UpdateTestDesc($"The second logged data packet not as an ID data packet");
                    tmpresItem0.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    tmpresItem0.UpdateTestDesc($"TPT failed to log second data packet");
                    tmpresItem0.UpdateTestResult(TestResult.Not_Evaluated);
                }
                // The item is attached in all three branches, but only if no exception was thrown
                // earlier in the try block.
                testobj.AddTest(tmpresItem0);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return res;
        }

        /// <summary>
        /// The status message lists a single expected element: one IdCfgPacket decoded as ID. The
        /// two texts are the received and not-yet-received messages shown for it while
        /// ExecuteTestcase waits.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageslist = new List<StatusMessageElement>()
            {
                new StatusMessageElement(MsgType.IdCfgPacket,  false, 1, MsgDecodedEnum.ID ,null)
                {
                    strReceivedExpData = "TPT logged Identification packet.",
                    strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!"
                },
            };
            return new StatusMessage(messageslist, 1);
        }
        #region Obselete Methods
        /// <summary>
        /// These overrides satisfy the base class and do nothing. Validation runs through
        /// ValidateTest and the lowercase-t ValidateSubtest, which differs by case from the
        /// ValidateSubTest override here that simply returns true.
        /// </summary>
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
        #endregion
    }

    /// <summary>
    /// Checks the major/minor version pair and the manufacturer code of the first logged ID packet.
    /// The checks are delegated to a Helper_PRX_CPX_CFG_S02_IDX_004 instance.
    /// </summary>
    public class PRX_CPX_CFG_S02_IDX_002 : TCExecutionAbstract
    {
        /// <summary>
        /// This field is assigned only in ExecuteTestcase. ValidateSubtest can use it only after a
        /// run, which holds because ValidateTest calls ValidateSubtest only when
        /// qIvalidationhelpers has entries.
        /// </summary>
        Helper_PRX_CPX_CFG_S02_IDX_004 _helperClass = null;
        /// <summary>
        /// Maps a major version to the minor versions it accepts. It is filled exactly once by the
        /// constructor's if/else, because Dictionary.Add would throw on a second add of key 1.
        /// </summary>
        Dictionary<int, List<int>> MajorMinorVersionCombo = new Dictionary<int, List<int>>();
        /// <summary>
        /// This stays false unless the Valmedex_11 entry exists and reports isActive.
        /// </summary>
        private bool enableValmedex_221221_1 = false;
        public PRX_CPX_CFG_S02_IDX_002() 
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;

            // Version combinations are chosen once, at construction: a BPP profile with Valmedex_11
            // active accepts minor versions 1 to 3 under major 1, and any other setup accepts only
            // 1.3.
            DutProfile enabledProfile = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<DutProfile>(ESDFElement.DutProfile);
            // When the Valmedex_11 key is missing, TryGetValue returns false and the flag keeps
            // its false default, which selects the 1.3-only combination.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex_11, out Notals Valmedex_221221_1))
            {
                enableValmedex_221221_1 = Valmedex_221221_1.isActive;
            }
            // The choice is made once per instance from the configuration at construction time;
            // later configuration changes do not alter an existing instance.
            if(enableValmedex_221221_1 && enabledProfile == DutProfile.BPP)
                InitializeMajorMinorVersionComboBasedOnValmedex();
            else
                InitializeMajorMinorVersionCombo();
        }

        private void InitializeMajorMinorVersionCombo()
        {
            // The default table is {1: [3]}, so only version 1.3 is accepted.
            MajorMinorVersionCombo.Add(1, new List<int>() { 3 });
        }
        private void InitializeMajorMinorVersionComboBasedOnValmedex()
        {
            // The alternative table is {1: [1, 2, 3]}, so versions 1.1, 1.2 and 1.3 are all
            // accepted.
            MajorMinorVersionCombo.Add(1, new List<int>() { 1, 2, 3 });
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;
            // A fresh helper is built on each run from the current ObjComm and testCase, and it
            // also supplies the status message for the wait below.
            _helperClass = new Helper_PRX_CPX_CFG_S02_IDX_004(ObjComm, testCase);
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start digital ping to receive one complete sequence of XID->ID->XID->ID
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 2, 1, CoilType.Both_PfC_Any3P);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, _helperClass.AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal_Power, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Not_Evaluated);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            QITestResult tmpresItem0 = new QITestResult("Verify Major version and Minor version of ID data packet", 1);
            QITestResult tmpresItem1 = new QITestResult("Verify Manufacturer ID", 2);
            try
            {
                // List.Find returns the first ID packet or null, so when several ID packets are
                // logged only the earliest is checked.
                QIMsg _receivedid = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.IdCfgPacket);
                if (_receivedid != null)
                {
                    // The helper receives the overall result object together with each numbered
                    // item and the allowed version table.
                    _helperClass.ValidateMajorMinorVersionsCombo(testobj, tmpresItem0, _receivedid, MajorMinorVersionCombo);
                    _helperClass.ValidateManufacturereCode(testobj, tmpresItem1, _receivedid);
                }
                else
                {
                    // With no ID packet, the overall result is set directly and neither numbered
                    // item is attached.
                    testobj.UpdateTestResult(TestResult.Not_Evaluated);
                    testobj.UpdateTestDesc("TPT didn't logged ID packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return res;
        }
        #region Obselete Methods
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
        #endregion
    }

    /// <summary>
    /// Takes the first two logged ID packets and checks that their Basic Device Identifiers are
    /// equal. It also checks the power-removal time of the first two digital pings against
    /// 0.150–0.170 s, and the gap to the next ping against 1.998–2.000 s. The measured rows can be
    /// written to a CSV.
    /// </summary>
    public class PRX_CPX_CFG_S02_IDX_003 : TCExecutionAbstract
    {
        public PRX_CPX_CFG_S02_IDX_003()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start digital ping to receive one complete sequence of XID->ID->XID->ID
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 3, 1, CoilType.Both_PfC_Any3P);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal_Power, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Not_Evaluated);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            QITestResult tmpresItem0 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Compare Basic Device Identifiers from Identification Packet", 1);
            QITestResult tmpresItem1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Power signal removal timings", 2);
            QITestResult tmpresItem2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Tnextping timings", 3);

            try
            {
                // The property is read before any check, and it only controls whether the CSV is
                // written at the end.
                bool createCsv = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Create_Reference_Data_File);
                StringBuilder Tdur = new StringBuilder();
                StringBuilder Tnxt = new StringBuilder();

                // FindAll keeps the logged order, so indexes 0 and 1 are the first two ID packets.
                List<QIMsg> msgsequence = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.IdCfgPacket);
                if (msgsequence.Count > 1)
                {
                    double bdi1 = msgsequence[0].iMsgElements.GetMsgElement(MsgDecodedEnum.Basic_Device_identifier).DecodedVal;
                    double bdi2 = msgsequence[1].iMsgElements.GetMsgElement(MsgDecodedEnum.Basic_Device_identifier).DecodedVal;
                    // The decoded identifiers are compared as doubles for exact equality, and any
                    // difference fails.
                    if (bdi1 == bdi2)
                    {
                        tmpresItem0.UpdateTestResult(TestResult.PASS);
                        // The result is mapped to the span from the first ID packet's start to the
                        // second one's start.
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(tmpresItem0, msgsequence[0].dStartTime, msgsequence[1].dStartTime, $"Logged Basic Device Identifiers are identical");
                    }
                    else
                    {
                        tmpresItem0.UpdateTestResult(TestResult.FAIL);
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(tmpresItem0, msgsequence[0].dStartTime, msgsequence[1].dStartTime, $"Logged Basic Device Identifiers are different");
                    }
                    testobj.AddTest(tmpresItem0);
                    // These flags latch on the first out-of-limit or missing measurement:
                    // powtimeooLbln for power removal, packetdetected for the next-ping gap, and
                    // ppingtimeoo so that the passing time map is written only once.
                    bool powtimeooLbln = false;
                    bool ppingtimeoo = false;
                    bool packetdetected = false;
                    double detachTime = 0;
                    double ppingTime = 0;
                    List<List<iMsg>> attachDetachPair = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                    // At least two attach/detach pairs are required because the loop reads pairs 0
                    // and 1 and the next-ping gap reads pair i + 1.
                    if (attachDetachPair.Count > 1)
                    {
                        // First two ping should have all the information.
                        for (int i = 0; i < 2; i++)
                        {
                            // The first and last messages of each pair serve as the ping start and
                            // the power-removal point.
                            iMsg icoilmsgstart = attachDetachPair[i].First();
                            iMsg icoilmsgstop = attachDetachPair[i].Last();
                            // This finds the first Prop_Tx_Identification that starts after this
                            // ping's start, which may be null.
                            iMsg iPropmsg = QiPktData.allmgs.Find(x => x.msgType == MsgType.Prop_Tx_Identification && x.dStartTime > icoilmsgstart.dStartTime);

                            // Once a power-removal time falls outside the limits, later pings are
                            // neither measured nor written to the CSV.
                            if (!powtimeooLbln) //To know Tduration
                            {
                                // Worked example: a ping stopping at 0.010 s and a detach starting
                                // at 0.172 s give 0.162 s. After rounding to 3 decimals this lies
                                // within 0.15–0.17, so nothing is recorded. A value of 0.175 s
                                // would mark the item Not_Evaluated, not FAIL.
                                detachTime = icoilmsgstop.dStartTime - icoilmsgstart.dStopTime;
                                detachTime = Math.Round(detachTime, 3);
                                if (detachTime >= 0.15 && detachTime <= 0.17)
                                { }
                                else
                                {
                                    powtimeooLbln = true;
                                    tmpresItem1.UpdateTestResult(TestResult.Not_Evaluated);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(tmpresItem1, icoilmsgstart.GlobalPktIndex, icoilmsgstart.dStartTime, icoilmsgstop.dStopTime, $"TPT failed to remove the power signal within limits at {StaticHelpers.FormatTime( icoilmsgstart.dStartTime)} Measured {StaticHelpers.FormatTime( detachTime)}");
                                }
                                // The row is appended whether the measurement passed or not.
                                Tdur.Append(string.Format("{0},{1},{2}\n", icoilmsgstart.dStartTime, icoilmsgstop.dStopTime, detachTime));
                            }
                            if (!packetdetected)
                            {
                                // Only the first iteration measures the next-ping gap, so the only
                                // gap checked is the one between ping 0 and ping 1.
                                if (i < 1)// Tnextping
                                {
                                    if (iPropmsg != null)
                                    {
                                        // Worked example: if the identification message stops at
                                        // 1.200 s and the next ping starts at 3.199 s, the gap is
                                        // 1.999 s, which is inside 1.998–2.000.
                                        ppingTime = attachDetachPair[i + 1].First().dStartTime - iPropmsg.dStopTime;
                                        ppingTime = Math.Round(ppingTime, 3);
                                        if (ppingTime >= 1.998 && ppingTime <= 2d)
                                        {
                                            if (!ppingtimeoo)
                                            {
                                                ppingtimeoo = true; // Update this once
                                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(tmpresItem2, iPropmsg.dStopTime, attachDetachPair[i + 1].First().dStartTime);
                                            }
                                        }
                                        else
                                        {
                                            packetdetected = true;
                                            tmpresItem2.UpdateTestResult(TestResult.Not_Evaluated);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(tmpresItem2, iPropmsg.GlobalPktIndex, iPropmsg.dStopTime, attachDetachPair[i + 1].First().dStartTime, $"TPT failed to initiate next digital ping within limits at {StaticHelpers.FormatTime( iPropmsg.dStopTime)} Measured {StaticHelpers.FormatTime( ppingTime)}");
                                        }
                                    }
                                    else
                                    {
                                        // A missing identification message marks the gap
                                        // Not_Evaluated and maps the time to this ping's detach
                                        // message.
                                        packetdetected = true;
                                        tmpresItem2.UpdateTestResult(TestResult.Not_Evaluated);
                                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(tmpresItem2, icoilmsgstop.dStartTime, icoilmsgstop.dStopTime, "TPT failed to measure 1V pk-pk");
                                    }
                                    // When iPropmsg is null, the first CSV field is written empty
                                    // and ppingTime is still 0.
                                    Tnxt.Append(string.Format("{0},{1},{2}\n", iPropmsg?.dStopTime, attachDetachPair[i + 1].First().dStartTime, ppingTime));
                                }
                            }
                        }

                        // An item that no branch in the loop marked Not_Evaluated is promoted to
                        // PASS here, with its time map taken from the first pair.
                        if (tmpresItem1.TestResult != TestResult.Not_Evaluated)
                        {
                            tmpresItem1.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(tmpresItem1, attachDetachPair[0].First().dStopTime, attachDetachPair[0].Last().dStartTime);
                            tmpresItem1.UpdateTestDesc($"TPT removed the power signals at (160±10)ms after initiating Digital Ping");
                        }
                        testobj.AddTest(tmpresItem1);
                        if (tmpresItem2.TestResult != TestResult.Not_Evaluated)
                        {
                            tmpresItem2.UpdateTestResult(TestResult.PASS);
                            tmpresItem2.UpdateTestDesc($"TPT initiated next Digital Ping at (1999±1)ms");
                        }
                        testobj.AddTest(tmpresItem2);

                        // The CSV is written after both items are attached. A write failure is
                        // caught by the outer catch and leaves the results already added
                        // unchanged, and StreamWriter overwrites any existing file of the same
                        // name.
                        if (createCsv)
                        {
                            string tmp = FWAppObj.FWHost.DirTempreport + @"\ReferenceData\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_Tstart_Tsilent.csv";
                            using (StreamWriter writ = new StreamWriter(tmp))
                            {
                                writ.WriteLine("Tduration (sec)");
                                writ.WriteLine("Digital Ping Start time (sec),Shutdown Stop time (sec),Tduration (sec)");
                                // Each StringBuilder is written through its ToString, giving one
                                // line per measured row, each ending in a newline.
                                writ.WriteLine(Tdur);
                                writ.WriteLine("\n");
                                writ.WriteLine("TnextPing (sec)");
                                writ.WriteLine("CoilPkPk stop time (sec),Digital Ping start time (sec), TnextPing (sec),");
                                writ.WriteLine(Tnxt);
                            }
                        }
                    }
                    else
                    {
                        // With fewer than two pings, only the power-removal item is attached and
                        // the next-ping item is never added.
                        tmpresItem1.UpdateTestDesc($"TPT unable to send atleast two Digital Pings");
                        tmpresItem1.UpdateTestResult(TestResult.Not_Evaluated);
                        testobj.AddTest(tmpresItem1);
                    }
                }
                else
                {
                    // With fewer than two ID packets, none of the three numbered items is
                    // attached, and the overall result is set directly.
                    testobj.UpdateTestDesc($"TPT unable to receive two Identification packets");
                    testobj.UpdateTestResult(TestResult.Not_Evaluated);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return res;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageslist = new List<StatusMessageElement>()
            {
                new StatusMessageElement(MsgType.IdCfgPacket,  false, 1, MsgDecodedEnum.ID ,null)
                {
                    strReceivedExpData = "TPT logged Identification packet.",
                    strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!"
                },
            };
            return new StatusMessage(messageslist, 1);
        }
        #region Obselete Methods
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
        #endregion
    }

    /// <summary>
    /// Checks the Extended Identification data packet by delegating the whole check to a helper
    /// class of the same name in HelperMthd_TestCase.QI_Development.
    /// </summary>
    public class PRX_CPX_CFG_S03_XID_001 : TCExecutionAbstract
    {
        private HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001 _helperClass = null;
        public PRX_CPX_CFG_S03_XID_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            // This helper is created once per instance and supplies both the awaited status
            // message and the packet check.
            _helperClass = new HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001(testCase);
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start digital ping to receive one complete sequence of XID->ID->XID->ID
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 4, 1, CoilType.Both_PfC_Any3P);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, _helperClass.AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal_Power, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Not_Evaluated);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            try
            {
                // The helper's boolean result becomes this method's return value.
                res = _helperClass.VerifyXIDDataPacket(testobj, QiPktData);
            }
            catch (Exception ex)
            {
                // When the helper throws, the error is logged and res remains false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return res;
        }
        #region Obselete Methods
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
        #endregion
    }
}
