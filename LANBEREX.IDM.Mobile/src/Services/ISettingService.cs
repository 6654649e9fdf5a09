/*
 * Supplies settings screen data as ObservableCollections (grouped settings, saved content and
 * grouped profile questions), saves a profile quiz answer, and lists article types.
 */
using System.Threading.Tasks;
using LANBEREX.IDM.Mobile.Model;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services
{
    public interface ISettingService
    {
        ObservableCollection<GroupedSetting> GetSettingsList();

        Task<ObservableCollection<SavedContent>> GetSavedContentList();

        Task<ObservableCollection<GroupedProfileQuestion>> GetProfileList();

        Task SaveProfileQuizResult(ProfileQuestion question);

        List<string> ArticleType();
    }
}
