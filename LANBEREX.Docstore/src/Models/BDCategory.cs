/*
 * Holds display data for one category: name, language, image URL, key and document id.
 */
namespace LANBEREX.Docstore.Models
{
    public class BDCategory 
    {
        public string DisplayName { get; set; }
          
        public string DocId { get; set; }
        
        public string Language { get; set; }

        public string ImageUrl { get; set; }

        public string CategoryKey { get; set; }
    }
}
