// Stand-in for the maker's iWebAccess library (class Http), which can't be had; a plain HTTP GET over System.Net.
using System;
using System.Net;

namespace iWebAccess
{
    /// <summary>
    /// Fetches a URL. With HandleCookies, cookies set by one answer are sent with the next request
    /// of the same instance.
    /// </summary>
    public class Http
    {
        private readonly CookieContainer cookies = new CookieContainer();

        public bool HandleCookies { get; set; }

        /// <summary>
        /// The body of the answer, or an empty array when the request fails.
        /// </summary>
        public byte[] GetUrlBytes(string strUrl)
        {
            try
            {
                using (var client = new CookieWebClient(HandleCookies ? cookies : null))
                    return client.DownloadData(strUrl);
            }
            catch (WebException)
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Resolves HTML entities such as "&amp;amp;" or "&amp;#252;".
        /// </summary>
        public static string DecodeHtmlString(string str)
        {
            return WebUtility.HtmlDecode(str);
        }

        private class CookieWebClient : WebClient
        {
            private readonly CookieContainer container;

            public CookieWebClient(CookieContainer container)
            {
                this.container = container;
            }

            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest request = base.GetWebRequest(address);
                var http = request as HttpWebRequest;
                if (http != null && container != null)
                    http.CookieContainer = container;
                return request;
            }
        }
    }
}

// The maker's Common.Forms library is only imported by MapsControl; nothing of it is used.
namespace Common.Forms
{
}
