/* Stand-in for kernel32's CloseHandle as the devices' handles need it: the simulated devices of
 * the AirohaCommandLib stand-in hold nothing to release, so a non-zero handle closes.
 * Returns 1 or 0, as C# marshals bool. */
int CloseHandle(void *handle)
{
    return handle != 0;
}
