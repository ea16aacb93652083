using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Sytavan.Platform.Content.Client
{
  /// <summary>
  /// Reaches the content service: a bundle's manifest is "manifest.json" in the bundle's folder
  /// under the service address, and each file lies at its path in that folder.
  /// </summary>
  public class ContentClient
  {
    private const string MANIFEST_FILE = "manifest.json";

    public ContentClient (string serviceUrl)
    {
      ServiceUrl = serviceUrl.TrimEnd ('/');
    }

    public string ServiceUrl { get; private set; }

    public string AssetUrl (Bundle bundle, Asset asset)
    {
      return ServiceUrl + "/" + bundle.Name + "/" + asset.File.Replace ('\\', '/');
    }

    /// <summary>
    /// Asks for the manifest of a bundle; the handler is told the outcome in a later frame.
    /// </summary>
    public void FetchBundle (string bundleId, FetchHandler handler)
    {
      var request = UnityWebRequest.Get (ServiceUrl + "/" + bundleId + "/" + MANIFEST_FILE);
      request.SendWebRequest ().completed += operation => Answer (request, handler);
    }

    private static void Answer (UnityWebRequest request, FetchHandler handler)
    {
      using (request) {
        if (string.IsNullOrEmpty (request.error)) {
          Bundle bundle;
          try {
            bundle = JsonUtility.FromJson<Bundle> (request.downloadHandler.text);
          } catch (Exception e) {
            handler.Failure (e.Message);
            return;
          }
          handler.Success (bundle);
        } else if (request.responseCode == 400) {
          handler.BadRequest (request.error);
        } else if (request.responseCode == 404) {
          handler.NotFound (request.error);
        } else if (request.responseCode >= 500) {
          handler.InternalServerError (request.error);
        } else {
          handler.Failure (request.error);
        }
      }
    }
  }
}
