/*
 * Runs one negotiation-phase compliance test in two stages. ExecuteTestcase starts the service and
 * builds a list of six inserted General Request entries from two values returned by getGrqProps
 * and four from getReservedPowerTransmitterPackets. It then runs the session and stores the
 * captured messages in a validation helper. ValidateTest hands that helper to ValidateSubTest,
 * which confirms a negotiation phase was captured, walks a fixed chain of expected GRQ requests
 * after the SRQ/rpr, and measures the time to each response. The two header lists are shared
 * between the stages: execution fills them and validation reads them, so both calls must run on
 * the same instance in that order.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{

    /// <summary>
    /// Validation reads fields and helper entries that ExecuteTestcase fills, so ExecuteTestcase
    /// has to run first on the same instance.
    /// </summary>
    public class TEST_PTX_CPX_NEG_S09_TIM_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the four reserved request values used for the last four inserted GRQs.
        /// ValidateSubTest reads indexes 0 through 3, so an empty list at that point raises
        /// ArgumentOutOfRangeException, which the catch block there only logs.
        /// </summary>
        List<byte> randomGrqReservedHeaders = new List<byte>();
        /// <summary>
        /// Holds the two proprietary request values for the first two inserted GRQs. They are
        /// written in ExecuteTestcase and read by index 0 and 1 during validation, and the chain
        /// check expects them in the same order they were placed in the packet list.
        /// </summary>
        List<byte> randomGrqPropHeaders = new List<byte>();
        /// <summary>
        /// The useful output of this method is the helper appended to qIvalidationhelpers and the
        /// session state left by the ObjComm calls, not the returned flag.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool executionresult = false;
            // The service is started whether or not the test is selected, and on the normal path
            // Stop_Service at the end pairs with it on both branches.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
            // When the test is not selected, nothing is added to qIvalidationhelpers here, so
            // ValidateTest takes its capture-failure branch and reports FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Flat byte list of three-byte entries, one per packet to insert: two constant
                // bytes followed by the requested value taken from the header lists.
                List<byte> PowerTxseqpacketData = new List<byte>();
                

                // The helpers must return at least 2 and 4 values respectively. With fewer, the
                // loops below throw ArgumentOutOfRangeException before the session starts, and the
                // exception leaves ExecuteTestcase with the service still started.
                randomGrqPropHeaders = ObjComm.objhelper.getGrqProps(2);
                randomGrqReservedHeaders = ObjComm.objhelper.getReservedPowerTransmitterPackets(4);


                // Proprietary entries go first, then reserved ones, and this order is the order
                // ValidateSubTest walks. For example, props {a, b} and reserved {c, d, e, f} give
                // 7,1,a 7,1,b 7,1,c 7,1,d 7,1,e 7,1,f, which is 18 bytes in all.
                for (int i=0;i< 2; i++)
                {                   
                    PowerTxseqpacketData.Add(7); 
                    PowerTxseqpacketData.Add(1);                    
                    PowerTxseqpacketData.Add(randomGrqPropHeaders[i]);
                }

                for (int i = 0; i < 4; i++)
                {
                    PowerTxseqpacketData.Add(7);
                    PowerTxseqpacketData.Add(1);
                    PowerTxseqpacketData.Add(randomGrqReservedHeaders[i]);
                }
                
                // Receives the six three-byte entries built above. The literal 6 among the later
                // arguments matches that count of entries, so keep the two in step if the number
                // of inserted packets changes.
                ObjComm.StartTestCase_V_1_3(33, CoilType.Single_PTx, SectionID.Section_3, false, true, PowerTxseqpacketData, true, 6, true, 0, false, false,-1, QISpecVersion.QISpecV_110);
                // Two user-interaction steps follow in fixed order: the SRQ action, then the GRQ
                // action. Validation likewise looks for the SRQ/rpr before it walks the GRQ chain.
                ObjComm.Pol_UserInteractions(TestAction.Ptx_Send_NEG_SRQ, CoilType.PTx_In_Pos1, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.Ptx_Send_NEG_GRQs, CoilType.Single_PTx, true, true, false);

                // Waits on the condition from AddStatusMsgs, starting from the current
                // iFWmsupdateCount. The messages returned by Getupdatedmsgs then become the single
                // helper that ValidateTest reads at index 0.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Other, CoilType.Single_PTx));
            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return executionresult;
        }

        /// <summary>
        /// Reports FAIL with a rerun hint when execution left no helper. Otherwise it delegates to
        /// ValidateSubTest with the first helper, and the flag that method returns becomes this
        /// method's result.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current TestResult after ValidateSubTest has
                // added its sub-results to it.
                testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        /// <summary>
        /// Builds up to three sub-results on qITest: negotiation entry, the inserted sequence, and
        /// response timing. The checks are gated: the sequence and timing checks run only after the
        /// phase and message-count checks pass, and each GRQ step in the chain is tried only if the
        /// step before it matched. Any exception is logged, and sub-results added before it stay on
        /// qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {

                // qISRQID is added on both the pass and fail paths of the phase checks.
                // qIGRQseqTest and qiResponseseq are added only on the paths further in.
                QITestResult qISRQID = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation phase", 2);

                QITestResult qIGRQseqTest = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted Sequence", 3);
                              
                QITestResult qiResponseseq = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T_response of inserted packet sequence", 4);

                // Takes the negotiation-phase messages from GetMaxPhaseMsgs, keyed on
                // Specific_Request. A null result means no such phase was found, so only qISRQID
                // is failed and added.
                QIPhaseControl qiphasecontrol = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Negotiation_phase, MsgType.Specific_Request);              
                if (qiphasecontrol != null)
                {
                    qISRQID.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qISRQID);                 
                    // A phase with fewer than 18 messages stops the check here. qISRQID, already
                    // marked PASS and added above, is then updated to FAIL and added again.
                    if (qiphasecontrol.qIMsgs.Count >= 18)  
                    {
                        // get similar packets i.e, GRQ/[id/null/prop1/prop2/reservedX]
                        List<QIMsg> qIMsgsSimilarGRQ = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiphasecontrol.qIMsgs, MsgType.General_Request);
                        List<QIMsg> qImsgsInsertedGRQ = new List<QIMsg>();
                        // Eight matches the number of GRQs in the expected sequence: id, null, two
                        // proprietary and four reserved. With fewer, only qIGRQseqTest is failed,
                        // and no chain walk or timing is done.
                        if (qIMsgsSimilarGRQ.Count >= 8)
                        {
                            // verify packet sequence i.e, SRQ/rpr-GRQ/id-GRQ/null-GRQ/prop-GRQ/prop-GRQ/reserved-GRQ/reserved-GRQ/reserved-GRQ/reserved
                            QIMsg qiSRQprofiles = ObjComm.objhelper.GetExpectedQIMessage(qiphasecontrol.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.requestedData, 0x02);
                            // One slot per expected GRQ. Each slot is filled only when its step
                            // matches, and a step is reached only if all earlier slots were
                            // filled.
                            QIMsg qigrqid = null;
                            QIMsg qigrqnull = null;
                            QIMsg qigrqprofile1 = null;
                            QIMsg qigrqprofile2 = null;
                            QIMsg qigrqReserved1 = null;
                            QIMsg qigrqReserved2 = null;
                            QIMsg qigrqReserved3 = null;
                            QIMsg qigrqReserved4 = null;
                            if (qiSRQprofiles != null)
                            {
                                // Each step asks for the last GRQ in the phase with the wanted
                                // requested value, then re-checks the message type and the decoded
                                // requestedData before accepting it. 0x30 is the value this method
                                // reports as GRQ/id.
                                QIMsg lastqigrqid = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasecontrol.qIMsgs, MsgType.General_Request, MsgDecodedEnum.requestedData, 0x30, -1);
                                if (lastqigrqid != null && lastqigrqid.msgType == MsgType.General_Request)
                                {
                                    QIMsgElement iMsgElementsgrqReq = ObjComm.objhelper.GetQIdecodedElement(lastqigrqid.iMsgElements, MsgDecodedEnum.requestedData);
                                    if (iMsgElementsgrqReq != null && iMsgElementsgrqReq.DecodedVal == 0x30)
                                    {
                                        // Accepted packets are appended in chain order, so
                                        // qImsgsInsertedGRQ holds a leading run of id, null,
                                        // prop1, prop2 and reserved1 to reserved4. The timing loop
                                        // covers exactly the steps that matched.
                                        qImsgsInsertedGRQ.Add(lastqigrqid);
                                        qigrqid = lastqigrqid;
                                        qIGRQseqTest.UpdateTestDesc("Tester sent GRQ/id data packet at " + StaticHelpers.FormatTime(qigrqid.dStartTime, Units.Timestamp));
                                        qIGRQseqTest.UpdateTestDesc("GRQ/ID is sent next immediate to SRQ/rpr");
                                        // Records the id packet's global index and start and stop
                                        // times against the sequence sub-result. The later steps
                                        // add only description text.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIGRQseqTest, qigrqid.GlobalPktIndex, qigrqid.dStartTime,qigrqid.dStopTime);

                                        // 0x00 is the value this method treats as GRQ/null. As in
                                        // every step, the lookup receives the whole phase list and
                                        // the wanted value, with no earlier match passed in.
                                        QIMsg lastqigrqNull = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasecontrol.qIMsgs, MsgType.General_Request, MsgDecodedEnum.requestedData, 0x00, -1);
                                        if (lastqigrqNull != null && lastqigrqNull.msgType == MsgType.General_Request)
                                        {
                                            iMsgElementsgrqReq = ObjComm.objhelper.GetQIdecodedElement(lastqigrqNull.iMsgElements, MsgDecodedEnum.requestedData);
                                            if (iMsgElementsgrqReq != null && iMsgElementsgrqReq.DecodedVal == 0x00)
                                            {
                                                qImsgsInsertedGRQ.Add(lastqigrqNull);
                                                qigrqnull = lastqigrqNull;
                                                qIGRQseqTest.UpdateTestDesc("Tester sent GRQ/null data packet at " + StaticHelpers.FormatTime(qigrqnull.dStartTime, Units.Timestamp));
                                                qIGRQseqTest.UpdateTestDesc("GRQ/null is sent next immediate to GRQ/id");
                                                // The proprietary and reserved steps match against
                                                // the values chosen in ExecuteTestcase, so they
                                                // depend on the fields still holding those values
                                                // from that run.
                                                QIMsg lastqigrqProd1 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasecontrol.qIMsgs, MsgType.General_Request, MsgDecodedEnum.requestedData, randomGrqPropHeaders[0], -1);
                                                if (lastqigrqProd1 != null && lastqigrqProd1.msgType == MsgType.General_Request)
                                                {
                                                    iMsgElementsgrqReq = ObjComm.objhelper.GetQIdecodedElement(lastqigrqProd1.iMsgElements, MsgDecodedEnum.requestedData);
                                                    if (iMsgElementsgrqReq != null && iMsgElementsgrqReq.DecodedVal == randomGrqPropHeaders[0])
                                                    {
                                                        qImsgsInsertedGRQ.Add(lastqigrqProd1);
                                                        qigrqprofile1 = lastqigrqProd1;
                                                        qIGRQseqTest.UpdateTestDesc("Tester sent GRQ/Prop1 data packet at " + StaticHelpers.FormatTime(qigrqprofile1.dStartTime, Units.Timestamp));
                                                        qIGRQseqTest.UpdateTestDesc("GRQ/prop1 is sent next immediate to GRQ/null");
                                                        QIMsg lastqigrqProd2 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasecontrol.qIMsgs, MsgType.General_Request, MsgDecodedEnum.requestedData, randomGrqPropHeaders[1], -1);
                                                        if (lastqigrqProd2 != null && lastqigrqProd2.msgType == MsgType.General_Request)
                                                        {
                                                            iMsgElementsgrqReq = ObjComm.objhelper.GetQIdecodedElement(lastqigrqProd2.iMsgElements, MsgDecodedEnum.requestedData);
                                                            if (iMsgElementsgrqReq != null && iMsgElementsgrqReq.DecodedVal == randomGrqPropHeaders[1])
                                                            {
                                                                qImsgsInsertedGRQ.Add(lastqigrqProd2);
                                                                qigrqprofile2 = lastqigrqProd2;
                                                                qIGRQseqTest.UpdateTestDesc("Tester sent GRQ/Prop2 data packet at " + StaticHelpers.FormatTime(qigrqprofile2.dStartTime, Units.Timestamp));
                                                                qIGRQseqTest.UpdateTestDesc("GRQ/prop2 is sent next immediate to GRQ/prop1");

                                                                // The four reserved steps repeat the same find,
                                                                // re-check and append pattern, using indexes 0 to 3
                                                                // of randomGrqReservedHeaders in order.
                                                                QIMsg lastqigrqReserved1 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasecontrol.qIMsgs, MsgType.General_Request, MsgDecodedEnum.requestedData, randomGrqReservedHeaders[0], -1);
                                                                if (lastqigrqReserved1 != null && lastqigrqReserved1.msgType == MsgType.General_Request)
                                                                {
                                                                    iMsgElementsgrqReq = ObjComm.objhelper.GetQIdecodedElement(lastqigrqReserved1.iMsgElements, MsgDecodedEnum.requestedData);
                                                                    if (iMsgElementsgrqReq != null && iMsgElementsgrqReq.DecodedVal == randomGrqReservedHeaders[0])
                                                                    {
                                                                        qImsgsInsertedGRQ.Add(lastqigrqReserved1);
                                                                        qigrqReserved1 = lastqigrqReserved1;
                                                                        qIGRQseqTest.UpdateTestDesc("Tester sent GRQ/reserved1 data packet at " + StaticHelpers.FormatTime(qigrqReserved1.dStartTime, Units.Timestamp));
                                                                        qIGRQseqTest.UpdateTestDesc("GRQ/reserved1 is sent next immediate to GRQ/prop2");

                                                                        QIMsg lastqigrqReserved2 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasecontrol.qIMsgs, MsgType.General_Request, MsgDecodedEnum.requestedData, randomGrqReservedHeaders[1], -1);
                                                                        if (lastqigrqReserved2 != null && lastqigrqReserved2.msgType == MsgType.General_Request)
                                                                        {
                                                                            iMsgElementsgrqReq = ObjComm.objhelper.GetQIdecodedElement(lastqigrqReserved2.iMsgElements, MsgDecodedEnum.requestedData);
                                                                            if (iMsgElementsgrqReq != null && iMsgElementsgrqReq.DecodedVal == randomGrqReservedHeaders[1])
                                                                            {
                                                                                qImsgsInsertedGRQ.Add(lastqigrqReserved2);
                                                                                qigrqReserved2 = lastqigrqReserved2;
                                                                                qIGRQseqTest.UpdateTestDesc("Tester sent GRQ/reserved2 data packet at " + StaticHelpers.FormatTime(qigrqReserved2.dStartTime, Units.Timestamp));
                                                                                qIGRQseqTest.UpdateTestDesc("GRQ/reserved2 is sent next immediate to GRQ/reserved1");

                                                                                QIMsg lastqigrqReserved3 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasecontrol.qIMsgs, MsgType.General_Request, MsgDecodedEnum.requestedData, randomGrqReservedHeaders[2], -1);
                                                                                if (lastqigrqReserved3 != null && lastqigrqReserved3.msgType == MsgType.General_Request)
                                                                                {
                                                                                    iMsgElementsgrqReq = ObjComm.objhelper.GetQIdecodedElement(lastqigrqReserved3.iMsgElements, MsgDecodedEnum.requestedData);
                                                                                    if (iMsgElementsgrqReq != null && iMsgElementsgrqReq.DecodedVal == randomGrqReservedHeaders[2])
                                                                                    {
                                                                                        qImsgsInsertedGRQ.Add(lastqigrqReserved3);
                                                                                        qigrqReserved3 = lastqigrqReserved3;
                                                                                        qIGRQseqTest.UpdateTestDesc("Tester sent GRQ/reserved3 data packet at " + StaticHelpers.FormatTime(qigrqReserved3.dStartTime, Units.Timestamp));
                                                                                        qIGRQseqTest.UpdateTestDesc("GRQ/reserved3 is sent next immediate to GRQ/reserved2");

                                                                                        QIMsg lastqigrqReserved4 = ObjComm.objhelper.GetExpectedLastQIMessage(qiphasecontrol.qIMsgs, MsgType.General_Request, MsgDecodedEnum.requestedData, randomGrqReservedHeaders[3], -1);
                                                                                        if (lastqigrqReserved4 != null && lastqigrqReserved4.msgType == MsgType.General_Request)
                                                                                        {
                                                                                            iMsgElementsgrqReq = ObjComm.objhelper.GetQIdecodedElement(lastqigrqReserved4.iMsgElements, MsgDecodedEnum.requestedData);
                                                                                            if (iMsgElementsgrqReq != null && iMsgElementsgrqReq.DecodedVal == randomGrqReservedHeaders[3])
                                                                                            {
                                                                                                qImsgsInsertedGRQ.Add(lastqigrqReserved4);
                                                                                                qigrqReserved4 = lastqigrqReserved4;
                                                                                                qIGRQseqTest.UpdateTestDesc("Tester sent GRQ/reserved4 data packet at " + StaticHelpers.FormatTime(qigrqReserved4.dStartTime, Units.Timestamp));
                                                                                                qIGRQseqTest.UpdateTestDesc("GRQ/reserved4 is sent next immediate to GRQ/reserved3");
                                                                                                // PASS is set only here, after all eight GRQ steps
                                                                                                // have matched. Every other exit from the chain sets
                                                                                                // FAIL on the sequence sub-result.
                                                                                                qIGRQseqTest.UpdateTestResult(TestResult.PASS);
                                                                                                qIGRQseqTest.UpdateTestDesc("Tester sent packet sequence i.e, SRQ/rpr-GRQ/id-GRQ/null-GRQ/prop-GRQ/prop-GRQ/reserved-GRQ/reserved-GRQ/reserved-GRQ/reserved");
                                                                                                qITest.AddTest(qIGRQseqTest);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // This inner else is the case where a packet was
                                                                                                // found but its decoded requestedData was missing or
                                                                                                // different. The outer else below covers no packet
                                                                                                // found at all. Both fail the sequence, and only
                                                                                                // this one adds the second description line.
                                                                                                qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                                                                qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/reserved4 after GRQ/reserved3, Verify the setup and rerun");
                                                                                                qIGRQseqTest.UpdateTestDesc("GRQ/reserved4 is not sent next immediate to GRQ/reserved3");
                                                                                                qITest.AddTest(qIGRQseqTest);
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // No GRQ with the wanted reserved value was found in
                                                                                            // the phase, so the chain stops and the packets
                                                                                            // accepted so far still go to the timing loop.
                                                                                            qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                                                            qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/reserved4 after GRQ/reserved3, Verify the setup and rerun");
                                                                                            qITest.AddTest(qIGRQseqTest);
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                                                        qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/reserved3 after GRQ/reserved2, Verify the setup and rerun");
                                                                                        qIGRQseqTest.UpdateTestDesc("GRQ/reserved3 is not sent next immediate to GRQ/reserved2");
                                                                                        qITest.AddTest(qIGRQseqTest);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                                                    qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/reserved3 after GRQ/reserved2, Verify the setup and rerun");
                                                                                    qITest.AddTest(qIGRQseqTest);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                                                qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/reserved2 after GRQ/reserved1, Verify the setup and rerun");
                                                                                qIGRQseqTest.UpdateTestDesc("GRQ/reserved2 is not sent next immediate to GRQ/reserved1");
                                                                                qITest.AddTest(qIGRQseqTest);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                                            qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/reserved2 after GRQ/reserved1, Verify the setup and rerun");
                                                                            qITest.AddTest(qIGRQseqTest);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                                        qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/reserved1 after GRQ/prop2, Verify the setup and rerun");
                                                                        qIGRQseqTest.UpdateTestDesc("GRQ/reserved1 is not sent next immediate to GRQ/prop2");
                                                                        qITest.AddTest(qIGRQseqTest);
                                                                    }                                                                                                                                    
                                                                }
                                                                else
                                                                {
                                                                    qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                                    qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/reserved1 after GRQ/prop2, Verify the setup and rerun");
                                                                    qITest.AddTest(qIGRQseqTest);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                                qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/prop2 after GRQ/prop1, Verify the setup and rerun");
                                                                qIGRQseqTest.UpdateTestDesc("GRQ/prop2 is not sent next immediate to GRQ/prop1");
                                                                qITest.AddTest(qIGRQseqTest);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                            qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/prop2 after GRQ/prop1, Verify the setup and rerun");
                                                            qITest.AddTest(qIGRQseqTest);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                        qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/prop1 after GRQ/null, Verify the setup and rerun");
                                                        qIGRQseqTest.UpdateTestDesc("GRQ/prop is not sent next immediate to GRQ/null");
                                                        qITest.AddTest(qIGRQseqTest);
                                                    }
                                                }
                                                else
                                                {
                                                    qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                    qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/prop1 after GRQ/null, Verify the setup and rerun");
                                                    qITest.AddTest(qIGRQseqTest);
                                                }
                                            }
                                            else
                                            {
                                                qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                                qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/null after GRQ/id, Verify the setup and rerun");
                                                qIGRQseqTest.UpdateTestDesc("GRQ/null is not sent next immediate to GRQ/id");
                                                qITest.AddTest(qIGRQseqTest);
                                            }
                                        }
                                        else
                                        {
                                            qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                            qIGRQseqTest.UpdateTestDesc("Tester unable to send GRQ/null after GRQ/id, Verify the setup and rerun");
                                            qITest.AddTest(qIGRQseqTest);
                                        }
                                    }
                                    else
                                    {
                                        // The GRQ/id step failed its decoded-value re-check.
                                        // Nothing has been accepted yet, so the timing loop below
                                        // has no packets.
                                        qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                        qIGRQseqTest.UpdateTestDesc("Teser unable to send GRQ/id after SRQ/rpr, Verify the setup and rerun");
                                        qIGRQseqTest.UpdateTestDesc("GRQ/ID is not sent next immediate to SRQ/rpr");
                                        qITest.AddTest(qIGRQseqTest);
                                    }
                                }
                                else
                                {
                                    qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                    qIGRQseqTest.UpdateTestDesc("Teser unable to send GRQ/ID after SRQ/rpr, Verify the setup and rerun");
                                    qITest.AddTest(qIGRQseqTest);
                                }
                            }
                            else
                            {
                                // Without the SRQ/rpr the GRQ chain is not tried at all, and the
                                // sequence sub-result is failed directly.
                                qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                                qIGRQseqTest.UpdateTestDesc("Tester unable to send SRQ/RPR packet, Verify the setup and rerun");
                                qITest.AddTest(qIGRQseqTest);
                            }

                            // For response validation

                            
                            double tResponse = 0f;
                            // Runs for every accepted GRQ even when a later chain step failed, so
                            // a partial sequence still gets timing for the part that matched.
                            foreach (QIMsg qimsg in qImsgsInsertedGRQ)
                            {
                                // The response is searched in the helper's full capture rather
                                // than the negotiation-phase slice, using the Stheader element.
                                QIMsg qiresponsemsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qimsg, MsgDecodedEnum.Stheader);
                                if (qiresponsemsg != null)
                                {
                                    // Response time is the gap from the end of the request to the
                                    // start of the response. For example, request stop 2.1000 and
                                    // response start 2.1042 give 0.0042, which passes if it lies
                                    // between t_Response_min and t_Response_max inclusive.
                                    tResponse = qiresponsemsg.dStartTime - qimsg.dStopTime;
                                    if (tResponse >= ObjComm.QITimingParameters.t_Response_min && tResponse <= ObjComm.QITimingParameters.t_Response_max)
                                    {
                                        qiResponseseq.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        // An out-of-range time sets NotTested, not FAIL, and the
                                        // measurement below is still recorded. The sub-result is
                                        // updated once per packet, so with several packets it
                                        // receives successive updates.
                                        qiResponseseq.UpdateTestResult(TestResult.NotTested);
                                    }
                                    qiResponseseq.UpdateTestDesc("T_response for GRQ packet observed at " + StaticHelpers.FormatTime(qimsg.dStartTime, Units.Timestamp) + " is " + StaticHelpers.FormatTime(tResponse, Units.Timestamp));

                                    // Stores the time multiplied by 1000, with the milli prefix on
                                    // seconds, keyed by the response start time as text. For
                                    // example, 0.0042 is stored as 4.2.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.BSUT_TRESPONCE, qiresponsemsg.dStartTime.ToString(), (tResponse * 1000), Measurement_Unit.Second, Measurement_Unit_Prefix.Unit_Prefix_milli));
                                }
                                else
                                {
                                    // A GRQ with no matching response sets FAIL and records no
                                    // measurement for that packet.
                                    qiResponseseq.UpdateTestResult(TestResult.FAIL);
                                    qiResponseseq.UpdateTestDesc("Response is not generated for GRQ packet at " + StaticHelpers.FormatTime(qimsg.dStartTime, Units.Timestamp));
                                }
                            }
                            qITest.AddTest(qiResponseseq);
                        }
                        else
                        {
                            // Fewer than eight GRQs in the phase fails the sequence sub-result
                            // without trying the chain or the timing.
                            qIGRQseqTest.UpdateTestResult(TestResult.FAIL);
                            qIGRQseqTest.UpdateTestDesc("Tester unable to send SRQ's sequence, Verify the setup and rerun.");
                            qITest.AddTest(qIGRQseqTest);
                        }

                    }
                    else
                    {
                        qISRQID.UpdateTestResult(TestResult.FAIL);
                        qISRQID.UpdateTestDesc("BSUT could not to enter into Negotiation phase with atleat 16 responses");
                        qITest.AddTest(qISRQID);                       
                    }
                }
                else
                {
                    qISRQID.UpdateTestResult(TestResult.FAIL);
                    qISRQID.UpdateTestDesc("BSUT could not enter into Negotiation Phase with expecetd messages, Verify the setup and rerun.");

                    qITest.AddTest(qISRQID);                    
                }
            }
            catch (Exception e)
            {
                // Exceptions, such as indexing empty header lists, are only logged with the test
                // id. The method then returns result, and qITest keeps the sub-results added
                // before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Interim, testCase.TestId + " --> ValidateTest()" + e);
            }
            return result;
        }
        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: a single element expecting a
        /// General_Request decoded on Stheader, with one text for the received state and one for
        /// the not-yet-received state. The false and the two 1 values are passed as given.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgLst = new List<StatusMessageElement>();
            StatusMessageElement message1 = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.Stheader);
            message1.strReceivedExpData = "Tester sent sequence of GRQ data packets.";
            message1.strNotreceivedExpData = "Tester yet to send sequence of GRQ packets, please adjust the coil!";
            statusMsgLst.Add(message1);
            return new StatusMessage(statusMsgLst, 1);
        }
        /// <summary>
        /// Left empty, so no checks run before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns false without performing any checks.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
