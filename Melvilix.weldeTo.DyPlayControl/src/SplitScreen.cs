/*
 * Divides a unit square into a grid of equal fractional cells, lets callers empty or resize single
 * cells, lists the non-empty ones in row-major order, and maps one cell onto a pixel area.
 */
using System.Drawing;
using System.Collections.Generic;

namespace Melvilix.weldeTo.DyPlayControl
{
    class SplitScreen
    {
        private int iRowCount;
        private int iColumnCount;
        private RectangleF[,] recScreens;
        private SizeF size;
        internal SplitScreen(int _iRowCount, int _iColumnCount)
        {
            size = new SizeF();
            iRowCount = _iRowCount;
            iColumnCount = _iColumnCount;
            size.Width = 1.0f / _iColumnCount;
            size.Height = 1.0f / _iRowCount;
            recScreens = new RectangleF[iRowCount, iColumnCount];
            for (int i = 0; i < iRowCount; i++)
            {
                for (int j = 0; j < iColumnCount; j++)
                {
                    PointF p = new PointF(j * size.Width, i * size.Height);
                    recScreens[i, j] = new RectangleF(p, size);
                }
            }

        }
        internal void DeleteRec(int iRow, int iColumn)
        {
            // A zero size marks the cell as deleted for RectangleList.
            recScreens[iRow, iColumn].Size = System.Drawing.Size.Empty;
        }
        internal void AddRec(int iRow, int iColumn, float fNewWidth, float fNewHeight)
        {
            // Multipliers are in cell units: in a 2x2 grid, 2 and 1 give width 1.0 and height 0.5
            // from the cell's fixed corner, and a zero yields an empty cell.
            recScreens[iRow, iColumn].Size = new SizeF(size.Width * fNewWidth, size.Height * fNewHeight);
        }
        internal List<RectangleF> RectangleList
        {
            get
            {
                List<RectangleF> list = new List<RectangleF>();
                for (int i = 0; i < iRowCount; i++)
                {
                    for (int j = 0; j < iColumnCount; j++)
                    {
                        // IsEmpty means width or height is zero or less, so deleted cells are
                        // skipped.
                        if (!recScreens[i, j].IsEmpty)
                        {
                            list.Add(recScreens[i, j]);
                        }
                    }
                }
                return list;
            }
        }
        internal static Rectangle CreateScreen(RectangleF rf, Size size)
        {
            Point p = new Point((int)(rf.Location.X * size.Width), (int)(rf.Location.Y * size.Height));
            // Values are truncated and one pixel is taken off each side, so (0.5,0.5,0.5,0.5) on
            // 800x600 gives (400,300) sized 399x299.
            Size rSize = new Size((int)(rf.Size.Width * size.Width - 1), (int)(rf.Size.Height * size.Height - 1));
            return new Rectangle(p, rSize);
        }
    }
}
