/* Stand-in for the scanning engine's updater avupdate.exe (the engine's own program, not among the
   sources), which the UI's DatabaseUpdateDownloader runs from the program folder, reading its output
   a line at a time as "phase [code]". The engine's stand-in (stubs/Savapi) has no definitions to
   fetch, so this updater reports that no update is available and ends. Its arguments are ignored. */
#include <stdio.h>

int main(void)
{
    puts("NoUpdateAvailable 100");
    return 0;
}
