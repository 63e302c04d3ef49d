/* Device stand-in for ViKey.dll, the USB dongle, with the calls that SoftDog makes. The dongles are
 * the lines of the state file named by VIKEY_STATE, one a dongle: "<user password> <admin password>
 * <software ID>" (a missing ID is left out). With no such file no dongle is plugged in. Passwords and
 * the software ID are up to 8 bytes, as the dongle holds them; what the calls change is written back. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define VIKEY_SUCCESS 0x00000000u
#define VIKEY_ERROR_NO_VIKEY 0x80000001u
#define VIKEY_ERROR_INVALID_PASSWORD 0x80000002u
#define VIKEY_ERROR_NEED_FIND 0x80000003u
#define VIKEY_ERROR_INVALID_INDEX 0x80000004u
#define VIKEY_ERROR_NO_TAUTHORITY 0x8000000Au

typedef struct { char user[9], admin[9], soft_id[9]; int admin_logged_in; } dongle;

static dongle keys[16];
static uint32_t count;
static int found;

static void copy8(char *to, const uint8_t *from)
{
    memset(to, 0, 9);
    for (int i = 0; i < 8 && from[i]; i++)
        to[i] = (char)from[i];
}

static int save(void)
{
    const char *path = getenv("VIKEY_STATE");
    FILE *state = path ? fopen(path, "w") : NULL;
    if (!state)
        return 0;
    for (uint32_t i = 0; i < count; i++)
        fprintf(state, "%s %s %s\n", keys[i].user, keys[i].admin, keys[i].soft_id);
    fclose(state);
    return 1;
}

uint32_t VikeyFind(uint32_t *pdwCount)
{
    const char *path = getenv("VIKEY_STATE");
    FILE *state = path ? fopen(path, "r") : NULL;
    char line[128];
    count = 0;
    while (state && count < 16 && fgets(line, sizeof line, state)) {
        dongle *key = &keys[count];
        memset(key, 0, sizeof *key);
        if (sscanf(line, "%8s %8s %8s", key->user, key->admin, key->soft_id) >= 2)
            count++;
    }
    if (state)
        fclose(state);
    *pdwCount = count;
    found = count > 0;
    return found ? VIKEY_SUCCESS : VIKEY_ERROR_NO_VIKEY;
}

static uint32_t check(uint16_t index)
{
    if (!found)
        return VIKEY_ERROR_NEED_FIND;
    return index < count ? VIKEY_SUCCESS : VIKEY_ERROR_INVALID_INDEX;
}

uint32_t VikeyAdminLogin(uint16_t index, const uint8_t *password)
{
    char given[9];
    uint32_t ret = check(index);
    if (ret != VIKEY_SUCCESS)
        return ret;
    copy8(given, password);
    keys[index].admin_logged_in = strcmp(given, keys[index].admin) == 0;
    return keys[index].admin_logged_in ? VIKEY_SUCCESS : VIKEY_ERROR_INVALID_PASSWORD;
}

uint32_t VikeySetSoftIDString(uint16_t index, const uint8_t *soft_id)
{
    uint32_t ret = check(index);
    if (ret != VIKEY_SUCCESS)
        return ret;
    if (!keys[index].admin_logged_in)
        return VIKEY_ERROR_NO_TAUTHORITY;
    copy8(keys[index].soft_id, soft_id);
    return save() ? VIKEY_SUCCESS : VIKEY_ERROR_NO_VIKEY;
}

uint32_t VikeyResetPassword(uint16_t index, const uint8_t *new_user, const uint8_t *new_admin)
{
    uint32_t ret = check(index);
    if (ret != VIKEY_SUCCESS)
        return ret;
    if (!keys[index].admin_logged_in)
        return VIKEY_ERROR_NO_TAUTHORITY;
    copy8(keys[index].user, new_user);
    copy8(keys[index].admin, new_admin);
    return save() ? VIKEY_SUCCESS : VIKEY_ERROR_NO_VIKEY;
}
