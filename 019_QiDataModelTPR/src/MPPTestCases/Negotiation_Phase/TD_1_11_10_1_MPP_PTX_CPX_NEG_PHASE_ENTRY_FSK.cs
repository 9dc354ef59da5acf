/*
 * Runs one MPP test case on the tester and then grades what was captured. ExecuteTestcase starts
 * the tester service, starts the MPP test with a PRM coil, prompts for the device and then the
 * coil, waits for messages, stores the capture in a QIvalidationhelper and stops the service.
 * ValidateTest passes the first stored helper to ValidateSubtest. ValidateSubtest walks the
 * captured phases in order: the identification and extended identification packets, entry into the
 * negotiation phase, the GET request for the PTx extended identification and its response, and
 * finally that response's duration turned into a cycle count. Each check becomes a numbered
 * QITestResult added to the test case's result, and ValidateTest only has data once
 * ExecuteTestcase has filled the list.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_10_1_MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK : iTestCase
    {
        /// <summary>
        /// Tester object obtained in the constructor. Every tester call in ExecuteTestcase and
        /// every packet lookup in ValidateSubtest goes through it, via ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs, because both read TestId
        /// and TestResultObject from it without a null check.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, and ValidateTest reads only element
        /// 0. Assigning through the setter replaces whatever was captured.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Gets the tester object from the static GetTesterCommCfgObject and starts with an empty
        /// capture list. If ValidateTest runs before any capture, it therefore takes its Invalid
        /// branch.
        /// </summary>
        public TD_1_11_10_1_MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run and are called even when the test case is
        /// not selected. Only the test start, the prompts, the message wait and the capture depend
        /// on m_IsSelected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;

            //######################### Start Test case #########################################################

            ObjComm.Start_Service(testCase.TestId, null);

            //###################################################################################################
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value starts the test, drives the PLACEPRM prompt and tags the
                // stored helper, so changing it here changes all three together.
                CoilType PRMCoil = CoilType.MPP_QuiEnv;
                //start test case
                ObjComm.startTestCase_MPP(5, PRMCoil, MPP_TestCase_Phase.Default, true, true);

                //##################################### Polling Tester (QiControllerLib)####################

                ObjComm.Pol_UserInteractions(TestAction.WAITFORDEVICE, CoilType.QiEnv);

                // The device wait is given CoilType.QiEnv and the placement prompt is given
                // PRMCoil. Both prompts come before the message wait, which reads
                // ObjComm.iFWmsupdateCount.
                ObjComm.Pol_UserInteractions(TestAction.PLACEPRM, PRMCoil);

                //##########################################################################################

                //####################################Wait for Valid messages ###############################
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                //##########################################################################################

                //####################################Add Captured Packet to List #########################
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, PRMCoil));

                //##########################################################################################
            }


            //#########################  Stop Test Case #############################################

            ObjComm.Stop_Service(testCase.TestId, null);
            //######################################################################################

            return status;
        }

        /// <summary>
        /// Turns the capture into a verdict. With at least one helper, the subtests are built from
        /// the first one and the result object's own current result is passed back into
        /// UpdateTestResult. With none, which happens when the test was not selected, the whole
        /// test is marked Invalid with a setup message.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;

            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        /// <summary>
        /// Builds five numbered subtests and adds each one only as far as its prerequisites are
        /// found. A missing phase or packet marks the step that needed it Invalid, and the later
        /// steps are not added. An exception is written to the debug logger, and subtests added
        /// before it stay on testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;

            try
            {
                //####################################### Define Subtest #############################################

                QITestResult subteststep1 = new QITestResult(
                    "TD_1_11_10_1 : Verify Major and Minor,Ext field", 1);

                QITestResult subteststep2 = new QITestResult(
                 "TD_1_11_10_1 : Verify XID selector,Restricted , frequency change request bit", 2);

                QITestResult subteststep3 = new QITestResult(
                   "TD_1_11_10_1 : Verify BSUT entering Negotiation Phase", 3);

                QITestResult subteststep4 = new QITestResult(
                "TD_1_11_10_1 : Verify GET request PTX XID and its response", 4);

                QITestResult subteststep5 = new QITestResult(
                  "TD_1_11_10_1 : Verify FSK decoding cycles", 5);

                // negotiationphase here holds the result of the
                // Identification_And_Configuration_Phase lookup. Its messages feed subtests 1 and
                // 2.
                QIPhaseControl negotiationphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                //Verify Identification packet PTX Version Major and Minor Values, extended packet
                if (negotiationphase != null)
                {
                    QIMsg packet1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negotiationphase.qIMsgs, MsgType.QI_Identification, MsgDecodedEnum.Major_Version);

                    if (packet1 != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subteststep1, packet1);
                    else
                    {
                        subteststep1.UpdateTestResult(TestResult.Invalid);
                        subteststep1.UpdateTestDesc("Identification packet was not found, Verify setup and rerun");
                    }

                    // Subtest 1 is added whether or not the identification packet was found, and
                    // subtest 2 is handled the same way below. Both are therefore reported
                    // whenever this phase exists.
                    testobj.AddTest(subteststep1);

                    //Verify Extended ID packet Valid_Protocol ,Receive_mode, Max Negotiable_Power,power_level_encoding
                    QIMsg packet2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negotiationphase.qIMsgs, MsgType.QI_Extd_Identification, MsgDecodedEnum.XID_Selector);
                    if (packet2 != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subteststep2, packet2);
                    else
                    {
                        subteststep2.UpdateTestResult(TestResult.Invalid);
                        subteststep2.UpdateTestDesc("XID Packet not sent, Verify setup and rerun");
                    }
                    testobj.AddTest(subteststep2);


                    //check Negotiation Phase is present
                    QIPhaseControl qIPhaseobj = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                    // The negotiation phase is searched in the whole capture, separately from the
                    // phase above. If it is missing, subtests 4 and 5 are never added.
                    if (qIPhaseobj != null)
                    {
                        subteststep3.UpdateTestResult(TestResult.PASS);
                        subteststep3.UpdateTestDesc(string.Format("BSUT entered {0}", qIPhaseobj.PhaseType));
                        testobj.AddTest(subteststep3);

                        QIMsg gr = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhaseobj.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.PTXExtendedXID, 0);
                        if (gr != null)
                        {
                            // Step 4 is set to PASS as soon as the GET request is found. The
                            // response check below either confirms it or overrides it with
                            // Invalid.
                            subteststep4.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep4, gr
                                , string.Format("Tester sent {0} packet to get the PTx Extended Identification at {1}", gr.msgType, gr.dStartTime.FormatTime(Units.SECONDS)));

                            // The response is searched relative to the request gr and must carry
                            // the BSUTExtendedXID decoded element. Its start and stop times drive
                            // step 5.
                            QIMsg response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseobj.qIMsgs, gr, MsgDecodedEnum.BSUTExtendedXID);
                            if (response != null)
                            {
                                subteststep4.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep4, response
                                    , string.Format("PTx sent {0} packet at {1}", response.msgType, response.dStartTime.FormatTime(Units.SECONDS)));
                                testobj.AddTest(subteststep4);


                                //Get Bit duration
                                double F_Bitduration = 1 / 128.0;
                                //Get FSK duration
                                double F_CalcIdentificationPkt = response.dStopTime - response.dStartTime;
                                //Calculate the Total number of cycles
                                double N_TotalCycles_Calc = (F_CalcIdentificationPkt / F_Bitduration) / 125 * 1000;

                                // N_TotalCycles_Calc reduces to duration × 1024 in the capture's
                                // time unit: dividing by 1/128 multiplies by 128, and /125*1000
                                // multiplies by 8. For example, a response lasting 0.125 gives 128
                                // and passes. The inclusive band of 100 to 156 accepts durations
                                // from about 0.0977 to 0.1523.
                                if (N_TotalCycles_Calc >= 100 && N_TotalCycles_Calc <= 156)
                                {
                                    subteststep5.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep5, response, "Response message of GetRequest/PTx XID was encoded in 128 cycles");

                                    testobj.AddTest(subteststep5);
                                }
                                else
                                {
                                    // Outside the band, step 5 fails but is still added, with the
                                    // response packet mapped so the report points at it.
                                    subteststep5.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep5, response, "Response message of GetRequest/PTx XID was not encoded in 128 cycles");

                                    testobj.AddTest(subteststep5);
                                }
                            }
                            else
                            {
                                // Step 4 was already set to PASS for the request, and this
                                // overrides it with Invalid. Step 5 is not added on this path.
                                subteststep4.UpdateTestResult(TestResult.Invalid);
                                subteststep4.UpdateTestDesc("PTx failed to send Extended Power Transmitter Identification packet, verify setup and rerun");
                                testobj.AddTest(subteststep4);
                            }
                        }
                        else
                        {
                            subteststep4.UpdateTestResult(TestResult.Invalid);
                            subteststep4.UpdateTestDesc("GET_Request packet to get the PTx Extended capabilities was not found, verify & rerun");
                            testobj.AddTest(subteststep4);
                        }
                    }
                    else
                    {
                        subteststep3.UpdateTestResult(TestResult.Invalid);
                        subteststep3.UpdateTestDesc("BSUT failed to enter Negotiation Phase, verify setup and rerun");
                        testobj.AddTest(subteststep3);

                    }


                }
                else
                {
                    // Without the identification and configuration phase, no later phase is
                    // examined and only subtest 1 is reported.
                    subteststep1.UpdateTestResult(TestResult.Invalid);
                    subteststep1.UpdateTestDesc("Tester could not establish communication with BSUT");
                    testobj.AddTest(subteststep1);
                }
            }
            catch (Exception ex)
            {
                // The log line combines the test id and the exception text. Results added before
                // the exception are left unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId + " --> ValidateSubtest()" + ex);
            }



            return status;
        }

    }
}
