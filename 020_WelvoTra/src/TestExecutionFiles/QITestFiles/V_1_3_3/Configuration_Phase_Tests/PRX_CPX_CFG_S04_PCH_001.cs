/*
 * Checks what a PRx sends between its Identification packet and its Configuration packet, with
 * attention to PCH packets. ExecuteTestcase runs the tester until Identification, Configuration
 * and PCH packets are logged, then stores the capture; ValidateTest passes the first stored
 * capture to ValidateSubtest. That method takes the first message group containing a Configuration
 * packet and collects the packets lying between the first Identification packet and the next
 * Configuration packet. It then reports whether any of them are PCH packets and whether there are
 * seven or fewer in total.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    public class PRX_CPX_CFG_S04_PCH_001 : TCExecutionAbstract
    {
        public PRX_CPX_CFG_S04_PCH_001()
        {
           
            // The same shared static flag that the other configuration tests set in their
            // constructors.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(this.testCase.TestId);           
            // An unselected test captures nothing, which makes ValidateTest report Undefined.
            if (this.testCase.TestResultObject.m_IsSelected)//To avoid re-execution
            {
                ObjComm.startTestCase_V201(SectionID_V201.CFG_MESSAGES, 6, 1);
                // Waits on the three packets listed by AddStatusMsgs; the numeric arguments are
                // passed through as given.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());//Added on 03-Jan to support negotiation phase with CFg prior to NPP.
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
            // Sub-result titles carry the test ID from the spec-version details and are numbered 1
            // to 3.
            QITestResult Test_Config_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+": Log the packets between ID or XID data packets and CFG packet", 1);
            QITestResult Test_countpck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify PCH packets", 2);
            QITestResult Test_interframe = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify the packets between ID or XID data packets and CFG packet", 3);
           
            try
            {
 
                //Get all QI Packets in List<List<QIMsg>>  Received
                var allpktList = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);//To log all packets sent by TPT
                List<QIMsg> allpkts = new List<QIMsg>();
                // Group selection works as in PRX_CPX_CFG_S04_CFG_001: the first group holding a
                // Configuration packet, keeping only its RX_MESSAGES packets.
                if (allpktList.Count > 0)
                {
                    for (int i = 0; i < allpktList.Count; i++)//only digital ping 
                    {
                        if (allpktList[i].Find(x => x.msgType == MsgType.Configuration) != null)
                        {
                            allpkts.AddRange(allpktList[i].FindAll(x => x.msgCategory == MsgCategory.RX_MESSAGES).Cast<QIMsg>());//Added on 3rd Jan 2020 //To support Neg phase which starts with QiPing
                            break;
                        }
                    }

                    if (allpkts.Count > 0)
                    {
                        //display the logged packets
                        string dispmsg = "";
                        // Builds a list of each packet type's enum description, with a trailing
                        // separator; three packets give "A, B, C, ".
                        foreach (var item in allpkts)
                        {
                            dispmsg = dispmsg + EnumHelper.GetEnumDescription(item.msgType) + ", ";
                        }
                        // Sub-result 1 gets this list and PASS whenever the group has any packet.
                        Test_Config_Check.UpdateTestDesc(dispmsg);
                        Test_Config_Check.UpdateTestResult(TestResult.PASS);

                        //get the first identification packet
                        var rsq = new List<QIMsg>();
                        // Becomes true at the first Identification packet, and the loop ends at
                        // the first Configuration packet after it. A Configuration packet seen
                        // before any Identification packet is skipped.
                        bool Ifcapstartpoint = false;
                    
                        foreach (var item in allpkts)
                        {
                            if (item.msgType == MsgType.Identification)
                                Ifcapstartpoint = true;
                            if (Ifcapstartpoint)
                            {
                                // Identification, RS and Configuration packets are not collected.
                                // Example: ID, PCH, PCH, CFG gives two PCH packets in rsq, while
                                // ID, RS, CFG leaves rsq empty.
                                if (item.msgType != MsgType.Identification && item.msgType != MsgType.RS && item.msgType != MsgType.Configuration)
                                    rsq.Add(item);                            
                                if (item.msgType == MsgType.Configuration)
                                {
                                    Ifcapstartpoint = false;//this last id pac                       
                                    break;
                                }
                            }
                        }
                    

                        //Check whehter PCH is received or not.
                        if (rsq.Count > 0)
                        {
                            //check no packet is received between ID and cfg
                            var msgpchlist = rsq.FindAll(x => x.msgType == MsgType.Power_Control_Hold_off);
                            // At least one PCH packet in the window passes, and the number found
                            // is reported.
                            if (msgpchlist.Count > 0)
                            {
                                Test_countpck.UpdateTestResult(TestResult.PASS);
                                Test_countpck.UpdateTestDesc(string.Format("PTx received {0} PCH packets", msgpchlist.Count));
                            }
                            else
                            {
                                Test_countpck.UpdateTestResult(TestResult.FAIL);
                                Test_countpck.UpdateTestDesc("PTx didn't received PCH packet");
                            }
                            testobj.AddTest(Test_countpck);

                            //this test case is an additional test case
                            if (rsq.Count > 7)
                            {
                                Test_interframe.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                Test_interframe.UpdateTestResult(TestResult.PASS);
                            }
                            Test_interframe.UpdateTestDesc(string.Format("PTx received {0} packets between ID or XID data packets and CFG packet", rsq.Count));
                            testobj.AddTest(Test_interframe);

                        }
                        else
                        {
                            // An empty window is reported as PASS for the PCH check, and
                            // sub-result 3 is not added.
                            Test_countpck.UpdateTestResult(TestResult.PASS);
                            Test_countpck.UpdateTestDesc("PTx didn't logged any packets between ID/XID - CFG.");
                            testobj.AddTest(Test_countpck);
                        }

                    }
                    else
                    {
                        // Sets the overall result object directly instead of adding a sub-result.
                        testobj.UpdateTestResult(TestResult.Undefined);
                        testobj.UpdateTestDesc("RPx failed to send CFG packet");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Undefined);
                    testobj.UpdateTestDesc("PTx unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the method name; the method returns false on every
                // path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }
        /// <summary>
        /// Lists the Identification, Configuration and PCH packets with their pending and logged
        /// texts; the count of 3 passed to StatusMessage equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>()
            {
                new StatusMessageElement(MsgType.Identification, false, 1,MsgDecodedEnum.DONTCARE)
                {
                    strReceivedExpData = "TPT logged Identification packet.",
                    strNotreceivedExpData =  "TPT yet to log Identification packet, please wait until PRx sends Identification packet!"
                },
                new StatusMessageElement(MsgType.Configuration, false, 2,MsgDecodedEnum.DONTCARE)
                {
                    strReceivedExpData = "TPT logged Configuration packet.",
                    strNotreceivedExpData =  "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!"
                },
                new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 3,MsgDecodedEnum.DONTCARE)
                {
                    strReceivedExpData = "TPT logged PCH packet.",
                    strNotreceivedExpData =  "TPT yet to log PCH packet, please wait until PRx sends PCH packet!"
                }
            };
            return new StatusMessage(elements, 3);
        }


        #region Abstract Methods
        /// <summary>
        /// Empty, so no setup runs before ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {
            
        }

        /// <summary>
        /// Always lets validation proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Satisfies the abstract base and only returns true; ValidateTest calls the lowercase-t
        /// ValidateSubtest instead.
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
