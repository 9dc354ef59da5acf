/*
 * Runs one configuration test case on the EAD coil and grades what was captured. ExecuteTestcase
 * builds an eight-byte payload from two fixed bytes, a random PRMC and four random ID bytes. It
 * starts the case with that payload, issues a start and then a stop interaction, waits for the
 * configuration packet and stores the captured messages in a QIvalidationhelper. ValidateTest
 * looks up phase 2 in that capture and adds up to three sub-results: configuration packet seen,
 * identification version fields, and whether the identification packet carries the PRMC that was
 * sent. The mancode field links the two calls, so ExecuteTestcase must run first on the same
 * instance.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_5_TEST_PTX_CPX_CFG_S02_VMC_001 : iTestCase
    {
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
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Random PRMC that ExecuteTestcase writes into the payload and ValidateTest compares
        /// against the ID packet, so both calls must use the same instance.
        /// </summary>
        private uint mancode = 0;
        public TD_8_2_5_TEST_PTX_CPX_CFG_S02_VMC_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The service is started before the selection check, and Stop_Service below runs on
            // both paths, so an unselected case still opens and closes it.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xdf);
            // When the case is not selected no helper is added, and ValidateTest then reports
            // SetupError.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is two fixed bytes, then the PRMC high byte and low byte, then four
                // random ID bytes; for PRMC 0x1A2B it reads 71 10 1A 2B followed by the ID.
                List<byte> payload = new List<byte>() { 0x71, 0x10 };
                mancode = ModuleHelperTPR.GetRandomPRMC();
                payload.Add((byte)(mancode >> 8 & 0xff));
                payload.Add((byte)(mancode & 0xff));
                List<byte> ID = ObjComm.objhelper.getrandomData(4);
                // Clears the top bit of the first ID byte, so a random 0xC5 becomes 0x45.
                ID[0] = ((byte)(ID[0] & 0x7f));
                payload.AddRange(ID);
                ObjComm.StartTestCase_V_1_3(5, CoilType.EAD, SectionID.UI_INTERACTION_INSTRUCTIONS, false, true, payload, false, -1, true, (int)0, false, false, -1);
                // START and then STOP are issued in this order before the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.EAD, true, true);
                ObjComm.Pol_UserInteractions(TestAction.STOP, CoilType.EAD, true, true);
                // Waits for the packet described by AddStatusMsgs, passing the current
                // iFWmsupdateCount along with it.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages captured so far as a phase 2 EAD capture; each run appends
                // one more helper to the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PHASE_2, CoilType.EAD));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            // Always returns false; the outcome is carried by the test result objects.
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // Only the first helper is graded, so helpers appended by later runs on the same
            // instance are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back through UpdateTestResult after the
                // overload has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SetupError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                // Sub-results 1 to 3 are added only on the branches that reach them, so a report
                // holds one, two or three of them.
                QITestResult VfyConfigpacket = new QITestResult("TD_8_2_5 : Verify configuration packet", 1);
                QITestResult VfyVerMinorversion = new QITestResult("TD_8_2_5 : Verify minor version", 2);
                QITestResult VfyManufacturerCode = new QITestResult("TD_8_2_5 : Verify Manufacturer code", 3);
                // Phase 2 is looked up at index 0; if it is missing, only a failed configuration
                // result is recorded.
                QIPhaseControl Phase2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_2, 0);
                if (Phase2 != null)
                {
                    QIMsg PrimaryPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase2, MsgType.CONFIGURATION_59, FrmDevice.COIL);
                    if (PrimaryPacket != null)
                    {
                        // The packet's global index and its start and stop times are attached
                        // before marking PASS, and the description shows the start time in
                        // milliseconds.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(VfyConfigpacket, PrimaryPacket.GlobalPktIndex, PrimaryPacket.dStartTime, PrimaryPacket.dStopTime);
                        VfyConfigpacket.UpdateTestResult(TestResult.PASS);
                        VfyConfigpacket.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(PrimaryPacket.dStartTime, Units.MILLI));
                        qITest.AddTest(VfyConfigpacket);
                    }
                    else
                    {
                        // A missing configuration packet fails sub-result 1 but does not skip the
                        // identification check below.
                        VfyConfigpacket.UpdateTestResult(TestResult.FAIL);
                        VfyConfigpacket.UpdateTestDesc("Tester failed to send Configuration packet");
                        qITest.AddTest(VfyConfigpacket);
                    }
                    QIMsg VerMajMinMaxPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase2, MsgType.IDENTIFICATIONIM_18, FrmDevice.COIL);
                    if (VerMajMinMaxPacket != null)
                    {
                        // The fourth argument, 0, equals the low nibble of the second payload byte
                        // 0x10, while the fifth is -1 where the other cases pass the high nibble.
                        ObjComm.objhelper.VerifyIdentificationPacket(VfyVerMinorversion, VerMajMinMaxPacket, -1, 0, -1, 0);
                        qITest.AddTest(VfyVerMinorversion);
                        // The values 0, 36, 51914 and 65535 are treated as setup errors. Any other
                        // PRMC passes only when the captured ID packet carries it.
                        if (!((mancode != 0) && (mancode != 36) && (mancode != 51914)) || mancode == 65535)
                            VfyManufacturerCode.UpdateTestResult(TestResult.SetupError);
                        else VfyManufacturerCode.UpdateTestResult(ObjComm.objhelper.GetQIdecodedElement(VerMajMinMaxPacket.iMsgElements, MsgDecodedEnum.Manufacturer_Code)?.ParamValue == mancode ? TestResult.PASS : TestResult.FAIL);
                        // Codes above 255 print as plain hex, for example 0x1A2B; smaller ones get
                        // a 00 prefix, so 0x5A prints as 0x005A.
                        if (mancode > 255)
                        {
                            VfyManufacturerCode.UpdateTestDesc("Tester set PRMC field is 0x" + mancode.ToString("X").ToUpper());
                        }
                        else
                        {
                            VfyManufacturerCode.UpdateTestDesc("Tester set PRMC field is 0x00" + mancode.ToString("X").ToUpper());
                        }
                        qITest.AddTest(VfyManufacturerCode);
                    }
                    else
                    {
                        // Without an ID packet only sub-result 2 is recorded, as SetupError, and
                        // the manufacturer code result is never added.
                        VfyVerMinorversion.UpdateTestResult(TestResult.SetupError);
                        VfyVerMinorversion.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun");
                        qITest.AddTest(VfyVerMinorversion);
                    }
                }
                else
                {
                    VfyConfigpacket.UpdateTestResult(TestResult.FAIL);
                    VfyConfigpacket.UpdateTestDesc("Tester failed to send configuration packet,verify the setup and rerun");
                    qITest.AddTest(VfyConfigpacket);
                }
            }

            catch (Exception inn)
            {
                // An exception is logged with the test id, any results already added to qITest
                // remain, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_ERROR, (testCase.TestId) + "--> ValidateTest()" + inn);
            }
            return status;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusup = new List<StatusMessageElement>();
            // Expects a CONFIGURATION_59 packet from the coil with FCD_BD_TO_ADJ_DATA as the
            // decoded element; the two strings are the texts for the received and the
            // not-yet-received states.
            StatusMessageElement RXconfig = new StatusMessageElement(MsgType.CONFIGURATION_59, false, FrmDevice.COIL, MsgDecodedEnum.FCD_BD_TO_ADJ_DATA, null);
            RXconfig.strReceivedExpData = "Tester sent Configuration data packet.";
            RXconfig.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
            statusup.Add(RXconfig);
            return new StatusMessage(statusup, 1);
        }
    }
}
