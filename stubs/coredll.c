/*
 * Stand-in for coredll, the Windows CE device's system library, which no machine here has.
 * Only CeGetCurrentTrust, as Core.GetCurrentTrust calls it: the process counts as
 * trusted (2, TrustMode.Trusted) when it runs with effective user id 0, else as
 * restricted (1, TrustMode.Restricted).
 */
#include <unistd.h>

unsigned int CeGetCurrentTrust(void)
{
    return geteuid() == 0 ? 2 : 1;
}
