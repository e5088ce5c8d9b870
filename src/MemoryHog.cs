/*
 * A startup step that asks the scene's AssetBundleLoader to load every item, keeps the returned
 * object arrays in a field, then reports setup complete.
 */
using UnityEngine;
using Brararia;
using System;
using System.Collections.Generic;

public class MemoryHog : AbstractStartupObject
{
	List<UnityEngine.Object[]> _allItems;
	
	public override void Setup (BaseAppController controller)
	{
		base.Setup (controller);
		
		LoadAllAssetBundles();
	}
	
	void LoadAllAssetBundles()
	{
		FindObjectOfType<AssetBundleLoader>().LoadAllItems(LoadComplete);
	}
	
	void LoadComplete(List<UnityEngine.Object[]> obj)
	{
		_allItems = obj;
		SetupComplete();
	}
}
