/*
 * Lets test classes marked [Collection("database")] share one SolneTecDatabase.
 */
using BusinessLayerTests;
using Xunit;

namespace DialogTests
{
    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<SolneTecDatabase>
    {
    }
}
