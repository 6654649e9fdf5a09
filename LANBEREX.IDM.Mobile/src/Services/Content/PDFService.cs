using LANBEREX.Common.Mobile.Core.Services.Factories;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using System;
using System.Net.Http;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    /// <summary>
    /// PDF service.
    /// </summary>
    public class PDFService : ServiceBase, IPDFService
    {
        /// <summary>
        /// The http client factory.
        /// </summary>
        private IHttpClientFactory httpClientFactory;

        /// <summary>
        /// The storage service.
        /// </summary>
        private IInternalStorageService storageService;

        /// <summary>
        /// The PDFFILENAME constant.
        /// </summary>
       private const string PDFFILENAME = "bd_foo.pdf";

        // The HTTP client.
        private HttpClient HttpClient { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="httpClientFactory">Injected instance of IHttpClientFactory.</param>
        /// <param name="storageService">Injected instance of IInternalStorageService.</param>
        /// <param name="errorHandler">Error handler.</param>
        public PDFService(IHttpClientFactory httpClientFactory, IInternalStorageService storageService, SystemService.IErrorHandler errorHandler) : base(errorHandler)
        {
            this.httpClientFactory = httpClientFactory;
            this.storageService = storageService;

            // The client is created once per service instance. If the factory is null, every
            // SaveDocument call fails and returns an empty string.
            HttpClient = httpClientFactory?.GetHttpClient();
        } 

        /// <summary>
        /// Gets a PDF file and saves it to the application cache folder.
        /// </summary>
        /// <param name="uri">The URI of the file to retrieve.</param>
        /// <returns>Returns the local file path.</returns>
        public string SaveDocument(string uri) {
            string localFilePath = string.Empty;

            try
            {
                // This blocks the calling thread on the download. The HTTP status is checked
                // before the bytes are saved.
                var response = HttpClient.GetAsync(uri).Result;
                response.EnsureSuccessStatusCode();
                var result = response.Content.ReadAsByteArrayAsync();
                // Every call writes to the same file name, so each new PDF replaces the previous
                // one.
                localFilePath = storageService.DownloadPdfFile(result.Result, PDFFILENAME);
            }
            catch (Exception exception)
            {
                LogError("[PDFService] Cannot save pdf document", exception);
            }

            // The result is an empty string on failure and never null.
            return localFilePath;
        }
    }
}
