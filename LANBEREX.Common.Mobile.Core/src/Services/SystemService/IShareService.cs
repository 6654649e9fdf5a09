using System.Threading.Tasks;

namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
	/// <summary>
	/// Share Service to abstract out file sharing functionality and file storage
	/// </summary>
	public interface IShareService
	{
		/// <summary>
		/// Share a file that we got by parsing a bytes array 
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="filePath"></param>
		Task Share(string fileName, string filePath);
	}

}
