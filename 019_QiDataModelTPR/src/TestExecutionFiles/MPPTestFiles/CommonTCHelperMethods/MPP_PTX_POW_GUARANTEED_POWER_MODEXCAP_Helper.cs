/*
 * Checks a transmitter's guaranteed power against what it advertised in its mode capability
 * packets, reported as three result entries. validatesubtest runs TR1, TR2 and TR3 in that order
 * over shared ref locals. TR1 compares the active main mode from the 360 kHz negotiation phase
 * with powerMode and reads the potential load power from the last extended-capabilities packet.
 * TR2 finds the 360 kHz power-transfer phase and its first stabilization flag, then reads PRECT
 * from the next PLA_2 packet. TR3 reuses that phase and flag to find a later flag and its PLA_2
 * PRECT, and both PRECT values are compared with the advertised potential power.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_Helper
    {
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }
        /// <summary>
        /// Only "LPM", "HPM", "NPM" and "CPM" map to an active main mode value, and the match is
        /// case-sensitive.
        /// </summary>
        public string powerMode { get; set; }

        /// <summary>
        /// These labels also act as selectors: ValidateMeasuredPrect picks the measurement type by
        /// comparing its label with prect2String.
        /// </summary>
        private string prect1String = "PRECT1";
        private string prect2String = "PRECT2";

        /// <summary>
        /// The return value stays false. Outcomes reach _testobj through UpdateMainTestRes in the
        /// finally block, which posts all three entries even when a step throws and the exception
        /// is logged.
        /// </summary>
        public bool validatesubtest()
        {
          
            bool result = false;
            
            try
            {
                 QITestResult itest1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify active main mode advertised in the MODECAP data packet matches the power mode preference", 1);
                QITestResult itest2 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + prect1String, 2);
                QITestResult itest3 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Calculate " + prect2String, 3);

                AssersionMsg _1stXCEIdeal = null, _2ndXCEIdeal = null;
                QIMsg ModeXCAPPacket = null;
                // A value of -1 marks "not found"; ValidateMeasuredPrect treats a potential power
                // of -1 as missing and reports INCOMPLETE.
                double MODEXCAPPotentialPower = -1, Prect2 = -1, Prect1 = -1;
                // This is the allowed shortfall below the advertised potential power, in the same
                // unit as the decoded PRECT.
                double tolerance =0.1;
                QIPhaseControl PTphase360 = null;
                QIMsg Plaafr1stXCE = null, Plaafr2stXCE = null;
                try
                {

                    // The order matters: TR2 assigns PTphase360 and _1stXCEIdeal, which TR3 reads,
                    // and TR1's potential power feeds both later steps.
                    TR1ValidateActiveAuxAndMainMode(QiPktData, itest1, ref MODEXCAPPotentialPower, ref ModeXCAPPacket);
                    TR2ValidatePrect1(QiPktData, itest2, ref _1stXCEIdeal, ref Prect1, ref PTphase360, ref MODEXCAPPotentialPower,tolerance, ref ModeXCAPPacket, ref Plaafr1stXCE);
                    TR3ValidatePrect2(QiPktData, itest3, ref _1stXCEIdeal, ref _2ndXCEIdeal, ref Prect2, ref PTphase360, ref MODEXCAPPotentialPower,tolerance, ref ModeXCAPPacket, ref Plaafr2stXCE);
                   
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
                }
                finally
                {
                    
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(_testobj, new List<QITestResult>() { itest1, itest2, itest3 });
                   
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, _testCase.TestCaseEnum.ToString() + " --> ValidateSubTest()" + ex?.ToString());
            }

            return result;
        }

       
      
        /// <summary>
        /// If the negotiation phase is missing, MODEXCAPPotentialPower stays -1, so itest2 and
        /// itest3 can at best end INCOMPLETE.
        /// </summary>
        void TR1ValidateActiveAuxAndMainMode(QIvalidationhelper QiPktData, QITestResult itest1, ref double MODEXCAPPotentialPower, ref QIMsg ModeXCAPPacket)
        {
            // Get Reference 360kHz phase
            QIPhaseControl PT360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type._360KhzNegotiation);
            if (PT360 == null)
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc("TPR unable to find 360kHz negotiation phase sequence");
            }

            else
            {
                
             
                if (VerifyActiveMainMode(powerMode, PT360.qIMsgs,itest1))
                {
                    
                    return;
                }

                // The potential load power field is chosen by the test case, and the packet it
                // came from is handed back through ModeXCAPPacket.
                MODEXCAPPotentialPower = GetPotentialLoadPowfromMODEXCAPPacket(PT360.qIMsgs, out ModeXCAPPacket);

            }
        }

        /// <summary>
        /// Each condition assigns a ref variable as it tests it, so the chain stops at the first
        /// missing piece and leaves later refs at their defaults. PT360 here is the caller's
        /// PTphase360, which TR3 then relies on.
        /// </summary>
        void TR2ValidatePrect1(QIvalidationhelper QiPktData, QITestResult itest2, ref AssersionMsg _1stXCEIdeal, ref double Prect1, ref QIPhaseControl PT360, ref double MODEXCAPPotentialPower, double tolerance, ref QIMsg ModeXCAPPacket,
            ref QIMsg Plaafr1stXCE)
        {

            // Get Reference 360kHz phase
            if ((PT360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type._360KhzPwrTransfer)) == null)
            {
                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                itest2.UpdateTestDesc("TPR unable to find 360kHz Power transfer phase sequence");
            }
             
            else if ((_1stXCEIdeal = VerifyControlStabilization(QiPktData, PT360)) == null)
            {
                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                itest2.UpdateTestDesc("Power control was not stabilized");
            }

            else if ((Prect1 = GetPRectfromPLA2Packet(_1stXCEIdeal, PT360.qIMsgs, out Plaafr1stXCE)) == -1)
            {
                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                itest2.UpdateTestDesc("unable to Record the TPR Prect1 from PLA_2 data packet");
            }
            else
            {
                String PrectString = prect1String;
                ValidateMeasuredPrect(itest2, Prect1, MODEXCAPPotentialPower, tolerance, Plaafr1stXCE, PrectString);
            }
        }

        void TR3ValidatePrect2(QIvalidationhelper QiPktData, QITestResult itest3, ref AssersionMsg _1stXCEIdeal, ref AssersionMsg _2ndXCEIdeal, ref double Prect2, ref QIPhaseControl PT360, ref double MODEXCAPPotentialPower, double tolerance, ref QIMsg ModeXCAPPacket, ref QIMsg Plaafr2stXCE)
        {
            // PT360 is only set by TR2, so a power-transfer phase that TR2 could not find is
            // reported again here.
            if (PT360 == null)
            {
                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                itest3.UpdateTestDesc("TPR unable to find 360kHz Power transfer phase sequence");
            }
           
            else if ((_2ndXCEIdeal = VerifyFinalControlStabilization(QiPktData, _1stXCEIdeal, PT360)) == null)
            {

               
                // When TR2 found no first flag, the null _1stXCEIdeal makes the index comparison
                // in VerifyFinalControlStabilization false for every assertion, so TR3 also ends
                // here. The description is mapped to the phase's first message.
                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, PT360.qIMsgs.FirstOrDefault(), "PTx does not reach stable operating point");
            }

            else if ((Prect2 = GetPRectfromPLA2Packet(_2ndXCEIdeal, PT360.qIMsgs,out Plaafr2stXCE)) == -1)
            {
                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                itest3.UpdateTestDesc("unable to Record the TPR Prect1 from PLA_2 data packet");
            }
            else
            {
                String PrectString = prect2String;
                  ValidateMeasuredPrect(itest3, Prect2, MODEXCAPPotentialPower, tolerance, Plaafr2stXCE, PrectString);
            }
          
        }

        /// <summary>
        /// The check passes when Prect1 ≥ MODEXCAPPotentialPower − tolerance. With 15 advertised
        /// and a tolerance of 0.1 the threshold is 14.9, so 14.95 passes and 14.8 fails.
        /// </summary>
        void ValidateMeasuredPrect(QITestResult itest, double Prect1, double MODEXCAPPotentialPower, double tolerance, QIMsg Plaafr1stXCE, String PrectString)
        {
            if (MODEXCAPPotentialPower != -1)
            {
                if (Prect1 >= MODEXCAPPotentialPower - tolerance)
                    itest.UpdateTestResult(TestResult.PASS);
                else
                    itest.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, Plaafr1stXCE, "The measured " + PrectString + " is " + Prect1 + " W. " + "Limits [ ≥ "+MODEXCAPPotentialPower+"W " + "- " + tolerance+"]");


                MeasurmentType PowerUsedtoChargeBattery = MeasurmentType.PowerUsedtoChargeBattery_Prect1;
                if (PrectString == prect2String)
                    PowerUsedtoChargeBattery = MeasurmentType.PowerUsedtoChargeBattery_Prect2;

                // The measurement is recorded only when a potential power was available, keyed by
                // the PLA_2 packet start time.
                _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(PowerUsedtoChargeBattery, Plaafr1stXCE.dStartTime.ToString(), Prect1, Measurement_Unit.Watt, Measurement_Unit_Prefix.micro));
            }
            else
            {
                itest.UpdateTestDesc("TPR unable to record MODEXCAP[Potential Load Power]");
                itest.UpdateTestResult(TestResult.INCOMPLETE);

            }
        }

        /// <summary>
        /// Returns the first MsgTCompflag assertion that starts after the phase's first message.
        /// First() throws on a phase with no messages, and the caller's catch logs it.
        /// </summary>
        AssersionMsg VerifyControlStabilization(QIvalidationhelper QiPktData, QIPhaseControl PTphase360)
        {
            AssersionMsg Idealwindowxce = null;
            // check PTx reaches stable operating
            Idealwindowxce = QiPktData.FWassersionMsgs.FirstOrDefault(x => x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.msgType == MsgType.MsgTCompflag);
            return Idealwindowxce;
        }

        AssersionMsg VerifyFinalControlStabilization(QIvalidationhelper QiPktData, AssersionMsg _1stXCEIdeal, QIPhaseControl PTphase360)
        {
            AssersionMsg ideal2ndWinDowXce = null;
            // FindLast picks the latest qualifying flag whose message index is above the first
            // flag's, not the next such flag. With no first flag, the lifted comparison is false
            // and null is returned.
            ideal2ndWinDowXce = QiPktData.FWassersionMsgs.FindLast(x => x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.iMsgInd > _1stXCEIdeal?.iMsgInd &&  x.msgType == MsgType.MsgTCompflag);
            return ideal2ndWinDowXce;

        }

        double GetPRectfromPLA2Packet(AssersionMsg XCEIDeal, List<QIMsg> PTphaseMsgs, out QIMsg PLAAftrXCEIdeal)
        {
            double PrectValue = -1;

            // Only the first PLA_2 packet after the flag counts. Callers check the flag for null
            // before calling, and a return of -1 signals that no packet was found.
            PLAAftrXCEIdeal = PTphaseMsgs.FirstOrDefault(x => x.dStartTime > XCEIDeal.dStartTime && x.msgType == MsgType.Power_Loss_Accounting_2);
            if (PLAAftrXCEIdeal != null)
                PrectValue = PLAAftrXCEIdeal.iMsgElements.GetMsgElement(MsgDecodedEnum.PRECT).DecodedVal;

            return PrectValue;

        }
        double GetPotentialLoadPowfromMODEXCAPPacket(List<QIMsg> Neg360phaseMsgs, out QIMsg MODEXCAP)
        {
            double PotentialPowerValue = -1;

            // If several extended-capabilities packets were sent in the negotiation phase, the
            // last one is used.
            MODEXCAP = Neg360phaseMsgs.FindLast(x => x.msgType == MsgType.Power_Mode_Extended_Capabilities);
            if(MODEXCAP !=null)
            {
                MsgDecodedEnum enumval = GetEnumforPotentialPow(_testCase.TestCaseEnum);
                PotentialPowerValue = MODEXCAP.iMsgElements.GetMsgElement(enumval).DecodedVal;

            }


            return PotentialPowerValue;
        }

       bool VerifyActiveMainMode(string powerMode, List<QIMsg> Neg360phaseMsgs, QITestResult itest1)
        {
            bool result = false;
            string matchStr = "";
            double activeMainModedecodedVal = -1;
            
            // Here the local named ModeXCAPPacket holds the first Power_Mode_Capabilities message,
            // not the extended one.
            QIMsg ModeXCAPPacket = Neg360phaseMsgs.Find(s => s.msgType == MsgType.Power_Mode_Capabilities);
            

            if (ModeXCAPPacket != null)
            {
                double ActivemainmodedecodVal = ModeXCAPPacket.iMsgElements.GetMsgElement(MsgDecodedEnum.Active_Main_Mode).DecodedVal;

                // This is an exact comparison with the mapped number; for example, powerMode "HPM"
                // needs 3. An unrecognised mode maps to -1.
                if (ActivemainmodedecodVal == getActiveMainModedecodedVal(powerMode))
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    matchStr = "matches";
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    matchStr = "does not match";
                }
               ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ModeXCAPPacket, "The active main mode advertised in the MODECAP data packet in the 360 kHz negotiation phase " + matchStr + " the Power Mode preference");
            }
            else
            {

                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc("TPR unable to receive power mode capabilities packet in 360 kHz negotiation phase");

            }

            return result;
        } 
        MsgDecodedEnum GetEnumforPotentialPow(ComplianceTestEnum TestCaseEnum)
        {
            // Test cases outside the eight listed keep MsgDecodedEnum.Maximum as the field to
            // read.
            MsgDecodedEnum enumVal = MsgDecodedEnum.Maximum;
          switch(TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_EPP_MAXIMIZEDCAP_NPM:
                case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_NONEPP_MAXIMIZEDCAP_NPM:
                    enumVal = MsgDecodedEnum.Potential_Load_Power_for_NPM;
                    break;

                case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_EPP_MAXIMIZEDCAP_LPM:
                case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_NONEPP_MAXIMIZEDCAP_LPM:
                    enumVal = MsgDecodedEnum.Potential_Load_Power_for_LPM;
                    break;
                case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_EPP_MINIMIZEDCAP_HPM:
                case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_NONEPP_MINIMIZEDCAP_HPM:
                    enumVal = MsgDecodedEnum.Potential_Load_Power_for_HPM;
                    break;
                case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_EPP_MINIMIZEDCAP_CPM:
                case ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_NONEPP_MINIMIZEDCAP_CPM:
                    enumVal = MsgDecodedEnum.Potential_Load_Power_for_CPM;
                    break;

            }

            return enumVal;
        }

        /// <summary>
        /// LPM gives 2, HPM 3, NPM 1 and CPM 0; any other string, including null, yields -1.
        /// </summary>
        double getActiveMainModedecodedVal(string powermde)
        {
            double decodedVal = -1;

            switch (powermde)
            {
                case "LPM":

                    decodedVal = 2;
                    break;
                case "HPM":

                    decodedVal = 3;
                    break;
                case "NPM":

                    decodedVal = 1;
                    break;
                case "CPM":

                    decodedVal = 0;
                    break;
            }
            return decodedVal;
        }
        /// <summary>
        /// Returns false only for the two MAXIMIZEDCAP_NPM test cases and true for every other.
        /// </summary>
        bool IsAuxCheckReq(ComplianceTestEnum testCaseEnum)
        {
            bool result = true;
            if (testCaseEnum == ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_EPP_MAXIMIZEDCAP_NPM ||
                testCaseEnum == ComplianceTestEnum.MPP_PTX_POW_GUARANTEED_POWER_NONEPP_MAXIMIZEDCAP_NPM)
            { result = false; }

            return result;
        }
    }
}
