/*
 * Runs a negotiation-phase protocol version test and validates the PTx responses. ExecuteTestcase
 * picks a major/minor version from the test enum, packs it into the SRQ version-selection payload,
 * drives the tester with coil CoilID_15 and stores the captured messages in qIvalidationhelpers.
 * ValidateTest reads that list, so it must run after ExecuteTestcase. ValidateSubTest sends TC1_1
 * and TC1_4 to TC1_10 to validateTestCase_1 (negotiation, power and SRQ/pla checks) and TC1_2 and
 * TC1_3 to validateTestCase_2 (SRQ/verSel and SRQ/en responses after version selection). Both
 * checkers add their step results inside finally blocks, so steps are recorded even when a check
 * throws.
 */
using System.Drawing.Text;
using System.Linq;
using AppFrameWork;
using Microsoft.AspNetCore.Http.Features.Authentication;
using System.Collections.Generic;
using System;
using System.Reflection;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.NegPhaseHelper;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Negotiation_Phase
{
    //Protocol version compliance phase//
    public class MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Passed as true to ConfigureSRQVersionSelectionPayload and cleared afterwards;
                // the body runs only once per call.
                bool isFirstIteration = true;
                var coiltype = CoilType.CoilID_15;
                int Majorversion;
                int Minorversion;
                // Must run before the payload is built, because versiondata is derived from these
                // two values.
                GetProtocolVersion(out Majorversion, out Minorversion);

                ObjComm.startTestCase_MPP_25W(17, coiltype, MPP_TestCase_Phase_25W.PTx_Version_Selection_Phase, true, true,null,0,0,false,true, -1, false);

                ObjComm.Pol_UserInteractions(TestAction.NFC_Tag, CoilType.CoilID_1, true, true, false);

                // Major goes in the high nibble and minor in the low nibble. For example, 2.2
                // gives (2<<4)|2 = 0x22 = 34, and 3.1 gives 0x31 = 49. The masks keep 4 bits each,
                // which is why the random range in GetProtocolVersion stops at 15.
                int versiondata = ((Majorversion & 0x0F) << 4) | (Minorversion & 0x0F);
                ObjComm.objTester.ObjTesterAPI.ConfigureSRQVersionSelectionPayload(isFirstIteration, versiondata);

                // The version payload is already configured by the time the coil-placement popup
                // is shown.
                ObjComm._25wCTSPlaceCoilPTX_Popup(coiltype);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype));
                isFirstIteration = false;
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return flag;
        }

        public override bool ValidateTest()
        {
            bool flag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_NORMAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return flag;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            // Gives the helper the communication object and this run's captured packets; both
            // checkers use it for every verification call.
            PROTOCOL_VERSION_Helper PROTOCOL_VERSION_Helper_Data = new PROTOCOL_VERSION_Helper
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData,
            };


            // An enum outside these ten cases adds no sub-results; the method returns false in
            // every case.
            switch (this.testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_1:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_4:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_5:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_6:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_7:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_8:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_9:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_10:
                    validateTestCase_1(testobj, QiPktData, PROTOCOL_VERSION_Helper_Data, this.testCase.TestCaseEnum);
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_2:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_3:
                    validateTestCase_2(testobj, QiPktData, PROTOCOL_VERSION_Helper_Data, this.testCase.TestCaseEnum);
                    break;
            }

            return false;
        }
        public void validateTestCase_1(QITestResult testobj, QIvalidationhelper QiPktData, PROTOCOL_VERSION_Helper Prot_helper, ComplianceTestEnum TestcaseEnum)
        {
            // Seven step results numbered 1 to 7. They are created before the try, so the finally
            // block can report them even if a check throws.
            QITestResult negPhaseCompletedSuccefully = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify 360kHz negotiation phase", 1);
            QITestResult PTx_DUT_responds_allSRQEN = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds all SRQ/en", 2);
            QITestResult verifyTPRRampUpToPrect1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR ramp up to Prect_1", 3);
            QITestResult verifyPrect1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Prect_1", 4);
            QITestResult verifyPrect2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Prect_2", 5);
            QITestResult verifySRQPLA_IDResponse_ACK = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds ACK to SRQ/pla[PLA_ID= 2]", 6);
            QITestResult verifyPRC1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds NAK to SRQ/pla[PLA_ID= 0]", 7);

            bool negPhaseCompletedSuccesfullybool = false;
            try
            {
                // The same REQ_ACK lookup for a received SSQ with 167.0 is repeated in
                // validateTestCase_2. This phase is passed to the negotiation, Prect_2 and SRQ/pla
                // checks.
                QIPhaseControl xQIPhase = this.ObjComm.obj_MPPhelper.getPhaseWithExpectedMssg(QiPktData.QIPhaseControl, Phase_Type.REQ_ACK, MsgType.SSQ, MsgDecodedEnum.Receive, 167.0);

                negPhaseCompletedSuccesfullybool = Prot_helper.verify360NegCompletedSuccessfully(xQIPhase, negPhaseCompletedSuccefully);
                Prot_helper.verifyExpectedResponseForAllExpectedPacket(QiPktData.qIMsgs, PTx_DUT_responds_allSRQEN, MsgType.SSQ, MsgDecodedEnum.Receive, 0, new List<MsgType> { MsgType.SRQ_en });
                // The message returned for the ramp-up step is the input to the Prect_1 limit
                // check on the next line, so these two calls must stay in this order.
                QIMsg xQIMsg = Prot_helper.verify_TPR_Ramp_To_PRect_1(QiPktData, verifyTPRRampUpToPrect1);
                Prot_helper.verify_PRect1_In_Limit(xQIMsg, verifyPrect1, this.testCase);
                Prot_helper.verify_PRect2_In_Limit(QiPktData, verifyPrect2, xQIPhase, this.testCase);
                // A single call fills two steps: the ACK step for SRQ/pla and the NAK step.
                Prot_helper.verify_SRQ_PLA_ID_Response(QiPktData, verifySRQPLA_IDResponse_ACK, verifyPRC1, xQIPhase);

            }
            catch (Exception ex)
            {
                // Logs the method name with the exception. Steps that had not run keep whatever
                // state they were created with, and are still reported by the finally block.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // The helper returns true only when the PTx NAKs SRQ/en; then only step 1 is
                // reported. Otherwise all seven steps are reported, including any that never ran
                // because of an exception.
                if (negPhaseCompletedSuccesfullybool)
                {
                    testobj.AddTest(new List<QITestResult> { negPhaseCompletedSuccefully }, true);
                }
                else
                {
                    testobj.AddTest(new List<QITestResult> { negPhaseCompletedSuccefully, PTx_DUT_responds_allSRQEN, verifyTPRRampUpToPrect1, verifyPrect1, verifyPrect2, verifySRQPLA_IDResponse_ACK, verifyPRC1 }, true);
                }

            }



        }
            public void validateTestCase_2(QITestResult testobj, QIvalidationhelper QiPktData, PROTOCOL_VERSION_Helper Prot_helper, ComplianceTestEnum TestcaseEnum)
            {
                // Numbering starts at 2, so these results become steps 2 and 3 of the test.
                const int TestStepIndex = 2;
                QITestResult TestObj_1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds to SRQ/verSel", TestStepIndex);
                QITestResult TestObj_2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT responds to SRQ/en", TestStepIndex+1);
                try
                {
                    // Looks up the VERSION_SELECTION phase, passing End_Power_Transfer as the
                    // message type; a null result leaves expectedQIMsg empty.
                    QIPhaseControl xQIPhase_VerSelPh = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.VERSION_SELECTION, 0, 0, MsgType.End_Power_Transfer, 0);
                    List<QIMsg> expectedQIMsg = new List<QIMsg>();
                    if (xQIPhase_VerSelPh != null)
                    {
                        // Searches for a LOW_POWER phase with SRQ_R2, starting from the
                        // version-selection phase's index, so only a phase at or after it is used.
                        QIPhaseControl qIPhase_PT_360 = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.LOW_POWER, xQIPhase_VerSelPh.index, 0, MsgType.SRQ_R2, 0);
                        // When both lookups succeed, the checked messages are all those at or
                        // after the first message of that phase. First() throws on a phase with no
                        // messages, and the catch below logs it.
                        if (qIPhase_PT_360 != null)
                            expectedQIMsg = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= qIPhase_PT_360.qIMsgs.First().iMsgInd);
                    }
                    QIPhaseControl xQIPhase = this.ObjComm.obj_MPPhelper.getPhaseWithExpectedMssg(QiPktData.QIPhaseControl, Phase_Type.REQ_ACK, MsgType.SSQ, MsgDecodedEnum.Receive, 167.0);
                    // SRQ_verSel and SRQ_prc_dac are both accepted as requests for this step; the
                    // SRQ/en step next uses 0 in place of 167.
                    Prot_helper.verifyExpectedResponseForExpectedPacket(expectedQIMsg, TestObj_1, MsgType.SSQ, MsgDecodedEnum.Receive, 167, new List<MsgType> { MsgType.SRQ_verSel, MsgType.SRQ_prc_dac }, "SRQ/verSel");
                    Prot_helper.verifyExpectedResponseForExpectedPacket(expectedQIMsg, TestObj_2, MsgType.SSQ, MsgDecodedEnum.Receive, 0, new List<MsgType> { MsgType.SRQ_en }, "SRQ/en");
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, MethodBase.GetCurrentMethod().Name + ex);
                }
                finally
                {
                    // Both steps are added whether the checks completed or threw.
                    testobj.AddTest(new List<QITestResult> { TestObj_1, TestObj_2 }, true);
                }



            }

        /// <summary>
        /// Maps each test enum to a Version_selection_Data. TC1_2 and TC1_3 use LessThan_Equal_To
        /// and the rest use GreaterThan_Equal_To. An enum not listed returns null.
        /// </summary>
        public Version_selection_Data getMajorAndMinorVersionDetail(ComplianceTestEnum TestcaseEnum)
        {
            Version_selection_Data obj = null;
            switch (this.testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_1:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.GreaterThan_Equal_To);
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_2:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.LessThan_Equal_To);
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_3:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.LessThan_Equal_To);
                    break;

                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_4:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.GreaterThan_Equal_To);
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_5:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.GreaterThan_Equal_To);
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_6:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.GreaterThan_Equal_To);
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_7:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.GreaterThan_Equal_To);
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_8:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.GreaterThan_Equal_To);
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_9:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.GreaterThan_Equal_To);
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_10:
                    obj = new Version_selection_Data(2, ComparisonType.Inequality, 2, ComparisonType.GreaterThan_Equal_To);
                    break;
            }
            return obj;
        }

        /// <summary>
        /// Version table: TC1_1 to TC1_3 give 2.2, 2.1 and 2.0; TC1_4 to TC1_6 give 2.3, 2.4 and
        /// 2.5; TC1_7 and TC1_8 give 3.0 and 3.1; TC1_9 and TC1_10 are random. The initial -1
        /// values never survive, because the default branch sets 0.0.
        /// </summary>
        private void GetProtocolVersion(out int MajorVersion, out int MinorVersion)
        {
            MajorVersion = -1;
            MinorVersion = -1;
            switch (this.testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_1:
                    MajorVersion = 2;
                    MinorVersion = 2;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_2:
                    MajorVersion = 2;
                    MinorVersion = 1;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_3:
                    MajorVersion = 2;
                    MinorVersion = 0;
                    break;

                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_4:
                    MajorVersion = 2;
                    MinorVersion = 3;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_5:
                    MajorVersion = 2;
                    MinorVersion = 4;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_6:
                    MajorVersion = 2;
                    MinorVersion = 5;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_7:
                    MajorVersion = 3;
                    MinorVersion = 0;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_8:
                    MajorVersion = 3;
                    MinorVersion = 1;
                    break;
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_9:
                case ComplianceTestEnum.MPP_PTX_CPX_NEG_PROTOCOL_VERSION_TC1_10:
                    // Both values come from the host's shared seeded generator and each lies in 2
                    // to 15 inclusive.
                    MajorVersion = randomValue(FWAppObj.FWHost.randomWithSeed, 2, 15);
                    MinorVersion = randomValue(FWAppObj.FWHost.randomWithSeed, 2, 15);
                    break;
                default:
                    MajorVersion = 0;
                    MinorVersion = 0;
                    break;
            }
        }

        private ushort randomValue(Random random, ushort rangeFrom, ushort rangeTo)
        {
            // Random.Next excludes its upper bound, hence the +1: (2, 15) calls Next(2, 16) and
            // yields 2 to 15. The addition is done in int, so rangeTo = 65535 does not wrap.
            return (ushort)random.Next(rangeFrom, rangeTo + 1);
        }
    }
}
