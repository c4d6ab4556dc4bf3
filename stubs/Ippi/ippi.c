/* Stand-in for the native Ippi library, written from the DllImports in
 * 002_WelleviaImaging/src/ImagePainter.cs. Built with gcc into libIppi.so. */
#include <math.h>
#include <stddef.h>

typedef struct { int width, height; } IppiSize;
typedef struct { int x, y, width, height; } IppiRect;

enum { StsNoErr = 0, StsSizeErr = -6, StsNullPtrErr = -8 };
enum { INTER_NN = 1 };

static int m_Threads = 1;

const char *ippGetStatusString(int status) {
    switch (status) {
    case StsNoErr: return "No errors";
    case StsSizeErr: return "Wrong value of the data size";
    case StsNullPtrErr: return "Null pointer error";
    default: return "Unknown status";
    }
}

int ippGetNumThreads(int *number) {
    if (!number) return StsNullPtrErr;
    *number = m_Threads;
    return StsNoErr;
}

int ippSetNumThreads(int number) {
    if (number < 1) return StsSizeErr;
    m_Threads = number;
    return StsNoErr;
}

int ippiConvert_16u8u_C1R(const unsigned short *src, int srcStep, unsigned char *dst, int dstStep, IppiSize roi) {
    if (!src || !dst) return StsNullPtrErr;
    if (roi.width <= 0 || roi.height <= 0) return StsSizeErr;
    /* Forward order lets dst overlay src: byte x is written after the sample at 2x is read. */
    for (int y = 0; y < roi.height; y++) {
        const unsigned short *s = (const unsigned short *) ((const char *) src + (size_t) y * srcStep);
        unsigned char *d = dst + (size_t) y * dstStep;
        for (int x = 0; x < roi.width; x++) d[x] = s[x] > 255 ? 255 : (unsigned char) s[x];
    }
    return StsNoErr;
}

int ippiDup_8u_C1C3R(const unsigned char *src, int srcStep, unsigned char *dst, int dstStep, IppiSize roi) {
    if (!src || !dst) return StsNullPtrErr;
    if (roi.width <= 0 || roi.height <= 0) return StsSizeErr;
    for (int y = 0; y < roi.height; y++) {
        const unsigned char *s = src + (size_t) y * srcStep;
        unsigned char *d = dst + (size_t) y * dstStep;
        for (int x = 0; x < roi.width; x++) d[3 * x] = d[3 * x + 1] = d[3 * x + 2] = s[x];
    }
    return StsNoErr;
}

/* Maps v through the first segment [levels[k], levels[k + 1]) that holds it; v outside every
 * segment is returned unchanged. */
static int Lut(int v, const int *values, const int *levels, int count) {
    for (int k = 0; k + 1 < count; k++)
        if (levels[k] <= v && v < levels[k + 1])
            return values[k] + (int) ((long long) (v - levels[k]) * (values[k + 1] - values[k]) /
                                      (levels[k + 1] - levels[k]));
    return v;
}

#define LUT_LINEAR(name, T)                                                                       \
    int name(T *srcDst, int step, IppiSize roi, const int *values, const int *levels, int count) { \
        if (!srcDst || !values || !levels) return StsNullPtrErr;                                  \
        if (roi.width <= 0 || roi.height <= 0 || count < 2) return StsSizeErr;                    \
        for (int y = 0; y < roi.height; y++) {                                                    \
            T *p = (T *) ((char *) srcDst + (size_t) y * step);                                   \
            for (int x = 0; x < roi.width; x++) p[x] = (T) Lut(p[x], values, levels, count);      \
        }                                                                                         \
        return StsNoErr;                                                                          \
    }

LUT_LINEAR(ippiLUT_Linear_16u_C1IR, unsigned short)
LUT_LINEAR(ippiLUT_Linear_16s_C1IR, short)

/* The resize needs no work buffer; one row of doubles is reported so callers allocate a block. */
int ippiResizeGetBufSize(IppiRect srcRoi, IppiRect dstRoi, int channels, int interpolation, int *size) {
    if (!size) return StsNullPtrErr;
    if (srcRoi.width <= 0 || srcRoi.height <= 0 || dstRoi.width <= 0 || dstRoi.height <= 0 ||
        channels < 1)
        return StsSizeErr;
    *size = dstRoi.width * channels * (int) sizeof(double);
    return StsNoErr;
}

static int Clamp(int v, int lo, int hi) { return v < lo ? lo : v > hi ? hi : v; }

/* Destination pixel (x, y) in dstRoi takes the source at ((x - xShift) / xFactor,
 * (y - yShift) / yFactor), clamped into srcRoi cut to the image. */
#define RESIZE(name, T, C)                                                                             \
    int name(const T *src, IppiSize srcSize, int srcStep, IppiRect srcRoi, T *dst, int dstStep,        \
             IppiRect dstRoi, double xFactor, double yFactor, double xShift, double yShift,            \
             int interpolation, unsigned char *buffer) {                                               \
        if (!src || !dst || !buffer) return StsNullPtrErr;                                             \
        int x0 = srcRoi.x > 0 ? srcRoi.x : 0, y0 = srcRoi.y > 0 ? srcRoi.y : 0;                        \
        int x1 = Clamp(srcRoi.x + srcRoi.width, 0, srcSize.width) - 1;                                 \
        int y1 = Clamp(srcRoi.y + srcRoi.height, 0, srcSize.height) - 1;                               \
        if (x1 < x0 || y1 < y0 || dstRoi.width <= 0 || dstRoi.height <= 0 || xFactor <= 0 ||           \
            yFactor <= 0)                                                                              \
            return StsSizeErr;                                                                         \
        for (int y = dstRoi.y; y < dstRoi.y + dstRoi.height; y++) {                                    \
            T *d = (T *) ((char *) dst + (size_t) y * dstStep);                                        \
            double sy = (y - yShift) / yFactor;                                                        \
            int ya = Clamp((int) floor(sy), y0, y1), yb = Clamp((int) floor(sy) + 1, y0, y1);          \
            double fy = sy - floor(sy);                                                                \
            if (interpolation == INTER_NN) ya = yb = Clamp((int) floor(sy + 0.5), y0, y1);             \
            const T *ra = (const T *) ((const char *) src + (size_t) ya * srcStep);                    \
            const T *rb = (const T *) ((const char *) src + (size_t) yb * srcStep);                    \
            for (int x = dstRoi.x; x < dstRoi.x + dstRoi.width; x++) {                                 \
                double sx = (x - xShift) / xFactor;                                                    \
                int xa = Clamp((int) floor(sx), x0, x1), xb = Clamp((int) floor(sx) + 1, x0, x1);      \
                double fx = sx - floor(sx);                                                            \
                if (interpolation == INTER_NN) xa = xb = Clamp((int) floor(sx + 0.5), x0, x1);         \
                for (int c = 0; c < C; c++) {                                                          \
                    double top = ra[xa * C + c] + (ra[xb * C + c] - ra[xa * C + c]) * fx;              \
                    double bottom = rb[xa * C + c] + (rb[xb * C + c] - rb[xa * C + c]) * fx;           \
                    d[x * C + c] = (T) floor(top + (bottom - top) * fy + 0.5);                         \
                }                                                                                      \
            }                                                                                          \
        }                                                                                              \
        return StsNoErr;                                                                               \
    }

RESIZE(ippiResizeSqrPixel_8u_C1R, unsigned char, 1)
RESIZE(ippiResizeSqrPixel_8u_C3R, unsigned char, 3)
RESIZE(ippiResizeSqrPixel_16u_C1R, unsigned short, 1)
RESIZE(ippiResizeSqrPixel_16s_C1R, short, 1)
