using Azure.Storage.Blobs;
using HIS.Cloud.Manager.Manager;
using HIS.Contract.Manager.Cloud;
using HIS.DBConnect.Entities.CRMModule;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

public class LeadImportTests
{
    [Fact]
    public async Task SyncDataAsync_ImportsNewFilesOnceWithNormalisedPhones()
    {
        const string name = "leadimporttest";
        await using var provider = await TestServices.StartAsync(name);
        var container = provider.GetRequiredService<BlobServiceClient>().GetBlobContainerClient(name);
        await provider.WithDbAsync(db =>
        {
            db.Lead.Add(new Lead { Id = Guid.NewGuid(), FirstName = "Stored", Phone = "+966544444444", CreatedOn = DateTime.UtcNow });
            return db.SaveChangesAsync();
        });
        var files = new Dictionary<string, string>
        {
            ["a1.json"] = """{"name": " Sara ", "mobileNumber": "050-123 4567", "platform": "Instagram", "department": "Dental"}""",
            ["a2.json"] = """{"name": "Sara again", "mobileNumber": "+966501234567"}""",
            ["arabic.json"] = """{"name": "Omar", "mobileNumber": "٠٥٥٥٥٥٥٥٥٥"}""",
            ["broken.json"] = "not json",
            ["intl00.json"] = """{"name": "Ali", "mobileNumber": "00966511111111"}""",
            ["intl966.json"] = """{"name": "Huda", "mobileNumber": "966522222222"}""",
            ["nine.json"] = """{"name": "Noor", "mobileNumber": "533333333"}""",
            ["noname.json"] = """{"mobileNumber": "0566666666"}""",
            ["stored.json"] = """{"name": "Stored again", "mobileNumber": "0544444444"}"""
        };
        foreach (var (file, text) in files)
            await container.GetBlobClient(file).UploadAsync(BinaryData.FromString(text));

        await provider.RunAsync<ILeadImportManager>(job => job.SyncDataAsync());

        var leads = await provider.WithDbAsync(db => db.Lead.Where(l => l.FirstName != "Stored").ToListAsync());
        Assert.Equal(
            new[] { "+966501234567", "+966511111111", "+966522222222", "+966533333333", "+966555555555", "+966566666666" },
            leads.Select(l => l.Phone).Order());
        Assert.Equal("Sara", leads.Single(l => l.Phone == "+966501234567").FirstName);
        Assert.Equal("Unknown", leads.Single(l => l.Phone == "+966566666666").FirstName);
        var statusId = await provider.WithDbAsync(db => db.LeadStatus.Where(s => s.Name == "New").Select(s => s.Id).SingleAsync());
        var sourceId = await provider.WithDbAsync(db => db.LeadSource.Where(s => s.Name == "Social Media").Select(s => s.Id).SingleAsync());
        Assert.All(leads, l => Assert.True(l.LeadStatusId == statusId && l.LeadSourceId == sourceId && l.IsActive));

        var logs = await provider.WithDbAsync(db => db.BlobFileLogs.ToDictionaryAsync(l => l.FileName, l => l.Status));
        Assert.Equal(files.Keys.Order(), logs.Keys.Order());
        Assert.Equal("Failed", logs["broken.json"]);
        Assert.Equal("Duplicate", logs["stored.json"]);
        Assert.Equal("Duplicate", logs["a2.json"]);
        Assert.All(logs.Where(l => l.Key is not ("broken.json" or "stored.json" or "a2.json")), l => Assert.Equal("Success", l.Value));
        var lastRun = await provider.WithDbAsync(db => db.GetRunTimeAsync("LeadImport"));
        Assert.NotNull(lastRun);

        // A run with no new file changes nothing.
        await provider.RunAsync<ILeadImportManager>(job => job.SyncDataAsync());
        Assert.Equal(7, await provider.WithDbAsync(db => db.Lead.CountAsync()));
        Assert.Equal(files.Count, await provider.WithDbAsync(db => db.BlobFileLogs.CountAsync()));
        Assert.Equal(lastRun, await provider.WithDbAsync(db => db.GetRunTimeAsync("LeadImport")));

        // Azurite keeps LastModified in whole seconds: rewrite only once a second has passed.
        await Task.Delay(1100);
        await container.GetBlobClient("a1.json").UploadAsync(BinaryData.FromString(files["a1.json"]), overwrite: true);
        await provider.RunAsync<ILeadImportManager>(job => job.SyncDataAsync());
        Assert.Equal(7, await provider.WithDbAsync(db => db.Lead.CountAsync()));
        Assert.Equal(new[] { "Duplicate", "Success" },
            await provider.WithDbAsync(db => db.BlobFileLogs.Where(l => l.FileName == "a1.json").Select(l => l.Status).OrderBy(s => s).ToListAsync()));
    }

    /// <summary>The real fetch, then, once a second has passed, one more file uploaded.</summary>
    class UploadAfterListing(BlobLeadManager blobs, BlobContainerClient container) : IBlobLeadManager
    {
        public async Task<List<(string FileName, string JsonContent, DateTimeOffset? lastModified)>> FetchJsonsAsync(DateTime? lastRun)
        {
            var results = await blobs.FetchJsonsAsync(lastRun);
            if (results.Any(r => r.FileName == "first.json"))
            {
                await Task.Delay(1100);
                await container.GetBlobClient("late.json").UploadAsync(BinaryData.FromString("""{"mobileNumber": "0577777777"}"""));
            }
            return results;
        }
    }

    [Fact]
    public async Task SyncDataAsync_FetchesFileUploadedDuringTheRunNextTime()
    {
        const string name = "leadimportlate";
        await using var provider = await TestServices.StartAsync(name, services => services.AddScoped<IBlobLeadManager>(sp =>
            new UploadAfterListing(ActivatorUtilities.CreateInstance<BlobLeadManager>(sp), sp.GetRequiredService<BlobServiceClient>().GetBlobContainerClient(name))));
        await provider.GetRequiredService<BlobServiceClient>().GetBlobContainerClient(name)
            .GetBlobClient("first.json").UploadAsync(BinaryData.FromString("""{"mobileNumber": "0566666666"}"""));

        await provider.RunAsync<ILeadImportManager>(job => job.SyncDataAsync());
        await provider.RunAsync<ILeadImportManager>(job => job.SyncDataAsync());

        Assert.Equal(new[] { "+966566666666", "+966577777777" }, await provider.WithDbAsync(db => db.Lead.Select(l => l.Phone).OrderBy(p => p).ToListAsync()));
    }

    [Fact]
    public void AddCloudManager_WithoutBlobConnectionString_Throws()
    {
        var configuration = TestServices.Configuration("noblob", blobConnection: null);
        Assert.Throws<InvalidOperationException>(() => TestServices.AddCloudManager(new ServiceCollection(), configuration, "noblob"));
    }
}
