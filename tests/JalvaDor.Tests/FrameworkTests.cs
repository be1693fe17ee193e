using System.Threading.Tasks;
using JalvaDor.Framework.Threading;
using Xunit;

namespace JalvaDor.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void RunSyncReturnsTheResultOfAnAsyncFunction()
        {
            Assert.Equal(42, AsyncBridge.RunSync(async () => { await Task.Yield(); return 42; }));
        }
    }
}
