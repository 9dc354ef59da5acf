/*
 * Runs the RP data packet contents test and checks that the reserved bit field is zero in the
 * first 50 RP packets sent during power transfer. ExecuteTestcase starts the tool's test case and
 * stores one capture. ValidateTest sends the first capture to ValidateSubtest, which keeps QI V1
 * received power packets from the attach/detach grouping and trims them to 50. It then fails
 * itest3 on the first packet whose reserved value is non-zero. Without a capture, or without power
 * transfer, the whole test becomes NC.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelvoTec;
using AppFrameWork;
using ElteNor;
using System.Reflection;
using QiDataResultsModel;
using System.Linq;
using TelroTra;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_RPX_002 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_RPX_002()
        {
            // Enables the shared power transfer phase check, reached through the type name, before
            // the test runs.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            var _status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The RP data packet contents parameter selects the sequence, with configuration
                // set 1 and a full size receiver coil.
                ObjComm.startTestCase_V201(SectionID_V201.Section3_Power_Transfer_Phase, (int)SectionID_V201_TestParameter_Sec3.Verify_RP_data_packet_Contents, (int)TestConfigurationSpecificationSet.Set_1, CoilType.Full_Size_Rx);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper per run; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.undefined, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _status;
        }

        public override bool ValidateTest()
        {
            var _res = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Reapplies the overall result once ValidateSubtest has finished adding
                    // subresults.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DBG_SYSTEM_INFORMATION,
                                                    string.Format("{0} {1}"
                                                  , MethodBase.GetCurrentMethod().Name, ex));
            }
            return _res;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _status = false;
            // Only subresults 1 and 3 are created here; there is no subresult 2.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify PRx sent 50 RP data packets", 1);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify Reserved Bit fields in the logged item data packet", 3);

            try
            {
                // Uses only messages inside the attach/detach grouping, so packets outside power
                // transfer are not counted.
                List<iMsg> AttachDetachpairs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (AttachDetachpairs.Count > 0) //Check whether Power transfer phase entered or not 
                {
                    // Both filters must match: QI V1 category and received power type.
                    List<iMsg> msgs = AttachDetachpairs.FindAll(_ => _.msgCategory == MsgCategory.QI_V1Msg && _.msgType == MsgType.ReceivedPowerDataPacket);




                    // Needs more than 50 packets. With 51, the first 50 are kept and checked; with
                    // exactly 50, the else branch reports NC.
                    if (msgs.Count > 50)
                    {
                        msgs = msgs.GetRange(0, 50);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, msgs.First().GlobalPktIndex, msgs.First().dStartTime, msgs.Last().dStopTime, "TPT logged 50 RP data packets");
                        itest1.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(itest1);

                        foreach (var iMsg in msgs)
                        {
                            // The value is read from the decoded packet elements, so the cast to
                            // QIMsg must hold for every kept message.
                            var ReservedBit = ((QIMsg)iMsg).iMsgElements.GetMsgElement(MsgDecodedEnum.XX01_ReservedBit);
                            // Any non-zero value sets FAIL and stops the loop.
                            if (ReservedBit.DecodedVal == 0)
                            {
                                itest3.UpdateTestResult(TestResult.PASS);
                            }

                            if (ReservedBit.DecodedVal != 0)
                            {
                                itest3.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest3, iMsg.GlobalPktIndex, iMsg.dStartTime, iMsg.dStopTime, "ReservedBit fields in the logged data packets are are set to ONE");
                                testobj.AddTest(itest3);
                                break;

                            }
                        }
                        // Pass is reached only if every packet had the bits at zero.
                        if (itest3.TestResult == TestResult.PASS)
                        {
                            itest3.UpdateTestDesc("ReservedBit fields in the logged RP data packets are set to ZERO ");
                            // The mapping spans from the first checked packet's start to the last
                            // one's stop, with an empty extra description.
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest3, msgs?.FirstOrDefault()?.GlobalPktIndex ?? 0, msgs?.FirstOrDefault()?.dStartTime ?? 0, msgs?.LastOrDefault()?.dStopTime ?? 0, "");
                            testobj.AddTest(itest3);
                        }


                    }
                    else
                    {
                        // Too few packets leaves itest3 unadded, so only the count subresult is
                        // reported.
                        itest1.UpdateTestResult(TestResult.NC);

                        itest1.UpdateTestDesc("TPT has not logged an 50 RP data packets");
                        testobj.AddTest(itest1);
                    }

                }
                else
                {
                    // Sets the whole test to NC rather than a subresult when no attach/detach
                    // grouping was found.
                    testobj.UpdateTestResult(TestResult.NC);
                    testobj.UpdateTestDesc("TPT failed to enter Power Transfer Phase");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; subresults added before the throw stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DBG_SYSTEM_INFORMATION,
                     MethodBase.GetCurrentMethod().Name + ex);

            }
            return _status;
        }

        /// <summary>
        /// Supplies the status message passed to waitforvalidMsgs: an empty element list with the
        /// value 1.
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
        /// This override returns true without checking; ValidateTest calls the ValidateSubtest
        /// method above instead.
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
