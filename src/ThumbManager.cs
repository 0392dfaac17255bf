using System.IO;
using System.Xml;

namespace FenteTro {
    public class ThumbManager {
        /// <summary>
        /// The outcomes that ThumbStatus_Counter tallies, in the order it lists them.
        /// </summary>
        public enum ThumbStatus { Original, Original_Missing, Original_TooLong, Retrieved, DB_File, Thumb_TooLong, Waiting, Created, Creation_Failed, Refreshed, Refresh_Failed };
    }

    /// <summary>
    /// Its config holds the folder of the thumb DB. Manager sets the default path before the
    /// config is read, so a saved path wins.
    /// </summary>
    public class ThumbManagerMultiThreaded : ThumbManager, IXMLExportImport {
        public string _DBPath = "";

        /// <summary>
        /// Creates the thumb DB folder at _DBPath when it is missing.
        /// </summary>
        public void CheckEmptyThumb() {
            DirectoryInfo directory = new DirectoryInfo(_DBPath);
            if (!directory.Exists)
                directory.Create();
        }

        public override string ToString() {
            return ExportXML();
        }
        public string ExportXML() {
            // '&' gets the same marker as in the gallery DB, because the text is not XML-escaped.
            string output = "<ThumbManager>\r\n";
            output += "<_DBPath>" + _DBPath.Replace("&", "JMCCODE-AND") + "</_DBPath>\r\n";
            output += "</ThumbManager>\r\n";
            return output;
        }
        public void ImportXML(XmlTextReader reader) {
            reader.ReadStartElement("ThumbManager");
            reader.ReadStartElement("_DBPath");
            _DBPath = reader.ReadString().Replace("JMCCODE-AND", "&");
            reader.ReadEndElement();
            reader.ReadEndElement();
        }
    }
}
