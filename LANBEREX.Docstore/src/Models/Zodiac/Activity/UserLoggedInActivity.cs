/*
 * An activity event with no fields of its own; its type alone marks a user login.
 */
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
    [JsonConverter(typeof(ActivityDeserializer))]
    public class UserLoggedInActivity : ActivityEvent
    {
    }
}
