/*
 * Builds the first-chest helper as a state graph: the init transition leads to a caravan arrow
 * and, after the caravan is clicked, to an inventory-button arrow, while the with-treasure
 * transition jumps straight to that arrow, which ends on the finish transition.
 */
using UnityEngine;

public class UHFirstChest : UserHelperStateMachine 
{
	public override void init()
	{
		UserHelperState uhsInit = new UHSFirstChestInit(this);
		setFirstState(uhsInit);

		UserHelperTransition uhtInit = new UHTFirstChestInit(this);
		uhsInit.addTransition(uhtInit);

		UserHelperTransition uhtWithTreasure = new UHTFirstChestWithTreasure(this);
		uhsInit.addTransition(uhtWithTreasure);

		UserHelperState uhs = new UHSFirstChestArrowCaravan(this);
		uhtInit.setNextState(uhs);

        UserHelperTransition uhtClickIn = new UHTFirstChestClickInCaravan(this);
		uhs.addTransition(uhtClickIn);

		uhs = new UHSFirstChestArrowInventoryButton(this);

		uhtWithTreasure.setNextState(uhs);
		uhtClickIn.setNextState(uhs);

		UserHelperTransition uhtFinish = new UHTFirstChestFinish(this);

		uhs.addTransition(uhtFinish);

		// base.init runs only after every state and transition is wired.
		base.init();
	}

	public override void finish()
	{
		base.finish();
		// Persists CHEST_COLLECTED as 1 once base.finish has run.
		SaveSys.setString("CHEST_COLLECTED", "1");
	}
}
