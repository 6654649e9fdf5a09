using System;

namespace LANBEREX.Docstore.Models.Zodiac.EventLogs
{
    /// <summary>
    /// One event log entry read from the pump, kept as its base64 payload.
    /// </summary>
    public class IDDEventLog : EventLog
    {
        private string iddPayload;
        public string IDDPayload
        {
            get
            {
                return iddPayload;
            }
            set
            {
                iddPayload = value;
                // Setting the payload also sets SequenceNumber; a null payload leaves the old
                // number in place.
                if (IDDPayload != null)
                {
                    byte[] decoded = Convert.FromBase64String(IDDPayload);
                    // The second and third decoded bytes form a little-endian 16-bit number; this throws on
                    // invalid base64 or a payload shorter than three bytes.
                    SequenceNumber = decoded[1] | (decoded[2] << 8);
                }
            }
        }
        public string RetrievalCompleted { get; set; }
        public int SequenceNumber { get; set; }

        public IDDEventLog() : base()
        {

        }
    }
}
