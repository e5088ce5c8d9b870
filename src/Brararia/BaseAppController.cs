/*
 * Drives app start-up from Awake. It finds the ViewManager and takes over its start sequence,
 * applies config, then calls Setup on each listed startup object in list order. Each object
 * reports back through StartupObjectComplete. When none remain, AllObjectsSetup starts the views
 * if they were held back and raises EventLoadComplete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Scaffolding;

namespace Brararia
{
	public class BaseAppController : MonoBehaviour
	{
		public delegate void AppControllerEvent();
		public event AppControllerEvent EventLoadComplete;
		
		public List< AbstractStartupObject > StartupItems;
		public bool WaitForLoadToShowViews = true;

		private ViewManager _viewManager;
		private Action _startViewManager;

		private List< AbstractStartupObject > _internalStartupItems;

		private void Awake()
		{
			GetComponents();
			ApplyConfig();
			BeginAppStartup();
		}
		
		private void GetComponents()
		{
			_viewManager = FindObjectOfType<ViewManager>();

			_startViewManager = _viewManager.OverrideStartupSequence();

			if( WaitForLoadToShowViews == false )
			{
				_startViewManager();
			}
		}

		virtual protected void ApplyConfig()
		{
			Application.targetFrameRate = AppConfig.TARGET_HIGH_FRAMERATE;
		}

		private void BeginAppStartup()
		{
			// Walking the reversed copy down from its last index visits the original list in
			// order: A,B,C reversed is C,B,A, so index 2 gives A, then B, then C. An item removed
			// because it finished inside its own Setup is always the last element, so indices
			// still to be visited do not shift.
			int index = StartupItems.Count - 1;
			int endIndex = -1;

			_internalStartupItems = new List< AbstractStartupObject >( StartupItems );
			_internalStartupItems.Reverse();

			for( ; index > endIndex; index-- )
			{
				_internalStartupItems[ index ].Setup( this );
			}

			// An empty list has no item to report back, so start-up completes here.
			if( StartupItems.Count == 0 )
			{
				AllObjectsSetup();
			}
		}
		
		/// <summary>
		/// A null sender removes nothing but still re-checks whether every item is done.
		/// </summary>
		public void StartupObjectComplete( AbstractStartupObject sender )
		{
			if( sender != null )
			{
				_internalStartupItems.Remove( sender );
			}

			if( _internalStartupItems.Count == 0 )
			{
				AllObjectsSetup();
			}
		}

		virtual protected void AllObjectsSetup()
		{
			if( WaitForLoadToShowViews == true )
			{
				_startViewManager();
			}

			if( EventLoadComplete != null )
			{
				EventLoadComplete();
			}
		}
	}
}
