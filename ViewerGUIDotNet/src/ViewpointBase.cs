using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using daltaRio;

namespace ViewerGUIDotNet
{
    /// <summary>
    /// One item of the owner-drawn viewpoint lists: the viewpoint's snapshot, drawn to fill the
    /// item. The image is copied when the viewpoint is set, because the native buffer belongs to
    /// the engine.
    /// </summary>
    public class ViewpointBase
    {
        private Bitmap _thumbnail = null;

        /// <summary>
        /// Copies the snapshot (rows top-down, 3 or 4 channels in RGB(A) order) into a bitmap. A
        /// viewpoint without an image leaves the item drawn as an empty frame.
        /// </summary>
        public void setViewpoint(BcfViewpointDotNET viewpoint)
        {
            _thumbnail = null;
            if (viewpoint == null)
                return;

            ImageDotNET image = viewpoint.getImage();
            int width = image.getWidth();
            int height = image.getHeight();
            int channels = image.getNumberOfChannels();
            IntPtr data = image.getData();
            if (width < 1 || height < 1 || channels < 3 || data == IntPtr.Zero)
                return;

            byte[] pixels = new byte[width * height * channels];
            Marshal.Copy(data, pixels, 0, pixels.Length);

            _thumbnail = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData bits = _thumbnail.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            byte[] row = new byte[width * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int src = (y * width + x) * channels;
                    row[x * 4 + 0] = pixels[src + 2];
                    row[x * 4 + 1] = pixels[src + 1];
                    row[x * 4 + 2] = pixels[src + 0];
                    row[x * 4 + 3] = (channels > 3) ? pixels[src + 3] : (byte)255;
                }
                Marshal.Copy(row, 0, new IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), row.Length);
            }
            _thumbnail.UnlockBits(bits);
        }

        public void DrawItem(Graphics g, Rectangle bounds)
        {
            Rectangle imageRect = new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height - 4);
            if (_thumbnail != null)
            {
                g.DrawImage(_thumbnail, imageRect);
            }
            else
            {
                g.FillRectangle(Brushes.Gray, imageRect);
            }
            g.DrawRectangle(Pens.Black, imageRect);
        }
    }
}
