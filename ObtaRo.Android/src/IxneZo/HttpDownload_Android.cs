/*
 * Serves HTTP downloads to shared code through the Xamarin.Forms dependency service. It fetches a
 * URL as text, saves a medium thumbnail into the documents folder, and finds local files there.
 * Failures return null or are swallowed rather than thrown.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(IxneZo.HttpDownload_Android))]

namespace IxneZo
{
	public class HttpDownload_Android : SolteLin.IHttpDownload
	{
		public string GetString (string url)
		{
			// Any failure, including a malformed URL, yields null.
			string str = null;
			try {
                str = new WebClient ().DownloadString (new Uri (url));
			}
			catch (Exception e) {
				str = null;
			}
			return str;
		}

		public void DownloadImage (string url)
		{
            string urlM = url.Substring(0, url.Length - 6) + "_m.jpg";

            try
            {
                WebClient wc = new WebClient();
                string localDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                // The local name is built from the original url, not urlM.
                string path = ObtaRo.AppGeneral.LocalThumbImageFromURL(url, ObtaRo.AppGeneral.ThumbImageSize.Medium);
                string localPath = Path.Combine(localDir, path);

                // Downloaded beside the current image, which is replaced only once the new one
                // has arrived; a failed download leaves it as it was.
                wc.DownloadFile(urlM, localPath + ".new");

                // Invalidate current image
                if (File.Exists(localPath))
                {
                    // File.Move fails when the target exists, so the old file is removed first.
                    File.Delete(localPath);
                }
                File.Move(localPath + ".new", localPath);
            }
            catch (System.Exception e)
            { }

        }

        public string GetImageUrl(string filename)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string imagepath = Path.Combine(path, filename);
            // Returns the full local path, or null when the file has not been downloaded.
            if (File.Exists(imagepath))
            {
                return imagepath;
            }
            else
            {
                return null;
            }
        }
	}
}
