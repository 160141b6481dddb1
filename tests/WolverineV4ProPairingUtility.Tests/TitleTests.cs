/*
 * Checks that the title resource, used as a format string, embeds the non-empty product name
 * resource when formatted with it.
 */
using WolverineV4ProPairingUtility.Res;
using Xunit;

namespace WolverineV4ProPairingUtility.Tests
{
    public class TitleTests
    {
        [Fact]
        public void WindowTitleHoldsTheProductName()
        {
            string product = StrResource.wolverinev4pro;

            string title = string.Format(StrResource.title, product);

            Assert.False(string.IsNullOrEmpty(product));
            Assert.Contains(product, title);
        }
    }
}
