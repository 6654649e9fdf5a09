using System.Collections.Generic;
using LANBEREX.Docstore.Auth;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    /// <summary>
    /// Settings of the Caldara meter account service (flag "appconfiguration-caldara-options").
    /// </summary>
    public class CaldaraOptions
    {
        public AppServiceOptions Api { get; set; }

        public string OrgId { get; set; }

        public string AccessToken { get; set; }

        public List<string> SupportedDeviceIds { get; set; }
    }
}
