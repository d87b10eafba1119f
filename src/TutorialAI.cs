/*
 * A tutorial dummy that sends zero input on every physics step, to its GhostPlayer when that is
 * enabled and otherwise to an enabled PlayerCharacter, so it supplies no input of its own.
 */
using UnityEngine;

namespace Splash
{
	public class TutorialAI : DummyAIControl
{
		public override void FixedUpdate()
		{
			if (base.GetComponent<GhostPlayer>() != null && base.GetComponent<GhostPlayer>().enabled)
			{
				base.GetComponent<GhostPlayer>().Move(0f, false, 0f, Vector3.zero, false, false);
				return;
			}
			if (base.GetComponent<PlayerCharacter>() != null && base.GetComponent<PlayerCharacter>().enabled)
			{
				base.GetComponent<PlayerCharacter>().Move(0f, false, 0f, Vector3.zero, false, false);
			}
		}
}
}
