/*
 * Runs a negotiation-phase compliance case against a power receiver and grades the reply to its
 * SRQ/en request. ExecuteTestcase starts the service, starts section PRX_CPX_NEG_SUST with fixed
 * arguments, waits for messages, stores the captured set in qIvalidationhelpers and then stops the
 * service. ValidateTest must run after that. It takes the first stored helper and asks
 * GetMaxPhaseMsgs for the negotiation phase. It then rates the receiver's reply to the
 * command-code 0 request as PASS on ACK, FAIL on NAK and Error otherwise. The verdict is kept in
 * the result objects, and both boolean returns stay false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Runtime.InteropServices.WindowsRuntime;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_ENX_001 : TCExecutionAbstract
    {
        #region Constructor

        public PRX_CPX_NEG_S07_ENX_001()
        {
            // Sets a flag on the shared ModuleHelperTPT state at construction, so it is already
            // set before ExecuteTestcase runs; nothing in this class clears it.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        #endregion

        #region Methods

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Start_Service runs even when the case is not selected, and Stop_Service below runs
            // on both branches, so the two calls stay paired.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Messages are captured only for a selected case; an unselected case adds nothing
                // to qIvalidationhelpers, and if that list is otherwise empty ValidateTest reports
                // Error.
                ObjComm.startTestCase_V201(SectionID_V201.PRX_CPX_NEG_SUST, 3, 1, CoilType.Central);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRX, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            
            // Only the first helper is graded; any helpers added later are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                
                // ret takes the overload's return value, which stays false; the actual verdict is
                // read back from TestResultObject.
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }

        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;

            // One sub-result is built here and added to testobj on every path, unless an exception
            // is thrown, in which case only the debug log entry remains.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify logged SRQ/en packet elements changed is equal", 1);


            try
            {
                QIPhaseControl Negphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase);
                if (Negphase == null)
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun", -1);
                    testobj.AddTest(itest1);
                    return false;
                }
                // The request is matched by GP_CommandCode 0, and its reply is then located
                // through DP_Ack_Sel.
                QIMsg SRQ_EN = ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.GP_RgltrRqst, MsgDecodedEnum.GP_CommandCode, 0);
                if (SRQ_EN != null)
                {
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, SRQ_EN, "");
                    QIMsg resp = ObjComm.objhelper.GetQImessageResponse( Negphase.qIMsgs, SRQ_EN, MsgDecodedEnum.DP_Ack_Sel);

                    if (resp != null) 
                    {
                        // An ACK reply gives PASS, a NAK gives FAIL, and any other reply type
                        // gives Error.
                        if (resp.msgType == MsgType.DP_Ack)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc("Logged SRQ/en data packet is equals the number Nchanged of elements changes in Power transfer contract", -1);
                        }
                        else if (resp.msgType == MsgType.DP_Nak)
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("Logged SRQ/en data packet is not equals the number Nchanged of elements changes in Power transfer contract", -1);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.Error);
                            itest1.UpdateTestDesc("Tester not able to Complete the Negotiation Phase", -1);
                        }

                    }
                    else
                    {

                        itest1.UpdateTestResult(TestResult.Error);
                        // No reply at all is Error, stamped with the request's start time
                        // formatted in milliseconds.
                        itest1.UpdateTestDesc(string.Format("TPT failed to transmit response for SRQ/en at {0}", StaticHelpers.FormatTime(SRQ_EN.dStartTime, Units.MilliSeconds)), -1);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    // The mapping spans the whole phase, from the first start to the last stop; an
                    // empty message list makes First() throw, and the catch below only logs it.
                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest1, Negphase.qIMsgs.First().dStartTime, Negphase.qIMsgs.Last().dStopTime, "TPT failed to log SRQ/en data packet");
                }

                testobj.AddTest(itest1);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return ret;
        }
        /// <summary>
        /// Counts contract changes directly rather than using the reply. It adds one if the
        /// command-code 4 request has a GP_LoadPower other than 5, and one if the command-code 1
        /// request has a limit other than 5. It adds one more if any command-code 2 request exists,
        /// so the most is 3. The count is compared with Nchanged of the command-code 0 request. For
        /// example, load power 10, limit 5 and a code-2 request give 2, so Nchanged 2 passes and 1
        /// fails.
        /// </summary>
        private void CalculateNchanged_OldApproach(QITestResult testobj, QITestResult itest1, QIPhaseControl Negphase)
        {
            int ackcount = 0;
            double payload_CQ = 5;

            QIMsg request_x_y_a= ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.GP_RgltrRqst, MsgDecodedEnum.GP_CommandCode, 4);
            if (request_x_y_a != null)
            {
                double value = request_x_y_a.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_LoadPower).DecodedVal;
                if (value != payload_CQ) 
                {
                    ackcount++;
                } 
            }

            QIMsg request_x_y_b = ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.GP_RgltrRqst, MsgDecodedEnum.GP_CommandCode, 1);

            if (request_x_y_b != null)
            {
                double value = request_x_y_b.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQgp_PR2_ImmedConLimit).DecodedVal;
                if (value != payload_CQ) 
                {
                    ackcount++;
                } 
            }

            // The presence of a command-code 2 request alone counts as a change; its element
            // values are not compared.
            QIMsg request_x_y_c = Negphase.qIMsgs.FirstOrDefault(msg => (msg.msgType == MsgType.GP_RgltrRqst && (msg.iMsgElements.GetMsgElement(MsgDecodedEnum.GP_CommandCode).DecodedVal == 2)));
            if (request_x_y_c != null) 
            {
                ackcount++;
            }
                                  

            QIMsg EN_data = ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.GP_RgltrRqst, MsgDecodedEnum.GP_CommandCode, 0);
            if (EN_data != null)
            {
                ObjComm.objhelper.UpdateTestResultswithMapping(itest1, EN_data, "");
                double Payload = EN_data.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQengnx_Nchanged).DecodedVal;
                
                itest1.UpdateTestResult(Payload == ackcount ? TestResult.PASS : TestResult.FAIL);
                itest1.UpdateTestDesc(Payload == ackcount ? " Parameter of all logged SRQ/en data packet equals the number Nchanged of elements changed in the Power Transfer Contract" : "Parameter of all logged SRQ/en data packet differs from the number Nchanged of elements changed in the Power Transfer Contract", -1);
            }
            // itest1 is added even when no command-code 0 request is found, keeping whatever
            // result it was created with.
            testobj.AddTest(itest1);
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();
            // Builds a status message with an empty element list and 1 as the second argument;
            // ExecuteTestcase passes it to waitforvalidMsgs.
            StatusMessage StatusObj = new StatusMessage(lst, 1);
            return StatusObj;
        }

        #endregion
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            // Always true, so this check never blocks validation.
            return true;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Returns true without reading its arguments; grading in this class goes through the
            // public ValidateTest overload.
            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
