/*
 * Wraps REST calls to the web service at Global.ServiceUrl. Each call builds a URL by appending an
 * endpoint and key/value path segments, sends the request through a new RestSharp client, and
 * unwraps the data member of a RESTResponse envelope from the JSON reply. The base URL is fixed
 * per instance. The default constructor keeps Global.ServiceUrl, while the parameterized one
 * appends an endpoint and segments that every later call then extends. Every call is synchronous.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using RestSharp;

namespace importer
{
	public class RESTService
	{

		private HttpClient _httpClient;

		public String BaseUrl
		{
			get { return _baseUrl; }
			set { _baseUrl = value; }
		}

		/// <summary>
		/// Set from Global.ServiceUrl when the instance is created, before either constructor body
		/// runs, so Global must already hold that value.
		/// </summary>
		private string _baseUrl = Global.ServiceUrl;

		public RESTService()
		{}

		/// <summary>
		/// For example, endpoint "wo" with {id:"5", all:""} gives {base}/wo/id/5/all, because an
		/// empty value adds only its key. Later calls append their own endpoint after this. A null
		/// dictionary throws in the foreach.
		/// </summary>
		public RESTService(string endPoint, Dictionary<string, string> parameters)
		{

			_baseUrl = _baseUrl + "/" + endPoint;
			foreach (var kvp in parameters)
			{
				_baseUrl = _baseUrl + "/" + kvp.Key;
				if (!string.IsNullOrEmpty(kvp.Value))
				{
					_baseUrl = _baseUrl + "/" + kvp.Value;
				}
			}
				

			_httpClient = new HttpClient(new HttpClientHandler()
			{
				UseCookies = true,
				CookieContainer = new System.Net.CookieContainer()
			});
			_httpClient.BaseAddress = new Uri(_baseUrl);
			_httpClient.DefaultRequestHeaders.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));

		}

		/**
		 * Get All
		 * GET http://{host}/api/{controller}
		 * Get One 
		 * GET http://{host}/api/{controller}/{id}
		*/
		public string RestGet(string endpoint, Dictionary<string, string> parameters = null)
		{
			// The endpoint is in the client URL only. The parameters argument is not used.
			RestSharp.RestClient restClient = new RestSharp.RestClient(_baseUrl + "/" + endpoint + "/");
			RestRequest rr = new RestRequest();
			rr.AddHeader("Accept", "application/json");
			rr.Method = Method.Get;
			
			// The body is returned as it is, with no status check, so an error page or an empty
			// body reaches the caller as a string.
			var response = restClient.Execute(rr);
			return response.Content;
		}

		/// <summary>
		/// The single flag is not used. Parameters are appended as key/value path segments, so
		/// {a:1, b:2} gives .../endpoint/a/1/b/2.
		/// </summary>
		public T RestGet<T>(bool single, string endpoint, Dictionary<string, string> parameters = null)
		{
			string url = _baseUrl + "/" + endpoint + "/";
			if (parameters != null)
			{
				foreach (var kvp in parameters)
				{
					// The URL ends in a slash at first, so the first pair adds none. An empty
					// value still adds its key and a slash: {a:"", b:"2"} gives
					// .../endpoint/a/b/2.
					url = url + (url.EndsWith("/") ? "" : "/") + kvp.Key + "/" + kvp.Value;
				}
			}
			RestSharp.RestClient restClient = new RestSharp.RestClient(url);
			RestRequest restRequest = new RestRequest();
			restRequest.AddHeader("Accept", "application/json");
			restRequest.Method = Method.Get;
			var response = restClient.Execute(restRequest);
			var result = Deserialize.FromJson<RESTResponse<T>>(response.Content);
			// Only the envelope's data member is returned. If FromJson yields null, reading data
			// throws.
			return result.data;
		}

		/// <summary>
		/// Posts the JSON string as the body, and writes both the body and the response text to the
		/// console, separated by blank lines.
		/// </summary>
		public T PostRest<T>(string json, string endpoint)
		{
			RestSharp.RestClient restClient = new RestSharp.RestClient(_baseUrl + "/" + endpoint + "/");
			Console.WriteLine();
			Console.WriteLine();
			Console.WriteLine();
			Console.WriteLine(json);
			RestRequest restRequest = new RestRequest();
			restRequest.Method = Method.Post;
			restRequest.RequestFormat = DataFormat.Json;
			restRequest.AddBody(json, null);
			restRequest.AddHeader("Accept", "application/json");
			var response = restClient.Execute(restRequest);
			Console.WriteLine();
			Console.WriteLine();
			Console.WriteLine(response.Content);
			var result = Deserialize.FromJson<RESTResponse<T>>(response.Content);
			return result.data;

		}
		public T PostRest<T>(string json, string endpoint, Dictionary<string, string> parameters)
		{
			string url = _baseUrl + "/" + endpoint + "/";

			// Unlike the GET overloads, parameters gets no null check here, so a null dictionary
			// throws.
			foreach (var kvp in parameters)
			{
				url = url + (url.EndsWith("/") ? "" : "/") + kvp.Key + "/" + kvp.Value;
			}

			RestSharp.RestClient restClient = new RestSharp.RestClient(url);
			RestRequest restRequest = new RestRequest(url, Method.Post);
			restRequest.AddBody(json, null);
			restRequest.AddHeader("Accept", "application/json");
			var response = restClient.Execute(restRequest);
			var result = Deserialize.FromJson<RESTResponse<T>>(response.Content);
			return result.data;
		}

		/// <summary>
		/// Works like the PostRest overload without parameters, but sends PUT.
		/// </summary>
		public T PutRest<T>(string json, string endpoint)
		{
			RestSharp.RestClient restClient = new RestSharp.RestClient(_baseUrl + "/" + endpoint + "/");
			Console.WriteLine();
			Console.WriteLine();
			Console.WriteLine();
			Console.WriteLine(json);
			RestRequest restRequest = new RestRequest();
			restRequest.Method = Method.Put;
			restRequest.RequestFormat = DataFormat.Json;
			restRequest.AddBody(json, null);
			restRequest.AddHeader("Accept", "application/json");
			var response = restClient.Execute(restRequest);
			Console.WriteLine();
			Console.WriteLine();
			Console.WriteLine(response.Content);
			var result = Deserialize.FromJson<RESTResponse<T>>(response.Content);
			return result.data;

		}
		public T PutRest<T>(string json, string endpoint, Dictionary<string, string> parameters)
		{
			string url = _baseUrl + "/" + endpoint + "/";

			foreach (var kvp in parameters)
			{
				url = url + (url.EndsWith("/") ? "" : "/") + kvp.Key + "/" + kvp.Value;
			}

			RestSharp.RestClient restClient = new RestSharp.RestClient(url);
			RestRequest restRequest = new RestRequest(url, Method.Put);
			restRequest.AddBody(json, null);
			restRequest.AddHeader("Accept", "application/json");
			var response = restClient.Execute(restRequest);
			var result = Deserialize.FromJson<RESTResponse<T>>(response.Content);
			return result.data;
		}

		/// <summary>
		/// Returns a new list copied from the envelope's data. AddRange throws if data is null.
		/// </summary>
		public List<T> RestGet<T>(string endpoint, Dictionary<string, string> parameters = null)
		{
			RESTResponse<List<T>> rr = new RESTResponse<List<T>>();
			string url = _baseUrl + "/" + endpoint + "/";

			if (parameters != null)
			{
				foreach (var kvp in parameters)
				{
					url = url + (url.EndsWith("/") ? "" : "/") + kvp.Key + "/" + kvp.Value;
				}
			}
			
			RestSharp.RestClient restClient = new RestSharp.RestClient(url);
			RestRequest restRequest = new RestRequest();
			restRequest.Method = Method.Get;
			restRequest.AddHeader("Accept", "application/json");
			rr = Deserialize.FromJson<RESTResponse<List<T>>>(restClient.Execute(restRequest).Content);
			List<T> t = new List<T>();
			t.AddRange(rr.data);
			return t;
		}
	}
}
