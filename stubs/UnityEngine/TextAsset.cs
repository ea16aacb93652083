// Stand-in for the engine's text asset: a file's text and bytes, as the asset holds them.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }

		public byte[] bytes
		{
			get { return System.Text.Encoding.UTF8.GetBytes(text); }
		}
	}
}
