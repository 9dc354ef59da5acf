/*
 * Runs and grades a negotiation-phase test in which the tester's GRQ/null request must be answered
 * by the device under test. The call order matches the GRQ/id test: ExecuteTestcase swaps to the
 * Full_SizeA11 coil, waits for messages and stores the capture, and ValidateTest then passes the
 * first stored capture to ValidateSubTest. That method adds up to four nested results covering the
 * phase, the absence of GRQ/cap, the presence of GRQ/null and the type of its response.
 */
using System;
using System.Collections.Generic;

using TelbeTix;


using PacketModuleLib;
using PelvoTec;

using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_RES_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service run whether or not the case is selected. Only a selected
        /// case configures the tool, prompts for the coil swap and records a capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool _retVal = false;

            //each testtool configuration instance
            ObjComm.Start_Service(testCase.TestId,null);

            if (testCase.TestResultObject.m_IsSelected)
            {

                //configurations for DUT
                ObjComm.StartTestCase_V_1_3(32, CoilType.Full_SizeA11, SectionID.SPEC_SECTION_9, false, true, null, false);

                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.LPP_Type);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Full_SizeA11);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is added per selected run; ValidateTest grades only index 0 and
                // reports a Warning when none was stored.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.SubTest_03, CoilType.Full_SizeA11));

            }
            //each testtool finish instance
            ObjComm.Stop_Service(testCase.TestId, null);
            return _retVal;
        }
        public override bool ValidateTest()
        {
            bool _retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                _retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun",-1);
            }
            return _retVal;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _retVal = false;
            try
            {
                // The four nodes, at levels 2 to 5, are created up front and attached only as far
                // as validation gets, so the depth of the tree shows where it stopped.
                QiDataResultsModel.QITestResult tcquestion_results = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation phase", 2);
                QiDataResultsModel.QITestResult qEs = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/cap packet", 3);
                QiDataResultsModel.QITestResult qESubtestResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/null packet", 4);
                QiDataResultsModel.QITestResult qESubSubtestResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/null packet", 5);

                // The Negotiation phase must contain a QPP GRQ packet carrying the Null request;
                // otherwise only a level-2 Warning is added.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.QPPMessage, GRQ.v_1_3.Null, MsgDecodedEnum.GRQPacket, false);
                if (qIPhaseControl != null)
                {
                    tcquestion_results.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(tcquestion_results);

                    List<QIMsg> GRQ_Paktes = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.QPPMessage);

                    QIMsg GRQCap = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.QPPMessage, MsgDecodedEnum.GRQPacket, GRQ.v_1_3.cap);
                    QIMsg GRQNull = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.QPPMessage, MsgDecodedEnum.GRQPacket, GRQ.v_1_3.Null);
                    
                    // A GRQ/cap in the same phase is a Warning, with its packet index and timing
                    // attached; its absence passes level 3.
                    if (GRQCap != null)
                    {
                        qEs.UpdateTestResult(TestResult.Warning);
                        qEs.UpdateTestDesc("GRQ/cap data packet is observed at " + AppFrameWork.StaticHelpers.FormatTime(GRQCap.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qEs, GRQCap.GlobalPktIndex, GRQCap.dStartTime, GRQCap.dStopTime);
                    }
                    else
                    {
                        qEs.UpdateTestResult(TestResult.PASS);
                        qEs.UpdateTestDesc("No GRQ_cap data packet is observed.", -1);
                    }
                    qITest.AddTest(qEs);

                    // Without GRQ/null the tree stops at level 4 with a Warning, and no level-5
                    // node is added.
                    if (GRQNull != null)
                    {
                        qESubtestResult.UpdateTestResult(TestResult.PASS);
                        qESubtestResult.UpdateTestDesc("GRQ/null data packet is observed at " + AppFrameWork.StaticHelpers.FormatTime(GRQNull.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qESubtestResult, GRQNull.GlobalPktIndex, GRQNull.dStartTime, GRQNull.dStopTime);
                        qITest.AddTest(qESubtestResult);
                        // The response is searched across the whole capture relative to the
                        // GRQNull packet, with PowerTxIDPacket as the decoded type handed to the
                        // lookup.
                        QIMsg qImsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQNull, MsgDecodedEnum.PowerTxIDPacket);
                        if (qImsg != null)
                        {
                            // Only a DeviceDataResponsePacket passes and any other type fails;
                            // either way, the description names the type seen and the packet's
                            // index and timing are attached.
                            if (qImsg.msgType == MsgType.DeviceDataResponsePacket)
                                qESubSubtestResult.UpdateTestResult(TestResult.PASS);
                            else
                                qESubSubtestResult.UpdateTestResult(TestResult.FAIL);
                            qESubSubtestResult.UpdateTestDesc("Response for GRQ/null data packet is " + qImsg.msgType.ToString(), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qESubSubtestResult, qImsg.GlobalPktIndex, qImsg.dStartTime, qImsg.dStopTime);
                        }
                        else
                        {
                            // No response is a Warning and carries no packet index or timing.
                            qESubSubtestResult.UpdateTestResult(TestResult.Warning);
                            qESubSubtestResult.UpdateTestDesc("No response is logged for GRQ_null packet, Verify the setup and rerun.", -1);
                        }
                        // The level-5 node is added on both the response path and the no-response
                        // path.
                        qITest.AddTest(qESubSubtestResult);
                    }
                    else
                    {
                        qESubtestResult.UpdateTestResult(TestResult.Warning);
                        qESubtestResult.UpdateTestDesc("Tester failed to send GRQ/null packet, Verify the setup and rerun.", -1);
                        qITest.AddTest(qESubtestResult);
                    }
                }
                else
                {
                    tcquestion_results.UpdateTestResult(TestResult.Warning);
                    tcquestion_results.UpdateTestDesc("Could not find GRQ/null packet", -1);
                    qITest.AddTest(tcquestion_results);
                }
            }
            catch (Exception e)
            {
                
                // This catch only logs the exception with the test id: no FAIL node is added, so
                // the tree keeps whatever was attached before the throw, and the method returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Host, this.testCase.TestId + " --> " + "ValidateTest()" + e);
            }
            return _retVal;
        }
        /// <summary>
        /// Builds the single expected element for the wait in ExecuteTestcase: a QPP message keyed
        /// to PowerTxIDPacket, with the texts to show when it has or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listelements = new List<StatusMessageElement>();
            StatusMessageElement _message = new StatusMessageElement(MsgType.QPPMessage, false, 1, MsgDecodedEnum.PowerTxIDPacket, null);
            _message.strReceivedExpData = "Tester sent GRQ/CAP data packet.";
            _message.strNotreceivedExpData = "Tester yet to send GRQ/CAP data packet, please adjust the coil!";
            listelements.Add(_message);

            return new StatusMessage(listelements, 1);
        }
    }
}
