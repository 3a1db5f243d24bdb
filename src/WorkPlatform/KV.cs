/*
 * One Key/Value pair of UserConfig.CountInfo: Key is a project type plus a year, Value the last
 * number given to a project code of that type and year.
 */
using System;
using System.Xml.Serialization;

namespace WorkPlatform
{
    [Serializable]
    public class KV
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
