using System.Windows.Forms;

namespace VisaViewer
{
    /// <summary>
    /// The panel ChildWindow draws the graph and the maps on: double buffered, and able to take the
    /// focus, so that the mouse wheel and the arrow keys reach it.
    /// </summary>
    public class GraphPanel : Panel
    {
        public GraphPanel()
        {
            SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }
    }
}
