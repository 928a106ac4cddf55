/*
 * Integration tests that run the example web site as a separate process and post image uploads to
 * its Default.aspx page. ExampleSite is an xUnit class fixture: its constructor starts the site
 * through start.sh on port 18080 and waits until the page answers, postBack performs a WebForms
 * postback with a generated PNG, and Dispose stops the process and deletes the files the tests
 * wrote. SiteTests shares one fixture, so the server starts once and files written by one test are
 * still there for the next.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace swan.Tests
{
    /// Serves the example site through its start script for the tests of one class, and stops it afterwards.
    public class ExampleSite : IDisposable
    {
        /// <summary>
        /// Resolved from the test binaries' folder, so it depends on where the build output sits.
        /// </summary>
        public static readonly String Folder = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../swan/example"));
        private const String Page = "http://127.0.0.1:18080/Default.aspx";
        private readonly Process server;
        private readonly HttpClient client = new HttpClient();

        public ExampleSite()
        {
            // The script path is quoted so a folder with spaces stays one argument; the port must
            // match the one in Page.
            server = Process.Start(new ProcessStartInfo("bash", "\"" + Folder + "/start.sh\" 18080") { UseShellExecute = false });
            try
            {
                // Polls once a second; a failed GET surfaces from Wait as AggregateException and
                // is retried only while i < 120 and the process is alive, so after about two
                // minutes, or once the script exits, the exception reaches the outer catch.
                for (int i = 0; ; i++)
                {
                    try { client.GetStringAsync(Page).Wait(); break; }
                    catch (AggregateException) when (i < 120 && !server.HasExited) { Thread.Sleep(1000); }
                }
                Directory.CreateDirectory(Folder + "/gallery");
            }
            catch
            {
                // xUnit never disposes a fixture whose constructor threw, so the server is stopped
                // here before rethrowing.
                Dispose();
                throw;
            }
        }

        /// Posts a new 1200 x 600 PNG named fileName back through the button, and returns the page's result.
        public String postBack(String button, String target, String fileName)
        {
            // A fresh GET supplies the hidden __VIEWSTATE and __EVENTVALIDATION values, which are
            // posted back so the request counts as a postback of this page.
            String page = client.GetStringAsync(Page).Result;
            MultipartFormDataContent form = new MultipartFormDataContent();
            foreach (String field in new[] { "__VIEWSTATE", "__EVENTVALIDATION" })
                form.Add(new StringContent(Regex.Match(page, "id=\"" + field + "\" value=\"([^\"]*)\"").Groups[1].Value), field);
            form.Add(new StringContent(target), "Target");
            // WebForms tells which button was clicked by a form field bearing that button's name.
            form.Add(new StringContent(button), button);
            MemoryStream png = new MemoryStream();
            using (Bitmap b = new Bitmap(1200, 600)) b.Save(png, ImageFormat.Png);
            form.Add(new ByteArrayContent(png.ToArray()), "FileUpload1", fileName);
            String answer = client.PostAsync(Page, form).Result.Content.ReadAsStringAsync().Result;
            // Returns the text inside the Result span, or an empty string when the span is not
            // found.
            return Regex.Match(answer, "<span id=\"Result\">([^<]*)</span>").Groups[1].Value;
        }

        public void Dispose()
        {
            // kill sends SIGTERM to the bash process; the two waits make sure it has ended before
            // the files are removed.
            Process.Start("kill", server.Id.ToString()).WaitForExit();
            server.WaitForExit();
            if (Directory.Exists(Folder + "/gallery")) Directory.Delete(Folder + "/gallery", true);
            // Every upload in these tests is named swan-*, so only those files are removed from
            // the site folder.
            foreach (String file in Directory.GetFiles(Folder, "swan-*")) File.Delete(file);
        }
    }

    public class SiteTests : IClassFixture<ExampleSite>
    {
        private readonly ExampleSite site;

        public SiteTests(ExampleSite site)
        {
            this.site = site;
        }

        [Fact]
        public void SaveRelativeWritesTheUpload()
        {
            // An empty target saves beside the page and reports "./name"; "gallery" saves inside
            // that folder.
            Assert.Equal("./swan-saved.png", site.postBack("SaveButton", "", "swan-saved.png"));
            Assert.True(File.Exists(ExampleSite.Folder + "/swan-saved.png"));
            Assert.Equal("./gallery/swan-saved.png", site.postBack("SaveButton", "gallery", "swan-saved.png"));
            Assert.True(File.Exists(ExampleSite.Folder + "/gallery/swan-saved.png"));
        }

        [Fact]
        public void UploadedImageIsTakenAtTheRootOrAtAGivenPath()
        {
            // The 1200 x 600 upload comes back as 800x400, keeping its 2:1 ratio, with a _thumb
            // file next to it.
            Assert.Equal("/swan-upload.png 800x400 thumbnail /swan-upload_thumb.png", site.postBack("ImageButton", "", "swan-upload.png"));
            Assert.True(File.Exists(ExampleSite.Folder + "/swan-upload.png"));
            // A ~/ target sets both name and extension, so the uploaded file's own name is not
            // used, as the last assertion checks.
            Assert.Equal("/gallery/photo.jpg 800x400 thumbnail /gallery/photo_thumb.jpg", site.postBack("ImageButton", "~/gallery/photo.jpg", "swan-elsewhere.png"));
            Assert.True(File.Exists(ExampleSite.Folder + "/gallery/photo.jpg"));
            Assert.False(File.Exists(ExampleSite.Folder + "/swan-elsewhere.png"));
        }
    }
}
