using Azure.Storage.Blobs;
using HIS.Cloud.Manager.Extensions;
using HIS.DBConnect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// The library registered as its caller does, against the services that services.sh starts,
/// with a fresh database and container named after the test.
/// </summary>
static class TestServices
{
    public static IConfiguration Configuration(string name, string? blobConnection = "UseDevelopmentStorage=true") =>
        new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["AzureBlobStorage:ConnectionString"] = blobConnection,
            ["AzureBlobStorage:LeadContainer"] = name,
            ["VoiceAi:BaseUrl"] = "http://127.0.0.1:5080"
        }).Build();

    public static void AddCloudManager(IServiceCollection services, IConfiguration configuration, string name) =>
        services.AddSingleton(configuration).AddLogging().AddCloudManager(
            options => options.UseNpgsql($"Host=127.0.0.1;Database={name};Username=postgres;Password=postgres"),
            configuration);

    public static async Task<ServiceProvider> StartAsync(string name, Action<IServiceCollection>? configure = null)
    {
        var services = new ServiceCollection();
        AddCloudManager(services, Configuration(name), name);
        configure?.Invoke(services);
        var provider = services.BuildServiceProvider();

        using var scope = provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<CloudDbContext>();
        await db.Database.EnsureDeletedAsync();
        await db.Database.EnsureCreatedAsync();

        var container = provider.GetRequiredService<BlobServiceClient>().GetBlobContainerClient(name);
        await container.DeleteIfExistsAsync();
        await container.CreateAsync();
        return provider;
    }

    public static async Task<T> WithDbAsync<T>(this IServiceProvider provider, Func<CloudDbContext, Task<T>> query)
    {
        using var scope = provider.CreateScope();
        return await query(scope.ServiceProvider.GetRequiredService<CloudDbContext>());
    }

    public static async Task RunAsync<TJob>(this IServiceProvider provider, Func<TJob, Task> job) where TJob : notnull
    {
        using var scope = provider.CreateScope();
        await job(scope.ServiceProvider.GetRequiredService<TJob>());
    }
}
