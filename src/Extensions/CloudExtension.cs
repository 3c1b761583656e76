/*
 * Registers the cloud module's services for dependency injection: the database services, one
 * shared blob client, scoped blob and lead-import managers, their repositories, and a typed HTTP
 * client for the voice agent manager.
 */
using Azure.Storage.Blobs;
using HIS.Cloud.Manager.Manager;
using HIS.Cloud.Manager.Manager.VoiceAiAgent;
using HIS.Cloud.Repo.Repository;
using HIS.Contract.Manager.Cloud;
using HIS.Contract.Repository.Cloud;
using HIS.DBConnect.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace HIS.Cloud.Manager.Extensions
{
    public static class CloudExtension
    {
        public static IServiceCollection AddCloudManager(
     this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction, IConfiguration configuration)
        {   
            // Register the database context
            services.AddDbConnectServices(optionsAction);

            // Register Manager  
            var connectionString = configuration["AzureBlobStorage:ConnectionString"]
                ?? throw new InvalidOperationException("AzureBlobStorage:ConnectionString not found.");

            // The connection string is checked before this line, so a missing key fails when
            // AddCloudManager runs rather than on first use; the one client instance is shared by
            // every scoped manager.
            services.AddSingleton(new BlobServiceClient(connectionString));      

            services.AddScoped<IBlobLeadManager, BlobLeadManager>();
            services.AddScoped<ILeadImportManager, LeadImportService>();      

            // Cloud Module
            services.AddScoped<ILeadRepository, LeadRepository>();
            services.AddScoped<IJobRepository, JobRepository>();

            // VoiceAi
            services.AddScoped<IVoiceAiAgentRepository, VoiceAiAgentRepository>();

            // A typed client: each VoiceAiAgentManager is built with an HttpClient from the
            // factory, and this delegate configures that client.
            services.AddHttpClient<IVoiceAiAgentManager, VoiceAiAgentManager>(client =>
            {
                // The relative path that VoiceAiAgentManager posts to resolves against this base
                // address.
                client.BaseAddress = new Uri(configuration["VoiceAi:BaseUrl"]);
            });

            return services;
        }

    }
}
