/*
 * Captures one MPP session and checks a receiver that supports only the restricted power transfer
 * mode. The checks run as a chain in which each step runs only if the one before it succeeded. The
 * first restricted phase must contain identification and extended identification packets and no
 * Power_Control_Hold_off. A second restricted phase, found with SwitchFrequency 1, is checked the
 * same way. A power transfer phase must then contain a control error value between −3 and 3. After
 * that, an operating-frequency assertion must fall within 359.46–360.54 kHz, and the phase must
 * contain no MPP FSK pattern. ExecuteTestcase stores the capture in qIvalidationhelpers;
 * ValidateTest, run afterwards, validates the first stored capture. The first failing step adds
 * one failing subtest and ends the chain, while subtests already passed stay on testobj.
 */
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR
{
    namespace MPPTestCases
    {
        namespace PowerTransferPhase
        {
            public class TD_1_11_22_MPP_PTX_CPX_POW_RESTRICTED_MODE_ONLY : iTestCase
            {
                /// <summary>
                /// Assigned in the constructor from GetTesterCommCfgObject(false); also the source
                /// of obj_MPPhelper, which does every phase and message lookup below.
                /// </summary>
                private QI_TesterCommCfg m_ObjComm = null;
                private TestCaseDetails testObj = null;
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
                /// <summary>
                /// ExecuteTestcase appends to this list, and ValidateTest checks only its first
                /// entry.
                /// </summary>
                private List<QIvalidationhelper> _qivalidation = null;
                public List<QIvalidationhelper> qIvalidationhelpers
                {
                    get { return _qivalidation; }
                    set { _qivalidation = value; }
                }
                public TD_1_11_22_MPP_PTX_CPX_POW_RESTRICTED_MODE_ONLY()
                {
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    _qivalidation = new List<QIvalidationhelper>();
                }
				//Execute
                public bool ExecuteTestcase()
                {
                    bool testResult = false;
                    // Start_Service runs even for an unselected case; the Stop_Service call below
                    // runs on both paths to match it.
                    ObjComm.Start_Service(testCase.TestId);
                    // An unselected case stores no capture, so ValidateTest falls into its FAIL
                    // branch.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        CoilType Coil_Type = CoilType.COIL_A11_1_PRIMARY;
                        ObjComm.startTestCase_MPP(8, Coil_Type, MPP_TestCase_Phase.BASE);
                        ObjComm.Pol_UserInteractions(TestAction.PLACEHOLDER);
                        ObjComm.Pol_UserInteractions(TestAction.PLACE_TARGET, Coil_Type);
                        ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Stores the messages read after the wait, together with the coil and
                        // No_Subset, as the single capture that ValidateSubtest searches.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.No_Subset, Coil_Type));
                    }
                    ObjComm.Stop_Service(testCase.TestId);
                    // Always returns false; the verdict is held by testCase.TestResultObject.
                    return testResult;
                }
				//validateTest
                public bool ValidateTest()
                {
                    bool testResult = false;
                    // An empty list fails the whole case without calling ValidateSubtest.
                    if (qIvalidationhelpers.Count > 0)
                    {
                        this.ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        // Feeds the result object's current TestResult back through
                        // UpdateTestResult once ValidateSubtest has added its subtests.
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                    }
                    return testResult;
                }
                //Subtest
                public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
                {
                    bool testResult = false;
                    // Six result objects, numbered 1 to 6. MPP_Tc1 collects the first
                    // restricted-phase checks and Target_Load the second. ID_Packet covers the
                    // power transfer phase, CEV_Packet the control error value, FOP_Value the
                    // operating frequency and FSK_Packet the absence of the FSK pattern. Each is
                    // added to testobj at most once per run.
                    QITestResult MPP_Tc1 = new QITestResult("TD_1_11_22 : Verify ID & XID in 128khz", 1);
                    QITestResult Target_Load = new QITestResult("TD_1_11_22 : Verify ID & XID in 360khz", 2);
                    QITestResult ID_Packet = new QITestResult("TD_1_11_22 : Verify power transfer phase in 360Khz sequence", 3);
                    QITestResult CEV_Packet = new QITestResult("TD_1_11_22 : Verify CE value + or -_1", 4);
                    QITestResult FOP_Value = new QITestResult("TD_1_11_22 : Verify Fop range ", 5);
                    QITestResult FSK_Packet = new QITestResult("TD_1_11_22 : Verify MPP FSK Pattern after XCE value 1", 6);

                    try
			  {
                        //find MPP_Restrict Mode
                        QIPhaseControl MPP_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Restricted, ExpectedmsginPhase: MsgType.MPPPowerTransferRestrictedConfiguration);
                        if (MPP_phase != null)
                        {
                            //enter MPP_Restrict_Mode
                            QIMsg MPP_Identification = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_phase.qIMsgs, MsgType.Identification, MsgDecodedEnum.DeviceCategory);
                            if (MPP_Identification != null)
                            {
                                // The identification checks are written onto MPP_Tc1, so that
                                // result already holds their outcome before it is marked PASS
                                // further down.
                                ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(MPP_Tc1, MPP_Identification, 2);
                                // The extended identification is the restricted-configuration
                                // message, looked up by its ProtocolVers element with the extra
                                // argument 1.
                                QIMsg MPP_Extended_Identification = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_phase.qIMsgs, MsgType.MPPPowerTransferRestrictedConfiguration, MsgDecodedEnum.ProtocolVers, 1);
                                if (MPP_Extended_Identification != null)
                                {
                                    //MPP_Restrictede_Mode_only supports
                                    ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(MPP_Tc1, MPP_Extended_Identification, 254, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                    // The extended identification has just been verified against
                                    // the fixed arguments on the previous line. Next, the phase
                                    // must not contain Power_Control_Hold_off: a non-null result
                                    // fails MPP_Tc1 with the hold-off message.
                                    QIMsg PowHoldMsg = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(MPP_phase, MsgType.Power_Control_Hold_off);
                                    if (PowHoldMsg == null)
                                    {
                                        // MPP_Tc1 gets PASS and is added only here, once both
                                        // packets have been found and no hold-off packet has been
                                        // seen.
                                        MPP_Tc1.UpdateTestResult(TestResult.PASS);
                                        testobj.AddTest(MPP_Tc1);
                                        //find identification phase in 360khz
                                        QIPhaseControl MPP_Power360KHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Restricted, ExpectedmsginPhase: MsgType.MPPConfiguration, SwitchFrequency: 1);
                                        // The second lookup uses the same phase type but requires
                                        // an MPPConfiguration message and SwitchFrequency 1. A
                                        // null result fails Target_Load as a missing
                                        // identification phase.
                                        if (MPP_Power360KHz != null)
                                        {
                                            //enter Identification again
                                            QIMsg MPP_Identification1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_phase.qIMsgs, MsgType.Identification, MsgDecodedEnum.DeviceCategory);
                                            // From here on, every verify call and every failure
                                            // writes to Target_Load instead of MPP_Tc1.
                                            if (MPP_Identification1 != null)
                                            {
                                                ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(Target_Load, MPP_Identification, 2);
                                                QIMsg MPP_Extended_Identification1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_phase.qIMsgs, MsgType.MPPPowerTransferRestrictedConfiguration, MsgDecodedEnum.ProtocolVers, 1);
                                                // A missing extended identification at this point
                                                // fails Target_Load with the 360 kHz sequence
                                                // message.
                                                if (MPP_Extended_Identification1 != null)
                                                {
                                                    //MPP_Restrictede_Mode_only supports
                                                    ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(Target_Load, MPP_Extended_Identification, 254, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                                    // This hold-off check searches the second restricted
                                                    // phase, MPP_Power360KHz; a hold-off packet found
                                                    // there fails Target_Load.
                                                    QIMsg PowHoldMsg1 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(MPP_Power360KHz, MsgType.Power_Control_Hold_off);
                                                    if (PowHoldMsg1 == null)
                                                    {
                                                        QIMsg Power_invalidation1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_phase.qIMsgs, MsgType.Identification, MsgDecodedEnum.DeviceCategory);
                                                        // A final identification lookup gates the PASS for
                                                        // Target_Load. When it is null, the failure text
                                                        // refers to a configuration packet.
                                                        if (Power_invalidation1 != null)
                                                        {
                                                            Target_Load.UpdateTestResult(TestResult.PASS);
                                                            testobj.AddTest(Target_Load);
                                                            //find PowerTransfer phase in 360kHz
                                                            QIPhaseControl PowerTransfer = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.ReceivedPowerTransferError);
                                                            // The power transfer phase must hold a
                                                            // ReceivedPowerTransferError message. Without it,
                                                            // ID_Packet fails and the CE, frequency and FSK
                                                            // checks are skipped.
                                                            if (PowerTransfer != null)
                                                            {
                                                                ID_Packet.UpdateTestResult(TestResult.PASS);
                                                                testobj.AddTest(ID_Packet);
                                                                //find Cev vallues for above 360kHz phase
                                                                QIMsg CEV_Packets = PowerTransfer.qIMsgs.Find(x => x.msgType == MsgType.ReceivedPowerTransferError && (x.iMsgElements.GetMsgElement(MsgDecodedEnum.ReceivedPowerChange).DecodedVal <= 3 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ReceivedPowerChange).DecodedVal >= -3));
                                                                // Takes the first ReceivedPowerTransferError message
                                                                // whose decoded ReceivedPowerChange lies between −3
                                                                // and 3 inclusive. For example, values 5, 4 and −2
                                                                // select the −2 packet; if none is in range,
                                                                // CEV_Packet fails.
                                                                if (CEV_Packets != null)
                                                                {
                                                                    //valid_CEV packets are captured 
                                                                    CEV_Packet.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(CEV_Packet);
                                                                    //checked targetRange of Fop, find within all the asserts after the CEV
                                                                    AssersionMsg Fop = QiPktData.FWassersionMsgs.Find(x =>  x.iMsgInd > CEV_Packets.iMsgInd && x.msgType == MsgType.TestStep100 && !(x.MsgDesc.Contains("Depth")));
                                                                    // The frequency assertion is the first TestStep100
                                                                    // assertion after the CE packet's index whose
                                                                    // description does not contain "Depth". If none
                                                                    // exists, FOP_Value fails and the FSK check is
                                                                    // skipped.
                                                                    if (Fop != null)
                                                                    {
                                                                        // The rounded value is used only in the text, while
                                                                        // the range test uses the unrounded one. For
                                                                        // example, 360.536 shows as 360.54 and passes, but
                                                                        // 360.541 also shows as 360.54 and fails.
                                                                        double operatingfrequency = Math.Round(Fop.F_operatingFreq_kHz, 2);
                                                                        // The window is 360 kHz ± 0.54 kHz, with both ends
                                                                        // included.
                                                                        if (Fop.F_operatingFreq_kHz >= 359.46 && Fop.F_operatingFreq_kHz <= 360.54)
                                                                        {
                                                                            // The measured value and the expected range go into
                                                                            // the mapped description before the result is set.
                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(FOP_Value, Fop, string.Format("Measured operating frequency  {0}KHz in expected Range (359.46KHz to 360.54KHz)",operatingfrequency));
                                                                            FOP_Value.UpdateTestResult(TestResult.PASS);
                                                                        }
                                                                        else
                                                                        {
                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(FOP_Value, Fop, string.Format("Measured operating frequency  {0}KHz  is not in expected Range (359.46KHz to 360.54KHz)",operatingfrequency));
                                                                            FOP_Value.UpdateTestResult(TestResult.FAIL);
                                                                        }
                                                                        testobj.AddTest(FOP_Value);
                                                                        //Check FSK packet not be send after the Control error or power control values change from 360khz Power Transfer 
                                                                        QIMsg FSK_patternDetected = PowerTransfer.qIMsgs.Find(x => x.msgType == MsgType.TestMPPFSKAfterCEV);
                                                                        // The search covers the whole power transfer phase,
                                                                        // not only messages after the CE packet. Any
                                                                        // TestMPPFSKAfterCEV message fails FSK_Packet.
                                                                        if (FSK_patternDetected == null)
                                                                        {
                                                                            //FSK_Pattern not detected within Control error or power control values change from 360khz Power Transfer 
                                                                            FSK_Packet.UpdateTestResult(TestResult.PASS);
                                                                            FSK_Packet.UpdateTestDesc("MPP FSK patter not observed after CEV's ");
                                                                        }
                                                                        else
                                                                        {
                                                                            FSK_Packet.UpdateTestResult(TestResult.FAIL);
                                                                            FSK_Packet.UpdateTestDesc("MPP FSK patter observed after CEV's ");
                                                                        }
                                                                        // FSK_Packet is added with either outcome, and it is
                                                                        // the last step the chain can reach.
                                                                        testobj.AddTest(FSK_Packet);
                                                                    }
                                                                    else
                                                                    {
                                                                        //FOP values not found in expected sequence
                                                                        FOP_Value.UpdateTestResult(TestResult.FAIL);
                                                                        // A missing frequency assertion ends the chain with
                                                                        // only FOP_Value failing.
                                                                        FOP_Value.UpdateTestDesc("FOP packet was not found , verify & rerun");
                                                                        testobj.AddTest(FOP_Value);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    CEV_Packet.UpdateTestResult(TestResult.FAIL);
                                                                    // Reached when no control error value lies between
                                                                    // −3 and 3.
                                                                    CEV_Packet.UpdateTestDesc("Control error packet was not found up to + or - 1 value");
                                                                    testobj.AddTest(CEV_Packet);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                ID_Packet.UpdateTestResult(TestResult.FAIL);
                                                                // Failing here leaves MPP_Tc1 and Target_Load
                                                                // passed, with ID_Packet as the only failure.
                                                                ID_Packet.UpdateTestDesc("Power Transfer Phase was not found, verify setup and rerun");
                                                                testobj.AddTest(ID_Packet);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            //Identification packet was not found
                                                            Target_Load.UpdateTestResult(TestResult.FAIL);
                                                            // Target_Load fails when the last identification
                                                            // lookup in this chain finds nothing.
                                                            Target_Load.UpdateTestDesc("Configuration packet was not found, verify setup and rerun");
                                                            testobj.AddTest(Target_Load);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //Identification phase PowerControlHoldoff was requested
                                                        Target_Load.UpdateTestResult(TestResult.FAIL);
                                                        // Reported when MPP_Power360KHz contains a
                                                        // Power_Control_Hold_off packet.
                                                        Target_Load.UpdateTestDesc("PowerControlHoldoff was sent in Identification packet");
                                                        testobj.AddTest(Target_Load);
                                                    }
                                                }
                                                else
                                                {
                                                    //Extended Identification packet was not found in 360khz sequence
                                                    Target_Load.UpdateTestResult(TestResult.FAIL);
                                                    // The extended identification lookup for the 360 kHz
                                                    // stage returned null.
                                                    Target_Load.UpdateTestDesc("Extended Identification packet was not found in 360Khz Sequence, verify setup and rerun");
                                                    testobj.AddTest(Target_Load);
                                                }
                                            }
                                            else
                                            {
                                                //Identification packet was not found in 360khz sequence
                                                Target_Load.UpdateTestResult(TestResult.FAIL);
                                                // The identification lookup for the 360 kHz stage
                                                // returned null.
                                                Target_Load.UpdateTestDesc("Identification packet was not found in 360Khz Sequence, verify setup and rerun");
                                                testobj.AddTest(Target_Load);
                                            }
                                        }
                                        else
                                        {
                                            //identification phase was not found in 360khz
                                            Target_Load.UpdateTestResult(TestResult.FAIL);
                                            // No restricted phase with MPPConfiguration and
                                            // SwitchFrequency 1 was found.
                                            Target_Load.UpdateTestDesc("Identification phase in 360khz sequence is missing, verify setup and rerun");
                                            testobj.AddTest(Target_Load);
                                        }
                                    }
                                    else
                                    {
                                        //PowerControlHoldoff sent in 128khz
                                        MPP_Tc1.UpdateTestResult(TestResult.FAIL);
                                        // A hold-off packet in the first restricted phase fails
                                        // MPP_Tc1 and skips every later stage.
                                        MPP_Tc1.UpdateTestDesc("PowerControlHoldoff sent in identification phase");
                                        testobj.AddTest(MPP_Tc1);
                                    }
                                }
                                else
                                {
                                    //Extended Identification packet not found 
                                    MPP_Tc1.UpdateTestResult(TestResult.FAIL);
                                    // The extended identification lookup for the first stage
                                    // returned null.
                                    MPP_Tc1.UpdateTestDesc("Extended Identification packet was not found, verify setup and rerun");
                                    testobj.AddTest(MPP_Tc1);
                                }
                            }
                            else
                            {
                                //Identification packet was not found
                                MPP_Tc1.UpdateTestResult(TestResult.FAIL);
                                // The identification lookup in the first restricted phase returned
                                // null.
                                MPP_Tc1.UpdateTestDesc("Identification packet was not found, verify setup and rerun");
                                testobj.AddTest(MPP_Tc1);
                            }
                        }
                        else
                        {
                            //Tester failed to enter mpp and identification packet
                            MPP_Tc1.UpdateTestResult(TestResult.FAIL);
                            // Without the first restricted phase no subtest other than MPP_Tc1 is
                            // added.
                            MPP_Tc1.UpdateTestDesc("Tester failed to enter Identification and Configuration Phase, verify setup and rerun");
                            testobj.AddTest(MPP_Tc1);
                        }
                    }
			  catch(Exception ex)
			  {
				  //log exception
				  FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + ex);
			  }
                    // Exceptions are logged above with the test id, and false is returned;
                    // subtests added before a throw remain on testobj.
                    return testResult;
                }
            }
        }
    }
}
