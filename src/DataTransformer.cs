namespace FenteTro {
    /// <summary>
    /// Turns a gallery into the ImageFolder tree that the main window shows. Only images are
    /// carried over, because ImageFolder has no place for videos.
    /// </summary>
    public class DataTransformer {
        /// <summary>
        /// The result has no path. Its SubFolders hold one ImageFolder per root of the gallery, in
        /// order, with each root's subfolders beneath it only when withSubFolders is true.
        /// </summary>
        public ImageFolder MediaGalleryToImageFolder(MediaGallery gallery, bool withSubFolders) {
            ImageFolder output = new ImageFolder();
            foreach (MediaFolder mf in gallery._mediaFolders)
                output._subFolders.Add(MediaFolderToImageFolder(mf, withSubFolders));
            return output;
        }
        private ImageFolder MediaFolderToImageFolder(MediaFolder mediaFolder, bool withSubFolders) {
            ImageFolder output = new ImageFolder(mediaFolder.Path);
            foreach (string path in mediaFolder._imagePaths)
                output._images.Add(new ImageFile(path));
            if (withSubFolders) {
                foreach (MediaFolder mf in mediaFolder._subFolders)
                    output._subFolders.Add(MediaFolderToImageFolder(mf, true));
            }
            return output;
        }
    }
}
