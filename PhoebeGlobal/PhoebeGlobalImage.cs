/*
 * Reads an image file fully into memory, decodes its first frame and returns a frozen, scaled-down
 * copy no larger than the requested box, along with the frame's metadata and its drawn size.
 * GetThumbnail asks GetScaleSize for the fitted size, so an image already inside the box keeps its
 * pixel size and is never enlarged. Failures are logged through PhoebeGlobalTrace and give null.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 图片尺寸与缩略图
    /// </summary>
    public static class PhoebeGlobalImage
    {
        /// <summary>
        /// 读取图片文件，生成不超过 nWidth x nHeight 的缩略图
        /// </summary>
        /// <param name="drawingImageSize">缩略图的显示大小</param>
        /// <param name="backgroundSize">容纳缩略图的区域大小</param>
        /// <param name="metadata">图片的元数据，没有时为 null</param>
        /// <returns>缩略图，文件不存在或读不出时为 null</returns>
        public static BitmapSource GetThumbnail(string sPath, int nWidth, int nHeight, out Size drawingImageSize, out Size backgroundSize, out BitmapMetadata metadata)
        {
            // Outputs are set first so every early return leaves defined values; backgroundSize
            // always echoes the requested box, even on failure.
            drawingImageSize = Size.Empty;
            backgroundSize = new Size(nWidth, nHeight);
            metadata = null;
            if (string.IsNullOrEmpty(sPath) || !File.Exists(sPath) || nWidth <= 0 || nHeight <= 0)
            {
                return null;
            }

            try
            {
                // 先读进内存，文件不被占用，之后可以删除或覆盖
                MemoryStream stream = new MemoryStream(File.ReadAllBytes(sPath));
                BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                BitmapFrame frame = decoder.Frames[0];
                // Null when the frame's metadata is not a BitmapMetadata.
                metadata = frame.Metadata as BitmapMetadata;

                Size fitSize;
                GetScaleSize((uint)frame.PixelWidth, (uint)frame.PixelHeight, (uint)nWidth, (uint)nHeight, out fitSize);
                drawingImageSize = fitSize;

                // Each axis scales by target over source: a 4000x3000 frame in a 200x200 box fits
                // to 200x150, giving factors 0.05 and 0.05; freezing lets other threads read the
                // result.
                BitmapSource thumbnail = new TransformedBitmap(frame,
                    new ScaleTransform(fitSize.Width / frame.PixelWidth, fitSize.Height / frame.PixelHeight));
                thumbnail.Freeze();
                return thumbnail;
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("GetThumbnail failed: " + sPath + " " + ex.Message, true);
                // Reset because metadata and the drawn size may already have been set before the
                // failure.
                drawingImageSize = Size.Empty;
                metadata = null;
                return null;
            }
        }

        /// <summary>
        /// 保持宽高比把 nSrcWidth x nSrcHeight 放进 nMaxWidth x nMaxHeight；本来就放得下时保持原大小
        /// </summary>
        public static void GetScaleSize(uint nSrcWidth, uint nSrcHeight, uint nMaxWidth, uint nMaxHeight, out Size result)
        {
            if (nSrcWidth == 0 || nSrcHeight == 0)
            {
                result = new Size(0, 0);
                return;
            }

            if (nSrcWidth <= nMaxWidth && nSrcHeight <= nMaxHeight)
            {
                result = new Size(nSrcWidth, nSrcHeight);
                return;
            }

            // The smaller ratio makes both sides fit: 3000x1000 into 300x300 gives min(0.1, 0.3) =
            // 0.1 and a size of 300x100.
            double dScale = Math.Min((double)nMaxWidth / nSrcWidth, (double)nMaxHeight / nSrcHeight);
            result = new Size(nSrcWidth * dScale, nSrcHeight * dScale);
        }
    }
}
