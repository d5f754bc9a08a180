/*
 * Converts text to and from Base64 through its UTF-8 bytes.
 */
using System;
using System.Text;

namespace OrbiterApp.Helpers
{
    public static class Encoding
    {
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            // Input that is not valid Base64 throws FormatException from Convert.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
