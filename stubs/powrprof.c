/*
 * Stand-in for Windows' powrprof.dll, for running the provider off Windows. It holds the three
 * functions that the provider calls and nothing else, and reads its answers from environment
 * variables at each call:
 *   POWRPROF_BATTERIES_PRESENT   1 when the device has a battery (SystemBatteriesPresent);
 *   POWRPROF_SLEEP_STATES        the supported sleep states, any of S1 S2 S3 S4 AoAc, separated
 *                                by spaces or commas;
 *   POWRPROF_ACTIVE_SCHEME_NAME  the active power scheme's friendly name (ASCII); unset, there is no
 *                                active scheme and PowerGetActiveScheme fails.
 * stubs/powrprof.targets builds it into libpowrprof.so beside a program's output, where Mono's
 * DllImport("powrprof.dll") finds it.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define STATUS_SUCCESS 0x00000000u
#define STATUS_NOT_IMPLEMENTED 0xC0000002u
#define STATUS_BUFFER_TOO_SMALL 0xC0000023u
#define ERROR_SUCCESS 0u
#define ERROR_FILE_NOT_FOUND 2u
#define ERROR_MORE_DATA 234u
#define SYSTEM_POWER_CAPABILITIES_LEVEL 4

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

/* SYSTEM_POWER_CAPABILITIES, each BOOLEAN a byte. */
typedef struct {
    uint8_t PowerButtonPresent, SleepButtonPresent, LidPresent;
    uint8_t SystemS1, SystemS2, SystemS3, SystemS4, SystemS5;
    uint8_t HiberFilePresent, FullWake, VideoDimPresent, ApmPresent, UpsPresent, ThermalControl;
    uint8_t ProcessorThrottle, ProcessorMinThrottle, ProcessorMaxThrottle;
    uint8_t FastSystemS4, Hiberboot, WakeAlarmPresent, AoAc, DiskSpinDown, HiberFileType;
    uint8_t AoAcConnectivitySupported, spare3[6], SystemBatteriesPresent, BatteriesAreShortTerm;
    struct { uint32_t Granularity, Capacity; } BatteryScale[3];
    int32_t AcOnLineWake, SoftLidWake, RtcWake, MinDeviceWakeState, DefaultLowLatencyWake;
} SYSTEM_POWER_CAPABILITIES;

/* 1 when the list in POWRPROF_SLEEP_STATES names the state. */
static uint8_t has_sleep_state(const char *state)
{
    const char *list = getenv("POWRPROF_SLEEP_STATES");
    size_t length = strlen(state);
    for (const char *p = list; p && (p = strstr(p, state)) != NULL; p += length) {
        int starts = p == list || p[-1] == ' ' || p[-1] == ',';
        int ends = p[length] == '\0' || p[length] == ' ' || p[length] == ',';
        if (starts && ends)
            return 1;
    }
    return 0;
}

uint32_t CallNtPowerInformation(int level, void *input, uint32_t inputLength, void *output, uint32_t outputLength)
{
    (void)input; (void)inputLength;
    if (level != SYSTEM_POWER_CAPABILITIES_LEVEL)
        return STATUS_NOT_IMPLEMENTED;
    if (output == NULL || outputLength < sizeof(SYSTEM_POWER_CAPABILITIES))
        return STATUS_BUFFER_TOO_SMALL;
    SYSTEM_POWER_CAPABILITIES capabilities = {0};
    const char *batteries = getenv("POWRPROF_BATTERIES_PRESENT");
    capabilities.SystemBatteriesPresent = batteries != NULL && strcmp(batteries, "1") == 0;
    capabilities.SystemS1 = has_sleep_state("S1");
    capabilities.SystemS2 = has_sleep_state("S2");
    capabilities.SystemS3 = has_sleep_state("S3");
    capabilities.SystemS4 = has_sleep_state("S4");
    capabilities.AoAc = has_sleep_state("AoAc");
    memcpy(output, &capabilities, sizeof capabilities);
    return STATUS_SUCCESS;
}

/* The GUID is allocated with malloc, which the caller's Marshal.FreeHGlobal frees off Windows. */
uint32_t PowerGetActiveScheme(void *userRootPowerKey, GUID **activePolicyGuid)
{
    (void)userRootPowerKey;
    if (getenv("POWRPROF_ACTIVE_SCHEME_NAME") == NULL)
        return ERROR_FILE_NOT_FOUND;
    *activePolicyGuid = calloc(1, sizeof(GUID));
    return ERROR_SUCCESS;
}

/* The name as a NUL-terminated UTF-16 string; with no buffer, only the size it needs. */
uint32_t PowerReadFriendlyName(void *rootPowerKey, const GUID *schemeGuid, const GUID *subGroupGuid,
                               const GUID *settingGuid, uint8_t *buffer, uint32_t *bufferSize)
{
    (void)rootPowerKey; (void)subGroupGuid; (void)settingGuid;
    const char *name = getenv("POWRPROF_ACTIVE_SCHEME_NAME");
    if (schemeGuid == NULL || name == NULL)
        return ERROR_FILE_NOT_FOUND;
    uint32_t needed = (uint32_t)(strlen(name) + 1) * 2;
    if (buffer != NULL && *bufferSize < needed) {
        *bufferSize = needed;
        return ERROR_MORE_DATA;
    }
    *bufferSize = needed;
    if (buffer != NULL)
        for (uint32_t i = 0; i < needed / 2; i++) {
            buffer[2 * i] = (uint8_t)name[i];
            buffer[2 * i + 1] = 0;
        }
    return ERROR_SUCCESS;
}
