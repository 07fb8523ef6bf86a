using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;

namespace Jaldevex.FontsizeChangePL
{
    /// <summary>
    /// Decodes licence text encrypted block by block with the private key that matches the loaded
    /// public key.
    /// </summary>
    public class RSAEncryption
    {
        private BigInteger modulus;
        private BigInteger exponent;
        private int blockSize;

        /// <summary>
        /// Loads an &lt;RSAKeyValue&gt; public key, whose Modulus and Exponent are Base64.
        /// </summary>
        public void LoadPublicFromXml(string publicKey)
        {
            XElement key = XElement.Parse(publicKey);
            byte[] modulusBytes = Convert.FromBase64String(key.Element("Modulus").Value);
            blockSize = modulusBytes.Length;
            modulus = FromBigEndian(modulusBytes);
            exponent = FromBigEndian(Convert.FromBase64String(key.Element("Exponent").Value));
        }

        /// <summary>
        /// Computes c^e mod n for each block of the modulus' length and joins the results, each
        /// big-endian without leading zero bytes.
        /// </summary>
        public byte[] PublicDecryption(byte[] data)
        {
            var output = new List<byte>();
            for (int offset = 0; offset < data.Length; offset += blockSize)
            {
                BigInteger block = FromBigEndian(data.Skip(offset).Take(blockSize).ToArray());
                byte[] result = BigInteger.ModPow(block, exponent, modulus).ToByteArray();
                output.AddRange(result.Reverse().SkipWhile(b => b == 0));
            }
            return output.ToArray();
        }

        /// <summary>Reads bytes as a big-endian unsigned number.</summary>
        private static BigInteger FromBigEndian(byte[] bytes)
        {
            return new BigInteger(bytes.Reverse().Concat(new byte[] { 0 }).ToArray());
        }
    }
}
