/*
 * Loads, resizes, crops, thumbnails and saves images under a project folder whose file root and
 * web root come from application settings. ImageObject ties an app-relative "~/" path to its
 * absolute server path, folder, bare name, extension and public URL, deriving them whenever path
 * is set. Its constructors either read an existing file or first save an uploaded one, then decode
 * the bytes into an in-memory Bitmap. Pixel work is delegated to ImageHandler's static methods,
 * which fit images inside a bounding box while keeping the aspect ratio.
 */
using System;
using System.Drawing;
using System.Web.UI.WebControls;
using Image = System.Drawing.Image;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Configuration;
using System.IO;

namespace swan
{



    class testFile{
        public static void main(String[] args)
        {
            // The resized image is discarded, so the source file is left unchanged.
            ImageHandler.resizeImage("D:\\clients\\testProject\\wwwroot\\upload\\Tulips.jpg", 30, 30);
        }
    }

    



    public class Path
    {
        public static String getProjectFilePath()
        {
            return ConfigurationManager.AppSettings.Get("ProjectFilePath");
        }
        public static String getProjectWebPath()
        {
            String path = ConfigurationManager.AppSettings.Get("ProjectWebPath");
            path = removeEndBackslash(path);

            return path;

        }

        public static String getDatabasePath()
        {
           return  ConfigurationManager.AppSettings.Get("msAccess_mdbPath");
        }

        /// <summary>
        /// The comparison is case-sensitive, and a missing databaseType key makes Get return null,
        /// so Equals throws NullReferenceException.
        /// </summary>
        public static Boolean isDBAcces()
        {
            return  (ConfigurationManager.AppSettings.Get("databaseType").Equals("msaccess"));
        }
        

        public static Boolean isFileExisting(String webpath){

           // "~/img/a.jpg" becomes "/img/a.jpg", which joins the file root with one slash; other
           // paths are appended as given, so they need a leading separator.
           if(webpath.StartsWith("~/")) webpath = webpath.Substring(1);
           return System.IO.File.Exists(getProjectFilePath()+webpath);
        
         }
         ///Removes character "/" at the end of the path
         public static String removeEndBackslash(String path)
        {
            // At most one trailing forward slash is removed, so "/app//" becomes "/app/";
            // backslashes are untouched.
            if (path.EndsWith("/")) path = path.Substring(0, path.Length - 1);
            return path;
        }
        
        
        
    }

    public class ImageObject
    {
        private String _path;
        public String path {
            get { return _path; }
            set {
                // Setting path derives everything else: with root "C:/site", "~/up/a.jpg" gives
                // serverPath "C:/site/up/a.jpg" and serverFolder "C:/site/up", then
                // saveFileNameNoExtension rewrites _path from serverPath.
                if (!value.StartsWith("~/")) throw new Exception("The path needs to be in the format ~/folder/file.extension");

                this._path = value;
               
            
               String dbpath = path.Substring(2);
               serverPath = Path.getProjectFilePath() + "/" + dbpath;
               this.serverFolder = serverPath.Substring(0, serverPath.LastIndexOf("/"));
               saveFileNameNoExtension();
             }
        }
        public String url {get; set;}
        private String _serverPath;
        public String serverPath
        {
            get
            {
                return _serverPath;
            }

            set
            {
                _serverPath = value;
                
            }
        }

        public String serverFolder ;
        public String extension;
        private String _fileName;
        public String fileName 
        { 
            get 
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }



        public String fileNameNoExtension;
        public Image image;
        private ImageObject _thumbnail;
        /// <summary>
        /// Built lazily, so the first read writes a thumbnail file to disk and loads it back.
        /// </summary>
        public ImageObject thumbnail { get{
            if(_thumbnail==null) makeThumb();
            return _thumbnail;
        }set {_thumbnail = value;}}

        public ImageObject(String path)
        {
            
                this.path = path;
                // Decoding from an in-memory copy keeps the Bitmap from holding the file open,
                // which lets save delete and rewrite the same path.
                image = new Bitmap(new MemoryStream(File.ReadAllBytes(serverPath)));
            
        }

    /// <summary>
    /// Leaves every field null until assigned.
    /// </summary>
    public ImageObject()
        { 
        
        }

    public ImageObject(FileUpload fileupload)
    {
                // The upload is written straight into the project root and reloaded from disk;
                // saveFileNameNoExtension then fills path, url, name and extension from that
                // location.
                this.fileName = fileupload.FileName;
                this.serverPath = Path.getProjectFilePath() + "/" + fileupload.FileName;
                fileupload.SaveAs(this.serverPath);
                this.serverFolder = serverPath.Substring(0, serverPath.LastIndexOf("/"));
                image = new Bitmap(new MemoryStream(File.ReadAllBytes(serverPath)));
                //filename without extension
                saveFileNameNoExtension();
    }

    public ImageObject(FileUpload fileupload, String path)
    {
                // path names the destination file, not a folder; fileName keeps the uploaded name,
                // which can differ from the saved one.
                this.path = path;
                this.fileName = fileupload.FileName;
                fileupload.SaveAs(this.serverPath);
                this.serverFolder = serverPath.Substring(0, serverPath.LastIndexOf("/"));
                image = new Bitmap(new MemoryStream(File.ReadAllBytes(serverPath)));
                //filename without extension
                saveFileNameNoExtension();
    }

        public void resize(int width, int height) { 
        
       // Only the in-memory image changes; nothing reaches disk until save or saveAs.
       image = ImageHandler.resizeImage(image, width, height);
        }

        private void saveFileNameNoExtension()
        {
            
            // For "C:/site/up/a.b.jpg" this gives "a.b" and extension "jpg"; a last segment
            // without a dot makes the length negative and Substring throws.
            fileNameNoExtension =  serverPath.Substring(serverPath.LastIndexOf("/")+1, serverPath.LastIndexOf(".")-serverPath.LastIndexOf("/")-1);
            //save file extension child.
            extension = serverPath.Substring(serverPath.LastIndexOf(".")+1);
            
            //save templateURL for stringTemplate.
            this._path = "~" + serverPath.Remove(0, Path.getProjectFilePath().Length);

            // _path and url both strip the file root's length from serverPath, so serverPath must
            // begin with that root; "C:/site/up/a.jpg" gives "~/up/a.jpg" and the web root plus
            // "/up/a.jpg".
            this.url = Path.getProjectWebPath() + serverPath.Remove(0, Path.getProjectFilePath().Length);
                
         }


        public String makeThumb()
        {
            

           // Fits into 100 by 100 and saves beside the original, so "a.jpg" yields "a_thumb.jpg";
           // images under 100 on both sides are written unresized.
           Image thumbImage = ImageHandler.resizeImage(this.image, 100, 100);
           String destinationPath = serverFolder + "/" + fileNameNoExtension + "_thumb." + extension;
           thumbImage.Save(destinationPath);
           // The thumbnail is reloaded through the relative-path constructor, so its own thumbnail
           // stays null until read.
           this.thumbnail = new ImageObject("~" + destinationPath.Remove(0, Path.getProjectFilePath().Length));

           return serverFolder + "/" + fileNameNoExtension + "." + extension;
        }

        public void save() 
        {

            // Finalization runs first so no leftover Bitmap still holds the file before it is
            // deleted and rewritten; Image.Save(string) picks the encoder from the image, not the
            // extension.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (File.Exists(serverPath)) File.Delete(serverPath);

            image.Save(this.serverPath);
        }
            


       

      

        public void saveAs(String fileName) {
            String destinationPath ;

            // A "~/" name resolves against the file root, any other against this image's folder,
            // so "b.png" goes to serverFolder + "/b.png"; path and serverPath stay unchanged.
            if (fileName.StartsWith("~/")){
                fileName = fileName.Substring(2);
                destinationPath = Path.getProjectFilePath() + "/" + fileName;
            }
            else destinationPath = serverFolder + "/" + fileName;
            
            image.Save(destinationPath);
        
        }
    }
    public class ImageHandler
    {

        public static Image cropImage(Image img, Rectangle cropArea)
        {
            // Only width and height are compared with the image; when either is too large, the
            // input object itself is returned uncropped.
            if((img.Size.Width >= cropArea.Width) && (img.Size.Height >= cropArea.Height))
            {
                
                Bitmap bmpImage = new Bitmap(img);
                Bitmap bmpCrop = bmpImage.Clone(cropArea,

                bmpImage.PixelFormat);
                return bmpCrop;

            }
            else{
                return img;
            
            }
        }



        public static ImageCodecInfo getEncoderInfo(String mimeType)
        {

            
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();

            // Exact, case-sensitive MIME match over the installed encoders; null when none
            // matches.
            for (int j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }

            return null;

        }

        public static void saveJpeg(String path, Bitmap img, long quality)
        {
            EncoderParameter qualityParam =
            new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);

            ImageCodecInfo jpegCodec = getEncoderInfo("image/jpeg");
            // Without a JPEG encoder nothing is written and no error is raised.
            if (jpegCodec == null)
                return;

            EncoderParameters encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = qualityParam;
            img.Save(path, jpegCodec, encoderParams);

        }
        
        public static Image resizeImage(Image imgToResize, int maxX, int maxY)
        {

            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;


            // Returns the same object, not a copy, only when both sides are strictly below the
            // limits; a side equal to a limit continues and is redrawn at its own size.
            if (sourceWidth < maxX && sourceHeight < maxY) return imgToResize; //no resizing is needed.



            // The first branch is chosen when fitting the height keeps the width within bounds:
            // 50x200 into 100x100 gives 25x100, while 200x100 gives 100x50 through the width
            // branch.
            float x_div_y = (float)sourceWidth / sourceHeight; //x over y
            int xx;
            int yy;
            //pametno za native resolution
            if (imgToResize.Size.Height > maxY && x_div_y * maxY <= maxX)
            {
                yy = maxY;
                xx = (int)(x_div_y * yy);
            }
            else
            {
                if (imgToResize.Size.Width > maxX)
                {
                    xx = maxX;
                    yy = (int)(xx / x_div_y);
                }
                else
                {
                    xx = sourceWidth;
                    yy = sourceHeight;
                }


            }


            // The int casts truncate, so a very thin image can get a zero side: 1x1000 into
            // 100x100 gives width 0 and the Bitmap constructor throws.
            Bitmap b = new Bitmap(xx, yy);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(imgToResize, 0, 0, xx, yy);
            g.Dispose();

            return b;

        }


        public static Image resizeImage(String path, int xMax, int yMax)
        {
            // Reading all bytes first leaves the file unlocked, which resizeAndOverwrite relies on
            // to delete it.
            Bitmap img = new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
            return resizeImage(img, xMax, yMax);

        }

        public static Image resizeAndOverwrite(String path, int xMax, int yMax)
        {
            Image resizedImage = resizeImage(path, xMax, yMax);


            //resized file is saved into the path, overwriting the previous file.
               GC.Collect();
               GC.WaitForPendingFinalizers();



            // If no resize was needed, the decoded original is written back to the same path.
            File.Delete(path);

            resizedImage.Save(path);
            return resizedImage;


        }

        public static String saveRelative(FileUpload uploader, String path)
        {
            String projectPath = ConfigurationManager.AppSettings.Get("ProjectFilePath");


            // A null path saves into the file root; otherwise path is a folder under it, so "up"
            // gives root + "/up/" + upload name, and that absolute path is returned.
            if (path == null)
                path = projectPath + "/" + uploader.FileName;
            else path = projectPath + "/" + path + "/" + uploader.FileName;

                


            uploader.SaveAs(path);


            return path;
        }

        public static String saveRelative(FileUpload uploader)
        {
            return saveRelative(uploader, null);

        }

        

    }
}
