namespace WelvaFen.Internal
{
	/// <summary>
	/// Every code has the high bit set, 0x80 to 0x8B; for example, a data byte 0x85 reads as
	/// ValueComplete unless Escape precedes it.
	/// </summary>
	internal enum ControlSequence : byte{
		Escape = 0x80, // escapes any control sequence from appearing in if it is a value in the byte stream  10000000
		StartOfObject = 0x81, // 10000001
		EndOfObject = 0x82,	// 10000010
		Key = 0x83,	// 10000011
		Value = 0x84,	// 10000100
		ValueComplete = 0x85, // 10000101
		Reference = 0x86,
		ArrayStart = 0x87,
		ArrayEnd = 0x88,
		ArrayValueEnd = 0x89,
		TypeInfoStart = 0x8A,
		IsEnum = 0x8B,
	}
}
