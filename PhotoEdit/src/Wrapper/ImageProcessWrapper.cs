using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit.Wrapper
{
    public class ImageProcessWrapper
    {
        /// <summary>
        /// Every native call receives this as bytes per pixel. It must stay 4 because each bitmap
        /// is locked as Format32bppArgb, which stores 4 bytes per pixel.
        /// </summary>
        static int bpp = 4;

        /// <summary>
        /// Failures are only logged and then reported to callers as a false return value. No
        /// exception leaves these wrappers.
        /// </summary>
        private static void ExceptionLog(string sFunc, System.Exception ex)
        {
            PhoebeGlobalTrace.WriteMsgLog(sFunc + ": " + ex.Message, true);
        }

        /// <summary>
        /// Adjust brightness.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        /// <param name="level">Brightness level.</param>
        public static bool AdjustBrightness( System.Drawing.Bitmap bitmap, double level )
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // The stride is passed separately from the width because rows are addressed by
                    // stride. At 4 bytes per pixel no row padding is needed, so a 101-pixel row has a
                    // stride of 404 bytes.
                    res = ImageProcessNativeMethods.AdjustBrightness( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, level );
                
                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("AdjustBrightness", ex);
            }
            return res;
        }

        /// <summary>
        /// Adjust HSB.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        /// <param name="hue">Hue value to be adjusted: -180 ~ 180.</param>
        /// <param name="saturation">Saturation value to be adjusted: -100 ~ 100.</param>
        /// <param name="brightness">Brightness value to be adjusted: -100 ~ 100.</param>
        public static bool AdjustHSB( System.Drawing.Bitmap bitmap, int hue, int saturation, int brightness )
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{

                    // Hue, saturation and brightness are forwarded without clamping. Keeping them
                    // within the documented ranges is up to the caller.
                    res = ImageProcessNativeMethods.AdjustHSB( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, hue, saturation, brightness);

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("AdjustHSB", ex);
            }
            return res;
        }

        /// <summary>
        /// Adjust contrast.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        /// <param name="detal">deta contrast value: -100 ~ 100.</param>
        public static bool AdjustContrast( System.Drawing.Bitmap bitmap, int detal )
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
                
                    // The contrast delta is forwarded without clamping to its documented range of -100
                    // to 100.
                    res = ImageProcessNativeMethods.AdjustContrast( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, detal );
                
                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("AdjustContrast", ex);
            }
            return res;
        }
        
        /// <summary>
        /// Sharpen the image.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        /// <param name="sharpenPercent">sharpen percent.</param>
        public static bool Sharpen( System.Drawing.Bitmap bitmap, int sharpenPercent )
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // The percent is forwarded as is. This wrapper does not check it for range.
                    res = ImageProcessNativeMethods.Sharpen( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, sharpenPercent );
                
                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("Sharpen", ex);
            }
            return res;
        }

        /// <summary>
        /// Skin enhance.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        public static bool SkinEnhance( System.Drawing.Bitmap bitmap )
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // The effect parameters are fixed here, so every call applies the same smoothing
                    // strength.
                    res = ImageProcessNativeMethods.SkinEnhance( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, 207, 208, 209, 0.3, 0.5 );
                
                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("SkinEnhance", ex);
            }            
            return res;
        }

        /// <summary>
        /// LOMO.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        public static bool Lomo( System.Drawing.Bitmap bitmap )
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // This wrapper calls the native Lomo2 routine, not a routine named Lomo.
                    res = ImageProcessNativeMethods.Lomo2( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp );
                
                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("Lomo", ex);
            }
            return res;
        }

        /// <summary>
        /// Grayscale.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param> 
        public static bool Grayscale( System.Drawing.Bitmap bitmap )
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{

                    res = ImageProcessNativeMethods.Grayscale( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp );

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("Grayscale", ex);
            }
            return res;
        }
        
        /// <summary>
        /// Old photo.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>  
        public static bool OldPhoto( System.Drawing.Bitmap bitmap )
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    res = ImageProcessNativeMethods.OldPhoto( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp );

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("OldPhoto", ex);
            }
            return res;
        }
     
        /// <summary>
        /// Soft glower.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        public static bool SoftGlower( System.Drawing.Bitmap bitmap)
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // The glow strength is fixed at 2.0 and is not exposed to callers.
                    res = ImageProcessNativeMethods.SoftGlower( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, 2.0f);

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("SoftGlower", ex);
            }
            return res;
        }

        /// <summary>
        /// Studio.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        public static bool Studio( System.Drawing.Bitmap bitmap)
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // The studio tone parameters are fixed, so callers cannot tune the effect.
                    res = ImageProcessNativeMethods.Studio( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, 255, 144, 30, 0.2, 0.1 );

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("Studio", ex);
            }
            return res;
        }

        /// <summary>
        /// NegativePrint.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        public static bool NegativePrint( System.Drawing.Bitmap bitmap)
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // The three per-call factors are fixed, so the negative-print look is the same for
                    // every image.
                    res = ImageProcessNativeMethods.NegativePrint( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, 0.5f, 0.3f, 0.4f );

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("NegativePrint", ex);
            }
            return res;
        }

        /// <summary>
        /// AutoAdjustLevels.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        public static bool AutoAdjustLevels( System.Drawing.Bitmap bitmap)
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    res = ImageProcessNativeMethods.AutoAdjustLevels( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp );

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("AutoAdjustLevels", ex);
            }
            return res;
        }

        /// <summary>
        /// Retro.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        public static bool Retro( System.Drawing.Bitmap bitmap)
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // The retro strength is fixed at 0.8 and is not exposed to callers.
                    res = ImageProcessNativeMethods.Retro( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, 0.8f );

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("Retro", ex);
            }
            return res;
        }

        /// <summary>
        /// Sketch.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        public static bool Sketch( System.Drawing.Bitmap bitmap)
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // The sketch settings are fixed, so every call produces the same sketch style.
                    res = ImageProcessNativeMethods.Sketch( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, 22, true);

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("Sketch", ex);
            }
            return res;
        }

        /// <summary>
        /// Resample the image.
        /// </summary>
        /// <param name="srcBitmap">The source image.</param>
        /// <param name="dstBitmap">Resampled.</param>
        public static bool Resample( System.Drawing.Bitmap srcBitmap, System.Drawing.Bitmap dstBitmap )
        {
            bool res = true;
            
            try{
                // dstBitmap must already have the target size, because the whole source is scaled
                // to fill it. For example, 800x600 drawn into a 400x300 destination is halved on
                // each axis.
                // The Graphics object holds a GDI+ handle, so it is released as soon as drawing
                // ends, also when drawing throws.
                using( System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage( dstBitmap ) ){
                    graph.DrawImage( srcBitmap, 0, 0, dstBitmap.Width, dstBitmap.Height );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("Resample", ex);
            }
            
            return res;
        }

        /// <summary>
        /// Mirror the image.
        /// </summary>
        /// <param name="bitmap">Source bitmap.</param>
        /// <param name="horOrVer">horOrVer == 1? Horizontal : Vertical.</param>
        public static bool Mirror( System.Drawing.Bitmap bitmap, bool horOrVer )
        {
            bool res = true;
            
            try{
                // lock bitmap
                System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits( new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try{
    
                    // The bool is passed through unchanged. Per the parameter doc, true selects a
                    // horizontal mirror and false a vertical one.
                    res = ImageProcessNativeMethods.Mirror( bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bpp, horOrVer );

                }finally{
                    // unlock bitmap, also when the native routine throws
                    bitmap.UnlockBits( bitmapData );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("Mirror", ex);
            }
            return res;
        }

        /// <summary>
        /// Clip the image.
        /// </summary>
        /// <param name="srcBitmap">Source bitmap.</param>
        /// <param name="dstBitmap">Clipped image.</param>
        /// <param name="startX">Start X.</param>
        /// <param name="startY">Start Y.</param>
        public static bool Clip( System.Drawing.Bitmap srcBitmap, System.Drawing.Bitmap dstBitmap, int startX, int startY )
        {   
            bool res = true;
            try{
                using( System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage( dstBitmap ) ){
                    // The crop size is set by dstBitmap itself. The source rectangle starting at
                    // (startX, startY) with the destination's width and height is copied 1:1 in pixel
                    // units. For example, start (100, 50) with a 200x150 destination copies source
                    // columns 100 to 299 and rows 50 to 199.
                    graph.DrawImage( srcBitmap, new System.Drawing.Rectangle(0, 0, dstBitmap.Width, dstBitmap.Height),
                        startX, startY, dstBitmap.Width, dstBitmap.Height,
                        System.Drawing.GraphicsUnit.Pixel );
                }
            }catch( System.Exception ex ){
                res = false;
                ExceptionLog("Clip", ex);
            }
            return res;
        }
    }
}
