/*
 * Plain holder for a CA id, a profile id and an endpoint string.
 */
namespace LANBEREX.Docstore.Entrust
{
    public class EntrustApiInformation
    {
        public string CaId { get; set; }
        public string ProfileId { get; set; }
        public string Endpoint { get; set; }
    }
}
