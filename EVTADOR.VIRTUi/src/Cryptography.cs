/*
 * Provides password-based symmetric encryption and an unkeyed hash. The constructor turns a
 * password into a 16-byte key and a 16-byte initialization vector taken from its SHA-256 digest,
 * and the instance keeps both. Every encrypt, decrypt and stream-wrapping method creates a fresh
 * Rijndael object with that same pair. The string helpers combine UTF-16 encoding with Base64, so
 * EncryptEncodeString output can be passed back to DecodeDecryptString on an instance built from
 * the same password. The static ComputeHash shares a single SHA-256 object under a lock.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace EVTADOR.VIRTUi
{
    /// <summary>
    /// VIRTUi2 Cryptography class
    /// </summary>
    public class Cryptography
    {
        /// <summary>
        /// Creates the cipher from a password
        /// </summary>
        /// <param name="password">password the key and vector are derived from</param>
        public Cryptography(string password)
        {
            // The key and vector are fixed at construction and never change afterwards. A null
            // password makes GetBytes throw ArgumentNullException.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Cryptography");

            try
            {
                CreateKeyAndVector(password, out m_key, out m_initializationVector);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Cryptography");
            }
        }

        /// <summary>
        /// The second 16 bytes of the password's SHA-256 digest; see CreateKeyAndVector.
        /// </summary>
        private byte[] m_initializationVector;
        /// <summary>
        /// The first 16 bytes of that digest, giving a 128-bit key.
        /// </summary>
        private byte[] m_key;

        /// <summary>
        /// Returns a string value representative of the current byte array
        /// </summary>
        /// <param name="inputBytes">byte array</param>
        /// <returns>string</returns>
        private static string ConvertByteArrayToString(byte[] inputBytes)
        {
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ConvertByteArrayToString");
            try
            {
                // Each byte becomes two uppercase hex digits, for example 0x0A gives "0A" and 0xFF
                // gives "FF", so a 32-byte SHA-256 digest yields 64 characters. The capacity is
                // only a starting size, and the builder grows past it.
                StringBuilder returnValue = new StringBuilder(inputBytes.Length);
                for (int x = 0; x < inputBytes.Length; x++)
                {
                    returnValue.Append(inputBytes[x].ToString("X2"));
                }
                return returnValue.ToString();
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ConvertByteArrayToString");
            }
        }
        /// <summary>
        /// Creates the encryption key and vector based on the password
        /// </summary>
        /// <param name="password">password to derive from</param>
        /// <param name="KeyOut">the derived key</param>
        /// <param name="InitializationVectorOut">the derived initialization vector</param>
        private void CreateKeyAndVector(string password, out byte[] KeyOut, out byte[] InitializationVectorOut)
        {
            // The password is encoded as UTF-16 little-endian before hashing, so the same text
            // always yields the same 32-byte digest. Bytes 0 to 15 become the key and bytes 16 to
            // 31 the vector, with no overlap between them.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering CreateKeyAndVector");

            try
            {
                // Get a UnicodeEncoding object
                UnicodeEncoding unicodeEncoder = new UnicodeEncoding();

                // Get bytes for original password
                byte[] passwordBytes = unicodeEncoder.GetBytes(password);

                // Get the hash value
                SHA256Managed hash = new SHA256Managed();
                byte[] hashBytes = hash.ComputeHash(passwordBytes);

                // Create the key and vector and init to something
                KeyOut = (byte[])Array.CreateInstance(typeof(byte), 16);
                InitializationVectorOut = (byte[])Array.CreateInstance(typeof(byte), 16);

                // Example: for i = 3, the key takes hashBytes[3] and the vector takes
                // hashBytes[19].
                for (int i = 0; i < 16; i++)
                {
                    KeyOut[i] = hashBytes[i];
                    InitializationVectorOut[i] = hashBytes[i + 16];
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting CreateKeyAndVector");
            }
        }

        /// <summary>
        /// Computes a hash of a value
        /// </summary>
        /// <param name="value">value to hash</param>
        /// <returns>the hash as a hex string</returns>
        public static string ComputeHash(string value)
        {
            // Hashes the UTF-16 bytes of value and returns 64 uppercase hex characters. The result
            // does not depend on any instance key, and a null value makes GetBytes throw.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering ComputeHash");

            try
            {
                // The shared hash instance is not thread-safe, so callers take turns on it.
                lock (m_hashAlg)
                {
                    return ConvertByteArrayToString(m_hashAlg.ComputeHash((new UnicodeEncoding()).GetBytes(value)));
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting ComputeHash");
            }
        }

        /// <summary>
        /// Decrypt a string which is encoded in base 64
        /// </summary>
        /// <param name="encryptedAndEncodedData">the string to decrypt</param>
        /// <returns>the unencoded and decrypted string</returns>
        public string DecodeDecryptString(string encryptedAndEncodedData)
        {
            // Malformed Base64 makes FromBase64String throw FormatException. The decrypted bytes
            // are read back as UTF-16, mirroring EncryptEncodeString.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering DecodeDecryptString");

            try
            {
                // Convert the string to a byte array.
                byte[] encryptedData = (byte[])Array.CreateInstance(typeof(byte), encryptedAndEncodedData.Length);

                // Use base64 to convert to a string to byte
                encryptedData = Convert.FromBase64String(encryptedAndEncodedData);

                // Decrypt the encrypted data into a clear text string
                return System.Text.Encoding.Unicode.GetString(Decrypt(encryptedData));
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting DecodeDecryptString");
            }
        }
        /// <summary>
        /// Decrypts a set of encrypted data 
        /// </summary>
        /// <param name="encryptedData">the data to decrypt</param>
        /// <returns>the decrypted data</returns>
        public byte[] Decrypt(byte[] encryptedData)
        {
            // The ciphertext is pushed through a decryptor in write mode, so the plaintext
            // accumulates in the memory stream. FlushFinalBlock processes the last block and
            // strips the padding, and data from another password or altered data usually fails
            // there with a CryptographicException. The array is taken before the using block
            // disposes the crypto stream.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Decrypt");

            try
            {
                MemoryStream stream = new MemoryStream();
                Rijndael alg = Rijndael.Create();

                // Wrap the crypto stream around the memory stream
                using (CryptoStream cs = new CryptoStream(stream, alg.CreateDecryptor(m_key, m_initializationVector), CryptoStreamMode.Write))
                {
                    cs.Write(encryptedData, 0, encryptedData.Length);
                    cs.FlushFinalBlock();
                    return stream.ToArray();
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Decrypt");
            }
        }
        /// <summary>
        /// Encrypts the data
        /// </summary>
        /// <param name="clearBytes">the data to encrypt</param>
        /// <returns>the encrypted data</returns>
        public byte[] Encrypt(byte[] clearBytes)
        {
            // Mirrors Decrypt. FlushFinalBlock pads and emits the last block, so the output is
            // always a whole number of 16-byte blocks: with the default padding, 10 clear bytes
            // give 16 and 16 clear bytes give 32.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering Encrypt");

            try
            {
                MemoryStream stream = new MemoryStream();
                Rijndael alg = Rijndael.Create();

                // Wrap the crypto stream around the memory stream
                using (CryptoStream cs = new CryptoStream(stream, alg.CreateEncryptor(m_key, m_initializationVector), CryptoStreamMode.Write))
                {
                    cs.Write(clearBytes, 0, clearBytes.Length);
                    cs.FlushFinalBlock();
                    return stream.ToArray();
                }
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting Encrypt");
            }
        }

        /// <summary>
        /// Encrypt a string then encode it with base 64, so it can be sent down the wire
        /// if the method is changed here, it must be changed in decodeDecryptString
        /// </summary>
        /// <param name="clearText">the string to encrypt</param>
        /// <returns>the encoded and encrypted string</returns>
        public string EncryptEncodeString(string clearText)
        {
            // The inverse of DecodeDecryptString: UTF-16 bytes, then encryption, then Base64.
            // Example: "abc" is 6 bytes, padded to one 16-byte block, which encodes as 24 Base64
            // characters.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering EncryptEncodeString");

            try
            {
                // Encode the cleartext into a byte array
                byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);

                // Encrypt the clear bytes to get an encrypted byte array and convert to base 64
                return Convert.ToBase64String(Encrypt(clearBytes));
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting EncryptEncodeString");
            }
        }

        /// <summary>
        /// Wraps a read only stream for decryption
        /// </summary>
        /// <param name="stream">the stream to read from</param>
        /// <returns>the decrypting stream</returns>
        public CryptoStream WrapStreamForDecryption(Stream stream)
        {
            // The caller owns the returned stream and reads plaintext from it; disposing it also
            // closes the wrapped stream.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering WrapStreamForDecryption");

            try
            {
                Rijndael alg = Rijndael.Create();
                return new CryptoStream(stream, alg.CreateDecryptor(m_key, m_initializationVector), CryptoStreamMode.Read);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting WrapStreamForDecryption");
            }
        }

        /// <summary>
        /// Wraps a write only stream for encryption
        /// </summary>
        /// <param name="stream">the stream to write to</param>
        /// <returns>the encrypting stream</returns>
        public CryptoStream WrapStreamForEncryption(Stream stream)
        {
            // The caller owns the returned stream. The final padded block is written only when the
            // caller calls FlushFinalBlock or disposes it, so the output is incomplete until then.
            if (m_logger.IsInfoEnabled) m_logger.Info("Entering WrapStreamForEncryption");

            try
            {
                Rijndael alg = Rijndael.Create();
                return new CryptoStream(stream, alg.CreateEncryptor(m_key, m_initializationVector), CryptoStreamMode.Write);
            }
            finally
            {
                if (m_logger.IsInfoEnabled) m_logger.Info("Exiting WrapStreamForEncryption");
            }
        }

        #region Variables

        /// <summary>
        /// Logger shared by all instances, named after Cryptography.
        /// </summary>
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(
           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The single SHA-256 object that ComputeHash uses for every caller, which is why it takes
        /// the lock.
        /// </summary>
        private static SHA256Managed m_hashAlg = new SHA256Managed();

        #endregion
    }
}
