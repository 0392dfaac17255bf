using System;
using System.IO;
using Xunit;

// Every test here shares MediaFolder's static support lists, so none may run beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenteTro.Tests
{
    /// <summary>
    /// A folder tree in the temp folder, deleted on Dispose:
    /// root: r1.jpg r2.JPG r3.png clip.mp4 notes.txt; root/sub: s1.jpg s2.gif;
    /// root/sub/deep: d1.jpeg; root/empty.
    /// </summary>
    public sealed class TempTree : IDisposable
    {
        public readonly string Root;
        public readonly string Sub;
        public readonly string Deep;

        public TempTree(string rootName = "root")
        {
            Root = Path.Combine(Path.GetTempPath(), "fentetro-" + Guid.NewGuid().ToString("N"), rootName);
            Sub = Path.Combine(Root, "sub");
            Deep = Path.Combine(Sub, "deep");
            Directory.CreateDirectory(Deep);
            Directory.CreateDirectory(Path.Combine(Root, "empty"));
            foreach (string name in new[] { "r1.jpg", "r2.JPG", "r3.png", "clip.mp4", "notes.txt" })
                Touch(Path.Combine(Root, name));
            Touch(Path.Combine(Sub, "s1.jpg"));
            Touch(Path.Combine(Sub, "s2.gif"));
            Touch(Path.Combine(Deep, "d1.jpeg"));
        }

        public static void Touch(string path)
        {
            File.WriteAllText(path, "");
        }

        public void Dispose()
        {
            MediaFolder.ResetToDefault();
            MediaGallery_Transformable._reduceDetailOption = MediaGallery_Transformable.ReduceDetailOption.Spectrum;
            Directory.Delete(Path.GetDirectoryName(Root), true);
        }
    }
}
