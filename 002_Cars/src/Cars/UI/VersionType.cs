/*
 * Internal enum of four version kinds, among them MacAddress and App.
 */
using Cars.ToyUpdate.Utils;
using UnityEngine.UI;
using Sytavan.Util;

namespace Cars.UI
{
    enum VersionType {
        Nordic, 
        ST,
        MacAddress,
        App
    }
}
