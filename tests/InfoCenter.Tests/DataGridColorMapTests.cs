using Xunit;

namespace InfoCenter.Tests
{
    public class BuildTests
    {
        [Fact]
        public void AssembliesLoad()
        {
            Assert.NotNull(typeof(infraOMA.DataGridColorMap).Assembly);
        }
    }
}
