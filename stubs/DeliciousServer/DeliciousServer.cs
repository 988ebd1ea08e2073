// Stand-in for the del.icio.us API server, which is gone: a console program on HttpListener at
// http://127.0.0.1:PORT/api/ that answers what DeliciousAPI's RequestService calls (posts/add,
// posts/all, posts/update) behind basic authentication, with the posts kept in memory.
// Usage: mono DeliciousServer.exe PORT USERNAME PASSWORD   (Ctrl+C stops it)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DeliciousServer
{
    public sealed class DeliciousServer : IDisposable
    {
        private class Post
        {
            public string Href, Description, Extended, Tags, Time;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly string userName;
        private readonly string authorization;
        private readonly List<Post> posts = new List<Post>();
        private DateTime lastUpdate = DateTime.UtcNow;

        public DeliciousServer(int port, string userName, string password)
        {
            this.userName = userName;
            authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
            listener.Start();
            listener.BeginGetContext(Accept, null);
        }

        public static void Main(string[] args)
        {
            using (new DeliciousServer(Int32.Parse(args[0]), args[1], args[2]))
            {
                Console.WriteLine("del.icio.us stand-in at http://127.0.0.1:{0}/api/ for {1}", args[0], args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Accept(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Accept, null);
            }
            catch (Exception)
            {
                return;
            }

            string answer = null;
            if (context.Request.Headers["Authorization"] != authorization)
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"del.icio.us API\"");
            }
            else
            {
                string path = context.Request.Url.AbsolutePath;
                lock (posts)
                {
                    // Only the url, description, extended, tags, dt and replace parameters are
                    // read. posts/all ignores the tag filter of the del.icio.us v1 API and always
                    // returns every post, and posts/add drops its shared flag. Other API methods,
                    // such as posts/delete or tags/get, get 404 here.
                    if (path.EndsWith("/posts/add"))
                        answer = Add(context.Request.QueryString);
                    else if (path.EndsWith("/posts/all"))
                        answer = All();
                    else if (path.EndsWith("/posts/update"))
                        answer = new XElement("update", new XAttribute("time", Time(lastUpdate))).ToString();
                    else
                        context.Response.StatusCode = 404;
                }
            }

            if (answer != null)
            {
                byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + answer);
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }

        private string Add(NameValueCollection query)
        {
            string href = query["url"];
            if (String.IsNullOrEmpty(href) || String.IsNullOrEmpty(query["description"]))
                return new XElement("result", new XAttribute("code", "something went wrong")).ToString();

            Post post = posts.FirstOrDefault(p => p.Href == href);
            if (post != null && query["replace"] == "no")
                return new XElement("result", new XAttribute("code", "item already exists")).ToString();
            if (post == null)
                posts.Add(post = new Post());

            lastUpdate = DateTime.UtcNow;
            post.Href = href;
            post.Description = query["description"];
            post.Extended = query["extended"] ?? "";
            post.Tags = query["tags"] ?? "";
            post.Time = query["dt"] ?? Time(lastUpdate);
            return new XElement("result", new XAttribute("code", "done")).ToString();
        }

        private string All()
        {
            return new XElement("posts", new XAttribute("user", userName), new XAttribute("update", Time(lastUpdate)),
                posts.Select(p => new XElement("post",
                    new XAttribute("href", p.Href),
                    new XAttribute("description", p.Description),
                    new XAttribute("extended", p.Extended),
                    new XAttribute("hash", Hash(p.Href)),
                    new XAttribute("tag", p.Tags),
                    new XAttribute("time", p.Time),
                    new XAttribute("others", 0)))).ToString();
        }

        private static string Time(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
        }

        private static string Hash(string url)
        {
            using (MD5 md5 = MD5.Create())
                return String.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(url)).Select(b => b.ToString("x2")));
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
