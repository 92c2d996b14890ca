/*
 * Describes a print job's crop. PhotoRuly turns a print size in inches into a frame size on screen
 * and a target pixel size, PhotoState holds where the user placed the frame and how the photo is
 * rotated, and CropPhoto renders the original file into a bitmap of exactly the target pixels.
 * CropbyUser either centres the whole rotated photo on white (CutCommited) or cuts the frame's
 * rectangle out of the original, rotates it and stretches it to the target. Frame positions are in
 * displayed-photo units and are scaled to original pixels by the original width divided by the
 * displayed width.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// 冲印尺寸：屏幕上裁剪框的大小（Width/Height）和冲印需要的像素（PixelWidth/PixelHeight）
    /// </summary>
    public class PhotoRuly
    {
        private const double s_dCentimetersPerInch = 2.54;
        private PhotoSize m_PhotoSize;
        private double m_dPixelWidth;
        private double m_dPixelHeight;

        /// <summary>
        /// </summary>
        /// <param name="size">冲印尺寸（寸）</param>
        /// <param name="dScreenPixelsPerCm">裁剪框在屏幕上每厘米的像素</param>
        /// <param name="dPrintPixelsPerCm">冲印每厘米需要的像素</param>
        /// <param name="bHorizontal">横向（宽为长边）</param>
        public PhotoRuly(PhotoSize size, double dScreenPixelsPerCm, double dPrintPixelsPerCm, bool bHorizontal)
        {
            // Width and Height are in screen pixels, and the pixel sizes are rounded to whole
            // pixels. For example, PHOTO6 in portrait at 40 and 100 pixels per cm has sides of
            // 10.16 cm by 15.24 cm, giving a 406.4 by 609.6 frame and a 1016 by 1524 target.
            m_PhotoSize = size;
            double dLongCm, dShortCm;
            GetPrintSizeCm(size, out dLongCm, out dShortCm);
            double dWidthCm = bHorizontal ? dLongCm : dShortCm;
            double dHeightCm = bHorizontal ? dShortCm : dLongCm;
            Width = dWidthCm * dScreenPixelsPerCm;
            Height = dHeightCm * dScreenPixelsPerCm;
            m_dPixelWidth = Math.Round(dWidthCm * dPrintPixelsPerCm);
            m_dPixelHeight = Math.Round(dHeightCm * dPrintPixelsPerCm);
        }

        /// <summary>
        /// 冲印尺寸对应的长边和短边（厘米）：n 寸照片的长边为 n 英寸
        /// </summary>
        private static void GetPrintSizeCm(PhotoSize size, out double dLongCm, out double dShortCm)
        {
            // The long side in inches is the enum's integer value. Sizes without a case get a
            // short side of three quarters of the long one; for example, 9 gives 6.75.
            double dLongInch = (double)(int)size;
            double dShortInch;
            switch (size)
            {
                case PhotoSize.PHOTO4: dShortInch = 3; break;
                case PhotoSize.PHOTO5: dShortInch = 3.5; break;
                case PhotoSize.PHOTO6: dShortInch = 4; break;
                case PhotoSize.PHOTO7: dShortInch = 5; break;
                case PhotoSize.PHOTO8: dShortInch = 6; break;
                case PhotoSize.PHOTO10: dShortInch = 8; break;
                case PhotoSize.PHOTO12: dShortInch = 10; break;
                default: dShortInch = dLongInch * 3 / 4; break;
            }
            dLongCm = dLongInch * s_dCentimetersPerInch;
            dShortCm = dShortInch * s_dCentimetersPerInch;
        }

        public PhotoSize Size
        {
            get { return m_PhotoSize; }
        }

        /// <summary>
        /// Width and Height can be reassigned, but PixelWidth and PixelHeight are fixed at
        /// construction, so changing the frame size does not change the print target.
        /// </summary>
        public double Width { get; set; }

        public double Height { get; set; }

        public double PixelWidth
        {
            get { return m_dPixelWidth; }
        }

        public double PixelHeight
        {
            get { return m_dPixelHeight; }
        }
    }

    /// <summary>
    /// 用户在裁剪窗口中的设置
    /// </summary>
    public class PhotoState
    {
        /// <summary>冲印尺寸</summary>
        public PhotoRuly StatePhotoRuly { get; set; }
        /// <summary>裁剪状态</summary>
        public CropType CroppedState { get; set; }
        /// <summary>照片旋转的角度（90 的倍数）</summary>
        public double RotateAngle { get; set; }
        /// <summary>照片相对刚好盖住裁剪框时的放大倍数</summary>
        public double RatiobyImageandRectangle { get; set; }
        /// <summary>裁剪框左上角在照片显示坐标中的位置</summary>
        public double RecralativetoImageX { get; set; }
        public double RecralativetoImageY { get; set; }
        /// <summary>照片左上角在裁剪框坐标中的位置</summary>
        public double ImageralativetoRecX { get; set; }
        public double ImageralativetoRecY { get; set; }
        /// <summary>照片在画布上的位置与显示大小</summary>
        public Rect RelativewithCanvasRect { get; set; }
    }

    /// <summary>
    /// 要冲印的照片及其裁剪结果
    /// </summary>
    public class CropPhoto
    {
        /// <summary>网络相册照片的 ID</summary>
        public long oriPhotoNetId;

        public CropPhoto()
        {
            // Creating the state here means CropPhotoState is never null right after construction,
            // so callers can set its members directly.
            CropPhotoState = new PhotoState();
        }

        public PhotoState CropPhotoState { get; set; }
        public string OriPhotoPath { get; set; }
        public AlbumType OriAlbumType { get; set; }
        /// <summary>原图的像素大小</summary>
        public System.Windows.Size OriSize { get; set; }
        /// <summary>裁剪后的照片，大小为冲印尺寸的像素</summary>
        public Bitmap CropPhotoImage { get; set; }
        /// <summary>原图像素不够冲印尺寸时为 true</summary>
        public bool IsNeedPixelEnoughTip { get; set; }

        /// <summary>
        /// 按状态中的裁剪框、旋转角度和冲印尺寸裁剪原图，结果放在 CropPhotoImage
        /// </summary>
        public void CropbyUser(PhotoState state)
        {
            // Without a state, a print size or a path, nothing is drawn and any earlier
            // CropPhotoImage is kept.
            if (state == null || state.StatePhotoRuly == null || string.IsNullOrEmpty(OriPhotoPath))
            {
                PhoebeGlobalTrace.WriteMsgLog("CropbyUser without state or photo", true);
                return;
            }

            PhotoRuly ruly = state.StatePhotoRuly;
            // At least 1, because a Bitmap cannot be created with a zero width or height.
            int nDestWidth = Math.Max(1, (int)ruly.PixelWidth);
            int nDestHeight = Math.Max(1, (int)ruly.PixelHeight);
            RotateFlipType rotate = GetRotateFlipType(state.RotateAngle);
            try
            {
                // Decoding from an in-memory copy means the photo file is not held open for as
                // long as the bitmap exists.
                using (Bitmap original = new Bitmap(new MemoryStream(File.ReadAllBytes(OriPhotoPath))))
                {
                    Bitmap result = new Bitmap(nDestWidth, nDestHeight);
                    using (Graphics g = Graphics.FromImage(result))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        if (state.CroppedState == CropType.CutCommited)
                        {
                            // 留白：整张照片转好后等比放进冲印尺寸，四周留白
                            using (Bitmap rotated = (Bitmap)original.Clone())
                            {
                                rotated.RotateFlip(rotate);
                                // The scale fits the whole photo inside the target. For example,
                                // 2000 by 4000 into 813 by 610 scales by 0.1525 to 305 by 610,
                                // placed 254 pixels from the left.
                                double dScale = Math.Min((double)nDestWidth / rotated.Width, (double)nDestHeight / rotated.Height);
                                int nWidth = Math.Max(1, (int)Math.Round(rotated.Width * dScale));
                                int nHeight = Math.Max(1, (int)Math.Round(rotated.Height * dScale));
                                g.Clear(System.Drawing.Color.White);
                                g.DrawImage(rotated, new Rectangle((nDestWidth - nWidth) / 2, (nDestHeight - nHeight) / 2, nWidth, nHeight));
                            }
                        }
                        else
                        {
                            // The rectangle is cut from the unrotated original and rotated
                            // afterwards, which is why GetCropRectangle swaps the frame's sides on
                            // quarter turns.
                            using (Bitmap cropped = original.Clone(GetCropRectangle(state, original.Width, original.Height), original.PixelFormat))
                            {
                                cropped.RotateFlip(rotate);
                                // Drawn over the whole target, so the cut region is scaled to the
                                // print pixel size whatever its own proportions.
                                g.DrawImage(cropped, new Rectangle(0, 0, nDestWidth, nDestHeight));
                            }
                        }
                    }

                    // The previous image is disposed only once the new one is complete, so a crop
                    // that throws earlier keeps the old result.
                    if (CropPhotoImage != null)
                    {
                        CropPhotoImage.Dispose();
                    }
                    CropPhotoImage = result;
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("CropbyUser failed: " + OriPhotoPath + " " + ex.Message, true);
            }
        }

        private static RotateFlipType GetRotateFlipType(double dAngle)
        {
            // Rounds to the nearest quarter turn and folds negatives into 0 to 3. For example, -90
            // gives 3 (270 degrees), 450 gives 1, and 100 gives 1.
            int nAngle = (((int)Math.Round(dAngle / 90)) % 4 + 4) % 4;
            switch (nAngle)
            {
                case 1: return RotateFlipType.Rotate90FlipNone;
                case 2: return RotateFlipType.Rotate180FlipNone;
                case 3: return RotateFlipType.Rotate270FlipNone;
                default: return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>
        /// 裁剪框在原图中的矩形。裁剪框的位置是照片显示坐标，照片显示宽度为 RelativewithCanvasRect.Width；
        /// 照片转了 90 或 270 度时，裁剪框在原图中宽高互换。
        /// </summary>
        private static Rectangle GetCropRectangle(PhotoState state, int nOriWidth, int nOriHeight)
        {
            double dDisplayWidth = state.RelativewithCanvasRect.Width;
            // With a 4000-pixel-wide original shown 800 wide, the ratio is 5. A frame at (100, 50)
            // sized 304.8 by 228.6 then becomes left 500, top 250, size 1524 by 1143. A zero
            // display width falls back to a ratio of 1.
            double dRatio = (dDisplayWidth > 0) ? nOriWidth / dDisplayWidth : 1.0;
            bool bQuarterTurn = (((int)Math.Round(state.RotateAngle / 90)) % 2) != 0;
            double dFrameWidth = bQuarterTurn ? state.StatePhotoRuly.Height : state.StatePhotoRuly.Width;
            double dFrameHeight = bQuarterTurn ? state.StatePhotoRuly.Width : state.StatePhotoRuly.Height;

            // The clamps keep the rectangle inside the original, with left and top at most one
            // pixel short of the edge and width and height between 1 and the remaining pixels, so
            // Bitmap.Clone receives a region that lies within the image.
            int nLeft = Clamp((int)Math.Round(state.RecralativetoImageX * dRatio), 0, nOriWidth - 1);
            int nTop = Clamp((int)Math.Round(state.RecralativetoImageY * dRatio), 0, nOriHeight - 1);
            int nWidth = Clamp((int)Math.Round(dFrameWidth * dRatio), 1, nOriWidth - nLeft);
            int nHeight = Clamp((int)Math.Round(dFrameHeight * dRatio), 1, nOriHeight - nTop);
            return new Rectangle(nLeft, nTop, nWidth, nHeight);
        }

        private static int Clamp(int nValue, int nMin, int nMax)
        {
            return Math.Max(nMin, Math.Min(nMax, nValue));
        }
    }
}
