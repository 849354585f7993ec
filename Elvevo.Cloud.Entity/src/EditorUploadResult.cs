/*
 * Upload outcome holding an error number and a string array, both filled by the constructor.
 */
namespace Elvevo.Cloud.Entity
{
    public class EditorUploadResult
    {
        public int Errno { get; set; }

        public string[] Data { get; set; }

        public EditorUploadResult(int _errno, string[] _data)
        {
            this.Errno = _errno;
            this.Data = _data;
        }
    }
}
