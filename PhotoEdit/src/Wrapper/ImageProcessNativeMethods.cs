using System;
using System.Runtime.InteropServices;

namespace Com.Zenvalor.Phoebe.PhotoEdit.Wrapper
{
    /// <summary>
    /// Native wrapper for NEImageLib
    /// </summary>
    public class ImageProcessNativeMethods
    {
        /// <summary>
        /// 调整亮度
        /// </summary>
        /// <param name="buf">位图缓存指针</param>
        /// <param name="width">位图宽度（像素数）</param>
        /// <param name="height">位图高度（像素数）</param>
        /// <param name="stride">位图缓冲的步伐（每行像素数据的字节数）</param>
        /// <param name="bpp">像素的位深（每个像素占多少位）</param>
        /// <param name="level">调整程度</param>
        /// <returns>处理成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "AdjustBrightness")]
        public static extern bool AdjustBrightness(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp, Double level);

        /// <summary>
        /// 锐利化一幅图像
        /// </summary>
        /// <param name="buf">位图缓存</param>
        /// <param name="width">位图宽度（以像素为单位）</param>
        /// <param name="height">位图高度（以像素为单位）</param>
        /// <param name="stride">位图缓冲的步伐（每行像素数据所占的字节数）</param>
        /// <param name="bpp">像素的位深（每个像素占多少位）</param>
        /// <param name="sharpenPercent">锐利化程度百分比，正常程度为100</param>
        /// <returns>处理成功返回True，否则为False</returns>
        [DllImport("NEImageLib", EntryPoint = "Sharpen")]
        public static extern bool Sharpen(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp, Int32 sharpenPercent);

        /// <summary>
        /// 调整对比度
        /// </summary>
        /// <param name="buf">图像缓冲指针</param>
        /// <param name="width">图像宽度（以像素为单位）</param>
        /// <param name="height">图像高度（以像素为单位）</param>
        /// <param name="stride">图像缓冲的步伐（每行像素数据所占的字节数）</param>
        /// <param name="bpp">像素的位深（每个像素占多少位）</param>
        /// <param name="detal">调整程度，负数减小对比度，正数加大对比度</param>
        /// <returns>处理成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "AdjustContrast")]
        public static extern bool AdjustContrast(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp, Int32 detal);

        /// <summary>
        /// 调整HSB参数
        /// </summary>
        /// <param name="buf">位图缓冲位置</param>
        /// <param name="width">位图宽度</param>
        /// <param name="height">位图高度度</param>
        /// <param name="stride">位图缓冲的步伐（每行像素数据所占的字节数）</param>
        /// <param name="bpp">像素的位深（每个像素占多少位）</param>
        /// <param name="hue">色调之，取值范围：-360 ... 360</param>
        /// <param name="saturation">饱和度值，取值范围：-100 ... 100</param>
        /// <param name="brightness">亮度值，取值范围：-100 ... 100</param>
        /// <returns>处理成功返回True，否则为False</returns>
        [DllImport("NEImageLib", EntryPoint = "AdjustHSB")]
        public static extern bool AdjustHSB(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp,
            Int32 hue, Int32 saturation, Int32 brightness);

        /// <summary>
        /// 皮肤增强
        /// </summary>
        /// <param name="buf">位图缓冲指针</param>
        /// <param name="width">位图缓冲的宽度（以像素为单位）</param>
        /// <param name="height">位图缓冲的高度（以像素为单位）</param>
        /// <param name="stride">位图缓存的步伐值（每行像素数据所占的字节数）</param>
        /// <param name="bpp">像素的位深（每个像素占多少位）</param>
        /// <param name="b">确定皮肤的颜色蓝色分量</param>
        /// <param name="g">确定皮肤的颜色绿色分量</param>
        /// <param name="r">确定皮肤的颜色红色分量</param>
        /// <param name="weight">调整阀值的步伐，负数变亮，正数变暗</param>
        /// <param name="threshold">阀值</param>
        /// <returns>处理成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "SkinEnhance")]
        public static extern bool SkinEnhance(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp,
            Byte b, Byte g, Byte r, Double weight, Double threshold);

        /// <summary>
        /// 电影效果
        /// </summary>
        /// <param name="buf">位图缓冲</param>
        /// <param name="width">位图宽度</param>
        /// <param name="height">位图高度</param>
        /// <param name="stride">位图缓冲步伐</param>
        /// <param name="bpp">位图像素深度</param>
        /// <param name="cyanEnhance">增强青色系程度，正常程度为0</param>
        /// <param name="colorWeaken">弱化全部色彩程度，正常程度为0</param>
        /// <param name="brightRatio">整体亮度提升程度，正常程度为0</param>
        /// <returns>处理成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "Lomo")]
        public static extern bool Lomo(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp,
            Double cyanEnhance, Double colorWeaken, Double brightRatio);

        /// <summary>
        /// Same in-place call shape as Lomo, but with no tuning arguments.
        /// </summary>
        [DllImport("NEImageLib", EntryPoint = "Lomo2")]
        public static extern bool Lomo2(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp);

        /// <summary>
        /// 灰度化
        /// </summary>
        /// <param name="buf">位图图像数据</param>
        /// <param name="width">位图图像宽度</param>
        /// <param name="height">位图图像宽度</param>
        /// <param name="stride">位图图像步伐</param>
        /// <param name="bpp">位图图像深度</param>
        /// <returns>处理成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "Grayscale")]
        public static extern bool Grayscale(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp);

        /// <summary>
        /// 老照片
        /// </summary>
        /// <param name="buf">位图缓冲</param>
        /// <param name="width">位图宽度</param>
        /// <param name="height">位图高度</param>
        /// <param name="stride">位图缓冲步伐</param>
        /// <param name="bpp">位图像素深度</param>
        /// <returns>处理成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "OldPhoto")]
        public static extern bool OldPhoto(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp);

        /// <summary>
        /// 柔和光效果
        /// </summary>
        /// <param name="buf">位图数据缓冲</param>
        /// <param name="width">位图宽度</param>
        /// <param name="height">位图高度</param>
        /// <param name="stride">位图缓冲</param>
        /// <param name="bpp">位图像素深度</param>
        /// <param name="radius">扩散程度</param>
        /// <returns>处理成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "SoftGlower")]
        public static extern bool SoftGlower(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp,
            Single radius);

        /// <summary>
        /// 摄影棚
        /// </summary>
        /// <param name="buf">位图缓冲地址</param>
        /// <param name="width">位图宽度</param>
        /// <param name="height">位图高度</param>
        /// <param name="stride">位图缓冲的步伐</param>
        /// <param name="bpp">位图像素深度</param>
        /// <param name="b">渲染颜色蓝色分量</param>
        /// <param name="g">渲染颜色绿色分量</param>
        /// <param name="r">渲染颜色红色分量</param>
        /// <param name="satAddRatio">渲染饱和度比值</param>
        /// <param name="lightAddRatio">渲染亮度比值</param>
        /// <returns>处理成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "Studio")]
        public static extern bool Studio(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp,
            Int32 b, Int32 g, Int32 r, Double satAddRatio, Double lightAddRatio);

        /// <summary>
        /// 底片效果
        /// </summary>
        /// <param name="buf">位图缓存</param>
        /// <param name="width">位图宽度</param>
        /// <param name="height">位图高度</param>
        /// <param name="stride">位图缓存的步伐</param>
        /// <param name="bpp">位图像素位深</param>
        /// <returns>处理成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "NegativePrint")]
        public static extern bool NegativePrint(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp,
            Single a1, Single a2, Single a3);

        /// <summary>
        /// 自动调整色阶
        /// </summary>
        /// <param name="buf">位图缓冲</param>
        /// <param name="width">位图宽度</param>
        /// <param name="height">位图高度</param>
        /// <param name="stride">位图缓冲的步伐</param>
        /// <param name="bpp">位图像素深度</param>
        /// <returns>处理成功返回True，失败返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "AutoAdjustLevels")]
        public static extern bool AutoAdjustLevels(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp);

        /// <summary>
        /// In-place filter that takes only the shared layout arguments.
        /// </summary>
        [DllImport("NEImageLib", EntryPoint = "BlueToGreen")]
        public static extern bool BlueToGreen(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp);

        /// <summary>
        /// In-place filter; alpha is passed as a single-precision float.
        /// </summary>
        [DllImport("NEImageLib", EntryPoint = "Retro")]
        public static extern bool Retro(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp, Single alpha);

        /// <summary>
        /// radius is an integer here, while SoftGlower takes a float; isSketch is a bool flag.
        /// </summary>
        [DllImport("NEImageLib", EntryPoint = "Sketch")]
        public static extern bool Sketch(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp, Int32 radius,
            Boolean isSketch);

        /// <summary>
        /// 镜像操作
        /// </summary>
        /// <param name="buf">位图缓冲</param>
        /// <param name="width">位图宽度</param>
        /// <param name="height">位图高度</param>
        /// <param name="stride">位图缓冲的步伐</param>
        /// <param name="bpp">位图像素深度</param>
        /// <param name="horOrVer">镜像创操作方向，真表示水平翻转，假表示垂直翻转</param>
        /// <returns>操作成功返回True，否则返回False</returns>
        // Mirror image in top down or left right.
        [DllImport("NEImageLib", EntryPoint = "Mirror")]
        public static extern bool Mirror(IntPtr buf, Int32 width, Int32 height, Int32 stride, Int32 bpp, Boolean horOrVer);
        
        /// <summary>
        /// 顺时针或者逆时针旋转90度.
        /// </summary>
        /// <param name="srcBuf">源位图缓冲</param>
        /// <param name="widthPixels">源位图的宽度，以像素为单位</param>
        /// <param name="heightPixels">源位图的高度，以像素为单位</param>
        /// <param name="dstBuf">目的位图缓冲</param>
        /// <param name="stride">位图缓冲的步伐</param>
        /// <param name="bpp">位图像素深度</param>
        /// <param name="clockwiseOrAnti">旋转方向，真表示顺时针，假表示逆时针</param>
        /// <returns>旋转操作成功返回True，否则则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "Rotate2")]
        public static extern bool Rotate2(IntPtr srcBuf, Int32 widthPixels, Int32 heightPixels, IntPtr dstBuf,
                    Int32 stride, Int32 bpp, Boolean clockwiseOrAnti);

        /// <summary>
        /// 尺寸缩放操作
        /// </summary>
        /// <param name="srcBuf">源位图缓冲</param>
        /// <param name="srcWidth">源位图的宽度</param>
        /// <param name="srcHeight">源位图的高度</param>
        /// <param name="srcStride">源位图的步伐</param>
        /// <param name="dstBuf">目的位图缓冲</param>
        /// <param name="dstWidth">目的位图的宽度</param>
        /// <param name="dstHeight">目的位图的高度</param>
        /// <param name="dstStride">目的位图的步伐</param>
        /// <param name="bpp">位图像素深度</param>
        /// <returns>操作成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "Resample")]
        public static extern bool Resample(IntPtr srcBuf, Int32 srcWidth, Int32 srcHeight, Int32 srcStride,
                    IntPtr dstBuf, Int32 dstWidth, Int32 dstHeight, Int32 dstStride, Int32 bpp);

        /// <summary>
        /// 截取图像
        /// </summary>
        /// <param name="srcBuf">源位图缓冲指针</param>
        /// <param name="widthPixels">源位图宽度</param>
        /// <param name="heightPixels">源位图高度</param>
        /// <param name="stride">位图缓冲的步伐</param>
        /// <param name="dstBuf">目的位图缓冲指针</param>
        /// <param name="dstWidthPixels">截取后位图宽度</param>
        /// <param name="dstHeightPixels">截取后位图高度</param>
        /// <param name="dstStride">截取后位位图步伐</param>
        /// <param name="bpp">位图像素深度</param>
        /// <param name="startX">起始截取点的横坐标（以像素为单位）</param>
        /// <param name="startY">起始截取点的纵坐标（以像素为单位）</param>
        /// <returns>截取成功返回True，否则返回False</returns>
        [DllImport("NEImageLib", EntryPoint = "Clip")]
        public static extern bool Clip(IntPtr srcBuf, Int32 widthPixels, Int32 heightPixels, Int32 stride,
            IntPtr dstBuf, Int32 dstWidthPixels, Int32 dstHeightPixels, Int32 dstStride, Int32 bpp,
            Int32 startX, Int32 startY);
    }
}
