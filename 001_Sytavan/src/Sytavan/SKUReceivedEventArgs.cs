/*
 * Event data that carries one SKU string, stored exactly as passed to the constructor and
 * read-only afterwards.
 */
using System;

namespace Sytavan {
    [Serializable]
    public class SKUReceivedEventArgs : System.EventArgs
    {
		#region constructors
        
		public SKUReceivedEventArgs(string sku)
        {
            SKU = sku;
        }

		#endregion

		#region public properties

        public string SKU { get; private set; }

		#endregion
    }
}
