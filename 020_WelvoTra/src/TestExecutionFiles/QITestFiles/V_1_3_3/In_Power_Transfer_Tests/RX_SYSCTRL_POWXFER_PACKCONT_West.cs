/*
 * Runs an in-power-transfer packet test case and grades it as four sub-results: the power-transfer
 * phase, and the estimated received power in three bands. ExecuteTestcase starts the
 * InPowerTransfer section with coil type MP_MCA_A6, waits for messages, and stores them as a
 * Mandatory validation helper. ValidateTest passes the first helper to ValidateSubtest.
 * ValidateSubtest finds the power-transfer phase, goes back to the Negotiation phase before it,
 * finds the EN packet with mode 0 and its ACK reply, and checks the phase duration against that
 * ACK. It then hands the three power bands to VerifyEstimatedPR_Pt.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;


namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class RX_SYSCTRL_POWXFER_PACKCONT_West : TCExecutionAbstract

    {

        #region Events

        #endregion
        public RX_SYSCTRL_POWXFER_PACKCONT_West()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;

            this.ObjComm.Start_Service(this.testCase.TestId);
            // Only a selected test starts the section. Otherwise no helper is added and
            // ValidateTest reports Error.
            if (this.testCase.TestResultObject.m_IsSelected)
            {

                //TPT: Execute default PTx configuration
                ObjComm.startTestCase_V201(SectionID_V201.InPowerTransfer, 3, 1, CoilType.MP_MCA_A6);

                //wait for 10 mins
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, this.testCase.TestResultObject.TestCoilType));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId);
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Commits the overall result as it stands after ValidateSubtest has attached
                    // its sub-results.
                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }


            }

            catch (Exception e)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }

            return status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;

            // Each name joins the spec test id with a description, and indexes 1 to 4 order them.
            // For example, an id of TC gives "TC: Verify Power Transfer Phase" at index 1.
            QITestResult subTest1Obj = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase", 1);
            QITestResult subTest2Obj = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify Estimated Received Power Level at Pr <= 5W", 2);
            QITestResult subTest3Obj = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify Estimated Received Power Level at 5W < Pr <= 10W", 3);
            QITestResult subTest4Obj = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify Estimated Received Power Level at 10W < Pr", 4);

            try
            {

                // Verify whether maximum msgs count present in powerTransfer phase
                QIPhaseControl powerTransferPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.PTx_Phase_PowerTransfer, MsgType.PTx_RectifiedPowerPacket);
                // The phase comes from GetMaxPhaseMsgs, searching for PTx_RectifiedPowerPacket
                // messages. When it is null, the else branch records only sub-result 1, as Error,
                // and the power bands are not checked.
                if (powerTransferPhase != null)
                {
                    // verify phase duration
                    QIPhaseControl phaseObj = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, powerTransferPhase.index);
                    // The Negotiation phase is looked up as the one previous to
                    // powerTransferPhase.index, tying the ACK search below to the negotiation
                    // preceding this power transfer.
                    if (phaseObj != null)
                    {
                        // search for 0 from ENP
                        QIMsg enPacket_0 = phaseObj.qIMsgs.Find(x => x.msgType == MsgType.PTx_EN && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EN_Mode).DecodedVal == 0);
                        // Find returns the first EN packet in that phase whose decoded EN_Mode is
                        // 0, or null, which leads to the SRQ/en error text.
                        if (enPacket_0 != null)
                        {
                            // Validate Renegotiation flow
                            QIMsg retResult = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, enPacket_0, MsgDecodedEnum.CFG1_ACK);
                            // GetQImessageResponse searches all captured messages, not only this
                            // phase, for the CFG1_ACK reply to that EN packet. A missing reply and
                            // a reply that is not PRx_ACK get the same Error text.
                            if (retResult != null)
                            {
                                if (retResult.msgType == MsgType.PRx_ACK)
                                {
                                    // Only this path grades sub-result 1 on its merits, checking
                                    // the power-transfer phase duration against the ACK message.
                                    QI_Helper.ValidatePowerTransferPhaseDuration(subTest1Obj, powerTransferPhase, retResult);
                                }
                                else
                                {
                                    subTest1Obj.UpdateTestDesc("PRx failed to log ACK response");
                                    subTest1Obj.UpdateTestResult(TestResult.Error);
                                }
                            }
                            else
                            {
                                subTest1Obj.UpdateTestDesc("PRx failed to log ACK response");
                                subTest1Obj.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            subTest1Obj.UpdateTestDesc("TPT unable to log SRQ/en packet");
                            subTest1Obj.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        subTest1Obj.UpdateTestDesc("PRx unable to enter Negotiation phase");
                        subTest1Obj.UpdateTestResult(TestResult.Error);
                    }

                    // Every branch under a found phase reaches this call, so sub-result 1 is
                    // attached whether it passed or errored.
                    testobj.AddTest(subTest1Obj, true);

                    // The power bands are checked even when sub-result 1 is Error. The check uses
                    // the same phase and the test case's measurement object.
                    QI_Helper.VerifyEstimatedPR_Pt(testCase, QiPktData, subTest2Obj, subTest3Obj, subTest4Obj, powerTransferPhase, testCase.m_MeasurementObj);
                }
                else
                {
                    subTest1Obj.UpdateTestDesc("TPT didn't logged atleast one RP packet");
                    subTest1Obj.UpdateTestResult(TestResult.Error);
                    // With no phase there is nothing to measure, so sub-results 2 to 4 are not
                    // added in this case.
                    testobj.AddTest(subTest1Obj, true);
                }
            }
            catch (Exception e)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
                // An exception marks the whole result FAIL, not Error. Sub-result 1 stays attached
                // if the throw came after AddTest.
                testobj.UpdateTestResult(TestResult.FAIL);
            }
            return status;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            return new StatusMessage(elements, (int)StatusMessages.WaitingForInput);
        }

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
    }
}
