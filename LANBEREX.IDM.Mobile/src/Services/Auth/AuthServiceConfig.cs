/*
 * Holds settings for an authentication flow. The constructor defaults to a new user, shows the
 * email prompt and does not force the login page, while BaseLocaleList starts null.
 */
using System;
using System.Collections.Generic;
using LANBEREX.IDM.Mobile.Resources;

namespace LANBEREX.IDM.Mobile.Services.Auth
{
    public class AuthServiceConfig
    {
        public bool IsNewUser { get; set; }
        public bool DoShowEmailPrompt { get; set; }
        public String EmailPromptTitle { get; set; }
        public String EmailPromptMessage { get; set; }
        public Boolean DoForceLoginPage { get; set; }
        public List<string> BaseLocaleList { get; set; }

        public AuthServiceConfig()
        {
            IsNewUser = true;
            DoShowEmailPrompt = true;
            DoForceLoginPage = false;
            // Prompt texts are resolved once, when the object is constructed, not each time they
            // are read.
            EmailPromptTitle = BundleResourceManager.Translate("VerifyEmailTitle");
            EmailPromptMessage = BundleResourceManager.Translate("VerifyEmailMessage");
        }
    }
}
