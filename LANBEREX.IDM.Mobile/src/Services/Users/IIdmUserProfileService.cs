/*
 * Declares access to the user document and the user lookup, through asynchronous, synchronous and
 * Unsafe getters. It also declares updates to onboarding times, nickname, tags, environment data,
 * authentication status and a provisioning response, along with user deletion.
 */
using LANBEREX.Docstore.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Users
{
    public interface IIdmUserProfileService
    {
        Task<IdmUser> GetUserDoc();
        IdmUser GetUserDocSync();
        IdmUser GetUserDocUnsafe();
        UserLookup GetUserLookupUnsafe();
        /// <summary>
        /// useCached defaults to true.
        /// </summary>
        Task<UserLookup> GetUserLookup(bool useCached = true);

        /// <summary>
        /// Stores the Caldara provisioning response on the user lookup document.
        /// </summary>
        Task UpdateCaldaraUserProvision(string caldaraUserProvision);
        Task<UserStats> GetUserStats();
        Task UpdateOnboardingStart(System.DateTimeOffset time);
        Task UpdateOnboardingCompleted(System.DateTimeOffset time);
        Task UpdateNickName(string nickName);
        /// <summary>
        /// Tag updates come in single, multi, list and multiple-choice forms, while
        /// RemoveUserProfileTags takes a list.
        /// </summary>
        Task AddUserProfileTag(IdmUser.Tag tag);
        Task AddUserProfileTagMulti(IdmUser.Tag tag);
        Task AddUserProfileTags(List<IdmUser.Tag> tags);
        Task AddUpdateUserProfileMultipleChoiceTags(List<IdmUser.Tag> tags);
        Task<bool> IsNewUser();

        Task UpdateEnvironmentData();
        Task<bool> DeleteUser();
        Task<UserLookup> ConfigureUserPreload(string userlookup);
        Task UpdateAuthenticationStatus(bool isAuthenticated, bool isEmailVerified);
        Task RemoveUserProfileTags(List<IdmUser.Tag> tags);
    }
}
