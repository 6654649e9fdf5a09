/*
 * Posts raw text to a configured endpoint for intent and entity recommendations. Separately,
 * builds a four-character phonetic code from a word. ToSoundex reads two letter-mapping tables;
 * the network call shares no state with it.
 */
using LANBEREX.Common.Mobile.Core.Services.Net;
using System;
using Newtonsoft.Json;
using System.Net.Http;
using LANBEREX.IDM.Mobile.Services.SystemService;
using System.Threading.Tasks;
using LANBEREX.Docstore.Auth;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.Common.Mobile.Core;
using System.Collections.Generic;
using System.Security.Cryptography;
using LANBEREX.IDM.Mobile.Model.Cognitive;

namespace LANBEREX.IDM.Mobile.Services.Cognitive
{
    public class CognitiveService : ServiceBase, ICognitiveService
    {
        /// <summary>
        /// Maps each consonant to its phonetic digit group. h and w map to empty, so they vanish
        /// before duplicates collapse.
        /// </summary>
        private Dictionary<string, string> soundexMap = new Dictionary<string, string>
        {
            {"h", "" },
            {"w", "" },
            {"b", "1" },
            {"f", "1" },
            {"p", "1" },
            {"v", "1" },
            {"c", "2" },
            {"g", "2" },
            {"j", "2" },
            {"k", "2" },
            {"q", "2" },
            {"s", "2" },
            {"x", "2" },
            {"z", "2" },
            {"d", "3" },
            {"t", "3" },
            {"l", "4" },
            {"m", "5" },
            {"n", "5" },
            {"r", "6" },
        };

        /// <summary>
        /// Vowels and y map to empty. They are removed only after the duplicate collapse, so a
        /// vowel keeps equal digits on either side apart.
        /// </summary>
        private Dictionary<string, string> soundexMapVowel = new Dictionary<string, string>
        {
            {"a", "" },
            {"e", "" },
            {"i", "" },
            {"o", "" },
            {"u", "" },
            {"y", "" },
        };

        public CognitiveService(IErrorHandler errorHandler) : base(errorHandler)
        {
        }

        public async Task<CognitiveIntentRecommendation> GetIntentsAndEntities(string raw)
        {
            Dictionary<string, string> queryData = new Dictionary<string, string>();
            queryData["raw"] = raw;

            var url = ConfigBuilder.GetAppConfiguration().GetJson<ServiceOptions>("appconfiguration-service-options").Cognitive.Url;

            return await RestService.Post<CognitiveIntentRecommendation>(url, queryData, RestOptions.IgnoreFailure);
        }

        /// <summary>
        /// Converts the word to soundex
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string ToSoundex(string input)
        {
            input = input.ToLower();
            string output = input;
            //remove h and w and replace consonants by their digits
            foreach (var mapping in soundexMap)
            {
                output = output.Replace(mapping.Key, mapping.Value);
            }

            //delete double characters that come adjacent to eachother
            int i = 0;
            // Removes one of each equal adjacent pair and rechecks the same position, so a run
            // such as "111" shrinks to "1".
            while (i < output.Length - 1)
            {
                if (output[i] == output[i + 1]) output = output.Remove(i, 1);
                else i++;
            }

            foreach (var mapping in soundexMapVowel)
            {
                output = output.Replace(mapping.Key, mapping.Value);
            }


            // A first letter that is a vowel, h or w left no trace in output, so it is simply
            // prepended. A consonant's own digit leads output and is dropped before the letter
            // takes its place.
            if (soundexMapVowel.ContainsKey(input[0].ToString()) || (input[0] == 'h') || input[0] == 'w')
            {
                output = input[0].ToString() + output;
            }
            else
            {
                output = output.Remove(0, 1);
                output = input[0].ToString() + output;
            }
            // Pads, then truncates, to exactly four characters. For example, "lee" becomes "4"
            // after mapping and collapse, "" after the first digit is dropped, then "l000".
            while (output.Length < 4)
            {
                output += "0";
            }

            if(output.Length > 4)
            {
                output = output.Substring(0, 4);
            }

            // Full trace: "Robert" becomes "6o1e63", then "6163", then "163", then "r163".
            return output;
        }
    }
}
