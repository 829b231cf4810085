/*
 * A panel that paints its background as a horizontal dark-blue to light-blue gradient across the
 * client area; ResizeRedraw makes the gradient repaint whenever the panel is resized.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace VaultProvider
{
  public class BannerPanel : Panel
  {
    #region Methods
    public BannerPanel()
    {
      // set resize overhead
      this.ResizeRedraw = true;
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      // Draw the banner background
      Brush backBrush = new LinearGradientBrush(this.ClientRectangle, Color.DarkBlue, Color.LightBlue, LinearGradientMode.Horizontal);
      e.Graphics.FillRectangle(backBrush, this.ClientRectangle);
      backBrush.Dispose();
    }
    #endregion
  }
}
