/*
 * Game events are formatted as one text line each and written to the Unity log. Each public method
 * fixes an event name and its key/value pairs and hands them to sendEvent, which builds the line.
 */
using UnityEngine;

public static class CustomEventsSystem
{
	public static void sendEvent_end_battle(int percentDestroyed, string nodeType, int nodeLevel, int unitCount, int manaSpent, int goldReward, int foodReward)
	{
		sendEvent("end_battle", "percent_destroyed", percentDestroyed, "node_type", nodeType, "node_lvl", nodeLevel,
			"unit_count", unitCount, "mana_spent", manaSpent, "gold_reward", goldReward, "food_reward", foodReward);
	}

	public static void sendEvent_player_reach_level(int level)
	{
		sendEvent("player_reach_level", "level", level);
	}

	public static void sendEvent_quest_get(string action, string actionData, int actionCount)
	{
		sendEvent("quest_get", "action", action, "action_data", actionData, "action_count", actionCount);
	}

	public static void sendEvent_quest_finish(string action, string actionData, int actionCount)
	{
		sendEvent("quest_finish", "action", action, "action_data", actionData, "action_count", actionCount);
	}

	public static void sendEvent_tutorial_step01_castspell()
	{
		sendEvent("tutorial_step01_castspell");
	}

	public static void sendEvent_tutorial_step02_spawn_units()
	{
		sendEvent("tutorial_step02_spawn_units");
	}

	public static void sendEvent_tutorial_step03_endbattle()
	{
		sendEvent("tutorial_step03_endbattle");
	}

	public static void sendEvent_tutorial_step04_gotomap()
	{
		sendEvent("tutorial_step04_gotomap");
	}

	public static void sendEvent_tutorial_step10_name()
	{
		sendEvent("tutorial_step10_name");
	}

	/// <summary>
	/// nameValues alternate key and value. For example, player_reach_level with ("level", 5) logs
	/// "CustomEvent player_reach_level level=5". The i + 1 bound drops a trailing key that has no
	/// value.
	/// </summary>
	private static void sendEvent(string eventName, params object[] nameValues)
	{
		string text							= "CustomEvent " + eventName;
		for (int i = 0; i + 1 < nameValues.Length; i += 2)
		{
			text							+= " " + nameValues[i] + "=" + nameValues[i + 1];
		}
		Debug.Log(text);
	}
}
