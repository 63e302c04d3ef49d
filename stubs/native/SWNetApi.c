/* Device stand-in for SWNetApi.dll, the network receiver. It opens no socket: the address and
 * port are only kept. Its messages come from the file named by SWNET_MESSAGES (see receiver.h);
 * with no such file the receiver cannot be reached and SWNet_OpenDevice fails. Packets arrive only
 * after SWNet_StartRead. */
#include "receiver.h"

static receiver net = { .input_variable = "SWNET_MESSAGES", .needs_start_read = 1 };
static char address[64];
static uint16_t port;

int SWNet_OpenDevice(const char *ip_address, uint16_t ip_port)
{
    snprintf(address, sizeof address, "%s", ip_address);
    port = ip_port;
    return receiver_open(&net);
}
void SWNet_CloseDevice(void) { receiver_close(&net); net.reading = 0; }
int SWNet_RebootDevice(void) { return net.open; }
int SWNet_StartRead(void) { return net.reading = net.open; }
int SWNet_StopRead(void) { net.reading = 0; return net.open; }
int SWNet_GetDeviceSystemInfo(uint8_t *info) { return receiver_system_info(&net, info); }
int SWNet_ReadDeviceParam(uint8_t *type, uint8_t *params, uint8_t length) { return receiver_read_params(&net, 0, type, params, length); }
int SWNet_SetDeviceParam(uint8_t type, const uint8_t *params, uint8_t length) { return receiver_set_params(&net, 0, type, params, length); }
int SWNet_DefaultDeviceParam(void) { return receiver_default_params(&net, 0); }
int SWNet_ReadDeviceNetParam(uint8_t *type, uint8_t *params, uint8_t length) { return receiver_read_params(&net, 1, type, params, length); }
int SWNet_SetDeviceNetParam(uint8_t type, const uint8_t *params, uint8_t length) { return receiver_set_params(&net, 1, type, params, length); }
int SWNet_DefaultDeviceNetParam(void) { return receiver_default_params(&net, 1); }
int SWNet_ReadDeviceTime(uint8_t *clock) { return receiver_clock(&net, clock, NULL); }
int SWNet_SetDeviceTime(const uint8_t *clock) { return receiver_clock(&net, NULL, clock); }
int SWNet_ReadWhiteList(uint8_t *list, uint16_t *count) { return receiver_read_white_list(&net, list, count); }
int SWNet_WriteWhiteList(const uint8_t *list, uint16_t count) { return receiver_write_white_list(&net, list, count); }
int SWNet_DeleteAllWhiteList(void) { return receiver_delete_white_list(&net, NULL); }
int SWNet_DeleteOneWhiteList(const uint8_t *entry) { return receiver_delete_white_list(&net, entry); }
int SWNet_GetDevCache(uint8_t *json, uint16_t *length) { return receiver_get_cache(&net, json, length); }
int SWNet_DelDevCacheCount(void) { return receiver_clear_cache(&net); }
int SWNet_InitCallBack(void) { return net.open; }
int SWNet_ReleaseCallBack(void) { return receiver_release_callback(&net); }
int SWNet_StartRecvThread(void) { return receiver_start(&net); }
int32_t SWNet_SetCallbackAddrWithJsonNoSort(receiver_callback callback) { return receiver_set_callback(&net, callback); }
