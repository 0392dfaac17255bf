namespace FenteTro {
    /// <summary>
    /// One image of an ImageFolder. Its ToString output is the _path element that ImageFolder
    /// writes inside _imagePaths.
    /// </summary>
    public class ImageFile : ICanSetPathProperty {
        private string _path = "";

        public ImageFile(string path) {
            Path = path;
        }
        public override string ToString() {
            return "<_path>" + _path + "</_path>\r\n";
        }
        public string Path {
            get { return _path; }
            set { _path = value; }
        }
    }
}
