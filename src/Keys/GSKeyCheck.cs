/*
 * Validates a product key string. Its hex digits, with dashes removed, are parsed into a 64-bit
 * number. The number's eight bytes are decrypted two at a time by modular exponentiation with the
 * fixed private exponent and modulus, and the first four decrypted bytes form a 32-bit id. The key
 * passes when the id, masked with the caller's mask, equals the security key OR-ed with the key
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace BravaFen.Keys
{
    public class GSKeyCheck
    {
        private const int PRIVATE_KEY = 6103;
        private const short MODULUS = 10919;

        public GSKeyCheck()
        {
        }

        /// <summary>
        /// Each two-byte pair is read as a signed 16-bit value, raised to PRIVATE_KEY modulo
        /// MODULUS, and only the low byte of the result is kept, so the output is half the input
        /// length. The input length must be even, or reading the last pair throws.
        /// </summary>
        public byte[] Decrypt(byte[] _encrypted)
        {
            List<byte> decrypted = new List<byte>();

            for (int i = 0; i < _encrypted.Length; i += 2)
            {
                short iValue = BitConverter.ToInt16(_encrypted, i);
                long value = GetModularExponentiation(iValue, PRIVATE_KEY, MODULUS);
                decrypted.Add((byte)value);
            }


            return decrypted.ToArray();
        }

        public bool CheckKey(string _strKey, uint _mask, uint _securityKey, uint _keyValue)
        {
            string strKey = _strKey.Replace("-", "");
            long longIDNumber = ParseHexValue(strKey);

            byte[] byteID = BitConverter.GetBytes(longIDNumber);
            byte[] decryptedID = Decrypt(byteID);

            // Eight bytes from the long decrypt to four bytes, exactly enough for this 32-bit
            // read.
            uint id = BitConverter.ToUInt32(decryptedID, 0x00);
            uint masked = id & _mask;

            // Example: with mask 0xFF00FF00, security key 0x12000000 and key value 0x00003400, the
            // key passes only when the id's masked bits equal 0x12003400.
            uint decribedValuesCombined = _securityKey | _keyValue;

            return (decribedValuesCombined == masked);

        }

        public bool CheckKey(string _strKey, uint _mask, uint _securityKey, uint _keyValue, long _testValue)
        {
            string strKey = _strKey.Replace("-", "");
            long longIDNumber = ParseHexValue(strKey);

            // The parsed key is replaced here, so the result depends only on _testValue and the
            // three uint arguments.
            longIDNumber = _testValue;

            byte[] byteID = BitConverter.GetBytes(longIDNumber);
            byte[] decryptedID = Decrypt(byteID);

            uint id = BitConverter.ToUInt32(decryptedID, 0x00);
            uint masked = id & _mask;

            uint decribedValuesCombined = _securityKey | _keyValue;

            return (decribedValuesCombined == masked);

        }

        /// <summary>
        /// Every 'x' is removed before parsing, so "0x1A2B" becomes "01A2B". For text that is not
        /// hex, or has more digits than a long holds, TryParse leaves 0, so the initial 1 is never
        /// returned.
        /// </summary>
        private static long ParseHexValue(string _strValue)
        {
            long val = 1;

            if (_strValue.Contains('x'))
            {
                _strValue = _strValue.Replace("x", "");
                long.TryParse(_strValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val);
            }
            else
            {
                long.TryParse(_strValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val);
            }
            return val;
        }

        /// <summary>
        /// Square-and-multiply: each pass multiplies the result by the current base when the lowest
        /// exponent bit is set, then drops that bit and squares the base. Example 3^5 mod 7: result
        /// 3 and base 2, then base 4, then result 12 % 7 = 5, which equals 243 mod 7.
        /// </summary>
        protected long GetModularExponentiation(long _base, long _exponent, long _modulus)
        {
            long iResult = 1;
            long iExp = _exponent;
            long iBase = _base;

            while (iExp > 0)
            {
                if ((iExp % 2) == 1)
                {
                    iResult = (iResult * iBase) % _modulus;
                }
                iExp >>= 1;
                iBase = (iBase * iBase) % _modulus;
            }

            return iResult;
        }

    }

}
