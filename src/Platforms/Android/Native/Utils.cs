using System;

namespace telreTec
{
    public static class Utils
    {
        public static string encodeToBase64(string texto)
        {
            try
            {
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(texto);
                string Base64 = Convert.ToBase64String(bytes);
                return Base64;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
