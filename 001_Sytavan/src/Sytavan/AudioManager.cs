/*
 * Manages one native audio uploader per Toy and turns the audio sistrs coming back from
 * NativeBridge into .NET events. The public requests (getInfo, uploadManifest) create the uploader
 * on demand, then send an 'x' sistr tagged with its id through the toy's native handle. Replies
 * arrive through the static NativeBridge.ReceivedSistr event, which UnityEventQueue dispatches on
 * the Unity main thread. A done, fail or info-done reply, or Bluetooth being reported off,
 * destroys the uploader, so the next request starts with a fresh one. Call Dispose to unsubscribe
 * and release any live uploader.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Sytavan.Bridge;

namespace Sytavan
{
	/// <summary>
	/// Contains methods for interacting with the audio on a Runner Toy.
	/// </summary>
	/// Warning: This is experimental.
	public class AudioManager : IDisposable
	{
		private Toy _toy;
		/// <summary>
		/// Holds the uploader id returned by the createupman send, or -1 when there is no uploader.
		/// </summary>
		private int _audioUploaderId = -1;
		
		public AudioManager(Toy toy) {
			NativeBridge.Init();
			// ReceivedSistr is static, so this instance receives every sistr the bridge raises
			// until Dispose removes the handler.
			NativeBridge.ReceivedSistr += NativeBridge_ReceivedSistr;
			_toy = toy;
		}

		public void Dispose() {
			NativeBridge.ReceivedSistr -= NativeBridge_ReceivedSistr;
			destroyUploader();
		}

		public event EventHandler<AudioProgressUpdatedEventArgs> AudioProgressUpdated;
		public event EventHandler<AudioAdvancedProgressUpdatedEventArgs> AudioAdvancedProgressUpdated;
		public event EventHandler<AudioInfoReceivedEventArgs> AudioInfoReceived;
		public event EventHandler<AudioUploadFailedEventArgs> AudioUploadFailed;
		public event EventHandler<EventArgs> AudioUploadComplete;
		
		private void createUploader() {
			if (_audioUploaderId < 0) {
				string createUploaderSistr = SistrFactory.MakeSistr ('x', "createupman");
				// If the send returns a negative code, the id stays negative and the next call
				// tries to create the uploader again.
				_audioUploaderId = sendSistr(createUploaderSistr);
			}
		}
		
		private void destroyUploader() {
			// The guard makes repeated calls harmless: after the first call the id is -1, so
			// nothing more is sent.
			if (_audioUploaderId >= 0) {
				var paramaters = new Dictionary<string, string> {
					{"auid", _audioUploaderId.ToString ()}
				};
				string destroyUploaderSistr = SistrFactory.MakeSistr ('x', "destroyupman", paramaters);
				sendSistr(destroyUploaderSistr);
				_audioUploaderId = -1;
			}
		}

		private int sendSistr(string sistr) {
			return NativeBridge.SendSistr (_toy.NativeToy, sistr);
		}

		// Route audio events
		void NativeBridge_ReceivedSistr (object sender, ReceivedSistrEventArgs e)
		{
			switch (e.Sistr.Name) {
			case "auprog":
				if (AudioProgressUpdated != null) {
					// The invariant culture makes "0.5" parse the same on any device locale; a
					// missing key or malformed value throws.
					AudioProgressUpdated (this, new AudioProgressUpdatedEventArgs (Single.Parse (e.Sistr.DataDictionary ["progress"], CultureInfo.InvariantCulture)));
				}
				break;

			case "auadvancedprog":
				if (AudioAdvancedProgressUpdated != null) {
					float progress = Single.Parse (e.Sistr.DataDictionary ["progress"], CultureInfo.InvariantCulture);
					int files = Int32.Parse (e.Sistr.DataDictionary ["files"]);
					int currentFile = Int32.Parse (e.Sistr.DataDictionary ["currentfile"]);
					float currentFileProgress;
					// Only this field tolerates a bad value, which becomes 0f; the other three
					// throw on missing or malformed data.
					if (!Single.TryParse (e.Sistr.DataDictionary ["currentfileprogress"], out currentFileProgress)) {
						currentFileProgress = 0f;
					}
					AudioAdvancedProgressUpdated (this, new AudioAdvancedProgressUpdatedEventArgs (progress, files, currentFile, currentFileProgress));
				}
				break;

				
			case "audone":
				if (AudioUploadComplete != null) {
					AudioUploadComplete (this, EventArgs.Empty);
				}
				// Handlers run before the uploader is destroyed, so a request sent from inside a
				// handler reuses the id that is destroyed right after.
				destroyUploader ();
				break;

			case "aufail":
				if (AudioUploadFailed != null) {
					AudioUploadFailed (this, new AudioUploadFailedEventArgs (Int32.Parse (e.Sistr.DataDictionary ["code"])));
				}
				destroyUploader ();
				break;
			case "auinfodone":
				if (AudioInfoReceived != null) {
					// Only the exact string "1" counts as true for locked and complete; any other
					// value gives false.
					AudioInfoReceived (this, new AudioInfoReceivedEventArgs (e.Sistr.DataDictionary ["locked"] == "1",
																e.Sistr.DataDictionary ["lang"],
																Int32.Parse (e.Sistr.DataDictionary ["rev"]),
																e.Sistr.DataDictionary ["complete"] == "1"));
				}
				destroyUploader ();
				break;

			case "getbthstate":
				// With Bluetooth off the uploader is dropped, so the next request creates a new
				// one.
				if (e.Sistr.DataDictionary ["state"] == "off") {
					destroyUploader ();					
				}
				break;

			}
		}

		/// <summary>
		/// Gets info about the current upload status.
		/// </summary>
		public int getInfo () {
			createUploader ();
			var paramaters = new Dictionary<string, string> {
				{"auid", _audioUploaderId.ToString ()}
			};
			string sistr = SistrFactory.MakeSistr ('x', "auinfo", paramaters);
			// Returns the raw send result; the info itself arrives later as an auinfodone sistr.
			return sendSistr(sistr);
		}

		/// <summary>
		/// Starts the upload of an audio manifest.
		/// </summary>
		/// <returns>The result of sending the upload request.</returns>
		/// <param name="manifestPath">Manifest path.</param>
		/// <param name="filter">Filter.</param>
		/// <param name="language">Language.</param>
		/// <param name="revision">Revision.</param>
		/// <param name="complete">If set to <c>true</c> complete.</param>
		public int uploadManifest(string manifestPath, string filter, AudioLanguage language, int revision, bool complete) {
			createUploader ();


			var paramaters = new Dictionary<string, string> {
				{"auid", _audioUploaderId.ToString ()},
				{"path", manifestPath},
				{"filter", filter},
				{"lang", ((int)language).ToString ()},
				{"rev", revision.ToString ()},
				{"complete", complete?"1":"0"}
			};

			string sistr= SistrFactory.MakeSistr ('x', "austartupload", paramaters);

			return sendSistr (sistr);
		}
	}
}
