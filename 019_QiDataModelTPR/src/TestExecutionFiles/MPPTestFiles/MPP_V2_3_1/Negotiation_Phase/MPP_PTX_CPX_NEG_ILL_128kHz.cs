/*
 * Runs an illegal-packet test in the negotiation phase and grades the result. ExecuteTestcase
 * turns the sub-test id into a message type with illegalPacketBasedOnEnum and builds that type's
 * byte list with IllegaByteList. It passes the list to startTestCase_MPP before starting POL,
 * placing the coil and waiting for messages. The capture is stored as one QIvalidationhelper,
 * which ValidateTest later reads, so ValidateTest must run afterwards. ValidateSubTest passes the
 * capture to MPP_PTX_CPX_NEG_ILL_128kHz_MPP_Helper, whose four checks run in a fixed order and
 * fill the shared result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Negotiation_Phase
{
    /// <summary>
    /// Reached only through the TCExecutionAbstract overrides; its two private methods exist only
    /// to turn the sub-test id into the bytes that are injected.
    /// </summary>
    class MPP_PTX_CPX_NEG_ILL_128kHz : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            //Not needed for this test
        }

        /// <summary>
        /// Test Purpose MPP: 1.9.1
        /// Test Title: 2.3.1 MPP_PTX_CPX_NEG_ILL_128kHz
        /// </summary> 
        public override bool PreValidationCheck()            
        {
          // Validation here never depends on a precondition.
          return true;
        }

        /// <summary>
        /// Test Purpose MPP: 1.9.1
        /// Test Title: 2.3.1 MPP_PTX_CPX_NEG_ILL
        /// Executes the test case in open environment
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Stays false; the capture stored in qIvalidationhelpers carries the outcome.
            bool retval = false;
            double startTime = 10;

            ObjComm.Start_Service(testCase.TestId, null, false);
            // When the test is not selected, no bytes are built and no helper is stored, so
            // ValidateTest marks the test INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType currCoil = CoilType.FSS;
              
                //Send Illegal packets to PRU
                MsgType illegalMsgType = illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // For example, an Illegal_AdEx sub-test maps to MsgType.AdEx, and the list becomes
                // the AdEx type byte followed by 0xff.
                List<byte> illegalByteList = IllegaByteList(illegalMsgType);


                // The illegal byte list goes in as the sixth argument, and the slot after it is 0
                // here.
                ObjComm.startTestCase_MPP(11, currCoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, illegalByteList, 0, 0, false, true, -1);
                
                // POL is started with HPP as the coil type, and only then is the FSS coil placed.
                ObjComm.Pol_UserInteractions(TestAction.STARTPOL, CoilType.HPP, true, true);
                //Place FSS coil on Base
                ObjComm.Pol_UserInteractions(TestAction.Place, currCoil, true, true);

                //Wait till valid messages are received
                ObjComm.waitforvalidMsgs(startTime, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The updated messages are taken after the wait, together with the coil used; only
                // this first entry is read during validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, currCoil));    
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retval;
        }
        
        /// <summary>
        /// Validates only qIvalidationhelpers[0] and then passes TestResultObject's own TestResult
        /// back through UpdateTestResult. An empty list means nothing was captured and gives
        /// INCOMPLETE.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return retval;
        }

        /// <summary>
        /// Validates time taken to re-establish communication after receving an invalid packet during Negotiation phase
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retval = false;

            // The helper gets the comm object, the capture, the test case and the result object
            // through the initializer. Its ValidateSubTest, ValidateTrestartAftIllegal,
            // ValidatefoptAftIllegal and ValidateVrect then run in that order.
            try
            {
                //Validate Subtest
                MPP_PTX_CPX_NEG_ILL_128kHz_MPP_Helper Neg = new MPP_PTX_CPX_NEG_ILL_128kHz_MPP_Helper
                {
                    ObjComm = ObjComm,
                    QiPktData = QIPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };
                // If any of these checks throws, the checks after it are skipped and the exception
                // is logged below.
                Neg.ValidateSubTest(true);
                Neg.ValidateTrestartAftIllegal();
                Neg.ValidatefoptAftIllegal();
                Neg.ValidateVrect();

                //Collect test results
                testobj = Neg._testobj;               
            }
            catch (Exception exp)
            {
                // Only exp.Message is logged, so the stack trace is not written.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Assert, "MPP_PTX_CPX_NEG_ILL_128kHzValidateSubTest" + exp.Message);
            }


            return retval;
        }

        /// <summary>
        /// Maps the sub-test id onto the message type to inject. Any id not in the table gives
        /// MsgType.Unknown, which IllegaByteList answers with its two-byte fallback. Illegal_ACK
        /// maps to SSTRENGTH.
        /// </summary>
        private MsgType illegalPacketBasedOnEnum(int testCaseID)
        {
            switch (testCaseID)
            {
                case (int)MPP_NEG_Phase_OE_128.Illegal_ACK:
                    return MsgType.SSTRENGTH;
                case (int)MPP_NEG_Phase_OE_128.Illegal_PRU_Static:
                    return MsgType.PRUStatic;
                case (int)MPP_NEG_Phase_OE_128.Illegal_PRU_Dynamic:
                    return MsgType.PRUDynamic;
                case (int)MPP_NEG_Phase_OE_128.Illegal_AdEx:
                    return MsgType.AdEx;
                case (int)MPP_NEG_Phase_OE_128.Illegal_PTX_Proprietary:
                    return MsgType.PTXProprietary;                  
                case (int)MPP_NEG_Phase_OE_128.Illegal_PRU_Authentication:
                    return MsgType.PRUAuthenticate;                   
                case (int)MPP_NEG_Phase_OE_128.Illegal_PRU_Response:
                    return MsgType.PRUAuthenticateResponse;                   
                case (int)MPP_NEG_Phase_OE_128.Illegal_PRU_ConfigPkt:
                    return MsgType.Configuration;                    
                case (int)MPP_NEG_Phase_OE_128.Illegal_PRU_Proprietary:
                    return MsgType.GenProprietary;
                case (int)MPP_NEG_Phase_OE_128.Illegal_PRU_CompatibilityMode:
                    return MsgType.PRUCompatibleMode;               
                case (int)MPP_NEG_Phase_OE_128.Illegal_Attach:
                    return MsgType.Attach;
                case (int)MPP_NEG_Phase_OE_128.Illegal_PTX_ResetMsg:
                    return MsgType.PTXReset;                  
                case (int)MPP_NEG_Phase_OE_128.Illegal_SStregth_Request:
                    return MsgType.GetSSTRENGTH;                  
                case (int)MPP_NEG_Phase_OE_128.Illegal_Digital_Ping_Control:
                    return MsgType.DigPingControl;
                default:
                    return MsgType.Unknown;
            }
        }

        /// <summary>
        /// Builds a new list on each call. For SSTRENGTH, PRUStatic, PRUDynamic, AdEx,
        /// Configuration, GenProprietary, GetSSTRENGTH and DigPingControl, the first byte is the
        /// enum value cast to byte. The other six types start with a fixed literal byte. Lengths
        /// run from two bytes up to nine, as for PRUCompatibleMode.
        /// </summary>
        private List<byte> IllegaByteList(MsgType illegalMsgType)
        {
            List<byte> retval = new List<byte>();
            // The branches are tested in order, and each MsgType value can match at most one of
            // them.
            if (illegalMsgType == MsgType.SSTRENGTH)
            {
                retval.Add((byte)MsgType.SSTRENGTH);
                retval.Add((byte)0x09);
            }
            else if (illegalMsgType == MsgType.PRUStatic)
            {
                retval.Add((byte)MsgType.PRUStatic);
                retval.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.PRUDynamic)
            {
                retval.Add((byte)MsgType.PRUDynamic);
                retval.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.AdEx)
            {
                retval.Add((byte)MsgType.AdEx);
                retval.Add((byte)0xff);
            }
            else if (illegalMsgType == MsgType.PTXProprietary)
            {
                // Like the PRUAuthenticate, PRUAuthenticateResponse, PRUCompatibleMode, Attach and
                // PTXReset branches, this one starts with a literal byte instead of the cast enum
                // value.
                retval.Add((byte)0x48); 
                retval.Add((byte)0x08);
                retval.Add((byte)0x09);
                retval.Add((byte)0xff);
                retval.Add((byte)0xff);
            }
            
            else if (illegalMsgType == MsgType.PRUAuthenticate)
            {
                retval.Add((byte)0x38);
                retval.Add((byte)0x01);
                retval.Add((byte)0x09);
                retval.Add((byte)0x04);                           
            }
            else if (illegalMsgType == MsgType.PRUAuthenticateResponse)
            {
                retval.Add((byte)0x26);
                retval.Add((byte)0x10);
                retval.Add((byte)0xff);              
            }
            else if (illegalMsgType == MsgType.Configuration)
            {
                // One type byte followed by five bytes of 0x10, six bytes in all.
                retval.Add((byte)MsgType.Configuration);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
            }
             else if (illegalMsgType == MsgType.GenProprietary)
            {
                retval.Add((byte)MsgType.GenProprietary);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.PRUCompatibleMode)
            {
                // The longest list: two leading bytes followed by seven bytes of 0x10.
                retval.Add((byte)0x81);
                retval.Add((byte)0xfe);                
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.Attach)
            {
                retval.Add((byte)0x19); 
                retval.Add((byte)0x09);
            }
            else if (illegalMsgType == MsgType.PTXReset)
            {
                retval.Add((byte)0x58);
                retval.Add((byte)0x20);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
                retval.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.GetSSTRENGTH)
            {
                retval.Add((byte)MsgType.GetSSTRENGTH);
                retval.Add((byte)0x09);
            }
            else if (illegalMsgType == MsgType.DigPingControl)
            {
                retval.Add((byte)MsgType.DigPingControl);
                retval.Add((byte)0x10);
            }            
            else
            {
                // Used for MsgType.Unknown and for any type without a branch above, so an unmapped
                // sub-test still sends two bytes.
                retval.Add((byte)0xff);
                retval.Add((byte)0xff);
            }
            return retval;
        }
        
    }
}
