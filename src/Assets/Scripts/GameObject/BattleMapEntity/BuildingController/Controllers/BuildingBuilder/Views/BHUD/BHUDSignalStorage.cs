/*
 * Shows a storage-full signal over a resource building. The building's OnCollectorFull event feeds
 * setFull, which shows the signal only when storage is full and the building is not selected.
 * Selecting hides it, and deselecting checks whether the player's store of that resource is full.
 * Upgrade start hides the signal, and upgrade finish re-runs the deselect check when the building
 * is not selected.
 */
using UnityEngine;

public class BHUDSignalStorage : BHUD
{
	public Color _defaultColor = Color.white;

	public override void init()
	{
		base.init();

        hide();
        setPositionInMiddleTop();

        GetComponent<UnityEngine.UI.Image>().color = _defaultColor;
	}

	public override void setPositionInMiddleTop() 
	{
		base.setPositionInMiddleTop();

        var currentSize = GetComponent<RectTransform>().sizeDelta;
        GetComponent<RectTransform>().sizeDelta = currentSize;
    }

	protected override void registerAllListeners() 
	{
		// The cast requires the entity to be a BuildingResource.
		BuildingResource br = (BuildingResource)_bmEntity;
		br.OnCollectorFull += setFull;

		_bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);
		_bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
	}

	protected void removeAllListeners()
	{
		BuildingResource br = (BuildingResource)_bmEntity;
		br.OnCollectorFull -= setFull;

		_bmEntity.getListenersInterface().removeSelectedListener(setSelected);
		_bmEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
		_bmEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
	}

	public void startUpgrade()
	{
		if (isActiveAndEnabled)
		{
			hide();
		}
	}

	public void finishUpgrade(bool ok)
	{
		if(!_bmEntity.getController().isSelected())
		{
            setSelected(false);
        }
    }
			
	public bool setSelected(bool selected)
	{
		if (selected)
		{
			setShow(false);
		}
		else 
		{
			// During an upgrade or construction, deselecting leaves the signal hidden.
			if (_bmEntity.getController().isUpgrading() || _bmEntity.getController().isCreating()) 
				return true;
			
			// On deselect the signal is only turned on, when the player's store of this building's
			// resource is full; otherwise it stays hidden from the selection.
			if (Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(((BuildingResource)_bmEntity).getResource()))
				setFull(true);
		}

		return true;
	}

	public void setFull(bool full)
	{
		// A selected building always hides the signal, even while full.
		if (full && !_bmEntity.getController().isSelected()) setShow(true);
		else setShow(false);
	}

	public void setShow(bool showGraphic)
	{       
        if (showGraphic)
        {
            // Skips show when the signal is already visible.
            if(!isVisible())
                show();
        }
        else
        {
            hide();
        }
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		removeAllListeners();
	}
}
