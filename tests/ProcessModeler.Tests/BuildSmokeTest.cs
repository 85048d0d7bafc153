using Xunit;

namespace ProcessModeler.Tests
{
    public class BuildSmokeTest
    {
        [Fact]
        public void ExcelEnumsAreThere()
        {
            Assert.NotEqual(0, (int)Interop.Excel.xLSubtototalLocationType.xlAtBottom);
        }
    }
}
