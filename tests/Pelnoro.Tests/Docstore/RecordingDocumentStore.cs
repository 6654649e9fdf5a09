using System.Collections.Generic;
using System.Reflection;
using LANBEREX.Docstore;

namespace Pelnoro.Tests.Docstore
{
    /// <summary>
    /// An IDocumentStore that records what is saved through SaveAsync and answers true; any other
    /// call fails the test.
    /// </summary>
    public class RecordingDocumentStore : DispatchProxy
    {
        private readonly List<DocBaseModel> _saved = new List<DocBaseModel>();

        public static IDocumentStore Create() => Create<IDocumentStore, RecordingDocumentStore>();

        public static List<DocBaseModel> Saved(IDocumentStore store) => ((RecordingDocumentStore)(object)store)._saved;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Xunit.Assert.Equal(nameof(IDocumentStore.SaveAsync), targetMethod.Name);
            _saved.Add((DocBaseModel)args[0]);
            return System.Threading.Tasks.Task.FromResult(true);
        }
    }
}
