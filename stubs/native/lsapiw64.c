/* Stand-in for lsapiw64.dll, the RMS licence client (a licence server, not rebuilt here).
 * It always refuses: no server answers a broadcast, no server gives its details or features.
 * Built by the README command as liblsapiw64.so. */
#include <stdint.h>

#define LS_SUCCESS 0x00000000u
#define VLS_NO_RESPONSE_TO_BROADCAST 0x00000011u
#define LS_NO_SUCCESS 0xC800100Fu
#define VLS_NO_SERVER_RUNNING 0x00000005u

uint32_t VLSerrorHandle(int32_t flag) { return LS_SUCCESS; }
uint32_t VLSinitialize(void) { return LS_SUCCESS; }
uint32_t VLScleanup(void) { return LS_SUCCESS; }

uint32_t VLSdiscover(char *feature, char *version, char *reserved, int32_t len, char *list, int32_t options, char *vendors)
{ return VLS_NO_RESPONSE_TO_BROADCAST; }

uint32_t VLSgetServInfo(char *server, void *servInfo, char *unused1, int32_t *unused2) { return LS_NO_SUCCESS; }

uint32_t VLSsetContactServer(char *server) { return LS_SUCCESS; }

uint32_t VLSgetFeatureInfo(char *feature, char *version, int32_t index, char *unused, void *featureInfo)
{ return VLS_NO_SERVER_RUNNING; }
