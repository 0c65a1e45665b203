using System.Security.Cryptography;

namespace ALVITIA.Crypto
{
    public static class IRijndaelParametersExtensions
    {
        private static object _lockRijndaelParameters = new object();

        /// <summary>
        /// Initializes the IRijndaelParameters passed as argument to the method by creating and
        /// filling the values of the Enrcyptor, Decryptor properties.
        /// </summary>
        /// <param name="p">The IRijndaelParameters the method initialize.</param>
        public static void Initialize(this IRijndaelParameters p)
        {
            // The lock is static, so it is shared by all parameter objects. The null check sits
            // inside it so that concurrent first calls create the transforms only once.
            lock (_lockRijndaelParameters)
            {
                if (p.Encryptor == null || p.Decryptor == null)
                {
                    byte[] key = p.Key;
                    byte[] vector = p.Vector;

                    RijndaelManaged r = new RijndaelManaged();

                    // If either transform is missing, both are rebuilt from the current key and
                    // vector. Later calls change nothing, even if Key or Vector has changed.
                    p.Encryptor = r.CreateEncryptor(key, vector);
                    p.Decryptor = r.CreateDecryptor(key, vector);
                }
            }
        }
    }
}
