// Stands in for the Rewired input plug-in: the scripts only import its two namespaces, so each holds one empty placeholder.
namespace Rewired
{
    public static class ReInput
    {
    }
}

namespace RewiredConsts
{
    public static class RewiredActions
    {
    }
}
