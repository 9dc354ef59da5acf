/*
 * Runs the TPT power transfer phase ADC test case, waits for the receiver's messages, and then
 * checks the captured packets. ExecuteTestcase starts the service and launches the test only when
 * the case is selected. It waits for messages and stores one QIvalidationhelper built from them.
 * ValidateTest later reads the first stored helper and passes it to ValidateSubtest.
 * ValidateSubtest records a count of QI V1 messages, then either the absence of ADC packets or a
 * check of their Request fields. ExecuteTestcase must run before ValidateTest, because the helper
 * list it fills is ValidateTest's only input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelvoTec;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using TelroTra;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_ADC_001 : TCExecutionAbstract
    {
        /// <summary>
        /// The flag is reached through the type name, so the power transfer phase check is switched
        /// on for whatever reads it, not only for this instance.
        /// </summary>
        public PRX_CPX_POW_S11_ADC_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            var _status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Section 3 with the ADC data packet parameter, configuration set 1 and a full
                // size receiver coil selects the sequence the tool runs.
                ObjComm.startTestCase_V201(SectionID_V201.Section3_Power_Transfer_Phase, (int)SectionID_V201_TestParameter_Sec3.Verify_pTx_sends_ADC_data_packet, (int)TestConfigurationSpecificationSet.Set_1, CoilType.Full_Size_Rx);
                // Blocks while messages are collected, bounded by the 10 minute delay, using the
                // status message from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.undefined, testCase.TestResultObject.TestCoilType));
            }
            // Stop_Service runs whether or not the case was selected, pairing with Start_Service
            // above.
            ObjComm.Stop_Service(testCase.TestId);
            return _status;
        }

        public override bool ValidateTest()
        {
            var _res = false;
            try
            {
                // An empty list means ExecuteTestcase added no capture, for example when the case
                // was not selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Reapplies the overall result once ValidateSubtest has added its subresults
                    // or set NC.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NC);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the test result keeps whatever state it had when
                // the throw happened.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DBG_SYSTEM_INFORMATION,
                string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return _res;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _status = false;
            // itest2 is added only when no ADC packet is found, and itest3 only when ADC packets
            // exist, so a run reports itest1 plus at most one of the others.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify PRx sent 1000 data packets", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify ADC data packet", 2);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Requests fields in the logged ADC data packet", 3);

            try
            {
                List<iMsg> AttachDetachpairs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (AttachDetachpairs.Count > 0) //Check whether Power transfer phase entered or not 
                {
                    List<iMsg> msgs = AttachDetachpairs.FindAll(_ => _.msgCategory == MsgCategory.QI_V1Msg);

                    // With 1500 QI V1 messages the first 1000 are kept and itest1 passes. With
                    // 800, all 800 stay, itest1 is NC, and the ADC checks below still run on those
                    // 800.
                    if (msgs.Count >= 1000)
                    {
                        msgs = msgs.GetRange(0, 1000);
                        itest1.UpdateTestResult(TestResult.PASS);
                    }
                    else
                        itest1.UpdateTestResult(TestResult.NC);

                    // First() throws on an empty list, so an empty capture skips the mapping
                    // and is reported as inconclusive below.
                    if (msgs.Count > 0)
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, msgs.First().GlobalPktIndex, msgs.First().dStartTime, msgs.Last().dStopTime, string.Format("TPT logged {0} data packets", msgs.Count));

                    testobj.AddTest(itest1);
                    // A non-empty list goes on to the ADC checks; an empty one marks the whole
                    // test NC instead of a subresult.
                    if (msgs?.Count > 0)
                    {
                        List<iMsg> adcpackets = msgs.FindAll(_ => _.msgType == MsgType.TX_ADC);

                        if (adcpackets.Count > 0)
                        {

                            // Request values in type1 or in 0x10 to 0x1F set PASS, and values in
                            // type2 or in 0x06 to 0x0F fail at once. A value in neither, such as
                            // 0x20, leaves itest3 unchanged.
                            HashSet<double> type1 = new HashSet<double>() { 0x00, 0x02, 0x05 };

                            HashSet<double> type2 = new HashSet<double>() { 0x01, 0x03, 0x04 };

                            foreach (var iMsg in adcpackets)
                            {

                                // DecodedVal is a double, so the hex constants in the sets compare
                                // as whole numbers.
                                var Request = ((QIMsg)iMsg).iMsgElements.GetMsgElement(MsgDecodedEnum.XX25_Request);
                                // A PASS from an earlier packet stands only until a later packet
                                // reaches a failing branch, which overwrites it and ends the loop.
                                if (type1.Contains(Request.DecodedVal) || (Request.DecodedVal >= 0x10 && Request.DecodedVal <= 0x1F))
                                    itest3.UpdateTestResult(TestResult.PASS);


                                if (type2.Contains(Request.DecodedVal) || (Request.DecodedVal >= 0x06 && Request.DecodedVal <= 0x0F))
                                {
                                    itest3.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest3, iMsg.GlobalPktIndex, iMsg.dStartTime, iMsg.dStopTime, "Request fields in the logged data packets are in the set { 0x01,0x03, 0x04 } or in the range 0x06 to 0x0F");
                                    testobj.AddTest(itest3);
                                    break;
                                }

                                bool supportsAuthentication;
                                // Request 0x02 is in type1, so it is first marked PASS. It is then
                                // failed only if the ESDF value can be read, says authentication
                                // is unsupported, and the tool is not in ProPlus mode. If the
                                // value cannot be read, the packet stays passed.
                                if (Request.DecodedVal == 0x02 && AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Supports_Authentication, out supportsAuthentication, null) && !supportsAuthentication && QIHelper.QIAppmodeTPT != QIAppMode.ProPlus_Mode)
                                {

                                    itest3.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest3, iMsg.GlobalPktIndex, iMsg.dStartTime, iMsg.dStopTime, "The Requested fields in the logged ADC data packets is 0x02 and the Self–Declaration Form does not indicate support for Authentication");
                                    testobj.AddTest(itest3);
                                    break;
                                }
                            }
                            // After a break the result is FAIL, so this adds itest3 only when no
                            // packet failed and at least one was in the allowed values.
                            if (itest3.TestResult == TestResult.PASS)
                            {

                                // The mapping spans from the first ADC packet's start to the last
                                // one's stop.
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest3, adcpackets.First().GlobalPktIndex, adcpackets.First().dStartTime, adcpackets.Last().dStopTime, "Request fields in the logged ADC data packets are in the set { 0x00, 0x02, 0x05 } or in the range 0x10 to 0x1F ");
                                testobj.AddTest(itest3);
                            }


                        }
                        else
                        {
                            // Finding no ADC packet among the kept messages counts as a pass for
                            // itest2.
                            itest2.UpdateTestResult(TestResult.PASS);
                            itest2.UpdateTestDesc("TPT has not logged an ADC data packet");
                            testobj.AddTest(itest2);
                        }

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NC);
                        testobj.UpdateTestDesc("TPT unable to log data packets");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NC);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DBG_SYSTEM_INFORMATION,
                                                    MethodBase.GetCurrentMethod().Name + ex);
            }
            return _status;
        }
        /// <summary>
        /// Builds a status message from an empty element list with the value 1, which
        /// ExecuteTestcase passes to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> configList = new List<StatusMessageElement>();
            return new StatusMessage(configList, 1);
        }


        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            bool status = true;


            return status;
        }

        /// <summary>
        /// This override returns true without checking anything; ValidateTest calls the
        /// ValidateSubtest method above, spelled with a lower-case t.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = true;
            return status;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
