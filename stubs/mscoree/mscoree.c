/*
 * Stand-in for mscoree.dll (the .NET Framework's runtime shim, absent under Mono): GetFileVersion
 * reads the CLI metadata version string ("v4.0.30319") of a .NET assembly. Built into libmscoree.so
 * by stubs/Stubs.csproj, where Mono finds it for DllImport("mscoree.dll").
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_INVALIDARG ((int32_t)0x80070057)
#define E_FAIL_NOT_FOUND ((int32_t)0x80070002)
#define COR_E_BADIMAGEFORMAT ((int32_t)0x8007000B)
#define E_INSUFFICIENT_BUFFER ((int32_t)0x8007007A)

static uint32_t u16(const unsigned char *p) { return p[0] | (p[1] << 8); }
static uint32_t u32(const unsigned char *p) { return p[0] | (p[1] << 8) | (p[2] << 16) | ((uint32_t)p[3] << 24); }

/* Mono hands strings of CharSet.Unicode over as UTF-16; file names are opened as UTF-8. */
static char *utf16_to_utf8(const uint16_t *s)
{
    size_t n = 0, o = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1);
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | (c >> 6); out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | (c >> 12); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | (c >> 18); out[o++] = 0x80 | ((c >> 12) & 0x3F); out[o++] = 0x80 | ((c >> 6) & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
    return out;
}

static int read_at(FILE *f, long offset, void *buf, size_t len)
{
    return fseek(f, offset, SEEK_SET) == 0 && fread(buf, 1, len, f) == len;
}

/* File offset of a relative virtual address, found through the section table. */
static long rva_to_offset(FILE *f, long sections, unsigned count, uint32_t rva)
{
    unsigned char sh[40];
    for (unsigned i = 0; i < count; i++) {
        if (!read_at(f, sections + 40L * i, sh, sizeof sh)) return -1;
        uint32_t vsize = u32(sh + 8), vaddr = u32(sh + 12), rawsize = u32(sh + 16), rawptr = u32(sh + 20);
        uint32_t size = vsize > rawsize ? vsize : rawsize;
        if (rva >= vaddr && rva < vaddr + size) return (long)(rva - vaddr + rawptr);
    }
    return -1;
}

static int32_t metadata_version(FILE *f, char *version, size_t cap)
{
    unsigned char hdr[256];
    if (!read_at(f, 0, hdr, 64) || hdr[0] != 'M' || hdr[1] != 'Z') return COR_E_BADIMAGEFORMAT;
    long pe = u32(hdr + 0x3C);
    if (!read_at(f, pe, hdr, 24) || memcmp(hdr, "PE\0\0", 4) != 0) return COR_E_BADIMAGEFORMAT;
    unsigned sections = u16(hdr + 6), optsize = u16(hdr + 20);
    long opt = pe + 24;
    if (optsize < 2 || optsize > sizeof hdr || !read_at(f, opt, hdr, optsize)) return COR_E_BADIMAGEFORMAT;
    /* Data directory 14 is the CLI header; it starts at 96 (PE32) or 112 (PE32+) in the optional header. */
    long dirs = u16(hdr) == 0x20B ? 112 : 96;
    if (dirs + 15 * 8 > (long)optsize) return COR_E_BADIMAGEFORMAT;
    uint32_t cli_rva = u32(hdr + dirs + 14 * 8);
    if (cli_rva == 0) return COR_E_BADIMAGEFORMAT;
    long sect = opt + optsize;
    long cli = rva_to_offset(f, sect, sections, cli_rva);
    unsigned char clihdr[16];
    if (cli < 0 || !read_at(f, cli, clihdr, sizeof clihdr)) return COR_E_BADIMAGEFORMAT;
    long meta = rva_to_offset(f, sect, sections, u32(clihdr + 8));
    unsigned char root[16];
    if (meta < 0 || !read_at(f, meta, root, sizeof root) || u32(root) != 0x424A5342) return COR_E_BADIMAGEFORMAT;
    uint32_t len = u32(root + 12);
    if (len == 0 || len > 255) return COR_E_BADIMAGEFORMAT;
    if (len >= cap) return E_INSUFFICIENT_BUFFER;
    if (!read_at(f, meta + 16, version, len)) return COR_E_BADIMAGEFORMAT;
    version[len] = 0;
    return S_OK;
}

int32_t GetFileVersion(const uint16_t *path, uint16_t *buffer, int32_t buflen, int32_t *written)
{
    if (!path || !buffer || buflen <= 0) return E_INVALIDARG;
    char *name = utf16_to_utf8(path);
    if (!name) return E_INVALIDARG;
    FILE *f = fopen(name, "rb");
    free(name);
    if (!f) return E_FAIL_NOT_FOUND;
    char version[256];
    int32_t hr = metadata_version(f, version, sizeof version);
    fclose(f);
    if (hr != S_OK) return hr;
    int32_t n = (int32_t)strlen(version);
    if (written) *written = n + 1;
    if (n + 1 > buflen) return E_INSUFFICIENT_BUFFER;
    for (int32_t i = 0; i <= n; i++) buffer[i] = (unsigned char)version[i];
    return S_OK;
}
