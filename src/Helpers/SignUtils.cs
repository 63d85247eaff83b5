/*
 * Builds an HS256-signed JWT with the jose-jwt library, whose payload holds fixed sub, aud and iss
 * claims plus every entry of the given dictionary.
 */
using System;
using System.Collections.Generic;
using Jose;
using System.Text;
using System.Security.Cryptography;
using NLog;

namespace peldavik.windows.dzfp.Common.Helpers
{
    public class SignUtils
    {
        private static readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public static string Sign(IDictionary<string,string> datas) {
            try
            {
                Dictionary<string, object> payload = new Dictionary<string, object>()
            {
                { "sub", "piaoeda"  },
                { "aud", "piaoeda" },
                { "iss", "peldavik einvoice"}
            };
                // A null dictionary gives a token with only the three fixed claims. A key equal to
                // sub, aud or iss makes Dictionary.Add throw, and the catch logs it and returns ""
                // as for any other failure.
                if (datas != null)
                    foreach (var item in datas)
                    {
                        payload.Add(item.Key, item.Value);
                    }
                // Signed with HMAC-SHA256 over the UTF-8 bytes of the string key, so a verifier
                // needs the same bytes.
                return JWT.Encode(payload, Encoding.UTF8.GetBytes("<jwt-signing-key>"), JwsAlgorithm.HS256);
            }
            catch (Exception ex)
            {
                logger.Error($"Message: {ex.Message} StackTrace: {ex.StackTrace} InnerException: {ex.InnerException}");
                return "";
            }
        }

    }
}
