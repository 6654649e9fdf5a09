using System.IO;
using System.Text;
using System.Threading;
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
        // Writes run one at a time: callers save without awaiting each other (the reminders'
        // settings), and two writes of one file at once leave it holding parts of both.
        static readonly SemaphoreSlim writing = new SemaphoreSlim(1, 1);

        public async Task WriteASCIIAsync(string fileName, string data, FileWriteMode writeMode = FileWriteMode.REPLACE)
        {
            var path = GetResourceFilePath(fileName);
            await writing.WaitAsync();
            try
            {
                if (writeMode == FileWriteMode.APPEND)
                {
                    await File.AppendAllTextAsync(path, data, Encoding.ASCII);
                }
                else
                {
                    await File.WriteAllTextAsync(path, data, Encoding.ASCII);
                }
            }
            finally
            {
                writing.Release();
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
