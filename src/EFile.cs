/*
 * Plain data holder pairing a display name with a file name.
 */
namespace Encrypt_Files
{
    class EFile
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public EFile()
        {
        }
    }
}
