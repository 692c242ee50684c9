/*
 * Replay end dialog: skips the data refresh and notifies the GUI manager when disabled.
 */
using UnityEngine;

public class EndDialogReplay : EndDialog
{
	public override void updateData()
	{
	}

    protected override void onDisable()
	{
		base.onDisable();
		this._GUIManager.checkSomePopUpOpen(this);
	}
}
