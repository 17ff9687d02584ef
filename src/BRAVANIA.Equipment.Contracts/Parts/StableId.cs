/*
 * Turns a path into a repeatable Guid by MD5-hashing it behind a fixed prefix.
 */
using System;

namespace BRAVANIA.Equipment.Parts;

public static class StableId
{
    public static Guid FromPath(string path)
    {
        // The 16-byte MD5 digest fills the Guid exactly, so equal paths always give equal Guids.
        return new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes("BRAVANIA.Part:" + path)));
    }
}
