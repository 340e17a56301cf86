/*
 * Contract for file and directory operations, covering existence checks, creation, deletion and
 * listing. It also moves streams to and from files, including a compressed write.
 */
using System.IO;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public interface IFileSystem
    {
        bool FileExists(string path);
        void DeleteFile(string path);
        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        string[] GetFilesInFolder(string path);
        void WriteStreamToFile(Stream stream, string path);
        Stream ReadStreamFromFile(string path);
        void WriteCompressedStreamToFile(Stream strm, string path);
        Stream CreateStreamFromFile(string path);
        /// <summary>
        /// Turns length bytes of the array, starting at offset, into a string; offset defaults to
        /// 0, so the read begins at the first byte.
        /// </summary>
        string GetByteString(byte[] bytes, int length, int offset = 0);
        void CreateFileWriteStream(MemoryStream stream, string path);
    }
}
