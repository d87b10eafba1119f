/*
 * Level is a menu entry adding no members to MenuEntry.
 */
namespace Splash
{
    public class Level : MenuEntry
    {

    }
}
