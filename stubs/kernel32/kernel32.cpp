// Stand-in for Windows' kernel32.dll, which Net4Compat.tickCount64 calls; Windows keeps its own.
// It holds GetTickCount64 only: milliseconds since boot, from the monotonic clock.
#include <cstdint>
#include <ctime>

extern "C" uint64_t GetTickCount64()
{
	timespec ts;
	clock_gettime( CLOCK_MONOTONIC, &ts );
	return (uint64_t)ts.tv_sec * 1000 + (uint64_t)ts.tv_nsec / 1000000;
}
