/*
 * Lists the configured lead container and downloads, as text, each blob modified after a given
 * time. It returns each blob's name, content and last-modified time together, so the caller can
 * log per file and track its own cut-off.
 */
using Azure.Storage.Blobs;
using HIS.Contract.Manager.Cloud;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace HIS.Cloud.Manager.Manager
{
    public class BlobLeadManager : IBlobLeadManager
    {
        private readonly BlobServiceClient _blobServiceClient;
        private readonly IConfiguration _config;
        private readonly ILogger<BlobLeadManager> _logger;

        public BlobLeadManager(
            BlobServiceClient blobServiceClient,
            IConfiguration config,
            ILogger<BlobLeadManager> logger)
        {
            _blobServiceClient = blobServiceClient;
            _config = config;
            _logger = logger;
        }

        /// <summary>
        /// With a null lastRun, every blob in the container is downloaded.
        /// </summary>
        public async Task<List<(string FileName, string JsonContent, DateTimeOffset? lastModified)>> FetchJsonsAsync(DateTime? lastRun)
        {
            var containerClient = _blobServiceClient.GetBlobContainerClient(_config["AzureBlobStorage:LeadContainer"]);
            var results = new List<(string, string, DateTimeOffset?)>();

            await foreach (var blobItem in containerClient.GetBlobsAsync())
            {
                // Uses `<=`, so a blob whose modified time equals lastRun is skipped as already
                // seen.
                if (lastRun.HasValue && blobItem.Properties.LastModified <= lastRun)
                    continue;

                var blobClient = containerClient.GetBlobClient(blobItem.Name);
                // Each blob is downloaded whole into memory, one at a time in listing order.
                var download = await blobClient.DownloadContentAsync();
                // BinaryData.ToString decodes the bytes as UTF-8.
                results.Add((blobItem.Name, download.Value.Content.ToString(), blobItem.Properties.LastModified));
            }

            return results;
        }

    }
}
