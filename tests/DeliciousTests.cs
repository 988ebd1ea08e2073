/*
 * Runs DeliciousAPI's RequestService against the in-memory DeliciousServer, which is started on a
 * fixed port for each test and stopped in Dispose. Some tests use bare HttpListener servers that
 * only answer with an error status. The tests cover adding and listing posts, the date filter, bad
 * credentials, the post cache file, backing off after server errors and the credentials dialog.
 * The config collection keeps these tests from running alongside FeedManagerTests, which reset the
 * same configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using DeliciousAPI;
using DeliciousAPI.Properties;
using Xunit;

namespace Cynerel.Tests
{
    [Collection("config")]
    public class DeliciousTests : IDisposable
    {
        private const int Port = 48213; // where the tests' App.config points ApiLocation
        private DeliciousServer.DeliciousServer server;

        public DeliciousTests()
        {
            // The configuration is reset before anything else, so each test starts from the same
            // settings.
            FeedServer.ResetConfig();
            server = new DeliciousServer.DeliciousServer(Port, "reader", "s3cret");
        }

        public void Dispose()
        {
            StopServer();
        }

        /// <summary>
        /// The null check lets a test stop the server early and Dispose run afterwards without
        /// disposing it twice.
        /// </summary>
        private void StopServer()
        {
            if (server != null)
                server.Dispose();
            server = null;
        }

        private static Post NewPost(string href, string description, string tags)
        {
            Post post = new Post();
            post.Href = href;
            post.Description = description;
            post.Tag = tags;
            return post;
        }

        /// <summary>Answers every request at ApiLocation with the status code, counting them.</summary>
        private static HttpListener ErrorServer(int statusCode, List<string> requests)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/api/");
            listener.Start();
            AsyncCallback answer = null;
            // answer starts as null so the lambda can hand itself to the next BeginGetContext. The
            // listener is re-armed before the request is handled, so it keeps accepting. Once the
            // listener is disposed, EndGetContext throws and the empty catch ends the chain.
            answer = result =>
            {
                try
                {
                    HttpListenerContext context = listener.EndGetContext(result);
                    listener.BeginGetContext(answer, null);
                    lock (requests)
                        requests.Add(context.Request.Url.AbsolutePath);
                    context.Response.StatusCode = statusCode;
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            };
            listener.BeginGetContext(answer, null);
            return listener;
        }

        [Fact]
        public void AddedPostsComeBackWithTheLastUpdate()
        {
            RequestService service = new RequestService("reader", "s3cret", false, TimeSpan.Zero);
            // One second is taken off because the server writes times in whole seconds, so a post
            // added in this second could otherwise read as earlier than before.
            DateTime before = DateTime.UtcNow.AddSeconds(-1);

            Assert.True(service.AddPost(NewPost("http://127.0.0.1/mono?a=1&b=2", "Mono #1 & .NET", "dotnet runtime")));
            Assert.True(service.AddPost(NewPost("http://127.0.0.1/cynerel", "Cynerel", "")));
            // The server only refuses a repeated href when replace=no is sent, so a false here
            // shows that AddPost sends it and reports the refusal.
            Assert.False(service.AddPost(NewPost("http://127.0.0.1/mono?a=1&b=2", "Mono again", "")));
            Post old = NewPost("http://127.0.0.1/old", "Old", "");
            // An explicit time reaches the server as dt, so this post counts as older than before.
            old.Time = "2001-01-01T00:00:00Z";
            Assert.True(service.AddPost(old));
            PostCollection posts;
            Assert.True(service.GetAllPosts(DateTime.MinValue, out posts));
            Assert.Equal(3, posts.Posts.Count);
            // The server returns every post whatever is asked, so the old post can only be dropped
            // inside GetAllPosts, which returned all three above.
            Assert.True(service.GetAllPosts(before, out posts));

            Assert.Equal("reader", posts.User);
            Assert.Equal(new[] { "Mono #1 & .NET", "Cynerel" }, posts.Posts.Select(p => p.Description));
            Assert.Equal("http://127.0.0.1/mono?a=1&b=2", posts.Posts[0].Href);
            Assert.Equal("dotnet runtime", posts.Posts[0].Tag);
            Assert.Equal(32, posts.Posts[0].Hash.Length);
            Assert.InRange(service.GetLastUpdate().Timestamp.ToUniversalTime(), before, DateTime.UtcNow.AddSeconds(1));
        }

        [Fact]
        public void SearchUrlsStartAtTheDeliciousRoot()
        {
            Assert.Equal("http://del.icio.us/tag/mono", Search.SearchTagUrl("mono"));
            Assert.Equal("http://del.icio.us/popular/mono", Search.SearchPopularUrl("mono"));
        }

        [Fact]
        public void WrongPasswordThrowsSecurityException()
        {
            RequestService service = new RequestService("reader", "wrong", false, TimeSpan.Zero);
            PostCollection posts;

            // The server answers a wrong password with 401, and both calls turn that into
            // SecurityException.
            Assert.Throws<SecurityException>(() => service.GetLastUpdate());
            Assert.Throws<SecurityException>(() => service.GetAllPosts(DateTime.MinValue, out posts));
        }

        [Fact]
        public void FileCacheServesAllPostsWhileTheServerIsDown()
        {
            // Removes the cache file left by earlier runs, so only this test's post can be served
            // from it.
            File.Delete(Path.Combine(Path.Combine(Environment.ExpandEnvironmentVariables("%APPDATA%"), "DeliciousToolbarCache\\"), "PostCache.xml"));
            RequestService service = new RequestService("reader", "s3cret", true, TimeSpan.FromMinutes(5));
            service.AddPost(NewPost("http://127.0.0.1/cached", "Cached", ""));
            PostCollection posts;
            service.GetAllPosts(DateTime.MinValue, out posts);
            // With the server stopped, the next call can only be answered from the cache filled by
            // the previous GetAllPosts.
            StopServer();

            Assert.True(service.GetAllPosts(DateTime.MinValue, out posts));
            Assert.Equal("Cached", posts.Posts.Single().Description);
            // A new service with a zero cache time still reports success while the server is down,
            // but with no posts.
            Assert.True(new RequestService("reader", "s3cret", true, TimeSpan.Zero).GetAllPosts(DateTime.MinValue, out posts));
            Assert.Empty(posts.Posts);
        }

        [Fact]
        public void BusyOrFailingServerIsNotAskedAgain()
        {
            StopServer();
            List<string> requests = new List<string>();
            PostCollection posts;
            using (ErrorServer(503, requests))
            {
                RequestService service = new RequestService("reader", "s3cret", false, TimeSpan.Zero);

                // Only the first of these calls reaches the server: after the 503 the same service
                // sends nothing more, as the single recorded path shows.
                Assert.False(service.GetAllPosts(DateTime.MinValue, out posts));
                Assert.False(service.GetAllPosts(DateTime.MinValue, out posts));
                Assert.Equal(DateTime.MinValue, service.GetLastUpdate().Timestamp);
                Assert.False(service.AddPost(NewPost("http://127.0.0.1/busy", "Busy", "")));
                Assert.Equal(new[] { "/api/posts/all" }, requests);
            }
            requests.Clear();
            FieldInfo serverErrorCounter = typeof(RequestService).GetField("ServerErrorCounter", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                using (ErrorServer(500, requests))
                {
                    // Against a 500 a fresh instance still sends its request, but the next fresh
                    // instance sends nothing, so the back-off is held in state shared across
                    // instances.
                    Assert.Equal(DateTime.MinValue, new RequestService("reader", "s3cret", false, TimeSpan.Zero).GetLastUpdate().Timestamp);
                    Assert.False(new RequestService("reader", "s3cret", false, TimeSpan.Zero).GetAllPosts(DateTime.MinValue, out posts));
                    Assert.Equal(new[] { "/api/posts/update" }, requests);
                }
            }
            finally
            {
                // ServerErrorCounter is static and stays set for 60 s: keep it from reaching the other tests
                serverErrorCounter.SetValue(null, 0);
            }
        }

        [Fact]
        public void CredentialsDialogAsksWhenNoneAreSaved()
        {
            // Reset clears the saved user name and password, so constructing without credentials
            // must ask through UserSettingsForm.
            Settings.Default.Reset();
            try
            {
                RequestService service = null;
                List<Form> seen = DialogTests.WithForms(() => service = new RequestService(false, TimeSpan.Zero), form =>
                {
                    form.Controls["userNameTextBox"].Text = "reader";
                    form.Controls["passwordTextBox"].Text = "s3cret";
                    ((Button)form.Controls["okButton"]).PerformClick();
                });

                Assert.Equal("UserSettingsForm", seen.Single().Name);
                Assert.True(service.AddPost(NewPost("http://127.0.0.1/asked", "Asked", "")));
                // A second construction shows no form, because the credentials entered above were
                // kept.
                Assert.Empty(DialogTests.WithForms(() => new RequestService(false, TimeSpan.Zero), form => { }));
                // ApiLocation comes from the tests' App.config and points at Port.
                Assert.Equal("http://127.0.0.1:48213/api/", new Settings().ApiLocation);
                Assert.Equal("http://del.icio.us/", new Settings().DeliciousRoot);
            }
            finally
            {
                Settings.Default.Reset();
            }
        }
    }
}
