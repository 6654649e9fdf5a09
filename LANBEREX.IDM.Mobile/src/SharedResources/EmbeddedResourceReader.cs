/*
 * Reads files embedded as manifest resources and returns them as text, bytes or a rewound
 * in-memory stream. All three readers find resources in this class's own assembly through one
 * private suffix lookup. Only the text reader can instead target another loaded assembly by its
 * simple name, and that path needs the exact full resource name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LANBEREX.IDM.Mobile.SharedResources
{
	public static class EmbeddedResourceReader
	{
		public static string Read (string resourceName, string assemblyName = null)
		{
			if (assemblyName != null) {
				// More than one loaded assembly with this simple name makes SingleOrDefault throw.
				using (Stream assemblyStream = AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault( assemblys => assemblys.GetName().Name == assemblyName).GetManifestResourceStream (resourceName)) {
					using (StreamReader sr = new StreamReader (assemblyStream)) {
						return sr.ReadToEnd ();					
					}
				}
			}
			using (Stream stream = GetManifestResourceStream (resourceName)) {
				using (StreamReader sr = new StreamReader (stream)) {
					return sr.ReadToEnd ();
				}
			}
		}

		public static byte[] ReadBytes (string resourceName)
		{				
			using (Stream stream = GetManifestResourceStream (resourceName)) {
				using (var ms = new MemoryStream()) {
					stream.CopyTo(ms);
					return ms.ToArray();
				}
			}
		}

		public static Stream ReadStream(string resourceName)
		{
			using (Stream stream = GetManifestResourceStream(resourceName))
			{
				// The caller owns the returned copy, while the resource stream is closed here.
				MemoryStream ms = new MemoryStream();
				stream.CopyTo(ms);
				ms.Position = 0;
				return ms;
			}
		}

        private static Stream GetManifestResourceStream(string resourceName)
        {
            Assembly assembly = typeof(EmbeddedResourceReader).GetTypeInfo().Assembly;
            // Suffix matching ignores case, so "data.json" finds "Some.Namespace.Data.json"; if
            // several names match, the first listed wins.
            IEnumerable<string> resourceNames = assembly.GetManifestResourceNames().Where(name => name.EndsWith(resourceName, StringComparison.CurrentCultureIgnoreCase));
            if (!resourceNames.Any())
            {
                throw new FileNotFoundException("Could not find manifest resource") { Data = { {"ResourceName", resourceName} } };
            }

            return assembly.GetManifestResourceStream(resourceNames.First());
        }
    }
}
