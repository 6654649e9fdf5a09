using System;
using Couchbase.Lite.Query;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// This exists to server the 3.x transition from DocModel to DocBaseModel.
    /// Expressions using DocModel needed to be changed with this signature-preserving (where signature is 'alength')
    /// for some expressions to be portable to the new model.
    /// The 'AndDocTypeEqualTo' expression has been dropped since the 3.x queries use the base type model and previously-created
    /// queries using 'AndDocTypeEqualTo' won't be able to distinguish relevant results.
    /// REMEMBER (To developers): this needs to be treated/transitioned as a breaking change for after 3.x.
    /// </summary>
    public static class BdExpressionExtensions
    {
        /// <summary>
        /// Both sides are joined with And, so a document must match the existing expression and
        /// also fall in the inclusive time range.
        /// </summary>
        public static IExpression AndTimestampIsBetween(this IExpression expression, string timeStampPath, DateTimeOffset start, DateTimeOffset end)
        {
            return expression.And(
                BdExpression.TimestampIsBetween(timeStampPath, start, end));
        }
    }
}
