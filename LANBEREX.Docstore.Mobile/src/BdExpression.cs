using System;
using System.Collections.Generic;
using Couchbase.Lite.Query;

namespace LANBEREX.Docstore.Mobile
{
    /// <summary>
    /// Builders for manual queries; each returns an expression to combine with And or pass to
    /// Where.
    /// </summary>
    public static class BdExpression
    {
        /// <summary>
        /// Deprecating with 3.x Doc model support, as the implementations are not supported without doc type
        /// NOTE: THIS IS *NOT* TO BE USED IN DOCSTORE REPOSITORIES (This affects users of docstore manually performing queries) 
        /// SEE DocBaseRepo.DocTypeEqualToExpression
        /// </summary>

        public static IExpression DocTypeEqualTo<T>() where T : DocBaseModel =>
           Couchbase.Lite.Query.Expression
                .Property("docType")
                .EqualTo(
                    Couchbase.Lite.Query.Expression.String(DocBaseModel.CreateDocType(typeof(T))));

        /// <summary>
        /// NOTE: THIS IS *NOT* TO BE USED IN DOCSTORE REPOSITORIES (This affects users of docstore manually performing queries) 
        /// SEE DocBaseRepo.TimestampIsBetweenExpression
        /// </summary>
        public static IExpression TimestampIsBetween(string timeStampPath, DateTimeOffset start, DateTimeOffset end)
        {
            /// ***NOTE***
            /// Nested Couchbase (and SQLite) comparison date operators work with strictly greater/less/equals *don't use greater or equal!*
            /// https://docs.couchbase.com/couchbase-lite/current/csharp/db-query-builder.html#has-a-value-greater-than
            
            var between_start = start > DateTimeOffset.MinValue ? start.Subtract(TimeSpan.FromTicks(1)) : DateTimeOffset.MinValue;
            // The bounds are widened by one tick because the comparisons are strict, which makes
            // the range inclusive at both ends; the Min and Max values are kept as they are so the
            // one-tick shift cannot overflow.
            var between_end = end < DateTimeOffset.MaxValue ? end.Add(TimeSpan.FromTicks(1)) : DateTimeOffset.MaxValue;

            // Both sides compare the same property, so documents where it is missing or not a date
            // never match.
            return Couchbase.Lite.Query.Expression.Property(timeStampPath)
                .GreaterThan(Couchbase.Lite.Query.Expression.Date(between_start))
                .And(Couchbase.Lite.Query.Expression.Property(timeStampPath)
                .LessThan(Couchbase.Lite.Query.Expression.Date(between_end)));
        }

        /// <summary>
        /// Arbitrary equality comparison
        /// ie: query.Where(BdExpression.PropertyEqualTo("requestCategory", "settings"))
        /// SEE DocBaseRepo.PropertyEqualToExpression
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="expectedValue"></param>
        /// <returns></returns>
        public static IExpression PropertyEqualTo(string propertyName, string expectedValue) =>
           Couchbase.Lite.Query.Expression
                .Property(propertyName)
                .EqualTo(
                    Couchbase.Lite.Query.Expression.String(expectedValue));

        /// <summary>
        /// Is the document id equal to the supplied id?
        /// </summary>
        public static IExpression DocIdEquals(string id) =>
           Couchbase.Lite.Query.Expression
                .Property("_id")
                .EqualTo(
                    Couchbase.Lite.Query.Expression.String(id));

        /// <summary>
        /// Are the ids contained in the supplied array?
        /// Can be paired with a Pagination object for performance.
        /// SEE DocBaseRepo.DocIdContainedInExpression
        /// </summary>
        public static IExpression DocIdContainedIn(string[] idArray) =>
           PropertyIsIn("_id", idArray);

        /// <summary>
        /// Is the given property's value contained in the supplied array?
        /// </summary>
        public static IExpression PropertyIsIn(string propertyName, string[] inArray) =>
           Couchbase.Lite.Query.Expression
               .Property(propertyName)
               .In(ToExpressionArray(inArray));

        /// <summary>
        /// Each string becomes a string literal expression in the same order; an empty list gives
        /// an empty array, and a null list throws on Count.
        /// </summary>
        public static IExpression[] ToExpressionArray(IList<string> array)
        {
            var count = array.Count;
            var exprArray = new IExpression[count];

            for (int index = 0; index < count; index++)
            {
                exprArray[index] = Couchbase.Lite.Query.Expression.String(array[index]);
            }
            return exprArray;
        }
    }
}
