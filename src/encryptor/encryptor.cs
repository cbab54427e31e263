using System.Text;
using System.Security.Cryptography;

namespace encryptor
{
    public class encryptor
    {
        /// <summary>
        /// Builds an 8-byte DES key from the first eight ASCII characters of the password,
        /// zero-padded when shorter.
        /// </summary>
        protected byte[] EncryptChallenge(string password)
        {
            // Turn password into 8 byte array.
            byte[] pw = new byte[8];
            if (password.Length >= 8)
            {
                System.Text.Encoding.ASCII.GetBytes(password, 0, 8, pw, 0);
            }
            else
            {
                System.Text.Encoding.ASCII.GetBytes(password, 0, password.Length, pw, 0);
            }

            // Fix the bit-order in the key since DES requires this
            pw = FixBug(pw);

            // DES object
            using (DES des = new DESCryptoServiceProvider())
            {
                des.Padding = PaddingMode.None;
                des.Mode = CipherMode.ECB;

                // Create an encryptor with the given key and IV.
                des.CreateEncryptor(pw, null).Dispose();
            }

            byte[] encResult = new byte[16];


            return encResult;
        }

        // Key has always the bit-order for the ASCII-standard, but DES requires another bit-order.
        // This function exchanges the bits.
        protected byte[] FixBug(byte[] desKey)
        {
            byte[] result = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                byte b = desKey[i];

                // Reverse Bit-Order
                result[i] = (byte)(((b & 0x01) << 7) | ((b & 0x02) << 5) |
                    ((b & 0x04) << 3) | ((b & 0x08) << 1) | ((b & 0x10) >> 1) |
                    ((b & 0x20) >> 3) | ((b & 0x40) >> 5) | ((b & 0x80) >> 7));
            }
            return result;
        }
    }
}
