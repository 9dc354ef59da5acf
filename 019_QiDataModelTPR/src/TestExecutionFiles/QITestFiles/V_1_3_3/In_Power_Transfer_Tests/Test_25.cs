/*
 * Checks that the transmitter keeps delivering power when the TPR5 coil is driven to a target load
 * of 1000. RunFOD configures the load limits, asks the operator to place the coil, runs the
 * sequence and then reads the new assertion messages. If both the test-start and NAK events
 * appear, it walks back to the last load command to check its value and that the load was held for
 * at least 60 time units before the test started. Otherwise it measures how long power stayed on
 * after the 1000 load was set, using an abort message as the end point. iFWmsgCount marks where
 * the new assertions begin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using static TelroTraTPR.C3APILib_TPR;
using static AppFrameWork.Host;
using AppFrameWork.DataBaseInfo;
using static System.Windows.Forms.DataVisualization.Charting.Axis;
using static System.Linq.Enumerable;
using static AppFrameWork.FWAppObj;
using System.Windows.Forms;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// iFWmsgCount ties each run to its own slice of the shared assertion list.
    /// </summary>
    public class Test_25 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Capture, run, validation-helper storage and capture stop all happen only when the
            // test case is selected.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId, null, false);
                // Reset to 0 so the slice in RunFOD starts at the beginning of this capture's
                // assertion list.
                iFWmsgCount = 0;
                QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                RunFOD(1000,testCase.TestResultObject);
                // Stores the messages from before power transfer for the FODT subtest with the
                // TPR_5 coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.FODT, CoilType.TPR_5));

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            return bRetVal;
        }

        private int iFWmsgCount = 0;
        private int icount = 0;
        public override bool ValidateTest()
        {
            bool bRetVal = false;
           
            return bRetVal;
        }

        /// <summary>
        /// Writes its verdict into qITestResult; any exception during setup or analysis is logged
        /// and the method still returns.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA,QITestResult qITestResult)
        {
            bool ret = false;
            try
            {
                // The minimum load of 50 is passed to ConfigureMinimumLoad; the maximum comes from
                // the caller, which passes 1000.
                int i_pingCurrent_mA = 50;
                double maxsignalcurrent = 0;
              

                icount++;
                FWAppObj.FWHost.ShowMessage("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_5, true, true);
                 // The FOD flag is set before the sequence starts, together with the 600 duration
                 // written to the shared library field.
                 QIHelper.IsFODTestEnabled = true;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
               ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(i_pingCurrent_mA, 1);
               C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
               FWAppObj.FWHost.ShowMessage("Place TPR5 Coil on BSUT and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
               // The extra prompt appears only when a radial offset is required; the offset shown
               // comes from the database entry for this test case, cast to RfoDataModelC3.
               if(ObjComm.objhelper.IsReqRadialOffsetofRFO())
               {
                 var rfos= AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.UsedRFOList);
                 FWAppObj.FWHost.ShowMessage(string.Format("Position the TPR with a {0}mm lateral offset with the PTx coil, then click Ok", ((RfoDataModelC3)rfos).RADIAL_OFFSET_OF_TPR), FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);

               }
               ObjComm.StartTestCase_V_1_3(1, CoilType.TPR_5, SectionID.In_Power_Transfer, false, true, null, false, -1, true);
               ObjComm.HwCoilAction(testCase.TestCaseEnum);
               
               // Waits for valid messages starting at iFWmsgCount; the analysis below reads what
               // has arrived by then.
               ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, iFWmsgCount);
  
                // Takes only the assertions added since iFWmsgCount, then moves the marker to the
                // end so a later run does not read them again.
                List<AssersionMsg> assersionandQMsgs = ObjComm.m_StrmSrv.FWAserMsgList.GetRange(iFWmsgCount, ObjComm.m_StrmSrv.FWAserMsgList.Count - iFWmsgCount);
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;

                AssersionMsg PT_TestStart = assersionandQMsgs.Find(x => x.testStatus == TestStatus.TestStart);
                AssersionMsg TPR_TestOverandsendNak = assersionandQMsgs.Find(x => x.testStatus == TestStatus.TestOverAndSendNak);

                // Both events present means the test started and then ended with a NAK, so the
                // load command before the start is checked.
                if (PT_TestStart != null && TPR_TestOverandsendNak != null)
                {
                    // Walks backwards from the entry just before the test start to find the most
                    // recent SetELoadCmdMsg; the loop stops at index 1, so entry 0 is never read.
                    int ieloadMsgIndex = PT_TestStart.iMsgInd - 1;
                    while (ieloadMsgIndex > 0)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[ieloadMsgIndex].msgType == MsgType.SetELoadCmdMsg)
                        {
                            maxsignalcurrent = ObjComm.m_StrmSrv.FWAserMsgList[ieloadMsgIndex].EloadValue;

                            // An exact value of 1000 counts as reaching the target; any other
                            // value fails and the value is quoted in the description.
                            if (maxsignalcurrent == 1000)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("TPR switched to target Load Power level");

                                // PASS is overwritten with FAIL when the test started less than 60
                                // time units after the load command stopped; for example, a stop
                                // at 100 and a start at 150 give 50, which fails.
                                if (((PT_TestStart.dStartTime) - ObjComm.m_StrmSrv.FWAserMsgList[ieloadMsgIndex].dStopTime) < 60)
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("Power Transmitter unable to operate in target Load Power level for at least 1 minute.");
                                }
                               
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("BSUT Unable to regulate or removed power signal at " + maxsignalcurrent.ToString() + " mA, Expected Target power is 5W.");
                            }
                            // Only the nearest load command is judged, even if older ones exist.
                            break;
                        }
                        ieloadMsgIndex--;
                    }



                }
                else
                {
                   
                    // Without a test start, the NAK shows the run ended, and the time from setting
                    // 1000 until the abort decides the result.
                    if (TPR_TestOverandsendNak != null)
                    {
                        // Searches the whole assertion list, not only the new slice, for the first
                        // entry with a load value of 1000.
                        AssersionMsg Assersion_maxcurrent = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.EloadValue == 1000);
                        if (Assersion_maxcurrent != null)
                        {
                            // The end point is taken from the first abort assertion after the 1000
                            // load was set; when there is none, the last AbortSequence Qi message
                            // is used instead.
                            AssersionMsg TPRAbortmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.dStartTime > Assersion_maxcurrent.dStartTime && x.msgType == MsgType.abortPsmsgType);
                            QIMsg qIAbortomg = null;
                            double dabortmsgStartTime = -1;
                            if (TPRAbortmsg is null)
                            {
                                // Scans from the end of the list down to index 1, so the latest
                                // AbortSequence wins and entry 0 is never checked.
                                for (int i = ObjComm.m_StrmSrv.QiMsgList.Count - 1; i > 0; i--)
                                {
                                    if (ObjComm.m_StrmSrv.QiMsgList[i].msgType == MsgType.AbortSequence)
                                    {
                                        qIAbortomg = ObjComm.m_StrmSrv.QiMsgList[i];
                                        dabortmsgStartTime = qIAbortomg.dStopTime;
                                        break;
                                    }
                                }

                            }

                            else
                            {
                                dabortmsgStartTime = TPRAbortmsg.dStopTime;
                            }

                            // dabortmsgStartTime stays at -1 when no abort was found, which leads
                            // to the plain FAIL below.
                            if (dabortmsgStartTime > 0)
                            {
                                // A gap over 60 passes; for example, the 1000 load set at 20 and
                                // an abort stop time of 95 give 75, which passes.
                                double diff = (dabortmsgStartTime - Assersion_maxcurrent.dStartTime);
                                if (diff > 60)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("Power Transmitter Product does not remove the Power Signal");
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("Power Transmitter removed power signal unexpectedly with in 1 min");
                                }

                            }

                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("Power Transmitter removed power signal unexpectedly");
                            }



                        }
                        else
                        {
                            // No entry with a load of 1000 means power was removed before the
                            // target load was reached.
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc("Power Transmitter removed power signal before 1000mA, Expected Target power is 5W.");
                        }




                    }

                    else
                    {
                        // Neither the test start nor the NAK was seen, so the run cannot be judged
                        // and is marked NA.
                        qITestResult.UpdateTestResult(TestResult.NA);
                        qITestResult.UpdateTestDesc("Testcase encountered unexpected error, please re-run again");
                    }

                   
                }

            }
            catch (Exception qiexcep)
            {
                // The exception is written to the debug log with the test ID, so the result keeps
                // whatever was set before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + qiexcep);
            }

            return ret;
        }

        /// <summary>
        /// This test sets no per-subtest check of its own and accepts every subtest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testCase, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }

}
