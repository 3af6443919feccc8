// Stand-in for the classifieds site: serves its search pages and user API from ads.json on a loopback prefix.
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Obsalin.Site
{
    public class SiteServer
    {
        readonly HttpListener Listener = new HttpListener();
        readonly JObject Data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ads.json")));

        public SiteServer(string prefix)
        {
            Listener.Prefixes.Add(prefix);
            Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (Listener.IsListening)
            {
                var context = Listener.GetContext();
                var query = context.Request.QueryString;
                var path = context.Request.Url.AbsolutePath;
                string body = null;
                if (path == "/search")
                {
                    int.TryParse(query["page"], out var page);
                    var ads = Data["ads"].Where(ad => ((string)ad["title"]).IndexOf(query["q"] ?? "", StringComparison.OrdinalIgnoreCase) >= 0
                        && (string.IsNullOrEmpty(query["category"]) || (string)ad["category"] == query["category"]));
                    body = "<html><body>\n" + string.Concat(ads.Skip((Math.Max(page, 1) - 1) * 5).Take(5)
                        .Select(ad => $"<a class=\"ad\" href=\"/ad/{ad["id"]}\" data-user=\"{ad["user"]}\">{WebUtility.HtmlEncode((string)ad["title"])}</a>\n")) + "</body></html>";
                }
                else if (path.StartsWith("/api/users/"))
                {
                    var user = Data["users"].FirstOrDefault(u => (string)u["id"] == path.Substring(11));
                    if (user != null) body = new JObject { ["data"] = user }.ToString();
                }
                var bytes = Encoding.UTF8.GetBytes(body ?? "Not found");
                context.Response.StatusCode = body == null ? 404 : 200;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static void Main(string[] args)
        {
            new SiteServer(args.Length > 0 ? args[0] : "http://127.0.0.1:8080/");
            Console.WriteLine("Serving the site stand-in");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
