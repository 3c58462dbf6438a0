/*
 * Wraps a JSON web service whose replies come as an envelope of meta and data. RESTMeta and
 * RESTResponse<T> mirror that envelope, and RESTService builds path-style URLs, sends GET or POST
 * requests through RestSharp and hands back only the data part. Every request URL starts from
 * _baseUrl, which holds Global.ServiceUrl unless the two-argument constructor extended it or
 * BaseUrl was set. Parameters become extra path segments, not a query string. Each call creates
 * its own RestClient, so calls share nothing but _baseUrl.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Security.Principal;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using importer.RestObjects;

namespace importer
{    
    /// <summary>
    /// Opt-in serialization means only the four JsonProperty members are read or written; the
    /// backing fields start as success true, zero results and null strings, so a reply that omits a
    /// meta field keeps that default.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RESTMeta
    {
        bool _success = true;
        int _numResults = 0;
        string _type = null;
        string _errorMessage = null;
        [JsonProperty(PropertyName = "numResults")]
        public int numResults{
            get { return _numResults; } set{ _numResults = value; }
        }
        [JsonProperty(PropertyName = "success")]
        public bool success{
            get { return _success; } set{ _success = value; }
        }
        [JsonProperty(PropertyName = "errorMessage")]
        public string errorMessage{
            get { return _errorMessage; } set{ _errorMessage = value; }
        }
        [JsonProperty(PropertyName = "type")]
        public string type{
            get { return _type; } set{ _type = value; }
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class RESTResponse<T>
    {
        T _data;
        RESTMeta _meta = null;
        [JsonProperty(PropertyName = "meta")]
        public RESTMeta meta { get{if(_meta == null) _meta = new RESTMeta(); return _meta; } set { _meta = value; } }
        [JsonProperty(PropertyName = "data")]
        public T data {get{return _data;}set{_data = value;}}
    }

    public class RESTService
    {
        /// <summary>
        /// The field initializer runs before either constructor body, so every instance starts from
        /// Global.ServiceUrl.
        /// </summary>
        string _baseUrl = Global.ServiceUrl;
        public string BaseUrl { get => _baseUrl; set => _baseUrl = value; }
        private HttpClient? _httpClient;
        public RESTService() { }
        public RESTService(string endPoint, Dictionary<string, string> parameters)
        {

            // Endpoint and parameters are written into _baseUrl itself, so every later RestGet or
            // PostRest on this instance appends its endpoint after them. Example: with ServiceUrl
            // S, endpoint "items" and {"id":"3","all":""}, the base becomes S/items/id/3/all, and
            // RestGet("x") then requests S/items/id/3/all/x/.
            _baseUrl = _baseUrl + "/" + endPoint;
            foreach(KeyValuePair<string, string> p in parameters)
            {
                _baseUrl = _baseUrl + "/" + p.Key;
                // A key with a null or empty value adds only the key segment.
                if(!string.IsNullOrEmpty(p.Value))
                    _baseUrl = _baseUrl + "/" + p.Value;
            }
            // This client keeps cookies across its own requests and sends Accept: application/json
            // by default.
            _httpClient = new HttpClient(new HttpClientHandler() { UseCookies = true, CookieContainer = new CookieContainer() });
            _httpClient.BaseAddress = new Uri(_baseUrl);
            _httpClient.DefaultRequestHeaders.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
        }
        /// <summary>
        /// Get For Strings
        /// </summary>
        public string RestGet(string endpoint, Dictionary<string, string>? parameters = null)
        {
            // Returns the raw response body as text, with no envelope parsing; the URL always ends
            // in a slash after the endpoint.
            string url = _baseUrl + "/" + endpoint + "/";
            RestClient client = new RestClient(url);
            RestRequest request = new RestRequest();
            request.AddHeader("Accept", "application/json");
            request.Method = RestSharp.Method.Get;
            RestResponse response = client.Execute(request);
            return response.Content;
        }
        /// <summary>
        /// The leading bool keeps this overload apart from the list-returning
        /// RestGet&lt;T&gt;(string, ...), since C# overloads cannot differ by return type alone.
        /// </summary>
        public T RestGet<T>(bool single, string endpoint, Dictionary<string,string>? parameters = null)
        {
            RESTResponse<T> response = new RESTResponse<T>();
            string url = _baseUrl + "/" + endpoint + "/";
            if (parameters != null)
            {
                foreach(KeyValuePair<string,string> kvp in parameters)
                {
                    // The URL already ends in a slash, so the first pair adds none; each pair then
                    // adds key/value. Example: base B, endpoint "models", {"id":"5"} gives
                    // B/models/id/5.
                    url = url + (url.EndsWith("/") ? "" : "/") + kvp.Key + "/" + kvp.Value;
                }
            }
            RestClient client = new RestClient(url);
            RestRequest request = new RestRequest();
            request.AddHeader("Accept", "application/json");
            request.Method = Method.Get;
            RestResponse res = client.Execute(request);
            // The whole reply is parsed as the meta/data envelope and only data is returned, so
            // meta, including success and errorMessage, is dropped.
            response = Deserialize.FromJson<RESTResponse<T>>(res.Content);
            return response.data;
        }
        public T PostRest<T>(string json, string endpoint){
            RESTResponse<T> response = new RESTResponse<T>();
            string url = _baseUrl + "/" + endpoint + "/";
            RestClient client = new RestClient(url);
            // The posted JSON and the raw reply are written to the console, each after blank
            // lines.
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine(json);
            RestRequest request = new RestRequest();
            request.Method = Method.Post;
            request.RequestFormat = DataFormat.Json;
            // json is an already serialized string, passed as the body with a JSON request format.
            request.AddBody(json);
            request.AddHeader("Accept", "application/json");
            RestResponse res = client.Execute(request);
            Console.WriteLine();
            Console.WriteLine();            
            Console.WriteLine(res.Content);
            response = Deserialize.FromJson<RESTResponse<T>>(res.Content);
            return response.data;
        }
        public T PostRest<T>(string json, string endpoint, Dictionary<string,string> parameters)
        {
            RESTResponse<T> response = new RESTResponse<T>();
            string url = _baseUrl + "/" + endpoint + "/";
            // parameters must not be null here: the loop has no guard and would throw
            // NullReferenceException.
            foreach(KeyValuePair<string,string> kvp in parameters)
            {
                url = url + (url.EndsWith("/") ? "" : "/") + kvp.Key + "/" + kvp.Value;
            }
            RestClient client = new RestClient(url);
            RestRequest request = new RestRequest(url, Method.Post);
            request.AddBody(json);
            request.AddHeader("Accept", "application/json");
            RestResponse res = client.Execute(request);
            response = Deserialize.FromJson<RESTResponse<T>>(res.Content);
            return response.data;
        }
        public List<T> RestGet<T>(string endpoint, Dictionary<string, string>? parameters = null)
        {
            RESTResponse<List<T>> response = new RESTResponse<List<T>>();
            string url = _baseUrl + "/" + endpoint + "/";
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> kvp in parameters)
                {
                    url = url + (url.EndsWith("/") ? "" : "/") + kvp.Key + "/" + kvp.Value;
                }
            }
            RestClient client = new RestClient(url);
            RestRequest request = new RestRequest();
            request.Method = Method.Get;
            request.AddHeader("Accept", "application/json");
            request.Method = Method.Get;
            RestResponse res = client.Execute(request);
            response = Deserialize.FromJson<RESTResponse<List<T>>>(res.Content);
            List<T> myResponse = new List<T>();
            // The data list is copied into a new List<T>; AddRange throws ArgumentNullException
            // when the reply carried no data.
            myResponse.AddRange(response.data);
            return myResponse;
        }
    }
}
