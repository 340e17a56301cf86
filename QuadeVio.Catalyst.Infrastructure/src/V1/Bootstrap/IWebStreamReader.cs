/*
 * Contract for getting a readable Stream from an HttpWebResponse.
 */
using System.IO;
using System.Net;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public interface IWebStreamReader
    {
        Stream GetStreamForResponse(HttpWebResponse webResponse);
    }
}
