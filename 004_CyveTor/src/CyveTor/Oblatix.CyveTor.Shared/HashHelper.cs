namespace Oblatix.CyveTor.Shared
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    public static class HashHelper
    {
        public static string GetHashAsBase64String(string value)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(value)));
        }
    }
}
