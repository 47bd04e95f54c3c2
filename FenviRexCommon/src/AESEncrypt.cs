/*
 * Encrypts and decrypts byte arrays with Rijndael, passing data through a CryptoStream into a
 * memory stream. Once the Salt setter has supplied an IV, both methods use the default cipher mode
 * with it; without a salt they switch to ECB. Both methods take the key as given, so its length
 * must already be a size Rijndael accepts.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace FenviRex {
   public class AESEncrypt {
      private Byte[] _iv;

      #region Key Utility Functions

      //
      // Implements key trimming / zero padding
      // in the manner of Java (JCE).
      // Supports 128-, 192- and 256-bit key sizes.
      //
      public static Byte[] TrimKey(Byte[] keyData, Int32 maxSize) {
         // Bytes past keyData.Length stay zero: a 10-byte input with maxSize 16 gives those 10
         // bytes then six zeros, and a 20-byte input keeps only its first 16.
         Byte[] trimmedKey = new Byte[maxSize];

         Buffer.BlockCopy(keyData, 0, trimmedKey, 0, Math.Min(keyData.Length, maxSize));
         return trimmedKey;
      }

      public Byte[] Salt {
         set { _iv = TrimKey(value, 16); }
      }

      //
      // Private Key (for Encryption) functions below...
      //

      public Byte[] Encrypt(Byte[] data, Byte[] key) {
         using (var ra = new RijndaelManaged { Key = key, IV = _iv ?? new Byte[16] }) {
            if (_iv == null) {
               ra.Mode = CipherMode.ECB;
            }

            using (var memoryStream = new MemoryStream()) {
               var cryptoTransform = ra.CreateEncryptor(ra.Key, ra.IV);
               // Disposing the CryptoStream flushes the final padded block, so ToArray must run
               // after this block ends.
               using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write)) {
                  cryptoStream.Write(data, 0, data.Length);
               }

               return memoryStream.ToArray();
            }
         }
      }


      public Byte[] Decrypt(Byte[] data, Byte[] key) {
         using (var ra = new RijndaelManaged { Key = key, IV = _iv ?? new Byte[16] }) {
            if (_iv == null) {
               ra.Mode = CipherMode.ECB;
            }

            using (var memoryStream = new MemoryStream()) { // Output stream.
               using (var inStream = new MemoryStream(data)) {
                  var cryptoTransform = ra.CreateDecryptor(ra.Key, ra.IV);

                  using (var cryptoStream = new CryptoStream(inStream, cryptoTransform, CryptoStreamMode.Read)) {
                     cryptoStream.CopyTo(memoryStream);
                  }

                  return memoryStream.ToArray();
               }
            }
         }
      }

      #endregion
   }
}
