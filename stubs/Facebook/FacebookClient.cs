// Small stand-in for the Facebook SDK's FacebookClient, FacebookOAuthResult and FacebookMediaStream, written here from
// the callers (Commands/Scenarios.cs SharingFacebookGameCommand, Views/BrowserWindow.xaml.cs), not the maker's code.
// The Facebook sign-in and sharing service is not rebuilt: the login page is about:blank, no callback URL is ever
// taken as a sign-in (so the browser window never returns a token), and Post throws NotSupportedException.
// Nothing is signed in or posted.
using System;
using System.IO;

namespace Facebook
{
    public class FacebookClient
    {
        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
        }

        public Uri GetLoginUrl(object parameters)
        {
            return new Uri("about:blank");
        }

        public bool TryParseOAuthCallbackUrl(Uri url, out FacebookOAuthResult facebookOAuthResult)
        {
            facebookOAuthResult = null;
            return false;
        }

        public object Post(string path, object parameters)
        {
            throw new NotSupportedException("Sharing to Facebook is not available in this build: it has no Facebook client.");
        }
    }

    public sealed class FacebookOAuthResult
    {
        public bool IsSuccess { get; set; }

        public string AccessToken { get; set; }
    }

    public class FacebookMediaStream
    {
        public string ContentType { get; set; }

        public string FileName { get; set; }

        public FacebookMediaStream SetValue(Stream value)
        {
            return this;
        }
    }
}
