/*
 * Holds one process-wide HttpClient with cookies off and a 5000 ms timeout, built once through the
 * static Get property; building it also sets the global service-point idle time to 500 ms.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using EnumAlias;
using Reactive.Bindings;
using Utf8Json;
using Utf8Json.Formatters;

namespace FenveLia.ProcessorControl.Launcher.Models
{
	public sealed class HttpClientInstance
	{
		private HttpClientInstance()
		{
			Client = new HttpClient(new HttpClientHandler { UseCookies = false })
			{
				Timeout = TimeSpan.FromMilliseconds(5000)
			};

			ServicePointManager.MaxServicePointIdleTime = 500;
		}

		public HttpClient Client { get; }
		
		public static HttpClientInstance Get { get; } = new HttpClientInstance();
	}
}
