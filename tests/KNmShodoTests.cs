using System.Runtime.InteropServices;
using Xunit;

namespace KNmShodoBD.Tests
{
    public class KNmShodoTests
    {
        [Fact]
        public void CallBeforeSetAppserverNamesNullReference()
        {
            var ex = Assert.Throws<COMException>(() => new KNmShodo().AS_GetProviderNames());
            Assert.Contains("NullReferenceException", ex.Message);
        }
    }
}
