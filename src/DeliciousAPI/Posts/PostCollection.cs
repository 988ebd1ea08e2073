/*
 * Maps a posts root element: its attributes fill Date, Tag and User, and each repeated post child
 * becomes one Post entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DeliciousAPI
{
    [XmlRoot("posts")]
    public class PostCollection
    {
         public PostCollection()
        {
            // Starts empty, so a fresh collection never has a null Posts list.
            Posts = new List<Post>();
        }

        [XmlAttribute("update")]
        public DateTime Date;
        
        [XmlAttribute("tag")]
        public string Tag;
        
        [XmlAttribute("user")]
        public string User;

        [XmlElement("post")]
        public List<Post> Posts;
    }
}
