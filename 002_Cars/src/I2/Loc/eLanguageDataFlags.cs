/*
 * Bit flags 1, 2 and 4, so several can be combined in one value.
 */
using System.Diagnostics.CodeAnalysis;

namespace I2.Loc
{
    public enum eLanguageDataFlags
    {
        DISABLED    = 0x1,
        KEEP_LOADED = 0x2,
        NOT_LOADED  = 0x4      
    }
}
