/*
 * Supplies the pan-tilt button images and the SD-card tree icons, each drawn on demand as a solid
 * square in the system ControlDark colour. Every getter calls Blank again, so each read returns a
 * new Bitmap that the caller owns. Nothing is cached, and two reads never return the same object.
 * Button images are 32x32 and tree icons are 64x64.
 */
using System.Drawing;

namespace Melvilix.weldeTo.DyPlayControl.Properties
{
    /// <summary>
    /// 控件用到的图片资源（云台按钮 frmPTZ，SD卡目录/文件图标 frmSDVideo）。
    /// 原图不在本项目中，均为空白占位图。
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// 空白占位图：灰色实心方块（透明的空图会让云台按钮看不见）
        /// </summary>
        private static Bitmap Blank(int iWidth, int iHeight)
        {
            // A new Bitmap starts with every pixel fully transparent, so the Clear below is what
            // makes the square visible.
            Bitmap bmp = new Bitmap(iWidth, iHeight);
            // The Graphics is disposed before returning, so only the bitmap leaves this method.
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(SystemColors.ControlDark);
            }
            return bmp;
        }

        // 云台控制按钮：无下划线为鼠标进入时的图，带下划线为常态图
        internal static Bitmap _222 { get { return Blank(32, 32); } }
        /// <summary>
        /// Normal and hover images are drawn the same way, so a button looks the same whether or
        /// not the mouse is over it.
        /// </summary>
        internal static Bitmap _222_ { get { return Blank(32, 32); } }
        internal static Bitmap UP { get { return Blank(32, 32); } }
        internal static Bitmap UP_ { get { return Blank(32, 32); } }
        internal static Bitmap Down { get { return Blank(32, 32); } }
        internal static Bitmap Down_ { get { return Blank(32, 32); } }
        internal static Bitmap btnLeft { get { return Blank(32, 32); } }
        internal static Bitmap btnLeft_ { get { return Blank(32, 32); } }
        internal static Bitmap btnRight { get { return Blank(32, 32); } }
        internal static Bitmap btnRight_ { get { return Blank(32, 32); } }
        internal static Bitmap Reduce { get { return Blank(32, 32); } }
        internal static Bitmap Reduce_ { get { return Blank(32, 32); } }
        internal static Bitmap Add { get { return Blank(32, 32); } }
        internal static Bitmap Add_ { get { return Blank(32, 32); } }

        // SD卡录像下载：0 为SD卡和目录图标，1 为文件图标
        internal static Bitmap png_1673 { get { return Blank(64, 64); } }
        internal static Bitmap png_1739 { get { return Blank(64, 64); } }
    }
}
