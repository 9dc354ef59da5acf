/*
 * Checks the time value carried in the PRx's PCH packet. The constructor reads from the ESDF
 * whether PCH is supported, and ValidateSubtest reports that only as an Info line. Pass or fail
 * rests on the first PCH packet in the capture, whose time must be 5 to 100 ms inclusive.
 * ExecuteTestcase must run first to store the capture that ValidateTest passes on.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{    
    /// <summary>
    ///  Refer Readme to understand more about this test case and KRx_INT_SDF_007 test Cases 
    /// </summary>
    public class PRX_CPX_CFG_S04_PCH_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Used only to label the Info sub-result; it does not change pass or fail.
        /// </summary>
        bool isPCHSupported;
        public PRX_CPX_CFG_S04_PCH_002()
        {
            
            // The same shared static flag that the other configuration tests set.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;

            
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PeriodicCommunicationsHandshake, out isPCHSupported);
            
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(this.testCase.TestId);           
            if (this.testCase.TestResultObject.m_IsSelected)//To avoid re-execution
            {
                // Waits until a PCH packet is logged; the numeric arguments are passed through as
                // given.
                ObjComm.startTestCase_V201(SectionID_V201.CFG_MESSAGES, 7, 1);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());//Added on 03-Jan to support negotiation phase sending a state prior to NPP
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.RPx, this.testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            try
            {
                // Only the first stored capture is validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            QITestResult Test_Config_Check = new QITestResult("Verify PCH packet", 1);
            string pchval = isPCHSupported ? "Enabled" : "Disabled";
            // Added before the try, so the Info line appears even if the checks below throw.
            QITestResult log = new QITestResult("Info : PCH field is "+pchval+" in SDF", 2);
            log.UpdateTestResult(TestResult.Info);
            testobj.AddTest(log);
            try
            {
                //Get all QI Packets in List<List<QIMsg>>  Received
                var allpktList = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);//To log all packets sent by TPT
                // The grouping serves only to confirm that something was captured; the PCH packet
                // itself is looked up in QiPktData.qIMsgs.
                if (allpktList.Count > 0)
                {
                    // Only the first PCH packet is checked.
                    QIMsg msg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Power_Control_Hold_off);
                    if (msg != null)
                    {
                        var chval = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.PeriodicCommunicationsHandshakeTimeInMs);//Currently we are considering min 5ms
                        // The range is inclusive: 5 and 100 pass, while 4 and 101 fail.
                        if (chval.DecodedVal >= 5 && chval.DecodedVal <= 100)//value updated on 13th Jan 2020 as per spec 1.2.1 
                            Test_Config_Check.UpdateTestResult(TestResult.PASS);
                        else
                            Test_Config_Check.UpdateTestResult(TestResult.FAIL);
                        ObjComm.objhelper.UpdateTestResultswithMapping(Test_Config_Check, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, string.Format("TPT logged PCH Time is {0} ms, limit is 5 to 100 (both inclusive)", chval.DecodedVal));
                        // Records the PCH time as a millisecond measurement stamped with the
                        // packet's start time, whatever the check result.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PCH_Time, msg.dStartTime, chval.DecodedVal, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        testobj.AddTest(Test_Config_Check);
                    }
                    else
                    {
                        // Reported as Undefined with this text whether or not the ESDF enables
                        // PCH.
                        QITestResult ptnreceived = new QITestResult("Tester didn't received PCH data packet ,Eventhough PCH field is enabled in SDF", 0);                        
                        ptnreceived.UpdateTestResult(TestResult.Undefined);
                        testobj.AddTest(ptnreceived);
                    }
                }
                else
                {
                    // Sets the overall result object directly instead of adding a sub-result.
                    testobj.UpdateTestResult(TestResult.Undefined);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }


            return result;
        }

        /// <summary>
        /// Only the PCH packet is awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>()
            {
                new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1,MsgDecodedEnum.DONTCARE)
                {
                    strReceivedExpData = "TPT logged PCH packet.",
                    strNotreceivedExpData =  "TPT yet to log PCH packet, please wait until PRx sends PCH packet!"
                }
            };
            return new StatusMessage(elements, 1);
        }

        #region Abstract Methods
        public override void PreExecutionCheck()
        {
            
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Satisfies the abstract base and only returns true; the check lives in ValidateSubtest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }
        #endregion

    }
}
