/*
 * Pairs typed data with RESTMeta status under JSON keys meta and data.
 */
using Newtonsoft.Json;

namespace importer
{
	[JsonObject(MemberSerialization.OptIn)]
	public class RESTResponse<T>
	{

		private RESTMeta _meta = null;
		private T _data;

		[JsonProperty(PropertyName = "meta")]
		public RESTMeta meta
		{
			get
			{
				// Lazily creates a default RESTMeta, so meta never reads null.
				if (_meta == null)
				{
					_meta = new RESTMeta();
				}
				return _meta;
			}
			set
			{
				_meta = value;
			}
		}

		[JsonProperty(PropertyName = "data")]
		public T data { get { return _data; } set { _data = value; } }

	}
}
