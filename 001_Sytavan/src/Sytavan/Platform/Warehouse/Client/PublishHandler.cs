namespace Sytavan.Platform.Warehouse.Client
{
  /// <summary>
  /// Told how publishing a batch of analytics records ended.
  /// </summary>
  public abstract class PublishHandler
  {
    public abstract void BadRequest (string message);

    public abstract void Failure (string message);

    public abstract void InternalServerError (string message);

    public abstract void Success ();
  }
}
