namespace ParadoxNotion
{
	//like C but named for clarity
	public enum CompareMethod
	{
		/// <summary>
		/// EqualTo is 0, so an unset comparison tests equality.
		/// </summary>
		EqualTo,
		GreaterThan,
		LessThan,
		GreaterOrEqualTo,
		LessOrEqualTo
	}
}
