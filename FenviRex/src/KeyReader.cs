/*
 * Turns a Base64 client key into a ClientKey. Decode decrypts the bytes with Rijndael in CBC mode
 * and checks the text prefix. It then verifies an RSA SHA-256 signature, using a public key that
 * DecodeX509PublicKey builds by walking the DER bytes with ReadASNLength and SequenceEqual. Last,
 * it splits the text into name:value fields. Failed checks surface as CryptographicException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FenviRex {

  internal sealed class KeyReader {
    /// <summary>
    /// The salt is used as the CBC IV. pubKey is Base64 DER text; it is decoded to bytes once here
    /// and parsed again on each Decode call.
    /// </summary>
    public KeyReader(byte[] key, byte[] salt, string pubKey) {
      _aesKey = key;
      _salt = salt;
      _pub = Convert.FromBase64String(pubKey);
    }

    public ClientKey Decode(string b64data) {
      byte[] data = Convert.FromBase64String(b64data);
      using (var enc = new RijndaelManaged
      { Mode = CipherMode.CBC, IV = _salt, Padding = PaddingMode.PKCS7, Key = _aesKey })
      {
        ICryptoTransform decryptor = enc.CreateDecryptor();
        // TransformFinalBlock strips the PKCS7 padding. A wrong key or corrupt data normally fails
        // here with a CryptographicException, before any text check runs.
        byte[] plainData = decryptor.TransformFinalBlock(data, 0, data.Length);
        string plainString = Encoding.UTF8.GetString(plainData);
        if (!plainString.StartsWith("fenviRex!!"))
          throw new CryptographicException("Invalid client key");

        int sepIdx = plainString.IndexOf(",sig:");
        if (sepIdx < 0)
          throw new CryptographicException("No client key signature");
        // The signature covers everything before ",sig:", including the "fenviRex!!" prefix.
        byte[] plainBytes = Encoding.UTF8.GetBytes(plainString.Substring(0, sepIdx));
        string b64Sig = plainString.Substring(sepIdx + 5); // ",sig:"
        byte[] sig = Convert.FromBase64String(b64Sig);
        RSACryptoServiceProvider provider = DecodeX509PublicKey(_pub);
        if (!provider.VerifyData(plainBytes, "SHA256", sig))
          throw new CryptographicException("Invalid client key signature");

        IDictionary<string, string> fieldMap = new Dictionary<string, string>();
        // Split data after "fenviRex!!"
        foreach (string field in plainString.Substring(10).Split(','))
        {
          // Skipping the ten-character prefix, "fenviRex!!user:abc,id:5,sig:XYZ" yields the fields
          // user, id and sig. A later duplicate name overwrites the earlier value.
          sepIdx = field.IndexOf(':');
          string name = field.Substring(0, sepIdx), val = field.Substring(sepIdx + 1);
          fieldMap[name] = val;
        }

        // Inside this block, a missing field, unparsable text or an out-of-range number all become
        // the same "Missing client key field" exception.
        try {
          var key = new ClientKey
          { User = fieldMap["user"], ID = int.Parse(fieldMap["id"]), FirstName = fieldMap["fname"],
            LastName = fieldMap["lname"], LocalInfo = fieldMap["drv"], AuthInfo = fieldMap["token"],
            Status = (UserStatus)(byte.Parse(fieldMap["status"])),
            Created = EPOCH.AddMilliseconds(long.Parse(fieldMap["created"])),
            SubExpiry = EPOCH.AddMilliseconds(long.Parse(fieldMap["expires"])),
            KeyExpiry = EPOCH.AddMilliseconds(long.Parse(fieldMap["keyExpires"])) };
          // Only the presence of these fields matters; their values are ignored.
          if (fieldMap.ContainsKey("vatsim"))
            key.AddNetwork(OnlineNetwork.VATSIM);
          if (fieldMap.ContainsKey("ivao"))
            key.AddNetwork(OnlineNetwork.IVAO);

          // Roles are joined by "!!", so "admin!!pilot" gives two roles, and empty pieces are
          // dropped.
          string[] roles = fieldMap["roles"].Split(new[] { "!!" }, StringSplitOptions.RemoveEmptyEntries);
          foreach (string role in roles)
            key.AddRole(role);

          return key;
        }
        catch (Exception) {
          throw new CryptographicException("Missing client key field");
        }
      }
    }

    /// <summary>
    /// Walks a DER SubjectPublicKeyInfo by hand: the outer sequence, the algorithm sequence with
    /// its object identifier, then a bit string that wraps a sequence holding the modulus and
    /// exponent integers. A wrong tag at most of these positions returns null rather than throwing.
    /// </summary>
    private static RSACryptoServiceProvider DecodeX509PublicKey(byte[] x509key) {
      // encoded OID sequence for "rsaEncryption"
      var seqOID = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };

      using (var mem = new MemoryStream(x509key))
      using (var reader = new BinaryReader(mem))
      {
        // *Sequence
        if (reader.ReadByte() == 0x30)
          ReadASNLength(reader);
        else
          return null;

        // Sequence
        int len = 0;
        if (reader.ReadByte() == 0x30)
          len = ReadASNLength(reader);
        else
          return null;

        // Sequence->Object
        if (reader.ReadByte() == 0x06) {
          int length = ReadASNLength(reader);
          var bytes = new byte[length];
          reader.Read(bytes, 0, bytes.Length);
          if (!SequenceEqual(bytes, seqOID))
            return null;

          // Skip Tag-Length bytes and null bytes
          int remaining = len - 2 - bytes.Length;
          reader.ReadBytes(remaining);
        }

        // Bit String
        if (reader.ReadByte() == 0x03) {
          ReadASNLength(reader);
          // Skip unused-bits byte
          reader.ReadByte();

          // *Sequence
          if (reader.ReadByte() == 0x30) {
            ReadASNLength(reader); // Skip sequence bytes

            // Integer
            if (reader.ReadByte() == 0x02) {
              int modulusLength = ReadASNLength(reader);
              var modulus = new byte[modulusLength];
              reader.Read(modulus, 0, modulus.Length);
              // A DER integer carries a leading zero byte when its top bit is set. RSAParameters
              // takes the unsigned magnitude, so a 257-byte modulus starting with 00 becomes 256
              // bytes.
              if (modulus[0] == 0x00) {
                // Strip leading null byte
                byte[] val = new byte[modulus.Length - 1];
                Array.Copy(modulus, 1, val, 0, modulus.Length - 1);
                modulus = val;
              }

              // Integer
              if (reader.ReadByte() == 0x02) {
                int exponentLength = ReadASNLength(reader);
                var exponent = new byte[exponentLength];
                reader.Read(exponent, 0, exponent.Length);

                var provider = new RSACryptoServiceProvider();
                var param = new RSAParameters
                { Modulus = modulus, Exponent = exponent };

                provider.ImportParameters(param);
                return provider;
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// The short form returns the byte itself. In the long form, the low four bits count the
    /// big-endian length bytes that follow. These are right-aligned in four bytes and reversed for
    /// little-endian BitConverter. For example, 0x82 0x01 0x0F gives count 2 and buffer 00 00 01
    /// 0F, which reverses and reads as 271.
    /// </summary>
    private static int ReadASNLength(BinaryReader reader) {
      int b = reader.ReadByte();
      if ((b & 0x80) == 0x80) {
        int count = b & 0x0F;
        var bytes = new byte[4];
        reader.Read(bytes, (4 - count), count);
        Array.Reverse(bytes);
        b = BitConverter.ToInt32(bytes, 0);
      }
      return b;
    }

    /// <summary>
    /// Null on either side counts as unequal, and so does a length difference.
    /// </summary>
    private static bool SequenceEqual(byte[] a1, byte[] a2) {
      if (a1 == null || a2 == null)
        return false;
      if (a1.Length != a2.Length)
        return false;

      for (int i = 0; i < a1.Length; i++) {
        if (a1[i] != a2[i])
          return false;
      }
      return true;
    }

    private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private readonly byte[] _pub, _aesKey, _salt;
  }
}
