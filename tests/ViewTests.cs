/*
 * Checks that status icon indices map to their resource tooltip text, with an empty string outside
 * the range, and that the banner panel renders from dark blue on the left to light blue on the
 * right.
 */
using System.Drawing;
using Xunit;

namespace VaultProvider.Tests
{
    public class ViewTests
    {
        [Fact]
        public void GetTooltip_ResourceTextForIndex()
        {
            Assert.Equal("Checked out to you; the local copy is older than the vault's",
                StatusTooltipProvider.GetTooltip((int)StatusProvider.ViewIcons.CheckedOutToMe_LocalIsOlder));
            Assert.Equal("The file's status could not be read", StatusTooltipProvider.GetTooltip((int)StatusProvider.ViewIcons.Error));
            // An index of -1 gives an empty string rather than throwing.
            Assert.Equal(string.Empty, StatusTooltipProvider.GetTooltip(-1));
        }

        [Fact]
        public void BannerPanel_PaintsDarkToLightBlue()
        {
            using (BannerPanel lBanner = new BannerPanel { Width = 200, Height = 20 })
            using (Bitmap lBitmap = new Bitmap(200, 20))
            {
                lBanner.DrawToBitmap(lBitmap, new Rectangle(0, 0, 200, 20));
                // Pixels are sampled at mid-height, one pixel in from each side edge.
                Color lLeft = lBitmap.GetPixel(1, 10);
                Color lRight = lBitmap.GetPixel(198, 10);

                // Loose channel bounds check the colour range without fixing exact gradient
                // values.
                Assert.True(lLeft.R < 20 && lLeft.G < 20 && lLeft.B > 120, lLeft.ToString());
                Assert.True(lRight.R > 150 && lRight.G > 190 && lRight.B > 210, lRight.ToString());
            }
        }
    }
}
