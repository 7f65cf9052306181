/* Stand-in for the Windows kernel32 volume call that AutoLogin imports: the root volume's filesystem id is the serial. */
#include <sys/statvfs.h>

/* Every drive letter names this machine's root volume "/"; returns nonzero on success like the Windows call. */
long GetVolumeInformation(const char *pathName, char *volumeNameBuffer, unsigned int volumeNameSize,
                          unsigned int *volumeSerialNumber, unsigned int *maximumComponentLength,
                          unsigned int *fileSystemFlags, char *fileSystemNameBuffer, unsigned int fileSystemNameSize)
{
    struct statvfs st;

    if (statvfs("/", &st) != 0)
        return 0;

    *volumeSerialNumber = (unsigned int)st.f_fsid;
    *maximumComponentLength = (unsigned int)st.f_namemax;
    *fileSystemFlags = (unsigned int)st.f_flag;
    /* statvfs tells neither a label nor a filesystem name, so both come back empty. */
    if (volumeNameSize > 0)
        volumeNameBuffer[0] = '\0';
    if (fileSystemNameSize > 0)
        fileSystemNameBuffer[0] = '\0';
    return 1;
}
