/*
 * Gives HttpWebRequest blocking extension methods that wrap the Begin/End pairs for the request
 * stream and the response in a task and wait on its Result. Failures therefore arrive wrapped in
 * AggregateException.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.V1.RESTClient
{
	public static class HttpWebRequestHelpers
	{
		public static Stream GetRequestStreams(this HttpWebRequest request)
		{
			return Task.Factory.FromAsync
				(request.BeginGetRequestStream, request.EndGetRequestStream, null).Result;
		}

		public static WebResponse GetResponses(this HttpWebRequest request)
		{
			return Task.Factory.FromAsync
				(request.BeginGetResponse, request.EndGetResponse, null).Result;
		}
	}
}
