using System;
using DeliciousAPI;

namespace DeliciousExample
{
    /// <summary>
    /// Adds two posts through DeliciousAPI and reads them back, from the del.icio.us server that App.config names.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main()
        {
            // Asks for the user name and password when none are saved yet.
            RequestService service = new RequestService(true, TimeSpan.FromMinutes(5));

            foreach (string name in new[] { "mono", "cynerel" })
            {
                Post post = new Post();
                post.Href = "http://127.0.0.1/" + name;
                post.Description = "About " + name;
                post.Tag = "example " + name;
                Console.WriteLine("AddPost {0}: {1}", post.Href, service.AddPost(post));
            }

            Console.WriteLine("Last update: {0:u}", service.GetLastUpdate().Timestamp.ToUniversalTime());

            PostCollection posts;
            // DateTime.MinValue keeps every post; the bool result is not checked.
            service.GetAllPosts(DateTime.MinValue, out posts);
            foreach (Post post in posts.Posts)
                Console.WriteLine("{0} \"{1}\" [{2}] {3}", post.Href, post.Description, post.Tag, post.Time);

            Console.WriteLine("Tag search: {0}", Search.SearchTagUrl("mono"));
            Console.WriteLine("Popular search: {0}", Search.SearchPopularUrl("mono"));
        }
    }
}
