/*
 * Wraps each TPR tester command as one method that forwards a TesterCommand value and its
 * arguments, in parameter order, to the shared C3APILibCommon_TPR instance and returns its bool
 * result. The constructor creates that instance and hands the same one to PCTxAPILib_TPR, so
 * commands from both objects go through one command object. One method,
 * readShortFixtureFWVersionToSW, asks for a reply instead and turns its first eight bytes into a
 * double. Most parameters are dynamic, so those calls are bound at run time, while the few with
 * only typed arguments are bound at compile time. No method checks or converts its arguments
 * before forwarding them.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using WelriNo;

namespace TelroTraTPR
{
    /// <summary>
    /// The C3 TPR tester API (the TPR twin of DorvoNor.C3APILib_TPT). None of its commands has a byte
    /// encoding in the code: each goes out as a named command with its arguments.
    /// </summary>
    public class C3APILib_TPR
    {
        /// <summary>FOD test time duration</summary>
        public static int mConfigFODtesttimeDuration_mS = 600;//ms
        /// <summary>FOD step size</summary>
        public static int mFODStepSize_mA = 10;//mA

        /// <summary>
        /// Public and set once by the constructor. Reassigning it later redirects this class's own
        /// commands but not those of ObjPCTxAPILib, which keeps the reference it was given at
        /// construction.
        /// </summary>
        public C3APILibCommon_TPR ObjCommonAPILib = null;
        /// <summary>
        /// Holds the transmitter-side command wrapper, built around the same common object as
        /// ObjCommonAPILib.
        /// </summary>
        public PCTxAPILib_TPR ObjPCTxAPILib = null;

        public C3APILib_TPR()
        {
            ObjCommonAPILib = new C3APILibCommon_TPR();
            // The order matters: the common object must exist before this line runs, because
            // PCTxAPILib_TPR stores the reference it receives and never reads this field again.
            ObjPCTxAPILib = new PCTxAPILib_TPR(ObjCommonAPILib);
        }

        /// <summary>
        /// Passes the enum value itself, so the receiver sees an AttachDetachSelection rather than
        /// a bare number.
        /// </summary>
        public bool AttachDetachMethodSelection(AttachDetachSelection attachDetachSelection)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.AttachDetachMethodSelection, attachDetachSelection);
        }

        /// <summary>
        /// Arguments travel by position only, as selection, value, value2; swapping the two ints
        /// changes which one the receiver reads first.
        /// </summary>
        public bool AttachDetachThresholdConfig(AttachDetachSelection attachDetachSelection, int value, int value2)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.AttachDetachThresholdConfig, attachDetachSelection, value, value2);
        }

        /// <summary>
        /// A dynamic argument makes this SendCommand call bind at run time. The dynamic result is
        /// then converted to bool on return, and a binding failure throws rather than coming back
        /// as false.
        /// </summary>
        public bool AutoNegotiableLoadPower(dynamic isenabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.AutoNegotiableLoadPower, isenabled);
        }

        /// <summary>
        /// Both flags are dynamic, so callers may pass a bool, a number or null; whatever runtime
        /// type each value carries is what lands in the argument array.
        /// </summary>
        public bool AutoUpdate_SRQ_EndNeg_Cnt_MPP(dynamic is_EndNeg_Autoupdate_Enabled_TPR_128kHz, dynamic enable360)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.AutoUpdate_SRQ_EndNeg_Cnt_MPP, is_EndNeg_Autoupdate_Enabled_TPR_128kHz, enable360);
        }

        public bool AutoUpdate_SRQ_egpl(dynamic value)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.AutoUpdate_SRQ_egpl, value);
        }

        /// <summary>
        /// Four arguments in order: the two dynamic switches first, then the 128 and 360 values as
        /// ints.
        /// </summary>
        public bool Auto_XID_Vrect_Confit_CustomMode(dynamic is_InCap_Vrect, dynamic is_ActiveMode_Vrect, int xID_Vrect_128, int xID_Vrect_360)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Auto_XID_Vrect_Confit_CustomMode, is_InCap_Vrect, is_ActiveMode_Vrect, xID_Vrect_128, xID_Vrect_360);
        }

        /// <summary>
        /// isEnable2 defaults to false, so a one-argument call still sends two values, the second
        /// being false.
        /// </summary>
        public bool CEFixedSlowIncreamenetEnable(bool isEnable, bool isEnable2 = default)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.CEFixedSlowIncreamenetEnable, isEnable, isEnable2);
        }

        /// <summary>
        /// No parameters, so the command goes out with an empty argument array.
        /// </summary>
        public bool ClearOptimumCoilPOsition()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ClearOptimumCoilPOsition);
        }

        /// <summary>
        /// Sends a CloakReason value; setReasonForCloaking, by contrast, sends a plain int under a
        /// different command.
        /// </summary>
        public bool CloakPhase_EntryConfig(CloakReason cloakRsn)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.CloakPhase_EntryConfig, cloakRsn);
        }

        public bool CloakPhase_ExitConfig(CloakExitType cloakExitType)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.CloakPhase_ExitConfig, cloakExitType);
        }

        /// <summary>
        /// No hex parsing is done here; the value goes out exactly as the caller built it.
        /// </summary>
        public bool CloakPhase_IllegalPacket_Config(dynamic msgInHex)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.CloakPhase_IllegalPacket_Config, msgInHex);
        }

        /// <summary>
        /// The flag comes first and the reping value second, and the value is sent even when the
        /// flag is false.
        /// </summary>
        public bool ConfigSRQRepingValue(bool isEnable, dynamic repingrandomvalue)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigSRQRepingValue, isEnable, repingrandomvalue);
        }

        /// <summary>
        /// When modeValueinCustomeMode is omitted it is null, and that null still fills the second
        /// argument slot.
        /// </summary>
        public bool Configure16bitRPinsteadof8bit(bool isEnable, dynamic modeValueinCustomeMode = default)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Configure16bitRPinsteadof8bit, isEnable, modeValueinCustomeMode);
        }

        /// <summary>
        /// The limit goes out in whatever numeric type the caller passed; no unit or range is
        /// applied here.
        /// </summary>
        public bool ConfigureFOSafeTemperatureLimit(dynamic thresholdTemp)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureFOSafeTemperatureLimit, thresholdTemp);
        }

        public bool ConfigureLoadValue(dynamic loadVal)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureLoadValue, loadVal);
        }

        public bool ConfigureMPP_FODOffset(dynamic mppFODOffset)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureMPP_FODOffset, mppFODOffset);
        }

        /// <summary>
        /// This method takes only a bool, so the call is bound at compile time and needs no runtime
        /// binder.
        /// </summary>
        public bool ConfigureMPP_ForceMode(bool isEnable)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureMPP_ForceMode, isEnable);
        }

        public bool ConfigureMPP_GuranteedPower_CTS(dynamic mppGuranteedPower)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureMPP_GuranteedPower_CTS, mppGuranteedPower);
        }

        /// <summary>
        /// The nonce data precedes the flag and is forwarded whether the flag is true or false.
        /// </summary>
        public bool ConfigureNonce(dynamic nonceData, bool isEnable)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureNonce, nonceData, isEnable);
        }

        public bool ConfigureSRQVersionSelectionPayload(dynamic isEnabled, dynamic version)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureSRQVersionSelectionPayload, isEnabled, version);
        }

        public bool ConfigureTemperature(dynamic ambient_temperature, dynamic fO_Temperature)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureTemperature, ambient_temperature, fO_Temperature);
        }

        public bool ConfigureTestCaseModulationAndPosition(dynamic position, dynamic modType)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureTestCaseModulationAndPosition, position, modType);
        }

        /// <summary>
        /// Statically bound; the int goes out boxed as an Int32.
        /// </summary>
        public bool ConfigureTimerValue_debug(int value)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigureTimerValue_debug, value);
        }

        public bool Configure_Forced_PCH(dynamic value)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Configure_Forced_PCH, value);
        }

        /// <summary>
        /// Three values in base, depth, threshold order.
        /// </summary>
        public bool DCLoadConfiguration_Calib(dynamic modulation128_360_Base, dynamic modulation128_360_Depth, dynamic modulation128_360_threshold)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.DCLoadConfiguration_Calib, modulation128_360_Base, modulation128_360_Depth, modulation128_360_threshold);
        }

        /// <summary>
        /// Five arguments are sent; when isEnable is omitted, false goes out in the last slot.
        /// </summary>
        public bool DMAEnableConfig(dynamic testfilecunts, int value, int value2, int value3, bool isEnable = default)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.DMAEnableConfig, testfilecunts, value, value2, value3, isEnable);
        }

        /// <summary>
        /// Typed and dynamic arguments are mixed here, and the dynamic slew and flag values alone
        /// make the whole call bind at run time.
        /// </summary>
        public bool EloadSetCommand_MPP(int load, bool isEnable, EloadMode eloadMode, dynamic isSlew, dynamic isligEnabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.EloadSetCommand_MPP, load, isEnable, eloadMode, isSlew, isligEnabled);
        }

        public bool EloadSlewRateConfiguration(int value, int value2)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.EloadSlewRateConfiguration, value, value2);
        }

        public bool EnableUserDefinedAuthentication(dynamic isEnabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.EnableUserDefinedAuthentication, isEnabled);
        }

        public bool Enable_CRx_Switching_During_Cloak(dynamic isEnabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Enable_CRx_Switching_During_Cloak, isEnabled);
        }

        public bool Enable_Disable_LoopControl(dynamic isEnabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Enable_Disable_LoopControl, isEnabled);
        }

        /// <summary>
        /// The CycleConfiguration value goes ahead of the flag.
        /// </summary>
        public bool FastFSKCycleConfiguration(CycleConfiguration cycleConfiguration, bool isEnable)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.FastFSKCycleConfiguration, cycleConfiguration, isEnable);
        }

        public bool IsTestCaseSkipped(dynamic isenabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.IsTestCaseSkipped, isenabled);
        }

        /// <summary>
        /// Both optional arguments default to null and still fill slots two and three, so the
        /// argument array always holds three entries.
        /// </summary>
        public bool LoopPacketwithTimer(dynamic lstQiPackets, dynamic custom_SelectedRpModeVal = default, dynamic Errorcode = default)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.LoopPacketwithTimer, lstQiPackets, custom_SelectedRpModeVal, Errorcode);
        }

        public bool NegativeCapModulationControl(dynamic isEnabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.NegativeCapModulationControl, isEnabled);
        }

        public bool PRECT_Offset(dynamic prectOffset_MppTpr)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PRECT_Offset, prectOffset_MppTpr);
        }

        public bool PutCRXSelectionConfig(dynamic crxConfig, dynamic tunningSelection)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutCRXSelectionConfig, crxConfig, tunningSelection);
        }

        public bool PutCRXSwitching(dynamic isenabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutCRXSwitching, isenabled);
        }

        public bool PutConfigure_25W_PrectOffset(dynamic offset)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutConfigure_25W_PrectOffset, offset);
        }

        public bool PutDeltaPLoss(dynamic isenabled, dynamic ind)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutDeltaPLoss, isenabled, ind);
        }

        public bool PutDirectPTPhase_C3TPR(dynamic isEnable, dynamic windowSize)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutDirectPTPhase_C3TPR, isEnable, windowSize);
        }

        public bool PutGainLinearization(dynamic isenabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutGainLinearization, isenabled);
        }

        public bool PutMaskFSKInterrupt_C3TPR(dynamic enableDisableConfig)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutMaskFSKInterrupt_C3TPR, enableDisableConfig);
        }

        public bool PutPowerAssertion_C3TPR(dynamic enableDisableConfig)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutPowerAssertion_C3TPR, enableDisableConfig);
        }

        public bool PutSyncRecitifer(dynamic synchRec)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutSyncRecitifer, synchRec);
        }

        /// <summary>
        /// Three values are sent in flag, load, voltage order.
        /// </summary>
        public bool PutUserDefinedCalibLoads(dynamic isEnabled, dynamic load, dynamic voltage)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutUserDefinedCalibLoads, isEnabled, load, voltage);
        }

        public bool PutopenLoopConfig_TPR(dynamic configAssertion)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutopenLoopConfig_TPR, configAssertion);
        }

        /// <summary>
        /// The timer value is sent ahead of the flag.
        /// </summary>
        public bool SetTestStopTimer(dynamic value, bool isEnable)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.SetTestStopTimer, value, isEnable);
        }

        public bool StartExerciser_MPP_TPR()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.StartExerciser_MPP_TPR);
        }

        /// <summary>
        /// Seven arguments, with the sub-test id in second place. StartTestCase_V_1_3 carries it
        /// thirteenth and startTestCaseMPP seventh, so one argument list cannot be reused across
        /// these start methods. isEnable defaults to false.
        /// </summary>
        public bool StartTestCase(dynamic itestId, dynamic iSubtestId, dynamic coilType, dynamic setPotentialPowerVal, dynamic clearTestBeforeStart, dynamic enableCoilSelection, bool isEnable = default)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.StartTestCase, itestId, iSubtestId, coilType, setPotentialPowerVal, clearTestBeforeStart, enableCoilSelection, isEnable);
        }

        /// <summary>
        /// Seventeen positional arguments, forwarded exactly in parameter order; inserting or
        /// moving one shifts every later slot the receiver reads.
        /// </summary>
        public bool StartTestCase_V_1_3(dynamic itestId, dynamic coilType, dynamic iD, dynamic setPotentialPowerVal, dynamic clearTestBeforeStart, dynamic additionalBytes, dynamic iSconfigmorethan1packet, dynamic packetcount, dynamic enableCoilSelection, dynamic testStopTimer, dynamic enableRandomDataPayload, dynamic fastFSK, dynamic subTestID, dynamic isSSVMAX_Enable, dynamic sSV_optimal_Value, dynamic sSV_percent, dynamic specVer)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.StartTestCase_V_1_3, itestId, coilType, iD, setPotentialPowerVal, clearTestBeforeStart, additionalBytes, iSconfigmorethan1packet, packetcount, enableCoilSelection, testStopTimer, enableRandomDataPayload, fastFSK, subTestID, isSSVMAX_Enable, sSV_optimal_Value, sSV_percent, specVer);
        }

        public bool TPR4_Sequence()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.TPR4_Sequence);
        }

        /// <summary>
        /// Three dynamic values are passed in order; the method neither inspects nor combines them.
        /// </summary>
        public bool TestOptimzationAPI(dynamic data, dynamic value, dynamic p)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.TestOptimzationAPI, data, value, p);
        }

        public bool TuningCap_Calib(dynamic calib)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.TuningCap_Calib, calib);
        }

        public bool UserDef_PowerControl(dynamic powerControl)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.UserDef_PowerControl, powerControl);
        }

        /// <summary>
        /// Same shape as UserDef_RFValue, a flag then an int; the two methods differ only in the
        /// command they send.
        /// </summary>
        public bool UserDef_QFValue(bool isEnable, int value)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.UserDef_QFValue, isEnable, value);
        }

        public bool UserDef_RFValue(bool isEnable, int value)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.UserDef_RFValue, isEnable, value);
        }

        public bool calibrationPhaseTimeoutControl(dynamic disableCalibrationPhaseTimeout)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.calibrationPhaseTimeoutControl, disableCalibrationPhaseTimeout);
        }

        public bool configureMPP_LoadForPTXPotentialPower(dynamic percentOfPP)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.configureMPP_LoadForPTXPotentialPower, percentOfPP);
        }

        /// <summary>
        /// The flag comes first, then the 128 and 360 custom values, and both values are sent even
        /// when the flag is false.
        /// </summary>
        public bool configureMPP_Modulation(bool isEnable, dynamic custom128CoilModVal, dynamic custom360CoilModVal)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.configureMPP_Modulation, isEnable, custom128CoilModVal, custom360CoilModVal);
        }

        public bool configureMajor_MinorVersion(dynamic major, dynamic minor)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.configureMajor_MinorVersion, major, minor);
        }

        public bool configurePRMC(dynamic pRMC)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.configurePRMC, pRMC);
        }

        public bool configureRPCB(dynamic configRectLoadResistorValue)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.configureRPCB, configRectLoadResistorValue);
        }

        public bool configureUserDefinedVersion(bool isEnable, dynamic decodedAppmode)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.configureUserDefinedVersion, isEnable, decodedAppmode);
        }

        /// <summary>
        /// value is required and the other two default to null, so three entries are always sent.
        /// </summary>
        public bool illegelPacketwithTiming(int value, dynamic ilegalbyteinNegP = default, dynamic randomDataConfig = default)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.illegelPacketwithTiming, value, ilegalbyteinNegP, randomDataConfig);
        }

        public bool loadLineCheck(bool isEnable)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.loadLineCheck, isEnable);
        }

        /// <summary>
        /// The only query in this class: it reads a reply instead of taking an acknowledgement
        /// flag.
        /// </summary>
        public double readShortFixtureFWVersionToSW()
        {
            byte[] reply = ObjCommonAPILib.QueryCommand(TesterCommand.readShortFixtureFWVersionToSW);
            // Needs at least eight bytes; a null or shorter reply yields 0, so a caller receiving
            // 0 cannot tell which case occurred. With enough bytes, BitConverter reads bytes 0 to
            // 7 in the machine's byte order and ignores the rest, so a 10-byte reply uses only its
            // first eight.
            return reply != null && reply.Length >= 8 ? BitConverter.ToDouble(reply, 0) : 0;
        }

        public bool setIllegalPacketForCloaking(dynamic msgType)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.setIllegalPacketForCloaking, msgType);
        }

        public bool setIllegalPacketForOthrMPP(dynamic ilegalbyte)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.setIllegalPacketForOthrMPP, ilegalbyte);
        }

        /// <summary>
        /// Takes an int rather than a CloakReason, so the receiver gets a boxed Int32 for this
        /// command.
        /// </summary>
        public bool setReasonForCloaking(int cloakReason)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.setReasonForCloaking, cloakReason);
        }

        /// <summary>
        /// Fourteen arguments in parameter order, with subTestID seventh.
        /// </summary>
        public bool startTestCaseMPP(dynamic itestId, dynamic coilType, dynamic enPhase, dynamic clearTestBeforeStart, dynamic enableCoilSelection, dynamic additionalTestBytes, dynamic subTestID, dynamic testStopTimer, dynamic enableRandomData, dynamic enableRetry, dynamic pingTimeout, dynamic isSSVMAX_Enable, dynamic sSV_optimal_Value, dynamic sSV_percent)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.startTestCaseMPP, itestId, coilType, enPhase, clearTestBeforeStart, enableCoilSelection, additionalTestBytes, subTestID, testStopTimer, enableRandomData, enableRetry, pingTimeout, isSSVMAX_Enable, sSV_optimal_Value, sSV_percent);
        }

        /// <summary>
        /// The first fourteen slots match startTestCaseMPP, and isConfigBReq is appended as the
        /// fifteenth.
        /// </summary>
        public bool startTestCaseMPP_25W(dynamic itestId, dynamic coilType, dynamic enPhase, dynamic clearTestBeforeStart, dynamic enableCoilSelection, dynamic additionalTestBytes, dynamic subTestID, dynamic testStopTimer, dynamic enableRandomData, dynamic enableRetry, dynamic pingTimeout, dynamic isSSVMAX_Enable, dynamic sSV_optimal_Value, dynamic sSV_percent, dynamic isConfigBReq)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.startTestCaseMPP_25W, itestId, coilType, enPhase, clearTestBeforeStart, enableCoilSelection, additionalTestBytes, subTestID, testStopTimer, enableRandomData, enableRetry, pingTimeout, isSSVMAX_Enable, sSV_optimal_Value, sSV_percent, isConfigBReq);
        }

        /// <summary>
        /// Six arguments; startTestCaseZaldeTec sends these same six first, then three
        /// packet-related values.
        /// </summary>
        public bool startTestCaseQuavilorPpdeV110(dynamic itestId, dynamic coilType, dynamic iD, dynamic setPotentialPowerVal, dynamic clearTestBeforeStart, dynamic enableCoilSelection)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.startTestCaseQuavilorPpdeV110, itestId, coilType, iD, setPotentialPowerVal, clearTestBeforeStart, enableCoilSelection);
        }

        public bool startTestCaseZaldeTec(dynamic itestId, dynamic coilType, dynamic iD, dynamic setPotentialPowerVal, dynamic clearTestBeforeStart, dynamic enableCoilSelection, dynamic additionalTestBytes, dynamic configmorethan1packet, dynamic packetCount)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.startTestCaseZaldeTec, itestId, coilType, iD, setPotentialPowerVal, clearTestBeforeStart, enableCoilSelection, additionalTestBytes, configmorethan1packet, packetCount);
        }

        public bool voltageLoop_25W_Calib(dynamic isenabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.voltageLoop_25W_Calib, isenabled);
        }

        /// <summary>
        /// Takes the same single flag as voltageLoop_25W_Calib; only the command value differs.
        /// </summary>
        public bool voltageLoop_Calib(dynamic isenabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.voltageLoop_Calib, isenabled);
        }
    }
}
