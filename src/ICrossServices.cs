/*
 * Contract for platform-specific services, resolved through DependencyService, covering the device
 * model check, permissions, device id and external storage path.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;


namespace Encrypt_Files
{
    public interface ICrossServices
    {
        bool isIphoneXorGreater();

        bool askForPermissions();

        string getDeviceId();

        string getExternalDirectoryPath();

    }
}
