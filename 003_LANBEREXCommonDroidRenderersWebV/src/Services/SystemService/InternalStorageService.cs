using System.IO;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.Common.Droid.Services.SystemService
{
    /// <summary>
    /// Files in the app's private files folder (Context.FilesDir); a file name is a path below it.
    /// </summary>
    public class InternalStorageService : IInternalStorageService
    {
        public async Task WriteASCIIAsync(string fileName, string data, FileWriteMode writeMode = FileWriteMode.REPLACE)
        {
            var path = GetResourceFilePath(fileName);
            if (writeMode == FileWriteMode.APPEND)
            {
                await File.AppendAllTextAsync(path, data, Encoding.ASCII);
            }
            else
            {
                await File.WriteAllTextAsync(path, data, Encoding.ASCII);
            }
        }

        public async Task<string> ReadASCIIAsync(string fileName)
        {
            var path = GetResourceFilePath(fileName);
            // A file never written reads as null.
            return File.Exists(path) ? await File.ReadAllTextAsync(path, Encoding.ASCII) : null;
        }

        public Task<bool> Delete(string fileName)
        {
            var path = GetResourceFilePath(fileName);
            if (!File.Exists(path))
            {
                return Task.FromResult(false);
            }
            File.Delete(path);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Writes the PDF to the app's cache folder, from where it is opened or shared.
        /// </summary>
        public string DownloadPdfFile(byte[] bytes, string Name)
        {
            var path = Path.Combine(Application.Context.CacheDir.AbsolutePath, Name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        public string GetResourceFilePath(string resourceFileName, string subfolder = null)
        {
            var folder = Path.Combine(Application.Context.FilesDir.AbsolutePath, subfolder ?? string.Empty);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, resourceFileName);
        }

        public string[] DebugListFiles(string subfolder = null)
        {
            var folder = Path.Combine(Application.Context.FilesDir.AbsolutePath, subfolder ?? string.Empty);
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }
    }
}
