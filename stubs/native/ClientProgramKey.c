/* Stand-in for ClientProgramKey.dll, the USB key driver (a device, not rebuilt here).
 * No key is plugged in: every key call answers PKSTS.MissingKeyOrDriver (-2).
 * PKEY_LockingDataEx reads this machine rather than a key: it answers 1 with a selector and a
 * locking code computed from the host name. Built by the README command as libClientProgramKey.so. */
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>

#define MISSING_KEY_OR_DRIVER (-2)

int PKEY_getKeyId(uint32_t *keyID) { return MISSING_KEY_OR_DRIVER; }

int PKEY_getKey(uint32_t keyID, int32_t *ver, int32_t *sts, int32_t *type, uint8_t *ext, uint32_t *custom)
{ return MISSING_KEY_OR_DRIVER; }

int PKEY_setKey(uint32_t keyID, int32_t app, int32_t ver, int32_t type) { return MISSING_KEY_OR_DRIVER; }

int PKEY_rusPassword(const char *pwd, uint32_t keyID, int32_t app, int32_t *ver, int32_t type)
{ return MISSING_KEY_OR_DRIVER; }

int PKEY_rusUninstall(const char *pwd, uint32_t keyID, int32_t app, int32_t *ver, int32_t type)
{ return MISSING_KEY_OR_DRIVER; }

int PKEY_rusReturnCode(char *code, uint32_t keyID, int32_t app, int32_t ver, int32_t type)
{ return MISSING_KEY_OR_DRIVER; }

/* FNV-1a over the host name: the selector is its low byte, the code two 32-bit hashes in hex. */
int PKEY_LockingDataEx(uint32_t *selector, char *code, uint32_t custom)
{
    char host[256] = "";
    uint32_t h1 = 2166136261u, h2 = 2166136261u ^ custom;
    gethostname(host, sizeof host - 1);
    for (const char *p = host; *p; p++) {
        h1 = (h1 ^ (uint8_t)*p) * 16777619u;
        h2 = (h2 ^ (uint8_t)*p) * 16777619u ^ h1;
    }
    *selector = h1 & 0xFF;
    snprintf(code, 17, "%08X%08X", h1, h2);
    return 1;
}
