/*
 * Captures an authentication session and then checks the leaf certificate version in the
 * certificate responses the PTx sent. ExecuteTestcase starts the case with 3 as
 * StartTestCase_V_1_3's first argument, applies no extra field configuration, cycles power and
 * stores a message snapshot for a selected case. Validation collects every AUTH_GET_CERT_RESP from
 * ObjComm's stream service and builds a sub-test named "Verify Certificate n" for at most the
 * first two responses. Each sub-test is built from that response's manufacturer and product
 * certificate elements and graded by validateAuthenticationCertificateFields on DER_CERT_Version
 * alone. GetCertificateRawData and DequeCertainBytes read one DER element (tag, length and
 * content) off the front of a byte queue.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR
{
    namespace SyreZo
    {
        public class TD_1_1_3_PTX_AUT_003 : iTestCase
        {
            private QI_TesterCommCfg m_ObjComm = null;
            public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
            private QiDataResultsModel.TestCaseDetails testObj = null;

            public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

            /// <summary>
            /// Gets one helper per selected run; ValidateTest checks Count and uses only index 0.
            /// </summary>
            public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
            private List<QIvalidationhelper> _qivalidation = null;

            public TD_1_1_3_PTX_AUT_003 ()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            }

            public bool ExecuteTestcase ()
            {
                bool testCaseResult = false;

                // Opened for every case, and closed by Stop_Service after the selected block
                // whether or not that block ran.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.SECONDARY_PTU, false);
                    // Unlike other cases, no authentication fields are configured between starting
                    // the case and POWER_START.
                    ObjComm.StartTestCase_V_1_3(3, CoilType.SECONDARY_PTU, SectionID.AUTHENTICATION_STAGE_COMMAND, false, true,
                                                         null, false, -1, true, 0, false,
                                                         false, -1);
                    // The power sequence is start on PRIMARY, WaitFor(500), stop on SECONDARY_PTU,
                    // then a wait for valid messages bounded by the ten-minute timing parameter
                    // passed in.
                    ObjComm.Pol_UserInteractions(TestAction.POWER_START, CoilType.PRIMARY, true);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.POWER_STOP, CoilType.SECONDARY_PTU, true);
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.COMPULSORY, CoilType.SECONDARY_PTU));
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                // Stays false; results are produced by ValidateTest.
                return testCaseResult;
            }

            public bool ValidateTest ()
            {
                bool success = false;
                // With a snapshot, the certificate sub-tests are added to the case's result
                // object, whose own TestResult is then passed back through UpdateTestResult.
                if (qIvalidationhelpers.Count > 0)
                {
                    success = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // An empty helper list with no earlier PASS becomes Failed_AbortedTest with a
                    // rerun message.
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Failed_AbortedTest);
                        testCase.TestResultObject.UpdateTestDesc(string.Format("Could not capture complete messages, Verify the setup and rerun"));
                    }
                }
                return success;
            }

            /// <summary>
            /// Walks the certificate responses in list order and adds one sub-test per response, up
            /// to two. With zero AUTH_GET_CERT_RESP messages, qITest receives nothing. bResult is
            /// never assigned, so the outcome is only what is added to qITest.
            /// </summary>
            public bool ValidateTest (QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {

                #region  "Variable declaration"

                bool bResult = false;

                // Placeholder only; each loop pass replaces qITest1 with a fresh sub-test, so no
                // result carries over from one certificate to the next.
                QiDataResultsModel.QITestResult qITest1 = new QiDataResultsModel.QITestResult("", 0);
                QiDataResultsModel.QITestResult subqiTest3 = new QiDataResultsModel.QITestResult("Verify Product Unit Certificate Structure", 4);

                #endregion

                try
                {
                    // _icount numbers the responses from 1 and doubles as the sub-test index; the
                    // third response hits the break, so at most two sub-tests are added.
                    int _icount = 0;

                    List<AuthMsg> AuthMessages = ObjComm.m_StrmSrv.AuthMsgList;
                    List<AuthMsg> CertMsg = AuthMessages.FindAll(x => x.AuthMsgType == AuthenticationMsgType.AUTH_GET_CERT_RESP);

                    foreach (AuthMsg m in CertMsg)
                    {
                        _icount++;
                        qITest1 = new QiDataResultsModel.QITestResult(string.Format("Verify Certificate {0}", _icount), _icount);
                        if (_icount <= 2)
                        {
                            if (m != null)
                            {
                                // Both certificate objects are always created, but their fields
                                // are filled from PayloadBytes only when the matching decoded
                                // element is present; otherwise they reach the helper empty.
                                QIMsgElement SubCACertElement = ObjComm.objhelper.GetQIdecodedElement
                                    (m.msgElements, MsgDecodedEnum.AUTH_Manufacturer);
                                ManufacturerCACert _sub = new ManufacturerCACert();
                                if (SubCACertElement != null)
                                    _sub.UpdateCertificateFields(SubCACertElement.PayloadBytes);


                                QIMsgElement LeafCACertElement = ObjComm.objhelper.GetQIdecodedElement
                                    (m.msgElements, MsgDecodedEnum.AUTH_Product);
                                ProductCACert _leaf = new ProductCACert();
                                if (LeafCACertElement != null)
                                    _leaf.UpdateCertificateFields(LeafCACertElement.PayloadBytes);



                                // Only DER_CERT_Version is requested, so the helper's verdict on
                                // qITest1 covers that single field.
                                List<MsgDecodedEnum> q = new List<MsgDecodedEnum>{MsgDecodedEnum.DER_CERT_Version };
                                ObjComm.objhelper.validateAuthenticationCertificateFields(qITest1, _sub, _leaf, q);

                                // First byte of the leaf's version value; X.509 encodes version 3
                                // as the value 2, which is why 2 is compared while the text says
                                // 3.
                                byte aa = _leaf.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.DER_CERT_Version).Value[0];
                                if (aa == 2)
                                {
                                    subqiTest3.UpdateTestResult(TestResult.PASS);
                                    subqiTest3.UpdateTestDesc(string.Format("Received Leaf Certificate Version is {0} expected is 3", aa));
                                }
                                else
                                {
                                    subqiTest3.UpdateTestResult(TestResult.FAIL);
                                    subqiTest3.UpdateTestDesc(string.Format("Received Leaf Certificate Version is {0} expected is 3", aa));
                                }

                            }
                            else
                            {
                                // A null entry in the response list is marked Aborted, naming its
                                // position, for example "Certificate 2".
                                qITest1.UpdateTestResult(TestResult.Aborted);
                                qITest1.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", _icount));
                                
                            }

                            // Only a HalfBacked result is promoted to PASS with the DER
                            // description; PASS, FAIL or Aborted results set earlier are kept as
                            // they are.
                            if (qITest1.TestResult == TestResult.HalfBacked)
                            {
                                qITest1.UpdateTestResult(TestResult.PASS);
                                qITest1.UpdateTestDesc(string.Format("Leaf certificate of the certificate chain contains the correct ASN.1 DER encoding for a X.509 certificate with version 3 structure"));
                            }

                            qITest.AddTest(qITest1);
                                                        
                        }
                        else
                        {
                            break;
                        }
                     }// Certificate loop

                }

                catch (Exception ex)
                {
                    // Logged and swallowed; sub-tests added for earlier certificates remain in
                    // qITest.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                }

                return bResult;

            }



            /// <summary>
            /// Builds an empty-element status message with value 0x01 for waitforvalidMsgs.
            /// </summary>
            public StatusMessage AddStatusMsgs ()
            {
                List<StatusMessageElement> statusdata = new List<StatusMessageElement>();

                return new StatusMessage(statusdata, 0x01);
            }


            /// <summary>
            /// Consumes one DER element from the front of CertRawdata and returns its bytes with
            /// the header included, recording on qITest whether the header starts with SEQUENCE
            /// (0x30) or SET (0x31) followed by a long-form length. With two or fewer bytes queued,
            /// nothing is read, qITest is untouched and an empty list comes back.
            /// </summary>
            private List<byte> GetCertificateRawData (QiDataResultsModel.QITestResult qITest,Queue<byte> CertRawdata)
            {
                List<byte> RawCertificateData = new List<byte>();

                if (CertRawdata.Count > 2)
                {
                    int Tag = CertRawdata.Dequeue();
                    RawCertificateData.Add((byte)Tag);
                    int tag_length_1 = CertRawdata.Dequeue();
                    RawCertificateData.Add((byte)tag_length_1);
                    bool Validtag = false;
                    // Only long-form lengths are accepted: 0x82 means two length bytes follow and
                    // 0x81 means one; a short-form byte such as 0x45 leaves Validtag false, so the
                    // sub-test fails while the two header bytes are still returned.
                    if (Tag == 0x30 || Tag == 0x31)
                    {
                        if (tag_length_1 == 0x82)
                        {
                            Validtag = true;
                            byte tag_length_2 = CertRawdata.Dequeue();
                            byte tag_length_3 = CertRawdata.Dequeue();
                            RawCertificateData.Add(tag_length_2);
                            RawCertificateData.Add(tag_length_3);
                            // The two length bytes form a big-endian count; for example, 0x01 0xF4
                            // gives (1 << 8) | 0xF4 = 500 content bytes to take.
                            int TotalByteleft_to_dequeue = ((tag_length_2 << 8) | tag_length_3);
                            RawCertificateData.AddRange(DequeCertainBytes(CertRawdata, TotalByteleft_to_dequeue));
                        }
                        else if (tag_length_1 == 0x81)
                        {
                            Validtag = true;
                            byte tag_length_2 = CertRawdata.Dequeue();
                            RawCertificateData.Add(tag_length_2);
                            RawCertificateData.AddRange(DequeCertainBytes(CertRawdata, tag_length_2));
                        }

                        if (!Validtag)
                        {
                            qITest.UpdateTestResult(TestResult.FAIL);
                            qITest.UpdateTestDesc(string.Format("The first two bytes of Certificate does not contain 0x30, 0x82"));
                        }
                        else
                        {
                            qITest.UpdateTestResult(TestResult.PASS);
                            // Hex digits are padded to two places, so tag 0x30 with length marker
                            // 0x82 reads "0x30, 0x82".
                            qITest.UpdateTestDesc(string.Format("The first two bytes of Certificate contain 0x" + Tag.ToString("X").PadLeft(2,'0').ToUpper() + ", 0x" + tag_length_1.ToString("X").PadLeft(2, '0').ToUpper()));
                        }

                    }
                    else
                    {
                        // Any other first byte fails at once; the two bytes already dequeued are
                        // returned and are gone from the queue.
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc(string.Format("The first two bytes of Certificate does not contain 0x30 or 0x31"));
                        return RawCertificateData;
                    }
                }

                return RawCertificateData;
            }

            /// <summary>
            /// Removes exactly totalDequebytes bytes in queue order, or none when the queue holds
            /// fewer; in that case the caller's result has header bytes but no content, and the
            /// header bytes stay consumed.
            /// </summary>
            private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
            {
                List<byte> RawdataList = new List<byte>();
                if (QueRawdata.Count >= totalDequebytes)
                {
                    for (int i = 0; i < totalDequebytes; i++)
                    {
                        RawdataList.Add(QueRawdata.Dequeue());
                    }
                }
                return RawdataList;
            }
        }
    }

}
