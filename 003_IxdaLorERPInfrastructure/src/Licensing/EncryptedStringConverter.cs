/*
 * EF Core converter that encrypts string properties with AES-GCM on write and decrypts them on
 * read, using the key from DataProtectionKeyHolder. A write is encrypted only when a key is held
 * and the value does not already carry the prefix. A read is decrypted only when the value carries
 * the prefix, and an unreadable prefixed value comes back as null instead of throwing.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace IxdaLor.ERP.Infrastructure.Licensing
{
    /// <summary>
    /// EF Core value converter that encrypts string columns with AES-GCM using the key
    /// held by <see cref="DataProtectionKeyHolder"/>. Without a key, values pass through unchanged.
    /// Stored format: prefix + Base64(nonce | ciphertext | tag).
    /// </summary>
    public sealed class EncryptedStringConverter : ValueConverter<string, string>
    {
        /// <summary>
        /// The prefix marks stored ciphertext. It also stops a value that already carries it from
        /// being encrypted a second time.
        /// </summary>
        public const string Prefix = "enc-v1::";

        /// <summary>
        /// A 12-byte nonce plus a 16-byte tag: a 5-byte UTF-8 value becomes 33 bytes, stored as the
        /// 8-character prefix plus 44 Base64 characters, 52 characters in all.
        /// </summary>
        private const int NonceSize = 12;
        private const int TagSize = 16;

        public EncryptedStringConverter()
            : base(v => EncryptIfPossible(v), v => DecryptIfNeeded(v))
        {
        }

        private static string EncryptIfPossible(string plaintext)
        {
            if (plaintext is null)
                return null!;

            if (plaintext.Length == 0)
                return string.Empty;

            if (!DataProtectionKeyHolder.IsAvailable)
                return plaintext;

            // Already encrypted — do not encrypt twice.
            if (plaintext.StartsWith(Prefix, StringComparison.Ordinal))
                return plaintext;

            var key = DataProtectionKeyHolder.GetKeyOrThrow();
            // A fresh random nonce is drawn on each call, so the same text gives a different
            // stored value every time it is written.
            var nonce = RandomNumberGenerator.GetBytes(NonceSize);
            var plainBytes = Encoding.UTF8.GetBytes(plaintext);
            var cipherBytes = new byte[plainBytes.Length];
            var tag = new byte[TagSize];

            using (var aes = new AesGcm(key, TagSize))
            {
                aes.Encrypt(nonce, plainBytes, cipherBytes, tag);
            }

            // Laid out as nonce, ciphertext, tag; DecryptIfNeeded splits the bytes at the same
            // offsets.
            var combined = new byte[nonce.Length + cipherBytes.Length + tag.Length];
            Buffer.BlockCopy(nonce, 0, combined, 0, nonce.Length);
            Buffer.BlockCopy(cipherBytes, 0, combined, nonce.Length, cipherBytes.Length);
            Buffer.BlockCopy(tag, 0, combined, nonce.Length + cipherBytes.Length, tag.Length);

            return Prefix + Convert.ToBase64String(combined);
        }

        private static string DecryptIfNeeded(string stored)
        {
            if (stored is null)
                return null!;

            if (stored.Length == 0)
                return string.Empty;

            // Legacy plaintext value.
            if (!stored.StartsWith(Prefix, StringComparison.Ordinal))
                return stored;

            // Without a key, a prefixed value cannot be read and is returned as null.
            if (!DataProtectionKeyHolder.IsAvailable)
                return null!;

            byte[] combined;
            try
            {
                combined = Convert.FromBase64String(stored[Prefix.Length..]);
            }
            catch (FormatException)
            {
                return null!;
            }

            // Fewer than 28 bytes cannot hold a nonce and a tag. Exactly 28 bytes means the
            // encrypted text was empty.
            if (combined.Length < NonceSize + TagSize)
                return null!;

            var key = DataProtectionKeyHolder.GetKeyOrThrow();
            var nonce = new byte[NonceSize];
            var tag = new byte[TagSize];
            var cipherBytes = new byte[combined.Length - nonce.Length - tag.Length];

            Buffer.BlockCopy(combined, 0, nonce, 0, nonce.Length);
            Buffer.BlockCopy(combined, nonce.Length, cipherBytes, 0, cipherBytes.Length);
            Buffer.BlockCopy(combined, nonce.Length + cipherBytes.Length, tag, 0, tag.Length);

            try
            {
                var plainBytes = new byte[cipherBytes.Length];
                using var aes = new AesGcm(key, TagSize);
                // Throws CryptographicException when the tag does not match, for example with
                // another customer's key or altered data; that case also yields null.
                aes.Decrypt(nonce, cipherBytes, tag, plainBytes);
                return Encoding.UTF8.GetString(plainBytes);
            }
            catch (CryptographicException)
            {
                return null!;
            }
        }
    }
}
