/*
 * Defines the tag type strings "other", "program" and "programtopic". Declares program access: the
 * current topic number, topics, program content packs and their curriculum, joining and completing
 * a program for a user, and a completion check.
 */
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Users
{
    /// <summary>
    /// Each of these three static classes holds only a Type string constant.
    /// </summary>
    public static class OtherTags
    {
        public const string Type = "other";
    }

    public static class ProgramTags
    {
        public const string Type = "program";
    }

    public static class ProgramTopicTags
    {
        public const string Type = "programtopic";
    }

    public interface IProgramService
    {
        Task<int> GetCurrentTopicNumber();
        Task<ProgramTopic> GetProgramTopic(string topicId);
        Task<ContentPack> GetProgram(string programContentId);
        Task<TopicPlanGroup> GetCurriculum(ContentPack program);
        Task JoinProgram(IdmUser user);
        Task CompleteProgram(IdmUser user);

        Task<bool> HasCompletedProgram();
    }
}
