/*
 * Stand-in for Windows' dwmapi.dll, the Desktop Window Manager (see README), loaded by Mono as
 * libdwmapi.so and libDwmApi.so. It holds the glass colorization that ordinals #127 (get) and #131
 * (set) pass, and prints each new ColorizationColor as a hex line on standard error.
 * DwmIsCompositionEnabled answers 1, or 0 when STUB_COMPOSITION is 0.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    unsigned ColorizationColor;
    unsigned ColorizationAfterglow;
    unsigned ColorizationColorBalance;
    unsigned ColorizationAfterglowBalance;
    unsigned ColorizationBlurBalance;
    unsigned ColorizationGlassReflectionIntensity;
    unsigned ColorizationOpaqueBlend;
} DwmColorParams;

static DwmColorParams current = { 0xFF6B8EC6, 0xFF6B8EC6, 8, 43, 49, 50, 0 };

/* Mono looks an ordinal up by its literal name, so the symbols are named "#127" and "#131". */
int DwmpGetColorizationParameters(DwmColorParams *params) __asm__("\"#127\"");
int DwmpSetColorizationParameters(const DwmColorParams *params, int unknown) __asm__("\"#131\"");

int DwmpGetColorizationParameters(DwmColorParams *params)
{
    *params = current;
    return 0;
}

int DwmpSetColorizationParameters(const DwmColorParams *params, int unknown)
{
    (void)unknown;
    current = *params;
    fprintf(stderr, "%08X\n", current.ColorizationColor);
    return 0;
}

/* Mono calls it with no argument and takes the return value as the bool. */
int DwmIsCompositionEnabled(void)
{
    const char *s = getenv("STUB_COMPOSITION");
    return !(s && strcmp(s, "0") == 0);
}
