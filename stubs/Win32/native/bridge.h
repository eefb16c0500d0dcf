/* Stand-in for the Windows API on machines without Windows; not part of the product.
 *
 * Shared part of the native stand-in libraries (libuser32.so, libgdi32.so, ...). Mono loads
 * lib<name>.so from the program's folder for [DllImport("<name>.dll")]. Every function a library
 * exports takes its arguments as pointer-sized integers (every declared function passes only
 * integers, pointers and small structs, which travel in integer registers) and hands them to the
 * managed stand-in LANDEFEN.Win32Host.dll beside this library: on the first call of a function in an
 * application domain it asks LANDEFEN.Win32Host.Exports.Resolve(name) through Mono's embedding API
 * (found in the running process) for a function pointer, which it keeps. Nothing has to be
 * initialised by the program. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

typedef intptr_t (*w32_fn)(intptr_t *args);
typedef struct { void *domain; w32_fn fn; } w32_slot;

#define W32_HOST_ASSEMBLY "LANDEFEN.Win32Host.dll"

static void *w32_sym(const char *name)
{
	void *p = dlsym(RTLD_DEFAULT, name);
	if (!p)
		fprintf(stderr, "win32 stand-in: %s not found in the process\n", name);
	return p;
}

/* Asks the managed stand-in, in the current application domain, for the function that answers
 * the export of the given name. */
static w32_fn w32_resolve(void *domain, const char *name)
{
	static void *(*assembly_open)(void *, const char *);
	static void *(*assembly_get_image)(void *);
	static void *(*class_from_name)(void *, const char *, const char *);
	static void *(*method_from_name)(void *, const char *, int);
	static void *(*string_new)(void *, const char *);
	static void *(*runtime_invoke)(void *, void *, void **, void **);
	static void *(*object_unbox)(void *);
	static char path[4096];
	Dl_info info;
	void *assembly, *klass, *method, *result, *exc = NULL, *args[1];
	char *slash;

	if (!runtime_invoke) {
		assembly_open = (void *(*)(void *, const char *))w32_sym("mono_domain_assembly_open");
		assembly_get_image = (void *(*)(void *))w32_sym("mono_assembly_get_image");
		class_from_name = (void *(*)(void *, const char *, const char *))w32_sym("mono_class_from_name");
		method_from_name = (void *(*)(void *, const char *, int))w32_sym("mono_class_get_method_from_name");
		string_new = (void *(*)(void *, const char *))w32_sym("mono_string_new");
		object_unbox = (void *(*)(void *))w32_sym("mono_object_unbox");
		if (!dladdr((void *)w32_resolve, &info) || !info.dli_fname)
			return NULL;
		strncpy(path, info.dli_fname, sizeof(path) - sizeof(W32_HOST_ASSEMBLY) - 1);
		slash = strrchr(path, '/');
		/* Mono creates COM classes with mscorlib's own [DllImport("ole32.dll")] CoCreateInstance,
		 * which does not look in the program's folder: with the ole32 stand-in loaded, it finds it
		 * by its name. */
		strcpy(slash ? slash + 1 : path, "libole32.so");
		dlopen(path, RTLD_NOW);
		strcpy(slash ? slash + 1 : path, W32_HOST_ASSEMBLY);
		runtime_invoke = (void *(*)(void *, void *, void **, void **))w32_sym("mono_runtime_invoke");
	}
	if (!runtime_invoke || !(assembly = assembly_open(domain, path))) {
		fprintf(stderr, "win32 stand-in: cannot load %s\n", path);
		return NULL;
	}
	klass = class_from_name(assembly_get_image(assembly), "LANDEFEN.Win32Host", "Exports");
	method = klass ? method_from_name(klass, "Resolve", 1) : NULL;
	if (!method)
		return NULL;
	args[0] = string_new(domain, name);
	result = runtime_invoke(method, NULL, args, &exc);
	if (exc || !result)
		return NULL;
	return *(w32_fn *)object_unbox(result);
}

static intptr_t w32_call(w32_slot *slot, const char *name, intptr_t *args)
{
	static void *(*domain_get)(void);
	void *domain;

	if (!domain_get)
		domain_get = (void *(*)(void))w32_sym("mono_domain_get");
	domain = domain_get();
	if (!slot->fn || slot->domain != domain) {
		slot->fn = w32_resolve(domain, name);
		slot->domain = domain;
	}
	if (!slot->fn) {
		fprintf(stderr, "win32 stand-in: no answer for %s\n", name);
		return 0;
	}
	return slot->fn(args);
}

/* Exports one function under the given name. */
#define W32_EXPORT(name) \
	__attribute__((visibility("default"))) intptr_t name(intptr_t a0, intptr_t a1, intptr_t a2, \
		intptr_t a3, intptr_t a4, intptr_t a5, intptr_t a6, intptr_t a7, intptr_t a8, intptr_t a9) \
	{ \
		static w32_slot slot; \
		intptr_t args[10] = { a0, a1, a2, a3, a4, a5, a6, a7, a8, a9 }; \
		return w32_call(&slot, #name, args); \
	}
