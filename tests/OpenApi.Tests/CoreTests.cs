using OpenApi;
using Xunit;

namespace OpenApi.Tests
{
    public class CoreTests
    {
        [Fact]
        public void Smoke()
        {
            Assert.Equal(true, "1".Convert<bool>());
        }
    }
}
