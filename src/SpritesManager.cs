/*
 * Looks up sprites by name in the allSprites list and falls back to the sprite named EmptyIcon
 * when no name matches; Init only unregisters from the splash screen and signals completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpritesManager : VELTEREL_WB_Singleton<SpritesManager>, IInitCallBack
{
	public string SpriteSheetsPath = "SpriteSheets/LoadableSprites";
	public List<Sprite> allSprites = new List<Sprite>();

	public void Init (Action callBack)
	{
		InitComplete();
		callBack.Invoke();
	}

	void InitComplete ()
	{
		UISplashScreen.UnRegisterSingleton(gameObject);
	}

	public Sprite GetUIIconFor(string name) {
		// Linear search where the first match wins on repeated names; the fallback itself returns
		// null when EmptyIcon is absent.
		Sprite s = allSprites.FirstOrDefault(p=>p.name.Equals(name));
		if (s != null) {
			return s;
		}
		return GetEmptySprite();
	}

	public Sprite GetEmptySprite ()
	{
		return allSprites.FirstOrDefault(p=>p.name.Equals("EmptyIcon"));
	}
}
