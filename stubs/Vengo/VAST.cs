// Stand-in for the VAST ad-response classes that come with the Vengo ad SDK: the parts of a VAST
// document the screen saver reads (ad, inline creative, linear media files), XML-serializable.
using System.Xml.Serialization;

namespace Discover.Ui.Util
{
    [XmlRoot("VAST")]
    public class VAST
    {
        [XmlElement("Ad")]
        public VASTAD[] Ad { get; set; }
    }

    public class VASTAD
    {
        [XmlAttribute]
        public string id { get; set; }

        [XmlElement("InLine", typeof(VASTADInLine))]
        public object Item { get; set; }
    }

    public class VASTADInLine
    {
        [XmlArrayItem("Creative")]
        public VASTADInLineCreative[] Creatives { get; set; }
    }

    public class VASTADInLineCreative
    {
        [XmlAttribute]
        public string id { get; set; }

        [XmlElement("Linear", typeof(VASTADInLineCreativeLinear))]
        public object Item { get; set; }
    }

    public class VASTADInLineCreativeLinear
    {
        [XmlArrayItem("MediaFile")]
        public VASTADInLineCreativeLinearMediaFile[] MediaFiles { get; set; }
    }

    public class VASTADInLineCreativeLinearMediaFile
    {
        [XmlAttribute]
        public string id { get; set; }

        [XmlAttribute]
        public string type { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
