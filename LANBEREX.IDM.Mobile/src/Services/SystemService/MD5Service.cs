using System;
using System.Linq;
using System.Reflection;
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.IDM.Mobile.Services.SystemService
{
    /// <summary>
    /// Lists the modules of the loaded assemblies, which the About page shows with their version
    /// ids in verbose mode.
    /// </summary>
    public class MD5Service : IMD5Service
    {
        public Module[] GetAssemblyModules()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetModules())
                .ToArray();
        }
    }
}
