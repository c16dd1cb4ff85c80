/*
 * Stand-in for the Windows library winmm.DLL, which Mono lacks. No sound device is driven:
 * PlaySound, as SoundManager.SoundFile declares it, writes the name of the file it was asked
 * to play to standard error and reports success.
 */
#include <stdio.h>

int PlaySound(const char *name, void *module, unsigned int flags)
{
	(void)module;
	(void)flags;
	fprintf(stderr, "PlaySound: %s\n", name ? name : "");
	fflush(stderr);
	return 1;
}
