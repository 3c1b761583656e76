// The library's caller: registers it, uploads the lead files named on the command line, then runs
// the lead import and the voice AI calls once.
using Azure.Storage.Blobs;
using HIS.Cloud.Manager.Extensions;
using HIS.Contract.Manager.Cloud;
using HIS.DBConnect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

var configuration = new ConfigurationBuilder()
    .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
    .Build();

var services = new ServiceCollection()
    .AddSingleton<IConfiguration>(configuration)
    .AddLogging(logging => logging.AddConfiguration(configuration.GetSection("Logging")).AddConsole());
services.AddCloudManager(options => options.UseNpgsql(configuration.GetConnectionString("Default")), configuration);

await using var provider = services.BuildServiceProvider();
using var scope = provider.CreateScope();

await scope.ServiceProvider.GetRequiredService<CloudDbContext>().Database.EnsureCreatedAsync();

var container = provider.GetRequiredService<BlobServiceClient>()
    .GetBlobContainerClient(configuration["AzureBlobStorage:LeadContainer"]);
await container.CreateIfNotExistsAsync();
foreach (var file in args)
    await container.GetBlobClient(Path.GetFileName(file)).UploadAsync(file, overwrite: true);

await scope.ServiceProvider.GetRequiredService<ILeadImportManager>().SyncDataAsync();
await scope.ServiceProvider.GetRequiredService<IVoiceAiAgentManager>().ProcessPendingCallsAsync();
