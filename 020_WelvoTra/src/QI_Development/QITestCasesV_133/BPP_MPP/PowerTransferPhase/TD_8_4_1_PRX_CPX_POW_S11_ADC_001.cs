/*
 * Checks a receiver in the power transfer phase by counting its data packets and inspecting the
 * request field of any Auxiliary_Data_Control packets among them. ExecuteTestcase starts the
 * tester service, captures the messages for the power transfer section on the wireless power
 * transfer coil and stores them as a QIvalidationhelper. ValidateTest, which must run afterwards,
 * passes the first stored helper to ValidateSubtest. ValidateSubtest narrows the capture to the
 * attach/detach pair chosen by ModuleHelperTPT.GetAttachDetachPairMaxMsgs, keeps at most the first
 * 1000 data packets, and adds the packet-count, ADC-presence and request-field subtests to the
 * case result.
 */
#region Using directives
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ElteNor;

#endregion

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// Test Description : To verify a Power Receiver sends no fewer than 1000 Data packets in PT Phase
    /// </summary>
    public class TD_8_4_1_PRX_CPX_POW_S11_ADC_001 : iTestCase
    {
        #region public properties
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion


        #region private properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region constructor
        public TD_8_4_1_PRX_CPX_POW_S11_ADC_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // The flag is reached through the ModuleHelperTPT type, so it is shared state that
            // outlasts this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        #region QITest Methods
        /// <summary>
        /// Executes the test case
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service bracket runs whether or not the test is selected; only the capture
            // depends on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.SECTION_ID_POWER_TRANSFER, 8, 1,
               CoilType.WIRELESS_POWER_TRANSFER_COIL);
                // Waits with an element-free status message, bounded by the ten-minute timing
                // parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);



            return result;
        }
        /// <summary>
        /// Validates the test case results.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {

                // Only the first helper is validated; an empty list means nothing was captured, so
                // the case fails with a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return result;
        }

        /// <summary>
        /// Validate Subtest If We have any Subtest for this test case.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool rslt = false;
            QITestResult subtest1 = new QITestResult("TD_8_4_1 : Verify PRx sent 1000 data packets", 1);
            QITestResult subtest2 = new QITestResult("TD_8_4_1 : Verify ADC data packet", 2);
            QITestResult subtest3 = new QITestResult("TD_8_4_1 : Verify Requests fields in the logged ADC data packet", 3);

            try
            {
                //Validate attach and detach pairs
                List<iMsg> msgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (msgs.Count > 0)
                {
                    List<iMsg> dataPackets = msgs.FindAll(v => v.msgCategory == MsgCategory.DataPackets);
                    // Example: 1250 data packets are cut to the first 1000 and subtest 1 passes,
                    // while 600 are kept as they are and it fails; every later check sees only the
                    // trimmed list.
                    if (dataPackets.Count >= 1000)
                    {
                        dataPackets = dataPackets.GetRange(0, 1000);
                        subtest1.UpdateTestResult(TestResult.PASS);
                    }
                    else
                        subtest1.UpdateTestResult(TestResult.FAIL);

                    // The mapping spans the first to the last kept packet and reports how many
                    // were kept, so it shows 1000 whenever the count reached the limit.
                    if (dataPackets.Count > 0)
                        ObjComm.objhelper.UpdateTestResultswithMapping(subtest1, dataPackets.First().GlobalPktIndex, dataPackets.First().dStartTime,
                        dataPackets.Last().dStopTime, string.Format("TPT logged {0} data packets", dataPackets.Count));
                    testobj.AddTest(subtest1);

                    #region subtest2

                    // ADC packets are looked for only among the kept data packets, so one logged
                    // after the first 1000 is not checked.
                    if (dataPackets?.Count > 0)
                    {
                        List<iMsg> admpackets = dataPackets.FindAll(v => v.msgType == MsgType.Auxiliary_Data_Control);
                        if (admpackets.Count > 0)
                        {
                            // Requests 0x00, 0x02, 0x05 and 0x10 to 0x1F pass subtest 3, while
                            // 0x01, 0x03, 0x04 and 0x06 to 0x0F fail it critically; any other
                            // value leaves subtest 3 as it is.
                            var PRXREQclassGAndfHashset = new HashSet<double> { 0x00, 0x02, 0x05 };
                            var PRXREQclassDHashset = new HashSet<double> { 0x01, 0x03, 0x04 };

                            foreach (QIMsg admpacket in admpackets)
                            {
                                var request = admpacket.iMsgElements.GetMsgElement(MsgDecodedEnum.Request);

                                // Each allowed request sets PASS again, so a PASS from an earlier
                                // packet holds unless a later packet reaches one of the
                                // Critical_Fail branches below.
                                if (PRXREQclassGAndfHashset.Contains(request.DecodedVal) || (request.DecodedVal >= 0x10 && request.DecodedVal <= 0x1F))                                
                                    subtest3.UpdateTestResult(TestResult.PASS);

                                // On the first disallowed request the subtest is mapped to that
                                // packet and added, and the loop stops. Example: requests 0x00,
                                // 0x12 and 0x07 give PASS, PASS, then Critical_Fail at the third
                                // packet. The break keeps later packets from setting PASS over the
                                // failure.
                                if (PRXREQclassDHashset.Contains(request.DecodedVal) || (request.DecodedVal >= 0x06 && request.DecodedVal <= 0x0F))
                                {
                                    subtest3.UpdateTestResult(TestResult.Critical_Fail);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(subtest3, admpacket.GlobalPktIndex, admpacket.dStartTime,
                                    admpacket.dStopTime, "Request fields in the logged data packets are in the set { 0x01,0x03, 0x04 } or in the range 0x06 to 0x0F");
                                    testobj.AddTest(subtest3);
                                    break;
                                }

                                // A request of 0x02 has already set PASS above. It becomes
                                // Critical_Fail only when the ESDF authentication value can be
                                // read and is false and the app is not in Certification25W mode.
                                if (request.DecodedVal == 0x02 && AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Authentication_not_supported_by_PRx_self_declaration_form, out bool authentication)
                                    && !authentication && (QIHelper.QIAppmodeTPT != QIAppMode.Certification25W))
                                {
                                    subtest3.UpdateTestResult(TestResult.Critical_Fail);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(subtest3, admpacket.GlobalPktIndex, admpacket.dStartTime,
                                    admpacket.dStopTime, "The Requested fields in the logged ADC data packets is 0x02 and the Self–Declaration Form does not indicate support for Authentication");
                                    testobj.AddTest(subtest3);
                                    break;
                                }
                            }

                            // Subtest 3 is added here only when it ends as PASS. The Critical_Fail
                            // branches add it before breaking, so this check keeps it from being
                            // added twice.
                            if (subtest3.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(subtest3, admpackets.First().GlobalPktIndex, admpackets.First().dStartTime,
                                admpackets.Last().dStopTime, "Request fields in the logged ADC data packets are in the set { 0x00, 0x02, 0x05 } or in the range 0x10 to 0x1F ");
                                testobj.AddTest(subtest3);
                            }
                        }
                        else
                        {
                            // When there are data packets but no ADC packet, subtest 2 passes with
                            // this note and subtest 3 is not added.
                            subtest2.UpdateTestResult(TestResult.PASS);
                            subtest2.UpdateTestDesc("TPT has not logged an ADC data packet");
                            testobj.AddTest(subtest2);
                        }
                    }
                    else
                    {
                        // Reached when the pair has messages but none of them are data packets;
                        // subtest 1 has already been added as FAIL, and this failure goes on the
                        // case result itself.
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("TPT unable to log data packets");
                    }


                    #endregion

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");

                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; subtests added before the throw stay on the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release,
                    $"{MethodBase.GetCurrentMethod().Name}{ex}");
            }
            return rslt;
        }

        /// <summary>
        /// Method to insert the Status message into the list
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // No status elements are set for this test's wait.
            List<StatusMessageElement> liststatuselements = new List<StatusMessageElement>();
            return new StatusMessage(liststatuselements);
        }
        #endregion





    }
}
