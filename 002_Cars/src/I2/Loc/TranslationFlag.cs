/*
 * Byte-sized bit flags, Normal 1 and AutoTranslated 2; a zero value matches neither.
 */
using System.Diagnostics.CodeAnalysis;

namespace I2.Loc
{
	public enum TranslationFlag : byte
    {
		Normal              = 0x01,
		AutoTranslated		= 0x02,
    }
}
