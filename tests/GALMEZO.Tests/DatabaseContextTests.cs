using System;
using System.Threading.Tasks;
using GALMEZO.Database;
using Xunit;

namespace GALMEZO.Tests
{
    // The database's transaction lock, with actions that leave the context alone: its model does not load under Mono.
    public class DatabaseContextTests
    {
        [Fact]
        public async Task ActionAfterOneThatThrowsStillRuns()
        {
            await Assert.ThrowsAsync<InvalidOperationException>(() => DatabaseContext.BeginTransactionAsyc<int>(db => throw new InvalidOperationException()));
            var next = DatabaseContext.BeginTransactionAsyc(db => 1);
            // The 10 s race turns a transaction lock that stayed held after the failed action into
            // a failed assertion instead of a hung test.
            Assert.Same(next, await Task.WhenAny(next, Task.Delay(10000)));
            Assert.Equal(1, await next);
        }
    }
}
