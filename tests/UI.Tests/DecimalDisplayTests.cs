using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using GALMEZA.Control.ValueDisplay;
using Xunit;

namespace UI.Tests
{
    public class DecimalDisplayTests
    {
        [Fact]
        public void FormatsNumbersPercentagesAndNoValue()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var display = new DecimalDisplay(1234.5m, "总资金", new Control());
            Assert.Equal("1,234.50", display.DisplayValue);

            display.Data = decimal.MinValue;
            Assert.Equal("—", display.DisplayValue);

            var percent = new DecimalDisplay(0.1234m, "今日胜率", new Control(), digit: 1, valueType: DecimalDisplay.DisplayValueType.RADIO);
            Assert.Equal("12.3%", percent.DisplayValue);
        }
    }
}
