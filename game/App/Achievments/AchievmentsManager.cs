/*
 * Keeps a list of platform achievements and connects it to the native game services plugin. Init
 * subscribes to the social-network-connected message. When Game Center or Google Play connects,
 * InitializeAchievments rebuilds the list and registers each entry's global and per-platform ids.
 * It then checks the platform's descriptions against the list when debug info is on, and loads the
 * player's records to give every entry its starting completed flag. The list is the state shared
 * between the rebuild and the load callbacks, which look entries up by Id. ShowAchievmentsUi opens
 * the native achievements screen, or starts authentication when the player is not signed in.
 */
namespace Welvalin.App.Achievments
{
	using EventSystem;
	using EventSystem.Messages;
	using JetBrains.Annotations;
	using Welvalin.Enums;
	using Server.Managers;
	using Shared.Scripts.Enums;
	using static Shared.Scripts.Game;
	using Shared.Utils;
	using System.Collections.Generic;
	using UnityEngine;
	using VoxelBusters.NativePlugins;
	using VoxelBusters.NativePlugins.GameServices;
	using VoxelBusters.Utility;

	/// <summary>
	/// Reached through the static Instance of its MonoSingleton base; the achievement list lives on
	/// that one instance and is refilled on every qualifying connection message.
	/// </summary>
	public class AchievmentsManager : MonoSingleton<AchievmentsManager>
	{
		/// <summary>
		/// Prefixed to most log lines in this class so achievement messages appear grouped in the
		/// console output.
		/// </summary>
		private const string LogKey = "[Achievements]: ";

		private static GameServiceViewClosed pu;

		/// <summary>
		/// Current achievement set in registration order, which is also the order of the metadata
		/// array passed to the plugin. InitializeAchievments clears and refills it, and the load
		/// callbacks read it afterwards.
		/// </summary>
		private readonly List<BaseAchievment> _achievments = new List<BaseAchievment>();

		protected override void Awake()
		{
			base.Awake();
			Instance.CallToInitialize();
		}

		private void CallToInitialize()
		{
		}

		/// <summary>
		/// The base Init runs before the subscription. Within this class, OnNetworkConnected is the
		/// only caller of InitializeAchievments, so the listener added here is what starts
		/// achievement setup.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			Debug.Log(LogKey + "Subscribe to event");
			// Registered at MiddleLevel priority for SocialNetworkConnected only, which is what
			// lets OnNetworkConnected cast every message it receives without checking the type.
			MessagingSystem.Instance.AddListener(MessageType.SocialNetworkConnected, OnNetworkConnected, ListenerPriority.MiddleLevel);
		}

		/// <summary>
		/// Handles a connection message: only Game Center and Google Play trigger a rebuild of the
		/// achievement list. Any other network is logged and ignored. Both paths return false, so
		/// the messaging system gets the same value whether or not setup ran.
		/// </summary>
		private bool OnNetworkConnected(IMessage message)
		{
			// The direct cast relies on the single registration in Init; a message of another type
			// reaching this handler would throw InvalidCastException here.
			var connectedMessage = (SocialNetworkConnectedMessage)message;
			// Logged before the network check, so connections that are then ignored still appear
			// in the log.
			Debug.Log(LogKey + "Network connected: " + connectedMessage.SocialNetwork);

			if (connectedMessage.SocialNetwork != SocialNetworkType.GameCenter && connectedMessage.SocialNetwork != SocialNetworkType.GooglePlay)
				return false;

			// Runs again on each matching connection message, for example once when Game Center
			// connects and again on a later reconnect, and rebuilds the list each time.
			InitializeAchievments();
			return false;
		}

		/// <summary>
		/// Builds one metadata entry per achievement at the same index. Each entry takes its
		/// GlobalID from the achievement's Id and its iOS and Android platform values from its
		/// AchievmentId. An empty list yields an empty array, never null. With the 38 entries
		/// InitializeAchievments registers, the array has 38 elements.
		/// </summary>
		[NotNull]
		private static AchievementMetadata[] GenerateAchievementMetadata([NotNull] List<BaseAchievment> achievments)
		{
			var achievementsMetaData = new AchievementMetadata[achievments.Count];

			for (int i = 0; i <
			                 achievments.Count;
			     i++)
				achievementsMetaData[i] = new AchievementMetadata
				{
					GlobalID = achievments[i].Id, PlatformIDs = new[]
					{
						PlatformValue.IOS(achievments[i].AchievmentId.IosId), PlatformValue.Android(achievments[i].AchievmentId.AndroidId)
					}
				};
			return achievementsMetaData;
		}

		/// <summary>
		/// Rebuilds the achievement set, registers it with the plugin, then starts the loads. The
		/// order matters: the list must be filled before the metadata is generated and before the
		/// load callbacks look entries up in it.
		/// </summary>
		public void InitializeAchievments()
		{
			Debug.Log(LogKey + "Initialization...");
			// Clearing first keeps a repeated call from appending a second copy of every entry,
			// which would put duplicate GlobalIDs into the metadata and make Find return only the
			// first copy.
			_achievments.Clear();

			// Each AchievmentId pairs a global id string with one key string per publisher type.
			// RepairAchievment entries also take one interaction object alias each; twelve such
			// entries follow, each with a different alias.
			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_2",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_2_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_2_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_2_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.EpisodeBlockerEpisode1));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_3",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_3_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_3_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_3_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.LevelBlocker1Episode2));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_4",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_4_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_4_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_4_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.DecorationBuildingEpisode2));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_6",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_6_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_6_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_6_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.EpisodeBlockerEpisode2));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_7",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_7_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_7_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_7_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.WoodFarmEpisode2));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_8",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_8_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_8_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_8_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.ObeliskEpisode2));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_9",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_9_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_9_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_9_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.LevelBlocker1Episode3));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_10",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_10_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_10_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_10_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.LevelBlocker2Episode3));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_11",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_11_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_11_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_11_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.LevelBlocker3Episode3));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_12",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_12_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_12_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_12_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.EpisodeBlockerEpisode3));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_13",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_13_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_13_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_13_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.DecorationBuilding1Episode3));

			_achievments.Add(new RepairAchievment(
				new AchievmentId
				(
					"r_restore_14",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RESTORE_14_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RESTORE_14_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RESTORE_14_ACHIEVEMENT_ID"}
					}
				), Map.InteractionObjects.Enums.InteractionObjectAlias.DecorationBuilding2Episode3));

			// LevelCompleteAchievment entries take one number after the id. Across r_progress_1 to
			// r_progress_11 it runs 5, then 10, then rises in steps of 10 up to 100.
			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_1",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_1_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_1_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_1_ACHIEVEMENT_ID"}
					}
				)
				, 5));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_2",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_2_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_2_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_2_ACHIEVEMENT_ID"}
					}
				)
				, 10));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_3",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_3_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_3_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_3_ACHIEVEMENT_ID"}
					}
				)
				, 20));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_4",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_4_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_4_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_4_ACHIEVEMENT_ID"}
					}
				)
				, 30));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_5",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_5_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_5_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_5_ACHIEVEMENT_ID"}
					}
				)
				, 40));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_6",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_6_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_6_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_6_ACHIEVEMENT_ID"}
					}
				)
				, 50));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_7",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_7_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_7_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_7_ACHIEVEMENT_ID"}
					}
				)
				, 60));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_8",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_8_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_8_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_8_ACHIEVEMENT_ID"}
					}
				)
				, 70));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_9",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_9_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_9_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_9_ACHIEVEMENT_ID"}
					}
				)
				, 80));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_10",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_10_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_10_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_10_ACHIEVEMENT_ID"}
					}
				)
				, 90));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_progress_11",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_11_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_11_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_11_ACHIEVEMENT_ID"}
					}
				)
				, 100));

			// The r_vox entries use the same LevelCompleteAchievment type as the r_progress ones
			// with their own values of 15, 45 and 105. They differ from the r_progress entries
			// only in id and number.
			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_vox_1",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_VOX_1_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_VOX_1_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_VOX_1_ACHIEVEMENT_ID"}
					}
				)
				, 15));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_vox_2",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_VOX_2_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_VOX_2_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_VOX_2_ACHIEVEMENT_ID"}
					}
				)
				, 45));

			_achievments.Add(new LevelCompleteAchievment(
				new AchievmentId
				(
					"r_vox_3",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_VOX_3_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_VOX_3_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_VOX_3_ACHIEVEMENT_ID"}
					}
				)
				, 105));

			// EnterToEpisodeAchievment takes a single number after the id, 2 here and 3 for
			// r_progress_13. These two entries continue the r_progress id numbering under a
			// different type.
			_achievments.Add(new EnterToEpisodeAchievment(
				new AchievmentId
				(
					"r_progress_12",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_12_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_12_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_12_ACHIEVEMENT_ID"}
					}
				), 2));

			_achievments.Add(new EnterToEpisodeAchievment(
				new AchievmentId
				(
					"r_progress_13",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_PROGRESS_13_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_PROGRESS_13_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_PROGRESS_13_ACHIEVEMENT_ID"}
					}
				), 3));

			// HouseUpgradeAchievment takes two numbers and a CheckType. The nine entries form
			// three groups that share the second number (1, 2, 3). Each group holds an Any entry
			// with first number 2, then All entries with first numbers 2 and 3.
			_achievments.Add(new HouseUpgradeAchievment(
				new AchievmentId
				(
					"r_upgr_1",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_UPGR_1_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_UPGR_1_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_UPGR_1_ACHIEVEMENT_ID"}
					}
				), 2, 1, HouseUpgradeAchievment.CheckType.Any));

			_achievments.Add(new HouseUpgradeAchievment(
				new AchievmentId
				(
					"r_upgr_2",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_UPGR_2_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_UPGR_2_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_UPGR_2_ACHIEVEMENT_ID"}
					}
				), 2, 1, HouseUpgradeAchievment.CheckType.All));

			_achievments.Add(new HouseUpgradeAchievment(
				new AchievmentId
				(
					"r_upgr_3",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_UPGR_3_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_UPGR_3_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_UPGR_3_ACHIEVEMENT_ID"}
					}
				), 3, 1, HouseUpgradeAchievment.CheckType.All));

			_achievments.Add(new HouseUpgradeAchievment(
				new AchievmentId
				(
					"r_upgr_4",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_UPGR_4_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_UPGR_4_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_UPGR_4_ACHIEVEMENT_ID"}
					}
				), 2, 2, HouseUpgradeAchievment.CheckType.Any));

			_achievments.Add(new HouseUpgradeAchievment(
				new AchievmentId
				(
					"r_upgr_5",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_UPGR_5_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_UPGR_5_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_UPGR_5_ACHIEVEMENT_ID"}
					}
				), 2, 2, HouseUpgradeAchievment.CheckType.All));

			_achievments.Add(new HouseUpgradeAchievment(
				new AchievmentId
				(
					"r_upgr_6",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_UPGR_6_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_UPGR_6_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_UPGR_6_ACHIEVEMENT_ID"}
					}
				), 3, 2, HouseUpgradeAchievment.CheckType.All));

			_achievments.Add(new HouseUpgradeAchievment(
				new AchievmentId
				(
					"r_upgr_7",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_UPGR_7_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_UPGR_7_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_UPGR_7_ACHIEVEMENT_ID"}
					}
				), 2, 3, HouseUpgradeAchievment.CheckType.Any));

			_achievments.Add(new HouseUpgradeAchievment(
				new AchievmentId
				(
					"r_upgr_8",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_UPGR_8_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_UPGR_8_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_UPGR_8_ACHIEVEMENT_ID"}
					}
				), 2, 3, HouseUpgradeAchievment.CheckType.All));

			_achievments.Add(new HouseUpgradeAchievment(
				new AchievmentId
				(
					"r_upgr_9",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_UPGR_9_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_UPGR_9_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_UPGR_9_ACHIEVEMENT_ID"}
					}
				), 3, 3, HouseUpgradeAchievment.CheckType.All));

			// The only entry of this type, and its constructor takes just the id.
			_achievments.Add(new MarketplaceChangeResourceAchievment(
				new AchievmentId
				(
					"r_res_5",
					new Dictionary<PublisherType, string>
					{
						{PublisherType.Teldevel, "TELDEVEL_R_RES_5_ACHIEVEMENT_ID"},
						{PublisherType.Dorsalio, "DORSALIO_R_RES_5_ACHIEVEMENT_ID"},
						{PublisherType.Elvevio, "ELVEVIO_R_RES_5_ACHIEVEMENT_ID"}
					}
				)));

			// Set before either load is requested. Both callbacks compare the plugin's Identifier
			// values with each entry's Id, which is the value given as GlobalID here.
			NPBinding.GameServices.SetAchievementMetadataCollection(GenerateAchievementMetadata(_achievments));
			// Description loading is requested only when Config.IsDebugInfoEnabled is true. Its
			// callback only writes log lines and changes no state.
			if (Config.IsDebugInfoEnabled)
				NPBinding.GameServices.LoadAchievementDescriptions((description, error) =>
				{
					// A null array means the load failed; the error is logged and every check
					// below is skipped.
					if (description == null)
					{
						Debug.Log(LogKey + "Couldn't load achievement description list with error = " + error);
						return;
					}

					Debug.Log(string.Format("Successfully loaded achievement description list. Count={0}.", description.Length));
					for (var i = 0; i < description.Length; i++)
					{
						AchievementDescription ad = description[i];

						// Find returns null when no registered entry has an Id equal to this
						// description's Identifier, meaning the platform lists an achievement this
						// list does not hold.
						if (_achievments.Find(achievment => achievment.Id == ad.Identifier) == null)
							Debug.LogError(LogKey + "No state for achievment: " + ad.Identifier);

						// Each of these three checks is reported on its own. Together with the
						// missing-state check above, one description can log up to four errors.
						if (ad.Title.Length == 0)
							Debug.LogError(LogKey + "No title for achievment: " + ad.Identifier);

						if (ad.UnachievedDescription.Length == 0)
							Debug.LogError(LogKey + "No unachieved description for achievment: " + ad.Identifier);

						if (ad.AchievedDescription.Length == 0)
							Debug.LogError(LogKey + "No achieved description for achievment: " + ad.Identifier);
					}
				});

			// Requested regardless of the debug flag, because this callback is what gives each
			// entry its starting completed state.
			NPBinding.GameServices.LoadAchievements((achievements, error) =>
			{
				// On failure the method returns before the loop, so no entry's Initialize is
				// called for this rebuild.
				if (achievements == null)
				{
					Debug.Log(LogKey + "Couldn't load achievement list with error = " + error);
					return;
				}

				// Indexes the player's records by Identifier so each entry below needs one lookup.
				// Dictionary.Add throws ArgumentException on a repeated Identifier, which would
				// end the callback before any entry is initialized.
				var dictionary = new Dictionary<string, Achievement>();
				// This check only guards the log line. An empty array leaves the dictionary empty,
				// so every entry is then initialized as not completed.
				if (achievements.Length > 0)
				{
					Debug.Log(LogKey + "Got " + achievements.Length + " achievement instances");
					foreach (Achievement item in achievements)
						dictionary.Add(item.Identifier, item);
				}

				// Every registered entry is initialized, including entries with no record returned
				// by the platform.
				foreach (BaseAchievment achievment in _achievments)
				{
					dictionary.TryGetValue(achievment.Id, out Achievement unity);
					// TryGetValue leaves unity null when no record matches, and the
					// null-conditional then falls back to false. For example, an entry whose Id
					// matches no returned record gets Initialize(false), while a matching record
					// with Completed true gives Initialize(true).
					bool completed = unity?.Completed ?? false;
					achievment.Initialize(completed);
				}
			});
		}

		/// <summary>
		/// Opens the native achievements screen for a signed-in player. If the player is not
		/// authenticated, it only starts authentication and returns, so the screen does not open on
		/// that call. The caller has to invoke it again after sign-in succeeds.
		/// </summary>
		public void ShowAchievmentsUi()
		{
			if (!RequestsManager.Instance.IsAuthenticatedToSocialPlatform)
			{
				RequestsManager.Instance.TryToAuthenticate();
				return;
			}

			// The completion callback only logs. It always writes the dismissal line, and writes
			// the error text only when the error string is neither null nor empty.
			NPBinding.GameServices.ShowAchievementsUI(error =>
			{
				Debug.Log(LogKey + "Achievements view dismissed.");
				if (!string.IsNullOrEmpty(error))
					Debug.Log(LogKey + string.Format("Error= {0}.", error.GetPrintableString()));
			});
		}
	}
}
