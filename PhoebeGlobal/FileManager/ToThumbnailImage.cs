/*
 * Turns one photo file into JPEG thumbnails, one for each requested box size. The source is read
 * fully into memory, its EXIF orientation is turned into an angle, and the bitmap is optionally
 * rotated upright. Each thumbnail is then scaled with PhoebeGlobalImage.GetScaleSize, given a text
 * watermark in the lower right when one is asked for, and saved at quality 90 under a name built
 * from the guid and the box size. The caller gets the paths in destSize order, the source size and
 * angles, an error code, and the MD5 of the last file. Only WORD watermarks are drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.ServerAPI;

namespace Com.Zenvalor.Phoebe.FileManager
{
    /// <summary>
    /// 缩略图的目标大小（照片等比缩放后放进这个框）
    /// </summary>
    public struct EncodeSize
    {
        public int width;
        public int height;
    }

    /// <summary>
    /// 水印的种类
    /// </summary>
    public enum WATERMARKTYPE
    {
        NONE,
        WORD,
        PICTURE
    }

    /// <summary>
    /// 水印参数：文字水印时 WordOrPicPath 是文字，图片水印时是图片路径
    /// </summary>
    public class WaterMarkParam
    {
        public WATERMARKTYPE WatermarkType { get; set; }
        public string WordOrPicPath { get; set; }
    }

    /// <summary>
    /// 生成带水印的 JPEG 缩略图
    /// </summary>
    public static class ToThumbnailImage
    {
        private const int s_nExifOrientationID = 0x0112;
        private const long s_lJpegQuality = 90L;

        /// <summary>
        /// 为每个目标大小写一张 JPEG 到 sDestFolder，照片等比缩放到框内，文字水印画在右下角
        /// </summary>
        /// <param name="guid">本次生成的标识，用于文件名</param>
        /// <param name="nSrcAngle">原图 EXIF 方向对应的旋转角度</param>
        /// <param name="nDestAngle">缩略图实际旋转的角度</param>
        /// <param name="nSrcWidth">原图宽度</param>
        /// <param name="nSrcHeight">原图高度</param>
        /// <param name="errCode">PGERR_SUCCESS 或错误码</param>
        /// <param name="bRotateByExif">是否按 EXIF 方向把缩略图转正</param>
        /// <param name="bOverWrite">目标文件已存在时是否重新生成</param>
        /// <param name="sThumbMD5">最后写出的缩略图的 MD5（十六进制小写）</param>
        /// <returns>写出的文件路径，与 destSize 一一对应；出错时为空数组</returns>
        public static string[] EncodeThumbnailImages(Guid guid, string sSrcPath, string sDestFolder, EncodeSize[] destSize,
            out int nSrcAngle, out int nDestAngle, out int nSrcWidth, out int nSrcHeight, out ErrorCode errCode,
            bool bRotateByExif, WaterMarkParam waterMark, bool bOverWrite, ref string sThumbMD5)
        {
            // The out values are set before any check, so every early return leaves them defined;
            // sThumbMD5, being ref, is changed only on success.
            nSrcAngle = 0;
            nDestAngle = 0;
            nSrcWidth = 0;
            nSrcHeight = 0;
            if (destSize == null || destSize.Length == 0 || string.IsNullOrEmpty(sDestFolder))
            {
                errCode = ErrorCode.PGERR_INVALID_PARAM;
                return new string[0];
            }
            if (string.IsNullOrEmpty(sSrcPath) || !File.Exists(sSrcPath))
            {
                errCode = ErrorCode.PGERR_FILE_NOT_EXIST;
                return new string[0];
            }

            Bitmap source;
            try
            {
                // 先读进内存，原图文件不被占用
                using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(sSrcPath))))
                {
                    nSrcAngle = GetExifAngle(image);
                    // Image.FromStream needs its stream for as long as the image lives; copying
                    // into a new Bitmap lets the image and the stream go at the end of the using.
                    source = new Bitmap(image);
                }
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("EncodeThumbnailImages read failed: " + sSrcPath + " " + ex.Message, true);
                errCode = ErrorCode.PGERR_FILE_READ_FAILED;
                return new string[0];
            }

            List<string> writtenPaths = new List<string>();
            using (source)
            {
                // Read before any rotation, so these are the stored size: a 4000x3000 file with
                // EXIF orientation 6 reports 4000x3000 while its thumbnails come out portrait.
                nSrcWidth = source.Width;
                nSrcHeight = source.Height;
                if (bRotateByExif && nSrcAngle != 0)
                {
                    // Only 90, 180 and 270 reach here, because GetExifAngle returns nothing else;
                    // nDestAngle stays 0 when rotation is skipped.
                    source.RotateFlip(nSrcAngle == 90 ? RotateFlipType.Rotate90FlipNone
                        : nSrcAngle == 180 ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate270FlipNone);
                    nDestAngle = nSrcAngle;
                }

                try
                {
                    Directory.CreateDirectory(sDestFolder);
                    foreach (EncodeSize size in destSize)
                    {
                        // "N" gives 32 hex digits without hyphens, as in <guid>_200x150.jpg; two
                        // entries with the same width and height share one file.
                        string sDestPath = Path.Combine(sDestFolder,
                            string.Format("{0}_{1}x{2}.jpg", guid.ToString("N"), size.width, size.height));
                        // An existing file is kept unless bOverWrite is set, but its path is still
                        // returned as if it had been written.
                        if (bOverWrite || !File.Exists(sDestPath))
                        {
                            using (Bitmap thumbnail = CreateThumbnail(source, size, waterMark))
                            {
                                SaveJpeg(thumbnail, sDestPath);
                            }
                        }
                        writtenPaths.Add(sDestPath);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure returns an empty array, even though files for earlier sizes may
                    // already be on disk; they are left there.
                    PhoebeGlobalTrace.WriteMsgLog("EncodeThumbnailImages write failed: " + sDestFolder + " " + ex.Message, true);
                    errCode = ErrorCode.PGERR_FILE_WRITE_FAILED;
                    return new string[0];
                }
            }

            // destSize is non-empty here, so a last path exists; it belongs to the last size entry
            // and may be a file kept from an earlier run.
            sThumbMD5 = GetFileMD5(writtenPaths[writtenPaths.Count - 1]);
            errCode = ErrorCode.PGERR_SUCCESS;
            return writtenPaths.ToArray();
        }

        /// <summary>
        /// Orientation 3 means upside down, and 6 and 8 need a quarter turn. Only the first byte of
        /// the tag value is read, and mirrored orientations (2, 4, 5, 7) or a missing tag give 0.
        /// </summary>
        private static int GetExifAngle(Image image)
        {
            foreach (int nID in image.PropertyIdList)
            {
                if (nID == s_nExifOrientationID)
                {
                    PropertyItem item = image.GetPropertyItem(nID);
                    switch (item.Value[0])
                    {
                        case 3: return 180;
                        case 6: return 90;
                        case 8: return 270;
                        default: return 0;
                    }
                }
            }
            return 0;
        }

        private static Bitmap CreateThumbnail(Bitmap source, EncodeSize size, WaterMarkParam waterMark)
        {
            System.Windows.Size fitSize;
            // Math.Max keeps a zero or negative box size from reaching the uint cast, where a
            // negative number would wrap to a huge value.
            PhoebeGlobalImage.GetScaleSize((uint)source.Width, (uint)source.Height,
                (uint)Math.Max(size.width, 1), (uint)Math.Max(size.height, 1), out fitSize);
            // Rounding can give 0 for a very thin fit, and Bitmap rejects a 0 dimension, so each
            // side is at least 1 pixel.
            int nWidth = Math.Max(1, (int)Math.Round(fitSize.Width));
            int nHeight = Math.Max(1, (int)Math.Round(fitSize.Height));

            Bitmap thumbnail = new Bitmap(nWidth, nHeight, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(thumbnail))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                // The source is stretched to exactly nWidth by nHeight, so the aspect ratio is
                // kept only as far as GetScaleSize kept it.
                g.DrawImage(source, new Rectangle(0, 0, nWidth, nHeight));
                if (waterMark != null && waterMark.WatermarkType == WATERMARKTYPE.WORD && !string.IsNullOrEmpty(waterMark.WordOrPicPath))
                {
                    DrawTextWaterMark(g, nWidth, nHeight, waterMark.WordOrPicPath);
                }
            }
            return thumbnail;
        }

        /// <summary>
        /// 在右下角画文字水印：白字带黑色阴影，字号随图片大小变化
        /// </summary>
        private static void DrawTextWaterMark(Graphics g, int nWidth, int nHeight, string sText)
        {
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            // The font size is a sixteenth of the shorter side, with a minimum of 8 pixels:
            // 640x480 gives 30 px with a 15 px margin, while 100x80 gives 5, raised to 8.
            float fFontSize = Math.Max(8f, Math.Min(nWidth, nHeight) / 16f);
            using (Font font = new Font(FontFamily.GenericSansSerif, fFontSize, FontStyle.Bold, GraphicsUnit.Pixel))
            using (Brush shadowBrush = new SolidBrush(Color.FromArgb(160, 0, 0, 0)))
            using (Brush textBrush = new SolidBrush(Color.FromArgb(220, 255, 255, 255)))
            {
                SizeF textSize = g.MeasureString(sText, font);
                float fMargin = fFontSize / 2;
                // Clamped at 0, so text wider than the image starts at the left edge and is
                // clipped on the right.
                float fLeft = Math.Max(0, nWidth - textSize.Width - fMargin);
                float fTop = Math.Max(0, nHeight - textSize.Height - fMargin);
                // The shadow is drawn first, one pixel down and to the right, so the white text
                // lies on top of it.
                g.DrawString(sText, font, shadowBrush, fLeft + 1, fTop + 1);
                g.DrawString(sText, font, textBrush, fLeft, fTop);
            }
        }

        private static void SaveJpeg(Bitmap bitmap, string sPath)
        {
            ImageCodecInfo jpegCodec = null;
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.FormatID == ImageFormat.Jpeg.Guid)
                {
                    jpegCodec = codec;
                    break;
                }
            }

            if (jpegCodec == null)
            {
                bitmap.Save(sPath, ImageFormat.Jpeg);
                return;
            }
            using (EncoderParameters parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, s_lJpegQuality);
                bitmap.Save(sPath, jpegCodec, parameters);
            }
        }

        private static string GetFileMD5(string sPath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(sPath))
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(stream))
                {
                    // "x2" gives two lowercase hex digits per byte, so the result is 32
                    // characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
