/*
 * Stand-in for Windows' powrprof.dll, off Windows: the three functions that the provider calls and
 * nothing else. Each call reads its answer from the environment:
 *   POWRPROF_BATTERIES_PRESENT   1 when the device has a battery;
 *   POWRPROF_SLEEP_STATES        any of S1 S2 S3 S4 AoAc, separated by spaces or commas;
 *   POWRPROF_ACTIVE_SCHEME_NAME  the active power scheme's name (ASCII); unset, there is none.
 * powrprof.targets builds it into libpowrprof.so, which Mono's DllImport("powrprof.dll") loads.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_FILE_NOT_FOUND 2u
#define ERROR_MORE_DATA 234u
#define STATUS_NOT_IMPLEMENTED 0xC0000002u
#define STATUS_BUFFER_TOO_SMALL 0xC0000023u

/* SYSTEM_POWER_CAPABILITIES, each BOOLEAN a byte. */
typedef struct {
    uint8_t PowerButtonPresent, SleepButtonPresent, LidPresent, SystemS1, SystemS2, SystemS3, SystemS4;
    uint8_t SystemS5, HiberFilePresent, FullWake, VideoDimPresent, ApmPresent, UpsPresent, ThermalControl;
    uint8_t ProcessorThrottle, ProcessorMinThrottle, ProcessorMaxThrottle, FastSystemS4, Hiberboot;
    uint8_t WakeAlarmPresent, AoAc, DiskSpinDown, HiberFileType, AoAcConnectivitySupported, spare3[6];
    uint8_t SystemBatteriesPresent, BatteriesAreShortTerm;
    uint32_t BatteryScale[3][2];
    int32_t AcOnLineWake, SoftLidWake, RtcWake, MinDeviceWakeState, DefaultLowLatencyWake;
} SYSTEM_POWER_CAPABILITIES;

/* 1 when POWRPROF_SLEEP_STATES names the state. */
static uint8_t sleep_state(const char *state)
{
    const char *list = getenv("POWRPROF_SLEEP_STATES"), *p = list;
    size_t length = strlen(state);
    for (; p && (p = strstr(p, state)) != NULL; p += length)
        if ((p == list || strchr(" ,", p[-1])) && strchr(" ,", p[length]))
            return 1;
    return 0;
}

uint32_t CallNtPowerInformation(int level, void *input, uint32_t inputLength, void *output, uint32_t outputLength)
{
    SYSTEM_POWER_CAPABILITIES capabilities = {0};
    const char *batteries = getenv("POWRPROF_BATTERIES_PRESENT");
    (void)input; (void)inputLength;
    if (level != 4) /* SystemPowerCapabilities */
        return STATUS_NOT_IMPLEMENTED;
    if (output == NULL || outputLength < sizeof capabilities)
        return STATUS_BUFFER_TOO_SMALL;
    capabilities.SystemBatteriesPresent = batteries != NULL && strcmp(batteries, "1") == 0;
    capabilities.SystemS1 = sleep_state("S1");
    capabilities.SystemS2 = sleep_state("S2");
    capabilities.SystemS3 = sleep_state("S3");
    capabilities.SystemS4 = sleep_state("S4");
    capabilities.AoAc = sleep_state("AoAc");
    memcpy(output, &capabilities, sizeof capabilities);
    return 0;
}

/* The GUID comes from malloc, which Mono's Marshal.FreeHGlobal frees. */
uint32_t PowerGetActiveScheme(void *userRootPowerKey, void **activePolicyGuid)
{
    (void)userRootPowerKey;
    if (getenv("POWRPROF_ACTIVE_SCHEME_NAME") == NULL)
        return ERROR_FILE_NOT_FOUND;
    *activePolicyGuid = calloc(1, 16);
    return 0;
}

/* The name as NUL-terminated UTF-16; with no buffer, only the size it needs. */
uint32_t PowerReadFriendlyName(void *rootPowerKey, const void *schemeGuid, const void *subGroupGuid,
                               const void *settingGuid, uint8_t *buffer, uint32_t *bufferSize)
{
    const char *name = getenv("POWRPROF_ACTIVE_SCHEME_NAME");
    uint32_t needed = name ? (uint32_t)(strlen(name) + 1) * 2 : 0, given = *bufferSize;
    (void)rootPowerKey; (void)subGroupGuid; (void)settingGuid;
    if (schemeGuid == NULL || name == NULL)
        return ERROR_FILE_NOT_FOUND;
    *bufferSize = needed;
    if (buffer == NULL)
        return 0;
    if (given < needed)
        return ERROR_MORE_DATA;
    for (uint32_t i = 0; i < needed / 2; i++) {
        buffer[2 * i] = (uint8_t)name[i];
        buffer[2 * i + 1] = 0;
    }
    return 0;
}
