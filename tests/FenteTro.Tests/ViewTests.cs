/*
 * Checks the image views that Manager.GetView builds for each display state, using a Manager that
 * was never constructed. It also checks DataTransformer's subfolder option, ST_ReducedCollection's
 * sampling in each ReduceDetailOption, and the static tree operations of
 * MediaGallery_Transformable.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace FenteTro.Tests
{
    public class ViewTests
    {
        static Manager ManagerOver(string root)
        {
            // The constructor needs WPF; the view methods read only these fields.
            Manager manager = (Manager)RuntimeHelpers.GetUninitializedObject(typeof(Manager));
            // Only the fields the view code reads are set. Anything else GetView touched would
            // still hold its default.
            manager._Gallery = new MediaGallery_Transformable();
            manager._Gallery.Add(root);
            manager._DataTransformer = new DataTransformer();
            manager._navThread = new MyNavigation();
            return manager;
        }

        /// <summary>
        /// Follows MainWindow's Navigate: it adds a node, makes it current and returns the view
        /// instead of showing it.
        /// </summary>
        static ImageFolder Show(Manager manager, string path, MyNavigationNode.DisplayState mode)
        {
            manager._navThread.Add(new MyNavigationNode(path, mode));
            manager._currentNavNode = manager._navThread.Get();
            return manager.GetView();
        }

        /// <summary>
        /// Gives one "name:images/subfolders" entry per top-level folder of the view, such as
        /// "root:3/0".
        /// </summary>
        static string Shape(ImageFolder view)
        {
            return string.Join(" ", view.SubFolders.Select(f => f.Name + ":" + f.Images.Count + "/" + f.SubFolders.Count));
        }

        [Fact]
        public void EachDisplayStateGivesItsView()
        {
            using (TempTree tree = new TempTree())
            {
                Manager manager = ManagerOver(tree.Root);
                string before = manager._Gallery.ExportXML();

                // Home shows each root with its own images only. The three pictures count, and
                // clip.mp4 does not, because ImageFolder keeps no videos.
                Assert.Equal("root:3/0", Shape(Show(manager, "", MyNavigationNode.DisplayState.Home)));
                Assert.Equal("sub:2/0", Shape(Show(manager, tree.Sub, MyNavigationNode.DisplayState.Overview)));
                // sub counts 3 here, its own s1 and s2 plus deep's d1.
                Assert.Equal("root:3/0 sub:3/0", Shape(Show(manager, tree.Root, MyNavigationNode.DisplayState.FolderGroupPreview)));
                // Each folder with images is listed flat, and the empty folder is left out.
                Assert.Equal("root:3/0 sub:2/0 deep:1/0", Shape(Show(manager, tree.Root, MyNavigationNode.DisplayState.FolderPreview)));
                // sub keeps only its own 2 images, and deep has no entry.
                Assert.Equal("root:3/0 sub:2/0", Shape(Show(manager, tree.Root, MyNavigationNode.DisplayState.FolderGroup)));
                Assert.Equal("sub:2/0", Shape(Show(manager, tree.Sub, MyNavigationNode.DisplayState.OneFolder)));
                // An unknown path under the root gives the same result as the root.
                Assert.Equal("root:3/0", Shape(Show(manager, Path.Combine(tree.Root, "gone"), MyNavigationNode.DisplayState.OneFolder)));
                Assert.Equal(Path.Combine(tree.Deep, "d1.jpeg"), Show(manager, tree.Deep, MyNavigationNode.DisplayState.OneFolder).SubFolders[0].Images[0].Path);
                // No view may change the gallery it was built from.
                Assert.Equal(before, manager._Gallery.ExportXML());
            }
        }

        [Fact]
        public void TransformerKeepsSubFoldersOnlyWhenAsked()
        {
            using (TempTree tree = new TempTree())
            {
                MediaGallery gallery = new MediaGallery();
                gallery.Add(tree.Root);
                DataTransformer transformer = new DataTransformer();

                // The root's two subfolders are sub and empty. deep's image is reachable two
                // levels down.
                ImageFolder deep = transformer.MediaGalleryToImageFolder(gallery, true).SubFolders[0];
                Assert.Equal(2, deep.SubFolders.Count);
                Assert.Equal(Path.Combine(tree.Deep, "d1.jpeg"), deep.SubFolders.Single(f => f.Name == "sub").SubFolders[0].Images[0].Path);
                Assert.Empty(transformer.MediaGalleryToImageFolder(gallery, false).SubFolders[0].SubFolders);
            }
        }

        static Collection<string> Items(int count)
        {
            // Gives the strings "0" through "9" for a count of ten.
            return new Collection<string>(Enumerable.Range(0, count).Select(i => i.ToString()).ToList());
        }

        [Fact]
        public void SamplingKeepsUpToTheCountInEachOption()
        {
            Collection<string> ten = Items(10);
            try
            {
                // A count of -1, or one equal to the size, returns the same instance. A count of 0
                // returns an empty collection.
                Assert.Same(ten, MediaGallery_Transformable.ST_ReducedCollection(ten, -1));
                Assert.Same(ten, MediaGallery_Transformable.ST_ReducedCollection(ten, 10));
                Assert.Empty(MediaGallery_Transformable.ST_ReducedCollection(ten, 0));

                MediaGallery_Transformable._reduceDetailOption = MediaGallery_Transformable.ReduceDetailOption.Continues;
                Assert.Equal(new[] { "0", "1", "2" }, MediaGallery_Transformable.ST_ReducedCollection(ten, 3));
                MediaGallery_Transformable._reduceDetailOption = MediaGallery_Transformable.ReduceDetailOption.Uniform;
                // The expected indices equal i × 10 / count rounded down: 0, 3, 6 here and 0, 2,
                // 5, 7 for four in Spectrum.
                Assert.Equal(new[] { "0", "3", "6" }, MediaGallery_Transformable.ST_ReducedCollection(ten, 3));
                MediaGallery_Transformable._reduceDetailOption = MediaGallery_Transformable.ReduceDetailOption.Spectrum;
                Assert.Equal(new[] { "0", "2", "5", "7" }, MediaGallery_Transformable.ST_ReducedCollection(ten, 4));
            }
            finally
            {
                // The option is static and shared with other tests, so its default is put back.
                MediaGallery_Transformable._reduceDetailOption = MediaGallery_Transformable.ReduceDetailOption.Spectrum;
            }
        }

        [Fact]
        public void MergeCutAndPruneFollowTheTreeLevels()
        {
            using (TempTree tree = new TempTree())
            {
                MediaFolder root = new MediaFolder(tree.Root);

                // Every operation runs on a clone, so root stays whole for the later comparisons.
                MediaFolder merged = root.Clone();
                // Level 1 merges deep into sub, which gets 3 images, while the root keeps its own
                // 3.
                MediaGallery_Transformable.ST_MergeLeaves(merged, 1);
                Assert.Equal(3, merged._imagePaths.Count);
                Assert.Equal(3, merged._subFolders.Single(f => f.Name == "sub")._imagePaths.Count);
                MediaGallery_Transformable.ST_MergeLeaves(merged, -1);
                // With -1 everything merges into the root: 3 + 2 + 1 = 6 images and no subfolders
                // left.
                Assert.Equal(6, merged._imagePaths.Count);
                Assert.Empty(merged._subFolders);

                MediaFolder driveRoot = new MediaFolder();
                // Path_NoUpdate sets the drive root without scanning it, so it holds no images.
                driveRoot.Path_NoUpdate = Path.GetPathRoot(tree.Root);
                MediaGallery_Transformable oneFolder = new MediaGallery_Transformable(root.Clone());
                oneFolder.Add(driveRoot);
                oneFolder.MergeToOneFolder();
                Assert.Equal(driveRoot.Path, oneFolder._mediaFolders.Single().Path);
                // One folder is left, with the drive root's path and the root's 3 images.
                Assert.Equal(3, oneFolder._mediaFolders.Single()._imagePaths.Count);

                MediaFolder cut = root.Clone();
                MediaGallery_Transformable.ST_CutBranches(cut, -1);
                // A level of -1 cuts nothing.
                Assert.Equal(root.ExportXML(), cut.ExportXML());
                MediaGallery_Transformable.ST_CutBranches(cut, 1);
                // Level 1 removes deep below sub.
                Assert.Empty(cut._subFolders.Single(f => f.Name == "sub")._subFolders);

                MediaFolder pruned = root.Clone();
                MediaGallery_Transformable.ST_ReducedCollection(pruned, -1, 0);
                pruned.Find(tree.Sub)._imagePaths.Clear();
                MediaGallery_Transformable.ST_RemoveEmptyFolders(pruned);
                // sub is kept while deep still has d1.jpeg, and the empty folder is dropped.
                Assert.Equal("sub", pruned._subFolders.Single().Name);
                pruned.Find(tree.Deep)._imagePaths.Clear();
                MediaGallery_Transformable.ST_RemoveEmptyFolders(pruned);
                // With deep cleared, nothing below the root holds images, so all of it goes.
                Assert.Empty(pruned._subFolders);
            }
        }
    }
}
