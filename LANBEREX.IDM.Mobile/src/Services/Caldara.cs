/*
 * Plain data classes that nest into one tree: RootObject holds buckets, each bucket holds
 * datasets, each dataset holds points, and each point holds values. Every list starts empty rather
 * than null, so a fresh object can be walked or appended to without checks.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services
{
    public class Point
    {
        /// <summary>
        /// Points are timed in nanoseconds while buckets use milliseconds; 1 ms equals 1,000,000
        /// ns, so convert before comparing the two.
        /// </summary>
        public long StartTimeNanos { get; set; }
        public long EndTimeNanos { get; set; }
        public string DataTypeName { get; set; }
        public string OriginDataSourceId { get; set; }
        public List<Value> Value { get; set; } = new List<Value>();

    }

    public class Value
    {
        public string IntVal { get; set; }
        public object MapVal { get; set; }
    }

    public class Dataset
    {
        public string DataSourceId { get; set; }
        public List<Point> Point { get; set; } = new List<Point>();

    }

    public class Bucket
    {
        public long StartTimeMillis { get; set; }
        public long EndTimeMillis { get; set; }
        public List<Dataset> Dataset { get; set; } = new List<Dataset>();
    }

    public class RootObject
    {
        public List<Bucket> Bucket { get; set; } = new List<Bucket>();
    }

}
