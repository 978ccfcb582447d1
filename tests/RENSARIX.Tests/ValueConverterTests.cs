using System.Globalization;
using Eltalia.MvvmCross.Plugins.ValueConverters.ValueConverters;
using Xunit;

namespace RENSARIX.Tests
{
    /// <summary>
    /// The value converters, called as a binding calls them (no screen here binds them).
    /// </summary>
    public class ValueConverterTests
    {
        [Theory]
        [InlineData(2)]
        [InlineData(2L)]
        [InlineData("2")]
        public void PadStringAddsTheGivenNumberOfLineBreaks(object count)
        {
            var padded = new PadStringValueConverter().Convert("Title", typeof(string), count, CultureInfo.InvariantCulture);

            Assert.Equal("Title\n\n", padded);
        }
    }
}
