/*
 * Finds content ids for preferred cultures and checks id and master-document availability.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    public interface IMasterContentIdLookupService
    {
        List<string> GetContentIdsForPreferredLocales(IEnumerable<string> cultures, string contentId);
        bool AnyContentIdsAvailable(string contentId);
        bool HasMasterDoc();
    }
}
