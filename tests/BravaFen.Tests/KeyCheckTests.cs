/*
 * Checks that GSKeyCheck.CheckKey returns false for a key that does not pass.
 */
using BravaFen.Keys;
using Xunit;

namespace BravaFen.Tests
{
    public class KeyCheckTests
    {
        [Fact]
        public void WrongKeyIsRejected()
        {
            Assert.False(new GSKeyCheck().CheckKey("1234-5678-9ABC", 0xB548ADD8, 0xB5002898, 0x1 << 19));
        }
    }
}
