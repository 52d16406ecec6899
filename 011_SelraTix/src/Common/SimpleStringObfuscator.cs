/*
 * Stand-in for the maker's string obfuscator. What it hides (the MSIX validation rules) is the
 * maker's, obfuscated with the maker's key: it is not decoded here, so Deobfuscate refuses every
 * string and whoever reads hidden rules gets none (see README "MSIX validation").
 */
using System;

namespace SelraTix.Common
{
    public static class SimpleStringObfuscator
    {
        public static string Deobfuscate(string obfuscated, byte[] key)
        {
            throw new NotSupportedException("Obfuscated strings are the maker's and are not decoded here.");
        }
    }
}
