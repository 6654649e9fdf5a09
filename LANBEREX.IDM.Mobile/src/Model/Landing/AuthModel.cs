/*
 * Carries whether the user is new and the supported locale codes.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Model.Landing
{
    public class AuthModel
    {
        public bool IsNewUser { get; set; }
        public List<string> SupportedLocales { get; set; }
    }
}
