using System;
using System.Xml;

namespace FenteTro {
    /// <summary>
    /// Saves the gallery settings that are kept as statics: the supported image and video
    /// extensions and the sampling option. It keeps the gallery it is built around, so that a
    /// changed support list can rescan it.
    /// </summary>
    public class MediaGallery_Config : IXMLExportImport {
        private MediaGallery _gallery;

        public MediaGallery_Config(MediaGallery gallery) {
            _gallery = gallery;
        }

        public override string ToString() {
            return ExportXML();
        }
        public string ExportXML() {
            string output = "<MediaGallery_Config>\r\n";
            output += "<_imageSupport>" + MediaFolder._imageSupport + "</_imageSupport>\r\n";
            output += "<_videoSupport>" + MediaFolder._videoSupport + "</_videoSupport>\r\n";
            output += "<_reduceDetailOption>" + MediaGallery_Transformable._reduceDetailOption.ToString() + "</_reduceDetailOption>\r\n";
            output += "</MediaGallery_Config>\r\n";
            return output;
        }
        /// <summary>
        /// The settings change only once the whole block has been read. A support list takes
        /// effect on the next Update, so the gallery is rescanned when an imported list differs
        /// from the one in force.
        /// </summary>
        public void ImportXML(XmlTextReader reader) {
            reader.ReadStartElement("MediaGallery_Config");
            reader.ReadStartElement("_imageSupport");
            string imageSupport = reader.ReadString();
            reader.ReadEndElement();
            reader.ReadStartElement("_videoSupport");
            string videoSupport = reader.ReadString();
            reader.ReadEndElement();
            reader.ReadStartElement("_reduceDetailOption");
            MediaGallery_Transformable.ReduceDetailOption reduceDetailOption = (MediaGallery_Transformable.ReduceDetailOption)Enum.Parse(typeof(MediaGallery_Transformable.ReduceDetailOption), reader.ReadString());
            reader.ReadEndElement();
            reader.ReadEndElement();

            bool supportChanged = imageSupport != MediaFolder._imageSupport || videoSupport != MediaFolder._videoSupport;
            MediaFolder._imageSupport = imageSupport;
            MediaFolder._videoSupport = videoSupport;
            MediaGallery_Transformable._reduceDetailOption = reduceDetailOption;
            if (supportChanged)
                _gallery.Update();
        }
    }
}
