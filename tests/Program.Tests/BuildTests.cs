using Xunit;

namespace Program.Tests
{
    public class BuildTests
    {
        [Fact]
        public void ClientAssemblyLoads()
        {
            Assert.NotNull(typeof(GameClient).Assembly);
        }
    }
}
