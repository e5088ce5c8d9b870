/*
 * Tracks achievement progress against achievement definitions loaded from the CMS and reports
 * completed achievements to Google Play Games. Each achievement's collected flag and running total
 * are stored through the data service under keys built from the achievement's Name. Setup signs in
 * first and then loads saved progress. Loading subscribes to the game-start event, which clears
 * the totals of cumulative achievements. AddToAchievement advances progress, and an achievement is
 * marked collected locally only after Google Play confirms the report.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// Pairs one definition with the player's progress: RunningTotal counts increments, and Collected
/// is set only after a successful report.
/// </summary>
public class RuntimeAchievementVO
{
	public AchievementsVO AchievementData;
	public int RunningTotal;
	public bool Collected;
}

public class AchievementManager : AbstractService
{
	/// <summary>
	/// Prefix for the collected flag, with the achievement Name appended; a stored 1 means
	/// collected.
	/// </summary>
	private const string ACHIEVEMENT_SAVE_KEY = "AchievementKey";
	/// <summary>
	/// Prefix for the stored running total, with the Name appended; it is written on each increment
	/// that stays below Target.
	/// </summary>
	private const string ACHIEVEMENT_SAVE_KEY_TOTAL = "AchievementTotalKey";

	/// <summary>
	/// Holds one entry per CMS definition, in CMS order; LoadAchievements rebuilds it.
	/// </summary>
	private List<RuntimeAchievementVO> _allAchievements;
	private List<RuntimeAchievementVO> _unlockedAchievements;

	public override void Setup()
	{
		// Sign-in finishes asynchronously, and loading does not wait for it.
		AuthenticateUser();
		LoadAchievements();
	}

	private void AuthenticateUser()
	{
		PlayGamesPlatform.DebugLogEnabled = false;

		PlayGamesPlatform.Activate();
		// The result is discarded; later calls check IsAuthenticated instead.
		Social.localUser.Authenticate((bool success) => 
			{
			});
	}

	private void LoadAchievements()
	{
		_allAchievements = new List<RuntimeAchievementVO>();
		_unlockedAchievements = new List<RuntimeAchievementVO>();
		List<AchievementsVO> vos = Brararia.Services.CMS.GetAchievements();

		for (int i = 0, count = vos.Count; i < count; i++)
		{
			RuntimeAchievementVO runtimeVO = new RuntimeAchievementVO();
			runtimeVO.Collected = Brararia.Services.Data.GetInt(ACHIEVEMENT_SAVE_KEY + vos[i].Name) == 1;
			runtimeVO.RunningTotal = Brararia.Services.Data.GetInt(ACHIEVEMENT_SAVE_KEY_TOTAL + vos[i].Name);
			runtimeVO.AchievementData = vos[i];
			_allAchievements.Add(runtimeVO);
		}

		// Reset cumulative achievements at start of game
		Brararia.Services.Engine.EventGameStarted += ResetCumulativeAchievements;
	}

	/// <summary>
	/// Resets progress in memory only and writes nothing, so saved values come back on the next
	/// load.
	/// </summary>
	public void Clear()
	{
		for (int i = 0; i < _allAchievements.Count; i++)
		{
			_allAchievements[i].Collected = false;
			_allAchievements[i].RunningTotal = 0;
		}
	}


	/// <summary>
	/// Only the in-memory total is zeroed; the saved total is overwritten at the next increment
	/// below Target.
	/// </summary>
	private void ResetCumulativeAchievements()
	{
		for (int i = 0; i < _allAchievements.Count; i++)
		{
			if (_allAchievements[i].AchievementData.Cumulative)
			{
				_allAchievements[i].RunningTotal = 0;
			}
		}
	}

	/// <summary>
	/// Every definition of the given type advances on its own, so one event can move several tiers.
	/// For example, with Targets 5 and 10, the fifth call reports the first and saves 5 for the
	/// second.
	/// </summary>
	public void AddToAchievement(AppConfig.AchievementTypes type)
	{
		List<RuntimeAchievementVO> allAchievementsOfType =
			_allAchievements.Where(
				n => n.AchievementData.Type == type).ToList();

		RuntimeAchievementVO vo = allAchievementsOfType[0];

		for (int i = 0; i < allAchievementsOfType.Count; i++)
		{
			vo = allAchievementsOfType[i];
			// During the tutorial, only definitions flagged AchieveInTutorial make progress.
			if (Brararia.Services.Engine.IsInTutorial() && !vo.AchievementData.AchieveInTutorial)
			{
				continue;
			}

			if (!vo.Collected)
			{
				// Counter-based definitions need Target calls; all others are reported on the
				// first call.
				if (vo.AchievementData.RunningTotal)
				{
					vo.RunningTotal++;
					
					// With Target 3, the third call gives 3 >= 3 and reports instead of saving. If
					// the report fails, each later call reports again.
					if (vo.RunningTotal >= vo.AchievementData.Target)
					{
						NotifyAchievementCollected(vo);
					}
					else
					{
						Brararia.Services.Data.SetInt(ACHIEVEMENT_SAVE_KEY_TOTAL + vo.AchievementData.Name, vo.RunningTotal);
						Brararia.Services.Data.Save();
					}
				}
				else
				{
					NotifyAchievementCollected(vo);
				}
			}
		}
	}

	/// <summary>
	/// Reports 100% progress only when signed in and a Google Play key exists. Otherwise nothing is
	/// recorded, and the achievement stays uncollected.
	/// </summary>
	private void NotifyAchievementCollected(RuntimeAchievementVO vo)
	{
		if (PlayGamesPlatform.Instance.IsAuthenticated() && !string.IsNullOrEmpty(vo.AchievementData.GooglePlayKey))
		{
			Social.ReportProgress(vo.AchievementData.GooglePlayKey, 100.0, (bool success) =>
				{
					if (success)
					{
                        AchievementCollected(vo);
					}
				});
		}
	}

	/// <summary>
	/// Saves the flag immediately so that a restart keeps it.
	/// </summary>
	private void AchievementCollected(RuntimeAchievementVO vo)
	{
		Brararia.Services.Data.SetInt(ACHIEVEMENT_SAVE_KEY + vo.AchievementData.Name, 1);
		Brararia.Services.Data.Save();
		vo.Collected = true;
	}

	/// <summary>
	/// Copy current running totals to Google Play
	/// </summary>
	public void UpdateAchievementPercents()
	{
		for (int i = 0, count = _allAchievements.Count; i < count; i++)
		{
			if (!_allAchievements[i].Collected)
			{
				// A total of 3 against a Target of 4 gives 0.75 × 100, so 75 is reported.
				int percentCompleted = Mathf.RoundToInt(((float)_allAchievements[i].RunningTotal / _allAchievements[i].AchievementData.Target) * 100);
				if (PlayGamesPlatform.Instance.IsAuthenticated() && !string.IsNullOrEmpty(_allAchievements[i].AchievementData.GooglePlayKey))
				{
					Social.ReportProgress(_allAchievements[i].AchievementData.GooglePlayKey, percentCompleted, ProgressReportComplete);
				}
			}
		} 
	}

	private void ProgressReportComplete(bool success)
	{
	}


	public void UploadHighscoreToLeaderboards()
	{
		if (PlayGamesPlatform.Instance.IsAuthenticated())
		{
			// The score is the whole years lasted.
			Social.ReportScore(Brararia.Services.Engine.GetDateLastedAsDecimal(), "YOUR_LEADERBOARD_ID", LeaderBoardCallback);
		} 
	}

	private void LeaderBoardCallback(bool success)
	{
	}

	/// <summary>
	/// Opens the Google Play leaderboard when signed in; otherwise it shows the error popup.
	/// </summary>
	public void ShowLeaderBoard()
	{
		if (PlayGamesPlatform.Instance.IsAuthenticated())
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");  
		}
		else
		{
			ShowLoginError();
		}
	}
	
	public void ShowAchievements()
	{
		if (PlayGamesPlatform.Instance.IsAuthenticated())
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
		else
		{
			ShowLoginError();
		}
	}

	private void ShowLoginError()
	{
		Brararia.Services.View.RequestOverlay<ErrorPopup>();
	}

	/// <summary>
	/// Unsubscribes so the engine stops calling into a destroyed service.
	/// </summary>
	private void OnDestroy()
	{
		Brararia.Services.Engine.EventGameStarted -= ResetCumulativeAchievements;
	}
}
