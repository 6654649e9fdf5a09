/*
 * Exposes a Task that completes when the implementer's asynchronous setup finishes.
 */
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.AsyncInitialization
{
    public interface IAsyncInitialization
    {
        Task Initialization { get; }
    }
}
