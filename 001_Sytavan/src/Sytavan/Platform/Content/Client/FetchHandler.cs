namespace Sytavan.Platform.Content.Client
{
  /// <summary>
  /// Told how fetching a bundle's manifest ended.
  /// </summary>
  public abstract class FetchHandler
  {
    public abstract void BadRequest (string message);

    public abstract void Failure (string message);

    public abstract void InternalServerError (string message);

    public abstract void NotFound (string message);

    public abstract void Success (Bundle bundle);
  }
}
