/*
 * Parses certificate chains laid out as a 2-byte big-endian total length, a 32-byte root hash,
 * then DER-encoded manufacturer and product certificates. It checks that root hash against the
 * SHA-256 of a WPC root certificate and verifies challenge-auth signatures over data built from a
 * nonce, the chain hash and the challenge header. Each parser copies the chain into a queue and
 * consumes it front to back through DequeCertainBytes and GetCertificateRawData, so the order of
 * those reads decides which element each one gets. Signature and hash work is handed to
 * OpenSSLLibrary, and nonces come from a cryptographic random generator.
 */
using AppFrameWork;
using TelbeTix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace ElteNor
{
    public class AuthenticationAPI
    {
        public AuthenticationAPI()
        {

        }
        #region Pubilc APIS for getting Certificates
        
        /// <summary>
        /// The first two bytes are read as a big-endian length that must equal the whole list
        /// count, header included: 0x01,0x2C means 300 bytes. A list with fewer than two bytes
        /// throws on the indexer. On a mismatch, Error is set and the certificate members stay as
        /// the empty defaults from the constructor.
        /// </summary>
        public CertificateChainObject DecodeCertificateChainBytes(List<byte> CCBytes)
        {
            CertificateChainObject _certchainObj = new CertificateChainObject();
            _certchainObj.CertificateChainRawBytes = CCBytes;
            Queue<byte> CertificatesRawData = new Queue<byte>();
            CCBytes.ForEach(s => CertificatesRawData.Enqueue(s));

            int Totalbytes = (CCBytes[0] << 8 | CCBytes[1]);
            if (Totalbytes == CCBytes.Count)
            {
                CertificatesRawData.Dequeue();
                CertificatesRawData.Dequeue();
                // DequeCertainBytes returns an empty list if fewer than 32 bytes remain, leaving
                // the queue untouched.
                _certchainObj.RootCertificateHash = DequeCertainBytes(CertificatesRawData, 32);

                // Manufacturer must be read before product because each GetCertificateRawData call
                // consumes the next DER element from the shared queue.
                _certchainObj.ManufacturerCertificate.UpdateCertificateFields(GetCertificateRawData(CertificatesRawData), isQi2:false);
                _certchainObj.ProductCertificate.UpdateCertificateFields(GetCertificateRawData(CertificatesRawData), isQi2:false);
                
            }
            else
                _certchainObj.Error = "Certificate Chain bytes not matched with Header";
            return _certchainObj;
        }

        /// <summary>
        /// Applies the same header length check and skips the two length bytes and the 32-byte
        /// hash. It then builds an X509Certificate2 from the first DER element. On a length
        /// mismatch it returns null.
        /// </summary>
        public X509Certificate GetManufacturerCertificate(List<byte> CCBytes)
        {
            X509Certificate2 _mfrCert = null;
            Queue<byte> CertificatesRawData = new Queue<byte>();
            int Totalbytes = (CCBytes[0] << 8 | CCBytes[1]);
            if (Totalbytes == CCBytes.Count)
            {
                CCBytes.ForEach(s => CertificatesRawData.Enqueue(s));
                CertificatesRawData.Dequeue();
                CertificatesRawData.Dequeue();
                var rootCertHash = DequeCertainBytes(CertificatesRawData, 32);
                _mfrCert = new X509Certificate2(GetCertificateRawData(CertificatesRawData).ToArray());
            }
            return _mfrCert;
        }

        public X509Certificate GetProductCertificate(List<byte> CCBytes)
        {
            X509Certificate2 _prodCert = null;
            return _prodCert;
        }
        #endregion

        /// <summary>
        /// Decodes the given bytes as ASN.1 from offset 0 into a root AuthTree node and lets
        /// UpdateAuthTree fill it. It then applies the edit using the field's data type, tag bytes,
        /// offset and total length. Whatever aNode.RawData holds afterwards is parsed again by
        /// DecodeCertificateChainBytes. That bytes must therefore still start with a 2-byte length
        /// equal to their count, or the returned object carries the header-mismatch error.
        /// </summary>
        public CertificateChainObject EditCertification(List<byte> CertificateRawbytes, CertificateFieldElement UpdatedField)
        {
            BRIVATRAAuthASN1Decoder File = new BRIVATRAAuthASN1Decoder(CertificateRawbytes.ToArray(), 0);
            AuthTree aNode = new AuthTree();
            aNode.Header = File.GetHeader();
            aNode.Payload = File.GetPayload();
            aNode.RawData = File.GetRawData();
            aNode.pOffset = File.Offset;
            aNode.IsTreeEnd = File.IsConstructed;

            BRIVATRAAuthASN1Decoder.UpdateAuthTree(File, aNode);
            File.SaveEditedCertificateChanges(aNode, UpdatedField.DataType, UpdatedField.TagRawBytes.ToArray(), UpdatedField.OffSet, UpdatedField.TotalBytesLength);
            return DecodeCertificateChainBytes((aNode.RawData).ToList());
        }

        #region Validation APIs
        /// <summary>
        /// Compares the 32-byte root hash from the chain with the SHA-256 of the root certificate's
        /// raw DER bytes. If the chain header does not match, the hash stays an empty list, so the
        /// comparison fails and false is returned. It also returns false when no root certificate
        /// can be loaded.
        /// </summary>
        public Boolean ValidateWPCCertificate(List<byte> CCBytes, List<byte> WPCCertificateData = null)
        {
            Boolean isWPCValidated = false;

            //first get hash of the Root
            List<byte> hashWPCCert = new List<byte>();
            Queue<byte> CertificatesRawData = new Queue<byte>();
            
            CCBytes.ForEach(s => CertificatesRawData.Enqueue(s));
            int Totalbytes = (CCBytes[0] << 8 | CCBytes[1]);
            
            if (Totalbytes == CCBytes.Count)
            {
                CertificatesRawData.Dequeue();
                CertificatesRawData.Dequeue();
                hashWPCCert = DequeCertainBytes(CertificatesRawData, 32);
            }
            
            X509Certificate WPCCACert = null;
            
            // A null or empty list falls back to WPCCA1.cer in the application base directory, and
            // a missing file leaves the result false.
            if (WPCCertificateData?.Count > 0)
                WPCCACert = new X509Certificate(WPCCertificateData.ToArray());
            else 
            {
                string _wpccPath = AppDomain.CurrentDomain.BaseDirectory;
                if (File.Exists(_wpccPath + "WPCCA1.cer"))
                    WPCCACert = new X509Certificate(_wpccPath + "WPCCA1.cer");
            }

            if (WPCCACert != null)
            {
                System.Security.Cryptography.SHA256 _sha256 = System.Security.Cryptography.SHA256.Create();
                byte[] hashCertificate = _sha256.ComputeHash(WPCCACert.GetRawCertData());
                
                if (hashWPCCert.SequenceEqual(hashCertificate))
                    isWPCValidated = true;
            }

            return isWPCValidated;
        }
        /// <summary>
        /// Treats the string as certificate text: it writes it to SignalFiles\cert.cer under the
        /// app data folder and loads it from there. An empty string uses WPCCA1.cer instead. A null
        /// string passes the != "" test, throws inside the try, and ends with false.
        /// </summary>
        public Boolean ValidateWPCCertificate(List<byte> CCBytes, String WPCCertificateData = "")
        {
            Boolean isWPCValidated = false;

            //first get hash of the Root
            List<byte> hashWPCCert = new List<byte>();
            Queue<byte> CertificatesRawData = new Queue<byte>();
            
            CCBytes.ForEach(s => CertificatesRawData.Enqueue(s));
            int Totalbytes = (CCBytes[0] << 8 | CCBytes[1]);
            
            if (Totalbytes == CCBytes.Count)
            {
                CertificatesRawData.Dequeue();
                CertificatesRawData.Dequeue();
                hashWPCCert = DequeCertainBytes(CertificatesRawData, 32);
            }
            
            X509Certificate WPCCACert = null;
            if (WPCCertificateData != "")
            {
                try
                {
                    // The pattern is a verbatim string, so it strips the four literal characters
                    // backslash-r-backslash-n, not real line breaks.
                    if (WPCCertificateData.Contains(@"\r\n"))
                        WPCCertificateData = WPCCertificateData.Replace(@"\r\n", "");

                    // The previous cert.cer is removed and rewritten on every call. Any exception
                    // here is swallowed, which leaves the certificate null and the result false.
                    if (File.Exists(FWAppObj.FWHost.AppDataFolder + @"SignalFiles\cert.cer"))
                        File.Delete(FWAppObj.FWHost.AppDataFolder + @"SignalFiles\cert.cer");
                    using (var writer = new StreamWriter( FWAppObj.FWHost.AppDataFolder + @"SignalFiles\cert.cer"))
                        writer.WriteLine(WPCCertificateData);

                    if (File.Exists(FWAppObj.FWHost.AppDataFolder + @"SignalFiles\cert.cer"))
                        WPCCACert = new X509Certificate(FWAppObj.FWHost.AppDataFolder + @"SignalFiles\cert.cer");



                }
                catch (Exception)
                {

                }

            }
            else
            {
                string _wpccPath = AppDomain.CurrentDomain.BaseDirectory;
                if (File.Exists(_wpccPath + "WPCCA1.cer"))
                    WPCCACert = new X509Certificate(_wpccPath + "WPCCA1.cer");
            }

            if (WPCCACert != null)
            {
                System.Security.Cryptography.SHA256 _sha256 = System.Security.Cryptography.SHA256.Create();
                byte[] hashCertificate = _sha256.ComputeHash(WPCCACert.GetRawCertData());

                if (hashWPCCert.SequenceEqual(hashCertificate))
                    isWPCValidated = true;
            }

            return isWPCValidated;
        }

        /// <summary>
        /// Walks the chain in order: header check, root hash, manufacturer certificate, then
        /// product certificate. The product certificate's subject public key then verifies the
        /// signature carried in ChallengeauthBytes. Any exception, such as a malformed certificate
        /// or fewer than three challenge bytes, ends in false.
        /// </summary>
        public Boolean VerifyChallengeAuth(List<byte> CCBytes, List<byte> Nonce, List<byte> ChallengeauthBytes)
        {
            Boolean res = false;
            Queue<byte> CertificatesRawData = new Queue<byte>();

            try
            {
                //first validate the Length
                int Totalbytes = (CCBytes[0] << 8 | CCBytes[1]);
                if (Totalbytes == CCBytes.Count)
                {
                    CCBytes.ForEach(s => CertificatesRawData.Enqueue(s));
                    //Remove 1st 2 bytes i.e. Total Len bytes
                    CertificatesRawData.Dequeue(); //Chain Length Byte 1
                    CertificatesRawData.Dequeue(); //Chain Length Byte 2

                    //Step1: Get SHA256 hash of the root certificate. currently we are not using this bytes
                    List<byte> _wpcRootpublicKey = DequeCertainBytes(CertificatesRawData, 32);

                    //Step2: Dequee Manufacture certificate. currently we are not using this bytes
                    X509Certificate2 mfrCert = new X509Certificate2(GetCertificateRawData(CertificatesRawData).ToArray());

                    //Step3: Get Signature bytes excluding the first 3 bytes
                    Queue<byte> ChallengeAuthSignaturebytes = new Queue<byte>();
                    ChallengeauthBytes.ForEach(s => ChallengeAuthSignaturebytes.Enqueue(s));
                    // The three header bytes removed here are the same three that GetTBSData
                    // appends to the signed data; only the rest is treated as the signature.
                    ChallengeAuthSignaturebytes.Dequeue();
                    ChallengeAuthSignaturebytes.Dequeue();
                    ChallengeAuthSignaturebytes.Dequeue();

                    //dequeue the prod pub
                    if (CertificatesRawData.Count > 0)
                    {
                        var CertBytes = GetCertificateRawData(CertificatesRawData);

                        List<byte> TBSData = GetTBSData(Nonce, ChallengeauthBytes, CCBytes);

                        ProductCACert _prodCert = new ProductCACert();
                        _prodCert.UpdateCertificateFields(CertBytes, isQi2: false);
                        CertificateFieldElement prodPubKey = _prodCert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.subjectPublic_KeyInfo_subject_PublicKey);
                        if(prodPubKey != null)
                        {
                            // The leading byte of the public key field is dropped before the key
                            // is handed to the signature check.
                            res = ValidateRandSig(prodPubKey.Value.GetRange(1, prodPubKey.Value.Count -1), TBSData, ChallengeAuthSignaturebytes.ToList());
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return res;
        }

        /// <summary>
        /// Returns 16 random bytes as uppercase hex pairs separated by spaces: 0x0A,0xFF gives "0A
        /// FF", and the full nonce gives 47 characters.
        /// </summary>
        public String GenerateNonce()
        {
            byte[] nonceBytes = new byte[16];
            using (System.Security.Cryptography.RandomNumberGenerator _rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                _rng.GetBytes(nonceBytes);
            return BitConverter.ToString(nonceBytes).Replace("-", " ");
        }
        #endregion

        #region Private APIS

        /// <summary>
        /// Works all or nothing: asking for 32 bytes with 20 left returns an empty list and
        /// consumes nothing.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> res = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
                for (int i = 0; i < totalDequebytes; i++)
                    res.Add(QueRawdata.Dequeue());

            return res;
        }
        /// <summary>
        /// Reads one DER element and returns it with its tag and length bytes included. Content is
        /// copied only for tag 48 or 49 with a long-form length of 0x82 (two length bytes) or 0x81
        /// (one). For example, 30 82 01 F4 declares 500 content bytes, so 504 bytes come back. Any
        /// other tag or length form returns just the two header bytes, which are still consumed. A
        /// queue of two bytes or fewer returns an empty list.
        /// </summary>
        private List<byte> GetCertificateRawData(Queue<byte> CertRawdata)
        {
            List<byte> CertRawByte = new List<byte>();
            if (CertRawdata.Count > 2)
            {
                int ByteType = CertRawdata.Dequeue();
                CertRawByte.Add((byte)ByteType);
                int LenBytes = CertRawdata.Dequeue();
                CertRawByte.Add((byte)LenBytes);
                if (ByteType == 48 || ByteType == 49)
                {
                    if (LenBytes == 130) // 0x82 SINCE THIS LENGTH WILL HAVE MORE THAN 1 OCTET 
                    {
                        byte a1 = CertRawdata.Dequeue();
                        byte a2 = CertRawdata.Dequeue();
                        CertRawByte.Add(a1);
                        CertRawByte.Add(a2);
                        int totalbytes = (a1 << 8 | a2);
                        // If fewer content bytes remain than declared, DequeCertainBytes adds
                        // nothing, so the result is only the header and length bytes.
                        CertRawByte.AddRange(DequeCertainBytes(CertRawdata, totalbytes));
                    }
                    else if (LenBytes == 129)// 0x81 SINCE THIS LENGTH WILL HAVE ONLY 1 OCTET 
                    {
                        byte totalbytes = CertRawdata.Dequeue();
                        CertRawByte.Add(totalbytes);
                        CertRawByte.AddRange(DequeCertainBytes(CertRawdata, totalbytes));
                    }
                }
            }
            return CertRawByte;
        }
        /// <summary>
        /// Passes the public key and the r and s strings straight to OpenSSLLibrary and returns its
        /// answer unchanged.
        /// </summary>
        public Boolean VerifyQuavilorChipSignature(List<byte> ori_chip_pubKey, String r_in, String s_in)
        {
            OpenSSLLibrary openssl = new OpenSSLLibrary();
            return openssl.VerifyQuavilorChipSignatture(ori_chip_pubKey, r_in, s_in);
        }

        /// <summary>
        /// Same as the chip check above, but the random nonce is also passed so the signature is
        /// checked over it.
        /// </summary>
        public Boolean VerifyQuavilorRandomSignature(List<byte> ori_chip_pubKey,List<byte> Rand_Nonce,  String r_in, String s_in)
        {
            OpenSSLLibrary openssl = new OpenSSLLibrary();
            return openssl.VerifyQuavilorChipRandomSignature(ori_chip_pubKey, Rand_Nonce, r_in, s_in);
        }
        /// <summary>
        /// Returns true only when the given hash equals OpenSSLLibrary's SHA-256 of the
        /// certificate's raw DER bytes.
        /// </summary>
        private Boolean ValidateWPCHash(List<byte> RootCertificateHASH, X509Certificate RootCert)
        {
            Boolean res = false;

            OpenSSLLibrary opensslObj = new OpenSSLLibrary();
            byte[] SHA256hashOfWPCCert = opensslObj.ComputeSHA256(RootCert.GetRawCertData());

            if (RootCertificateHASH.SequenceEqual(SHA256hashOfWPCCert))
                res = true;

            return res;
        }

        /// <summary>
        /// Builds the signed data in this order: 0x41, the SHA-256 of the whole chain including its
        /// 2-byte length, then 0x1B 0x00 and the nonce, then the first three challenge-auth bytes.
        /// With a 16-byte nonce that is 1+32+2+16+3 = 54 bytes. An empty chain yields only the
        /// single 0x41 byte. The challenge header is added only when ChallengeAuth has more than
        /// three bytes.
        /// </summary>
        public List<byte> GetTBSData(List<byte> Nonce, List<byte> ChallengeAuth, List<byte> Ccbytes)
        {
            List<byte> certposition = new List<byte>();
            List<byte> tbsNonce1 = new List<byte>();
            tbsNonce1.Add(0x1B);
            tbsNonce1.Add(0x00);

            tbsNonce1.AddRange(Nonce);
            certposition.AddRange(tbsNonce1);

            List<byte> tbsdata1 = new List<byte>();
            tbsdata1.Add(0x41);//--Sign over certificate is 0x41, sign over nonce only is 0x21.
            if (Ccbytes.Count > 0)
            {
                System.Security.Cryptography.SHA256 _sha256 = System.Security.Cryptography.SHA256.Create();
                tbsdata1.AddRange(_sha256.ComputeHash(Ccbytes.ToArray()));

                if (certposition.Count > 0)
                    tbsdata1.AddRange(certposition);

                if (ChallengeAuth.Count > 3)
                {
                    tbsdata1.Add(ChallengeAuth[0]);
                    tbsdata1.Add(ChallengeAuth[1]);
                    tbsdata1.Add(ChallengeAuth[2]);
                }
            }
            return tbsdata1;
        }

        /// <summary>
        /// Splits the signature into r, the first 32 bytes, and s, the next 32. Each becomes a
        /// 64-character uppercase hex string without separators. Bytes past 64 are ignored. With
        /// fewer than 64 bytes it returns false without calling OpenSSL.
        /// </summary>
        private Boolean ValidateRandSig(List<byte> OriPubKey, List<byte> TBSNonce, List<byte> signature)
        {
            Boolean res = false;
            OpenSSLLibrary opensslObj = new OpenSSLLibrary();
            if (signature.Count >= 64)
            {
                List<byte> r = signature.GetRange(0, 32);
                List<byte> s = signature.GetRange(32, 32);

                String r2 = BitConverter.ToString(r.ToArray()).Replace("-", "");
                String s2 = BitConverter.ToString(s.ToArray()).Replace("-", "");

                res = opensslObj.VerifyRandomSignature(OriPubKey, TBSNonce, r2, s2);
            }
            return res;
        }
        #endregion
    }

    /// <summary>
    /// Holds one parsed chain. The constructor makes every member non-null and empty, so callers
    /// can read fields even when parsing stopped early. A non-empty Error marks a header length
    /// mismatch.
    /// </summary>
    public class CertificateChainObject
    {
        public List<byte> CertificateChainRawBytes = null;
        public List<byte> RootCertificateHash = null;
        public ManufacturerCACert ManufacturerCertificate = null;
        public ProductCACert ProductCertificate = null;
        public String Error = "";
        public CertificateChainObject()
        {
            CertificateChainRawBytes = new List<byte>();
            RootCertificateHash = new List<byte>();
            ManufacturerCertificate = new ManufacturerCACert();
            ProductCertificate = new ProductCACert();
            Error = "";
        }

    }


}
