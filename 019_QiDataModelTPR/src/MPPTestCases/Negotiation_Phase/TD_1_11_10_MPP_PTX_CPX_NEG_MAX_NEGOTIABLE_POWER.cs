/*
 * Runs one MPP test case on the tester and checks the PTx's advertised negotiable power against
 * the configured maximum and against the power the PTx later accepts. ExecuteTestcase starts the
 * tester service, starts the MPP test with a PRM coil, prompts for the device and the coil, waits
 * for messages, stores the capture in a QIvalidationhelper and stops the service. ValidateTest
 * hands the first stored helper to ValidateSubtest, which works inside the negotiation phase. It
 * reads the extended capability response to a GET request and compares its negotiable and
 * potential load power with QIHelper.MaxpowerProp_UI. It then finds a SET request for load power,
 * checks that the requested power does not exceed the negotiable value, and checks that the PTx
 * answered with an ACK.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_10_MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER : iTestCase
    {
        /// <summary>
        /// Tester object set in the constructor. All tester control and all packet searches go
        /// through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, because both dereference it for
        /// TestId and TestResultObject.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Starts empty. ExecuteTestcase appends one helper per selected run, and ValidateTest uses
        /// only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_11_10_MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Service start and stop run regardless of selection. The test start, the user prompts,
        /// the message wait and the capture happen only when m_IsSelected is set.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;

            //######################### Start Test case #########################################################

            ObjComm.Start_Service(testCase.TestId, null);

            //###################################################################################################
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One coil value serves three purposes: starting the test, the placement prompt
                // and tagging the captured helper.
                CoilType PRMCoil = CoilType.MPP_QuiEnv;

                //start test case
                ObjComm.startTestCase_MPP(4, PRMCoil, MPP_TestCase_Phase.Default, true, true);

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
        /// An empty capture list marks the whole test Invalid with a setup message. Otherwise the
        /// subtests are added from the first helper, and the result object's current result is
        /// passed back into UpdateTestResult.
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
        /// Builds three numbered subtests in a chain, where each one needs the packets found for
        /// the one before it. When a needed phase or packet is missing, the step that needed it is
        /// marked Invalid and no later step is added. Step 1 compares powers, step 2 checks the
        /// requested load power, and step 3 checks the PTx's reply to that request. An exception
        /// ends validation, and subtests already added stay on testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;

            try
            {
                //####################################### Define Subtest #############################################

                QITestResult subteststep1 = new QITestResult(
                    "TD_1_11_10 : Verify PTx XCAP", 1);

                QITestResult subteststep2 = new QITestResult(
                 "TD_1_11_10 : Verify Power level value less than Negotiable Load Power", 2);

                QITestResult subteststep3 = new QITestResult(
                   "TD_1_11_10 : Verify ACK response for SRQ/egpl", 3);

                // This phase search also passes 0, 0 and EndNegotiation, unlike the plain lookups
                // in the other negotiation tests. All three subtests read their messages from the
                // phase it returns.
                QIPhaseControl negotiationphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.EndNegotiation);
                if (negotiationphase != null)
                {
                    // The GET request for the PTx extended identification is looked up with
                    // GetExpectedLastQIMessage and the argument 4. The capability values are read
                    // from its response, not from the request itself.
                    QIMsg gr = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negotiationphase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.PTXExtendedXID, 4);
                    if (gr != null)
                    {
                        QIMsg response = ObjComm.obj_MPPhelper.GetQImessageResponse(negotiationphase.qIMsgs, gr, MsgDecodedEnum.BSUTExtendedXID);
                        if (response != null)
                        {
                            //SubTest Decoded value read
                            QIMsgElement ne1 = response.iMsgElements.GetMsgElement(MsgDecodedEnum.NegotiablePowLvl);
                            QIMsgElement ne2 = response.iMsgElements.GetMsgElement(MsgDecodedEnum.PotLoadPow);


                            // Both decoded elements must be present before any comparison. If
                            // either is missing, the step is a FAIL rather than Invalid.
                            if (ne1 != null && ne2 != null)
                            {
                                // Exact equality is required for both values. For example, with
                                // MaxpowerProp_UI at 15, a response decoding NegotiablePowLvl 15
                                // and PotLoadPow 15 passes step 1. A PotLoadPow of 10 fails it,
                                // even though the message text shows only the negotiable value.
                                if (QIHelper.MaxpowerProp_UI == ne1.DecodedVal && QIHelper.MaxpowerProp_UI == ne2.DecodedVal)
                                {
                                    subteststep1.UpdateTestResult(TestResult.PASS);
                                    // The mapping is made against the GET request gr, while the
                                    // printed time is the response's dStartTime without
                                    // FormatTime.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep1, gr
                                        , string.Format("SDF reported maxpower value {0}W matching with Negotiable load power {1}W in PTX Xcap packet at {2}"
                                            , QIHelper.MaxpowerProp_UI, ne1.DecodedVal, response.dStartTime));
                                    testobj.AddTest(subteststep1);


                                    //get specific request corresponding to the power profile Low value
                                    double LowValue = 243;
                                    // The SET request is chosen by matching SetPowerLoad against
                                    // LowValue, 243. The power under test is then read from that
                                    // request's Power element.
                                    QIMsg gr2 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negotiationphase.qIMsgs, MsgType.SetRequest
                                        , MsgDecodedEnum.SetPowerLoad, LowValue);
                                    if (gr2 != null)
                                    {
                                        QIMsgElement srq = gr2.iMsgElements.GetMsgElement(MsgDecodedEnum.Power);
                                        if (srq != null)
                                        {
                                            // The requested power may equal the negotiable power
                                            // but not exceed it. For example, 15 against 15
                                            // passes, while 16 against 15 fails, and on that
                                            // failing path step 3 is never added.
                                            if (srq.DecodedVal <= ne1.DecodedVal)
                                            {
                                                subteststep2.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep2, gr2
                                                    , string.Format("SRQ/egpl packet with power level {0}W was requested at {1}"
                                                        , srq.DecodedVal, gr2.dStartTime.FormatTime(Units.SECONDS)));


                                                // The reply to the SET request is looked up with the
                                                // same decoded key used for the capability response
                                                // above.
                                                QIMsg srqresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(negotiationphase.qIMsgs, gr2, MsgDecodedEnum.BSUTExtendedXID);
                                                if (srqresponse != null)
                                                {
                                                    // Any reply type other than ACKResponse fails step
                                                    // 3. The step is still mapped to that reply and
                                                    // added, so the report shows what the PTx actually
                                                    // sent.
                                                    if (srqresponse.msgType == MsgType.ACKResponse)
                                                        subteststep3.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        subteststep3.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep3, srqresponse
                                                        , string.Format("PTx sent {0} response for {1} packet at {2}"
                                                            , srqresponse.msgType, gr2.MsgDesc, srqresponse.dStartTime.FormatTime(Units.SECONDS)));
                                                    testobj.AddTest(subteststep3);
                                                }
                                                else
                                                {
                                                    subteststep3.UpdateTestResult(TestResult.Invalid);
                                                    subteststep3.UpdateTestDesc("PTx failed to send response for SRQ/egpl packet");
                                                    testobj.AddTest(subteststep3);
                                                }
                                            }
                                            else
                                            {
                                                subteststep2.UpdateTestResult(TestResult.FAIL);
                                                subteststep2.UpdateTestDesc("Requested Load power was higher than negotiable load power in the XCAP packet");
                                            }

                                            // Step 2 is added here for both outcomes of the power
                                            // comparison. On the passing path this comes after
                                            // step 3, so step 3 appears first in testobj.
                                            testobj.AddTest(subteststep2);

                                        }
                                        else
                                        {
                                            subteststep2.UpdateTestResult(TestResult.Invalid);
                                            subteststep2.UpdateTestDesc("SRQ/egpl packet with Load power low value was not found, Verify & rerun");
                                            testobj.AddTest(subteststep2);
                                        }


                                    }
                                    else
                                    {
                                        subteststep2.UpdateTestResult(TestResult.Invalid);
                                        subteststep2.UpdateTestDesc("SRQ/egpl packet was not found in protocol sequence, Verify setup and rerun");
                                        testobj.AddTest(subteststep2);
                                    }

                                }
                                else
                                {
                                    subteststep1.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subteststep1, gr
                                        , string.Format("SDF reported maxpower value {0}W was not matching with Negotiable load power {1}W in PTX Xcap packet at {2}"
                                            , QIHelper.MaxpowerProp_UI, ne1.DecodedVal, response.dStartTime));
                                    testobj.AddTest(subteststep1);

                                }
                            }
                            else
                            {
                                // A missing element fails step 1 and passes a description per
                                // missing value. When both are missing, the potential load message
                                // is the one passed last.
                                subteststep1.UpdateTestResult(TestResult.FAIL);
                                if (ne1 == null)
                                    subteststep1.UpdateTestDesc("Negotiable Load power value was not found, Verify setup and rerun.");
                                if (ne2 == null)
                                    subteststep1.UpdateTestDesc("potential Load power value was not found, Verify setup and rerun.");
                                testobj.AddTest(subteststep1);

                            }

                        }
                        else
                        {
                            // A GET request without a matching response marks step 1 Invalid, and
                            // nothing further is checked.
                            subteststep1.UpdateTestResult(TestResult.Invalid);
                            subteststep1.UpdateTestDesc("Response message for Get Request/XCAP was not found, Verify setup and Rerun.");
                            testobj.AddTest(subteststep1);

                        }
                    }
                    else
                    {
                        subteststep1.UpdateTestResult(TestResult.Invalid);
                        subteststep1.UpdateTestDesc("GET_Request packet to get the PTx Extended capabilities was not found,verify & rerun");
                        testobj.AddTest(subteststep1);
                    }


                }
                else
                {
                    // Without a phase from the lookup above, only step 1 is reported, with a
                    // communication message.
                    subteststep1.UpdateTestResult(TestResult.Invalid);
                    subteststep1.UpdateTestDesc("Tester could not establish communication with BSUT");
                    testobj.AddTest(subteststep1);
                }
            }
            catch (Exception)
            {
            }



            return status;
        }

    }
}
