// Stand-in for Game Center / Google Play Games (sign-in and achievements), which cannot run here: sign-in and
// loading finish on the next frame, and the achievements reported are kept in memory.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace ElnebexGameCenter
{
	public enum Achievements {
		Ball_1, Ball_2, Ball_3, Ball_4, Ball_5, Ball_6,
		StageClear_1, StageClear_2, StageClear_3, StageClear_4, StageClear_5, StageClear_6,
		Jump_1, Jump_2, Jump_3, Jump_4, Jump_5, Jump_6,
		Gem_1, Gem_2, Gem_3, Gem_4, Gem_5, Gem_6, Gem_7,
	}

	public static class AchievementsExtension
	{
		/// <summary>
		/// The service's id of the achievement: its name, e.g. "Ball_1".
		/// </summary>
		public static string ID(this Achievements achievement)
		{
			return achievement.ToString();
		}
	}

	public class ElnebexGameCenter : SingletonMono<ElnebexGameCenter>
	{
		private class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
		}

		/// <summary>
		/// Whether the next sign-in succeeds; the host turns it off to play signed out.
		/// </summary>
		public bool signInAllowed = true;

		private Dictionary<string, Achievement> m_Achievements = new Dictionary<string, Achievement>();
		// Frames the pending requests were made on; -1 when none is pending.
		private int m_SignInFrame = -1;
		private int m_LoadFrame = -1;

		/// <summary>
		/// The sign-in attempt has finished.
		/// </summary>
		public bool isReady { get; private set; }
		public bool isSignin { get; private set; }
		public bool isLoadedAchievement { get; private set; }

		public void SignIn()
		{
			isReady = false;
			m_SignInFrame = Time.frameCount;
			Debug.Log("GameCenter: sign in");
		}

		public void LoadAchievement()
		{
			isLoadedAchievement = false;
			m_LoadFrame = Time.frameCount;
			Debug.Log("GameCenter: load achievements");
		}

		/// <summary>
		/// Prints every achievement and whether it is completed.
		/// </summary>
		public void ShowAchievement()
		{
			StringBuilder text = new StringBuilder("GameCenter: achievements:");
			foreach(Achievements a in Enum.GetValues(typeof(Achievements))) {
				text.Append(" " + a.ID() + (GetAchievementData(a.ID()).completed ? " done," : " -,"));
			}
			text.Length--;
			Debug.Log(text.ToString());
		}

		public IAchievement GetAchievementData(string id)
		{
			Achievement achievement;
			if(!m_Achievements.TryGetValue(id, out achievement)) {
				achievement = new Achievement();
				achievement.id = id;
				m_Achievements.Add(id, achievement);
			}
			return achievement;
		}

		/// <summary>
		/// 100 completes it. Dropped when not signed in, as the service would refuse it.
		/// </summary>
		public void UpdateAchivement(string id, double percent)
		{
			if(!isSignin) {
				Debug.Log("GameCenter: achievement " + id + " not sent (not signed in)");
				return;
			}
			Achievement achievement = (Achievement)GetAchievementData(id);
			achievement.percentCompleted = Math.Max(achievement.percentCompleted, percent);
			Debug.Log("GameCenter: achievement " + id + " " + achievement.percentCompleted + "%");
		}

		private void Awake()
		{
			CheckAlreadyExists();
		}

		private void Update()
		{
			if(m_SignInFrame >= 0 && Time.frameCount > m_SignInFrame) {
				m_SignInFrame = -1;
				isSignin = signInAllowed;
				isReady = true;
				Debug.Log(isSignin ? "GameCenter: signed in" : "GameCenter: sign-in failed");
			}
			if(m_LoadFrame >= 0 && Time.frameCount > m_LoadFrame) {
				m_LoadFrame = -1;
				isLoadedAchievement = isSignin;
				Debug.Log(isSignin ? "GameCenter: achievements loaded" : "GameCenter: achievements not loaded (not signed in)");
			}
		}
	}
}
