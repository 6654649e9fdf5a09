/*
 * Turns raw text into intents and entities, and gives the Soundex code of a string.
 */
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Model.Cognitive;

namespace LANBEREX.IDM.Mobile.Services.Cognitive
{
    public interface ICognitiveService
    {
        Task<CognitiveIntentRecommendation> GetIntentsAndEntities(string raw);
        string ToSoundex(string input);
    }
}
