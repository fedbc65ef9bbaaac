/*
 * Stand-in for PCLCrypto, which no registry serves: WinRTCrypto.HashAlgorithmProvider (SHA-256
 * HashData) and WinRTCrypto.CryptographicBuffer.GenerateRandom, the members the app calls,
 * handing on to System.Security.Cryptography.
 */
using System;
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum HashAlgorithm
    {
        Sha256
    }

    public interface IHashAlgorithmProvider
    {
        byte[] HashData(byte[] data);
    }

    public interface IHashAlgorithmProviderFactory
    {
        IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm);
    }

    public interface ICryptographicBuffer
    {
        byte[] GenerateRandom(int length);
    }

    public static class WinRTCrypto
    {
        public static IHashAlgorithmProviderFactory HashAlgorithmProvider { get; } = new HashProviderFactory();

        public static ICryptographicBuffer CryptographicBuffer { get; } = new RandomBuffer();

        private class HashProviderFactory : IHashAlgorithmProviderFactory
        {
            /// <summary>
            /// The algorithm argument is ignored, and SHA-256 is always returned. Real PCLCrypto
            /// opens the algorithm that is asked for, and its HashAlgorithm enum also has other
            /// members, such as Sha1 and Md5.
            /// </summary>
            public IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm) => new Sha256Provider();
        }

        private class Sha256Provider : IHashAlgorithmProvider
        {
            public byte[] HashData(byte[] data)
            {
                using (var sha = SHA256.Create())
                    return sha.ComputeHash(data);
            }
        }

        private class RandomBuffer : ICryptographicBuffer
        {
            public byte[] GenerateRandom(int length)
            {
                var bytes = new byte[length];
                using (var rng = RandomNumberGenerator.Create())
                    rng.GetBytes(bytes);
                return bytes;
            }
        }
    }
}
