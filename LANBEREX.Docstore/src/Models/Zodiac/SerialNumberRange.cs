/*
 * Serialized shapes for a start-to-end range of serial numbers. Each serial number is an Ewo
 * string plus an integer lot and an integer serial.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac
{
    public class SerialNumberRange
    {
        [JsonProperty("start")]
        public SerialNumber Start { get; set; }

        [JsonProperty("end")]
        public SerialNumber End { get; set; }
    }

    public class SerialNumber
    {
        [JsonProperty("ewo")]
        public string Ewo { get; set; }

        [JsonProperty("lot")]
        public int Lot { get; set; }

        [JsonProperty("serial")]
        public int Serial { get; set; }
    }
}
