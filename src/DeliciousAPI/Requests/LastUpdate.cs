/*
 * Maps an update element's time attribute onto a DateTime field.
 */
using System;
using System.Xml.Serialization;

namespace DeliciousAPI
{
    [XmlRoot("update")]
    public class LastUpdate
    {
        [XmlAttribute("time")]
        public DateTime Timestamp;
    }
}
