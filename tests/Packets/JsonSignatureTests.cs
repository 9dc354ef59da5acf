/*
 * Signs a JSON text with JSONAuthentication and checks that the signature verifies with the tester
 * public key in both forms the class exposes, and fails once the text changes. It also checks that
 * RemoveSignatureValue empties a stored EncryptedHash256Bits value, giving back the text that was
 * signed.
 */
using TelbeTix;
using Xunit;

namespace Tests.Packets
{
    public class JsonSignatureTests
    {
        [Fact]
        public void SignedJsonVerifiesWithTesterKeyAndFailsWhenChanged()
        {
            var auth = new JSONAuthentication();
            string json = "{\"TestLab\":\"Lab\",\"DigitalSignatureInfoESDF\":{\"EncryptedHash256Bits\":\"\",\"ESDFPublicKey\":\"k\"}}";
            string signature = auth.SignJSONFile(json);

            Assert.True(auth.VerifyJSONFile_With_PublicKey(json, signature, JSONAuthentication._TesterPublicKey));
            Assert.True(auth.VerifyJSONFile_With_PublicKey(json, signature, JSONAuthentication.GetTesterPublicKeySPKI()));
            // Replace changes both occurrences of "Lab", the key and the value, so the signed
            // bytes no longer match.
            Assert.False(auth.VerifyJSONFile_With_PublicKey(json.Replace("Lab", "Lab2"), signature, JSONAuthentication._TesterPublicKey));
        }

        [Fact]
        public void RemoveSignatureValueGivesBackTheSignedText()
        {
            string signedText = "{\"A\":1,\"DigitalSignatureInfoESDF\":{\"EncryptedHash256Bits\":\"\",\"ESDFPublicKey\":\"k\"}}";
            string stored = signedText.Replace("\"EncryptedHash256Bits\":\"\"", "\"EncryptedHash256Bits\":\"c2ln\"");

            Assert.Equal(signedText, JSONAuthentication.RemoveSignatureValue(stored));
        }
    }
}
