/*
 * Stand-in for the JSDiskDll tax device library: no device is attached here. The device number
 * comes from the environment variable JSDISK_DEVICE_NUMBER; without it OpenJsp reports no disk.
 * CallCmdQiYe answers the third command (cmdType 3) with the number in buf[116..121], most
 * significant byte first, where HXHelper reads it.
 */
#include <stdlib.h>

int OpenJsp(void)
{
    const char *number = getenv("JSDISK_DEVICE_NUMBER");
    return number != NULL && *number != '\0' ? 1 : 0;
}

int CallCmdQiYe(unsigned char cmdSeq, unsigned char cmdType, unsigned char order,
                unsigned char otherInfo, unsigned char returnInfo, unsigned short bufLen,
                unsigned char *buf)
{
    (void)cmdSeq; (void)order; (void)otherInfo; (void)returnInfo; (void)bufLen;
    if (!OpenJsp())
        return -1;
    if (cmdType == 0x03)
    {
        unsigned long long number = strtoull(getenv("JSDISK_DEVICE_NUMBER"), NULL, 10);
        for (int i = 5; i >= 0; --i)
        {
            buf[116 + i] = (unsigned char)(number & 0xFF);
            number >>= 8;
        }
    }
    return 0;
}
