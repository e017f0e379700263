/*
 * Checks and clears the cookies that the WPF Application cookie store holds for the one URI in
 * _facebookUri. DeleteEveryCookie reads the cookie string for a URI and splits out the names.
 * DeleteSingleCookie then overwrites each with an expired, empty cookie.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace GALMEZO
{
    public class WebExtensions
    {
        private static Uri _facebookUri = new Uri("https://facebook.com");

        /// <summary>
        /// Returns true whenever GetCookie does not throw; the cookie text itself is not examined.
        /// </summary>
        public static bool IsFacebookLoggedIn()
        {
            try
            {
                var cookie = Application.GetCookie(_facebookUri);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void FacebookLogout()
        {
            try
            {
                DeleteEveryCookie(_facebookUri);
            }
            catch (Exception)
            {
            }
        }

        public static void DeleteEveryCookie(Uri url)
        {
            var cookies = string.Empty;
            try
            {
                cookies = Application.GetCookie(url);
            }
            catch (Win32Exception)
            {
                // swallow it, it simply means there's no cookies here to remove.
            }
            if (!string.IsNullOrEmpty(cookies))
            {
                // "a=1; b=2" splits into "a=1" and " b=2", giving the names "a" and "b". A part
                // with no "=" or starting with "=" is skipped.
                var allcookies = cookies.Split(';');

                foreach (var cookie in allcookies)
                {
                    if (cookie.IndexOf('=') > 0)
                        DeleteSingleCookie(cookie.Substring(0, cookie.IndexOf('=')).Trim(), url);
                }
            }
        }

        public static void DeleteSingleCookie(string name, Uri url)
        {
            try
            {
                // An expiry one day in the past, written in RFC 1123 form by the "R" format, makes
                // the store drop the cookie. The domain is fixed in the string rather than taken
                // from url.
                var expiredate = DateTime.UtcNow - TimeSpan.FromDays(1.0);
                var setCookieContent = $"{name}=; expires={expiredate.ToString("R")}; path=/; domain=.facebook.com";
                Application.SetCookie(url, setCookieContent);
            }
            catch (Exception)
            {
            }
        }
    }
}
