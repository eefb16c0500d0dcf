/* Stand-in for Windows' ole32.dll on machines without Windows; not part of the product.
 * Exports the ole32 functions the program declares, and CoCreateInstance, through which Mono
 * creates the shell's COM classes (new ShellLinkClass()); LANDEFEN.Win32Host.Ole32 answers them.
 *
 * W32HostWrapUnknown is the stand-in's own helper: it wraps a COM interface pointer in a plain
 * native COM object that forwards every call to it. Mono hands a pointer to one of its own COM
 * wrappers of a managed object back as that managed object; the wrapper makes it a COM object
 * (System.__ComObject) instead, for callers that release what they get with
 * Marshal.ReleaseComObject, as they may with what the shell gives them. */
#include "bridge.h"
#include <stdlib.h>

W32_EXPORT(CreateStreamOnHGlobal)
W32_EXPORT(ReleaseStgMedium)
W32_EXPORT(CoCreateInstance)

typedef intptr_t (*w32_method)(void *self, intptr_t a1, intptr_t a2, intptr_t a3, intptr_t a4,
	intptr_t a5, intptr_t a6, intptr_t a7, intptr_t a8, intptr_t a9);
typedef struct { void **vtbl; void *inner; long refs; } w32_proxy;

#define W32_INNER(self) (((w32_proxy *)(self))->inner)
#define W32_FORWARD(n) \
	static intptr_t w32_forward##n(void *self, intptr_t a1, intptr_t a2, intptr_t a3, intptr_t a4, \
		intptr_t a5, intptr_t a6, intptr_t a7, intptr_t a8, intptr_t a9) \
	{ \
		void *inner = W32_INNER(self); \
		return ((w32_method *)*(void **)inner)[n](inner, a1, a2, a3, a4, a5, a6, a7, a8, a9); \
	}

static const unsigned char w32_iid_unknown[16] = { 0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };

static intptr_t w32_query_interface(void *self, intptr_t riid, intptr_t ppv, intptr_t a3,
	intptr_t a4, intptr_t a5, intptr_t a6, intptr_t a7, intptr_t a8, intptr_t a9)
{
	void *inner = W32_INNER(self);
	if (memcmp((void *)riid, w32_iid_unknown, 16) == 0) {
		__sync_add_and_fetch(&((w32_proxy *)self)->refs, 1);
		*(void **)ppv = self;
		return 0;
	}
	return ((w32_method *)*(void **)inner)[0](inner, riid, ppv, a3, a4, a5, a6, a7, a8, a9);
}

static intptr_t w32_add_ref(void *self, intptr_t a1, intptr_t a2, intptr_t a3, intptr_t a4,
	intptr_t a5, intptr_t a6, intptr_t a7, intptr_t a8, intptr_t a9)
{
	return __sync_add_and_fetch(&((w32_proxy *)self)->refs, 1);
}

static intptr_t w32_release(void *self, intptr_t a1, intptr_t a2, intptr_t a3, intptr_t a4,
	intptr_t a5, intptr_t a6, intptr_t a7, intptr_t a8, intptr_t a9)
{
	long refs = __sync_sub_and_fetch(&((w32_proxy *)self)->refs, 1);
	if (refs == 0) {
		void *inner = W32_INNER(self);
		((w32_method *)*(void **)inner)[2](inner, 0, 0, 0, 0, 0, 0, 0, 0, 0);
		free(self);
	}
	return refs;
}

W32_FORWARD(3) W32_FORWARD(4) W32_FORWARD(5) W32_FORWARD(6) W32_FORWARD(7) W32_FORWARD(8)
W32_FORWARD(9) W32_FORWARD(10) W32_FORWARD(11) W32_FORWARD(12) W32_FORWARD(13) W32_FORWARD(14)
W32_FORWARD(15) W32_FORWARD(16) W32_FORWARD(17) W32_FORWARD(18) W32_FORWARD(19) W32_FORWARD(20)

static void *w32_proxy_vtbl[] = {
	w32_query_interface, w32_add_ref, w32_release,
	w32_forward3, w32_forward4, w32_forward5, w32_forward6, w32_forward7, w32_forward8,
	w32_forward9, w32_forward10, w32_forward11, w32_forward12, w32_forward13, w32_forward14,
	w32_forward15, w32_forward16, w32_forward17, w32_forward18, w32_forward19, w32_forward20,
};

/* Takes over one reference to inner; the wrapper starts with one reference. */
__attribute__((visibility("default"))) void *W32HostWrapUnknown(void *inner)
{
	w32_proxy *proxy = malloc(sizeof(w32_proxy));
	proxy->vtbl = w32_proxy_vtbl;
	proxy->inner = inner;
	proxy->refs = 1;
	return proxy;
}
