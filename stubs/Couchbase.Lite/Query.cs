// Stand-in for Couchbase Lite's query builder (namespace Couchbase.Lite.Query): queries over one
// database, their expressions evaluated on the stored documents, ordering, limit/offset, and live
// queries whose listeners get new results whenever a change alters them. Dates compare as dates,
// whether given by Expression.Date or stored as ISO 8601 strings. Not Couchbase's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Couchbase.Lite.Query
{
    public interface IExpression
    {
        IExpression EqualTo(IExpression expression);

        IExpression GreaterThan(IExpression expression);

        IExpression LessThan(IExpression expression);

        IExpression And(IExpression expression);

        IExpression In(params IExpression[] expressions);
    }

    public static class Expression
    {
        /// <summary>
        /// A property of the document body; a dotted path reaches into nested dictionaries.
        /// </summary>
        public static IExpression Property(string property) =>
            new QueryExpression(row => row.Get(property), property.Split('.').Last());

        public static IExpression String(string value) => new QueryExpression(row => value);

        public static IExpression Date(DateTimeOffset value) => new QueryExpression(row => value);

        public static IExpression Int(int value) => new QueryExpression(row => (long)value);
    }

    public static class Meta
    {
        public static IExpression ID => new QueryExpression(row => row.Document.Id, "id");

        public static IExpression RevisionID => new QueryExpression(row => row.Document.RevisionID, "revisionID");
    }

    public interface ISelectResult { }

    public static class SelectResult
    {
        public static ISelectResult Expression(IExpression expression) => new SelectItem((QueryExpression)expression);

        /// <summary>
        /// The whole document body, under the database's name.
        /// </summary>
        public static ISelectResult All() => new SelectItem(null);
    }

    public interface IDataSource { }

    public static class DataSource
    {
        public static IDataSource Database(Database database) => new DatabaseSource(database);
    }

    public interface IOrdering { }

    public interface IPropertyOrdering : IOrdering
    {
        IOrdering Ascending();

        IOrdering Descending();
    }

    public static class Ordering
    {
        public static IPropertyOrdering Property(string property) => new PropertyOrdering((QueryExpression)Expression.Property(property), true);
    }

    public interface IQuery : IDisposable
    {
        IResultSet Execute();

        /// <summary>
        /// Makes the query live: the listener gets the current results, then new ones after each change
        /// that alters them.
        /// </summary>
        ListenerToken AddChangeListener(EventHandler<QueryChangedEventArgs> handler);

        void RemoveChangeListener(ListenerToken token);
    }

    public interface ISelect : IQuery
    {
        IFrom From(IDataSource dataSource);
    }

    public interface IFrom : IQuery
    {
        IWhere Where(IExpression expression);
    }

    public interface IWhere : IQuery
    {
        IOrderBy OrderBy(params IOrdering[] orderings);

        ILimit Limit(IExpression limit, IExpression offset);
    }

    public interface IOrderBy : IQuery
    {
        ILimit Limit(IExpression limit, IExpression offset);
    }

    public interface ILimit : IQuery { }

    public static class QueryBuilder
    {
        public static ISelect Select(params ISelectResult[] results) => new Query(results.Cast<SelectItem>().ToArray());
    }

    public interface IResultSet : IEnumerable<Result>
    {
        List<Result> AllResults();
    }

    /// <summary>
    /// One row: each selected value under its column name.
    /// </summary>
    public sealed class Result
    {
        private readonly Dictionary<string, object> _values;

        internal Result(Dictionary<string, object> values)
        {
            _values = values;
        }

        public Dictionary<string, object> ToDictionary() => _values;
    }

    public sealed class QueryChangedEventArgs : EventArgs
    {
        internal QueryChangedEventArgs(IResultSet results, Exception error)
        {
            Results = results;
            Error = error;
        }

        public IResultSet Results { get; }

        public Exception Error { get; }
    }

    internal sealed class QueryExpression : IExpression
    {
        private readonly Func<QueryRow, object> _evaluate;

        internal QueryExpression(Func<QueryRow, object> evaluate, string columnName = null)
        {
            _evaluate = evaluate;
            ColumnName = columnName;
        }

        internal string ColumnName { get; }

        internal object Evaluate(QueryRow row) => _evaluate(row);

        public IExpression EqualTo(IExpression expression) => Compare(expression, c => c == 0);

        public IExpression GreaterThan(IExpression expression) => Compare(expression, c => c > 0);

        public IExpression LessThan(IExpression expression) => Compare(expression, c => c < 0);

        public IExpression And(IExpression expression) =>
            new QueryExpression(row => Evaluate(row) is true && ((QueryExpression)expression).Evaluate(row) is true);

        public IExpression In(params IExpression[] expressions) =>
            new QueryExpression(row =>
            {
                var value = Evaluate(row);
                return expressions.Any(e => Values.Compare(value, ((QueryExpression)e).Evaluate(row)) == 0);
            });

        private IExpression Compare(IExpression expression, Func<int, bool> test) =>
            new QueryExpression(row => Values.Compare(Evaluate(row), ((QueryExpression)expression).Evaluate(row)) is int c && test(c));
    }

    internal static class Values
    {
        private static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}", RegexOptions.Compiled);

        /// <summary>
        /// Null when either side is missing or the two can't be compared.
        /// </summary>
        internal static int? Compare(object a, object b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            if (AsDate(a) is DateTimeOffset dateA && AsDate(b) is DateTimeOffset dateB)
            {
                return dateA.CompareTo(dateB);
            }
            if (IsNumber(a) && IsNumber(b))
            {
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            }
            if (a is string textA && b is string textB)
            {
                return string.CompareOrdinal(textA, textB);
            }
            if (a is bool flagA && b is bool flagB)
            {
                return flagA.CompareTo(flagB);
            }
            return null;
        }

        /// <summary>
        /// Sort order: missing, booleans, numbers, strings, arrays, dictionaries.
        /// </summary>
        internal static int Order(object a, object b) => Compare(a, b) ?? Rank(a).CompareTo(Rank(b));

        private static int Rank(object value) =>
            value == null ? 0 : value is bool ? 1 : IsNumber(value) ? 2 : value is string ? 3 : value is IList ? 4 : 5;

        private static bool IsNumber(object value) => value is long || value is int || value is double || value is float || value is decimal;

        private static DateTimeOffset? AsDate(object value)
        {
            if (value is DateTimeOffset date)
            {
                return date;
            }
            return value is string text && IsoDate.IsMatch(text) &&
                   DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed)
                ? parsed
                : (DateTimeOffset?)null;
        }
    }

    internal sealed class QueryRow
    {
        internal QueryRow(StoredDocument document)
        {
            Document = document;
        }

        internal StoredDocument Document { get; }

        internal object Get(string path)
        {
            object value = Document.Body;
            foreach (var key in path.Split('.'))
            {
                if (!(value is IDictionary<string, object> dictionary) || !dictionary.TryGetValue(key, out value))
                {
                    return null;
                }
            }
            return value;
        }
    }

    internal sealed class SelectItem : ISelectResult
    {
        internal SelectItem(QueryExpression expression)
        {
            Expression = expression;
        }

        internal QueryExpression Expression { get; }
    }

    internal sealed class DatabaseSource : IDataSource
    {
        internal DatabaseSource(Database database)
        {
            Database = database;
        }

        internal Database Database { get; }
    }

    internal sealed class PropertyOrdering : IPropertyOrdering
    {
        internal PropertyOrdering(QueryExpression expression, bool ascending)
        {
            Expression = expression;
            IsAscending = ascending;
        }

        internal QueryExpression Expression { get; }

        internal bool IsAscending { get; }

        public IOrdering Ascending() => new PropertyOrdering(Expression, true);

        public IOrdering Descending() => new PropertyOrdering(Expression, false);
    }

    internal sealed class ResultSet : IResultSet
    {
        private readonly List<Result> _results;

        internal ResultSet(List<Result> results)
        {
            _results = results;
        }

        /// <summary>
        /// The same list comes back on every call, and the set can be enumerated any number of
        /// times; Couchbase Lite's result set can be enumerated only once.
        /// </summary>
        public List<Result> AllResults() => _results;

        public IEnumerator<Result> GetEnumerator() => _results.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal sealed class Query : ISelect, IFrom, IWhere, IOrderBy, ILimit
    {
        private readonly SelectItem[] _select;
        private readonly List<ListenerToken> _listeners = new List<ListenerToken>();
        private readonly object _refreshLock = new object();
        private Database _database;
        private QueryExpression _where;
        private PropertyOrdering[] _orderings = new PropertyOrdering[0];
        private QueryExpression _limit;
        private QueryExpression _offset;
        private string _lastResults;

        internal Query(SelectItem[] select)
        {
            _select = select;
        }

        public IFrom From(IDataSource dataSource)
        {
            _database = ((DatabaseSource)dataSource).Database;
            return this;
        }

        public IWhere Where(IExpression expression)
        {
            _where = (QueryExpression)expression;
            return this;
        }

        public IOrderBy OrderBy(params IOrdering[] orderings)
        {
            _orderings = orderings.Cast<PropertyOrdering>().ToArray();
            return this;
        }

        public ILimit Limit(IExpression limit, IExpression offset)
        {
            _limit = (QueryExpression)limit;
            _offset = (QueryExpression)offset;
            return this;
        }

        public IResultSet Execute()
        {
            IEnumerable<QueryRow> rows = _database.Snapshot()
                .Where(d => !d.Deleted)
                .Select(d => new QueryRow(d))
                .Where(row => _where == null || _where.Evaluate(row) is true)
                .OrderBy(row => row, Comparer<QueryRow>.Create(CompareRows));
            if (_offset != null)
            {
                rows = rows.Skip(Convert.ToInt32(_offset.Evaluate(null)));
            }
            if (_limit != null)
            {
                rows = rows.Take(Convert.ToInt32(_limit.Evaluate(null)));
            }
            return new ResultSet(rows.Select(ToResult).ToList());
        }

        private int CompareRows(QueryRow x, QueryRow y)
        {
            foreach (var ordering in _orderings)
            {
                var c = Values.Order(ordering.Expression.Evaluate(x), ordering.Expression.Evaluate(y));
                if (c != 0)
                {
                    return ordering.IsAscending ? c : -c;
                }
            }
            return 0;
        }

        private Result ToResult(QueryRow row)
        {
            var values = new Dictionary<string, object>();
            foreach (var item in _select)
            {
                if (item.Expression == null)
                {
                    values[_database.Name] = Json.Copy(row.Document.Body);
                }
                else
                {
                    values[item.Expression.ColumnName ?? $"${values.Count + 1}"] = item.Expression.Evaluate(row);
                }
            }
            return new Result(values);
        }

        public ListenerToken AddChangeListener(EventHandler<QueryChangedEventArgs> handler)
        {
            var token = new ListenerToken(handler);
            lock (_listeners)
            {
                _listeners.Add(token);
                if (_listeners.Count == 1)
                {
                    _database.Changed += OnDatabaseChanged;
                }
                _lastResults = null;
            }
            Task.Run(Refresh);
            return token;
        }

        public void RemoveChangeListener(ListenerToken token)
        {
            lock (_listeners)
            {
                if (_listeners.Remove(token) && _listeners.Count == 0)
                {
                    _database.Changed -= OnDatabaseChanged;
                }
            }
        }

        public void Dispose()
        {
            lock (_listeners)
            {
                if (_listeners.Count > 0)
                {
                    _database.Changed -= OnDatabaseChanged;
                }
                _listeners.Clear();
            }
        }

        private void OnDatabaseChanged(IReadOnlyList<string> ids) => Task.Run(Refresh);

        private void Refresh()
        {
            lock (_refreshLock)
            {
                List<ListenerToken> listeners;
                lock (_listeners)
                {
                    listeners = _listeners.ToList();
                }
                if (listeners.Count == 0)
                {
                    return;
                }

                QueryChangedEventArgs args;
                try
                {
                    var results = Execute();
                    var text = JsonConvert.SerializeObject(results.Select(r => r.ToDictionary()));
                    if (text == _lastResults)
                    {
                        return;
                    }
                    _lastResults = text;
                    args = new QueryChangedEventArgs(results, null);
                }
                catch (Exception ex)
                {
                    args = new QueryChangedEventArgs(null, ex);
                }

                foreach (var listener in listeners)
                {
                    ((EventHandler<QueryChangedEventArgs>)listener.Handler)(this, args);
                }
            }
        }
    }
}
