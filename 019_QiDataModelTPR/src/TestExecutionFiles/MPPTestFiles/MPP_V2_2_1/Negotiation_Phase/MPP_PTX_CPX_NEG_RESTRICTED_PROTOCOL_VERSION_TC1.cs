/*
 * Runs and validates a restricted protocol-version negotiation test on the MPP 25W tester, with
 * ten test-case enums sharing one class. ExecuteTestcase picks a major and minor version for the
 * current enum through GetProtocolVersion and packs them into one payload byte for the SRQ
 * version-selection request. It then drives the tester through coil placement and stores the
 * captured messages as one QIvalidationhelper. ValidateTest hands the first stored helper to
 * ValidateSubTest, which routes TC2 and TC3 to the two-check validateTestCase_2 and the other
 * cases to the seven-check validateTestCase_1, both using a PROTOCOL_VERSION_Helper built on the
 * same captured data.
 */
using AppFrameWork;
using JSONMapperEngine;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.NegPhaseHelper;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {


        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        /// <summary>
        /// Starts the service for this test id and stops it at the end even when the test is not
        /// selected, so start and stop stay paired; the return is always false, and the outcome
        /// lives only in the helper added to qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // An unselected test drives nothing and adds no helper, so ValidateTest falls to its
            // INCOMPLETE branch if the list holds none.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                bool newVersionSelection = true;

                CoilType coil = CoilType.SPC03W;
                int majorVersion;
                int MinorVersion;

                // The version must be chosen before the payload setup below, because pkt1_byte3 is
                // built from it.
                GetProtocolVersion(out majorVersion, out MinorVersion);

                //Send a dummy coil valid Action
                ObjComm.startTestCase_MPP_25W(16, coil, MPP_TestCase_Phase_25W.MPP_PTX_CPX_NEG_WITH_RESTRICTED_BLOCK);
                ObjComm.Pol_UserInteractions(TestAction.ACTION_2, CoilType.PMA_PRU);

                // Packs the version into one byte, with major in the upper four bits and minor in
                // the lower four, each masked to four bits: TC1 (2, 2) gives 0x22 = 34, TC7 (3, 0)
                // gives 0x30 = 48, and a TC9 draw of (15, 15) gives 0xFF = 255; a value above 15
                // would lose its high bits to the mask.
                int pkt1_byte3 = (majorVersion & 0x0F) << 4 | (MinorVersion & 0x0F);

                // The payload is set before the placement prompt and the message wait below, so it
                // is already configured for the messages that wait captures.
                ObjComm.objTester.ObjTesterAPI.ConfigureSRQVersionSelectionPayload(newVersionSelection, pkt1_byte3);

                ObjComm._25wCTSPlaceCoilPTX_Popup(coil);

                // Runs before Getupdatedmsgs so the wait against ObjComm.iFWmsupdateCount has
                // finished before the updated messages are read.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);


                // All captured messages go into one helper tagged STEST_1 with the placed coil;
                // ValidateTest reads only the first helper in the list.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.STEST_1, coil));
                newVersionSelection = false;
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bRetVal;
        }

        /// <summary>
        /// Validates only the first stored helper and then writes back the TestResult that
        /// ValidateSubTest left on the result object; with no helper the result becomes INCOMPLETE
        /// with a rerun hint. The return is always false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers.ElementAt(0));

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.");
            }

            return bRetVal;
        }

        /// <summary>
        /// Builds one PROTOCOL_VERSION_Helper sharing ObjComm and the captured data, then
        /// dispatches on the current test enum: TC1 and TC4 to TC10 get the full seven checks,
        /// while TC2 and TC3 get only the SRQ/verSel and SRQ/en response checks. Any other enum
        /// adds no results, and the return is always false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            PROTOCOL_VERSION_Helper Prot_helper = new PROTOCOL_VERSION_Helper() { ObjComm = this.ObjComm,  QiPktData = QiPktData };


            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC1_V2_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC4_V2_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC5_V2_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC6_V2_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC7_V2_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC8_V2_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC9_V2_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC10_V2_1:
                    {
                        validateTestCase_1(testobj, QiPktData, Prot_helper, testCase.TestCaseEnum);
                    }
                    break;

                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC2_V2_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC3_V2_1:
                    {
                        validateTestCase_2(testobj, QiPktData, Prot_helper, testCase.TestCaseEnum);
                    }
                    break;

            }

            return false;
        }

        /// <summary>
        /// Runs seven checks in order against the negotiation phase found in the captured control
        /// data. The PRx values message returned by the ramp check feeds the Prect_1 check, and the
        /// same phase is reused for the Prect_2 and SRQ/pla checks. An exception stops the
        /// remaining checks and is only logged; the finally block still adds the results, with
        /// checks not reached left as they were constructed.
        /// </summary>
        public void validateTestCase_1(QITestResult testobj, QIvalidationhelper QiPktData, PROTOCOL_VERSION_Helper Prot_helper, ComplianceTestEnum TestcaseEnum)
        {
            QITestResult t1_360Nego = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 360kHz negotiation phase", TEST_1);
            QITestResult t2_SRQ_En = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds all SRQ/en", TEST_2);
            QITestResult t3_TPR_Ramp_to_PRect1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR ramp up to Prect_1", TEST_3);
            QITestResult t4_Prt1_In_limit = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prect_1", TEST_4);
            QITestResult t5_Prt2_In_limit = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prect_2", TEST_5);
            QITestResult t6_SRQ_PLA_Id_ACK = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds ACK to SRQ/pla[PLA_ID= 2]", TEST_6);
            QITestResult t7_SRQ_PLA_Id_Nak = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds NAK to SRQ/pla[PLA_ID= 0]", TEST_7);

            // Stays false if an exception is thrown before the negotiation check returns, in which
            // case all seven results are reported.
            bool test1Result = false;
            try
            {

                //Get Nego phase for 360 KHz
                QIPhaseControl Re_360NegoPhase = ObjComm.obj_MPPhelper.getPhaseWithExpectedMssg(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.FW2, MsgDecodedEnum._25W_SRQ_VERSION_SELECTION, 167);
                // test1Result is true only when the PTx NAKs SRQ/en, and that decides how much
                // gets reported.
                test1Result = Prot_helper.verify360NegCompletedSuccessfully(Re_360NegoPhase, t1_360Nego);

                //Verify ACK/NAK for SRQ En is received
                Prot_helper.verifyExpectedResponseForAllExpectedPacket(QiPktData.qIMsgs, t2_SRQ_En, MsgType.FW2, MsgDecodedEnum._25W_SRQ_VERSION_SELECTION, 0, new List<MsgType> { MsgType.SRQ_Control_ACK });


                // The ramp check returns the message holding the PRx values, which is the input
                // for the Prect_1 limit check on the next line.
                QIMsg qiMsg_PRx_Values = Prot_helper.verify_TPR_Ramp_To_PRect_1(QiPktData, t3_TPR_Ramp_to_PRect1);

                Prot_helper.verify_PRect1_In_Limit(qiMsg_PRx_Values, t4_Prt1_In_limit,testCase);

                Prot_helper.verify_PRect2_In_Limit(QiPktData, t5_Prt2_In_limit, Re_360NegoPhase,testCase);

                Prot_helper.verify_SRQ_PLA_ID_Response(QiPktData, t6_SRQ_PLA_Id_ACK, t7_SRQ_PLA_Id_Nak, Re_360NegoPhase);
            }
            catch (Exception err)
            {
                // Logs the method name joined with the whole exception text; the results are still
                // added in finally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + err);
            }
            finally
            {
                //if the PTx NAKed SRQ/en then only the negotiation result is reported
                if (test1Result == true)
                    testobj.AddTest(new List<QITestResult> { t1_360Nego }, true);
                else
                    testobj.AddTest(new List<QITestResult> { t1_360Nego, t2_SRQ_En, t3_TPR_Ramp_to_PRect1, t4_Prt1_In_limit, t5_Prt2_In_limit, t6_SRQ_PLA_Id_ACK, t7_SRQ_PLA_Id_Nak }, true);
            }
          
        }
        /// <summary>
        /// Maps the current test enum to an expected version as a major value with a comparison
        /// plus a minor value with a comparison. TC2 and TC3 expect major equal to 2 and minor less
        /// than 2, every other listed case expects major equal to 2 and minor greater than 2, and
        /// any unlisted enum gets 0 with EqualTo for both parts.
        /// </summary>
        public Version_selection_Data getMajorAndMinorVersionDetail(ComplianceTestEnum TestcaseEnum) 
        {
            Version_selection_Data version_selection_data =null;

            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC1_V2_1:
                    version_selection_data = new Version_selection_Data(2,ComparisonType.EqualTo,2, ComparisonType.GreaterThan); //Major Version ==2 and minor Version > 2
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC2_V2_1:
                    version_selection_data = new Version_selection_Data(2, ComparisonType.EqualTo, 2, ComparisonType.LessthanTo);//Major Version ==2 and minor Version < 2
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC3_V2_1:
                    version_selection_data = new Version_selection_Data(2, ComparisonType.EqualTo, 2, ComparisonType.LessthanTo);//Major Version ==2 and minor Version < 2
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC4_V2_1:
                    version_selection_data = new Version_selection_Data(2, ComparisonType.EqualTo, 2, ComparisonType.GreaterThan);//Major Version ==2 and minor Version >2
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC5_V2_1:
                    version_selection_data = new Version_selection_Data(2, ComparisonType.EqualTo, 2, ComparisonType.GreaterThan);//Major Version ==2 and minor Version > 2
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC6_V2_1:
                    version_selection_data = new Version_selection_Data(2, ComparisonType.EqualTo, 2, ComparisonType.GreaterThan);//Major Version ==2 and minor Version >2
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC7_V2_1:
                    version_selection_data = new Version_selection_Data(2, ComparisonType.EqualTo, 2, ComparisonType.GreaterThan);//Major Version ==2 and minor Version > 2
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC8_V2_1:
                    version_selection_data = new Version_selection_Data(2, ComparisonType.EqualTo, 2, ComparisonType.GreaterThan);//Major Version ==2 and minor Version > 2
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC9_V2_1:
                    version_selection_data = new Version_selection_Data(2, ComparisonType.EqualTo, 2, ComparisonType.GreaterThan);//Major Version ==2 and minor Version >2
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC10_V2_1:
                    version_selection_data = new Version_selection_Data(2, ComparisonType.EqualTo, 2, ComparisonType.GreaterThan);//Major Version ==2 and minor Version >2
                    break;
                default:
                    version_selection_data = new Version_selection_Data(0, ComparisonType.EqualTo, 0, ComparisonType.EqualTo);
                    break;
            }

            return version_selection_data;
        }

        /// <summary>
        /// Checks only the two SRQ responses for TC2 and TC3, whose sent minor versions are 1 and
        /// 0. The version-selection request with value 167 must get a NAK or an ND, and the same
        /// decoded message type with value 0 (the SRQ/en check) must get a NAK. Both searches run
        /// over all captured messages in QiPktData.qIMsgs, and both results are added in finally
        /// even if an exception cuts the checks short.
        /// </summary>
        public void validateTestCase_2(QITestResult testobj, QIvalidationhelper QiPktData, PROTOCOL_VERSION_Helper Prot_helper, ComplianceTestEnum TestcaseEnum)
        {
            QITestResult t2_SRQ_Sel = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds to SRQ/verSel", TEST_2);
            QITestResult t3_SRQ_En= new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds to SRQ/en",TEST_3);
            try
            {
                //Get Nego phase where SRQ/Version Selection is received
                QIPhaseControl Re_360NegoPhase = ObjComm.obj_MPPhelper.getPhaseWithExpectedMssg(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.FW2, MsgDecodedEnum._25W_SRQ_VERSION_SELECTION, 167);
                //Verify Expected response for SRQ/verSel  is received
                Prot_helper.verifyExpectedResponseForExpectedPacket(QiPktData.qIMsgs, t2_SRQ_Sel, MsgType.FW2, MsgDecodedEnum._25W_SRQ_VERSION_SELECTION, 167,
                    new List<MsgType> { MsgType.SRQ_Control_NAK, MsgType.SRQ_Control_ND }, "SRQ/verSel");

                //Verify Expected NAK for SRQ/En  is received
                Prot_helper.verifyExpectedResponseForExpectedPacket(QiPktData.qIMsgs, t3_SRQ_En, MsgType.FW2, MsgDecodedEnum._25W_SRQ_VERSION_SELECTION, 0,
                     new List<MsgType> { MsgType.SRQ_Control_NAK }, "SRQ/en");
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + err);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { t2_SRQ_Sel,t3_SRQ_En }, true);
            }
        }

        /// <summary>
        /// Sets the version sent in the SRQ version-selection payload for the current enum. TC1 to
        /// TC8 use fixed pairs, covering minor 0 to 5 under major 2 and minor 0 and 1 under major
        /// 3. TC9 and TC10 draw each part from 2 to 15 inclusive using
        /// FWAppObj.FWHost.randomWithSeed. Unlisted enums get 0 and 0, so the -1 starting values
        /// are always overwritten by the switch.
        /// </summary>
        private void GetProtocolVersion(out int MajorVersion, out int MinorVersion)
        {
            MajorVersion = -1;
            MinorVersion = -1;

            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC1_V2_1:
                    MajorVersion = 2;
                    MinorVersion = 2;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC2_V2_1:
                    MajorVersion = 2;
                    MinorVersion = 1;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC3_V2_1:
                    MajorVersion = 2;
                    MinorVersion = 0;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC4_V2_1:
                    MajorVersion = 2;
                    MinorVersion = 3;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC5_V2_1:
                    MajorVersion = 2;
                    MinorVersion = 4;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC6_V2_1:
                    MajorVersion = 2;
                    MinorVersion = 5;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC7_V2_1:
                    MajorVersion = 3;
                    MinorVersion = 0;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC8_V2_1:
                    MajorVersion = 3;
                    MinorVersion = 1;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC9_V2_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_RESTRICTED_PROTOCOL_VERSION_TC10_V2_1:
                    // Major is drawn first, then minor, from the same Random; for example a draw
                    // of 3 and 14 packs to 0x3E = 62.
                    MajorVersion = this.randomValue(FWAppObj.FWHost.randomWithSeed, 2, 15);
                    MinorVersion = this.randomValue(FWAppObj.FWHost.randomWithSeed, 2, 15);
                    break;
                default:
                    MajorVersion = 0;
                    MinorVersion = 0;
                    break;
            }
        }

        //generate random numbers between a range
        private ushort randomValue(Random random, ushort rangeFrom, ushort rangeTo)
        {
            // Random.Next excludes its upper bound, so adding 1 makes rangeTo reachable: (2, 15)
            // calls Next(2, 16) and yields 2 through 15. rangeTo + 1 is computed as an int, so a
            // rangeTo of 65535 does not wrap.
            return (ushort)random.Next(rangeFrom, rangeTo + 1);
        }
    }
}
