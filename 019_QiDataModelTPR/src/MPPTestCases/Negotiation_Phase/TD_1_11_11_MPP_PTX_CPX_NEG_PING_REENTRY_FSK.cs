/*
 * Runs one MPP test case on the tester and checks that after negotiation the PTx returns through
 * the ping phase and answers with an MPP ACK whose bit length falls in the 512 range.
 * ExecuteTestcase starts the tester service, starts the MPP test with a PRM coil, prompts for the
 * device and the coil, waits for messages, stores the capture in a QIvalidationhelper and stops
 * the service. ValidateTest hands the first stored helper to ValidateSubtest. ValidateSubtest
 * first checks the identification packets and the GET request and response for the PTx extended
 * identification in the negotiation phase. It then locates a ping phase using the negotiation
 * phase's index, and a later identification and configuration phase using the ping phase's index.
 * Finally it measures the duration of the MPP ACK found there, and every check is recorded as a
 * numbered QITestResult on the test case's result.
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
    public class TD_1_11_11_MPP_PTX_CPX_NEG_PING_REENTRY_FSK : iTestCase
    {
        /// <summary>
        /// Tester object set in the constructor. All tester control and packet searches go through
        /// ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, because both read TestId and
        /// TestResultObject from it directly.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Starts empty. ExecuteTestcase appends one helper per selected run, and ValidateTest
        /// reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Takes the tester object from the static GetTesterCommCfgObject and an empty capture
        /// list. Until a capture is added, ValidateTest takes its Invalid branch.
        /// </summary>
        public TD_1_11_11_MPP_PTX_CPX_NEG_PING_REENTRY_FSK()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service run whether or not the test is selected. Only the test
        /// start, the prompts, the message wait and the capture depend on m_IsSelected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;

            //######################### Start Test case #########################################################

            ObjComm.Start_Service(testCase.TestId, null);

            //###################################################################################################
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The coil value starts the test, drives the placement prompt and tags the
                // captured helper. The device wait uses CoilType.QiEnv instead.
                CoilType PRMCoil = CoilType.MPP_QuiEnv;

                //start test case
                ObjComm.startTestCase_MPP(6, PRMCoil, MPP_TestCase_Phase.Default, true, true);

                //##################################### Polling Tester (QiControllerLib)####################

                ObjComm.Pol_UserInteractions(TestAction.WAITFORDEVICE, CoilType.QiEnv);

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
        /// With no captured helper, the whole test is marked Invalid with a setup message.
        /// Otherwise the subtests come from the first helper, and the result object's current
        /// result is passed back into UpdateTestResult.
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
        /// Builds five numbered subtests that follow the capture in time order. When a phase or
        /// packet is missing, the step that needed it is marked Invalid and the steps after it are
        /// not added. Exceptions are logged to the debug logger, and subtests added before them
        /// stay on testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;

            try
            {
                //####################################### Define Subtest #############################################

                QITestResult subteststep1 = new QITestResult(
                    "TD_1_11_11 : Verify Major and Minor,Ext field", 1);

                QITestResult subteststep2 = new QITestResult(
                 "TD_1_11_11 : Verify XID selector,Restricted bit", 2);

                QITestResult subteststep3 = new QITestResult(
                   "TD_1_11_11 : Verify GET request PTx XID and its response", 3);

                QITestResult subteststep4 = new QITestResult(
                "TD_1_11_11 : Verify BSUT entering ping phase", 4);

                QITestResult subteststep5 = new QITestResult(
                  "TD_1_11_11 : Verify MPP 512 cycle", 5);

                // negotiationphase here holds the Identification_And_Configuration_Phase lookup
                // without an index, and it feeds subtests 1 and 2 only. The identification phase
                // entered after the ping phase is looked up separately below.
                QIPhaseControl negotiationphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                //Verify Identification packetPTXVersion Major Minor Values, extended packet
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

                    // Steps 1 and 2 are added whether or not their packets were found, so both are
                    // reported whenever the first phase exists.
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

                    //Verify GET request PTx XID & its response packet
                    QIPhaseControl negphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                    // The negotiation phase anchors the rest of the chain. Its index is what ties
                    // the ping phase lookup to it.
                    if (negphase != null)
                    {
                        // The GET request is looked up with GetExpectedLastQIMessage and the
                        // argument 0. Step 3 passes only once its BSUTExtendedXID response is also
                        // found.
                        QIMsg gr = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negphase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.PTXExtendedXID, 0);
                        if (gr != null)
                        {
                            QIMsg response = ObjComm.obj_MPPhelper.GetQImessageResponse(negphase.qIMsgs, gr, MsgDecodedEnum.BSUTExtendedXID);
                            if (response != null)
                            {
                                subteststep3.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep3, response
                                    , string.Format("Tester sent {0} at {1}", response.msgType, response.dStartTime.FormatTime(Units.SECONDS)));
                                testobj.AddTest(subteststep3);


                                //Verify BSUT enter ping phase 
                                QIPhaseControl pingphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, negphase.index, 0);
                                // The ping phase is searched with negphase.index, and its own
                                // index is then passed on to find the following identification and
                                // configuration phase. Each lookup builds on the one before it.
                                if (pingphase != null)
                                {
                                    subteststep4.UpdateTestResult(TestResult.PASS);
                                    // First() throws on an empty message list. The catch below
                                    // logs that exception, and steps 4 and 5 are then not added.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep4, pingphase.qIMsgs.First(),
                                        "BSUT entered Ping phase at " + pingphase.qIMsgs.First().dStartTime.FormatTime(Units.SECONDS));
                                    testobj.AddTest(subteststep4);

                                    // This second identification and configuration phase, found
                                    // from pingphase.index, is where the MPP ACK is expected. If
                                    // it is missing, step 5 is Invalid.
                                    QIPhaseControl ptxphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, pingphase.index, 0);
                                    if (ptxphase != null)
                                    {
                                        //Verify MPP ACK packet
                                        QIMsg FSKpacket = ObjComm.obj_MPPhelper.GetQImessageResponse(ptxphase.qIMsgs, MsgType.MPP_ACK);
                                        if (FSKpacket != null)
                                        {
                                            // The search asks for MPP_ACK, but step 5 is measured
                                            // only when the returned packet is typed MPP_ACK_FSK.
                                            // Any other type makes step 5 Invalid.
                                            if (FSKpacket.msgType == MsgType.MPP_ACK_FSK)
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep5, FSKpacket, "PTx sent MPP-ACK response at " + FSKpacket.dStartTime.FormatTime(Units.MICRO));

                                                double F_IdenModulation = FSKpacket.dStopTime - FSKpacket.dStartTime;
                                                double F_Bitduration = 1 / 128.0;
                                                double N_BitLen_calc = (F_IdenModulation / F_Bitduration) / 7 * 1000;

                                                // N_BitLen_calc reduces to duration × 128000 / 7,
                                                // about duration × 18285.7 in the capture's time
                                                // unit. For example, a duration of 0.028 gives 0.028
                                                // × 128 = 3.584, divided by 7 is 0.512, times 1000
                                                // is 512. The inclusive band of 490 to 534 accepts
                                                // durations of about 0.0268 to 0.0292.
                                                if (N_BitLen_calc >= 490 && N_BitLen_calc <= 534)
                                                {
                                                    subteststep5.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep5, FSKpacket, "Measured one bit length in the MPP-ACK response is in 512 range");
                                                }
                                                else
                                                {
                                                    // A value outside the band fails step 5. The packet
                                                    // is mapped a second time with the failing message.
                                                    subteststep5.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep5, FSKpacket, "Measured one bit length in the MPP-ACK response is not in 512 range");
                                                }


                                                testobj.AddTest(subteststep5);

                                            }
                                            else
                                            {
                                                // A response exists but is not typed MPP_ACK_FSK, so
                                                // it is not measured.
                                                subteststep5.UpdateTestResult(TestResult.Invalid);
                                                subteststep5.UpdateTestDesc("MPP-ACK response was not found, Verify setup and rerun");
                                                testobj.AddTest(subteststep5);
                                            }
                                        }
                                        else
                                        {
                                            // No packet at all was returned from the
                                            // identification and configuration phase after the
                                            // ping phase.
                                            subteststep5.UpdateTestResult(TestResult.Invalid);
                                            subteststep5.UpdateTestDesc("MPP ACK FSK response was not found, Verify setup and rerun");
                                            testobj.AddTest(subteststep5);
                                        }
                                    }
                                    else
                                    {
                                        // Step 4 already passed at this point, so only step 5
                                        // carries the missing-phase result.
                                        subteststep5.UpdateTestResult(TestResult.Invalid);
                                        subteststep5.UpdateTestDesc("BSUT failed to enter Identification phase, unbale to verify MPP ACK FSK Pattern");
                                        testobj.AddTest(subteststep5);
                                    }



                                }
                                else
                                {
                                    // Without the ping phase, step 5 is never added.
                                    subteststep4.UpdateTestResult(TestResult.Invalid);
                                    subteststep4.UpdateTestDesc("BSUT failed to enter Ping Phase, verify setup and rerun");
                                    testobj.AddTest(subteststep4);
                                }

                            }
                            else
                            {
                                // The GET request was found without a response. Steps 4 and 5 are
                                // not added.
                                subteststep3.UpdateTestResult(TestResult.Invalid);
                                subteststep3.UpdateTestDesc("PTx failed to send response for GET Request PTx XID ");
                                testobj.AddTest(subteststep3);
                            }
                        }
                        else
                        {
                            subteststep3.UpdateTestResult(TestResult.Invalid);
                            subteststep3.UpdateTestDesc("GET Request PTX XID packet was not found, verify setup and rerun");
                            testobj.AddTest(subteststep3);
                        }
                    }
                    else
                    {
                        // A missing negotiation phase is reported on subtest 3, the step that
                        // needs that phase.
                        subteststep3.UpdateTestResult(TestResult.Invalid);
                        subteststep3.UpdateTestDesc("BSUT failed to enter Negotiation Phase, verify setup and rerun");
                        testobj.AddTest(subteststep3);

                    }


                }
                else
                {
                    // Without the first identification and configuration phase, nothing later is
                    // examined and only step 1 is reported.
                    subteststep1.UpdateTestResult(TestResult.Invalid);
                    subteststep1.UpdateTestDesc("Tester could not establish communication with BSUT");
                    testobj.AddTest(subteststep1);
                }
            }
            catch (Exception ex)
            {
                // The log line joins the test id with the exception text. Results recorded before
                // the exception remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId + " --> ValidateSubtest()" + ex);
            }



            return status;
        }

    }
}
