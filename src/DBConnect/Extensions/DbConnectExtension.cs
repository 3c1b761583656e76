using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace HIS.DBConnect.Extensions
{
    public static class DbConnectExtension
    {
        public static IServiceCollection AddDbConnectServices(
            this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
        {
            services.AddDbContext<CloudDbContext>(optionsAction);
            return services;
        }
    }
}
