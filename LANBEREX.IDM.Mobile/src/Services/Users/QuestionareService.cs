/*
 * Defines document models for profile questions and quizzes, plus static classes of tag string
 * constants for profile answers and goals. Ids are built from a type prefix and parts joined by
 * "..". The Is...Id checks look for that prefix and separator case-insensitively. Each question
 * choice carries a list of user tags. Each tag class exposes its Type name and an array of its tag
 * values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Users
{
    public class ProfileQuestion : DocBaseModel
    {
        /// <summary>
        /// For example, "QST..age" returns true, while "qst.age" and null return false.
        /// </summary>
        public static bool IsProfileQuestionId(string id)
        {
            return id != null && id.StartsWith(IdPrefix + "..", StringComparison.OrdinalIgnoreCase);
        }

        public const string IdPrefix = "qst";

        /// <summary>
        /// For example, CreateId("age", "de") returns "qst..age..de". It is only reached through
        /// the two-argument constructor.
        /// </summary>
        private static string CreateId(string questionId, string locale)
        {
            return IdPrefix + ".." + questionId + ".." + locale;
        }

        public ProfileQuestion()
        {
        }
        /// <summary>
        /// Locale defaults to "en" and is written both into the Id and into Locale, so the two
        /// agree. Choices is left null.
        /// </summary>
        public ProfileQuestion(string questionId, string locale = "en") : this()
        {
            this.Id = ProfileQuestion.CreateId(questionId, locale);
            this.Locale = locale;
        }

        [JsonProperty("questionText")]
        public string QuestionText { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }

        [JsonProperty("choices")]
        public List<Choice> Choices { get; set; }

        public class Choice
        {
            [JsonProperty("image")]
            public string Image { get; set; }

            [JsonProperty("text")]
            public string Text { get; set; }

            [JsonProperty("payoffText")]
            public string PayoffText { get; set; }

            /// <summary>
            /// Holds IdmUser.Tag objects rather than plain id strings.
            /// </summary>
            [JsonProperty("contentTagIds")]
            public List<IdmUser.Tag> ContentTagIds { get; set; }
        }
    }

    public static class GenderTags
    {
        public const string Type = "gender";
        public const string Male = "gender_male";
        public const string Female = "gender_female";
        public const string NoAnswer = "gender_noanswer";

        /// <summary>
        /// Lists the three answer tags but not Type.
        /// </summary>
        public static string[] All = { Male, Female, NoAnswer };
    }

    public static class DiabetesTags
    {
        public const string Type = "diabetes";
        public const string Prediabetic = "diabetes_pre";
        public const string Type1 = "diabetes_type1";
        public const string Type2 = "diabetes_type2";
        public const string NoType = "diabetes_notype";
        public const string None = "diabetes_no";
        public const string NoAnswer = "diabetes_noanswer";

        public static string[] All = { Prediabetic, Type1, Type2, NoType, None, NoAnswer };
    }

    public static class PlanTags
    {
        public const string Type = "plan";
        public const string Diet = "plan_diet";
        public const string Pills = "plan_pills";
        public const string NoShot = "plan_noshot";
        public const string OneShot = "plan_1shot";
        public const string MoreShots = "plan_moreshots";
        public const string Pen = "inject_pen";
        public const string Syringe = "inject_syringe";
        public const string Pump = "plan_pump";
        public const string NoAnswer = "plan_noanswer";

        /// <summary>
        /// Includes the inject_ values, which do not start with this class's Type. So filtering
        /// tags by the "plan" prefix would miss them, and this array is what includes them.
        /// </summary>
        public static string[] All = { PlanTags.Diet, PlanTags.Pills, PlanTags.NoShot, PlanTags.OneShot, PlanTags.MoreShots, PlanTags.Pen, PlanTags.Syringe, PlanTags.Pump, PlanTags.NoAnswer };
    }

    public static class A1cTags
    {
        public const string Type = "a1c";
        public const string Low = "a1c_low";
        public const string Medium = "a1c_medium";
        public const string High = "a1c_high";
        public const string Unknown = "a1c_unknown";
        public const string NoTest = "a1c_notest";
        public const string NoAnswer = "a1c_noanswer";

        /// <summary>
        /// Lists the six answer values in declaration order, without Type.
        /// </summary>
        public static string[] All = { Low, Medium, High, Unknown, NoTest, NoAnswer };
    }

    public static class ActivityTags
    {
        public const string Type = "activity";
        public const string Daily = "activity_daily";
        public const string Less = "activity_less";
        public const string More = "activity_more";
        public const string No = "activity_no";
        public const string NoAnswer = "activity_noanswer";

        public static string[] All = { Daily, Less, More, No, NoAnswer };
    }

    public static class FoodTags
    {
        public const string Type = "food";
        public const string Vegetarian = "food_vegetarian";
        public const string NutFree = "food_nutfree";
        public const string LowFat = "food_lowfat";
        public const string GlutenFree = "food_glutenfree";
        public const string LowSodium = "food_lowsodium";
        public const string NoDiet = "food_nodiet";
        public const string NoAnswer = "food_noanswer";
        /// <summary>
        /// Like the other tag classes, All holds every answer value but not Type.
        /// </summary>
        public static string[] All = { Vegetarian, NutFree, LowFat, GlutenFree, LowSodium, NoDiet, NoAnswer };
    }

    public static class GoalTagTypes
    {
        public const string Insulin = "goalinsulin";
        public const string Bg = "goalbg";
        public const string Activity = "goalactivity";
        public const string Nutrition = "goalnutrition";
        public const string RiskReduction = "goalriskreduction";
        public const string AssessmentComplete = "";

        /// <summary>
        /// Lists the five goal types and leaves out AssessmentComplete.
        /// </summary>
        public static string[] AllGoalAddedType = { GoalTagTypes.Insulin, GoalTagTypes.Bg, GoalTagTypes.Activity, GoalTagTypes.Nutrition, GoalTagTypes.RiskReduction };
    }

    public class Quiz : DocBaseModel
    {
        public const string IdPrefix = "quz";
        /// <summary>
        /// For example, "QUZ..intro" returns true, and null returns false.
        /// </summary>
        public static bool IsQuestionaireId(string id)
        {
            return id != null && id.StartsWith(IdPrefix + "..", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// For example, CreateId("intro") returns "quz..intro". Unlike ProfileQuestion ids, it has
        /// no locale part.
        /// </summary>
        public static string CreateId(string identifier)
        {
            return IdPrefix + ".." + identifier;
        }

        [JsonProperty("questionIds")]
        public List<string> QuestionIds { get; set; }

        public Quiz()
        {
        }
        /// <summary>
        /// The name becomes the id suffix, and QuestionIds starts as an empty list. The
        /// parameterless constructor, which Json.NET uses, leaves QuestionIds null unless the JSON
        /// supplies it.
        /// </summary>
        public Quiz(string name) : this()
        {
            Id = CreateId(name);
            QuestionIds = new List<string>();
        }
    }
}
