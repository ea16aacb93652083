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

namespace ModulePresentationV2.Game
{
}

namespace Sytavan.Utility
{
}

namespace Cars.ContentManagement.Fetch.InspectorButtons
{
}

namespace Cars.Misc
{
}

namespace Cars.ConvoyCommon.Scripts.AbstractClasses
{
}

namespace Cars.InputAbstraction
{
}

namespace Cars.Health
{
}

namespace Cars.Utils.SceneAssistance
{
}

namespace Sytavan.LMQ
{
}

namespace Cars.Configuration
{
}

namespace Common
{
}

namespace Cars.Persistence.Entities.ControlEntity.Preferences
{
}

namespace Cars.Microphone.Abstraction
{
}

namespace ModulePresentationV2.UX
{
}
