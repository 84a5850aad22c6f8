using Xunit;
namespace Tests
{
    public class SmokeTests
    {
        [Fact]
        public void FirstRunOpensLevelOne()
        {
            using var t = new TestGame();
            var o = t.Run("wait 1.5", "show");
            Assert.Contains("page PlayPage", o);
        }
    }
}
