/*
 * Acts as a static locator for the app's services, filled in once when the app controller calls
 * Setup. Three services are created as new child objects. The rest are found in the scene and
 * moved under this object, and those that need it get their own Setup call in a fixed order.
 * SetupComplete runs only after all of them are assigned.
 */
using UnityEngine;
using Brararia;

namespace Brararia
{
	public class Services : AbstractStartupObject
	{
		public static ICMS CMS{ get; private set; }
		public static ConfigVO Config { get; private set; }

		public static Scaffolding.ViewManager View { get; private set; }
		public static Scaffolding.InputManager Input { get; private set; }
		public static SuperBugsAudio Audio { get; private set; }

		public static ISaveData Data { get; private set; }
		public static IResources Resources { get; private set; }
		public static GameEngine Engine {  get; private set; }
		public static GameColours Colours { get; private set; }
		public static DebugEmailer Emailer { get; private set; }
		public static TwitterManager Twitter { get; private set; }
		public static AchievementManager Achievements { get; private set; }
		public static StatTracker Tracker { get; private set; }
		public static SuperBugsAnalytics Analytics { get; private set; }
		
		override public void Setup( BaseAppController controller )
		{
			base.Setup( controller );
			
			CMS = CreateGenericService< CMSProxy, ICMS >();
			Data = CreateGenericService< SaveData, ISaveData >();
			Resources = CreateGenericService< BrarariaResources, IResources >();
			
			Input = FindService< Scaffolding.InputManager >();

			// Config is read after CMS is created because it comes from the CMS service's sheets.
			Config = CMS.GetAllConfigSheetsVOs().Config;
			// A config downloaded later replaces it for every later read.
			CMS.OnConfigDataLoaded += cms => Config = cms.GetAllConfigSheetsVOs().Config;

			Engine = FindService< GameEngine > ();
			Colours = FindService< GameColours >();

			Engine.Setup();
			Audio = FindService< SuperBugsAudio >();
			Audio.Setup();

			View = FindService< Scaffolding.ViewManager >();
			Emailer = FindService< DebugEmailer >();
			Twitter = FindService< TwitterManager >();
			Achievements = FindService< AchievementManager >();
			
			Achievements.Setup( );
			
			Tracker = FindService< StatTracker >();
			Tracker.Setup( );

			Analytics = FindService< SuperBugsAnalytics >();
			Analytics.Setup();
			
			SetupComplete();
		}

		/// <summary>
		/// Builds a new GameObject named after T under this object, sets up the component and
		/// returns it typed as interface I, so callers see only the interface.
		/// </summary>
		protected I CreateGenericService< T, I >() where T : AbstractService, I where I : class
		{
			GameObject serviceObj = new GameObject();
			T service = serviceObj.AddComponent< T >();
			
			serviceObj.transform.SetParent( transform );
			serviceObj.name = typeof( T ).Name;
			
			service.Setup();
			
			return service;
		}

		/// <summary>
		/// Logs and returns null when no T is in the scene. A null Engine, Audio, Achievements,
		/// Tracker or Analytics makes the Setup call after it throw, which leaves later services
		/// unassigned and SetupComplete uncalled.
		/// </summary>
		protected T FindService< T >() where T : MonoBehaviour
		{
			MonoBehaviour service = FindObjectOfType< T >();

			if( service == null )
			{
				Debug.LogError( "Could not find the service of type: " + typeof( T ).Name + " Please attach to a gameobejct" );
				return null;
			}

			service.transform.SetParent( transform );
			service.name = typeof( T ).Name;
			
			return service as T;
		}
	}
}
