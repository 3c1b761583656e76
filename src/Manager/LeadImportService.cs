using HIS.Contract.Manager.Cloud;
using HIS.Contract.Repository.Cloud;
using HIS.Cloud.Repo.Repository;
using HIS.DBConnect.Entities.CRMModule;
using HIS.DBConnect.Entities.ExternalDataModule;
using HIS.Models.Common;
using HIS.Models.Dtos.Cloud;
using HIS.Models.Enumerations.CRMEnums;
using HIS.Models.Enumerations.LeadEnums;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace HIS.Cloud.Manager.Manager
{
    public class LeadImportService : ILeadImportManager
    {
        private readonly IBlobLeadManager _blobService;
        private readonly ILeadRepository _repository;
        private readonly ILogger<LeadImportService> _logger;
        private readonly IJobRepository _jobRepo;


        public LeadImportService(
      IBlobLeadManager blobService,
      ILeadRepository repository,
      ILogger<LeadImportService> logger,
      IJobRepository jobRepo)
        {
            _blobService = blobService;
            _repository = repository;
            _logger = logger;
            _jobRepo = jobRepo;

        }

        /// <summary>
        /// Runs in this order: fetch new blobs, parse them, drop repeated numbers within the batch,
        /// skip numbers already stored, insert the leads, write one log per file, then save the run
        /// time, taken before the listing.
        /// </summary>
        public async Task SyncDataAsync()
        {
            // Fetch Json's from Azure Blob Container
            var lastRun = await _jobRepo.GetLastRunTimeAsync();
            var runStart = DateTime.UtcNow;
          
            var blobs = await _blobService.FetchJsonsAsync(lastRun);

            if (!blobs.Any())
            {
                _logger.LogWarning("No new blob files found.");
                return;
            }

            var allLeads = new List<(BlobLeadDTO dto, string FileName, string JsonString)>();
            var fileLogs = new List<BlobFileLogs>();

          

            var leadStatusId = await _repository.GetLeadStatusIdAsync();
            var leadSourceId = await _repository.GetLeadSourceIdSocialMediaAsync();

            //  Parse JSON + Track Files
            foreach (var blob in blobs)
            {
                try
                {
                    // A file name already recorded is logged as Duplicate and not parsed again.
                    // This covers a blob that was rewritten after an earlier run.
                    if (await _jobRepo.IsFileAlreadyProcessedAsync(blob.FileName))
                    {
                        fileLogs.Add(new BlobFileLogs
                        {
                            FileName = blob.FileName,                         
                            Status = "Duplicate"
                        });
                        continue;
                    }


                    var dto = JsonSerializer.Deserialize<BlobLeadDTO>(
                        blob.JsonContent,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    // JSON "null" deserializes to null without throwing, so such a file gets no
                    // log entry at all.
                    if (dto != null)
                    {
                        // Normalised once here, so de-duplication and the stored check compare
                        // numbers in the same form as the saved Phone.
                        dto.MobileNumber = NormalizePhoneNumber(dto.MobileNumber);
                        allLeads.Add((dto, blob.FileName, blob.JsonContent));
                    }
                }
                catch (Exception ex)
                {
                    //  JSON FAIL ALSO LOGGED
                    fileLogs.Add(new BlobFileLogs
                    {
                        FileName = blob.FileName,                  
                        Status = "Failed",
                        Message = ex.Message,
                        JsonData = blob.JsonContent
                       
                    });

                    _logger.LogError(ex, "JSON parsing failed");
                }
            }
           


            // When every file was a duplicate or failed, the logs are saved and the run time moved,
            // so the same blobs are not fetched again on the next run.
            if (!allLeads.Any())
            {
                if (fileLogs.Any())
                    await _jobRepo.InsertFileLogsAsync(fileLogs);
                await _jobRepo.UpdateLastRunTimeAsync(runStart);
                return;
            }

            //  Remove duplicates inside batch (by MobileNumber)
            var uniqueLeads = allLeads
                .GroupBy(x => x.dto.MobileNumber)
                .Select(g => g.First())
                .ToList();

            // Find existing mobiles from DB
            var mobileList = uniqueLeads.Select(x => x.dto.MobileNumber).ToList();
            // These numbers were normalised at parsing, the same form in which Phone is saved.
            var existingMobiles = await _repository.GetExistingMobilesAsync(mobileList);

            var existingSet = new HashSet<string>(existingMobiles);

            //  Prepare new leads (skip existing)
            var leadsToInsert = uniqueLeads
                .Where(x => !existingSet.Contains(x.dto.MobileNumber))
                .Select(x => MapToEntity(x.dto, leadStatusId, leadSourceId))
                .ToList();

            // Insert leads
            if (leadsToInsert.Any())
            {
                await _repository.InsertLeadsAsync(leadsToInsert);
            }

            //  Create logs for ALL files (including duplicates)
            var logs = allLeads.Select(item => new BlobFileLogs
            {              
                FileName = item.FileName,
                Status = existingSet.Contains(item.dto.MobileNumber) || !uniqueLeads.Contains(item) ? "Duplicate" : "Success",
                JsonData = item.JsonString            
            }).ToList();
            logs.AddRange(fileLogs);

            //  Insert logs
            if (logs.Any())
            {
                await _jobRepo.InsertFileLogsAsync(logs);
            }
            // The time taken before the listing, so a blob written during the run is fetched next
            // time, unless it falls in the whole second in which the run began (blob times keep
            // whole seconds).
            await _jobRepo.UpdateLastRunTimeAsync(runStart);

            _logger.LogInformation("Sync completed.");
        }

        //  MAPPING
        private static Lead MapToEntity(
            BlobLeadDTO dto,
            Guid? LeadStatusId,
            Guid? LeadSourceId)
        {
            return new Lead
            {
                Id = Guid.NewGuid(),

                // Defaults for missing values
                FirstName = (dto.Name ?? "Unknown").Trim(),
                LastName = "",
                Phone = NormalizePhoneNumber(dto.MobileNumber),

                // Platform + Department as Description
                Description = $"Platform: {dto.Platform} | Department: {dto.Department}",

                // Default field values
                 LeadType = LeadTypeEnum.Lead.ToString(),
                LifecycleStage = LifecycleStageEnum.Subscriber.ToString(),
                LeadScore = 0,
                IsConverted = false,
                IsActive = true,
                IsDelete = false,
                CreatedOn = DateTime.UtcNow,
                TenantId = AppConstants.TenantId,
                EntityId = AppConstants.EntityId,
                CreatedBy = AppConstants.DefaultUserId, 
               
                // Assign default owner
                OwnerId = AppConstants.DefaultUserId, 
                
                // FK references
                LeadStatusId = LeadStatusId,
                LeadSourceId = LeadSourceId,

                Service=dto.Service,
                Campaign= dto.CampaignName
            };
        }
        /// <summary>
        /// Always returns +966 plus the national number when it recognises the shape. For example,
        /// "050-123 4567" becomes "+966501234567" and "501234567" becomes the same. Null or blank
        /// input is returned unchanged.
        /// </summary>
        private static string NormalizePhoneNumber(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
                return phone;

            // 1. Convert Arabic numerals to English + remove spacing/dashes
            phone = phone
                .Replace('٠', '0').Replace('١', '1').Replace('٢', '2')
                .Replace('٣', '3').Replace('٤', '4').Replace('٥', '5')
                .Replace('٦', '6').Replace('٧', '7').Replace('٨', '8')
                .Replace('٩', '9')
                .Replace(" ", "").Replace("-", "")
                .Replace(".", ""); // extra safety

            // 2. Handle numbers that already carry the country prefix
            if (phone.StartsWith("+966"))
                return phone;

            // "00966501234567" becomes "+966501234567" because Substring(2) drops the "00".
            if (phone.StartsWith("00966"))
                return "+" + phone.Substring(2);

            // The length of 12 means "966" plus nine digits, so a shorter number that happens to
            // start with 966 is not treated as prefixed.
            if (phone.StartsWith("966") && phone.Length == 12)
                return "+" + phone;

            // 3. Handle KSA numbers starting with 05x
            if (phone.StartsWith("0") && phone.Length == 10)
                return "+966" + phone.Substring(1);

            // 4. If 9 digits without leading 0
            if (phone.Length == 9)
                return "+966" + phone;

            // Otherwise return as is
            return phone;
        }

    }
}
