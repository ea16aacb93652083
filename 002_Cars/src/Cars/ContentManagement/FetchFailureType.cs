namespace Cars.ContentManagement
{
	/// <summary>
	/// How the content service turned down a manifest request.
	/// </summary>
	public enum FetchFailureType
	{
		BadRequest,
		Failure,
		InternalServerError,
		NotFound
	}
}
