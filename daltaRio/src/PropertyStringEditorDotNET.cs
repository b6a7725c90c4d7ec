/*
 * A property-grid type editor that asks to paint value previews and fills each preview with dark
 * red. The fill starts at the box's left edge, is twice the box's width and spans its full height.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

namespace daltaRio
{
    public class PropertyStringEditorDotNET : UITypeEditor
    {
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs pe)
        {
            Rectangle re = pe.Bounds;
            Rectangle rect = pe.Bounds;
            Rectangle rect1 = pe.Bounds;
            Rectangle rect2 = pe.Bounds;

            Color c = Color.DarkRed;

            pe.Graphics.FillRectangle(new SolidBrush(c), rect2.X, rect1.Y, rect.Width * 2, re.Height);
        }
    }
}
