/*
 * Carries a name and an untyped JSON array of translations.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    public class ContentfulContentMaster
    {
        public string name { get; set; }
        public JArray Translations { get; set; }
    }
}
