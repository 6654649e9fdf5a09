// Stand-in for the LaunchDarkly client SDK 2.x (namespace LaunchDarkly.Sdk): users, values and
// evaluation results, only the members that the project calls. Not LaunchDarkly's code.
using System.Collections.Generic;
using System.Collections.Immutable;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LaunchDarkly.Sdk
{
    public readonly struct LdValue
    {
        readonly JToken token;

        LdValue(JToken token) { this.token = token; }

        public static LdValue Null => default;

        public bool IsNull => token == null || token.Type == JTokenType.Null;

        public static LdValue Parse(string json) => new LdValue(JToken.Parse(json));

        public static LdValue Of(JToken token) => new LdValue(token?.DeepClone());

        public string ToJsonString() => IsNull ? "null" : token.ToString(Formatting.None);

        public JToken ToToken() => IsNull ? JValue.CreateNull() : token.DeepClone();

        public override bool Equals(object obj) => obj is LdValue other && JToken.DeepEquals(ToToken(), other.ToToken());

        public override int GetHashCode() => ToJsonString().GetHashCode();

        public override string ToString() => ToJsonString();
    }

    public enum EvaluationReasonKind { Off, Fallthrough, TargetMatch, RuleMatch, PrerequisiteFailed, Error }

    public enum EvaluationErrorKind { ClientNotReady, FlagNotFound, MalformedFlag, UserNotSpecified, WrongType, Exception }

    public readonly struct EvaluationReason
    {
        public EvaluationReasonKind Kind { get; }
        public EvaluationErrorKind? ErrorKind { get; }
        readonly bool set;

        EvaluationReason(EvaluationReasonKind kind, EvaluationErrorKind? errorKind)
        {
            Kind = kind;
            ErrorKind = errorKind;
            set = true;
        }

        public static EvaluationReason FallthroughReason => new EvaluationReason(EvaluationReasonKind.Fallthrough, null);

        public static EvaluationReason ErrorReason(EvaluationErrorKind errorKind) => new EvaluationReason(EvaluationReasonKind.Error, errorKind);

        public override string ToString()
        {
            if (!set) return string.Empty;
            return Kind == EvaluationReasonKind.Error ? $"ERROR({ErrorKind})" : Kind.ToString().ToUpperInvariant();
        }
    }

    public readonly struct EvaluationDetail<T>
    {
        public EvaluationDetail(T value, int? variationIndex, EvaluationReason reason)
        {
            Value = value;
            VariationIndex = variationIndex;
            Reason = reason;
        }

        public T Value { get; }
        public int? VariationIndex { get; }
        public EvaluationReason Reason { get; }
        public bool IsDefaultValue => VariationIndex == null;
    }

    public class User
    {
        internal User(string key, bool anonymous, string country, IImmutableDictionary<string, LdValue> custom)
        {
            Key = key;
            Anonymous = anonymous;
            Country = country;
            Custom = custom;
        }

        public string Key { get; }
        public bool Anonymous { get; }
        public string Country { get; }
        public IImmutableDictionary<string, LdValue> Custom { get; }

        public static IUserBuilder Builder(string key) => new UserBuilder(key);
    }

    public interface IUserBuilder
    {
        IUserBuilder Anonymous(bool anonymous);
        IUserBuilderCanMakeAttributePrivate Country(string country);
        IUserBuilderCanMakeAttributePrivate Custom(string name, string value);
        User Build();
    }

    /// <summary>
    /// This interface is empty here. The real one adds AsPrivateAttribute() to mark the last
    /// attribute private, and this stub keeps no private attributes.
    /// </summary>
    public interface IUserBuilderCanMakeAttributePrivate : IUserBuilder
    {
    }

    class UserBuilder : IUserBuilderCanMakeAttributePrivate
    {
        readonly string key;
        bool anonymous;
        string country;
        readonly Dictionary<string, LdValue> custom = new Dictionary<string, LdValue>();

        public UserBuilder(string key) { this.key = key; }

        public IUserBuilder Anonymous(bool value) { anonymous = value; return this; }

        public IUserBuilderCanMakeAttributePrivate Country(string value) { country = value; return this; }

        public IUserBuilderCanMakeAttributePrivate Custom(string name, string value)
        {
            custom[name] = value == null ? LdValue.Null : LdValue.Of(new JValue(value));
            return this;
        }

        public User Build() => new User(key, anonymous, country, custom.ToImmutableDictionary());
    }
}
