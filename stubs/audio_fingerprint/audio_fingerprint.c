/* Stand-in for the film fingerprint library (libaudio_fingerprint): the AudioFingerprintManager_*
 * exports the app loads. A film's codes are one byte a second of film. The app hands a manager the
 * film's known codes, block by block, each at its time offset; the microphone hears the codes of
 * what plays in the room (FingerprintStub_Hear, which the host calls, as if the film played). While
 * listening, a manager looks for the longest run of the last codes heard inside one known block and
 * reports it in seconds: where in the block the run starts and ends, and where in its 30-second
 * listening window it was heard. */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

#define WINDOW 30

typedef struct {
    uint32_t offset;
    uint8_t *codes;
    uint32_t size;
} block;

typedef struct {
    const int32_t *microphone;
    int listening;
    block *blocks;
    int block_count;
    unsigned heard_seen;
    int score, time_start, time_end, record_start, record_end;
    uint32_t time_offset;
    int accepted;
} manager;

static uint8_t heard[WINDOW];
static int heard_count;
static unsigned heard_serial;

/* The microphone hears these codes now; it keeps the last 30 seconds. */
void FingerprintStub_Hear(const uint8_t *codes, uint32_t size)
{
    for (uint32_t i = 0; i < size; i++) {
        if (heard_count == WINDOW) {
            memmove(heard, heard + 1, WINDOW - 1);
            heard_count--;
        }
        heard[heard_count++] = codes[i];
    }
    heard_serial++;
}

/* The room is quiet again. */
void FingerprintStub_Silence(void)
{
    heard_count = 0;
    heard_serial++;
}

/* How many matches the app accepted. */
int FingerprintStub_Accepted(void *handle)
{
    return handle == NULL ? 0 : ((manager *)handle)->accepted;
}

void *AudioFingerprintManager_Make(void *microphone_configuration)
{
    manager *m;
    if (microphone_configuration == NULL)
        return NULL;
    m = calloc(1, sizeof(manager));
    if (m != NULL)
        m->microphone = microphone_configuration;
    return m;
}

void AudioFingerprintManager_Start(void *handle)
{
    manager *m = handle;
    if (m == NULL)
        return;
    m->listening = 1;
    m->heard_seen = heard_serial;
}

void AudioFingerprintManager_Stop(void *handle)
{
    if (handle != NULL)
        ((manager *)handle)->listening = 0;
}

void AudioFingerprintManager_Free(void *handle)
{
    manager *m = handle;
    if (m == NULL)
        return;
    for (int i = 0; i < m->block_count; i++)
        free(m->blocks[i].codes);
    free(m->blocks);
    free(m);
}

void AudioFingerprintManager_AddKnownCodesForTimeOffsetWithBinary(void *handle, uint32_t offset, const uint8_t *data, uint32_t size)
{
    manager *m = handle;
    block *grown;
    if (m == NULL || data == NULL)
        return;
    grown = realloc(m->blocks, sizeof(block) * (size_t)(m->block_count + 1));
    if (grown == NULL)
        return;
    m->blocks = grown;
    m->blocks[m->block_count].offset = offset;
    m->blocks[m->block_count].size = size;
    m->blocks[m->block_count].codes = malloc(size ? size : 1);
    memcpy(m->blocks[m->block_count].codes, data, size);
    m->block_count++;
}

/* Looks for the last codes heard, the longest run first, in each known block. */
int AudioFingerprintManager_HasNewMatch(void *handle)
{
    manager *m = handle;
    if (m == NULL || !m->listening || m->heard_seen == heard_serial)
        return 0;
    m->heard_seen = heard_serial;
    for (int length = heard_count; length > 0; length--) {
        const uint8_t *run = heard + heard_count - length;
        for (int b = 0; b < m->block_count; b++) {
            const block *k = &m->blocks[b];
            for (uint32_t at = 0; at + (uint32_t)length <= k->size; at++) {
                if (memcmp(k->codes + at, run, (size_t)length) == 0) {
                    m->score = length;
                    m->time_start = (int)at;
                    m->time_end = (int)at + length;
                    m->record_start = WINDOW - length;
                    m->record_end = WINDOW;
                    m->time_offset = k->offset;
                    return 1;
                }
            }
        }
    }
    return 0;
}

void AudioFingerprintManager_GetMatchDetails(void *handle, int *score, int *time_start, int *time_end, int *record_start, int *record_end,
                                             uint32_t *time_offset, uint32_t *proc_offset)
{
    manager *m = handle;
    *score = m == NULL ? 0 : m->score;
    *time_start = m == NULL ? 0 : m->time_start;
    *time_end = m == NULL ? 0 : m->time_end;
    *record_start = m == NULL ? 0 : m->record_start;
    *record_end = m == NULL ? 0 : m->record_end;
    *time_offset = m == NULL ? 0 : m->time_offset;
    *proc_offset = 0;
}

void AudioFingerprintManager_SuccessfulMatch(void *handle, uint32_t offset, int was_successful)
{
    manager *m = handle;
    if (m != NULL && was_successful)
        m->accepted++;
}
