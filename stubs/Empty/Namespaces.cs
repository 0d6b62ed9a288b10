// Stand-in for two namespaces that src names only in `using` lines (NotificationData.cs, NewUpdateController.cs:
// Mp.Obdalix.Utils; VungleController.cs: CallBackUtils); nothing in them is used, so they are empty.
namespace Mp.Obdalix.Utils
{
}

namespace CallBackUtils
{
}
