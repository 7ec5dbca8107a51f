using BusinessLayerTests;
using Xunit;

// The product's caches (Configuration, LicenseManager, RecofaTools' employees) belong to one database.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PermissionTests
{
    /// <summary>
    /// All tests share one database without a licence: the product's caches are filled once per process.
    /// </summary>
    [CollectionDefinition(Office.Database)]
    public class DatabaseCollection : ICollectionFixture<SolneTecDatabase>
    {
    }

    internal static class Office
    {
        public const string Database = "Database";
    }
}
