/*
 * Picks the response body stream by the Content-Encoding header, wrapping it in a decompressing
 * stream for gzip or deflate so callers read decompressed bytes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Bootstrap
{
    public class WebStreamReader : IWebStreamReader
    {
        [Obsolete ("Replace when better PCL support")]
        public Stream GetStreamForResponse (HttpWebResponse webResponse)
        {
            Stream responseStream;

            // Matching is case-insensitive, so "gzip" and "GZIP" take the same branch; each branch
            // writes its choice to the platform console.
            switch (webResponse.ContentEncoding.ToUpperInvariant ())
            {
                case "GZIP":
                    responseStream = new GZipStream (webResponse.GetResponseStream (), CompressionMode.Decompress);
                    QuadeVio.Catalyst.Infrastructure.V1.Bootstrap.Platform.Console.WriteLine ("Got a GZIP Stream");
                    break;

                case "DEFLATE":
                    responseStream = new DeflateStream (webResponse.GetResponseStream (), CompressionMode.Decompress);
                    QuadeVio.Catalyst.Infrastructure.V1.Bootstrap.Platform.Console.WriteLine ("Got a DEFLATE Stream");
                    break;

                // Any other encoding, including an empty header, returns the raw response stream
                // unchanged.
                default:
                    responseStream = webResponse.GetResponseStream ();
                    QuadeVio.Catalyst.Infrastructure.V1.Bootstrap.Platform.Console.WriteLine ("Got a Normal Stream");
                    break;
            }

            return responseStream;
        }
    }
}
