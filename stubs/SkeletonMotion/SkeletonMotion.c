/*
 * Stand-in for the native body-tracking library "SkeletonMotion" (a camera device plug-in that is
 * not rebuilt). It exports every function that MotionSkeleton imports. There is no camera: the
 * skeleton is whatever was last handed to the one extra export, _feedSkeleton, which the tests and
 * the start program call; until something is fed, every position is neutral (0.5) and every
 * activity is zero. Activities are measured over the last `duration` fed samples.
 */
#include <math.h>
#include <stddef.h>
#include <string.h>

#define HISTORY 256
#define MAX_HOTSPOTS 64
#define LOW_W 160
#define LOW_H 120
#define HIGH_W 640
#define HIGH_H 480

typedef struct { float bodyX, headX, headY, lHandX, lHandY, rHandX, rHandY, width; } Sample;
typedef struct { int id; float x1, y1, x2, y2; } HotSpot;
typedef struct { float r, g, b, a; } Color;

static int capturing;
static int highPreview;
static int rotate180;
static int displayType;
static Sample history[HISTORY];
static int fed;          /* samples fed since the last reset */
static int lastDrawn = -1;
static HotSpot hotspots[MAX_HOTSPOTS];
static int nextHotSpotId = 1;

static Sample neutral(void)
{
    Sample s = { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.25f };
    return s;
}

static Sample latest(void)
{
    return fed > 0 ? history[(fed - 1) % HISTORY] : neutral();
}

/* The extra export: one frame of the player's skeleton, in normalised image coordinates (y up). */
void _feedSkeleton(float bodyX, float headX, float headY, float lHandX, float lHandY, float rHandX, float rHandY, float width)
{
    Sample s = { bodyX, headX, headY, lHandX, lHandY, rHandX, rHandY, width };
    history[fed % HISTORY] = s;
    fed++;
}

static int window(int duration)
{
    if (duration < 1) duration = 1;
    if (duration > fed - 1) duration = fed - 1;
    if (duration > HISTORY - 1) duration = HISTORY - 1;
    return duration > 0 ? duration : 0;
}

#define FIELD(s, off) (*(const float *)((const char *)&(s) + (off)))

/* Sum of the absolute change of one coordinate over the last `duration` samples. */
static float movement(size_t offset, int duration)
{
    int n = window(duration);
    float sum = 0.f;
    for (int i = fed - n; i < fed; i++)
        sum += fabsf(FIELD(history[i % HISTORY], offset) - FIELD(history[(i - 1) % HISTORY], offset));
    return sum;
}

/* 1 when the test holds for one of the last `duration` samples. */
static int anySample(int duration, int (*test)(const Sample *))
{
    int n = duration < 1 ? 1 : duration;
    if (n > fed) n = fed;
    for (int i = fed - n; i < fed; i++)
        if (test(&history[i % HISTORY]))
            return 1;
    return 0;
}

static int rHandUp(const Sample *s) { return s->rHandY > s->headY; }
static int lHandUp(const Sample *s) { return s->lHandY > s->headY; }
static int rHandRight(const Sample *s) { return s->rHandX > s->bodyX + s->width / 2.f; }
static int lHandLeft(const Sample *s) { return s->lHandX < s->bodyX - s->width / 2.f; }

float _getBodyX(void) { return latest().bodyX; }
float _getHeadX(void) { return latest().headX; }
float _getHeadY(void) { return latest().headY; }
float _getRHandX(void) { return latest().rHandX; }
float _getRHandY(void) { return latest().rHandY; }
float _getLHandX(void) { return latest().lHandX; }
float _getLHandY(void) { return latest().lHandY; }
float _getWidth(void) { return latest().width; }
float _getCaptureFPS(void) { return capturing ? 30.f : 0.f; }

int _StartDeviceCapture(void)
{
    capturing = 1;
    return 0;
}

int _StopDeviceCapture(void)
{
    capturing = 0;
    return 0;
}

int _getOutputWidth(void) { return LOW_W; }
int _getOutputHeight(void) { return LOW_H; }
int _getHighOutputWidth(void) { return HIGH_W; }
int _getHighOutputHeight(void) { return HIGH_H; }
void _EnableHighPreview(int state) { highPreview = state; }
void _setRotate180(int rotate) { rotate180 = rotate; }
void _setOutputDisplayType(int type) { displayType = type; }

float _getActBody(int duration) { return movement(offsetof(Sample, bodyX), duration); }
float _getActBodyC(int duration) { return movement(offsetof(Sample, bodyX), duration) + movement(offsetof(Sample, headY), duration); }
float _getActRHandX(int duration) { return movement(offsetof(Sample, rHandX), duration); }
float _getActRHandY(int duration) { return movement(offsetof(Sample, rHandY), duration); }
float _getActLHandX(int duration) { return movement(offsetof(Sample, lHandX), duration); }
float _getActLHandY(int duration) { return movement(offsetof(Sample, lHandY), duration); }
int _getActisRHandUp(int duration) { return anySample(duration, rHandUp); }
int _getActisLHandUp(int duration) { return anySample(duration, lHandUp); }
int _getActisRHandRight(int duration) { return anySample(duration, rHandRight); }
int _getActisLHandLeft(int duration) { return anySample(duration, lHandLeft); }

/* Movement of every tracked point over the last second of samples. */
float _getGlobalActivity(void)
{
    return movement(offsetof(Sample, bodyX), 30) + movement(offsetof(Sample, headX), 30) + movement(offsetof(Sample, headY), 30)
        + movement(offsetof(Sample, lHandX), 30) + movement(offsetof(Sample, lHandY), 30)
        + movement(offsetof(Sample, rHandX), 30) + movement(offsetof(Sample, rHandY), 30);
}

void _reset(void)
{
    if (fed > 0)
    {
        history[0] = latest();
        fed = 1;
    }
    lastDrawn = -1;
}

static HotSpot *findHotSpot(int id)
{
    for (int i = 0; i < MAX_HOTSPOTS; i++)
        if (hotspots[i].id == id && id != 0)
            return &hotspots[i];
    return 0;
}

int _addHotSpot(float x1, float y1, float x2, float y2)
{
    HotSpot *h = 0;
    for (int i = 0; i < MAX_HOTSPOTS && !h; i++)
        if (hotspots[i].id == 0)
            h = &hotspots[i];
    if (!h)
        return -1;
    h->id = nextHotSpotId++;
    h->x1 = fminf(x1, x2); h->x2 = fmaxf(x1, x2);
    h->y1 = fminf(y1, y2); h->y2 = fmaxf(y1, y2);
    return h->id;
}

int _updateHotSpot(int id, float x1, float y1, float x2, float y2)
{
    HotSpot *h = findHotSpot(id);
    if (!h)
        return -1;
    h->x1 = fminf(x1, x2); h->x2 = fmaxf(x1, x2);
    h->y1 = fminf(y1, y2); h->y2 = fmaxf(y1, y2);
    return 0;
}

int _removeHotSpot(int id)
{
    HotSpot *h = findHotSpot(id);
    if (!h)
        return -1;
    h->id = 0;
    return 0;
}

static int inside(const HotSpot *h, float x, float y)
{
    return x >= h->x1 && x <= h->x2 && y >= h->y1 && y <= h->y2;
}

/* Share of the two hands that are inside the hot-spot in the latest sample (0, 0.5 or 1). */
float _testHotSpot(int id)
{
    HotSpot *h = findHotSpot(id);
    if (!h || fed == 0)
        return 0.f;
    Sample s = latest();
    return (inside(h, s.lHandX, s.lHandY) + inside(h, s.rHandX, s.rHandY)) / 2.f;
}

float _getBoundX1(void) { Sample s = latest(); return fminf(fminf(s.lHandX, s.rHandX), s.bodyX - s.width / 2.f); }
float _getBoundX2(void) { Sample s = latest(); return fmaxf(fmaxf(s.lHandX, s.rHandX), s.bodyX + s.width / 2.f); }
float _getBoundY1(void) { return 0.f; }
float _getBoundY2(void) { Sample s = latest(); return fmaxf(fmaxf(s.lHandY, s.rHandY), s.headY); }

/* Draws the preview: a dark frame with a bright dot for the head and each hand. Returns 1 when a
 * sample was fed since the last drawing, so the preview changed. */
static int draw(Color *out, int w, int h)
{
    if (!capturing || !out || w <= 0 || h <= 0)
        return 0;
    int changed = fed != lastDrawn;
    lastDrawn = fed;
    Color dark = { 0.1f, 0.1f, 0.1f, 1.f }, bright = { 1.f, 1.f, 1.f, 1.f };
    for (int i = 0; i < w * h; i++)
        out[i] = dark;
    Sample s = latest();
    float pts[3][2] = { { s.headX, s.headY }, { s.lHandX, s.lHandY }, { s.rHandX, s.rHandY } };
    for (int p = 0; p < 3; p++)
    {
        float x = rotate180 ? 1.f - pts[p][0] : pts[p][0], y = rotate180 ? 1.f - pts[p][1] : pts[p][1];
        int px = (int)(x * (w - 1)), py = (int)(y * (h - 1));
        for (int dy = -1; dy <= 1; dy++)
            for (int dx = -1; dx <= 1; dx++)
                if (px + dx >= 0 && px + dx < w && py + dy >= 0 && py + dy < h)
                    out[(py + dy) * w + px + dx] = bright;
    }
    return changed;
}

int _UpdateTexture(void *outcolors, int width, int height, float time)
{
    (void)time;
    return draw((Color *)outcolors, width, height);
}

int _UpdateTextureEx(int texId, void *outcolors, int width, int height, float time)
{
    (void)texId;
    (void)time;
    return draw((Color *)outcolors, width, height);
}
