// Namespaces that files of the app import and that hold no type.

namespace Cars.Core
{
}

namespace Cars.ToyUpdate.Utils
{
}

namespace Cars.SytavanPlatform.GameStateMachines
{
}

namespace Shared.Extensions
{
}

namespace ScratchBehaviour
{
}

namespace Cars.ToyUpdate
{
}

namespace ModulePresentationV2.Game
{
}

namespace Sytavan.Utility
{
}
