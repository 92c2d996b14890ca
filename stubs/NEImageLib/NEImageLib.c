/*
 * NEImageLib stand-in.
 * The native filter library that PhotoEdit's Wrapper/ImageProcessNativeMethods.cs imports
 * (DllImport "NEImageLib") cannot be had; this file replaces it with plain standard forms of
 * the 15 filters that Wrapper/ImageProcessWrapper.cs calls, written from those callers.
 * Built by tests/Phoebe.Tests into libNEImageLib.so:
 *     cc -shared -fPIC -O2 -o libNEImageLib.so NEImageLib.c -lm
 * Every filter works in place on a 32-bit BGRA buffer (also 24-bit BGR): width x height
 * pixels, rows stride bytes apart, bpp bytes a pixel; alpha is left alone. The return value
 * is a Win32 BOOL (the default marshalling of the C# bool): 1 done, 0 arguments refused.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>

typedef unsigned char u8;

#define PX(b, x, y) ((b) + (size_t)(y) * stride + (size_t)(x) * bpp)
#define FOR_PIXELS(b) for (int y = 0; y < height; y++) for (int x = 0; x < width; x++) { u8 *p = PX(b, x, y);
#define END_PIXELS }
#define LUMA(p) (0.114 * (p)[0] + 0.587 * (p)[1] + 0.299 * (p)[2])

static int Valid(const u8 *buf, int width, int height, int stride, int bpp)
{
    return buf && width > 0 && height > 0 && (bpp == 3 || bpp == 4) && stride >= width * bpp;
}

static u8 Clamp(double v)
{
    return v <= 0 ? 0 : v >= 255 ? 255 : (u8)(v + 0.5);
}

static void Put(u8 *p, double b, double g, double r)
{
    p[0] = Clamp(b); p[1] = Clamp(g); p[2] = Clamp(r);
}

/* Copies the B,G,R channels into a packed w*h*3 array (caller frees). */
static u8 *CopyBGR(u8 *buf, int width, int height, int stride, int bpp)
{
    u8 *c = malloc((size_t)width * height * 3);
    if (c)
        FOR_PIXELS(buf) memcpy(c + ((size_t)y * width + x) * 3, p, 3); END_PIXELS
    return c;
}

/* Box blur of radius r (edges clamped) on a packed w*h*n array, rows then columns. */
static int BoxBlur(u8 *a, int w, int h, int n, int r)
{
    int len = w > h ? w : h;
    u8 *line = malloc((size_t)len * n);
    if (!line)
        return 0;
    for (int pass = 0; pass < 2; pass++)
    {
        int cnt = pass ? h : w, lines = pass ? w : h;
        size_t step = pass ? (size_t)w * n : (size_t)n, lstep = pass ? (size_t)n : (size_t)w * n;
        for (int l = 0; l < lines; l++)
        {
            u8 *s = a + l * lstep;
            for (int i = 0; i < cnt; i++)
                memcpy(line + (size_t)i * n, s + i * step, n);
            for (int c = 0; c < n; c++)
            {
                long sum = 0;
                for (int k = -r; k <= r; k++)
                    sum += line[(size_t)(k < 0 ? 0 : k >= cnt ? cnt - 1 : k) * n + c];
                for (int i = 0; i < cnt; i++)
                {
                    s[i * step + c] = (u8)(sum / (2 * r + 1));
                    int out = i - r < 0 ? 0 : i - r, in = i + r + 1 >= cnt ? cnt - 1 : i + r + 1;
                    sum += line[(size_t)in * n + c] - line[(size_t)out * n + c];
                }
            }
        }
    }
    free(line);
    return 1;
}

/* RGB (0..1) <-> HSB/HSV, h in degrees. */
static void ToHSB(double r, double g, double b, double *h, double *s, double *v)
{
    double mx = fmax(r, fmax(g, b)), mn = fmin(r, fmin(g, b)), d = mx - mn;
    *v = mx;
    *s = mx > 0 ? d / mx : 0;
    if (d <= 0) *h = 0;
    else if (mx == r) *h = 60 * fmod((g - b) / d + 6, 6);
    else if (mx == g) *h = 60 * ((b - r) / d + 2);
    else *h = 60 * ((r - g) / d + 4);
}

static void FromHSB(double h, double s, double v, double *r, double *g, double *b)
{
    h = fmod(fmod(h, 360) + 360, 360) / 60;
    double c = v * s, x = c * (1 - fabs(fmod(h, 2) - 1)), m = v - c;
    int i = (int)h;
    double rr = (i == 0 || i == 5) ? c : (i == 1 || i == 4) ? x : 0;
    double gg = (i == 1 || i == 2) ? c : (i == 0 || i == 3) ? x : 0;
    double bb = (i == 3 || i == 4) ? c : (i == 2 || i == 5) ? x : 0;
    *r = rr + m; *g = gg + m; *b = bb + m;
}

/* level: fraction of the full range, -1 (black) ... 1 (white), added to every channel. */
int AdjustBrightness(u8 *buf, int width, int height, int stride, int bpp, double level)
{
    if (!Valid(buf, width, height, stride, bpp) || !(level >= -1 && level <= 1))
        return 0;
    FOR_PIXELS(buf) Put(p, p[0] + level * 255, p[1] + level * 255, p[2] + level * 255); END_PIXELS
    return 1;
}

/* Laplacian sharpening: c + percent/100 * (4c - 4 neighbours); 100 is the normal strength. */
int Sharpen(u8 *buf, int width, int height, int stride, int bpp, int sharpenPercent)
{
    if (!Valid(buf, width, height, stride, bpp) || sharpenPercent < 0 || sharpenPercent > 1000)
        return 0;
    u8 *c = CopyBGR(buf, width, height, stride, bpp);
    if (!c)
        return 0;
    double k = sharpenPercent / 100.0;
    FOR_PIXELS(buf)
        int xl = x ? x - 1 : x, xr = x + 1 < width ? x + 1 : x, yu = y ? y - 1 : y, yd = y + 1 < height ? y + 1 : y;
        double v[3];
        for (int ch = 0; ch < 3; ch++)
        {
            double m = c[((size_t)y * width + x) * 3 + ch];
            double nb = c[((size_t)y * width + xl) * 3 + ch] + c[((size_t)y * width + xr) * 3 + ch]
                + c[((size_t)yu * width + x) * 3 + ch] + c[((size_t)yd * width + x) * 3 + ch];
            v[ch] = m + k * (4 * m - nb);
        }
        Put(p, v[0], v[1], v[2]);
    END_PIXELS
    free(c);
    return 1;
}

/* detal -100 ... 100: scales the distance from mid-gray by (100 + detal) / 100. */
int AdjustContrast(u8 *buf, int width, int height, int stride, int bpp, int detal)
{
    if (!Valid(buf, width, height, stride, bpp) || detal < -100 || detal > 100)
        return 0;
    double f = (100 + detal) / 100.0;
    FOR_PIXELS(buf) Put(p, 128 + (p[0] - 128) * f, 128 + (p[1] - 128) * f, 128 + (p[2] - 128) * f); END_PIXELS
    return 1;
}

/* hue -360 ... 360 degrees turned; saturation and brightness -100 ... 100 percent changed. */
int AdjustHSB(u8 *buf, int width, int height, int stride, int bpp, int hue, int saturation, int brightness)
{
    if (!Valid(buf, width, height, stride, bpp) || abs(hue) > 360 || abs(saturation) > 100 || abs(brightness) > 100)
        return 0;
    FOR_PIXELS(buf)
        double h, s, v, r, g, b;
        ToHSB(p[2] / 255.0, p[1] / 255.0, p[0] / 255.0, &h, &s, &v);
        s = fmin(1, s * (1 + saturation / 100.0));
        v = fmin(1, v * (1 + brightness / 100.0));
        FromHSB(h + hue, s, v, &r, &g, &b);
        Put(p, b * 255, g * 255, r * 255);
    END_PIXELS
    return 1;
}

/*
 * Pixels near the skin colour (b, g, r) - nearer than threshold x the largest colour distance -
 * are smoothed with their 3x3 neighbours, then lightened (weight < 0) or darkened (weight > 0)
 * by |weight|, both in proportion to their nearness.
 */
int SkinEnhance(u8 *buf, int width, int height, int stride, int bpp, u8 b, u8 g, u8 r, double weight, double threshold)
{
    if (!Valid(buf, width, height, stride, bpp) || !(threshold > 0 && threshold <= 1) || !(fabs(weight) <= 1))
        return 0;
    u8 *c = CopyBGR(buf, width, height, stride, bpp);
    if (!c || !BoxBlur(c, width, height, 3, 1))
    {
        free(c);
        return 0;
    }
    double reach = threshold * sqrt(3 * 255.0 * 255.0);
    FOR_PIXELS(buf)
        double db = p[0] - b, dg = p[1] - g, dr = p[2] - r;
        double k = 1 - sqrt(db * db + dg * dg + dr * dr) / reach;
        if (k <= 0)
            continue;
        const u8 *m = c + ((size_t)y * width + x) * 3;
        double v[3];
        for (int ch = 0; ch < 3; ch++)
        {
            v[ch] = p[ch] + k * (m[ch] - p[ch]);
            v[ch] += weight < 0 ? -weight * k * (255 - v[ch]) : -weight * k * v[ch];
        }
        Put(p, v[0], v[1], v[2]);
    END_PIXELS
    free(c);
    return 1;
}

/* Lomo: S-curve contrast, a cyan cast in the shadows and a dark vignette. */
int Lomo2(u8 *buf, int width, int height, int stride, int bpp)
{
    if (!Valid(buf, width, height, stride, bpp))
        return 0;
    double cx = (width - 1) / 2.0, cy = (height - 1) / 2.0, dmax = sqrt(cx * cx + cy * cy) + 1;
    FOR_PIXELS(buf)
        double d = sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)) / dmax, vig = 1 - 0.6 * d * d;
        double v[3];
        for (int ch = 0; ch < 3; ch++)
        {
            double t = p[ch] / 255.0;
            t = t < 0.5 ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            v[ch] = t * 255 * vig;
        }
        Put(p, v[0] * 1.05, v[1] * 1.02, v[2] * 0.95);
    END_PIXELS
    return 1;
}

int Grayscale(u8 *buf, int width, int height, int stride, int bpp)
{
    if (!Valid(buf, width, height, stride, bpp))
        return 0;
    FOR_PIXELS(buf) double l = LUMA(p); Put(p, l, l, l); END_PIXELS
    return 1;
}

/* Sepia tone. */
int OldPhoto(u8 *buf, int width, int height, int stride, int bpp)
{
    if (!Valid(buf, width, height, stride, bpp))
        return 0;
    FOR_PIXELS(buf)
        double b = p[0], g = p[1], r = p[2];
        Put(p, 0.272 * r + 0.534 * g + 0.131 * b, 0.349 * r + 0.686 * g + 0.168 * b, 0.393 * r + 0.769 * g + 0.189 * b);
    END_PIXELS
    return 1;
}

/* Soft glow: a blurred copy (box radius `radius`) laid over the picture in screen mode. */
int SoftGlower(u8 *buf, int width, int height, int stride, int bpp, float radius)
{
    if (!Valid(buf, width, height, stride, bpp) || !(radius >= 0 && radius <= 100))
        return 0;
    u8 *c = CopyBGR(buf, width, height, stride, bpp);
    if (!c || !BoxBlur(c, width, height, 3, (int)ceilf(radius)))
    {
        free(c);
        return 0;
    }
    FOR_PIXELS(buf)
        const u8 *m = c + ((size_t)y * width + x) * 3;
        Put(p, 255 - (255 - p[0]) * (255 - m[0]) / 255.0, 255 - (255 - p[1]) * (255 - m[1]) / 255.0,
            255 - (255 - p[2]) * (255 - m[2]) / 255.0);
    END_PIXELS
    free(c);
    return 1;
}

/* Studio light: saturation raised by satAddRatio, lightness by lightAddRatio, and a wash of the
   render colour (b, g, r) in proportion to each pixel's lightness at strength satAddRatio. */
int Studio(u8 *buf, int width, int height, int stride, int bpp, int b, int g, int r, double satAddRatio, double lightAddRatio)
{
    if (!Valid(buf, width, height, stride, bpp) || b < 0 || b > 255 || g < 0 || g > 255 || r < 0 || r > 255
        || !(satAddRatio >= 0 && satAddRatio <= 1) || !(lightAddRatio >= -1 && lightAddRatio <= 1))
        return 0;
    int col[3] = { b, g, r };
    FOR_PIXELS(buf)
        double l = LUMA(p), v[3];
        for (int ch = 0; ch < 3; ch++)
        {
            v[ch] = l + (p[ch] - l) * (1 + satAddRatio);
            v[ch] += lightAddRatio * (lightAddRatio > 0 ? 255 - v[ch] : v[ch]);
            v[ch] += satAddRatio * (col[ch] * l / 255 - v[ch]);
        }
        Put(p, v[0], v[1], v[2]);
    END_PIXELS
    return 1;
}

/* Photographic negative: every colour channel inverted. The three factors the wrapper passes
   have no described role; the plain negative does not need them. */
int NegativePrint(u8 *buf, int width, int height, int stride, int bpp, float a1, float a2, float a3)
{
    (void)a1; (void)a2; (void)a3;
    if (!Valid(buf, width, height, stride, bpp))
        return 0;
    FOR_PIXELS(buf) p[0] = 255 - p[0]; p[1] = 255 - p[1]; p[2] = 255 - p[2]; END_PIXELS
    return 1;
}

/* Auto levels: each channel stretched so that its darkest and brightest 0.5% reach 0 and 255. */
int AutoAdjustLevels(u8 *buf, int width, int height, int stride, int bpp)
{
    if (!Valid(buf, width, height, stride, bpp))
        return 0;
    long hist[3][256] = { { 0 } }, cut = (long)width * height / 200;
    FOR_PIXELS(buf) hist[0][p[0]]++; hist[1][p[1]]++; hist[2][p[2]]++; END_PIXELS
    int lo[3], hi[3];
    for (int ch = 0; ch < 3; ch++)
    {
        long n = 0;
        for (lo[ch] = 0; lo[ch] < 255 && (n += hist[ch][lo[ch]]) <= cut; lo[ch]++);
        n = 0;
        for (hi[ch] = 255; hi[ch] > 0 && (n += hist[ch][hi[ch]]) <= cut; hi[ch]--);
    }
    FOR_PIXELS(buf)
        for (int ch = 0; ch < 3; ch++)
            if (hi[ch] > lo[ch])
                p[ch] = Clamp((p[ch] - lo[ch]) * 255.0 / (hi[ch] - lo[ch]));
    END_PIXELS
    return 1;
}

/* Retro: a faded, warm, half-desaturated look, mixed with the picture at strength alpha. */
int Retro(u8 *buf, int width, int height, int stride, int bpp, float alpha)
{
    if (!Valid(buf, width, height, stride, bpp) || !(alpha >= 0 && alpha <= 1))
        return 0;
    static const double warm[3] = { -20, 10, 20 };
    FOR_PIXELS(buf)
        double l = LUMA(p), v[3];
        for (int ch = 0; ch < 3; ch++)
        {
            double t = 0.85 * ((p[ch] + l) / 2 + warm[ch]) + 25;
            v[ch] = p[ch] + alpha * (t - p[ch]);
        }
        Put(p, v[0], v[1], v[2]);
    END_PIXELS
    return 1;
}

/*
 * Pencil sketch: the inverted gray picture is blurred (box radius `radius`) and colour-dodged
 * onto the picture. isSketch keeps the picture's colours in the strokes (colour sketch);
 * otherwise the sketch is gray.
 */
int Sketch(u8 *buf, int width, int height, int stride, int bpp, int radius, int isSketch)
{
    if (!Valid(buf, width, height, stride, bpp) || radius < 1 || radius > 1000)
        return 0;
    u8 *inv = malloc((size_t)width * height);
    if (!inv)
        return 0;
    FOR_PIXELS(buf) inv[(size_t)y * width + x] = 255 - Clamp(LUMA(p)); END_PIXELS
    if (!BoxBlur(inv, width, height, 1, radius))
    {
        free(inv);
        return 0;
    }
    FOR_PIXELS(buf)
        double d = 255.0 / (256 - inv[(size_t)y * width + x]), l = LUMA(p);
        if (isSketch)
            Put(p, p[0] * d, p[1] * d, p[2] * d);
        else
            Put(p, l * d, l * d, l * d);
    END_PIXELS
    free(inv);
    return 1;
}

/* horOrVer true: left-right mirror; false: top-bottom. */
int Mirror(u8 *buf, int width, int height, int stride, int bpp, int horOrVer)
{
    if (!Valid(buf, width, height, stride, bpp))
        return 0;
    u8 t[4];
    if (horOrVer)
    {
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width / 2; x++)
            {
                u8 *a = PX(buf, x, y), *b = PX(buf, width - 1 - x, y);
                memcpy(t, a, bpp); memcpy(a, b, bpp); memcpy(b, t, bpp);
            }
    }
    else
    {
        u8 *row = malloc((size_t)width * bpp);
        if (!row)
            return 0;
        for (int y = 0; y < height / 2; y++)
        {
            u8 *a = PX(buf, 0, y), *b = PX(buf, 0, height - 1 - y);
            memcpy(row, a, (size_t)width * bpp); memcpy(a, b, (size_t)width * bpp); memcpy(b, row, (size_t)width * bpp);
        }
        free(row);
    }
    return 1;
}
