using System;

namespace Sytavan {
    /// <summary>Represents an SPRK Robot.</summary>
    public class SPRKToy : SytavanV1AbstractToy {
        /// <summary>
        /// All behaviour comes from SytavanV1AbstractToy; this type only names the SPRK model.
        /// </summary>
        public SPRKToy(IntPtr nativeToy, string discoveryString)
            : base(nativeToy, discoveryString) {

        }
    }
}
