/*
 * Runs one power transfer test and checks that, in the longest calibration phase found, every data
 * packet is a Control Error, the null packet, or a 1-byte received power packet with an accepted
 * value. ExecuteTestcase starts test 12 and stores the capture. ValidateTest passes it to
 * ValidateSubtest, which grades a single subtest. The scan stops early at the first packet that
 * ends it, whether that packet passes or fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static QiDataResultsModel.QITestResult;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /*    Title: PRx_CPx_POW_S11_CAL_001. Data packets in Calibration Phase
     ADT_VER_V13_RSP_033
    5.2.4.6  
     *  CAl_VER_V13_002     3.2.3.2
    Partially Covered: CAl_VER_V13_001   
        */
    public class PRX_CPX_POW_S11_CAL_001 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_CAL_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool _exe = false;
            ObjComm.Start_Service(testCase.TestId);


            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test index 12 with the standard 50 W coil. AddStatusMsgs supplies no status
                // elements, so the wait is not tied to any particular packet.
                ObjComm.startTestCase_V201(SectionID_V201.POWER_TRANSFER_PHASE_1_3, 12, 1, (CoilType.COIL__Standard_50_W));
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.S11, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return _exe;
        }

        public override bool ValidateTest()
        {
            bool _val = false;
            try
            {

                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WarnMode, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, e.ToString()));
            }
            return _val;
        }

        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify data packets in Calibration Phase", 1);
            try
            {
                // The same phase lookup as the sibling tests, applied to Calibration_Phase. A
                // missing phase and a phase with no data packets both give INCONCLUSIVE
                // "Calibration Phase not found".
                QIPhaseControl MaxqiPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qiPktData, Phase_Type.Calibration_Phase, MsgType.Power_Transmitter_Data_Not_Available, true);
                if (MaxqiPhase != null)
                {
                    //Backward transition check not required

                    List<QIMsg> vaildMsgs = MaxqiPhase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DATA);
                    // -1 only marks that no RP/1 value has been decoded yet; it is overwritten
                    // before any comparison.
                    double _vDes = -1;
                    //need to exclude CE packets
                    if (vaildMsgs.Count > 0)
                    {
                        // Starts as PASS, so the result changes only when updateFailCriteria sets
                        // FAIL.
                        itest1.UpdateTestResult(TestResult.PASS);
                        foreach (var item in vaildMsgs)
                        {
                            // Control Error and null packets are skipped without ending the scan.
                            if (item.msgType == MsgType.Control_Error) continue;

                            if (item.msgType == ObjComm.objhelper.GetNullPkt()) continue;


                            // Compared as integers. The value is read from the element keyed
                            // PING_FREQUENCY.
                            if ((int)item.msgType == (int)MsgType.RP_1BYTE)
                            {
                                _vDes = item.iMsgElements.GetMsgElement(MsgDecodedEnum.PING_FREQUENCY).DecodedVal;
                                // A value of 0 or 4 ends the scan with the result still PASS. For
                                // example, in CE, RP/1=1, RP/1=0, SIG, the SIG packet is never
                                // checked, and the result is PASS.
                                if (_vDes == 0 || _vDes == 4)
                                {
                                    break;
                                }
                                // Values 1 and 2 let the scan continue. Any other value fails on
                                // that packet.
                                if (!(_vDes == 1 || _vDes == 2))
                                {
                                    updateFailCriteria(itest1, item);
                                    break;
                                }
                            }
                            else
                            {
                                // Any other data packet type fails immediately, and the scan stops
                                // there.
                                updateFailCriteria(itest1, item);
                                break;
                            }
                        }
                        // The PASS mapping spans the first to the last data packet of the phase,
                        // even when the scan stopped early.
                        if (itest1.TestResult == TestResult.PASS)
                        {
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest1, vaildMsgs?.FirstOrDefault()?.GlobalPktIndex ?? 0, vaildMsgs?.FirstOrDefault()?.dStartTime ?? 0, vaildMsgs?.LastOrDefault()?.dStopTime ?? 0,
                                    "All logged data packets are in the set { CE, RP/1, RP/2}");
                        }
                        testobj.AddTest(itest1);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc("Calibration Phase not found");
                        testobj.AddTest(itest1);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("Calibration Phase not found");
                    testobj.AddTest(itest1);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WarnMode, string.Format("{0} {1}", MethodInfo.GetCurrentMethod().Name, e.ToString()));
            }
        }

        /// <summary>
        /// Sets FAIL and maps it to the offending packet. The caller still adds the subtest to
        /// testobj afterwards.
        /// </summary>
        private void updateFailCriteria(QITestResult itest1, QIMsg item)
        {
            itest1.UpdateTestResult(TestResult.FAIL);
            ObjComm.objhelper.UpdateTestResultswithMapping(itest1, item, "logged data packets contains one or more data packets that are not in the set { CE,RP/1, RP/2 }.");
        }
        /// <summary>
        /// Function to update and add the Status Messages
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Returns a StatusMessage with an empty element list.
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            return new StatusMessage(statusMessages);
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
