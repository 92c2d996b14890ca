/*
 * Runs the editor's ImageProcessWrapper filters on small bitmaps built pixel by pixel and compares
 * their pixels before and after. Every filter here takes the bitmap (or a source and destination)
 * and reports success as a bool. The tests check four things: each one-key effect changes the
 * picture and keeps its size, the adjustments move average brightness, saturation or edge contrast
 * the expected way, Resample, Clip and Mirror place pixels correctly, and failures come back as
 * false rather than as exceptions.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.PhotoEdit.Wrapper;
using Xunit;

namespace Com.Zenvalor.Phoebe.Tests.PhotoEdit
{
    /// <summary>
    /// The editor's filters through ImageProcessWrapper (and the NEImageLib stand-in), called as
    /// PhotoEditShowAreaControl calls them.
    /// </summary>
    public class ImageProcessWrapperTests
    {
        /// <summary>
        /// Writes every pixel through getColor in 32bpp ARGB with full alpha, so GetPixel reads
        /// back exactly the colours that were written and tests can compare exact values.
        /// </summary>
        private static Bitmap MakePicture(int nWidth, int nHeight, Func<int, int, Color> getColor)
        {
            Bitmap bitmap = new Bitmap(nWidth, nHeight, PixelFormat.Format32bppArgb);
            for (int y = 0; y < nHeight; y++)
            {
                for (int x = 0; x < nWidth; x++)
                {
                    bitmap.SetPixel(x, y, getColor(x, y));
                }
            }
            return bitmap;
        }

        // A mid-range colour gradient: no channel reaches 0 or 255.
        private static Bitmap MakeGradient()
        {
            // Across x = 0 to 39, red falls from 200 to 83 and blue rises from 60 to 177; across y
            // = 0 to 29, green rises from 50 to 166.
            return MakePicture(40, 30, (x, y) => Color.FromArgb(200 - 3 * x, 50 + 4 * y, 60 + 3 * x));
        }

        private static Color[] Pixels(Bitmap bitmap)
        {
            // Reads pixels row by row: index i maps to column i % width and row i / width, so in a
            // 40-wide picture i = 45 is (5, 1).
            return Enumerable.Range(0, bitmap.Width * bitmap.Height).Select(i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width)).ToArray();
        }

        private static double Luma(Color c)
        {
            // Uses the Rec. 601 weights; averaging this before and after AdjustBrightness shows
            // whether the picture got lighter.
            return 0.299 * c.R + 0.587 * c.G + 0.114 * c.B;
        }

        // The call PhotoEditShowAreaControl.DoOnKeyEffect makes for each effect.
        private static bool DoOnKeyEffect(OneKeyEffectEnum oneKeyEffect, Bitmap bitmap)
        {
            // The default returns false, so an enum value with no filter mapped here fails the
            // assertion in the loop below.
            switch (oneKeyEffect)
            {
                case OneKeyEffectEnum.LUCKY: return ImageProcessWrapper.AutoAdjustLevels(bitmap);
                case OneKeyEffectEnum.SKINWHITE: return ImageProcessWrapper.SkinEnhance(bitmap);
                case OneKeyEffectEnum.DREAM: return ImageProcessWrapper.SoftGlower(bitmap);
                case OneKeyEffectEnum.STUDIO: return ImageProcessWrapper.Studio(bitmap);
                case OneKeyEffectEnum.LOMO: return ImageProcessWrapper.Lomo(bitmap);
                case OneKeyEffectEnum.REVERSAL: return ImageProcessWrapper.NegativePrint(bitmap);
                case OneKeyEffectEnum.RESTOREOLD: return ImageProcessWrapper.Retro(bitmap);
                case OneKeyEffectEnum.BLACKANDWHITE: return ImageProcessWrapper.Grayscale(bitmap);
                case OneKeyEffectEnum.SKETCH: return ImageProcessWrapper.Sketch(bitmap);
                case OneKeyEffectEnum.OLDPHOTO: return ImageProcessWrapper.OldPhoto(bitmap);
                default: return false;
            }
        }

        [Fact]
        public void OneKeyEffects_ChangeThePictureInPlace()
        {
            // Every enum value gets a fresh gradient, so one effect's output never becomes the
            // next effect's input.
            foreach (OneKeyEffectEnum effect in Enum.GetValues(typeof(OneKeyEffectEnum)))
            {
                using (Bitmap bitmap = MakeGradient())
                {
                    Color[] before = Pixels(bitmap);
                    Assert.True(DoOnKeyEffect(effect, bitmap), effect.ToString());
                    Color[] after = Pixels(bitmap);
                    Assert.Equal(new Size(40, 30), bitmap.Size);
                    Assert.False(before.SequenceEqual(after), effect + " left the picture as it was");
                    if (effect == OneKeyEffectEnum.BLACKANDWHITE)
                    {
                        Assert.All(after, c => Assert.True(c.R == c.G && c.G == c.B));
                    }
                    if (effect == OneKeyEffectEnum.REVERSAL)
                    {
                        // The negative must be exact, with each channel becoming 255 minus itself
                        // at full alpha; for example (200, 50, 60) becomes (55, 205, 195).
                        Assert.Equal(before.Select(c => Color.FromArgb(255, 255 - c.R, 255 - c.G, 255 - c.B)), after);
                    }
                }
            }
        }

        [Fact]
        public void AdvancedAdjustments_MoveThePixelsTheRightWay()
        {
            Bitmap bitmap = MakeGradient();
            double dBefore = Pixels(bitmap).Average(c => Luma(c));
            Assert.True(ImageProcessWrapper.AdjustBrightness(bitmap, 0.2));
            // A factor of 0.2 must raise the mean luma by more than 30 on the 0 to 255 scale.
            Assert.True(Pixels(bitmap).Average(c => Luma(c)) > dBefore + 30);

            bitmap = MakeGradient();
            // Spread between the largest and smallest channel; for (200, 50, 60) it is 150.
            Func<Color, int> saturation = c => Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B));
            dBefore = Pixels(bitmap).Average(saturation);
            // Only the middle argument is non-zero, and it must widen the average spread by more
            // than 20.
            Assert.True(ImageProcessWrapper.AdjustHSB(bitmap, 0, 50, 0));
            Assert.True(Pixels(bitmap).Average(saturation) > dBefore + 20);

            // Dark (60) and light (180) columns: contrast and sharpening both widen the gap
            // (sharpening at the edge between them).
            Func<Bitmap> makeEdge = () => MakePicture(8, 4, (x, y) => x < 4 ? Color.FromArgb(60, 60, 60) : Color.FromArgb(180, 180, 180));
            bitmap = makeEdge();
            Assert.True(ImageProcessWrapper.AdjustContrast(bitmap, 50));
            // Column 0 lies in the dark half and column 7 in the light half; contrast 50 must push
            // them beyond 60 and 180.
            Assert.True(bitmap.GetPixel(0, 0).R < 60 && bitmap.GetPixel(7, 0).R > 180);
            bitmap = makeEdge();
            Assert.True(ImageProcessWrapper.Sharpen(bitmap, 100));
            // Columns 3 and 4 sit on either side of the edge and must overshoot past 60 and 180,
            // while column 0, away from the edge, must stay exactly 60.
            Assert.True(bitmap.GetPixel(3, 1).R < 60 && bitmap.GetPixel(4, 1).R > 180);
            Assert.Equal(60, bitmap.GetPixel(0, 1).R);
        }

        [Fact]
        public void ResampleAndClip_MakeTheTargetPicture()
        {
            // Red rises 5 per column and green 5 per row, so a pixel's colour tells where in the
            // source it came from.
            Bitmap src = MakePicture(40, 30, (x, y) => Color.FromArgb(x * 5, y * 5, 100));

            // As DoSizeEffect: the destination has the target size and the source's format.
            Bitmap dst = new Bitmap(20, 15, src.PixelFormat);
            Assert.True(ImageProcessWrapper.Resample(src, dst));
            Assert.Equal(new Size(20, 15), dst.Size);
            // At half size, (10, 7) corresponds to about source (20, 14), where red is 100 and
            // green 70; the ranges leave room for interpolation.
            Color c = dst.GetPixel(10, 7);
            Assert.InRange(c.R, 90, 115);
            Assert.InRange(c.G, 65, 85);

            // As the crop job: the region from (10, 5) with the destination's size, 1:1.
            dst = new Bitmap(8, 6, src.PixelFormat);
            Assert.True(ImageProcessWrapper.Clip(src, dst, 10, 5));
            // Only inner pixels are compared, so the one-pixel border of the destination is
            // allowed to differ.
            for (int y = 1; y < 5; y++)
            {
                for (int x = 1; x < 7; x++)
                {
                    // Destination (x, y) must equal source (x + 10, y + 5), a 1:1 copy offset by
                    // the clip origin.
                    Assert.Equal(src.GetPixel(x + 10, y + 5), dst.GetPixel(x, y));
                }
            }
        }

        [Fact]
        public void Mirror_FlipsHorizontallyOrVertically()
        {
            // Red encodes the column (0, 80, 160) and green the row (0, 120), so all six pixels
            // are distinct and any misplaced one shows up.
            Func<int, int, Color> pattern = (x, y) => Color.FromArgb(x * 80, y * 120, 7);
            Bitmap bitmap = MakePicture(3, 2, pattern);
            Assert.True(ImageProcessWrapper.Mirror(bitmap, true));
            // True flips left to right, so the expected picture reads column 2 - x; false flips
            // top to bottom, reading row 1 - y.
            Assert.Equal(Pixels(MakePicture(3, 2, (x, y) => pattern(2 - x, y))), Pixels(bitmap));

            bitmap = MakePicture(3, 2, pattern);
            Assert.True(ImageProcessWrapper.Mirror(bitmap, false));
            Assert.Equal(Pixels(MakePicture(3, 2, (x, y) => pattern(x, 1 - y))), Pixels(bitmap));
        }

        [Fact]
        public void Failures_ReportFalse()
        {
            // The wrapper forwards values unchecked; the native side refuses one out of range and
            // leaves the picture alone.
            Bitmap bitmap = MakeGradient();
            Color[] before = Pixels(bitmap);
            Assert.False(ImageProcessWrapper.AdjustContrast(bitmap, 500));
            Assert.Equal(before, Pixels(bitmap));

            // An exception inside the wrapper (here a disposed bitmap) is logged, not thrown.
            string sLog = Path.Combine(PhoebeGlobalUtil.GetAppDataPath(), "Phoebe.log");
            // Only text written after the log's current length counts, so entries from earlier
            // runs cannot satisfy the check; a missing log starts from 0.
            long nLogLength = File.Exists(sLog) ? new FileInfo(sLog).Length : 0;
            bitmap.Dispose();
            Assert.False(ImageProcessWrapper.Grayscale(bitmap));
            // Opens the log without asking for exclusive access, so a writer that still holds the
            // file open does not block the read.
            using (FileStream stream = new FileStream(sLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(nLogLength, SeekOrigin.Begin);
                // The entry is expected to begin with the failing method's name followed by a
                // colon.
                Assert.Contains("Grayscale: ", new StreamReader(stream).ReadToEnd());
            }
        }
    }
}
