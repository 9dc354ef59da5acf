using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.MPP_Development.MPPTestCases.Other_MPP_Test;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Other_MPP_Tests;
using QiDataResultsModel;
using SQLiteORM;
using SQLiteORM.C3Models;
using Xunit;

namespace Tests.QiDataModelTPR
{
    [Collection("FWHost")]
    public class MppNegotiationTestCaseTests
    {
        public MppNegotiationTestCaseTests()
        {
            // The test cases and their helpers read the shared host state, made for the running host's mode.
            if (FWAppObj.FWHost == null)
            {
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
        }

        // The negotiation phase after the 128kHz power transfer is found whatever packets it holds,
        // so the packet injected there is checked.
        [Fact]
        public void DsrPropFindsTheNegotiationPhaseAfterPowerTransfer()
        {
            QIvalidationhelper capture = Capture(
                Phase(Phase_Type.START_TP, Packet(MsgType.End_Power_Transfer)),
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType._128KPT_PROP_SEL), Packet(MsgType.ND, MsgCategory.RESPONSE)));

            QITestResult result = Validate(typeof(MPP_PTX_CPX_MISC_DSR_PROP), ComplianceTestEnum.MPP_PTX_CPX_MISC_DSR_PROP, "MPP_PTX_CPX_MISC_DSR_PROP", capture);

            Assert.Contains(result.TestList, t => t.TestName == "MPP_PTX_CPX_MISC_DSR_PROP: Verify Prop packet - _128KPT_PROP_SEL in Negotiation phase");
        }

        // The transmitter answers the proprietary packet injected in negotiation with ND, the
        // expected answer, so the negotiation check passes.
        [Theory]
        [InlineData(typeof(MPP_PTX_CPX_MISC_DSR_PROP), ComplianceTestEnum.MPP_PTX_CPX_MISC_DSR_PROP, Phase_Type.START_TP, MsgType.End_Power_Transfer, MsgType._128KPT_PROP_SEL)]
        [InlineData(typeof(TD_1_10_7_3_MPP_PTX_CPX_MISC_DSR_PROP), ComplianceTestEnum.TD_1_10_7_3_MPP_PTX_CPX_MISC_DSR_PROP, Phase_Type.Power_transfer_Phase, MsgType.Power_Transfer, MsgType.Extended_Configuration_ID_Packet)]
        public void DsrPropPassesAnNdAnswerInNegotiation(Type testClass, ComplianceTestEnum test, Phase_Type powerPhase, MsgType powerPacket, MsgType prop)
        {
            QIvalidationhelper capture = Capture(
                Phase(powerPhase, Packet(powerPacket)),
                Phase(Phase_Type.Negotiation_phase, Packet(MsgType.Configuration), Packet(prop), Packet(MsgType.ND, MsgCategory.RESPONSE)));

            QITestResult result = Validate(testClass, test, "TD_1_10_7_3", capture);

            QITestResult negotiation = result.TestList.Find(t => t.TestName == "TD_1_10_7_3: Verify Prop packet - " + prop + " in Negotiation phase");
            Assert.NotNull(negotiation);
            Assert.Equal(TestResult.PASS, negotiation.TestResult);
        }

        /// <summary>A capture already split into phases, as the validation gets it.</summary>
        private static QIvalidationhelper Capture(params QIPhaseControl[] phases)
        {
            QIvalidationhelper capture = new QIvalidationhelper(new List<iMsg>());
            int packetIndex = 0;
            for (int i = 0; i < phases.Length; i++)
            {
                phases[i].index = i;
                phases[i].qIMsgs.ForEach(x => x.iMsgInd = packetIndex++);
            }
            capture.QIPhaseControl.AddRange(phases);
            return capture;
        }

        private static QIPhaseControl Phase(Phase_Type type, params QIMsg[] packets)
        {
            QIPhaseControl phase = new QIPhaseControl { PhaseType = type };
            phase.qIMsgs.AddRange(packets);
            return phase;
        }

        private static QIMsg Packet(MsgType type, MsgCategory category = MsgCategory.RPP)
        {
            return new QIMsg { msgType = type, msgCategory = category, iMsgElements = new List<QIMsgElement>() };
        }

        /// <summary>
        /// Runs the sub-test validation on the capture as the MPP mode runs it: its catalogue row of
        /// the test (sub-test 0, which picks the injected packet type) stands in for this host's
        /// catalogue, which holds no MPP tests.
        /// </summary>
        private static QITestResult Validate(Type testClass, ComplianceTestEnum test, string testId, QIvalidationhelper capture)
        {
            Dictionary<string, Dictionary<CTS_Version, QiTestCaseModel>> catalogue = AppController.DatabaseQueriedData.GetCustomCompleteTestCasesDetails();
            catalogue.TryGetValue(test.ToString(), out Dictionary<CTS_Version, QiTestCaseModel> previousRows);
            object previousMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TC_MOI_Certification);
            catalogue[test.ToString()] = new Dictionary<CTS_Version, QiTestCaseModel> { { CTS_Version.MPP, new QiTestCaseModel { TEST_NAME = test.ToString(), CTS_VERSION = CTS_Version.MPP, SUBTESTCASE_ID = "0" } } };
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TC_MOI_Certification, QIAppMode.MPP);
            try
            {
                object testcase = Activator.CreateInstance(testClass);
                testClass.GetProperty("testCase").SetValue(testcase, new TestCaseDetails
                {
                    m_TestCaseEnum = test,
                    m_TestDetailsfromSpecVersion = new TestChangeData(testId, "", "", ""),
                });
                QITestResult result = new QITestResult(testId, 0);
                (testClass.GetMethod("ValidateSubtest") ?? testClass.GetMethod("ValidateSubTest")).Invoke(testcase, new object[] { result, capture });
                return result;
            }
            finally
            {
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TC_MOI_Certification, previousMode);
                if (previousRows != null)
                    catalogue[test.ToString()] = previousRows;
                else
                    catalogue.Remove(test.ToString());
            }
        }
    }
}
