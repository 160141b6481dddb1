/* Stand-in for kernel32's handles as the devices' handles need them: each handle that the
 * AirohaCommandLib stand-in opens is taken here, CloseHandle gives it back, and OpenHandleCount
 * tells a test how many are still open.
 * Returns 1 or 0, as C# marshals bool. */
static int open_handles;

void TakeHandle(void)
{
    open_handles++;
}

int CloseHandle(void *handle)
{
    if (!handle || open_handles == 0)
        return 0;
    open_handles--;
    return 1;
}

int OpenHandleCount(void)
{
    return open_handles;
}
