/* Device stand-in: the part that the USB receiver (SWHidApi.dll) and the network receiver
 * (SWNetApi.dll) share. A receiver is present while the text file named by its environment
 * variable can be read. Once its receive thread runs, the file's messages are handed to the
 * registered callback, one a line: "<delay in ms> <msg> <param1> <json>". A message that arrives
 * while no callback is registered is kept in the device cache. A receiver that needs its start-read
 * command drops the packets (msg 2) that arrive before it. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

typedef void (*receiver_callback)(int32_t msg, int32_t param1, const char *json);

typedef struct {
    const char *input_variable;
    volatile int open, generation, reading;
    int needs_start_read;
    receiver_callback volatile callback;
    uint8_t params[2][256], params_type[2], clock[6], white_list[256][4];
    uint16_t white_count;
    char cache[65535];
} receiver;

typedef struct { receiver *device; int generation; } receiver_run_arg;

static int receiver_present(receiver *r)
{
    const char *path = getenv(r->input_variable);
    return path && access(path, R_OK) == 0;
}

static int receiver_open(receiver *r)
{
    time_t now = time(NULL);
    struct tm *t = localtime(&now);
    if (!receiver_present(r))
        return 0;
    uint8_t clock[6] = { t->tm_year - 100, t->tm_mon + 1, t->tm_mday, t->tm_hour, t->tm_min, t->tm_sec };
    memcpy(r->clock, clock, 6);
    r->open = 1;
    return 1;
}

static void receiver_close(receiver *r)
{
    r->open = 0;
    r->generation++;
}

static int receiver_system_info(receiver *r, uint8_t *info)
{
    if (r->open)
        snprintf((char *)info, 256, "%s stand-in receiver", r->input_variable);
    return r->open;
}

/* which: 0 the device parameters, 1 the network parameters. */
static int receiver_read_params(receiver *r, int which, uint8_t *type, uint8_t *params, uint8_t length)
{
    *type = r->params_type[which];
    memcpy(params, r->params[which], length);
    return r->open;
}

static int receiver_set_params(receiver *r, int which, uint8_t type, const uint8_t *params, uint8_t length)
{
    if (!r->open)
        return 0;
    r->params_type[which] = type;
    memset(r->params[which], 0, 256);
    memcpy(r->params[which], params, length);
    return 1;
}

static int receiver_default_params(receiver *r, int which)
{
    return receiver_set_params(r, which, 0, (const uint8_t *)"", 0);
}

static int receiver_clock(receiver *r, uint8_t *to, const uint8_t *from)
{
    if (r->open)
        memcpy(to ? to : r->clock, to ? r->clock : from, 6);
    return r->open;
}

static int receiver_read_white_list(receiver *r, uint8_t *list, uint16_t *count)
{
    memcpy(list, r->white_list, r->white_count * 4);
    *count = r->white_count;
    return r->open;
}

static int receiver_write_white_list(receiver *r, const uint8_t *list, uint16_t count)
{
    for (uint16_t i = 0; r->open && i < count && r->white_count < 256; i++)
        memcpy(r->white_list[r->white_count++], list + i * 4, 4);
    return r->open;
}

/* entry NULL: the whole list. */
static int receiver_delete_white_list(receiver *r, const uint8_t *entry)
{
    uint16_t kept = 0;
    for (uint16_t i = 0; entry && i < r->white_count; i++)
        if (memcmp(r->white_list[i], entry, 4) != 0)
            memmove(r->white_list[kept++], r->white_list[i], 4);
    r->white_count = kept;
    return r->open;
}

static int receiver_get_cache(receiver *r, uint8_t *json, uint16_t *length)
{
    *length = (uint16_t)strlen(r->cache);
    memcpy(json, r->cache, *length);
    return r->open;
}

static int receiver_clear_cache(receiver *r)
{
    r->cache[0] = 0;
    return r->open;
}

static int receiver_release_callback(receiver *r)
{
    r->callback = NULL;
    return 1;
}

static int32_t receiver_set_callback(receiver *r, receiver_callback callback)
{
    r->callback = callback;
    return r->open;
}

static void *receiver_run(void *argument)
{
    receiver_run_arg run = *(receiver_run_arg *)argument;
    receiver *r = run.device;
    FILE *input = fopen(getenv(r->input_variable), "r");
    char line[8192];
    free(argument);
    while (input && fgets(line, sizeof line, input)) {
        int delay, msg, param1, offset = 0;
        if (sscanf(line, "%d %d %d %n", &delay, &msg, &param1, &offset) < 3)
            continue;
        line[strcspn(line, "\r\n")] = 0;
        usleep(delay * 1000);
        if (run.generation != r->generation)
            break;
        if (msg == 2 && r->needs_start_read && !r->reading)
            continue;
        receiver_callback callback = r->callback;
        if (callback)
            callback(msg, param1, line + offset);
        else if (strlen(r->cache) + strlen(line + offset) < sizeof r->cache)
            strcat(r->cache, line + offset);
    }
    if (input)
        fclose(input);
    return NULL;
}

static int receiver_start(receiver *r)
{
    pthread_t thread;
    receiver_run_arg *argument = malloc(sizeof *argument);
    if (!r->open) {
        free(argument);
        return 0;
    }
    argument->device = r;
    argument->generation = ++r->generation;
    pthread_create(&thread, NULL, receiver_run, argument);
    pthread_detach(thread);
    return 1;
}
