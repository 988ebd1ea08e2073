/*
 * Runs a small HTTP server on a free loopback port that answers with XML strings registered by
 * name, so tests can give the program real feed URLs and change their content between steps. The
 * constructor starts an accept loop in which each callback starts the next accept and then
 * answers. Serve(name, feed) adds or replaces content under a lock while that loop runs, and
 * Dispose ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Cynerel.Tests
{
    /// <summary>
    /// Serves the tests' feeds from 127.0.0.1; asks for basic credentials when UserName is set.
    /// </summary>
    sealed class FeedServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Keys are request paths without the leading slash, so "news.rss" answers "/news.rss";
        /// callbacks read it on pool threads, so every access locks it.
        /// </summary>
        public readonly Dictionary<string, string> Feeds = new Dictionary<string, string>();
        /// <summary>
        /// While this is null, no credentials are asked for; once it is set, every request must
        /// carry the matching Basic header.
        /// </summary>
        public string UserName;
        public string Password;
        public readonly string Root;

        public FeedServer()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped so the
            // HttpListener can take that port as its prefix.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Root);
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                // The next accept starts before this request is handled; after Dispose closes the
                // listener, EndGetContext throws and the catch ends the loop.
                listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                return;
            }
            // With UserName "u" and Password "p" this is "Basic " plus the Base64 of "u:p"; it is
            // only compared when UserName is set.
            string expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(UserName + ":" + Password));
            string feed;
            lock (Feeds)
                Feeds.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out feed);
            // Credentials are checked before the lookup, so an unauthenticated request for a
            // missing feed gets 401, not 404.
            if (UserName != null && context.Request.Headers["Authorization"] != expected)
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"feeds\"");
            }
            else if (feed == null)
                context.Response.StatusCode = 404;
            else
            {
                byte[] body = Encoding.UTF8.GetBytes(feed);
                context.Response.ContentType = "text/xml";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            // Closing sends the response in all three branches.
            context.Response.Close();
        }

        public string Serve(string name, string feed)
        {
            lock (Feeds)
                Feeds[name] = feed;
            return Root + name;
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>An RSS 2.0 feed with an item for each title, described by its title and "body".</summary>
        public static string Rss(string title, params string[] items)
        {
            StringBuilder rss = new StringBuilder("<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>" + title + "</title><link>http://127.0.0.1/</link><description>About &lt;b&gt;" + title + "&lt;/b&gt;</description><lastBuildDate>Mon, 07 Dec 2026 10:00:00 GMT</lastBuildDate>");
            foreach (string item in items)
                rss.Append("<item><title>" + item + "</title><link>http://127.0.0.1/" + item.Replace(' ', '-') + "</link><description>&lt;p&gt;" + item + " body&lt;/p&gt;</description><pubDate>Mon, 07 Dec 2026 09:00:00 GMT</pubDate><author>jane@mail.example</author></item>");
            return rss.Append("</channel></rss>").ToString();
        }

        /// <summary>An Atom 1.0 feed with an entry for each title.</summary>
        public static string Atom(string title, params string[] entries)
        {
            StringBuilder atom = new StringBuilder("<?xml version=\"1.0\"?><feed xmlns=\"http://www.w3.org/2005/Atom\"><title>" + title + "</title><subtitle>" + title + " tagline</subtitle><id>urn:feed</id><updated>2026-12-07T10:00:00Z</updated>");
            foreach (string entry in entries)
                atom.Append("<entry><title>" + entry + "</title><id>urn:" + entry.Replace(' ', '-') + "</id><link href=\"http://127.0.0.1/" + entry.Replace(' ', '-') + "\"/><updated>2026-12-07T09:00:00Z</updated><summary>" + entry + " summary</summary><author><name>Joe</name></author></entry>");
            return atom.Append("</feed>").ToString();
        }

        /// <summary>Puts the tests' App.config (copied as Tests.config) back over the test host's config file.</summary>
        public static void ResetConfig()
        {
            // The true argument lets the copy overwrite the host's current config file.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.config"), ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath, true);
        }
    }
}
