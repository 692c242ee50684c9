/*
 * Holds per-resource table rows and static helpers that turn a resource into its icon sprite or
 * its text key. A resource can be given as a string, an EResource or a TID. The string and enum
 * forms are mapped to a TID through ResourceManager and end in the TID overload, which reads the
 * level 1 row.
 */
using UnityEngine;
using System;

public class ResourceModel : BaseModel<ResourceModel>
{	// data from the Excel columns (must match excel column name)
	public string	Name;
	public TID		TID;
	public string	TIDName;
	public string	CollectEffect;
	public string	ResourceIconExportName;
	public string	StealEffect;
	public bool		PremiumCurrency;
	public bool		Gold;
	public bool		Mana;
	public bool		Food;
	public string   HudInstanceName;
	public string   CapFullTID;
	public int      TextRed;
	public int      TextGreen;
	public int      TextBlue;

	/// <summary>
	/// The name is uppercased so "gold" parses as GOLD. An unknown or null name is caught, logged,
	/// and gives null instead of throwing.
	/// </summary>
	public static Sprite getResourceIcon(string res)
	{
		try
		{
			EResource eres = (EResource)Enum.Parse(typeof(EResource), res.ToUpper());
			return getResourceIcon(ResourceManager.EResourceToTID(eres));
		}
		catch (Exception e)
		{
			Debug.Log("resource "+res+" Not found "+ e.ToString());

			return null;
		}
	}
	
	
	public static Sprite getResourceIcon( EResource res )
	{
		return getResourceIcon(ResourceManager.EResourceToTID(res));
	}
	
	/// <summary>
	/// TID_NONE returns null before any row lookup. Every other TID reads the level 1 row's
	/// ResourceIconExportName.
	/// </summary>
	public static Sprite getResourceIcon( TID res )
	{	
		if( res == TID.TID_NONE )
			return null;

		ResourceModel rmodel = ResourceModel.getByTID( res, 1 );
		Sprite sprite = SpriteCache.Instance.getGUISprite( rmodel.ResourceIconExportName );
		return sprite;
	}

	/// <summary>
	/// Only GOLD and FOOD are mapped here. Every other resource gives an empty string.
	/// </summary>
	public static string getResourceTIDName(EResource res)
	{
		switch (res)
		{
		case EResource.GOLD:
			return ResourceModel.getByTID(TID.TID_GOLD, 1).TIDName;
		case EResource.FOOD:
			return ResourceModel.getByTID(TID.TID_FOOD, 1).TIDName;
		}
		return string.Empty;
	}
}
