// GameData and MainMenuHandler import this namespace; the helpers themselves live in Splash.
namespace Utils
{
}
