/*
 * Carries the logged parts of one HTTP request and response. Each property is written under a
 * snake_case JSON name by Newtonsoft.Json.
 */
using System.Net;
using Newtonsoft.Json;

namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Http.Models
{
    public class HttpLoggingMessage
    {
        [JsonProperty("trace_id")]
        public string? TraceId { get; set; }
        [JsonProperty("request_url")]
        public string? RequestUrl { get; set; }
        [JsonProperty("request_query")]
        public IEnumerable<KeyValuePair<string, string>>? RequestQuery { get; set; }
        [JsonProperty("request_headers")]
        public IEnumerable<KeyValuePair<string, string>>? RequestHeaders { get; set; }
        [JsonProperty("request_body")]
        public string? RequestBody { get; set; }
        /// <summary>
        /// This property is not nullable, so an unset code is 0. Newtonsoft.Json writes this enum
        /// as a number by default.
        /// </summary>
        [JsonProperty("response_status_code")]
        public HttpStatusCode ResponseStatusCode { get; set; }
        [JsonProperty("response_headers")]
        public IEnumerable<KeyValuePair<string, string>>? ResponseHeaders { get; set; }
        [JsonProperty("response_body")]
        public string? ResponseBody { get; set; }
    }
}
