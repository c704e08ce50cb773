using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;


namespace Encrypt_Files
{
    public interface ICrossServices
    {
        Task<FileData> pickPDF();

        Task writeFiletoUserFolder(string fileName, Stream streamIn);

        void generate_notification(string title, string message);

        bool isIphoneXorGreater();

        bool askForPermissions();

        string getDeviceId();

        void openBrowser(string url);


        Task writeFormsFiletoUserFolder(String fileName, String formsFolder, String destFolder);

        Task<Stream> openFileFromManager(String FileName);

    }
}
