// Stand-in for the Places text-search web service: answers /maps/api/place/textsearch/json?query=... on this
// machine from a file of places (one place a line: name;formatted address;latitude;longitude).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Geocoder
{
    public class PlacesService
    {
        private readonly List<string[]> m_Places;
        private readonly HttpListener m_Listener = new HttpListener();

        public PlacesService(string strPlacesFile, string strPrefix)
        {
            m_Places = File.ReadAllLines(strPlacesFile)
                .Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(';')).Where(p => p.Length >= 4).ToList();
            m_Listener.Prefixes.Add(strPrefix);
        }

        public void Start()
        {
            m_Listener.Start();
            m_Listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            m_Listener.Close();
        }

        // Every word of the query must occur in the place's name or address.
        public string Search(string strQuery)
        {
            string[] words = (strQuery ?? "").ToLowerInvariant().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            // A place matches when every query word occurs as a substring of its name or address,
            // and hits keep file order; the real service ranks results by relevance.
            var hits = m_Places.Where(p => words.Length > 0 && words.All(w => (p[0] + " " + p[1]).ToLowerInvariant().Contains(w))).ToList();
            var json = new StringBuilder();
            json.Append("{\"results\":[");
            for (int i = 0; i < hits.Count; i++)
            {
                if (i > 0)
                    json.Append(',');
                json.AppendFormat(CultureInfo.InvariantCulture,
                    "{{\"name\":{0},\"formatted_address\":{1},\"geometry\":{{\"location\":{{\"lat\":{2},\"lng\":{3}}}}}}}",
                    Quote(hits[i][0]), Quote(hits[i][1]), double.Parse(hits[i][2], CultureInfo.InvariantCulture),
                    double.Parse(hits[i][3], CultureInfo.InvariantCulture));
            }
            json.Append("],\"status\":\"").Append(hits.Count > 0 ? "OK" : "ZERO_RESULTS").Append("\"}");
            return json.ToString();
        }

        private static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = m_Listener.EndGetContext(ar);
                m_Listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }
            // Only the query parameter is read and only name, formatted_address and
            // geometry.location are returned, whereas the real Places text search also requires a
            // key parameter and returns more fields per place.
            string strAnswer = ctx.Request.Url.AbsolutePath.EndsWith("/place/textsearch/json")
                ? Search(HttpUtility.ParseQueryString(ctx.Request.Url.Query)["query"])
                : "{\"results\":[],\"status\":\"INVALID_REQUEST\"}";
            byte[] data = Encoding.UTF8.GetBytes(strAnswer);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        // Geocoder.exe <places file> [prefix, default http://127.0.0.1:8089/]: serves until it is stopped (killed),
        // also when started in the background from a script, whose standard input is closed.
        public static void Main(string[] args)
        {
            var service = new PlacesService(args[0], args.Length > 1 ? args[1] : "http://127.0.0.1:8089/");
            service.Start();
            Console.WriteLine("listening");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
