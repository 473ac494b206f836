/*
 * Exposes a SHA256 type that forwards all hashing to an inner SHA256Managed instance. The base
 * HashAlgorithm drives the calls. HashCore streams each input block into the inner hash. HashFinal
 * closes the inner hash with an empty final block and copies its digest into HashValue. Initialize
 * resets the inner hash for reuse.
 */
namespace Oblatix.CyveTor.Shared.Helpers
{
    using System.Security;
    using System.Security.Cryptography;

    /// <inheritdoc cref="SHA256" />
    public sealed class SHA256CryptoServiceProvider : SHA256
    {
        /// <summary>
        /// Empty array default.
        /// </summary>
        private static readonly byte[] Empty = new byte[0];

        /// <summary>
        /// SHA256 hash instance.
        /// </summary>
        private readonly SHA256 _hash;

        /// <summary>
        /// Initializes a new instance of the <see cref="SHA256CryptoServiceProvider"/> class.
        /// </summary>
        [SecurityCritical]
        public SHA256CryptoServiceProvider()
        {
            _hash = new SHA256Managed();
        }

        /// <inheritdoc />
        [SecurityCritical]
        public override void Initialize()
        {
            _hash.Initialize();
        }

        /// <inheritdoc />
        [SecurityCritical]
        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            // The output buffer is null because only the inner running state is needed, not a copy
            // of the input.
            _hash.TransformBlock(array, ibStart, cbSize, null, 0);
        }

        /// <inheritdoc />
        [SecurityCritical]
        protected override byte[] HashFinal()
        {
            // An empty final block is enough because all data has already passed through HashCore.
            // This call finalizes the inner hash, so its Hash can be read.
            _hash.TransformFinalBlock(Empty, 0, 0);
            HashValue = _hash.Hash;
            return HashValue;
        }

        /// <inheritdoc cref="SHA256.Dispose(bool)" />
        [SecurityCritical]
        protected override void Dispose(bool disposing)
        {
            // The inner hash is disposed whatever the value of disposing, and before the base.
            _hash.Dispose();
            base.Dispose(disposing);
        }
    }
}
