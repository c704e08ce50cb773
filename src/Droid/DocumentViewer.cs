using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using System;
using Xamarin.Forms;

[assembly: Dependency(typeof(Encrypt_Files.Droid.DocumentViewer))]
namespace Encrypt_Files.Droid
{
    public class DocumentViewer : IDocumentViewer
    {
        public void ShowDocumentFile(string filepath)
        {
            try
            {
                string extension = System.IO.Path.GetExtension(filepath);
                string mimetype = "*/*";
                switch (extension.ToLower())
                {
                    case ".txt":
                        mimetype = "text/plain";
                        break;
                    case ".doc":
                    case ".docx":
                        mimetype = "application/msword";
                        break;
                    case ".pdf":
                        mimetype = "application/pdf";
                        break;
                    case ".xls":
                    case ".xlsx":
                        mimetype = "application/vnd.ms-excel";
                        break;
                    case ".jpg":
                    case ".jpeg":
                        mimetype = "image/jpeg";
                        break;
                    case ".png":
                        mimetype = "image/png";
                        break;
                    default:
                        mimetype = "*/*";
                        break;
                }

                Android.Net.Uri pdfPath = Android.Net.Uri.Parse("file://" + filepath);

                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(pdfPath, mimetype);
                // NewTask lets the intent start from a non-Activity context, such as the
                // application context used below.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
                try
                {
                    if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.N)
                    {
                        Forms.Context.StartActivity(Intent.CreateChooser(intent, "Select App"));
                    }
                    else
                    {
                        Java.IO.File f = new Java.IO.File(filepath);
                        f.SetReadable(true);
                        pdfPath = Android.Net.Uri.FromFile(f);
                        intent = new Intent(Intent.ActionView);
                        intent.SetDataAndType(pdfPath, mimetype);
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
                        StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            Android.App.Application.Context.StartActivity(intent);
                        });
                    }

                }
                catch (Exception e)
                {

                }

            }
            catch (Exception ex)
            {

            }
        }

      
    }
}
