/*
 * Holds a REST reply's status block; with OptIn, Newtonsoft reads and writes only the four
 * JsonProperty-marked properties, each backed by a private field.
 */
using System;
using Newtonsoft.Json;

namespace importer
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RESTMeta
	{
		private int _numResults;
		private string _type;
		private string _errorMessage;

		[JsonProperty(PropertyName = "numResults")]
		public int numResults { get { return _numResults; } set { _numResults = value; } }

		[JsonProperty(PropertyName = "success")]
		public bool success { get { return _success; } set { _success = value; } }
		/// <summary>
		/// Starts true, so JSON without a success key reads as success.
		/// </summary>
		private bool _success = true;

		[JsonProperty(PropertyName = "errorMessage")]
		public String errorMessage { get { return _errorMessage; } set { _errorMessage = value; } }

		[JsonProperty(PropertyName = "type")]
		public String type { get { return _type; } set { _type = value; } }

	}
}
