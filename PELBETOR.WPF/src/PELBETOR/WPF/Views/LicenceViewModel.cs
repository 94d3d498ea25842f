/*
 * Two plain JSON data shapes. The Newtonsoft attributes give their properties the lower-case names
 * used on the wire, so the property names never appear in the JSON.
 */
using Newtonsoft.Json;

namespace PELBETOR.WPF.Views
{
    public class LicenceBindingModel
    {
        [JsonProperty(PropertyName = "client_id")]
        public string ClientId { get; set; }

        [JsonProperty(PropertyName = "utc")]
        public long Utc { get; set; }

        [JsonProperty(PropertyName = "rand")]
        public string RandomString { get; set; }

        [JsonProperty(PropertyName = "hash")]
        public string Hash { get; set; }
    }

    public class LicenceViewModel
    {
        [JsonProperty(PropertyName = "licence_key")]
        public string LicenceKey { get; set; }
    }
}
