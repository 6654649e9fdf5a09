using System.Reflection;

namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
	/// <summary>
	/// Service to handle Android and iOS Encryption calls and platform specific assembly modulees MD5 hashing.
	/// </summary>
	public interface IMD5Service
	{
		/// <summary>
		/// Gets the assembly modules.
		/// </summary>
		/// <returns>The assembly modules.</returns>
		Module[] GetAssemblyModules();
	}
}
