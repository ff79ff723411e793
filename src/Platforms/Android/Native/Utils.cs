/*
 * Base64-encodes the ASCII bytes of a string and returns an empty string if encoding throws, for
 * example on null input.
 */
using System;

namespace telreTec
{
    public static class Utils
    {
        public static string encodeToBase64(string texto)
        {
            try
            {
                return Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(texto));
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
