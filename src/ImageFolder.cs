/*
 * Represents a folder as its full path, its last path segment, and two observable lists: one of
 * image files and one of nested folders, so folders can form a tree. ToString walks that tree
 * recursively, writing each folder's path followed by the ToString text of its images and
 * subfolders inside nested tags.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace FenteTro {
    public class ImageFolder {
        private string _path = "";
        private string _name = "";
        public ObservableCollection<ImageFile> _images = new ObservableCollection<ImageFile>();
        public ObservableCollection<ImageFolder> _subFolders = new ObservableCollection<ImageFolder>();

        public ImageFolder() { }
        public ImageFolder(string path) {
            Path = path;
        }
        public override string ToString() {
            string output = "<ImageFolder>\r\n";
            output += "<_path>" + _path + "</_path>\r\n";
            output += "<_imagePaths>\r\n";
            foreach (ImageFile currentImage in _images)
                output += currentImage.ToString();
            output += "</_imagePaths>\r\n";
            output += "<_subFolders>\r\n";
            foreach (ImageFolder currentSubFolder in _subFolders)
                output += currentSubFolder.ToString();
            output += "</_subFolders>\r\n";
            output += "</ImageFolder>\r\n";
            return output;
        }
        public string Path {
            get { return _path; }
            set { 
                // Both values come from FileInfo, so a relative value is resolved against the
                // current directory. For example, C:\Pics\Trip gives the Name Trip. The path need
                // not exist on disk.
                _path = new FileInfo(value).FullName;
                _name = new FileInfo(value).Name;
            }
        }
        public string Name {
            get { return _name; }
        }
        public ObservableCollection<ImageFile> Images {
            get { return _images; }
        }
        public ObservableCollection<ImageFolder> SubFolders {
            get { return _subFolders; }
        }
    }
}
