/*
 * Opens any location that WebRequest.Create accepts, such as http or file URLs, and returns its
 * whole body as an in-memory stream that is rewound to the start.
 */
using System;
using System.IO;
using System.Net;

namespace Qualalia.FeedManager
{
    /// <summary>
    /// Opens the resources that feeds and style sheets are read from.
    /// </summary>
    internal static class WebFunctions
    {
        /// <summary>
        /// Opens a web or file location for reading.
        /// </summary>
        /// <param name="url">Location to open.</param>
        /// <param name="username">User name sent to the server; none is sent when empty.</param>
        /// <param name="password">Password sent with the user name.</param>
        /// <returns>Body of the response, read whole so that the connection is closed.</returns>
        public static Stream GetResponseStream(string url, string username, string password)
        {
            WebRequest request = WebRequest.Create(url);

            // With an empty user name no credentials are set and the password is ignored.
            if (!String.IsNullOrEmpty(username))
                request.Credentials = new NetworkCredential(username, password);

            // The body is copied before the response is disposed, so the returned stream stays
            // readable after the connection closes; Position is reset because CopyTo leaves it at
            // the end.
            MemoryStream body = new MemoryStream();
            using (WebResponse response = request.GetResponse())
                response.GetResponseStream().CopyTo(body);
            body.Position = 0;
            return body;
        }
    }
}
