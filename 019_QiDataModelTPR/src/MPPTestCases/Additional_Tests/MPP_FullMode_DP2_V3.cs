/*
 * Drives one DP2 full-mode run on the tester, then grades the captured traffic into per-field
 * report entries. ExecuteTestcase starts the service, starts the MPP sequence, swaps the receiver
 * coils, waits for messages and stores them in a validation helper. ValidateTest must come after
 * it, because it passes the first stored helper to ValidateSubtest. ValidateSubtest walks the
 * captured phase groups in order: full mode at 128kHz, configuration, negotiation, power transfer,
 * then the 360kHz configuration, negotiation and power-transfer groups. It writes each check into
 * the shared MppReportDataFields map as "value,Pass", "value,Fail" or "NA", and marks the result
 * Aborted when an expected item is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using Newtonsoft.Json;
using System.IO.Compression;
using Newtonsoft.Json.Linq;
using static ElteNor.QIHelper;

namespace QiDataModelTPR.MPPTestCases.Additional_Tests
{
    /// <summary>
    /// Implements iTestCase for the DP2 full-mode case. All state lives in the three backing fields
    /// below; the report map it fills belongs to the statically imported helper.
    /// </summary>
    public class MPP_FullMode_DP2_V3 : iTestCase
    {
        /// <summary>
        /// Reads and writes testObj. It stays null until a caller assigns it, and both
        /// ExecuteTestcase and ValidateTest read TestId and TestResultObject from it, so it must be
        /// set before either runs.
        /// </summary>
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

        /// <summary>
        /// Every tester command, message wait and phase lookup in this class goes through this
        /// object. The constructor fills it from the shared factory call.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; } 
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one helper for each selected ExecuteTestcase run. ValidateTest only reads index 0,
        /// so helpers from later runs on the same instance are kept but never graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Starts with an empty helper list. A ValidateTest call made before a selected
        /// ExecuteTestcase therefore takes the Aborted branch instead of indexing into the list.
        /// </summary>
        public MPP_FullMode_DP2_V3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Service start and stop bracket the run whether or not the test is selected; only a
        /// selected test drives the hardware and captures messages.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool b_retVal = false;

            // Starts the service before the selection check, so Stop_Service below is always
            // paired with it, including when the test is deselected.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)AppMsgTypes.StartService);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One coil value feeds the MPP start call, the PLACE_RX step and the helper, so
                // the captured data is tagged with the same coil that was placed.
                CoilType coilType = CoilType.PRU_BASE_2;
                ObjComm.startTestCase_MPP(2, coilType, MPP_TestCase_Phase.MPP_FullMode_DP2, true, true);

                // The RCA1 receiver is removed before the coilType receiver is placed. Swapping
                // the two steps would place the new receiver while the old one is still expected
                // on the pad.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_RX, CoilType.RCA1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_RX, coilType, true, true, false);

                //Wait for test case event message
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Built after the message wait so that Getupdatedmsgs returns what arrived during
                // it. The DP2 subtest tag and the coil travel with the messages into validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DP2, coilType));
            }
            // Runs after the capture, so the service is stopped whether or not any message was
            // stored.
            ObjComm.Stop_Service(testCase.TestId, null, false);

            // b_retVal is not assigned anywhere in this method. The run's outcome is carried by
            // the helper list and the test result object.
            return b_retVal;
        }

        /// <summary>
        /// Checks that a capture exists, grades it through ValidateSubtest, and records the result
        /// on the test's result object.
        /// </summary>
        public bool ValidateTest()
        {
            bool b_retVal = false;
                        
            // An empty list means ExecuteTestcase stored nothing (for example, the test was not
            // selected). No grading is attempted in that case.
            if (_qivalidation.Count > 0)
            {
                // Only the first captured helper is graded, and the method's return value is
                // ignored here.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Passes the result object's current TestResult back to UpdateTestResult once
                // ValidateSubtest has changed it, either to Inprogress or to Aborted.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Marks the run Aborted and attaches the setup hint, since there are no messages
                // to grade.
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return b_retVal;
        }

        /// <summary>
        /// Walks the captured phase groups in capture order and adds one report entry per check. A
        /// missing phase group returns false at once. A missing item inside a group sets Aborted
        /// with a description, and the walk goes on to the next check. Every measured value gets a
        /// ",Pass" or ",Fail" suffix, decided by an inclusive range check.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool b_retVal = false;
            // Any exception inside the block goes to the catch below and is logged. Examples are
            // Dictionary.Add on a key already present, or Last()/First() on an empty message list.
            // Entries added before the exception stay in the map.
            try {

                // When the PlugFest_2 setting is on, each rectified-voltage reading below gets 0.6
                // added before its range check. The report map is then replaced with an empty
                // dictionary. Without that reset, the first Add of a key left over from an earlier
                // run would throw.
                bool bPlugFest2_450mA = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.PlugFest_2);
                //Clear Mpp DataFields 
                QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();

                //Set Page title in Home page
                testobj.UpdateTestResult(TestResult.Inprogress);

                //Wait for Full Mode
                QIPhaseControl QIGroup_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FULLMODE, 0);

                // Declared outside the 128kHz blocks because it is set in the second 128kHz group
                // and read again in the configuration phase. It stays null if that group or
                // reading is missing.
                AssersionMsg negoPhaseFreq = null;
                // Each report value is the measured text followed by one of these suffixes. For
                // example, a 12.3 reading becomes its FormatVolt text plus ",Pass".
                string pass = ",Pass";
                string fail = ",Fail";
                // Filled only from the reping-delay element in the negotiation phase. If that
                // element is missing it stays 0, which makes the expected reping window in the
                // first 360kHz group 0 to 0.
                double fPingTime = 0;
                // Every later lookup depends on this first full-mode group. Its index also seeds
                // the search for the second 128kHz group, so a miss ends validation.
                if (QIGroup_1 != null)
                {
                    // List.Find returns the first Ping in the group, or null when there is none.
                    QIMsg pingDetected = QIGroup_1.qIMsgs.Find(x => x.msgType == MsgType.Ping);
                    if (pingDetected != null)
                    {
                        // The value is averaged from channel 2, starting 0.03 after the ping's
                        // start time, over a span of 0.002. For example, a ping starting at 1.000
                        // is read from 1.030.
                        double fReportedRectifierVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, pingDetected.dStartTime + 0.03, 0.002);
                        if (bPlugFest2_450mA) { fReportedRectifierVoltage = fReportedRectifierVoltage + 0.6; }
                        // The pass band is inclusive. With the PlugFest_2 offset, a raw 4.5
                        // becomes 5.1 and passes; without it, 4.5 fails. Values like 20.4 pass and
                        // 20.5 fail.
                        if (fReportedRectifierVoltage >= 5 && fReportedRectifierVoltage <= 20.4)
                            MppReportDataFields.Add(MPP_ReportDataFields.Ping_128_First_rectifiedVoltage, fReportedRectifierVoltage.FormatVolt() + pass);
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.Ping_128_First_rectifiedVoltage, fReportedRectifierVoltage.FormatVolt() + fail);
                    }
                    else {
                        // Only the result and description change here. The code continues to the
                        // next check and does not return.
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Ping at 128kHz Sequence was not found, verify setup and rerun", -1);
                    }
                    // Takes the first in-band display reading whose description lacks "Depth" and
                    // whose message index comes after the ping. That gives the first operating
                    // reading that follows the ping.
                    AssersionMsg msgFreq_128 = QIPktData.FWassersionMsgs.Find(x => x.msgType == AppMsgTypes.InBandDisplay && !x.MsgDesc.Contains("Depth") && x.iMsgInd > pingDetected.iMsgInd);
                    if (msgFreq_128 != null)
                    {
                        #region Start DutyCycle
                        double fStartDutyCycle = msgFreq_128.dutyCycle;
                        // The lower bound is exclusive and the upper bound inclusive. A duty of 0
                        // fails, 50 passes and 50.1 fails; the value is printed with "%" before
                        // the suffix.
                        if (fStartDutyCycle > 0 && fStartDutyCycle <= 50)
                            MppReportDataFields.Add(MPP_ReportDataFields.StartPhase_Duty, fStartDutyCycle + "%" + pass);
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.StartPhase_Duty, fStartDutyCycle + "%" + fail);
                        #endregion
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Start phase duty estimate was not found, Verify setup and rerun", -1);
                    }
                    #region Start Frequency
                    if (msgFreq_128 != null)
                    {
                        // Passes for 126 to 129 inclusive. The "###.##" format drops trailing
                        // zeros and rounds to two places, so 127.456 gives "127.46kHz,Pass" and
                        // 128 gives "128kHz,Pass".
                        if (msgFreq_128.F_operatingFreq_kHz >= 126 && msgFreq_128.F_operatingFreq_kHz <= 129) MppReportDataFields.Add(MPP_ReportDataFields.Start_Op_Freq, msgFreq_128.F_operatingFreq_kHz.ToString("###.##") + "kHz" + pass); else MppReportDataFields.Add(MPP_ReportDataFields.Start_Op_Freq, msgFreq_128.F_operatingFreq_kHz.ToString("###.##") + "kHz" + fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Frequency measurment for 128kHz Sequence was not found, verify setup and rerun", -1);
                    }
                    #endregion Start Frequency
                    #region Start Frequency Reported
                    // No measurement backs this field here, so it is written as "NA" with no
                    // suffix. This keeps the key present in the report.
                    MppReportDataFields.Add(MPP_ReportDataFields.StartReportvalue87H, "NA");
                    #endregion
                    #region Wait for second phase of 128kHz
                    // The search is seeded with QIGroup_1.index rather than 0, tying it to the
                    // first full-mode group found above. That group is known to be non-null,
                    // because its absence already returned.
                    QIPhaseControl QIGroup_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FULLMODE, QIGroup_1.index, 0, MsgType.MsgStart);
                    if (QIGroup_2 != null)
                    {

                        //Get PING for 128kHz CFG
                        QIMsg QIMSG_7 = QIGroup_2.qIMsgs.Find(x => x.msgType == MsgType.Ping);
                        if (QIMSG_7 != null)
                        {
                            // Uses the same channel, 0.03 offset, 0.002 span, PlugFest_2 offset
                            // and 5 to 20.4 band as the first ping, but stores the result under
                            // the second-ping key.
                            double fReportedRectifierVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QIMSG_7.dStartTime + 0.03, 0.002);
                            if (bPlugFest2_450mA) { fReportedRectifierVoltage = fReportedRectifierVoltage + 0.6; }
                            if (fReportedRectifierVoltage >= 5 && fReportedRectifierVoltage <= 20.4)
                                MppReportDataFields.Add(MPP_ReportDataFields.Ping_128_Second_rectifiedVoltage, fReportedRectifierVoltage.FormatVolt() + pass);
                            else
                                MppReportDataFields.Add(MPP_ReportDataFields.Ping_128_Second_rectifiedVoltage, fReportedRectifierVoltage.FormatVolt() + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Ping at 128kHz Sequence was not found, verify setup and rerun", -1);
                        }

                        // Saved in the outer variable so the configuration phase can report the
                        // same reading as its 128kHz start frequency, without searching again.
                        negoPhaseFreq = QIPktData.FWassersionMsgs.Find(x => x.msgType == AppMsgTypes.InBandDisplay && !x.MsgDesc.Contains("Depth") && x.iMsgInd > QIMSG_7.iMsgInd);
                        if (negoPhaseFreq != null)
                        {
                            // Uses the same 126 to 129 band and "###.##" formatting as the start
                            // frequency, under the end-frequency key.
                            if (negoPhaseFreq.F_operatingFreq_kHz >= 126 && negoPhaseFreq.F_operatingFreq_kHz <= 129) MppReportDataFields.Add(MPP_ReportDataFields.End_Op_Freq, negoPhaseFreq.F_operatingFreq_kHz.ToString("###.##") + "kHz" + pass);
                            else MppReportDataFields.Add(MPP_ReportDataFields.End_Op_Freq, negoPhaseFreq.F_operatingFreq_kHz.ToString("###.##") + "kHz" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Frequency measurment for 128kHz Sequence was not found, verify setup and rerun", -1);
                        }

                        //Get DP2 Packet Details
                        QIMsg XidMsg = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(QIGroup_2, MsgType.MsgStart, 1);
                        // The DP2 packet is taken from the second group through
                        // GetExpectedPacketfromPhase with MsgStart and 1. Finding it records
                        // "Y,Pass"; otherwise "N,Fail" is recorded, without aborting.
                        if (XidMsg != null)
                        {
                            MppReportDataFields.Add(MPP_ReportDataFields.DP2PktReceived, "Y" + pass);
                        }
                        else
                        {
                            MppReportDataFields.Add(MPP_ReportDataFields.DP2PktReceived, "N" + fail);
                        }
                    }
                    else
                    {
                        // With no second group, the DP2 field is still written as "N,Fail" so the
                        // report has the key. The run is then aborted, but validation goes on to
                        // the configuration phase.
                        MppReportDataFields.Add(MPP_ReportDataFields.DP2PktReceived, "N" + fail);
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("DP2 Sequence was not found, verify setup and rerun", -1);
                    }
                    #endregion End Frequency
                }
                else
                {
                    // Returns before any later phase is searched. Entries already added stay in
                    // the map, and the trailing "NA" fields are not written.
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("Full Mode Sequence not found, Verify Setup rerun", -1);
                    return false;
                }

                //Configuration Phase
                #region Configuration Phase
                QIPhaseControl QIGroup_Conf_0 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.QI_CFG);
                // The configuration group is searched from position 0 with QI_CFG, not from a
                // previous group's index. Its messages feed the ACK, ID, XID, voltage and CFG
                // checks below.
                if (QIGroup_Conf_0 != null)
                {
                    //Get ACK for ID package Recived
                    AssersionMsg QIACK_Conf_0 = QIPktData.FWassersionMsgs.Find(x => x.msgType == AppMsgTypes.InBandDisplay && !x.MsgDesc.Contains("Depth") && x.iMsgInd > QIGroup_Conf_0.qIMsgs.Last().iMsgInd);
                    // Takes the first display reading after the last message of the configuration
                    // group. Its duty is reported as the duty of the ACK for the ID packet.
                    if (QIACK_Conf_0 != null)
                    {
                        #region Configuration Phase ACK for ID Packet
                        double fReportedDuty = QIACK_Conf_0.dutyCycle;
                        // Passes for 45 to 55 inclusive. For example, 44.9 fails and 55 passes.
                        if (fReportedDuty >= 45 && fReportedDuty <= 55)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfirmtPhaseACK_For_ID_PKT_Duty, fReportedDuty + "%" + pass);
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfirmtPhaseACK_For_ID_PKT_Duty, fReportedDuty + "%" + fail);
                        #endregion
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Final duty estimate was not found, Verify setup and rerun", -1);
                    }
                    #region Confirmation Phase Get 128kHz ID Packet
                    // The ID packet is found by QI_ID type, ExtendedID element and selector 1. Its
                    // minor version, major version and extended-ID elements are read separately,
                    // because any of them can be missing.
                    QIMsg QIGroup_Conf_0_MSG_1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Conf_0.qIMsgs, MsgType.QI_ID, MsgDecodedEnum.ExtendedID, 1);
                    if (QIGroup_Conf_0_MSG_1 != null)
                    {
                        QIMsgElement MsgElement_Minor_Ver = QIGroup_Conf_0_MSG_1.iMsgElements.GetMsgElement(MsgDecodedEnum.Minor_Version);
                        QIMsgElement MsgElement_Major_Ver = QIGroup_Conf_0_MSG_1.iMsgElements.GetMsgElement(MsgDecodedEnum.Major_Version);
                        QIMsgElement MsgElement_Ext_ID = QIGroup_Conf_0_MSG_1.iMsgElements.GetMsgElement(MsgDecodedEnum.ExtendedID);
                        // A missing version element is reported as "NA,Fail" rather than skipped,
                        // so the key is always present once the ID packet is found.
                        if (MsgElement_Minor_Ver != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_ID_MinVersion, MsgElement_Minor_Ver.ParamValue.ToString() + pass);
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_ID_MinVersion, "NA" + fail);
                        if (MsgElement_Major_Ver != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_ID_MajVersion, MsgElement_Major_Ver.ParamValue.ToString() + pass);
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_ID_MajVersion, "NA" + fail);
                        if (MsgElement_Ext_ID != null)
                        {
                            // Passes only when the extended-ID value equals exactly 1, and any
                            // other value fails. When the element itself is absent, no entry is
                            // written for this key.
                            if (MsgElement_Ext_ID.ParamValue == 1)
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_ID_ExtID, MsgElement_Ext_ID.ParamValue.ToString() + pass);
                            else
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_ID_ExtID, MsgElement_Ext_ID.ParamValue.ToString() + fail);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("ID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
                    }
                    #endregion
                    #region Confirmation Phase Get 128kHz XID Packet
                    // The XID packet is found by QI_XID type and the Vout max element with
                    // selector -1. Each of its six elements is reported only if present, always
                    // with ",Pass"; an absent element leaves its key unwritten.
                    QIMsg QIGroup_Conf_0_MSG_2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Conf_0.qIMsgs, MsgType.QI_XID, MsgDecodedEnum.Xid_Vout_Max, -1);
                    if (QIGroup_Conf_0_MSG_2 != null)
                    {
                        QIMsgElement MsgElement_Xid_Voutmax = QIGroup_Conf_0_MSG_2.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_Vout_Max);
                        if (MsgElement_Xid_Voutmax != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_XID_VoutMax, MsgElement_Xid_Voutmax.ParamValue.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Voutmin = QIGroup_Conf_0_MSG_2.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_Vout_Min);
                        if (MsgElement_Xid_Voutmin != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_XID_VoutMin, MsgElement_Xid_Voutmin.ParamValue.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Iout = QIGroup_Conf_0_MSG_2.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_Iout_Max);
                        // Unlike the other XID fields, Iout max is reported from DecodedVal rather
                        // than ParamValue.
                        if (MsgElement_Xid_Iout != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_XID_IoutMax, MsgElement_Xid_Iout.DecodedVal.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Pot_Pwr = QIGroup_Conf_0_MSG_2.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_P_Max);
                        if (MsgElement_Xid_Pot_Pwr != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_XID_PotPwr, MsgElement_Xid_Pot_Pwr.ParamValue.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Neg_Pwr = QIGroup_Conf_0_MSG_2.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_P_Neg);
                        if (MsgElement_Xid_Neg_Pwr != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_XID_NegPwr, MsgElement_Xid_Neg_Pwr.ParamValue.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Coilld = QIGroup_Conf_0_MSG_2.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_Coil_Id);
                        if (MsgElement_Xid_Coilld != null) 
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_XID_CoilCoilId, MsgElement_Xid_Coilld.ParamValue.ToString() + pass);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("XID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
                    }
                    #endregion
                    #region Confirmation Phase Started Time
                    // The first message of the configuration group marks its start time for the
                    // starting rectified voltage.
                    QIMsg QIMSG_Conf_0_1 = QIGroup_Conf_0.qIMsgs.First();
                    if (QIMSG_Conf_0_1 != null)
                    {
                        // Sampled before the message rather than after it: from 0.002 before its
                        // start time, over a span of 0.001. For example, a start of 2.000 is read
                        // from 1.998.
                        double fReportedRectifierVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QIMSG_Conf_0_1.dStartTime - 0.002, 0.001);
                        if (bPlugFest2_450mA) { fReportedRectifierVoltage = fReportedRectifierVoltage + 0.6; }
                        if (fReportedRectifierVoltage >= 5 && fReportedRectifierVoltage <= 20.4)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfRectifiedVoltage_128_Start, fReportedRectifierVoltage.FormatVolt() + pass);
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfRectifiedVoltage_128_Start, fReportedRectifierVoltage.FormatVolt() + fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Configuration phase Start message was not found, Verify setup and Rerun.", -1);
                    }
                    // Reuses the reading found after the second 128kHz ping, so its 126 to 129
                    // band and formatting match End_Op_Freq. It aborts only when that earlier
                    // search failed.
                    if (negoPhaseFreq != null)
                    {
                        if (negoPhaseFreq.F_operatingFreq_kHz >= 126 && negoPhaseFreq.F_operatingFreq_kHz <= 129) MppReportDataFields.Add(MPP_ReportDataFields.ConfFrequency_128_Start, negoPhaseFreq.F_operatingFreq_kHz.ToString("###.##") + "kHz" + pass); else MppReportDataFields.Add(MPP_ReportDataFields.ConfFrequency_128_Start, negoPhaseFreq.F_operatingFreq_kHz.ToString("###.##") + "kHz" + fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Frequency measurment for 128kHz Sequence was not found, verify setup and rerun", -1);
                    }
                    #endregion
                    #region Confirmation phase End time 
                    // The last message of the configuration group gives the end point. It is
                    // sampled 0.002 after its start time with a 0.001 span, mirroring the start
                    // reading.
                    QIMsg QIMSG_Conf_0_End = QIGroup_Conf_0.qIMsgs.Last();
                    if (QIMSG_Conf_0_End != null)
                    {
                        double fReportedRectifierVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QIMSG_Conf_0_End.dStartTime + 0.002, 0.001);
                        if (bPlugFest2_450mA) { fReportedRectifierVoltage = fReportedRectifierVoltage + 0.6; }
                        if (fReportedRectifierVoltage >= 5 && fReportedRectifierVoltage <= 20.4)
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfRectifiedVoltage_128_End, fReportedRectifierVoltage.FormatVolt() + pass);
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfRectifiedVoltage_128_End, fReportedRectifierVoltage.FormatVolt() + fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Configuration phase Stop message was not found, Verify setup and Rerun.", -1);
                    }
                    #endregion
                    #region Confirmation Phase Configuration Packet
                    // The CFG packet is found with the enum's default element and selector 0. Its
                    // response is then looked up within the same group.
                    QIMsg QIMSG_Conf_Cfg_1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Conf_0.qIMsgs, MsgType.QI_CFG, default(MsgDecodedEnum), 0);
                    if (QIMSG_Conf_Cfg_1 != null)
                    {
                        //Power Transfer Pase ACK received from configuration 
                        QIMsg QIMSG_Conf_Cfg_1_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Conf_0.qIMsgs, QIMSG_Conf_Cfg_1, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Conf_Cfg_1_ACK != null)
                        {
                            // Only an MPP_ACK response counts as "Y,Pass". A response of any other
                            // type, or no response at all, is recorded as "N,Fail", without
                            // aborting.
                            if (QIMSG_Conf_Cfg_1_ACK.msgType == MsgType.MPP_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_XID_MaskAck, "Y" + pass);
                            else
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_XID_MaskAck, "N" + fail);
                        }
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_XID_MaskAck, "N" + fail);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Configuration packet was not found, Verify setup and Rerun.", -1);
                    }
                    #endregion
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("Configuration Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion
                //Negotiation Phase
                #region Negotiation Phase
                QIPhaseControl QIGroup_Nego_0 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.QI_GRQ);
                // The negotiation group is searched from position 0 with QI_GRQ. Its three SRQ
                // requests are told apart only by the last argument of GetExpectedLastQIMessage:
                // 240, 5 and 0.
                if (QIGroup_Nego_0 != null)
                {
                    //Wait For QI_SRQ Receieved
                    QIMsg QIMSG_Nego_0_MSG_1 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QIGroup_Nego_0.qIMsgs, MsgType.QI_SRQ, MsgDecodedEnum.QI_Request, 240);
                    // If this request is missing, the code aborts and moves on to the reping-delay
                    // request. The later SRQ checks do not depend on this one.
                    if (QIMSG_Nego_0_MSG_1 != null)
                    {
                        QIMsg QIMSG_Nego_0_MSG_3 = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_0.qIMsgs, QIMSG_Nego_0_MSG_1, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Nego_0_MSG_3 != null)
                        {
                            // QI_ACK maps to "ACK,Pass" and QI_NEG to "NAK,Fail". A response of
                            // any other type writes no entry and does not abort.
                            if (QIMSG_Nego_0_MSG_3.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_SRQ_VRect_Ack, "ACK" + pass);
                            else if (QIMSG_Nego_0_MSG_3.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_SRQ_VRect_Ack, "NAK" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Response message for SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
                        }

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
                    }

                    //RepingDelay
                    QIMsg QIMSG_Nego_0_MSG_4 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QIGroup_Nego_0.qIMsgs, MsgType.QI_SRQ, MsgDecodedEnum.QI_Request, 5);
                    // The request selected with 5 carries the reping-delay element. Its value is
                    // checked here and later used to predict the gap before the first 360kHz ping.
                    if (QIMSG_Nego_0_MSG_4 != null)
                    {
                        QIMsgElement msgele = QIMSG_Nego_0_MSG_4.iMsgElements.GetMsgElement(MsgDecodedEnum.QqSrqRepingDelay);
                        if (msgele != null){
                            // Captured before the range check, so an out-of-range delay still
                            // drives the later timing calculation.
                            fPingTime = msgele.ParamValue;
                            // Passes for 0 to 12.6 inclusive, and the raw ParamValue is printed as
                            // the report value.
                            if (msgele.ParamValue >= 0 && msgele.ParamValue <= 12.6)
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_SRQ_Reping_Delay, msgele.ParamValue.ToString() + pass);
                            else
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_SRQ_Reping_Delay, msgele.ParamValue.ToString() + fail);
                        }
                        else{
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("reping delay value was not found, Verify setup and Rerun.", -1);
                        }
                        //Wait for ACK
                        QIMsg QIMSG_Nego_0_MSG_5 = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_0.qIMsgs, QIMSG_Nego_0_MSG_4, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        // The response is checked even when the delay element was missing, because
                        // the request message itself was found.
                        if (QIMSG_Nego_0_MSG_5 != null)
                        {
                            if (QIMSG_Nego_0_MSG_5.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_SRQ_VRep_Ack, "ACK" + pass);
                            else if (QIMSG_Nego_0_MSG_5.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_SRQ_VRep_Ack, "NAK" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Response message for SRQ/rep packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("SRQ/rep packet was not found, Verify setup and Rerun.", -1);
                    }

                    QIMsg QIMSG_Nego_0_MSG_6 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QIGroup_Nego_0.qIMsgs, MsgType.QI_SRQ, MsgDecodedEnum.QI_Request, 0);
                    // The request selected with 0 is graded only through its response, using the
                    // same ACK/NAK mapping as the other two.
                    if (QIMSG_Nego_0_MSG_6 != null)
                    {
                        //Wait for ACK
                        QIMsg QIMSG_Nego_0_MSG_3 = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_0.qIMsgs, QIMSG_Nego_0_MSG_6, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Nego_0_MSG_3 != null)
                        {
                            if (QIMSG_Nego_0_MSG_3.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_SRQ_En_Ack, "ACK" + pass);
                            else if (QIMSG_Nego_0_MSG_3.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.ConfPhase_SRQ_En_Ack, "NAK" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Response message for SRQ/en packet was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("SRQ/en packet was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("Negotiation Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion
                //PT Phase
                #region PT Phase
                QIPhaseControl QIGroup_PT_0 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.QI_RESIDUAL);
                // Declared outside the PT block because the first 360kHz group measures its reping
                // gap from this message's stop time. It stays null if the group has no matching
                // residual message.
                QIMsg QIMSG_PT_Start = null;
                // The PT group is searched from position 0 with QI_RESIDUAL. A missing group
                // returns false, which also keeps the next search from reading its index.
                if (QIGroup_PT_0 != null)
                {
                    // Finding the residual message selected with 12 is recorded as "Y,Pass";
                    // otherwise "N,Fail" is recorded, without aborting.
                    QIMSG_PT_Start = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_PT_0.qIMsgs, MsgType.QI_RESIDUAL, MsgDecodedEnum.QI_PT_Start, 12);
                    if (QIMSG_PT_Start != null) MppReportDataFields.Add(MPP_ReportDataFields.PT_Phase_Power_Out_Power, "Y" + pass);
                    else MppReportDataFields.Add(MPP_ReportDataFields.PT_Phase_Power_Out_Power, "N" + fail);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("PT Phase sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion
                //First Negotiation Phase
                #region First Negotiation Phase
                QIPhaseControl QIGroup_Nego_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FULLMODE, QIGroup_PT_0.index, 0, MsgType.MsgStart);
                // Seeded with QIGroup_PT_0.index and MsgStart, so the 360kHz sequence is matched
                // relative to the PT group found above.
                if (QIGroup_Nego_1 != null)
                {

                    // Records only whether a MsgStart message with a Manufacturer_Code element
                    // exists in the group. Its contents are not checked.
                    QIMsg QIMSG_Nego_1_MSG_1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Nego_1.qIMsgs, MsgType.MsgStart, MsgDecodedEnum.Manufacturer_Code, -1);
                    if (QIMSG_Nego_1_MSG_1 != null)
                        MppReportDataFields.Add(MPP_ReportDataFields.First_Nego_Phase_ID_PktReceived, "Y" + pass);
                    else
                        MppReportDataFields.Add(MPP_ReportDataFields.First_Nego_Phase_ID_PktReceived, "N" + fail);

                    //Ping freq
                    QIMsg pingDetected_1 = QIGroup_Nego_1.qIMsgs.Find(x => x.msgType == MsgType.Ping);
                    // The reping timing, 360kHz voltage and both 360kHz frequency checks all need
                    // this ping. A missing ping aborts and skips all four.
                    if (pingDetected_1 != null)
                    {
                        if (QIMSG_PT_Start != null)
                        {
                            // The expected gap is the reping-delay value times 0.2, with a 5%
                            // margin. For example, a delay of 10 gives 2.0 with a margin of 0.1,
                            // so 1.9 to 2.1 passes. A delay of 0 makes only an exact 0 pass.
                            double calculatedRepDelay = fPingTime * 0.2;
                            double repingMarginOf5Percent = calculatedRepDelay * 5 / 100;
                            // Measured from the stop of the PT start message to the start of the
                            // 360kHz ping, and printed with FormatTime.
                            double ReportedRepDelay = pingDetected_1.dStartTime - QIMSG_PT_Start.dStopTime;
                            if (ReportedRepDelay >= calculatedRepDelay - repingMarginOf5Percent && ReportedRepDelay <= calculatedRepDelay + repingMarginOf5Percent)
                                MppReportDataFields.Add(MPP_ReportDataFields.First_Nego_Phase_RepiState, ReportedRepDelay.FormatTime() + pass);
                            else
                                MppReportDataFields.Add(MPP_ReportDataFields.First_Nego_Phase_RepiState, ReportedRepDelay.FormatTime() + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Reping timing calculation data was not found in sequence, Verify setup and Rerun.", -1);
                        }

                        // Uses the same channel 2, 0.03 offset, 0.002 span, PlugFest_2 offset and
                        // 5 to 20.4 band as the 128kHz pings, under the 360kHz ping key.
                        double fPingRectifiedVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, pingDetected_1.dStartTime + 0.03, 0.002);
                        if (bPlugFest2_450mA) { fPingRectifiedVoltage = fPingRectifiedVoltage + 0.6; }
                        if (fPingRectifiedVoltage >= 5 && fPingRectifiedVoltage <= 20.4)
                            MppReportDataFields.Add(MPP_ReportDataFields.First_Nego_Phase_Ping360_RectifiedVoltage, fPingRectifiedVoltage.FormatVolt() + pass);
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.First_Nego_Phase_Ping360_RectifiedVoltage, fPingRectifiedVoltage.FormatVolt() + fail);

                        // The first display reading without "Depth" after this ping must fall
                        // within 358 to 362 inclusive. The "###.##" format gives text such as
                        // "360.5kHz".
                        AssersionMsg msgFreq_360 = QIPktData.FWassersionMsgs.Find(x => x.msgType == AppMsgTypes.InBandDisplay && !x.MsgDesc.Contains("Depth") && x.iMsgInd > pingDetected_1.iMsgInd);
                        if (msgFreq_360 != null)
                        {
                            if (msgFreq_360.F_operatingFreq_kHz >= 358 && msgFreq_360.F_operatingFreq_kHz <= 362)
                            {
                                MppReportDataFields.Add(MPP_ReportDataFields.First_Nego_Phase_Ping360_Op_Freq, msgFreq_360.F_operatingFreq_kHz.ToString("###.##") + "kHz" + pass);
                            }
                            else
                            {
                                MppReportDataFields.Add(MPP_ReportDataFields.First_Nego_Phase_Ping360_Op_Freq, msgFreq_360.F_operatingFreq_kHz.ToString("###.##") + "kHz" + fail);
                            }

                            // The next display reading after the first one is checked against the
                            // same 358 to 362 band and stored as the 360kHz configuration
                            // frequency.
                            AssersionMsg msgFreq_780 = QIPktData.FWassersionMsgs.Find(x => x.msgType == AppMsgTypes.InBandDisplay && !x.MsgDesc.Contains("Depth") && x.iMsgInd > msgFreq_360.iMsgInd);
                            if (msgFreq_780 != null)
                            {
                                if (msgFreq_780.F_operatingFreq_kHz >= 358 && msgFreq_780.F_operatingFreq_kHz <= 362)
                                {
                                    MppReportDataFields.Add(MPP_ReportDataFields.Conf_360_Op_Freq, msgFreq_780.F_operatingFreq_kHz.ToString("###.##") + "kHz" + pass);
                                }
                                else
                                {
                                    MppReportDataFields.Add(MPP_ReportDataFields.Conf_360_Op_Freq, msgFreq_780.F_operatingFreq_kHz.ToString("###.##") + "kHz" + fail);
                                }
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Aborted);
                                testobj.UpdateTestDesc("Conf1_360kHz Freq measurement data was not found, Verify setup and Rerun.", -1);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("DP1_360kHz Freq measurement data was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("DP1_360kHz VRect measurement data was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("DP1 at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion
                //Second Config Phase
                #region Second Config Phase
                QIPhaseControl QIGroup_Conf_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, QIGroup_Nego_1.index, 0, MsgType.QI_ID);
                // Seeded with QIGroup_Nego_1.index and QI_ID. The 360kHz configuration checks are
                // therefore tied to the group found just above, which must exist for validation to
                // reach this line.
                if (QIGroup_Conf_2 != null)
                {
                    //Power Transfer Pase ACK received from configuraiton 
                    QIMsg QIMSG_Conf_2_MSG_1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Conf_2.qIMsgs, MsgType.QI_CFG, MsgDecodedEnum.QI_Cfg_PowerTransfer, -1);
                    // The CFG message with the power-transfer element is found with selector -1.
                    // It supplies both the pre-message voltage sample and the request whose
                    // response is checked.
                    if (QIMSG_Conf_2_MSG_1 != null)
                    {
                        // Sampled from 0.002 before the message start over a 0.001 span, with the
                        // same PlugFest_2 offset and 5 to 20.4 band as the 128kHz configuration
                        // start.
                        double fReportedRectifierVoltage_MSG_1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QIMSG_Conf_2_MSG_1.dStartTime - 0.002, 0.001);
                        if (bPlugFest2_450mA) { fReportedRectifierVoltage_MSG_1 = fReportedRectifierVoltage_MSG_1 + 0.6; }
                        if (fReportedRectifierVoltage_MSG_1 >= 5 && fReportedRectifierVoltage_MSG_1 <= 20.4)
                            MppReportDataFields.Add(MPP_ReportDataFields.Second_Neg_Phase_Conf_time_360_RectifiedVoltage, fReportedRectifierVoltage_MSG_1.FormatVolt() + pass);
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.Second_Neg_Phase_Conf_time_360_RectifiedVoltage, fReportedRectifierVoltage_MSG_1.FormatVolt() + fail);
                        QIMsg QIMSG_Conf_2_MSG_1_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Conf_2.qIMsgs, QIMSG_Conf_2_MSG_1, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Conf_2_MSG_1_Resp != null)
                        {
                            // As in the 128kHz configuration, only MPP_ACK passes. Here, however,
                            // a missing response also aborts the run.
                            if (QIMSG_Conf_2_MSG_1_Resp.msgType == MsgType.MPP_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Neg_Phase_Conf_time_360_conf_ack, "Y" + pass);
                            else
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Neg_Phase_Conf_time_360_conf_ack, "N" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("MPP ACK response not observed in 360kHz sequence, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Configuration packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }

                    //Verify the packets XID and PCH seen at configuration
                    QIMsg ID_CFG_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Conf_2.qIMsgs, MsgType.QI_XID, MsgDecodedEnum.Xid_Vout_Max, -1);
                    // Repeats the 128kHz XID element checks on the 360kHz group under separate
                    // keys. Present elements always pass, and Iout max again uses DecodedVal.
                    if (ID_CFG_XID != null)
                    {
                        QIMsgElement MsgElement_Xid_Voutmax = ID_CFG_XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_Vout_Max);
                        if (MsgElement_Xid_Voutmax != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.Second_Neg_Phase_Conf_time_360_XID_Voutmax, MsgElement_Xid_Voutmax.ParamValue.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Voutmin = ID_CFG_XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_Vout_Min);
                        if (MsgElement_Xid_Voutmin != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.Second_Neg_Phase_Conf_time_360_XID_Voutmin, MsgElement_Xid_Voutmin.ParamValue.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Iout = ID_CFG_XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_Iout_Max);
                        if (MsgElement_Xid_Iout != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.Second_Neg_Phase_Conf_time_360_XID_IoutMax, MsgElement_Xid_Iout.DecodedVal.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Pot_Pwr = ID_CFG_XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_P_Max);
                        if (MsgElement_Xid_Pot_Pwr != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.Second_Neg_Phase_Conf_time_360_XID_PpMax, MsgElement_Xid_Pot_Pwr.ParamValue.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Neg_Pwr = ID_CFG_XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_P_Neg);
                        if (MsgElement_Xid_Neg_Pwr != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.Second_Neg_Phase_Conf_time_360_XID_P_Neg, MsgElement_Xid_Neg_Pwr.ParamValue.ToString() + pass);
                        QIMsgElement MsgElement_Xid_Coilld = ID_CFG_XID.iMsgElements.GetMsgElement(MsgDecodedEnum.Xid_Coil_Id);
                        if (MsgElement_Xid_Coilld != null)
                            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_XID_360_CoilID, MsgElement_Xid_Coilld.ParamValue.ToString() + pass);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("XID packet in 360kHz Sequence was not found, verify setup and rerun", -1);
                    }

                    //SSP Got negotiated
                    QIMsg ID_CFG_PCH = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Conf_2.qIMsgs, MsgType.QI_PCH, MsgDecodedEnum.QI_SLAVE_CAPABILITY_HEADER, -1);
                    // The presence of a PCH packet with the capability-header element is the only
                    // check made. It records "Y,Pass"; absence records "N,Fail" and aborts.
                    if (ID_CFG_PCH != null)
                    {
                        MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_SSP_Nego, "Y" + pass);

                    }
                    else
                    {
                        MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_SSP_Nego, "N" + fail);
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("PCH packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("ID&CFG phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }

                #endregion

                //Negotiation phase at 360kHz
                #region Second Nego phase
                QIPhaseControl QIGroup_Nego_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, QIGroup_Conf_2.index, 0, MsgType.QI_NULL);
                // Seeded with QIGroup_Conf_2.index and QI_NULL. The checks below (XCAP, PLAP,
                // power range and SRQ) all search this group's message list.
                if (QIGroup_Nego_2 != null)
                {
                    QIMsg QIMSG_Nego_2_MSG_0 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Nego_2.qIMsgs, MsgType.QI_XCAP, MsgDecodedEnum.QI_Mask_Request, -1);
                    if (QIMSG_Nego_2_MSG_0 != null)
                    {
                        QIMsg QIMSG_Nego_2_MSG_0_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_2.qIMsgs, QIMSG_Nego_2_MSG_0, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Nego_2_MSG_0_Resp != null)
                        {
                            // The ACK/NAK mapping matches the 128kHz negotiation. A response of
                            // another type leaves this key unwritten.
                            if (QIMSG_Nego_2_MSG_0_Resp.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_cap_request_Ack_write_max, "ACK" + pass);
                            else if (QIMSG_Nego_2_MSG_0_Resp.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_cap_request_Ack_write_max, "NAK" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("XCAP response in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("XCAP in 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    }

                    //RPP measurement at 360kHz
                    QIMsg QIMSG_Nego_2_MSG_PLAP_Req = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Nego_2.qIMsgs, MsgType.QI_GRQ, MsgDecodedEnum.QI_Get_Request, 3);
                    // The GRQ message selected with 3 is paired with its response. The PLAP
                    // element is read from the response, not from the request.
                    if (QIMSG_Nego_2_MSG_PLAP_Req != null)
                    {
                        QIMsg QIMSG_Nego_2_MSG_PLAP_Req_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_2.qIMsgs, QIMSG_Nego_2_MSG_PLAP_Req, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Nego_2_MSG_PLAP_Req_Resp != null)
                        {
                            QIMsgElement PLAP_Elm = QIMSG_Nego_2_MSG_PLAP_Req_Resp.iMsgElements.GetMsgElement(MsgDecodedEnum.QI_RESPONSE_PLAP);
                            if (PLAP_Elm != null)
                            {
                                // Passes for 5000 to 15000 inclusive. A response without the PLAP
                                // element writes no entry and does not abort.
                                if (PLAP_Elm.ParamValue >= 5000 && PLAP_Elm.ParamValue <= 15000)
                                    MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_GetRequest_PLAP_Value, PLAP_Elm.ParamValue.ToString() + pass);
                                else
                                    MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_GetRequest_PLAP_Value, PLAP_Elm.ParamValue.ToString() + fail);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    // Found directly, as the first QI_PLAP message whose category is RX, rather
                    // than through the helper lookup used elsewhere.
                    QIMsg QIMSG_Nego_2_MSG_1 = QIGroup_Nego_2.qIMsgs.Find(x => x.msgType == MsgType.QI_PLAP && x.msgCategory == MsgCategory.RX);
                    if (QIMSG_Nego_2_MSG_1 != null)
                    {
                        QIMsg QIMSG_Nego_2_MSG_1_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_2.qIMsgs, QIMSG_Nego_2_MSG_1, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Nego_2_MSG_1_Resp != null)
                        {
                            if (QIMSG_Nego_2_MSG_1_Resp.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_GetRequest_Ack_PLAP, "ACK" + pass);
                            else if (QIMSG_Nego_2_MSG_1_Resp.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_GetRequest_Ack_PLAP, "NAK" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc(" Response for PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }
                    // The GRQ message selected with 4 is answered with both minimum and maximum
                    // power elements. Each is checked and reported on its own, and either can
                    // abort independently.
                    QIMsg QIMSG_Nego_2_MSG_2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Nego_2.qIMsgs, MsgType.QI_GRQ, MsgDecodedEnum.QI_Get_Request, 4);
                    if (QIMSG_Nego_2_MSG_2 != null)
                    {
                        QIMsg QIMSG_Nego_2_MSG_2_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_2.qIMsgs, QIMSG_Nego_2_MSG_2, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Nego_2_MSG_2_Resp != null)
                        {
                            QIMsgElement MIN_RPP_Elm = QIMSG_Nego_2_MSG_2_Resp.iMsgElements.GetMsgElement(MsgDecodedEnum.QI_RESPONSE_MIN_OUT_PWR);
                            QIMsgElement MAX_RPP_Elm = QIMSG_Nego_2_MSG_2_Resp.iMsgElements.GetMsgElement(MsgDecodedEnum.QI_RESPONSE_MAX_OUT_PWR);
                            if (MIN_RPP_Elm != null)
                            {
                                // Uses DecodedVal with an inclusive 10 to 20 band. For example,
                                // 9.9 fails and 20 passes; the maximum-power element uses the same
                                // band.
                                if (MIN_RPP_Elm.DecodedVal >= 10 && MIN_RPP_Elm.DecodedVal <= 20)
                                    MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_GetRequest_Ack_MIN_POW, MIN_RPP_Elm.DecodedVal.ToString() + pass);
                                else
                                    MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_GetRequest_Ack_MIN_POW, MIN_RPP_Elm.DecodedVal.ToString() + fail);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Aborted);
                                testobj.UpdateTestDesc("Potential Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                            }

                            if (MAX_RPP_Elm != null)
                            {
                                if (MAX_RPP_Elm.DecodedVal >= 10 && MAX_RPP_Elm.DecodedVal <= 20)
                                    MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_GetRequest_Ack_MAX_POW, MAX_RPP_Elm.DecodedVal.ToString() + pass);
                                else
                                    MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_GetRequest_Ack_MAX_POW, MAX_RPP_Elm.DecodedVal.ToString() + fail);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Aborted);
                                testobj.UpdateTestDesc("Negotiable Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Response for GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    QIMsg QIMSG_Nego_2_MSG_11 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Nego_2.qIMsgs, MsgType.QI_SRQ, MsgDecodedEnum.QI_Request, 4);
                    // The SRQ requests in this group are told apart by the selector passed to
                    // GetExpectedQIMessage: 4, 243 and 0. Each one is graded only through the
                    // ACK/NAK of its response.
                    if (QIMSG_Nego_2_MSG_11 != null)
                    {
                        QIMsg QIMSG_Nego_2_MSG_11_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_2.qIMsgs, QIMSG_Nego_2_MSG_11, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Nego_2_MSG_11_Resp != null)
                        {
                            if (QIMSG_Nego_2_MSG_11_Resp.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_SRQ_RP_Ack, "ACK" + pass);
                            else if (QIMSG_Nego_2_MSG_11_Resp.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_SRQ_RP_Ack, "NAK" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Response message for SRQ/rp packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("SRQ/rp packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    QIMsg QIMSG_Nego_2_MSG_12 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Nego_2.qIMsgs, MsgType.QI_SRQ, MsgDecodedEnum.QI_Request, 243);
                    // Written as "NA" before the request is searched, so the key is present
                    // whether or not the request or its response is found.
                    MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_SRQ_EGPL_Value, "NA");
                    if (QIMSG_Nego_2_MSG_12 != null)
                    {
                        QIMsg QIMSG_Nego_2_MSG_12_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_2.qIMsgs, QIMSG_Nego_2_MSG_12, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Nego_2_MSG_12_Resp != null)
                        {
                            if (QIMSG_Nego_2_MSG_12_Resp.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_SRQ_EGPL_Ack, "ACK" + pass);
                            else if (QIMSG_Nego_2_MSG_12_Resp.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_SRQ_EGPL_Ack, "NAK" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Response message for SRQ/egpl packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("SRQ/egpl packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }

                    QIMsg QIMSG_Nego_2_MSG_13 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_Nego_2.qIMsgs, MsgType.QI_SRQ, MsgDecodedEnum.QI_Request, 0);
                    // The request selected with 0 closes the 360kHz negotiation checks. Its
                    // response uses the same ACK/NAK mapping.
                    if (QIMSG_Nego_2_MSG_13 != null)
                    {
                        QIMsg QIMSG_Nego_2_MSG_13_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_Nego_2.qIMsgs, QIMSG_Nego_2_MSG_13, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_Nego_2_MSG_13_Resp != null)
                        {
                            if (QIMSG_Nego_2_MSG_13_Resp.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_SRQ_EN_Ack, "ACK" + pass);
                            else if (QIMSG_Nego_2_MSG_13_Resp.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.Second_Nego_Phase_SRQ_EN_Ack, "NAK" + fail);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Aborted);
                            testobj.UpdateTestDesc("Response message for SRQ/en packet at 360kHz was not found, Verify setup and Rerun.", -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("SRQ/en packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("Negotiation phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion
                //PT phase at 360kHz
                #region PT phase 360kHz
                QIPhaseControl QIGroup_PT_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, QIGroup_Nego_2.index, 0, MsgType.QI_NULL);
                // Seeded with QIGroup_Nego_2.index and QI_NULL. A missing group returns false
                // before the trailing "NA" fields are written.
                if (QIGroup_PT_2 != null)
                {
                    QIMsg QIMSG_PT_2_MSG_1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_PT_2.qIMsgs, MsgType.QI_XCE, MsgDecodedEnum.QI_PT_Power_Error, -1);
                    if (QIMSG_PT_2_MSG_1 != null)
                    {
                        QIMsg QIMSG_PT_2_MSG_1_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_PT_2.qIMsgs, QIMSG_PT_2_MSG_1, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        // With no response, the entry is fail ?? "". Since fail is never null
                        // here, the stored value is ",Fail" with no ACK or NAK text before it, and
                        // the run is not aborted.
                        if (QIMSG_PT_2_MSG_1_Resp != null)
                        {
                            if (QIMSG_PT_2_MSG_1_Resp.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.PT_phase_360_XC_E_Ack, "ACK" + pass);
                            else if (QIMSG_PT_2_MSG_1_Resp.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.PT_phase_360_XC_E_Ack, "NAK" + fail);
                        }
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.PT_phase_360_XC_E_Ack, fail ?? "");
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("XCE packet was not found in 360kHz PTphase, Verify setup and Rerun.", -1);
                    }

                    QIMsg QIMSG_PT_2_MSG_2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIGroup_PT_2.qIMsgs, MsgType.QI_PLAX, MsgDecodedEnum.QI_PT_PLA_Ext, -1);
                    // The PLAX message with the PLA extension element is graded like XCE: ACK
                    // passes, NAK fails, and a missing response stores ",Fail".
                    if (QIMSG_PT_2_MSG_2 != null)
                    {
                        QIMsg QIMSG_PT_2_MSG_2_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(QIGroup_PT_2.qIMsgs, QIMSG_PT_2_MSG_2, MsgDecodedEnum.MASK_ACK_RECEIVED);
                        if (QIMSG_PT_2_MSG_2_Resp != null)
                        {
                            if (QIMSG_PT_2_MSG_2_Resp.msgType == MsgType.QI_ACK)
                                MppReportDataFields.Add(MPP_ReportDataFields.PT_phase_360_XC_PLAX_Ack, "ACK" + pass);
                            else if (QIMSG_PT_2_MSG_2_Resp.msgType == MsgType.QI_NEG)
                                MppReportDataFields.Add(MPP_ReportDataFields.PT_phase_360_XC_PLAX_Ack, "NAK" + fail);
                        }
                        else
                            MppReportDataFields.Add(MPP_ReportDataFields.PT_phase_360_XC_PLAX_Ack, fail ?? "");
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("PLAX packet was not found in 360kHz PTphase, Verify setup and Rerun.", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Aborted);
                    testobj.UpdateTestDesc("PT phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
                    return false;
                }
                #endregion
                // Reached only when every phase group was found and no exception occurred, so a
                // run that returned early has none of these keys.
                Update_Plugfest2Fields_NA();
            } catch (Exception ex) {
                // Logs the test id and the exception through the debug logger in message-box mode.
                // The result state is left as it was when the exception was raised.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MsgBox, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            // b_retVal is not changed in this method, so the value returned here is false.
            return b_retVal;
        }

        /// <summary>
        /// Writes "NA" with no suffix for the 21 PCH-related 360kHz keys that this test does not
        /// measure. Each key must be absent beforehand, because Dictionary.Add throws on a key
        /// already in the map.
        /// </summary>
        public void Update_Plugfest2Fields_NA()
        {
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_Active_Current, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_Active_Current_Scale, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_Active_Current_V2, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_PDNC, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_PDNC_Scale, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_CP, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_Tabt, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_Tsol, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_Tpgp, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_Tabt_2, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_Tsol_2, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_Tpgp_2, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_VHL_Max, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_VHL_Min, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_AxisA, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_AxisA_2, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_AxisB, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_AxisB_2, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_RPP_Act, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_RPP_Act_2, "NA");
            MppReportDataFields.Add(MPP_ReportDataFields.Conf_Phase_PCH_360_RPP_Act_3, "NA");
        }
    }
}
