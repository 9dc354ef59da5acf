/*
 * Runs a configuration-phase test and checks the data packets the base station sends in the
 * session that contains its configuration packet. ExecuteTestcase starts configuration-phase case
 * 13 with one PRx CPX configuration and stores the captured messages. ValidateSubtest takes the
 * first attach/detach group that contains a Configuration message and keeps its Data packets. From
 * those, it collects the ones that follow the first power control hold-off packet, up to the
 * Configuration packet. It then checks that the collection holds EPR_AC1_5_ENA packets and has no
 * more than seven entries, adding each result to the test result.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using AppFrameWork;

using QiDataResultsModel;

using static WelvoTra.ModuleHelperTPT;
#endregion
namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.ConfigurationPhase
{

    public class TD_8_2_6_PRX_CPX_CFG_S04_PCH_001 : iTestCase
    {
        #region
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_6_PRX_CPX_CFG_S04_PCH_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Set at construction, so the configuration phase check is active from object
            // creation.
            testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                int noOfPRx_CPXCfg = 1;
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 13, noOfPRx_CPXCfg);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)StatusMessageSource.CharacterizationTest));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                // Only index 0 is validated. An empty list, from an unselected test or a skipped
                // run, becomes Error.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }               
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return status;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            QITestResult sdChange = new QITestResult("TD_8_2_6 : Log the packets between ID or XID data packets and CFG packet", 1);
            QITestResult pchpackets = new QITestResult("TD_8_2_6 : Verify PCH packets", 2);
            QITestResult packets = new QITestResult("TD_8_2_6 : Verify the packets between ID or XID data packets and CFG packet", 3);
            try
            {
                // Splits all captured messages into attach/detach groups, each a list of messages
                // searched below.
                var idattachdetach = GetAttachDetachPair(QiPktData.allmgs);
                List<QIMsg> idtodigital = new List<QIMsg>();
                if (idattachdetach.Count > 0)
                {
                    for (int i = 0; i < idattachdetach.Count; i++)
                    {
                        // Stops at the first group holding a Configuration message and keeps only
                        // its Data-category messages, in their list order.
                        if (idattachdetach[i].Find(x => x.msgType == MsgType.Configuration) != null)
                        {
                            idtodigital.AddRange(idattachdetach[i].FindAll(x => x.msgCategory == MsgCategory.Data).Cast<QIMsg>());
                            break;
                        }
                    }
                    if (idtodigital.Count > 0)
                    {
                        // Builds a comma-separated list of the data packets' enum descriptions,
                        // ending in a trailing comma and space, as the logged packet list.
                        string strlist = "";
                        foreach (QIMsg qi in idtodigital)
                        {
                            strlist += $"{qi.msgType.GetEnumDescription()}, ";
                        }

                        sdChange.UpdateTestDesc(strlist ?? "");
                        sdChange.UpdateTestResult(TestResult.PASS);
                        List<QIMsg> dtlist = new List<QIMsg>();
                        bool flag = false;
                        // Collects packets after the first hold-off packet up to the first
                        // Configuration packet, excluding hold-off, PFD and Configuration types.
                        // For example, ID, PCH, A, B, PCH, CFG gives [A, B]. Packets before the
                        // first hold-off are never counted.
                        foreach (QIMsg item in idtodigital)
                        {
                            if (item.msgType == MsgType.Power_Control_Hold_off)
                                flag = true;
                            if (flag)
                            {
                                if (item.msgType != MsgType.Power_Control_Hold_off && (int)item.msgType != (int)MsgType.PFD && item.msgType != MsgType.Configuration)
                                    dtlist.Add(item);

                                // The Configuration check sits inside the flag branch, so a
                                // Configuration packet before any hold-off packet does not end the
                                // scan.
                                if (item.msgType == MsgType.Configuration)
                                {
                                    flag = false;
                                    break;
                                }
                            }
                        }

                        if (dtlist.Count > 0)
                        {
                            // Counts EPR_AC1_5_ENA packets in the collected list and reports that
                            // count as the PCH packets received.
                            var PchCount = dtlist.FindAll(x => x.msgType == MsgType.EPR_AC1_5_ENA);
                            if (PchCount.Count > 0)
                            {
                                pchpackets.UpdateTestResult(TestResult.PASS);
                                pchpackets.UpdateTestDesc($"TPT received {PchCount.Count} PCH packets");
                            }
                            else
                            {
                                pchpackets.UpdateTestResult(TestResult.FAIL);
                                pchpackets.UpdateTestDesc("TPT didn't received PCH packet");
                            }
                            testobj.AddTest(pchpackets, true);

                            // Up to seven collected packets pass, and eight or more fail.
                            if (dtlist.Count > 7)
                            {
                                packets.UpdateTestResult(TestResult.FAIL);

                            }
                            else
                            {
                                packets.UpdateTestResult(TestResult.PASS);
                            }
                            packets.UpdateTestDesc($"TPT received {dtlist.Count} packets between ID or XID data packets and CFG packet");
                            testobj.AddTest(packets, true);

                        }
                        else
                        {
                            // An empty collection, from no hold-off packet or only excluded types
                            // before the Configuration packet, is reported as a PCH Error, and the
                            // count check is skipped.
                            pchpackets.UpdateTestResult(TestResult.Error);
                            pchpackets.UpdateTestDesc("BSUT failed to send PCH packet");
                            testobj.AddTest(pchpackets, true);

                        }

                    }
                    else
                    {
                        // Reached when no group contains a Configuration message or that group has
                        // no Data packets. The Error goes on testobj itself rather than on a
                        // sub-result.
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("BSUT failed to send CFG packet");
                    }
                }
                else
                {
                    // Having no attach/detach groups at all is reported as an Error on testobj.
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and sub-results already added stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return status;
        }
    }
}
