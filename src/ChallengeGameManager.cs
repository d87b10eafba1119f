/*
 * Adds nothing to ArcadeGameManager and serves as its own component type.
 */
namespace Splash {
    public class ChallengeGameManager : ArcadeGameManager {
    }
}
