/*
 * Stand-in for Windows' service control manager (Advapi32.dll) as MinifilterInstaller calls it:
 * OpenSCManager, CreateService, OpenService, DeleteService and CloseServiceHandle on a service
 * table held in memory. Built into libAdvapi32.so, which Mono loads for "Advapi32.dll".
 * Strings are UTF-16; a failing call sets errno, which Mono hands to GetLastWin32Error.
 */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>

#define ERROR_INVALID_HANDLE 6
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_MARKED_FOR_DELETE 1072
#define ERROR_SERVICE_EXISTS 1073

struct service
{
	uint16_t *name;
	int marked;             /* DeleteService was called */
	int handles;            /* open handles; a marked service goes with the last */
	struct service *next;
};

struct handle
{
	struct service *service; /* NULL for the manager's handle */
};

static struct service *services;

static uint16_t lower(uint16_t c)
{
	return (c >= 'A' && c <= 'Z') ? c + ('a' - 'A') : c;
}

/* Service names compare without regard to case, as Windows does. */
static int same_name(const uint16_t *a, const uint16_t *b)
{
	for (; *a && lower(*a) == lower(*b); a++, b++)
		;
	return lower(*a) == lower(*b);
}

static uint16_t *copy_name(const uint16_t *name)
{
	size_t n = 0;
	uint16_t *copy;

	while (name[n])
		n++;
	copy = malloc((n + 1) * sizeof(uint16_t));
	for (size_t i = 0; i <= n; i++)
		copy[i] = name[i];
	return copy;
}

static struct service *find(const uint16_t *name)
{
	struct service *s;

	for (s = services; s != NULL; s = s->next)
		if (same_name(s->name, name))
			return s;
	return NULL;
}

static struct handle *open_handle(struct service *service)
{
	struct handle *h = malloc(sizeof(struct handle));

	h->service = service;
	if (service != NULL)
		service->handles++;
	return h;
}

void *OpenSCManager(const uint16_t *machine, const uint16_t *database, int access)
{
	return open_handle(NULL);
}

void *CreateService(struct handle *manager, const uint16_t *name, const uint16_t *display, int access,
	int type, int start, int error_control, const uint16_t *binary, const uint16_t *group, void *tag,
	const uint16_t *dependencies, const uint16_t *start_name, const uint16_t *password)
{
	struct service *s;

	if (manager == NULL || manager->service != NULL || name == NULL)
	{
		errno = ERROR_INVALID_HANDLE;
		return NULL;
	}

	s = find(name);
	if (s != NULL)
	{
		errno = s->marked ? ERROR_SERVICE_MARKED_FOR_DELETE : ERROR_SERVICE_EXISTS;
		return NULL;
	}

	s = calloc(1, sizeof(struct service));
	s->name = copy_name(name);
	s->next = services;
	services = s;
	return open_handle(s);
}

void *OpenService(struct handle *manager, const uint16_t *name, int access)
{
	struct service *s;

	if (manager == NULL || manager->service != NULL || name == NULL)
	{
		errno = ERROR_INVALID_HANDLE;
		return NULL;
	}

	s = find(name);
	if (s == NULL)
	{
		errno = ERROR_SERVICE_DOES_NOT_EXIST;
		return NULL;
	}
	return open_handle(s);
}

int DeleteService(struct handle *h)
{
	if (h == NULL || h->service == NULL)
	{
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}

	if (h->service->marked)
	{
		errno = ERROR_SERVICE_MARKED_FOR_DELETE;
		return 0;
	}

	h->service->marked = 1;
	return 1;
}

int CloseServiceHandle(struct handle *h)
{
	struct service *s, **link;

	if (h == NULL)
	{
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}

	s = h->service;
	free(h);
	if (s != NULL && --s->handles == 0 && s->marked)
	{
		for (link = &services; *link != s; link = &(*link)->next)
			;
		*link = s->next;
		free(s->name);
		free(s);
	}
	return 1;
}
