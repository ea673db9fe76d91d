/*
 * Stand-in for SuperfineSDK.dll, the 3WN printer vendor's native slicing library that
 * ResinSlicerSdk (MiteZa/src/ResinSlicerSdk.cs) and SlicerBridge (MiteZa/src/SlicerBridge.cs) call
 * through P/Invoke for the ThreeWn (.3wn) print file. No registry serves that library. This is a
 * plain stand-in that lets the program's code run: it keeps what it is given (printer type, resin
 * data, session, temp folder, file name, model, profile name, thread number, layers handed over),
 * answers the getters from that, calls the layer callback as each layer is handed over and returns
 * 0, the success code ResinSlicerSdk.CheckResult expects. It is no slicing engine and writes no
 * print file (GeneratePrintFile writes nothing). Built by stubs/Stubs.csproj as
 * libSuperfineSDK.so, which Mono loads for DllImport("SuperfineSDK.dll").
 * Winapi and Cdecl are the same convention on x86-64 Linux.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef void (*layer_callback)(float progress);

static unsigned int printer_type;
static char *resin_name;       /* SetResinData */
static int resin_color, soft_id;
static double resin_density;
static int session_index = -1; /* Open / OpenSlicer */
static uint16_t *temp_directory, *file_name, *loaded_file;
static const void *triangles;
static unsigned int triangle_bytes;
static float stl_info[8];      /* SetSTLInfo_And_PrintCompensation, in the order given */
static char *profile_name;     /* SetResinName */
static int thread_number = 1;
static int layers_generated;

static char *copy(const char *s) { return s ? strdup(s) : NULL; }

static uint16_t *copy_utf16(const uint16_t *s)
{
    size_t n = 0;
    uint16_t *c;
    if (!s)
        return NULL;
    while (s[n])
        n++;
    c = malloc((n + 1) * sizeof(uint16_t));
    memcpy(c, s, (n + 1) * sizeof(uint16_t));
    return c;
}

int SetPrinterType(unsigned int type) { printer_type = type; return 0; }

int SetResinData(const char *name, int color, double density, int iSoftID)
{
    free(resin_name);
    resin_name = copy(name);
    resin_color = color;
    resin_density = density;
    soft_id = iSoftID;
    return 0;
}

int Open(int index) { session_index = index; layers_generated = 0; return 0; }
int OpenSlicer(int index) { return Open(index); }

int SetTempDirectory(const uint16_t *dir) { free(temp_directory); temp_directory = copy_utf16(dir); return 0; }
int SetFile(const uint16_t *name) { free(file_name); file_name = copy_utf16(name); return 0; }

int SetSTLInfo_And_PrintCompensation(const void *data, unsigned int count, float a, float b, float c,
    float d, float e, float f, float g, float h)
{
    float given[8] = { a, b, c, d, e, f, g, h };
    triangles = data;
    triangle_bytes = count;
    memcpy(stl_info, given, sizeof(given));
    return 0;
}

int SetResinName(const char *name) { free(profile_name); profile_name = copy(name); return 0; }
int SetThreadNumber(int number) { thread_number = number; return 0; }

/* Every task slot is free at once: nothing runs in the background here. */
int GetAvailableImageIndex(int number) { (void)number; return 0; }

/* Takes one layer and reports it done through the callback, if one is given. */
int GenerateLayerData(int layerIndex, int curIndex, const void *data, int size, layer_callback callback)
{
    (void)layerIndex; (void)curIndex; (void)data; (void)size;
    layers_generated++;
    if (callback)
        callback(1.0f);
    return 0;
}

/* Layers are taken as they are handed over, so all are finished already. */
int WaitAllFinished(int timeout) { (void)timeout; return 0; }

int GeneratePrintFile(void) { return 0; }

void Close(void) { session_index = -1; triangles = NULL; triangle_bytes = 0; }
void CloseSlicer(void) { Close(); }

int Load3wn(const uint16_t *path) { free(loaded_file); loaded_file = copy_utf16(path); return 0; }
int SaveTempFile(const uint16_t *path) { (void)path; return 0; }
void Close3wn(void) { free(loaded_file); loaded_file = NULL; }

void GetResinData(void *index, char *name, double *density)
{
    (void)index;
    if (name)
        strcpy(name, resin_name ? resin_name : "");
    if (density)
        *density = resin_density;
}

const char *GetResinMaterial(void) { return profile_name; }
/* Nothing given names a quality. */
const char *GetQuality(void) { return NULL; }
double GetLayerHeight(void) { return resin_density; }

void GetPrintData(int16_t *pixels, int *numbers, float *thickness)
{
    *pixels = (int16_t)session_index;
    *numbers = layers_generated;
    *thickness = (float)resin_density;
}

/* The last two values SetSTLInfo_And_PrintCompensation was given (the X and Y offsets). */
void GetCompensation(float *x, float *y) { *x = stl_info[6]; *y = stl_info[7]; }
