/*
 * Stand-in for Windows' kernel32 GetVersionEx, which Mono has no answer for: it reports success and
 * leaves the OSVERSIONINFO structure as it was given. ZalraDex.exe.config maps the call here (dllmap).
 */
short GetVersionEx(void *versionInfo)
{
    (void)versionInfo;
    return 1;
}
