/* Device stand-in for SWHidApi.dll, the USB receiver of answer keypads and buzzers.
 * Its messages come from the file named by SWHID_MESSAGES (see receiver.h); with no such file
 * no receiver is plugged in. */
#include "receiver.h"

static receiver usb = { .input_variable = "SWHID_MESSAGES" };

void SWHid_DllInt(void) { }
int SWHid_GetUsbCount(void) { return receiver_present(&usb); }
int SWHid_GetUsbInfo(uint16_t index, uint8_t *info)
{
    if (index >= SWHid_GetUsbCount())
        return 0;
    snprintf((char *)info, 256, "USB receiver %d", index);
    return 1;
}
int SWHid_OpenDevice(uint16_t index) { return index < SWHid_GetUsbCount() && receiver_open(&usb); }
void SWHid_CloseDevice(void) { receiver_close(&usb); usb.reading = 0; }
int SWHid_RebootDevice(void) { return usb.open; }
int SWHid_StartRead(void) { return usb.reading = usb.open; }
int SWHid_StopRead(void) { usb.reading = 0; return usb.open; }
int SWHid_GetDeviceSystemInfo(uint8_t *info) { return receiver_system_info(&usb, info); }
int SWHid_ReadDeviceParam(uint8_t *type, uint8_t *params, uint8_t length) { return receiver_read_params(&usb, 0, type, params, length); }
int SWHid_SetDeviceParam(uint8_t type, const uint8_t *params, uint8_t length) { return receiver_set_params(&usb, 0, type, params, length); }
int SWHid_DefaultDeviceParam(void) { return receiver_default_params(&usb, 0); }
int SWHid_ReadDeviceTime(uint8_t *clock) { return receiver_clock(&usb, clock, NULL); }
int SWHid_SetDeviceTime(const uint8_t *clock) { return receiver_clock(&usb, NULL, clock); }
int SWHid_ReadWhiteList(uint8_t *list, uint16_t *count) { return receiver_read_white_list(&usb, list, count); }
int SWHid_WriteWhiteList(const uint8_t *list, uint16_t count) { return receiver_write_white_list(&usb, list, count); }
int SWHid_DeleteAllWhiteList(void) { return receiver_delete_white_list(&usb, NULL); }
int SWHid_DeleteOneWhiteList(const uint8_t *entry) { return receiver_delete_white_list(&usb, entry); }
int SWHid_GetDevCache(uint8_t *json, uint16_t *length) { return receiver_get_cache(&usb, json, length); }
int SWHid_DelDevCacheCount(void) { return receiver_clear_cache(&usb); }
int SWHid_InitCallBack(void) { return usb.open; }
int SWHid_ReleaseCallBack(void) { return receiver_release_callback(&usb); }
int SWHid_StartRecvThread(void) { return receiver_start(&usb); }
int32_t SWHid_SetCallbackAddrWithJsonNoSort(receiver_callback callback) { return receiver_set_callback(&usb, callback); }
