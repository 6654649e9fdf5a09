/*
 * Configuration holders for Google Fit OAuth settings, Contentful API keys, and a default-values
 * base URL and key, with no behaviour of their own.
 */
namespace LANBEREX.Docstore.Auth
{
    public class GoogleFitConfiguration
    {
        public string AndroidClientId { get; set; }
        public string iOSClientId { get; set; }
        public string AndroidClientSecret { get; set; }
        public string iOSClientSecret { get; set; }
        public string AndroidRedirectUrl { get; set; }
        public string iOSRedirectUrl { get; set; }
        public const string GetAllDataURL = "https://www.googleapis.com/fitness/v1/users/me/dataset:aggregate";
        /// <summary>
        /// BGScope and ActivityScope start with a space, so each can be appended directly after
        /// another scope in a space-separated scope string.
        /// </summary>
        public const string BGScope = " https://www.googleapis.com/auth/fitness.blood_glucose.read";
        public const string ActivityScope = " https://www.googleapis.com/auth/fitness.activity.read";
        public const string AuthorizeUrl = "https://accounts.google.com";
    }

    public class ContentfulClientOptions
    {
        public string CDApiKey { get; set; }
        public string PreviewApiKey { get; set; }
        public string SpaceId { get; set; }
    }

    public class LdDefaultValuesConfiguration
    {
        public string BaseUrl { get; set; }
        public string LdDefaultAuthKey { get; set; }
    }
}
