/*
 * A single call that shows the document file found at a path.
 */
namespace Encrypt_Files
{
    public interface IDocumentViewer
    {
        void ShowDocumentFile(string filepath);
    }
}
