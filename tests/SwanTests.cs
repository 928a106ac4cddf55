using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace swan.Tests
{
    public class SwanTests
    {
        private const String Root = "/tmp/swan-tests";

        static SwanTests()
        {
            // Runs once before the class is first used, so files left by an earlier run cannot
            // make a test pass.
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }

        /// Writes a PNG of the given size at a ~/ path under ProjectFilePath and returns that path.
        private static String makeImage(String webPath, int width, int height)
        {
            // "~/resize/a.png".Substring(1) is "/resize/a.png", giving
            // /tmp/swan-tests/resize/a.png.
            String file = Root + webPath.Substring(1);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            using (Bitmap b = new Bitmap(width, height)) b.Save(file, ImageFormat.Png);
            return webPath;
        }

        private static Size sizeOf(String file)
        {
            // Image.FromFile keeps the file open until disposed, so disposing here lets later
            // steps overwrite it.
            using (Image img = Image.FromFile(file)) return img.Size;
        }

        [Fact]
        public void ResizeKeepsTheRatioWithinBothLimits()
        {
            Image img = new Bitmap(100, 50);
            // Limits larger than the image give back the same instance, not a copy.
            Assert.Same(img, ImageHandler.resizeImage(img, 200, 200));
            Assert.Equal(new Size(60, 30), ImageHandler.resizeImage(img, 60, 200).Size);
            // 60/100 is 0.6 and 40/50 is 0.8; the smaller factor 0.6 gives 60x30.
            Assert.Equal(new Size(60, 30), ImageHandler.resizeImage(img, 60, 40).Size);
            // 60/100 is 0.6 and 25/50 is 0.5; 0.5 wins and gives 50x25.
            Assert.Equal(new Size(50, 25), ImageHandler.resizeImage(img, 60, 25).Size);
            ImageObject obj = new ImageObject(makeImage("~/resize/a.png", 100, 50));
            obj.resize(60, 200);
            Assert.Equal(new Size(60, 30), obj.image.Size);
        }

        [Fact]
        public void ResizeAndOverwriteRewritesTheFile()
        {
            makeImage("~/overwrite/a.png", 100, 50);
            ImageHandler.resizeAndOverwrite(Root + "/overwrite/a.png", 60, 200);
            Assert.Equal(new Size(60, 30), sizeOf(Root + "/overwrite/a.png"));
        }

        [Fact]
        public void CropTakesOnlyAnAreaThatFits()
        {
            Image img = new Bitmap(100, 50);
            Assert.Equal(new Size(20, 10), ImageHandler.cropImage(img, new Rectangle(10, 10, 20, 10)).Size);
            // A rectangle wider than the image returns the original instance uncropped.
            Assert.Same(img, ImageHandler.cropImage(img, new Rectangle(0, 0, 200, 10)));
        }

        [Fact]
        public void SaveJpegWritesAtTheQualityGiven()
        {
            Bitmap noise = new Bitmap(100, 50);
            Random random = new Random(1);
            // Seeded random opaque pixels, so quality visibly changes file size and runs repeat;
            // alpha is forced to 0xff.
            for (int x = 0; x < 100; x++)
                for (int y = 0; y < 50; y++) noise.SetPixel(x, y, Color.FromArgb(random.Next(0x1000000) | unchecked((int) 0xff000000)));
            Directory.CreateDirectory(Root + "/jpeg");
            ImageHandler.saveJpeg(Root + "/jpeg/low.jpg", noise, 10);
            ImageHandler.saveJpeg(Root + "/jpeg/high.jpg", noise, 90);
            using (Image img = Image.FromFile(Root + "/jpeg/low.jpg")) Assert.Equal(ImageFormat.Jpeg, img.RawFormat);
            Assert.True(new FileInfo(Root + "/jpeg/low.jpg").Length < new FileInfo(Root + "/jpeg/high.jpg").Length);
            Assert.Null(ImageHandler.getEncoderInfo("image/none"));
        }

        [Fact]
        public void ImageObjectFillsItsPathsFromASitePath()
        {
            ImageObject img = new ImageObject(makeImage("~/upload/Tulips.png", 100, 50));
            Assert.Equal(Root + "/upload/Tulips.png", img.serverPath);
            Assert.Equal(Root + "/upload", img.serverFolder);
            Assert.Equal("Tulips", img.fileNameNoExtension);
            Assert.Equal("png", img.extension);
            Assert.Equal("~/upload/Tulips.png", img.path);
            Assert.Equal("http://localhost:8080/upload/Tulips.png", img.url);
            Assert.Equal(new Size(100, 50), img.image.Size);
            Exception refused = Assert.Throws<Exception>(() => new ImageObject("upload/Tulips.png"));
            Assert.Equal("The path needs to be in the format ~/folder/file.extension", refused.Message);
        }

        [Fact]
        public void SaveAndSaveAsWriteTheImage()
        {
            ImageObject img = new ImageObject(makeImage("~/save/a.png", 100, 50));
            img.resize(60, 200);
            img.save();
            Assert.Equal(new Size(60, 30), sizeOf(Root + "/save/a.png"));
            img.saveAs("copy.png");
            Assert.Equal(new Size(60, 30), sizeOf(Root + "/save/copy.png"));
            Directory.CreateDirectory(Root + "/saveAs");
            // The folder is made first, so the test does not depend on saveAs creating it.
            img.saveAs("~/saveAs/copy.png");
            Assert.Equal(new Size(60, 30), sizeOf(Root + "/saveAs/copy.png"));
        }

        [Fact]
        public void ThumbnailIsMadeOnFirstUse()
        {
            ImageObject img = new ImageObject(makeImage("~/thumb/Tulips.png", 200, 100));
            // From 200x100 the thumbnail is written as 100x50, named with _thumb before the
            // extension.
            ImageObject thumb = img.thumbnail;
            Assert.Equal("http://localhost:8080/thumb/Tulips_thumb.png", thumb.url);
            Assert.Equal(new Size(100, 50), sizeOf(Root + "/thumb/Tulips_thumb.png"));
            // A second read returns the same object, so the thumbnail is made only once.
            Assert.Same(thumb, img.thumbnail);
            Assert.Equal(img.serverPath, img.makeThumb());
        }

        [Fact]
        public void PathReadsTheSiteSettings()
        {
            Assert.Equal(Root, Path.getProjectFilePath());
            Assert.Equal("http://localhost:8080", Path.getProjectWebPath());
            Assert.Equal(Root + "/site.mdb", Path.getDatabasePath());
            Assert.True(Path.isDBAcces());
            Assert.True(Path.isFileExisting(makeImage("~/settings/a.png", 1, 1)));
            Assert.False(Path.isFileExisting("~/settings/b.png"));
        }
    }
}
