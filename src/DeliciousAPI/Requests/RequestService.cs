/*
 * Calls the bookmark service's HTTP API: each request URL is ApiRoot plus a query string, sent
 * with the account's credentials, and XmlSerializer turns XML replies into objects. Error status
 * codes become state rather than results: a 503 sets Throttled for five seconds and a 500 raises
 * ServerErrorCounter for a minute. While either is set, GetAllPosts and GetLastUpdate send
 * nothing, and AddPost checks only Throttled. GetAllPosts can first serve, and afterwards
 * rewrites, an XML cache file under %APPDATA% whose last write time is compared with the duration
 * given to the constructor.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Timers;
using DeliciousAPI.Properties;

namespace DeliciousAPI
{
    public class RequestService
    {
        /// <summary>
        /// Read once per process; each request URL is ApiRoot followed directly by a request
        /// string, so the configured location must end where those strings can be appended.
        /// </summary>
        private static string ApiRoot = new Settings().ApiLocation;

        
        // Request Strings
        private const string _POSTS_ALL = "posts/all?";
        private const string _POSTS_RECENT = "posts/recent?";
        private const string _POSTS_DATES = "posts/dates?";
        private const string _POSTS_ADD = "posts/add?";
        private const string _POSTS_LAST_UPDATE = "posts/update";

        // UserSettings Form
        private UserSettingsForm settingsForm;

        // Throttle control
        private bool Throttled = false;
        /// <summary>
        /// One-shot five-second timer started on a 503; when it fires, Throttled is cleared.
        /// </summary>
        private Timer ThrottleTimer;

        // Server Error Control
        private Timer ServerErrorTimer;
        /// <summary>
        /// Static, so one 500 seen by any instance stops GetAllPosts and GetLastUpdate in every
        /// instance until a timer clears it.
        /// </summary>
        private static int ServerErrorCounter = 0;

        // Credential Details
        private string Username;
        private string Password;

        // FileCaching
        private bool fileCache;
        private TimeSpan cacheDuration;
        private static readonly string _FILE_CACHE_PATH =
            Path.Combine(Environment.ExpandEnvironmentVariables("%APPDATA%"), "DeliciousToolbarCache\\");

        /// <summary>
        /// Holds the whole unfiltered post list last fetched by GetAllPosts; its last write time is
        /// the cache age.
        /// </summary>
        private static readonly string _POST_CACHE_PATH =
            Path.Combine(_FILE_CACHE_PATH, "PostCache.xml");

        /// <summary>
        /// Constructor for when credentials stored within Settings are to be used
        /// If no credentials are currently specified, user is asked to provide some
        /// </summary>
        public RequestService(bool fileCache, TimeSpan cacheDuration)
        {
            // Prompts only when a saved credential is empty; OK in the form writes both into
            // Settings.Default and Save persists them, while Cancel leaves the empty values that
            // are copied below.
            if (Settings.Default.DeliciousUserName == String.Empty ||
                Settings.Default.DeliciousPassword == String.Empty)
            {
                if (settingsForm == null)
                    settingsForm = new UserSettingsForm();

                if (settingsForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    Settings.Default.Save();
            }
            
            this.Username = Settings.Default.DeliciousUserName;
            this.Password = Settings.Default.DeliciousPassword;
            this.fileCache = fileCache;
            this.cacheDuration = cacheDuration;

            ThrottleTimer = new Timer(5000);
            // AutoReset false makes each Start raise Elapsed once.
            ThrottleTimer.AutoReset = false;
            ThrottleTimer.Elapsed += new ElapsedEventHandler(ThrottleTimer_Elapsed);

            ServerErrorTimer = new Timer(60 * 1000);
            ServerErrorTimer.AutoReset = false;
            ServerErrorTimer.Elapsed += new ElapsedEventHandler(ServerErrorTimer_Elapsed);
        }

        /// <summary>
        /// Constructor for when credential are explicitly provided
        /// </summary>
        /// <param name="username">del.icio.us username</param>
        /// <param name="password">del.icio.us password</param>
        /// <param name="fileCache">true to cache GetAllPosts() results to specified cache file</param>
        /// <param name="cacheDuration">Lifetime of cache before explicit retrieval is required</param>
        public RequestService(string username, string password, bool fileCache, TimeSpan cacheDuration)
        {
            this.Username = username;
            this.Password = password;
            this.fileCache = fileCache;
            this.cacheDuration = cacheDuration;

            ThrottleTimer = new Timer(5000);
            ThrottleTimer.AutoReset = false;
            ThrottleTimer.Elapsed += new ElapsedEventHandler(ThrottleTimer_Elapsed);

            ServerErrorTimer = new Timer(60 * 1000);
            ServerErrorTimer.AutoReset = false;
            ServerErrorTimer.Elapsed += new ElapsedEventHandler(ServerErrorTimer_Elapsed);
        }

        #region Timer Events

        /// <summary>
        /// Clears the whole count at once, however many 500s arrived.
        /// </summary>
        private void ServerErrorTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            // Reset our Server Error counter
            ServerErrorCounter = 0;
        }

        private void ThrottleTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            // Reset our throttling condition
            Throttled = false;
        }

        #endregion

        /// <summary>
        /// This will retrieve all posts and their associated details. Whilst each post will contain
        /// a time attribute, it is not assumed that subsequent calls to this function will be
        /// made in timestamp order.
        /// Each post contains:
        /// Attribute				Description
        /// href						URL
        /// description				title
        /// hash						md5 of URL
        /// others					number of other people who have bookmarked this item
        /// tag							space delited tags
        /// time						creation date 2005-11-09T11:56:54Z (ISO 8601) - UTC format
        /// extended				notes - may not be returned if notes do not exist
        /// </summary>
        /// <returns>returns false if too many requests, or server error response</returns>
        public bool GetAllPosts(DateTime newerThanDate, out PostCollection Posts)
        {
            bool retrieveFromCache = false;
            Posts = new PostCollection();

            // Uses the file only when caching is on and the file is younger than cacheDuration;
            // otherwise, or if it cannot be read, control falls through to the server.
            if (fileCache)
            {
                try
                {
                    // A missing file gives a very old write time rather than an exception, so it
                    // simply counts as stale.
                    DateTime cacheWriteTime = File.GetLastWriteTime(_POST_CACHE_PATH);
                    // Example: written at 10:00 with a five-minute duration, the file is used
                    // until 10:05 and refetched after that.
                    if (DateTime.Now <= cacheWriteTime.Add(cacheDuration))
                        retrieveFromCache = true;
                }
                catch (IOException)
                {
                    retrieveFromCache = false;
                }
            
                if (retrieveFromCache)
                {
                    try
                    {
                        using(FileStream cachedStream = File.OpenRead(_POST_CACHE_PATH))
                        {
                            Posts = (PostCollection)Deserialize(typeof(PostCollection), cachedStream);                            
                            // The cache holds every post, so each caller's newerThanDate is
                            // applied after loading.
                            RemovePostsNotNewerThan(Posts, newerThanDate);
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        retrieveFromCache = false;
                    }
                }
            }

            // A cache hit has already returned, so this asks the server only while neither the
            // throttle nor the error count is set; otherwise the result is false.
            if (!Throttled && ServerErrorCounter == 0 && !retrieveFromCache)
            {
                WebRequest webRequest = GetAuthenticatedRequest(_POSTS_ALL);
                try
                {
                    HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                    using (Stream stream = response.GetResponseStream())
                    {
                        Posts = (PostCollection)Deserialize(typeof(PostCollection), stream);
                    }

                    if (fileCache)
                    {
                        try
                        {
                            // Caches the full list before the filter below; a failed write is
                            // ignored and the fetched posts are still returned.
                            UpdateCache(Posts, typeof(PostCollection), _POST_CACHE_PATH);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    RemovePostsNotNewerThan(Posts, newerThanDate);
                }
                catch (WebException ex)
                {
                    if (ex.Response != null)
                    {
                        // A 503 or 500 only sets state and the call returns false; a 401 or any
                        // other unlisted code throws out of this method.
                        using (ex.Response)
                            ValidateHttpResponse(((HttpWebResponse)ex.Response).StatusCode);
                        return false;
                    }
                }

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the last update time for a given account.  Calling this first should be used to
        /// attempt to limit the number of calls made.  It is possible to store lastupdate, and 
        /// then comparing it locally to see if new posts are available.
        /// </summary>
        /// <returns>UTC date of the last update, or DateTime.MinValue if there was some error</returns>
        public LastUpdate GetLastUpdate()
        {
            // Built first but sent only when allowed; when skipped, or on an HTTP error, the
            // Timestamp stays DateTime.MinValue.
            WebRequest webRequest = GetAuthenticatedRequest(_POSTS_LAST_UPDATE);

            LastUpdate lastUpdate = new LastUpdate();
            lastUpdate.Timestamp = DateTime.MinValue;

            if (!Throttled && ServerErrorCounter == 0)
            {
                try
                {
                    HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                    using (Stream stream = response.GetResponseStream())
                    {
                        lastUpdate = (LastUpdate)Deserialize(typeof(LastUpdate), stream);
                    }
                }
                catch (WebException ex)
                {
                    if (ex.Response != null)
                        using (ex.Response)
                            ValidateHttpResponse(((HttpWebResponse)ex.Response).StatusCode);
                }
            }

            return lastUpdate;
        }

        /// <summary>
        /// Adds a post to the del.icio.us account
        /// </summary>
        /// <param name="post">post to be added</param>
        /// <returns>true if post was added successfully, false otherwise</returns>
        public bool AddPost(Post post)
        {
            // Unlike the reads, only the throttle is checked here.
            if (Throttled)
                return false;

            StringBuilder queryString = new StringBuilder();
            queryString.Append("url=" + Uri.EscapeDataString(post.Href ?? String.Empty));
            queryString.Append("&description=" + Uri.EscapeDataString(post.Description ?? String.Empty));

            // Extended, Tag and Time are sent only when non-empty.
            if (post.Extended != null && post.Extended.Length > 0)
                queryString.Append("&extended=" + Uri.EscapeDataString(post.Extended));

            if (post.Tag != null && post.Tag.Length > 0)
                queryString.Append("&tags=" + Uri.EscapeDataString(post.Tag));

            if (post.Time != null && post.Time.Length > 0)
                queryString.Append("&dt=" + Uri.EscapeDataString(post.Time));

            queryString.Append("&replace=no");

            // The whole query travels in the URL of a GET, the WebRequest default method.
            HttpWebRequest webRequest = (HttpWebRequest)GetAuthenticatedRequest(_POSTS_ADD + queryString);
                        
            try
            {
                HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string result = reader.ReadToEnd();
                    // Success is judged from the reply text alone; a body without done gives
                    // false.
                    if (result.IndexOf("done") > 0)
                        return true;
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                    using (ex.Response)
                        ValidateHttpResponse(((HttpWebResponse)ex.Response).StatusCode);
            }

            return false;
        }
        
        private WebRequest GetAuthenticatedRequest(string query)
        {
            // No separator is added between ApiRoot and the query.
            WebRequest webRequest = WebRequest.Create(
                String.Format("{0}{1}", ApiRoot, query)
                );
            // Credentials go out with later requests to the same address without waiting for a new
            // challenge.
            webRequest.PreAuthenticate = true;
            webRequest.Credentials = new NetworkCredential(Username, Password);

            return webRequest;
        }

        private void ValidateHttpResponse(HttpStatusCode statusCode)
        {
            switch (statusCode)
            {
                case HttpStatusCode.OK:
                    break;

                case HttpStatusCode.Unauthorized:
                    // Bad credentials reach the caller as an exception instead of a false result.
                    throw new SecurityException();

                case HttpStatusCode.ServiceUnavailable:
                    // Further requests stay blocked until ThrottleTimer fires five seconds later.
                    Throttled = true;
                    ThrottleTimer.Start();
                    break;

                case HttpStatusCode.InternalServerError:
                    // Any nonzero count blocks the reads until ServerErrorTimer resets it after a
                    // minute.
                    ServerErrorCounter++;
                    ServerErrorTimer.Start();
                    break;

                default:
                    throw new Exception(String.Format("Http Status code {0} returned from the server", statusCode.ToString()));
            }
        }

        private static void RemovePostsNotNewerThan(PostCollection posts, DateTime newerThanDate)
        {
            // Both sides are compared in UTC and posts at or before the cutoff are removed;
            // DateTime.MinValue keeps all, and a Time that DateTime.Parse rejects throws.
            posts.Posts.RemoveAll(post => DateTime.Parse(post.Time).ToUniversalTime() <= newerThanDate.ToUniversalTime());
        }

        private object Deserialize(Type t, Stream stream)
        {
            object o = null;
            XmlSerializer serializer= new XmlSerializer(t);

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTDs in the reply are skipped and no external resource is resolved while parsing.
            readerSettings.DtdProcessing = DtdProcessing.Ignore;
            readerSettings.XmlResolver = null;

            if (o == null)
            {
                using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                {
                    o = serializer.Deserialize(reader);
                }
            }

            return o;
        }

        private void UpdateCache(object o, Type t, string cachePath)
        {
            XmlSerializer serializer = new XmlSerializer(t);
            try
            {
                // FileMode.Create truncates an existing cache; FileShare.Read lets others read
                // while it is written.
                using (FileStream cacheStream = File.Open(_POST_CACHE_PATH, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    serializer.Serialize(cacheStream, o);
                }
            }
            catch (DirectoryNotFoundException)
            {
                try
                {
                    // Creates the missing cache folder and calls itself again; errors from that
                    // attempt are dropped.
                    Directory.CreateDirectory(_FILE_CACHE_PATH);
                    UpdateCache(o, t, cachePath);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
