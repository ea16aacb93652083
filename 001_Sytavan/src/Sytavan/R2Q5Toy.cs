using P31RestKit;
using System;
using UnityEngine;

namespace Sytavan {
    /// <summary>Represents an R2-Q5 Robot.</summary>
    public class R2Q5Toy : R2D2Toy {
        /// <summary>Initializes a new instance of the <see cref="Sytavan.R2Q5Toy"/> class.</summary>
        public R2Q5Toy(IntPtr nativeToy, string discoveryString)
            : base(nativeToy, discoveryString) {

        }
    }
}
