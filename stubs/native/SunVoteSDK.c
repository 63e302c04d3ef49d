/* Device stand-in for the SunVote base station's SDK, loaded as SunVoteSDK.dll and, through a link
 * to the same library, as SunVoteSDK_x64.dll, so both names share one state. While a vote runs,
 * the key presses of the file named by SUNVOTE_KEYS reach the key callback, one a line:
 * "<delay in ms> <KeyID> <keySN> <info>". License always refuses (returns 0). */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef void (*info_callback)(int base_id, int mode, const char *info);
typedef void (*key_callback)(int base_id, int key_id, const char *key_sn, int mode, float time, const char *info);
typedef void (*log_callback)(const char *info);

static info_callback connect_event, hd_param_event, vote_event;
static key_callback key_event;
static log_callback log_event;
static int base_id, log_on, vote_mode;
static volatile int vote_generation;
static char hd_params[256][256];

static void log_line(const char *what, int value)
{
    char line[128];
    snprintf(line, sizeof line, "%s %d", what, value);
    if (log_on && log_event)
        log_event(line);
}

void SetConnectEventCallBack(info_callback callback) { connect_event = callback; }
void SetHDParamEventCallBack(info_callback callback) { hd_param_event = callback; }
void SetVoteEventCallBack(info_callback callback) { vote_event = callback; }
void SetKeyEventCallBack(key_callback callback) { key_event = callback; }
void SetLogEventCallBack(log_callback callback) { log_event = callback; }
int SetLogOn(int enable) { log_on = enable; return 1; }
int CheckBaseConnection(void) { return base_id != 0; }

int Connect(int mode, const char *param)
{
    base_id = 1;
    log_line("Connect", mode);
    if (connect_event)
        connect_event(base_id, mode, param);
    return base_id;
}

int Disconnect(int id)
{
    if (id != base_id)
        return 0;
    base_id = 0;
    vote_generation++;
    log_line("Disconnect", id);
    if (connect_event)
        connect_event(id, 0, "");
    return 1;
}

int WriteHDParam(int id, int mode, const char *setting)
{
    if (!base_id || id != base_id || mode < 0 || mode > 255)
        return 0;
    snprintf(hd_params[mode], sizeof hd_params[mode], "%s", setting);
    log_line("WriteHDParam", mode);
    return 1;
}

int ReadHDParam(int id, int mode)
{
    if (!base_id || id != base_id || mode < 0 || mode > 255)
        return 0;
    log_line("ReadHDParam", mode);
    if (hd_param_event)
        hd_param_event(id, mode, hd_params[mode]);
    return 1;
}

static void *vote_run(void *argument)
{
    int generation = (int)(long)argument, delay, key_id, offset;
    float time = 0;
    char line[1024], key_sn[64];
    const char *path = getenv("SUNVOTE_KEYS");
    FILE *input = path ? fopen(path, "r") : NULL;
    while (input && fgets(line, sizeof line, input)) {
        offset = 0;
        if (sscanf(line, "%d %d %63s %n", &delay, &key_id, key_sn, &offset) < 3)
            continue;
        line[strcspn(line, "\r\n")] = 0;
        usleep(delay * 1000);
        time += delay / 1000.0f;
        if (generation != vote_generation)
            break;
        if (key_event)
            key_event(base_id, key_id, key_sn, vote_mode, time, line + offset);
    }
    if (input)
        fclose(input);
    return NULL;
}

int VoteStart2(int id, int mode, const char *setting)
{
    pthread_t thread;
    if (!base_id || id != base_id)
        return 0;
    vote_mode = mode;
    log_line("VoteStart", mode);
    if (vote_event)
        vote_event(id, mode, setting);
    pthread_create(&thread, NULL, vote_run, (void *)(long)++vote_generation);
    pthread_detach(thread);
    return 1;
}

int VoteStart(int mode, const char *setting) { return VoteStart2(base_id, mode, setting); }

int VoteStop2(int id)
{
    if (!base_id || id != base_id)
        return 0;
    vote_generation++;
    log_line("VoteStop", id);
    return 1;
}

int VoteStop(void) { return VoteStop2(base_id); }

int License(int mode, const char *info)
{
    log_line("License refused", mode);
    return 0;
}
