/*
 * A plain stand-in for the maker's native library pcie_dll.dll, which is a device's and can't be had:
 * a simulated drive, with only the four functions the program calls. The drive is set by environment
 * variables: PCIE_DLL_PORT (the one port that answers; unset: none), PCIE_DLL_SERIAL, PCIE_DLL_MODEL
 * and PCIE_DLL_FIRMWARE (its Identify data), PCIE_DLL_DOWNLOAD_FAILS and PCIE_DLL_COMMIT_FAILS (how
 * many first calls fail) and PCIE_DLL_FLASH (the file a commit writes the downloaded image to).
 */
#include <stdint.h>
#include <stdlib.h>
#include <stdio.h>
#include <string.h>
#include <zlib.h>

static unsigned char *kept;
static uint32_t kept_length;
static int downloads;
static int commits;

static const char *setting(const char *name)
{
    const char *value = getenv(name);
    return value == NULL ? "" : value;
}

static int fails(const char *name, int *calls)
{
    return (*calls)++ < atoi(setting(name));
}

static void pad(unsigned char *field, size_t size, const char *value)
{
    size_t length = strlen(value);
    memset(field, ' ', size);
    memcpy(field, value, length < size ? length : size);
}

int Identify_Controller(uint8_t port, int slot, unsigned char *buffer)
{
    const char *drive = getenv("PCIE_DLL_PORT");
    if (drive == NULL || atoi(drive) != port)
    {
        return 1;
    }
    memset(buffer, 0, 4096);
    pad(buffer + 4, 20, setting("PCIE_DLL_SERIAL"));
    pad(buffer + 24, 40, setting("PCIE_DLL_MODEL"));
    pad(buffer + 64, 8, setting("PCIE_DLL_FIRMWARE"));
    return 0;
}

int Firmware_Download(uint8_t port, int slot, const unsigned char *image, uint32_t length)
{
    if (fails("PCIE_DLL_DOWNLOAD_FAILS", &downloads))
    {
        return 1;
    }
    free(kept);
    kept = malloc(length + 1);
    memcpy(kept, image, length);
    kept_length = length;
    return 0;
}

int Firmware_Commit(uint8_t port, int slot, uint8_t firmwareSlot, uint8_t commitAction)
{
    const char *flash = getenv("PCIE_DLL_FLASH");
    FILE *file;
    if (fails("PCIE_DLL_COMMIT_FAILS", &commits))
    {
        return 1;
    }
    if (flash == NULL)
    {
        return 0;
    }
    file = fopen(flash, "wb");
    if (file == NULL)
    {
        return 1;
    }
    fwrite(kept, 1, kept_length, file);
    return fclose(file) != 0;
}

uint32_t Calculate_Crc(const uint32_t *words, uint32_t count, uint32_t seed)
{
    return (uint32_t)crc32(seed, (const Bytef *)words, count * 4u);
}
