// Stand-in for namespaces that src names only in `using` lines (NotificationData.cs, NewUpdateController.cs:
// Mp.Obdalix.Utils; VungleController.cs: CallBackUtils; Carnivous.cs, Chameleon.cs, VGSceneManager.cs:
// UnityEngine.Events); nothing in them is used, so they are empty.
namespace Mp.Obdalix.Utils
{
}

namespace CallBackUtils
{
}

namespace UnityEngine.Events
{
}
