using System.Security.Cryptography;
using System.Text;

namespace DorreTor.module
{
    /// <summary>
    /// MD5 for the phone, whose base library has none: the hash itself is the framework's.
    /// Built into the agent's assembly (004), which the app references, so both use one copy.
    /// </summary>
    public class MD5 : HashAlgorithm
    {
        private readonly IncrementalHash hash = IncrementalHash.CreateHash(HashAlgorithmName.MD5);

        public static new MD5 Create()
        {
            return new MD5CryptoServiceProvider();
        }

        /// <summary>
        /// The MD5 of the UTF-8 bytes of text, as 32 upper-case hex digits.
        /// </summary>
        public static string GetMd5String(string text)
        {
            var sb = new StringBuilder();
            using (var md5 = Create())
            {
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")))
                {
                    sb.Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }

        public override void Initialize()
        {
            hash.GetHashAndReset();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            hash.AppendData(array, ibStart, cbSize);
        }

        protected override byte[] HashFinal()
        {
            return hash.GetHashAndReset();
        }
    }
}
