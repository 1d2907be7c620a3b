/*
 * Points the master database context at master.db and installs a caching adapter as the global
 * MasterDataContext. Any config code that reads master data needs this done first.
 */
using PrincessStudioDefinition.Models.Db;
using DearImGuiInjection;

namespace PrincessStudioDefinition.Controllers
{
    public class AssetController
    {
        private static readonly string _connectionString = $"data source={Path.Combine(DearImGuiInjection.DearImGuiInjection.AssetsFolderPath, "master.db")}";
        public static void StaticInitialize()
        {
            masterContext.SetConnectionString(_connectionString);
            masterContextCache.Instance = new masterContext();
            MasterDataContext.Instance = new masterContextCache(); // use cache adapter for database access
        }
    }
}
