/*
 * Maps one post element's XML attributes onto public fields, so XmlSerializer fills each field
 * from the attribute of the same name.
 */
using System.Xml.Serialization;

namespace DeliciousAPI
{
    public class Post
    {
        [XmlAttribute("href")]
        public string Href;

        [XmlAttribute("description")]
        public string Description;

        [XmlAttribute("extended")]
        public string Extended;

        [XmlAttribute("hash")]
        public string Hash;

        /// <summary>
        /// This field must parse as an integer, or deserialization fails.
        /// </summary>
        [XmlAttribute("others")]
        public int Others;

        [XmlAttribute("tag")]
        public string Tag;

        [XmlAttribute("time")]
        public string Time;
    }
}
