using System.Threading.Tasks;

namespace LANBEREX.Common.Mobile.Core.Services.SystemService
{
    /// <summary>
    /// File names are logical names and are mapped to a platform path by each implementation.
    /// </summary>
    public interface IInternalStorageService
    {
        /// <summary>
        /// Write the data to the file async.
        /// </summary>
        /// <param name="fileName">Logical name of the file to write. You can find this under assets/files/{fileName}</param>
        /// <param name="data">The string data to write to the file in ASCII format.</param>
        /// <param name="writeMode">How to write the file. Defaults to replace.</param>
        /// <returns></returns>
        Task WriteASCIIAsync(string fileName, string data, FileWriteMode writeMode = FileWriteMode.REPLACE);

        /// <summary>
        /// Read the requested file as an ASCII string async.
        /// </summary>
        /// <param name="fileName">Logical name of the file to write. You can find this under assets/files/{fileName}</param>
        /// <returns></returns>
        Task<string> ReadASCIIAsync(string fileName);

        /// <summary>
        /// Delete the file async.
        /// </summary>
        /// <param name="fileName">Logical name of the file to write. You can find this under assets/files/{fileName}</param>
        /// <returns>True if the file was deleted or False if it did not exist to be deleted.</returns>
        Task<bool> Delete(string fileName);

        /// <summary>
        /// Downloads the PDF file and return a path.
        /// </summary>
        /// <returns>The PDF file path. UWP always returns null since it sets the storage automatically to the device download file dir and does not require a path. </returns>
        /// <param name="bytes">Bytes.</param>
        /// <param name="Name">Name</param>
        string DownloadPdfFile(byte[] bytes, string Name);


        /// <summary>
        /// Gets the resource file path, which is cross-plattform
        /// Will return the mapped path to use by native platform implementation
        /// You can also supply a subfolder relative to localappdata/files to store things.
        /// Eg. 'images' will append 'localappdata/files' and '/images' to form a storable path.
        /// </summary>
        /// <param name="resourceFileName">Resource file name, 'myface.png'</param>
        /// <param name="subfolder">Sub folder to file storage to be stored in</param>
        /// <returns>'/localappdata/files/[subfolder] + resourceFileName</returns>
        string GetResourceFilePath(string resourceFileName, string subfolder = null);

        /// <summary>
        /// Debugs the list files.
        /// </summary>
        /// <returns>The list files.</returns>
        string[] DebugListFiles(string subfolder = null);

	    
    }
}
