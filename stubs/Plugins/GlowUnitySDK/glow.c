/*
 * Stand-in for the Glow Unity SDK native library (libGlowUnitySDK), the device SDK that GlowAPI.cs
 * imports. It exports exactly the functions GlowAPI declares, with their signatures: it reports
 * API version 3, no touches and no clients, an empty client API URL, and keeps the multi-screen
 * mask it is given (255, every screen, until set). The strings it returns are static, so freeing one
 * does nothing. Built by Plugins.csproj (target BuildGlowUnitySDK) with the machine's C compiler.
 */
#include <stddef.h>

#if defined(_WIN32)
#define GLOW_EXPORT __declspec(dllexport)
#else
#define GLOW_EXPORT __attribute__((visibility("default")))
#endif

#define GLOW_UNITY_SDK_API_VERSION 3

typedef struct glow_context
{
	int open;
} glow_context;

static glow_context g_context;
static unsigned int g_multiscreen_mask = 255u;
static const char g_empty[] = "";

GLOW_EXPORT int glow_unity_sdk_get_version(void)
{
	return GLOW_UNITY_SDK_API_VERSION;
}

GLOW_EXPORT void *glow_unity_sdk_begin(void)
{
	g_context.open = 1;
	return &g_context;
}

GLOW_EXPORT int glow_unity_sdk_get_n_touches(void *ctx)
{
	(void)ctx;
	return 0;
}

GLOW_EXPORT void glow_unity_sdk_get_touch(void *ctx, int index, unsigned int *clientId, unsigned int *fingerId, float *positionX, float *positionY)
{
	(void)ctx;
	(void)index;
	if (clientId != NULL) *clientId = 0u;
	if (fingerId != NULL) *fingerId = 0u;
	if (positionX != NULL) *positionX = 0.0f;
	if (positionY != NULL) *positionY = 0.0f;
}

GLOW_EXPORT int glow_unity_sdk_get_n_clients(void *ctx)
{
	(void)ctx;
	return 0;
}

GLOW_EXPORT const char *glow_unity_sdk_get_client_id(void *ctx, int index)
{
	(void)ctx;
	(void)index;
	return g_empty;
}

GLOW_EXPORT const char *glow_unity_sdk_get_client_api_url(void *ctx)
{
	(void)ctx;
	return g_empty;
}

GLOW_EXPORT void glow_unity_sdk_free_string(const char *str)
{
	(void)str;
}

GLOW_EXPORT void glow_unity_sdk_end(void *ctx)
{
	if (ctx != NULL)
	{
		((glow_context *)ctx)->open = 0;
	}
}

GLOW_EXPORT void glow_unity_sdk_set_multiscreen_mask(unsigned int mask)
{
	g_multiscreen_mask = mask;
}

GLOW_EXPORT unsigned int glow_unity_sdk_get_multiscreen_mask(void)
{
	return g_multiscreen_mask;
}
