using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Pelnoro.Tests.IDM.ViewModels
{
    /// <summary>
    /// A device-side service of the test phone: each call is recorded and answered by the handler
    /// named after the method, else by the return type's empty value (a finished task for Task).
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        public readonly List<(string Name, object[] Args, Type[] TypeArgs)> Calls = new List<(string, object[], Type[])>();

        public readonly Dictionary<string, Func<object[], object>> Handlers = new Dictionary<string, Func<object[], object>>();

        public static Fake<T> Create(out T service)
        {
            service = Create<T, Fake<T>>();
            return (Fake<T>)(object)service;
        }

        /// <summary>The calls so far with this name; the app makes them from its own threads.</summary>
        public List<object[]> CallsTo(string name)
        {
            lock (Calls)
            {
                return Calls.Where(c => c.Name == name).Select(c => c.Args).ToList();
            }
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            lock (Calls)
            {
                Calls.Add((method.Name, args, method.IsGenericMethod ? method.GetGenericArguments() : Type.EmptyTypes));
            }

            if (Handlers.TryGetValue(method.Name, out var handler))
            {
                return handler(args);
            }

            var type = method.ReturnType;
            if (type == typeof(void))
            {
                return null;
            }

            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result)
                    .Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
