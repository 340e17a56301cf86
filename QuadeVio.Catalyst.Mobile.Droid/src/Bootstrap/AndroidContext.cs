/*
 * Android versions of the bootstrap interfaces for console output, SHA-256 hashing, error
 * reporting and file access, each a thin wrapper over .NET or Serilog calls. The classes share no
 * state, so they can be built in any order. Error reports go to the static Serilog logger, and the
 * file helpers hand streams or bytes straight to the .NET file APIs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Serilog;

namespace QuadeVio.Catalyst.Mobile.Droid.Bootstrap
{
    public class AndroidConsole : IConsole
    {
        public void WriteLine(string str) => Console.WriteLine(str);
        public void Write(string str) => Console.WriteLine(str);
    }

    public class AndroidCrypto : ICrypto
    {
        public byte[] GetSHA256Hash(byte[] buffer)
        {
            var sha256 = new SHA256Managed();

            return sha256.ComputeHash(buffer);
        }
    }

    public class AndroidErrorLogging : IErrorLogging
    {
        public AndroidErrorLogging(string key, string applicationVersion) { }
        /// <summary>
        /// Tags are joined with commas to form the logged message, so tags "sync" and "upload" give
        /// "sync,upload".
        /// </summary>
        public void Send(Exception exception, List<string> tags) => Log.Error(exception, string.Join(",", tags));
    }

    public class AndroidFileSystem : IFileSystem
    {
        public bool FileExists(string path) => File.Exists(path);
        public void DeleteFile(string path) => File.Delete(path);
        public bool DirectoryExists(string path) => Directory.Exists(path);
        public void CreateDirectory(string path) => Directory.CreateDirectory(path);


        /// <summary>
        /// Directory.GetFiles returns full paths of files directly in the folder, without searching
        /// subfolders.
        /// </summary>
        public string[] GetFilesInFolder(string path) => Directory.GetFiles(path);
        public void WriteStreamToFile(Stream stream, string path)
        {
            using (var file = File.Create(path))
                stream.CopyTo(file);
        }
        /// <summary>
        /// Decompresses GZip data into a new or overwritten file; disposing the GZipStream also
        /// disposes strm.
        /// </summary>
        public void WriteCompressedStreamToFile(Stream strm, string path)
        {
            using (var cstrm = new GZipStream(strm, CompressionMode.Decompress))
            {
                var buffer = new byte[4096];
                using (var file = File.Create(path))
                {
                    int read;
                    do
                    {
                        // Reads up to 4096 bytes at a time and writes only the count actually
                        // read; a read of zero marks the end of the data.
                        read = cstrm.Read(buffer, 0, 4096);
                        if (read > 0) file.Write(buffer, 0, read);
                    }
                    while (read > 0);
                }
            }
        }
        /// <summary>
        /// The caller owns the returned stream and must dispose it; FileMode.Open throws if the
        /// file is missing.
        /// </summary>
        public Stream ReadStreamFromFile(string path) => new FileStream(path, FileMode.Open);
        /// <summary>
        /// FileMode.Create truncates an existing file to zero length before writing.
        /// </summary>
        public Stream CreateStreamFromFile(string path) => new FileStream(path, FileMode.Create);
        /// <summary>
        /// Decodes length bytes starting at offset with the platform's default encoding.
        /// </summary>
        public string GetByteString(byte[] bytes, int length, int offset = 0) => Encoding.Default.GetString(bytes, offset, length);
        public void CreateFileWriteStream(MemoryStream stream, string path)
        {
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                // WriteTo copies the whole buffer, whatever the stream's current Position.
                stream.WriteTo(file);
            }
        }
    }
}
