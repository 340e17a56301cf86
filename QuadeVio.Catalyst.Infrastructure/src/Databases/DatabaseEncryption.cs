/*
 * Ensures a random database encryption key exists in platform secure storage under one fixed name,
 * and hands it out as a Base64 string. GenerateKey and GenerateEncryptionKey follow the same
 * pattern: read the stored key, and if it is missing or empty, create 64 random bytes, encode them
 * and store them. GenerateEncryptionKey goes through helpers that retry storage calls and set the
 * static IsEncryptionSupported flag from a read-back check. Every storage call is blocked on with
 * Result or Wait, so callers wait synchronously.
 */
using System;
using System.Security.Cryptography;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Shared;
using Serilog;
using Xamarin.Essentials;

namespace QuadeVio.Catalyst.Infrastructure.Databases
{
    public class DatabaseEncryption : IDatabaseEncryption
    {
        /// <summary>
        /// Process-wide flag, set to true once SaveEncryptionKey has written a key and read a
        /// non-empty value back.
        /// </summary>
        public static bool IsEncryptionSupported { get; set; }

        public void GenerateKey()
        {
            // Makes up to four passes. After a pass whose write succeeds, the next pass reads the
            // key back and breaks, so an exception on one pass is retried on the next.
            int numTries = 4;
            for (int i = 0; i < numTries; i++)
            {
                try
                {
                    string key = SecureStorage.GetAsync(Constants.DB_ENCRYPTIONKEY).Result;
                    if (!string.IsNullOrEmpty(key))
                    {
                        break;
                    }

                    byte[] encryptionKey = new byte[64];
                    using (var random = RandomNumberGenerator.Create())
                    {
                        random.GetBytes(encryptionKey);
                    }
                    // Example: 64 bytes encode to an 88-character Base64 string ending in "==".
                    key = Convert.ToBase64String(encryptionKey);
                    SecureStorage.SetAsync(Constants.DB_ENCRYPTIONKEY, key).Wait();
                }
                catch (Exception e) { Log.Error(e, "Error generating or storing encryption key"); }
            }
        }

        public string GenerateEncryptionKey()
        {
            try
            {
                string key = GetEncryptionKey();
                if (!string.IsNullOrEmpty(key))
                {
                    return key;
                }

                byte[] encryptionKey = new byte[64];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(encryptionKey);
                }
                key = Convert.ToBase64String(encryptionKey);
                SaveEncryptionKey(key);
                // Returns the value read back from storage rather than the local key, so a save
                // that never succeeded yields an empty string.
                return GetEncryptionKey();
            }
            catch (Exception e) { Log.Error(e, "Error generating or storing encryption key"); }
            return "";
        }

        private void SaveEncryptionKey(string encryptionKey)
        {
            int numTries = 3;
            for (int i = 0; i < numTries; i++)
            {
                string msg = $"Error storing encryption key attempt {i + 1} ";
                try
                {

                    SecureStorage.SetAsync(Constants.DB_ENCRYPTIONKEY, encryptionKey).Wait();
                    IsEncryptionSupported = !string.IsNullOrEmpty(GetEncryptionKey());
                    if (IsEncryptionSupported)
                        break;
                }
                catch (Exception e) { Log.Error(e, msg); }
            }
        }

        private string GetEncryptionKey()
        {
            int numTries = 3;
            for (int i = 0; i < numTries; i++)
            {
                string msg = $"Error retrieving encryption key attempt {i + 1} ";
                // A null result (no key stored) is returned as is. Only a thrown error, such as
                // the AggregateException from Result, leads to another attempt.
                try { return SecureStorage.GetAsync(Constants.DB_ENCRYPTIONKEY).Result; }
                catch (Exception e) { Log.Error(e, msg); }
            }
            return "";
        }
    }
}
