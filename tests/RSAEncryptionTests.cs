/*
 * Checks RSAEncryption against text encrypted the way it expects. The UTF-8 licence string is cut
 * into 100-byte pieces, and each piece is raised to the private exponent modulo n. Each result is
 * written big-endian and padded to the modulus length, so every encrypted block matches the
 * decryptor's block size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using Jaldevex.FontsizeChangePL;
using Xunit;

namespace Jaldevex.FontsizeChange.Tests
{
    public class RSAEncryptionTests
    {
        [Fact]
        public void PublicDecryptionRestoresATextEncryptedBlockByBlockWithThePrivateKey()
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                RSAParameters key = rsa.ExportParameters(true);
                // The 49 leading characters plus two dates and 150 'x' characters come to more
                // than 200 bytes, so at least three blocks must be decrypted and joined in order.
                string licence = "Farm;4d728ebe90ad4e2bab02dd8838faceaa;25;Example;" + DateTime.Today.ToString("d") + ";" + DateTime.Today.AddYears(1).ToString("d") + ";" + new string('x', 150);
                byte[] text = Encoding.UTF8.GetBytes(licence);
                var encrypted = new List<byte>();
                for (int offset = 0; offset < text.Length; offset += 100)
                {
                    byte[] block = BigInteger.ModPow(Number(text.Skip(offset).Take(100)), Number(key.D), Number(key.Modulus)).ToByteArray();
                    // ToByteArray is little-endian. Resizing to 128 bytes for a 1024-bit key pads
                    // the high end with zeros or cuts off a zero sign byte, and reversing then
                    // gives big-endian with leading zeros.
                    Array.Resize(ref block, key.Modulus.Length);
                    encrypted.AddRange(block.Reverse());
                }

                var decryption = new RSAEncryption();
                decryption.LoadPublicFromXml(rsa.ToXmlString(false));
                Assert.Equal(licence, Encoding.UTF8.GetString(decryption.PublicDecryption(encrypted.ToArray())));
            }
        }

        /// <summary>
        /// The appended zero high byte makes BigInteger read the bytes as unsigned, the same way
        /// RSAEncryption.FromBigEndian does.
        /// </summary>
        private static BigInteger Number(IEnumerable<byte> bigEndian)
        {
            return new BigInteger(bigEndian.Reverse().Concat(new byte[] { 0 }).ToArray());
        }
    }
}
