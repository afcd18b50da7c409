/*
 * Computes a 16-bit checksum over the first MyDataLen bytes, folding each byte into a running
 * value with swap, XOR and shift steps.
 */
using System;

namespace CyroFen
{
    class CalcCRC
    {
        static public UInt16 GetCRC(byte[] MyData, int MyDataLen)
        {
            int i;

            // Starting at zero, a zero length returns 0.
            UInt16 CRCNum = 0;

            // MyDataLen above the array length makes indexing throw.
            for (i = 0; i < MyDataLen; i++)
            {
                CRCNum = (UInt16)((CRCNum >> 8) | (CRCNum << 8));
                CRCNum = (UInt16)(CRCNum ^ MyData[i]);
                CRCNum = (UInt16)(CRCNum ^ ((CRCNum & 0xff) >> 4));
                CRCNum = (UInt16)(CRCNum ^ ((CRCNum << 8) << 4));
                CRCNum = (UInt16)(CRCNum ^ (((CRCNum & 0xff) << 4) << 1));
            }

            return CRCNum;
        }

    }
}
