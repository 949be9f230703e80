/*
 * Static helpers for wall contact and hit damage. The two wall methods share one side test: they
 * compare the player's world x and then z against the wall's position plus or minus half its local
 * scale, checking +x, -x, -z and +z in that order. The first side that matches picks the result: a
 * facing rotation or a position snapped onto that face. Damage comes from the settings sliders,
 * chosen by hitbox type.
 */
using Cinemachine;
using DamageNumbersPro;
using UnityEngine;

public static class PlayerControllerHelper
{
	/// <summary>
	/// Example: a wall at x = 0 with scale x = 2 has faces at ±1, so a player at x = 1.5 is past
	/// the +x face and gets the wall's euler angles plus 270° yaw. A player inside the footprint on
	/// both axes matches no side, so the method logs the inputs and returns zero.
	/// </summary>
	public static Vector3 getWallRotation(Transform wall, Vector3 playerPos)
	{
		if (playerPos.x > wall.transform.position.x + wall.transform.localScale.x / 2)
		{
			return wall.eulerAngles + new Vector3(0, 270, 0);
		}
		else if (playerPos.x < wall.transform.position.x - wall.transform.localScale.x / 2)
		{
			return wall.eulerAngles + new Vector3(0, 90, 0);
		}
		else if (playerPos.z < wall.transform.position.z - wall.transform.localScale.z / 2)
		{
			return wall.eulerAngles + Vector3.zero;
		}
		else if (playerPos.z > wall.transform.position.z + wall.transform.localScale.z / 2)
		{
			return wall.eulerAngles + new Vector3(0, 180, 0);
		}
		Debug.Log("No results found");
		Debug.Log(playerPos);
		Debug.Log(wall.position);
		Debug.Log(wall.localScale);
		return Vector3.zero;
	}

	/// <summary>
	/// Moves the player onto the matched face along one axis only, keeping the other two
	/// coordinates. Example: a wall at x = 0 with scale 2 and offset 0.5, with the player at x = 3,
	/// gives x = 1 + 0.5 = 1.5.
	/// </summary>
	public static Vector3 playerPositionNearWall(Transform wall, Vector3 playerPos, float offset)
	{
		if (playerPos.x > wall.transform.position.x + wall.transform.localScale.x / 2)
		{
			return new Vector3(wall.transform.position.x + wall.transform.localScale.x / 2 + offset, playerPos.y, playerPos.z);
		}
		else if (playerPos.x < wall.transform.position.x - wall.transform.localScale.x / 2)
		{
			return new Vector3(wall.transform.position.x - wall.transform.localScale.x / 2 - offset, playerPos.y, playerPos.z);
		}
		else if (playerPos.z < wall.transform.position.z - wall.transform.localScale.z / 2)
		{
			return new Vector3(playerPos.x, playerPos.y, wall.transform.position.z - wall.transform.localScale.z / 2 - offset);
		}
		else if (playerPos.z > wall.transform.position.z + wall.transform.localScale.z / 2)
		{
			return new Vector3(playerPos.x, playerPos.y, wall.transform.position.z + wall.transform.localScale.z / 2 + offset);
		}
		Debug.Log("No results found");
		Debug.Log(playerPos);
		Debug.Log(wall.position);
		Debug.Log(wall.localScale);
		return Vector3.zero;
	}

	public static float GetDamageForHitboxType(HitBoxType type)
	{
		switch (type)
		{
			case HitBoxType.Head:
				return SettingsManager.instance.HeadshotSlider.value;
			case HitBoxType.Body:
				return SettingsManager.instance.BodySlider.value;
			case HitBoxType.Leg:
				return SettingsManager.instance.LegsSlider.value;
			case HitBoxType.Hand:
				return SettingsManager.instance.ArmsSlider.value;
			// Any other hitbox type deals a fixed 5.
			default:
				return 5;
		}
	}

}
