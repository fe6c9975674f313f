/*
 * Adds buy, sell and token prices and a bit set, Flags, to DataBase; getFlagValue and setFlagValue
 * read and change one bit by index.
 */
using UnityEngine;
using System;

public class DataBaseItem : DataBase
{
    public int Flags  = 0x00;
    public int buyPrice = 1;
    public int sellPrice = 1;
    public int tokenPrice = 1;
    public bool getFlagValue(int index)
    {
        // C# masks the shift count to five bits, so index 32 addresses bit 0 and index 31 the sign
        // bit.
        return (Flags & (1 << index)) == (1 << index);
    }

    public void setFlagValue(int index, bool value)
    {
        if (value)
        {
            Flags = (Flags | (1 << index));
        }
        else
        {
            Flags = (Flags & ~(1 << index));
        }
    }
}
